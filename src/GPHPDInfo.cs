/*
 * One positioning sample: angles, east/north/sky offsets from the starting point, velocities,
 * satellite counts, a state and the current project. It is built either by parsing a
 * comma-separated line or by Record's GpsData, then fed to CarFather for placement; distanceTo and
 * getSpeed derive values from the stored fields.
 */
using UnityEngine;

public class GPHPDInfo
{
    public int gpsWeek=0;              //GPS周
    public float gpsSecond=0;            //该网络时间（GPS周秒）
    public float courseAngle=0;
    public float pitchAngle = 0;
    public float rollAngle = 0;
    public float latitude=0;             //（单位：度）
    public float longitude=0;
    public float hightude=0;
    public float eastDistance=0;         //以起点为东方向距离（单位：CM）
    public float northDistance=0;
    public float skyDistance=0;
    public float eastSpeed=0;            //东方向速度（单位：m/s）
    public float northSpeed=0;
    public float skySpeed=0;
    public float eastSpeedDif=0;         //东方向标准差（单位：m/s）
    public float northSpeedDif=0;
    public float skySpeedDif=0;
    public float baseLine=0f;            //基线可解长度（0-9999，单位：m）
    public int frontSatelliteNum=0;      //解状态卫星数
    public int backSatelliteNum=0;       //基准站卫星数
    public float wheelAng = 0;           //轮角
    public float currentSpeed = 0;       //当前速度

    public GPHPDState state = GPHPDState.完全错误;      //数据状态

    public string timeStamp = string.Empty;     //时间戳
    public string currentProject = "0";     //当前项目

    /// <summary>
    /// Horizontal speed in km/h: the magnitude of the east and north m/s components times 3.6. For
    /// example, 3 and 4 m/s give 5 m/s, which is 18 km/h; vertical speed is ignored.
    /// </summary>
    public float getSpeed()
    {
        return (float)System.Math.Sqrt(eastSpeed * eastSpeed + northSpeed * northSpeed) * 3.6f;
    }

    /// <summary>
    /// Needs at least 22 fields, or returns a sample whose state is 完全错误. Field 0 is not read, and
    /// fields 4 and 5 are skipped because pitch and roll are set to zero. Any parse failure sets
    /// 完全错误 but keeps the fields already assigned.
    /// </summary>
    public static GPHPDInfo getInfoFromStr(string str)
    {
        string[] st = str.Split(',');
        GPHPDInfo info = new GPHPDInfo();

        if (st.Length < 22)
        {
            info.state = GPHPDState.完全错误;
            return info;
        }

        try
        {
            info.gpsWeek = int.Parse(st[1]);                      //GPS周
            info.gpsSecond = float.Parse(st[2]);                  //该网络时间（GPS周秒）	
            info.courseAngle = float.Parse(st[3]);               //（单位：度）
            info.pitchAngle = 0;
            info.rollAngle = 0;
            info.latitude = float.Parse(st[6]);                   //（单位：度）纬度
            info.longitude = float.Parse(st[7]);                  //（单位：度）经度
            info.hightude = float.Parse(st[8]);                   //（单位：度）高程（横安为0）
            info.eastDistance = float.Parse(st[9]);               //以起点为东方向距离（单位：CM）
            info.northDistance = float.Parse(st[10]);             //以起点为北方向距离（单位：CM）
            info.skyDistance = float.Parse(st[11]);               //以起点为天方向距离（单位：CM）
            info.eastSpeed = float.Parse(st[12]);                 //东方向速度（单位：m/s）
            info.northSpeed = float.Parse(st[13]);                //北方向速度（单位：m/s）
            info.skySpeed = float.Parse(st[14]);                  //天方向速度（单位：m/s）
            info.eastSpeedDif = float.Parse(st[15]);              //东方向标准差（单位：m/s）
            info.northSpeedDif = float.Parse(st[16]);             //北方向标准差（单位：m/s）
            info.skySpeedDif = float.Parse(st[17]);               //天方向标准差（单位：m/s）
            info.baseLine = float.Parse(st[18]);                  //为基准站和流动站之，可解状态下-间的相对位置距离（0-9999，单位：m）
            info.frontSatelliteNum = int.Parse(st[19]);           //可查看（解状态）卫星数
            info.backSatelliteNum = int.Parse(st[20]);            //基准站卫星数
            // The state field may carry a trailing '*' segment; only the part before it is parsed,
            // so "4*xx" gives 4.
            int stat = int.Parse(st[21].Split('*')[0]);     //数据状态

            // Values outside 0–9 are cast as 999 instead.
            if (stat < 0 || stat > 9)
            {
                stat = 999;
            }

            info.state = (GPHPDState)stat;
            // The project field is index 35, so it is read only when there are at least 36 fields;
            // otherwise it stays "0".
            if (st.Length > 35)
            {
                info.currentProject = st[35];
            }

        }
        catch (System.Exception)
        {
            info.state = GPHPDState.完全错误;
        }


        return info;
    }

    /// <summary>
    /// Needs at least 32 fields and reads only the course angle and the east and north offsets,
    /// from fields 8, 6 and 7; every other field, state included, keeps its default.
    /// </summary>
    public static GPHPDInfo getInfoFromStr2(string str)
    {
        string[] st = str.Split(',');
        GPHPDInfo info = new GPHPDInfo();

        if (st.Length < 32)
        {
            info.state = GPHPDState.完全错误;
            return info;
        }

        try
        {
            info.courseAngle = float.Parse(st[8]);                   //车辆转向角（车辆方向盘的角度90~270）
            info.eastDistance = float.Parse(st[6]);               //横方向位移（单位：CM）
            info.northDistance = float.Parse(st[7]);             //纵方向位移（单位：CM）

        }
        catch (System.Exception)
        {
            info.state = GPHPDState.完全错误;
        }


        return info;
    }

    /// <summary>
    /// Planar distance between the two samples' east/north offsets, so (0,0) to (300,400) gives
    /// 500. If either sample's state is 完全错误 or 不定位不定向, the fixed value 999999 is returned instead.
    /// </summary>
    public float distanceTo(GPHPDInfo m_info)
    {
        if (state == GPHPDState.完全错误 || state == GPHPDState.不定位不定向 ||
           m_info.state == GPHPDState.完全错误 || m_info.state == GPHPDState.不定位不定向)
        {
            return 999999;
        }
        Vector2 v2 = new Vector2(eastDistance, northDistance);

        return Vector2.Distance(v2, new Vector2(m_info.eastDistance, m_info.northDistance));
    }

}
