/*
 * Downloads a list of school site configurations at start, then on request loads a school's 3D
 * model from an asset bundle. It uses a cached file under the persistent data path, or downloads
 * the file first. Start must have finished (IsFinishedLoadSchoolConfig) before GenerateSchoolModel
 * is called, since that method searches the fetched list. Progress, IsFinished and
 * loadModelSuccess are shared state for callers to poll: the download fills 0–0.6, saving sets
 * 0.7, loading runs 0.7–0.9, and completion sets 1 with IsFinished true.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Events;
using LitJson;

public class MapManager : MonoBehaviour
{
    public static MapManager instance = null;

    const string configURL = @"http://api2.school-data.example:8001/api/school_site_list.php";

    List<SchoolConfig> curSchoolConfigList = null;
    string rootPath = null;
    SchoolConfig curSchool = null;
    GameObject curSchoolModel = null;

    /// <summary>
    /// Overall load progress in the range 0–1, written by the download and load coroutines.
    /// </summary>
    float progress=0;
    bool isFinished = false;
    bool isFinishedLoadSchoolConfig = false;
    [NonSerialized]
    public bool loadModelSuccess = true;

    string filePath=null;
    public float Progress
    {
        get
        {
            return progress;
        }
    }
    public bool IsFinished
    {
        get
        {
            return isFinished;
        }
    }


    public bool IsFinishedLoadSchoolConfig
    {
        get
        {
            return isFinishedLoadSchoolConfig;
        }
    }

    void Awake()
    {
        instance = this;
    }

    IEnumerator Start()
    {
        //初始化目录和文件
        rootPath = Application.persistentDataPath;

        isFinishedLoadSchoolConfig = false;

        // Retries without limit, showing an error and waiting 5 seconds after each failure, until
        // the list is parsed.
        while (true)
        {
            using (UnityWebRequest www = UnityWebRequest.Post(configURL, string.Empty))
            {
                yield return www.SendWebRequest();

                if (string.IsNullOrEmpty(www.error))
                {
                    JsonData mJsondata = JsonMapper.ToObject(www.downloadHandler.text);

                    curSchoolConfigList = AnalyzeJson(mJsondata);

                    isFinishedLoadSchoolConfig = true;

                    break;
                }
                else
                {
                    UIManager.getInstance().showError("网络异常，请稍后重试", 1.0f);
                    yield return new WaitForSeconds(5);
                }
            }
        }
    }

    List<SchoolConfig> AnalyzeJson(JsonData jsonData)
    {
        List<SchoolConfig> schoolList = new List<SchoolConfig>();

        // The site entries are read from the first element of the "data" array; an empty "data"
        // yields an empty list.
        if (jsonData["data"].Count > 0)
        {
            for (int i = 0; i < jsonData["data"][0].Count; i++)
            {
                string name = jsonData["data"][0][i]["site_name"].ToString();

                string index = jsonData["data"][0][i]["id"].ToString();

                string url = jsonData["data"][0][i]["site_model_an_url"].ToString();

                string urliOS = jsonData["data"][0][i]["site_model_ios_url"].ToString();

                SchoolConfig m_school = new SchoolConfig();
                m_school.name = name;
                m_school.index = index;
                m_school.url = url;
                // The cache file name is the last path segment of url.
                m_school.filename = GetFileNameFromURL(m_school.url);
                schoolList.Add(m_school);
            }
        }
        return schoolList;
    }

    string GetFileNameFromURL(string url)
    {
        // For example, ".../models/site1.ab" gives "site1.ab"; a URL ending in '/' gives an empty
        // string.
        string[] str_list = url.Split('/');

        return str_list[str_list.Length - 1];
    }

    public void GenerateSchoolModel(string index)
    {
        // Reset before any early return, so a caller polling IsFinished waits for this request
        // rather than a previous one.
        isFinished = false;
        loadModelSuccess = true;
        //清理可能存在的
        if (curSchoolModel != null)
        {
            Destroy(curSchoolModel);
        }

        //根据学校ID获取url
        curSchool = curSchoolConfigList.Find((SchoolConfig s) =>
        {
            return s.index.Equals(index);
        });

        //判断文件根目录
        if (!Directory.Exists(rootPath))
        {
            Directory.CreateDirectory(rootPath);
        }

        if (!Directory.Exists(rootPath + @"/schools"))
        {
            Directory.CreateDirectory(rootPath + @"/schools");
        }

        //根据URL判断是否有下载
        filePath = rootPath + @"/schools/" + curSchool.filename;

        // The resolved file path must lie inside the schools directory; a file name containing
        // ".." or separators that leads elsewhere stops the load with loadModelSuccess false.
        string schoolsDir = Path.GetFullPath(rootPath + @"/schools") + Path.DirectorySeparatorChar;
        if (!Path.GetFullPath(filePath).StartsWith(schoolsDir, StringComparison.Ordinal))
        {
            //模型文件名无效
            loadModelSuccess = false;
            return;
        }

        // An existing file is treated as a finished download and loaded without contacting the
        // server.
        if (File.Exists(filePath))
        {
            StartCoroutine(LoadSchoolModel());
        }
        else
        {
            //没有则下载
            StartCoroutine(AsyncDownLoadSchoolModelFile(curSchool.url));
        }
    }

    IEnumerator LoadSchoolModel()
    {
        // Load progress is mapped to 0.7–0.9, so bundle progress of 0.5 shows as 0.8.
        AssetBundleCreateRequest ab = AssetBundle.LoadFromFileAsync(filePath);

        while (!ab.isDone)
        {
            progress = 0.7f + 0.2f * ab.progress;
            yield return null;
        }
        // Only the first asset name in the bundle is used, loaded as a GameObject prefab.
        GameObject prefab = ab.assetBundle.LoadAsset<GameObject>(ab.assetBundle.GetAllAssetNames()[0]);

        InstantiatePrefab(prefab);

        yield return new WaitForSeconds(1);

        // Unload(false) releases the bundle while the instantiated model and its loaded assets
        // remain.
        ab.assetBundle.Unload(false);

        progress = 1.0f;
        isFinished = true;
    }

    IEnumerator AsyncDownLoadSchoolModelFile(string url)
    {
        loadModelSuccess = true;
        int tryLoadTimes = 0;
        while (true)
        {
            using var request = UnityWebRequest.Get(url);

            var op = request.SendWebRequest();
            // Progress is sampled once per second and scaled to 0–0.6.
            while (!op.isDone)
            {
                progress = op.progress * 0.6f;
                yield return new WaitForSeconds(1);
            }

            if (string.IsNullOrEmpty(request.error))
            {
                byte[] bytes = request.downloadHandler.data;

                //存储本地
                FileStream fs = File.Open(filePath, FileMode.CreateNew);

                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
                fs.Close();
                fs.Dispose();

                //加载本地
                progress = 0.7f;
                StartCoroutine(LoadSchoolModel());
                break;
            }
            else
            {
                // After the third failed attempt the coroutine gives up with loadModelSuccess
                // false; otherwise it waits 5 seconds and retries.
                tryLoadTimes++;
                progress = 0.0f;
                UIManager.getInstance().showError("网络异常," + request.error, 1.0f);
                if (tryLoadTimes >2)
                {
                	//模型加载失败
                	loadModelSuccess = false;
                    break;
                }
                
                yield return new WaitForSeconds(5);
            }
        }
    }

    void InstantiatePrefab(GameObject prefab)
    {
        // Placed as a child of this object at its origin, turned 180 degrees about Y.
        curSchoolModel = Instantiate(prefab, transform, false);
        curSchoolModel.transform.localPosition = Vector3.zero;
        curSchoolModel.transform.localEulerAngles = new Vector3(0, 180, 0);
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }
}


/// <summary>
/// Per-school entry built by AnalyzeJson; index is matched against the id passed to
/// GenerateSchoolModel, and filename names the cached bundle.
/// </summary>
public class SchoolConfig
{
    public string name;
    public string index;
    public string url;
    public string filename;
}
