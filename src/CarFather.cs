/*
 * Spawns the selected car model from a list and turns each GPHPDInfo sample into a local pose for
 * it. setCarPos hands the pose to MoveCar to interpolate, and setCarPosDirect hands it over to
 * snap. ChangeModel must run first, because both setters return early while no model exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarFather : MonoBehaviour
{
    public static CarFather instance = null;
    void Awake()
    {
        instance = this;
    }
    public List<CarArea> carModels = new List<CarArea>();

    [HideInInspector]
    public CarArea m_carArea;
    public void ChangeModel(int desIndex)
    {
        //清除上个模型

        if (m_carArea != null)
        {
            // Only one model exists at a time; the previous instance is destroyed before the new
            // one is created.
            Destroy(m_carArea.gameObject);
        }

        //生成新的模型
        m_carArea = Instantiate(carModels[desIndex], transform, false);
        m_carArea.gameObject.SetActive(true);
    }

    public void setCarPos(GPHPDInfo info)
    {
        if (m_carArea == null)
        {
            return;
        }
        // MovePoints works as a converter: the sample's angles and distances are written to it,
        // and its resulting local pose is read back for MoveCar. Pitch is negated here.
        m_carArea.MovePoints.transform.localRotation = Quaternion.Euler(new Vector3(-info.pitchAngle, info.courseAngle, info.rollAngle));

        // East maps to x, sky height to y and north to z.
        m_carArea.MovePoints.transform.localPosition = new Vector3(info.eastDistance, info.skyDistance, info.northDistance);

        m_carArea.moveCar.setPlace(m_carArea.MovePoints.transform.localPosition, m_carArea.MovePoints.transform.localRotation, info.currentSpeed);
    }

    public void setCarPosDirect(GPHPDInfo info)
    {
        if (m_carArea == null)
        {
            return;
        }
        m_carArea.MovePoints.transform.localRotation = Quaternion.Euler(new Vector3(-info.pitchAngle, info.courseAngle, info.rollAngle));

        m_carArea.MovePoints.transform.localPosition = new Vector3(info.eastDistance, info.skyDistance, info.northDistance);

        m_carArea.moveCar.setPlaceDirect(m_carArea.MovePoints.transform.localPosition, m_carArea.MovePoints.transform.localRotation, info.currentSpeed);
    }

}
