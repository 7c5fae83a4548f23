/*
 * Takes a phone number, empties Record's exam list and starts requesting that number's records;
 * Awake publishes the instance through a static field.
 */
using UnityEngine;

public class AndroidObject : MonoBehaviour
{
    public static AndroidObject _Instance = null;
    void Awake()
    {
        _Instance = this;
    }

    public void LoginByAndroid(string phoneNum)
    {
        Record.instance.curRecordList.Clear();
        Record.instance.GetRecordDataFromServer(phoneNum);
    }

    [ContextMenu("登录")]
    public void Test()
    {
        LoginByAndroid("10000000001");
    }
}
