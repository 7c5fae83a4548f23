/*
 * Moves the car model toward each new target pose in ten equal position and rotation steps spread
 * over one Record playback interval, or snaps it there directly. It updates the camera follower on
 * every change. Each frame it compares the position with the previous frame's to spin the wheels
 * forward, backward or not at all.
 */
using UnityEngine;
using System.Collections;

public class MoveCar : MonoBehaviour
{
    public RotateObj wheelHL;

    public RotateObj wheelHR;

    public RotateObj wheelVL;

    public RotateObj wheelVR;

    float carSpeed;

    /// <summary>
    /// Number of interpolation steps per target pose.
    /// </summary>
    private const int fillNum = 10;

    void setWheelState(bool isMoving, bool isPositive, float carSpeed)
    {
        wheelHL.SetWheelState(isMoving, isPositive, carSpeed);
        wheelHR.SetWheelState(isMoving, isPositive, carSpeed);
        wheelVL.SetWheelState(isMoving, isPositive, carSpeed);
        wheelVR.SetWheelState(isMoving, isPositive, carSpeed);
    }

    Vector3 prePos = new Vector3();

    void Update()
    {
        //速度差不多的时候, 不再动
        float m_distance = Vector3.Distance(transform.localPosition, prePos);
        // Movement under 0.002 local units per frame counts as stopped.
        if (m_distance < 0.002f)
        {
            setWheelState(false, true, carSpeed);
        }
        else if (StaticFuns.dotProduct(transform.localPosition - prePos, transform.forward) > 0)
        {
            setWheelState(true, true, carSpeed);
        }
        else
        {
            setWheelState(true, false, carSpeed);
        }

        prePos = transform.localPosition;
    }

    public void setPlace(Vector3 pos, Quaternion ro, float carSpeed)
    {
        // Targets within 0.02 of the last accepted target (not the current position) are ignored,
        // so repeated samples do not restart the interpolation.
        if (Vector3.Distance(dataPos, pos) < 0.02f)
        {
            return;
        }
        this.carSpeed = carSpeed;

        moveCar(pos, ro);
    }

    public void setPlaceDirect(Vector3 pos, Quaternion ro, float carSpeed)
    {
        if (Vector3.Distance(dataPos, pos) < 0.02f)
        {
            return;
        }
        this.carSpeed = carSpeed;
        dataPos = pos;
        transform.localPosition = pos;
        transform.localRotation = ro;

        CarCameraMove.instance.moveByCar(transform.localPosition, transform.localRotation);
    }

    void moveCar(Vector3 pos, Quaternion ro)
    {
        // Stopping the running interpolation lets the new one start from wherever the car
        // currently is.
        StopAllCoroutines();

        dataPos = pos;
        StartCoroutine(carPosCor(pos, ro));
    }

    Vector3 dataPos = new Vector3();

    IEnumerator carPosCor(Vector3 pos, Quaternion qua)
    {
        //位移可以平均加
        Vector3 perAdd = (pos - transform.localPosition) / fillNum;

        // Euler deltas are wrapped into -180..180 so the car turns the short way: going from 350
        // to 10 degrees, the raw -340 becomes 20, which is 2 degrees per step.
        Vector3 totalAdd = qua.eulerAngles - transform.localEulerAngles;
        if (totalAdd.x > 180)
        {
            totalAdd.x = totalAdd.x - 360;
        }
        if (totalAdd.x < -180)
        {
            totalAdd.x = totalAdd.x + 360;
        }

        if (totalAdd.y > 180)
        {
            totalAdd.y = totalAdd.y - 360;
        }
        if (totalAdd.y < -180)
        {
            totalAdd.y = totalAdd.y + 360;
        }

        if (totalAdd.z > 180)
        {
            totalAdd.z = totalAdd.z - 360;
        }
        if (totalAdd.z < -180)
        {
            totalAdd.z = totalAdd.z + 360;
        }
        //旋转可以平均加
        Vector3 perAddRotate = totalAdd / fillNum;
        for (int i = 1; i <= fillNum; i++)
        {
            transform.localPosition += perAdd;
            // Rotate works in local space by default, applying each euler increment about the
            // car's own axes.
            transform.Rotate(perAddRotate);
            CarCameraMove.instance.moveByCar(transform.localPosition, transform.localRotation);

            // Each step waits PlayPreframe / 10, so 0.4 s per sample gives 0.04 s steps, and the
            // ten steps finish as Record plays the next sample.
            float time = Record.instance.PlayPreframe / fillNum;

            yield return new WaitForSeconds(time);
        }
        yield return null;
    }
}
