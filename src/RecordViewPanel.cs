/*
 * Drives the playback screen for a loaded record. Once every 61 frames it sets the progress slider
 * from the playback ratio. While playback runs, it refreshes the info text and steering-wheel dial
 * once per Record.instance.PlayPreframe seconds. It also keeps the play/pause sprite in step with
 * isPlaying and turns a two-finger pinch into camera zoom. Dragging the slider seeks through
 * ChangeIndex, and the dropdown sets the playback step.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class RecordViewPanel : MonoBehaviour
{
    public const string p_name = "RecordViewPanel";
    static public void Show()
    {
        UIManager.getInstance().showPanel(p_name);
    }
    static public void Hide()
    {
        UIManager.getInstance().hidePanel(p_name);
    }

    public Slider processSlider;
    /// <summary>
    /// Frame countdown for syncing the slider: it counts 60 frames down to 0 and syncs on the next
    /// frame, giving one sync every 61 frames.
    /// </summary>
    int updateFreq = 60;

    public Sprite PlaySprite;
    public Sprite PauseSprite;
    public Image playerButtonImg;

    public Transform wheel;
    public Text extraInfo;
    public Dropdown drop;

    float curWheelPercent = 0;
    float preTouchesDistance = 0;

    private float timer;

    float preWheelPercent;


    string projectName = string.Empty;
    private void OnEnable()
    {
        projectName = Record.instance.GetProjectName(Record.instance.currentProjectIndex);
    }
    void Start()
    {
        processSlider.onValueChanged.AddListener(UpdateIndex);
    }
    private void Update()
    {
        if (updateFreq > 0)
        {
            updateFreq--;
        }
        else if (updateFreq <= 0)
        {
            // The listener is detached while code sets the value, so the assignment is not fed
            // back into ChangeIndex as a seek.
            processSlider.onValueChanged.RemoveListener(UpdateIndex);
            processSlider.value = Record.instance.GetRatioOfReviewClip();
            processSlider.onValueChanged.AddListener(UpdateIndex);
            updateFreq = 60;
        }

        timer -= Time.deltaTime;
        if (timer <= 0 && Record.instance.isPlaying)
        {
            UpdateUIinfo();
            // Resetting to PlayPreframe ties the refresh rate to the playback step. The timer
            // starts at 0, so the first playing frame updates at once.
            timer = Record.instance.PlayPreframe;
        }


        if (Record.instance.isPlaying)
        {
            if (playerButtonImg.sprite != PauseSprite)
            {
                playerButtonImg.sprite = PauseSprite;
            }
        }
        else
        {

            if (playerButtonImg.sprite != PlaySprite)
            {
                playerButtonImg.sprite = PlaySprite;
            }
        }

        if (Input.touchCount == 2)
        {
            // The first two-finger frame only records the distance, and later frames zoom by the
            // change: spreading the fingers 100 pixels calls CameraZoomAdd(-1).
            if (preTouchesDistance != 0)
            {
                float curDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                float deltaDistance = curDistance - preTouchesDistance;
                CarCameraMove.instance.CameraZoomAdd(-deltaDistance * 0.01f);
                preTouchesDistance = curDistance;
            }
            else
            {
                preTouchesDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            }
        }
        else
        {
            // Resetting to zero when the touch count changes makes the next pinch start fresh
            // instead of jumping.
            preTouchesDistance = 0;
        }
    }
    void UpdateIndex(float value)
    {
        Record.instance.ChangeIndex(value);
    }

    void UpdateUIinfo()
    {
        GPHPDInfo info = Record.instance.GetCurrentGPSdata();
        if (info == null)
        {
            return;
        }

        curWheelPercent = info.wheelAng;

        extraInfo.text = string.Empty;
        // The project name is looked up unless the code is "-1", in which case the code itself is
        // shown.
        extraInfo.text += string.Format("项目：{0}\n", info.currentProject == "-1"? info.currentProject: Record.instance.GetProjectName(info.currentProject));
        extraInfo.text += string.Format("时间：{0}\n", Record.instance.GetTime(info.timeStamp));
        extraInfo.text += string.Format("速度：{0}km/h\n", info.currentSpeed.ToString("0.000"));

        string wheelDirText = string.Empty;
        if (curWheelPercent > 0)
        {
            // wheelAng is scaled by 1.7/100 to get turns, so 50 shows right 0.85 turns and -50
            // shows left 0.85 turns.
            wheelDirText = string.Format("右转{0:0.00}圈", curWheelPercent / 100.0f * 1.7f);
        }
        else if (curWheelPercent < 0)
        {
            wheelDirText = string.Format("左转{0:0.00}圈", -curWheelPercent / 100.0f * 1.7f);
        }
        else
        {
            wheelDirText = "正向无转动";
        }
        extraInfo.text += string.Format("方向盘：{0}\n", wheelDirText);

        // Tweens the dial from the last shown value to the new one over one playback step. The
        // angle is turns times 360, negated, so 50 ends at -306 degrees on z.
        DOTween.To(() => {
            return preWheelPercent;
        }, (x) => {
            preWheelPercent = x;
            wheel.localEulerAngles = new Vector3(0, 0, -x / 100.0f * 1.7f * 360);
        }, curWheelPercent, Record.instance.PlayPreframe);
    }
    public void OnClickPlayButton()
    {
        Record.instance.isPlaying = !Record.instance.isPlaying;
    }

    public void OnClickReturnButton()
    {
        // Playback is stopped before the panel hides, so nothing keeps advancing behind the record
        // list.
        Record.instance.StopPlaying();
        Hide();
        RecordPanel.Show();
    }

    public void OnChangeSpeed(int index)
    {
        // Dropdown entries 0 to 3 pass 0.4, 0.2, 0.1 and 0.05, and any other index leaves the
        // speed unchanged.
        switch (index)
        {
            case 0:
                Record.instance.SetPlaySpeed(0.4f);
                break;
            case 1:
                Record.instance.SetPlaySpeed(0.2f);
                break;
            case 2:
                Record.instance.SetPlaySpeed(0.1f);
                break;
            case 3:
                Record.instance.SetPlaySpeed(0.05f);
                break;
        }
    }
}
