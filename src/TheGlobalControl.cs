/*
 * Holds app-wide state and switches between range-finder and manual drawing modes. Static flags
 * such as HasRangeFinder and IsUI are read by other controllers. The instance in TheGlControl owns
 * the mode buttons, the TheNeedThings objects and the menus that ToCast checks. UseRangeFinder and
 * NoUseRangeFinder flip the same buttons in opposite directions, and both close the selection
 * panel. It also starts crash reporting and analytics, and AnalyEvent is the entry point other
 * classes use to log events.
 */
using System.Collections.Generic;
using Umeng;
using UnityEngine;

public class TheGlobalControl : MonoBehaviour
{

    /// <summary>
    /// Copied into the static HasRangeFinder in Awake, so that static's initial true only holds
    /// until this object wakes.
    /// </summary>
    public bool HasRangeFiderForTest = false;
    public static TheGlobalControl TheGlControl;
    public Camera TheUICamera;

    public UIButton CopyBtn;
    public UIButton AddInflevtionBtn;
    public UIButton QuWallBtn;
    public UIButton CanceBtn;
    public UIButton OKBtn;
    public UIButton BlueBtn;
    public static bool HasRangeFinder = true;

    public UIWidget WallMenu;
    public UIWidget DoorMenu;
    public UIWidget WindowMenu;
    public GameObject TheSelectPanel;
    public static TheWall Checkdwall;
    public Transform TheTemp;

    public List<GameObject> TheNeedThings = new List<GameObject>();
    /// <summary>
    /// Set by ToCast when a tap lands on a setting control of an open menu.
    /// </summary>
    public static bool IsUI = false;
    public static bool IsDrag = false;

    private void Awake()
    {
        TheGlControl = this;
        HasRangeFinder = HasRangeFiderForTest;
    }
    public void BugglyLog()
    {
        BuglyAgent.ConfigDebugMode(true);
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        //Enable last Exception catch.
        BuglyAgent.EnableExceptionHandler();
    }

    public void UseRangeFinder()
    {
        
        // Range-finder mode: the blue button replaces Cancel and OK, TheNeedThings are shown, and
        // the copy and inflection buttons are disabled with dimmed labels.
        BlueBtn.gameObject.SetActive(true);
        CanceBtn.gameObject.SetActive(false);
        OKBtn.gameObject.SetActive(false);
        HasRangeFinder = true;
        TheSelectPanel.SetActive(false);
        SetTheThing(true);
        SetBtn(false,"copy2","fenli2","RoundWall");
    }
    public void NoUseRangeFinder()
    {
       
        BlueBtn.gameObject.SetActive(false);
        CanceBtn.gameObject.SetActive(true);
        OKBtn.gameObject.SetActive(true);
        HasRangeFinder = false;
        TheSelectPanel.SetActive(false);
        SetTheThing(false);
        SetBtn(true, "copy", "fenli", "RoundWall2");
    }
    /// <summary>
    /// Both branches set the same sprites and differ only in label alpha: 1 when enabled, 0.2 when
    /// disabled. Each button needs children named Icon and Name.
    /// </summary>
    private void SetBtn(bool active,string name1,string name2,string name3)
    {
        CopyBtn.enabled = active;
        AddInflevtionBtn.enabled = active;
        if (active)
        {
            CopyBtn.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = name1;
            CopyBtn.transform.FindChild("Name").GetComponent<UILabel>().alpha = 1f;
            AddInflevtionBtn.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = name2;
            AddInflevtionBtn.transform.FindChild("Name").GetComponent<UILabel>().alpha = 1f;
        }
        else
        {
            CopyBtn.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = name1;
            CopyBtn.transform.FindChild("Name").GetComponent<UILabel>().alpha = 0.2f;
            AddInflevtionBtn.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = name2;
            AddInflevtionBtn.transform.FindChild("Name").GetComponent<UILabel>().alpha = 0.2f;
        }
    }
    private void SetTheThing(bool active)
    {
        for (int i = 0; i < TheNeedThings.Count; i++)
        {
            TheNeedThings[i].SetActive(active);
        }
    }

    public void StartInitGA()
    {
        Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Android");
        Analytics.SetLogEnabled(false);
    }

    public static void AnalyEvent(string id)
    {
        Analytics.Event(id);
    }

    public void ClearTemp()
    {
        if (TheTemp.childCount > 0)
        {
            // Walks the children from the last index down because DestroyImmediate removes each
            // child at once, which would shift the indices of the remaining ones.
            for (int i = TheTemp.childCount - 1; i > -1; i--)
            {
                DestroyImmediate(TheTemp.GetChild(i).gameObject);
            }
        }
    }


    public static void ToDebug(string Str)
    {
    }

    public void ToCast(Vector2 Pos)
    {
        // Reset on each call, so IsUI only reflects the latest tap.
        IsUI = false;
        // Raycasting only runs while a menu is fully shown. During a fade its alpha is below 1, so
        // taps are not counted as UI hits.
        if (WallMenu.alpha == 1f || DoorMenu.alpha == 1f || WindowMenu.alpha == 1f)
        {
            Ray ray = TheUICamera.ScreenPointToRay(Pos);
            RaycastHit hit;
            GameObject TheOj = null;
            if (Physics.Raycast(ray, out hit))
            {
                TheOj = hit.collider.gameObject;
                if (WallMenu.alpha == 1f)
                {
                    // A hit counts only if the object's name matches a control of a menu that is
                    // currently open; with several menus open, any of them can set the flag.
                    if (TheOj.name == "IsCrossSet" || TheOj.name == "RoundWallSet")
                    {
                        IsUI = true;
                    }
                }
                if (DoorMenu.alpha == 1f)
                {
                    if (TheOj.name == "Door0Set" || TheOj.name == "Door1Set")
                    {
                        IsUI = true;
                    }
                }
                if (WindowMenu.alpha == 1f)
                {
                    if (TheOj.name == "Window0Set")
                    {
                        IsUI = true;
                    }
                }
            }
        }
    }
}
