/*
 * Represents one row in the record list. Init fills the start-time, end-time and type labels from
 * an ExamRecord. Hovering turns every child Text white, and leaving turns it gray. A click asks
 * Record to load the record's GPS data, picks the car model, sets the current project, builds the
 * school model, and then replaces the list panel with the loading panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RecordButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Text startTimeText;
    public Text endTimeText;
    public Text typeText;

    ExamRecord record;
    string recordTypeDescription;
    public void Init(ExamRecord record)
    {
        this.record = record;
        // Only type codes "3" and "6" get a label; any other code leaves recordTypeDescription as
        // it was.
        if (record.recordType == "3")
        {
            recordTypeDescription = "考试";
        }
        else if (record.recordType == "6")
        {
            recordTypeDescription = "训练";
        }
        startTimeText.text = Record.instance.GetDateTime(record.startTimeStamp);
        endTimeText.text = Record.instance.GetDateTime(record.endTimeStamp);
        typeText.text = recordTypeDescription;
    }

    public void DeleteBtn()
    {
        // Destroys the row immediately rather than at the end of the frame, because RecordPanel
        // calls this while it rebuilds the list.
        DestroyImmediate(this.gameObject);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Text[] texts = transform.GetComponentsInChildren<Text>();

        foreach (var t in texts)
            t.color = Color.white;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Text[] texts = transform.GetComponentsInChildren<Text>();
        foreach (var t in texts)
            t.color = Color.gray;
    }

    public void OnClickRecordBtn()
    {
        Record.instance.GetGpsDataFromServer(record.schoolIndex, record.phone, record.startTimeStamp, record.endTimeStamp);
        // carIndex is stored as a string, and int.Parse throws if it is not a whole number.
        CarFather.instance.ChangeModel(int.Parse(record.carIndex));
        Record.instance.currentProjectIndex = record.currentProject;
        MapManager.instance.GenerateSchoolModel(record.schoolIndex);
        RecordPanel.Hide();
        LoadPanel.Show();
    }
}
