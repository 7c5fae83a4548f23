/*
 * Fetches a phone number's exam records and, for a chosen record, its GPS track, then replays the
 * track on the car. Record list requests run as seven concurrent page coroutines that all append
 * to curRecordList, so entries arrive in no fixed order. RequestGpsData rebuilds curGpsPathList,
 * snaps the car to the first point and sets IsFinishedLoadGpsData. After that, setting isPlaying
 * makes Update send one point to CarFather every PlayPreframe seconds, the same interval MoveCar
 * uses to time its interpolation. GpsData converts one track line's string fields into a
 * GPHPDInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using System;
using UnityEngine.Networking;

public class Record : MonoBehaviour
{
    public const string recordServerUrl = "http://traceapi.school-data.example:8001/api/ecoach/exam/list";
    public const string gpsServerUrl = "http://traceapi.school-data.example:8001/api/ecoach/info";

    public static Record instance = null;

    /// <summary>
    /// Index of the next track point to play; it may equal the count after playback ends or after
    /// ChangeIndex(1).
    /// </summary>
    int recordIndex = 0;

    /// <summary>
    /// Seconds left until the next point is played.
    /// </summary>
    float steptime = 0;

    /// <summary>
    /// Seconds per track point; smaller values replay faster.
    /// </summary>
    public float PlayPreframe = 0.4f;

    public string currentProjectIndex = string.Empty;

    [HideInInspector]
    public bool isPlaying = false;

    [NonSerialized]
    public List<ExamRecord> curRecordList = new List<ExamRecord>();

    [NonSerialized]
    public List<GPHPDInfo> curGpsPathList = new List<GPHPDInfo>();

    float progressLoadGpsData = 0.0f;

    /// <summary>
    /// False when the GPS request has failed three times; IsFinishedLoadGpsData then stays false.
    /// </summary>
    [NonSerialized]
    public bool loadGpsSuccess = true;

    public float ProgressLoadGpsData
    {
        get
        {
            return progressLoadGpsData;
        }
    }

    bool isFinishedLoadGpsData = false;
    public bool IsFinishedLoadGpsData
    {
        get
        {
            return isFinishedLoadGpsData;
        }
    }

    void Awake()
    {
        instance = this;
    }
    IEnumerator Start()
    {
        steptime = PlayPreframe;
        // The countdown is initialised before the "Game" scene is loaded.
        yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Game");
    }

    void Update()
    {
        if (isPlaying)
        {
            // When steptime runs out, one point is played and the index advances, with playback
            // stopping after the last point. steptime is reset to the whole interval rather than
            // carrying over the overshoot.
            steptime -= Time.deltaTime;
            if (steptime <= 0)
            {
                PlayOneFrame();
                recordIndex++;
                if (recordIndex >= curGpsPathList.Count)
                {
                    isPlaying = false;
                }
                steptime = PlayPreframe;
            }
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    public float GetRatioOfReviewClip()
    {
        if (curGpsPathList.Count == 0)
        {
            return 0;
        }
        // For example, 30 of 120 points gives 0.25.
        return (float)recordIndex / curGpsPathList.Count;
    }

    public void ChangeIndex(float process)
    {
        // Maps a 0–1 fraction to an index, so 0.5 over 200 points gives 100; the car moves there
        // on the next played frame.
        int targetIndex = (int)(curGpsPathList.Count * process);

        recordIndex = targetIndex;
    }

    

    public void GetRecordDataFromServer(int page, string phoneNumber)
    {
        StartCoroutine(RequestRecordData(page, phoneNumber));
    }

    /// <summary>
    /// Starts page requests 1 to 7 at once; the caller empties curRecordList first, as the login
    /// entry points do.
    /// </summary>
    public void GetRecordDataFromServer(string phoneNumber)
    {
        StartCoroutine(RequestRecordData(1, phoneNumber));
        StartCoroutine(RequestRecordData(2, phoneNumber));
        StartCoroutine(RequestRecordData(3, phoneNumber));
        StartCoroutine(RequestRecordData(4, phoneNumber));
        StartCoroutine(RequestRecordData(5, phoneNumber));
        StartCoroutine(RequestRecordData(6, phoneNumber));
        StartCoroutine(RequestRecordData(7, phoneNumber));
    }

    public void GetGpsDataFromServer(string schoolIndex, string phoneNumber, string startTime, string endTime)
    {
        StartCoroutine(RequestGpsData(schoolIndex, phoneNumber, startTime, endTime));
    }

    IEnumerator RequestRecordData(int page, string phoneNumber)
    {
        int loadTimes = 0;

        // Sent as a form-encoded body.
        string parameters =
        "page=" + page.ToString() + "&phone=" + phoneNumber;
        byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(parameters);

        while (true)
        {
            using UnityWebRequest www = new UnityWebRequest(recordServerUrl, UnityWebRequest.kHttpVerbPOST);
            www.uploadHandler = new UploadHandlerRaw(postBytes);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            www.SetRequestHeader("Accept", "application/DORVIVIO.ECOACH.v1+json");

            yield return www.SendWebRequest();

            if (string.IsNullOrEmpty(www.error))
            {
                // Each field is read by name from a "data" entry and converted to a string.
                JsonData mJsondata = JsonMapper.ToObject(www.downloadHandler.text);

                print("获取page=" + page + " 记录数=" + mJsondata["data"].Count);

                if (mJsondata["data"].Count > 0)
                {
                    for (int i = 0; i < mJsondata["data"].Count; i++)
                    {
                        ExamRecord mRecord = new ExamRecord();
                        mRecord.startTimeStamp = mJsondata["data"][i]["min_timestamp"].ToString();
                        mRecord.endTimeStamp = mJsondata["data"][i]["max_timestamp"].ToString();
                        mRecord.phone = mJsondata["data"][i]["phone"].ToString();
                        mRecord.schoolIndex = mJsondata["data"][i]["school_index"].ToString();
                        mRecord.carIndex = mJsondata["data"][i]["car_kind"].ToString();
                        mRecord.subjectNum = mJsondata["data"][i]["lesson_type"].ToString();
                        mRecord.recordType = mJsondata["data"][i]["message_kind"].ToString();
                        mRecord.currentProject = mJsondata["data"][i]["current_project"].ToString();

                        int endTime = int.Parse(mRecord.endTimeStamp);
                        int startTime = int.Parse(mRecord.startTimeStamp);
                        // Records whose end timestamp is not more than 3 above the start are
                        // dropped.
                        if (endTime - startTime > 3)
                        {
                            curRecordList.Add(mRecord);
                        }
                    }
                }
                break;
            }
            else
            {
                loadTimes++;
                UIManager.getInstance().showError("网络异常," + www.error, 1.0f);
                // Three attempts in total, 5 seconds apart; after the third failure the page is
                // skipped and no flag is set.
                if (loadTimes > 2)
                {
                    break;
                }
                yield return new WaitForSeconds(5);
            }
        }
    }

    IEnumerator RequestGpsData(string schoolIndex, string phoneNumber, string startTimeStamp, string endTimeStamp)
    {
        // Reset before the request so pollers do not see data from a previous track.
        loadGpsSuccess = true;
        int tryloadTimes = 0;

        curGpsPathList.Clear();
        progressLoadGpsData = 0;
        isFinishedLoadGpsData = false;

        string parameters =
        "phone=" + phoneNumber + "&begin=" + startTimeStamp + "&end=" + endTimeStamp + "&school_index=" + schoolIndex;
        byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(parameters);

        while (true)
        {
            using UnityWebRequest www = new UnityWebRequest(gpsServerUrl, UnityWebRequest.kHttpVerbPOST);
            www.uploadHandler = new UploadHandlerRaw(postBytes);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            www.SetRequestHeader("Accept", "application/DORVIVIO.ECOACH.v1+json");
            var op = www.SendWebRequest();
            // Progress is updated every frame while the request runs and set to 1 on success.
            while (!op.isDone)
            {
                progressLoadGpsData = op.progress;
                yield return null;
            }

            if (string.IsNullOrEmpty(www.error))
            {
                progressLoadGpsData = 1;

                JsonData mJsondata = JsonMapper.ToObject(www.downloadHandler.text);

                if (mJsondata["data"].Count > 0)
                {
                    for (int i = 0; i < mJsondata["data"].Count; i++)
                    {
                        string str = (string)mJsondata["data"][i]["content"];
                        string[] result = str.Split(',');

                        // Lines with fewer than 32 fields are skipped; the field positions used
                        // below are those of the full line.
                        if (result.Length < 32)
                        {
                            continue;
                        }
                        string projectindex = "-1";
                        string timeStamp = result[1];
                        string east = result[6];
                        string north = result[7];
                        string course = result[8];
                        string currentX = result[31];
                        string currentHeight = result[30];

                        string speed = result[15];

                        string wheelAngle = result[13];

                        // The project index at position 35 exists only with 36 or more fields;
                        // otherwise it is "-1", which GetProjectName shows as empty.
                        if (result.Length > 35)
                        {
                            projectindex = result[35];
                        }

                        GpsData mData = new GpsData(timeStamp, east, north, course, wheelAngle, speed, projectindex, currentHeight, currentX);

                        // GetGPHPDInfo parses the strings with float.Parse, which throws on a
                        // non-numeric field and ends this coroutine before IsFinishedLoadGpsData
                        // is set.
                        curGpsPathList.Add(mData.GetGPHPDInfo());
                    }
                }
                recordIndex = 0;

                if (curGpsPathList.Count > 0)
                {
                    // The car snaps to the first point without interpolation, so replay starts
                    // from there.
                    CarFather.instance.setCarPosDirect(curGpsPathList[0]);
                }

                isFinishedLoadGpsData = true;

                break;
            }
            else
            {
                tryloadTimes++;
                progressLoadGpsData = 0;
                UIManager.getInstance().showError("网络异常," + www.error, 1.0f);

                // Three attempts in total; progress drops back to 0 after each failure.
                if (tryloadTimes > 2)
                {
                    loadGpsSuccess = false;
                    break;
                }

                yield return new WaitForSeconds(5);
            }
        }

    }

    /// <summary>
    /// Out-of-range indices wrap to 0 and play the first point; the count check above keeps the
    /// recursion to one level.
    /// </summary>
    void PlayOneFrame()
    {
        if (curGpsPathList.Count == 0)
        {
            return;
        }
        if (recordIndex >= 0 && recordIndex < curGpsPathList.Count)
        {
            CarFather.instance.setCarPos(curGpsPathList[recordIndex]);
        }
        else
        {
            recordIndex = 0;
            PlayOneFrame();
        }
    }

    public void StopPlaying()
    {
        // Returns the car to the first point immediately.
        recordIndex = 0;
        isPlaying = false;
        PlayOneFrame();
    }

    /// <summary>
    /// 驾考记录点获取
    /// </summary>
    /// <returns></returns>
    public GPHPDInfo GetCurrentGPSdata()
    {
        // Returns null for an empty track.
        if (curGpsPathList.Count == 0)
        {
            return null;
        }

        // Once playback has finished, recordIndex equals the count, so the last point is returned,
        // such as index 49 of 50.
        if (recordIndex < curGpsPathList.Count)
        {
            return curGpsPathList[recordIndex];
        }
        return curGpsPathList[recordIndex - 1];
    }

    public string GetDateTime(string timeStamp)
    {
        if (timeStamp == string.Empty)
        {
            return string.Empty;
        }

        // Only an exact empty string short-circuits; any other value must be an integer seconds
        // count, or int.Parse throws.
        int s = int.Parse(timeStamp);

        // The epoch is converted to local time first and the seconds are added to it, so in a
        // UTC+8 zone "3600" gives "01月01日 09:00:00".
        DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long lTime = s * TimeSpan.TicksPerSecond;
        TimeSpan toNow = new TimeSpan(lTime);
        var dateTime =  time.Add(toNow);

        return dateTime.Month.ToString("00") +
            "月" +
            dateTime.Day.ToString("00") +
            "日 " +
            dateTime.Hour.ToString("00") +
            ":" +
            dateTime.Minute.ToString("00") +
            ":" +
            dateTime.Second.ToString("00");
    }

    public string GetTime(string timeStamp)
    {
        if (timeStamp == string.Empty)
        {
            return string.Empty;
        }

        int s = int.Parse(timeStamp);

        // 获取某时间的Datertime对象
        DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long lTime = s * TimeSpan.TicksPerSecond;
        TimeSpan toNow = new TimeSpan(lTime);
        var dateTime = time.Add(toNow);

        // Same conversion as GetDateTime, returning only hours, minutes and seconds.
        return dateTime.Hour.ToString("00") +
            ":" +
            dateTime.Minute.ToString("00") +
            ":" +
            dateTime.Second.ToString("00");
    }

	/// <summary>
	/// 根据后台返回项目Index 获取项目名称
	/// </summary>
	/// <returns>The project name.</returns>
	/// <param name="projectID">Project I.</param>
	public string GetProjectName(string projectID)
    {
        // IDs not listed below, including null, fall back to "无", the same result as "0".
        string str = "无";
        switch (projectID)
        {
            case "-1":
                str = string.Empty;
                break;

            case "0":
                str = "无";
                break;

            case "1":
                str = "倒车入库";
                break;

            case "2":
                str = "侧方停车";
                break;

            case "3":
                str = "直角转弯";
                break;

            case "4":
                str = "曲线行驶";
                break;

            case "5":
                str = "坡道定点与起步";
                break;

            case "6":
                str = "停车取卡";
                break;

            case "7":
                str = "隧道行驶";
                break;

            case "8":
                str = "窄路掉头";
                break;

            case "9":
                str = "紧急停车";
                break;

            case "99":
                str = "模拟雨雾天气湿滑路面行驶";
                break;
        }
        return str;
    }

    public void SetPlaySpeed(float speed)
    {
        // MoveCar reads the new value at its next step, and Update applies it when steptime is
        // next reset.
        this.PlayPreframe = speed;
    }
}

/// <summary>
/// Holds the raw string fields picked from one track line and parses them into a GPHPDInfo.
/// </summary>
public class GpsData
{
    public string timeStamp;
    public string eastDistance;
    public string northDistance;
    public string courseAngle;
    public string wheelAngle;
    public string currentSpeed;

    public string currentProject;

    public string currentHeight;
    public string currentX;

    public GpsData(string timeStamp, string east, string north, string course, string wheelAngle, string speed, string project, string height, string x)
    {
        this.timeStamp = timeStamp;
        this.eastDistance = east;
        this.northDistance = north;
        this.courseAngle = course;

        this.wheelAngle = wheelAngle;
        this.currentSpeed = speed;
        this.currentProject = project;

        this.currentHeight = height;
        this.currentX = x;

    }

    public GPHPDInfo GetGPHPDInfo()
    {
        GPHPDInfo m_info = new GPHPDInfo();

        m_info.timeStamp = timeStamp;
        m_info.courseAngle = float.Parse(courseAngle);
        m_info.eastDistance = float.Parse(eastDistance);
        m_info.northDistance = float.Parse(northDistance);
        m_info.wheelAng = float.Parse(wheelAngle);
        m_info.currentSpeed = float.Parse(currentSpeed);
        m_info.currentProject = currentProject;

        // Height goes to the vertical axis. currentX is negated here and negated again by
        // CarFather, so the model's x rotation equals currentX.
        m_info.skyDistance = float.Parse(currentHeight);
        m_info.pitchAngle = -float.Parse(currentX);

        return m_info;
    }
}
