/*
 * Shows a loading bar that combines map-model and GPS-data loading, then switches panels. Each
 * frame, Update averages the two progress values and moves the bar toward the result. When both
 * loads finish it opens the record view, and if either load reports failure it goes back to the
 * record list.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadPanel : MonoBehaviour
{
    public const string p_name = "LoadPanel";
    static public void Show()
    {
        UIManager.getInstance().showPanel(p_name);
    }

    static public void Hide()
    {
        UIManager.getInstance().hidePanel(p_name);
    }
    public Image img_process;
    private void OnEnable()
    {
        img_process.fillAmount = 0;
    }
    public void Update()
    {
        if (MapManager.instance.IsFinished == false || Record.instance.IsFinishedLoadGpsData == false)
        {
            // Each source counts for half: map progress 0.6 and GPS progress 0.2 give 0.4.
            float process = MapManager.instance.Progress * 0.5f + Record.instance.ProgressLoadGpsData * 0.5f;
            if (process > img_process.fillAmount)
            {
                // A rise closes 10% of the remaining gap each frame, while a lower value snaps the
                // bar straight down.
                img_process.fillAmount = Mathf.Lerp(img_process.fillAmount, process, 0.1f);
            }
            else
            {
                img_process.fillAmount = process;
            }

            // Failure is checked only while a load is unfinished, so a completed pair always
            // reaches the record view.
            if (MapManager.instance.loadModelSuccess == false || Record.instance.loadGpsSuccess == false)
            {
                Hide();
                RecordPanel.Show();
            }
        }
        else
        {
            Hide();
            RecordViewPanel.Show();
        }

     

    }
}
