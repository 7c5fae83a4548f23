/*
 * Same login flow as the Android entry point: clears Record's exam list and requests every page
 * for the given phone number.
 */
using UnityEngine;

public class IosObject : MonoBehaviour
{
    public static IosObject _Instance = null;
    void Awake()
    {
        _Instance = this;
    }

    public void LoginByIOS(string phoneNum)
    {
        Record.instance.curRecordList.Clear();
        Record.instance.GetRecordDataFromServer(phoneNum);
    }

    [ContextMenu("登录")]
    void Test()
    {
        LoginByIOS("10000000002");
    }
}
