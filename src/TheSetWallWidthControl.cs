/*
 * Shows a panel for typing a wall width and publishes the confirmed value in the static Width. The
 * Instance property finds an existing component in the scene or creates a new GameObject holding
 * one. It caches the result, so the search only runs while nothing is cached.
 */
using UnityEngine;

public class TheSetWallWidthControl : MonoBehaviour
{
    private static TheSetWallWidthControl _instance;        // 声明静态私有实例
    public GameObject SetWallWidthPanel;                    // 设置宽度界面
    public UIInput WallWidthInput;                          // 输入宽度
    public static float Width;                              // 传出的宽度

    public static TheSetWallWidthControl Instance           // 定义静态公有实例，用于提供统一的外部访问接口
    {
        get
        {
            // 判断存储实例的变量是否存在，若不存在则去获取或创建，这样就避免了每次执行Singleton.Instance都要调用FindObjectOfType方法。
            if (!_instance)
            {
                _instance = (TheSetWallWidthControl)FindObjectOfType(typeof(TheSetWallWidthControl));
                if (!_instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "TheSetWallWidthControl";
                    _instance = (TheSetWallWidthControl)obj.AddComponent(typeof(TheSetWallWidthControl));
                }             
            }
            return _instance;
        }
    }

    public void ShowWallWidth(string length)
    {
        SetWallWidthPanel.SetActive(true);
        TweenAlpha.Begin(SetWallWidthPanel, 0.2f, 1f);
        WallWidthInput.text = length;
    }

    public void HideWallWidth()
    {
        TweenAlpha.Begin(SetWallWidthPanel, 0.2f, 0);
        Invoke("SetWidthHide", 0.2f);
    }

    private void SetWidthHide()
    {
        SetWallWidthPanel.SetActive(false);
    }

    public void SureSetWidth()
    {
        // float.Parse throws on text that is not a number; the panel then stays open and Width
        // keeps its previous value.
        Width = float.Parse(WallWidthInput.text);
        HideWallWidth();
    }
}
