/*
 * Lists the available records as buttons and quits the application on escape. Update polls the
 * size of Record.instance.curRecordList and rebuilds every button only when that count changes, so
 * a change that keeps the same count does not refresh the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.SceneManagement;

public class RecordPanel : MonoBehaviour
{
    [DllImport("__Internal")]
    private static extern void PlatformExit();

    public const string p_name = "RecordPanel";
    static public void Show()
    {
        UIManager.getInstance().showPanel(p_name);
    }

    static public void Hide()
    {
        UIManager.getInstance().hidePanel(p_name);
    }

    public RecordButton buttonPrefab;

    public Transform uiList;

    int curRecordCount = 0;

    List<RecordButton> btnLst = new List<RecordButton>();

    private void Update()
    {
        int num = Record.instance.curRecordList.Count;
        if (curRecordCount != num)
        {
            curRecordCount = num;
            UpdateUIlist();
        }
    }
    void UpdateUIlist()
    {

        // The old buttons are destroyed, last first, before the tracking list is cleared and new
        // ones are made.
        for (int i = btnLst.Count - 1; i >= 0; i--)
        {
            btnLst[i].DeleteBtn();
        }
        btnLst.Clear();

        for (int i = 0; i < Record.instance.curRecordList.Count; i++)
        {
            // Passing false keeps the prefab's local layout values under uiList instead of
            // preserving its world position.
            var btn = Instantiate(buttonPrefab, uiList, false);
            btn.Init(Record.instance.curRecordList[i]);
            btnLst.Add(btn);
        }
    }

    public void OnClickEsc()
    {
        Hide();
        Application.Quit();
    }
}
