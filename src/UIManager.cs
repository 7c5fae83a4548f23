/*
 * Controls the UI root: Awake stores the instance that getInstance returns, and each child object
 * is shown or hidden by its name through Find, which gives null for a name with no direct child.
 * showError shows the error text and sets a countdown that Update lowers by each frame's
 * deltaTime, hiding the text once it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂在UI根节点上, 子节点为各个界面, 以界面的p_name命名
/// </summary>
public class UIManager : MonoBehaviour
{
    static UIManager instance = null;

    public Text errorText;

    float errorTime = 0;

    public static UIManager getInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (errorTime > 0)
        {
            errorTime -= Time.deltaTime;
            if (errorTime <= 0)
            {
                errorText.gameObject.SetActive(false);
            }
        }
    }

    public void showPanel(string name)
    {
        transform.Find(name).gameObject.SetActive(true);
    }

    public void hidePanel(string name)
    {
        transform.Find(name).gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示错误信息, seconds秒后隐藏
    /// </summary>
    public void showError(string msg, float seconds)
    {
        errorText.text = msg;
        errorText.gameObject.SetActive(true);
        // With seconds of zero or less the text stays shown, because Update only counts down while
        // errorTime is positive; a second call restarts the countdown.
        errorTime = seconds;
    }
}
