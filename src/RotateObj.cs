/*
 * Spins its transform in world space around each enabled axis every frame by 3.5 × carSpeed
 * degrees. The spin is reversed when isPositive is false and skipped when isMoving is false.
 * SetWheelState supplies all three inputs.
 */
using UnityEngine;

public class RotateObj : MonoBehaviour
{
    public bool isX;
    public bool isY;
    public bool isZ;

    bool isMoving = true;
    bool isPositive = true;

    /// <summary>
    /// Starts at 0, so until SetWheelState is called the object rotates by zero degrees even though
    /// isMoving is true.
    /// </summary>
    float carSpeed;
    public void SetWheelState(bool isMoving, bool isPositive, float carSpeed)
    {
        this.isMoving = isMoving;
        this.isPositive = isPositive;
        this.carSpeed = carSpeed;
    }

    float speed = 3.5f;
    private void Update()
    {
        if (!isMoving)
        {
            return;
        }
        float dir = isPositive ? 1 : -1;
        if (isX)
        {
            // The step is per frame and not scaled by Time.deltaTime, so spin rate follows frame
            // rate: carSpeed 2 gives 7 degrees per frame.
            transform.Rotate(speed * dir * carSpeed, 0, 0, Space.World);
        }

        if (isY)
        {
            transform.Rotate(0, speed * dir * carSpeed, 0, Space.World);
        }

        if (isZ)
        {
            transform.Rotate(0, 0, speed * dir * carSpeed, Space.World);
        }
    }
}
