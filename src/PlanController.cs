/*
 * Drives one floor-plan chart in the scene. It keeps the list of room areas, places each new or
 * copied area beside the others, recentres them and fits the orthographic world camera, and keeps
 * the area totals current. Saving and picture export share one pattern: show a wait panel, run the
 * work 0.35 s later through Invoke, show the compass, shift the camera and hide size labels,
 * render the camera to bytes, then undo those changes. SavedPlanData, NeedSave and Can tie leaving
 * to saving: BackToMain saves first whenever the current serialization differs from the last saved
 * one.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class PlanController : MonoBehaviour
{
    /// <summary>
    /// Scene-wide instance, assigned in Awake so other components can reach the plan before any
    /// Start runs.
    /// </summary>
    public static PlanController ThePlan;

    /// <summary>
    /// Inactive template; AddArea clones it, activates the clone and parents it under this object.
    /// </summary>
    public TheArea EgArea;
    public TheWall EgWall;
    public TheWall KneeWall;
    public TheWall ScaleWall;
    public ThePoint EgPoint;
    public ThePoint KneePonit;
    public ThePoint ScalePoint;
    public TextMesh EgText;
    public TextMesh ScaleText;
    public LineRenderer EgDoor0;
    public LineRenderer EgDoor1;
    public LineRenderer EgWindow0;

    public GameObject MoveWallTag;
    public Material DefaultMat;
    public Material CrossHideMat;
    public Material CrossShowMat;
    public Material ChooseMat;
    public Material RoundWallMat;
    public Material Door01Mat;
    public Material Door0Mat;
    public TextMesh TotleAreaSize;
    public Gradient ChoosedColor;
    public Gradient DefaultColor;

    /// <summary>
    /// Every area currently in the plan, in insertion order. Layout, totals, counts and
    /// serialization all walk this list, so an area must be added here to be saved.
    /// </summary>
    public List<TheArea> AreasList = new List<TheArea>();

    //存盘地址
    public string ChartId = string.Empty;
    public string UserId = "StarChartTest";
    public string ChartName = string.Empty;
    public string ChartMemo = string.Empty;

    public float WallWidth = 0.2f;

    public string PlanDirection = "北";

    public GameObject ChartPanel;
    /// <summary>
    /// Serialized plan from the last successful save or load. BackToMain compares it with a fresh
    /// serialization to decide whether to save. It is emptied when an upload fails, so that
    /// comparison fails.
    /// </summary>
    public string SavedPlanData;

    public TextMesh PlanDirectionPic;
    public UILabel PlanDirectionUI;

    /// <summary>
    /// Sets the singleton first, then asks the global controller to start its logging and
    /// initialisation.
    /// </summary>
    private void Awake() {
        ThePlan = this;
        TheGlobalControl.TheGlControl.BugglyLog();
        TheGlobalControl.TheGlControl.StartInitGA();
    }

    private void Start () {
        // A missing id becomes a new GUID with its dashes removed, giving 32 hex characters.
        if (string.IsNullOrEmpty(ChartId)) {
            ChartId = (System.Guid.NewGuid() + string.Empty).Replace("-", string.Empty);
        }
        if (string.IsNullOrEmpty(ChartName)) {
            ChartName = "Name: " + DateTime.Now;
        }
        if (string.IsNullOrEmpty(ChartMemo)) {
            ChartMemo = "Memo: " + DateTime.Now;
        }
        // OneApp runs in landscape with its own chart list; otherwise the host app is
        // portrait until StartTheChart turns it to landscape.
        if (UIController.TheUI.TheApplicationState != UIController.ApplicationState.OneApp) {
            if (Application.platform == RuntimePlatform.Android) {
                Invoke("ToHideSplash", 1);
            } else {
                Screen.orientation = ScreenOrientation.Portrait;
            }
        } else {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public static AndroidJavaClass homeActivity;
    private void ToHideSplash() {
        homeActivity = (new AndroidJavaClass("com.weldavo.starchart.UnityPlayerActivity"));
        homeActivity.CallStatic("hideSplash");
    }

    /// <summary>
    /// Strips at most one trailing slash before storing the service base URL. For example "a/b/"
    /// becomes "a/b", but "a//" only becomes "a/". An empty or null argument leaves the current URL
    /// unchanged.
    /// </summary>
    public void SetURL(string TheURL) {
        if (!string.IsNullOrEmpty(TheURL)) {
            if (TheURL[TheURL.Length-1]=='/') {
                TheURL = TheURL.Substring(0, TheURL.Length-1);
            }
            WebService.WEB_SERVICE_URL = TheURL;
        }
    }

    /// <summary>
    /// Only the exact string "1" enables the range finder; any other value, including null,
    /// disables it.
    /// </summary>
    public void RunInit(string useblue) {
        if (useblue == "1") {
            TheGlobalControl.HasRangeFinder = true;
            TheGlobalControl.TheGlControl.UseRangeFinder();
        } else {
            TheGlobalControl.HasRangeFinder = false;
            TheGlobalControl.TheGlControl.NoUseRangeFinder();
        }
    }

    /// <summary>
    /// The message is "userId,chartId". "u1,abc" loads chart abc. "u1" or "u1," splits to one
    /// element or an empty second element, and both create a new plan.
    /// </summary>
    public void StartTheChart(string TheMessages) {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        //userId, chartId
        string[] returnStrings = TheMessages.Split(',');
        UserId = returnStrings[0];
        if ((returnStrings.Length>1)&&(!string.IsNullOrEmpty(returnStrings[1]))) {
            LoadPlan(returnStrings[1]);
        } else {
            CreatPlan();
        }
    }

    /// <summary>
    /// On Android the Escape key is the back button. In OneApp mode it quits the app only while the
    /// chart list panel is showing; otherwise it goes through BackToMain.
    /// </summary>
    void Update() {
        if (Application.platform == RuntimePlatform.Android) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (UIController.TheUI.TheApplicationState == UIController.ApplicationState.OneApp) {//如果是独立状态
                    if (ChartPanel.activeSelf) {//如果当前是户型列表界面
                        Application.Quit();
                    } else {
                        BackToMain();
                    }
                } else {
                    BackToMain();
                }
            }
        }
    }


    /// <summary>
    /// An empty plan leaves without saving. For a non-empty plan it leaves at once only if the
    /// current serialization matches SavedPlanData and NeedSave is false. Otherwise it sets Can and
    /// saves, and WaitToSavePlan then decides whether to leave.
    /// </summary>
    public void BackToMain() {
        if (AreasList.Count < 1) {
            //空户型主动退出程序时不要求保存
            if (UIController.TheUI.TheApplicationState == UIController.ApplicationState.OneApp) {
                ChartListPanel.TheChartList.ToViewPage();
            } else {
                if (Application.platform == RuntimePlatform.Android) {
                    // homeActivity is assigned only in ToHideSplash, which Start schedules on
                    // Android when not in OneApp.
                    homeActivity.CallStatic("closeUnity");
                } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                    Screen.orientation = ScreenOrientation.Portrait;
                    StarMateFunc.BackToIOSWindow();
                }
            }
        }else {
            if ((SavedPlanData == PlanSL.ToSavePlan(this))&&(!NeedSave)) {
                SureToBack();
            } else {
                Can = true;
                SavePlne();
            }
        }
    }


    /// <summary>
    /// Polls the ask panel every 0.1 s until the user has chosen. Only a yes answer leaves; a no
    /// answer keeps the editor open with the unsaved plan.
    /// </summary>
    IEnumerator ToMakeSure() {
        AskPanel.TheAskP.StartToAskYesOrNo(
            "信息未保存",
            "您确认要返回户型列表吗？\n" +
            "未保存信息将不可恢复！"
            );
        while (!AskPanel.TheAskP.ChooseEnd) {
            yield return new WaitForSeconds(0.1f);
        }
        if (AskPanel.TheAskP.ChooseValue) {
            SureToBack();
        }
        yield break;
    }

    /// <summary>
    /// Leaves the editor: in OneApp mode it shows the chart list page; otherwise it hands control
    /// back to the Android or iOS host, turning iOS back to portrait first.
    /// </summary>
    void SureToBack() {
        if (UIController.TheUI.TheApplicationState == UIController.ApplicationState.OneApp) {
            ChartListPanel.TheChartList.ToViewPage();
        } else {
            if (Application.platform == RuntimePlatform.Android) {
                homeActivity.CallStatic("closeUnity");
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                Screen.orientation = ScreenOrientation.Portrait;
                StarMateFunc.BackToIOSWindow();
            }
        }
    }

    //楼梯,主卧,次卧,书房,客厅,餐厅,卫生间,阳台,厨房,花园
    public int[] AreasCount() {
        int[] result = new int[10];
        for (int i = 0; i < AreasList.Count; i++) {
            switch (AreasList[i].AreaNameMesh.text) {
                case "楼梯":result[0]++;break;
                case "主卧":result[1]++;break;
                case "次卧":result[1]++;break;
                case "书房":result[2]++;break;
                case "客厅":result[3]++;break;
                case "餐厅":result[4]++;break;
                case "卫生间":result[5]++;break;
                case "阳台":result[6]++;break;
                case "厨房":result[7]++;break;
                case "花园":result[8]++;break;
                case "":result[9]++;break;
                default:break;
            }
        }
        return result;
    }

    /// <summary>
    /// GetAreaSum returns -1 for an empty plan, so the positive test also catches that case and
    /// shows 0.00 instead.
    /// </summary>
    public void RefreshAreaSum() {
        float areaSum = GetAreaSum();
        if (areaSum>0) {
            UIController.TheUI.PlanAreaLab.text =
                DataManager.TheData.GoodFloat(areaSum) + "㎡";
        } else {
            UIController.TheUI.PlanAreaLab.text = "0.00㎡";
        }
    }

    /// <summary>
    /// Sums each area's computed size and has every area display its own size along the way. An
    /// empty list returns -1 rather than 0. AutoSavePlne does not check for an empty plan, so it
    /// would upload "-1" as the total.
    /// </summary>
    public float GetAreaSum() {
        float areaSum = 0;
        float areaTemp = 0;
        if (AreasList.Count > 0) {
            for (int i = 0; i < AreasList.Count; i++) {
                areaTemp = AreasList[i].GetTheArea();
                AreasList[i].ViewAreaSize(areaTemp);
                areaSum += areaTemp;
            }
            return areaSum;
        } else {
            return -1;
        }
    }

    /// <summary>
    /// Null or empty falls back to the default direction. Text longer than one character gets the
    /// smaller font pair (35/60) instead of 45/80 so it fits the same space.
    /// </summary>
    public void SetPlanDirection(string TheDirection) {
        if (string.IsNullOrEmpty(TheDirection)) {
            TheDirection = "北";
        }
        PlanDirection = TheDirection;
        PlanDirectionPic.text = TheDirection;
        PlanDirectionUI.text = TheDirection;
        if (TheDirection.Length>1) {
            PlanDirectionUI.fontSize = 35;
            PlanDirectionPic.fontSize = 60;
        } else {
            PlanDirectionUI.fontSize = 45;
            PlanDirectionPic.fontSize = 80;
        }
    }

    /// <summary>
    /// ToInit must run before placement, because the placement reads the new area's bounds. The
    /// first area is offset by the negative of its bounds centre. Each later area goes 1 unit right
    /// of the largest MaxX among the earlier areas and is centred vertically on their Y range.
    /// </summary>
    public void AddArea(string TheCodes, string TheName) {
        AreasList.Add(Instantiate(EgArea.gameObject).GetComponent<TheArea>());
        AreasList[AreasList.Count-1].gameObject.SetActive(true);
        AreasList[AreasList.Count-1].transform.parent = transform;
        AreasList[AreasList.Count-1].ToInit(TheCodes, TheName);
        if (AreasList.Count == 1) {
            AreasList[0].transform.localPosition = new Vector3(
                (AreasList[0].MaxX() + AreasList[0].MinX()) * -0.5f,
                0,
                (AreasList[0].MaxY() + AreasList[0].MinY()) * -0.5f);
        } else {
            // The loop stops before the last index, so only earlier areas set the bounds. Example:
            // earlier maxX 5, maxY 4, minY -2 and a new area 2 tall gives x = 6 and z = 1 - 1 = 0.
            float maxX, maxY, minY;
            maxX = AreasList[0].MaxX();
            maxY = AreasList[0].MaxY();
            minY = AreasList[0].MinY();
            for (int i = 1; i < AreasList.Count-1; i++) {
                if (AreasList[i].MaxX() > maxX) {
                    maxX = AreasList[i].MaxX();
                }
                if (AreasList[i].MaxY() > maxY) {
                    maxY = AreasList[i].MaxY();
                }
                if (AreasList[i].MinY() < minY) {
                    minY = AreasList[i].MinY();
                }
            }
            AreasList[AreasList.Count - 1].transform.localPosition = new Vector3(
                maxX + 1, 0,
                (maxY + minY) * 0.5f - (AreasList[AreasList.Count - 1].MaxY() - AreasList[AreasList.Count - 1].MinY()) * 0.5f
                );
        }
        // Registers the new area with the area manager before ResetView recentres the whole plan
        // and refits the camera.
        UIController.TheUI.TheAreaM.AddTarg(AreasList[AreasList.Count - 1]);
        ResetView();
    }

    /// <summary>
    /// Same placement as AddArea, but it clones an existing area as it stands, so no ToInit call is
    /// made.
    /// </summary>
    public void CopyAddArea(TheArea Area) {
        AreasList.Add(Instantiate<TheArea>(Area));
        AreasList[AreasList.Count - 1].gameObject.SetActive(true);
        AreasList[AreasList.Count - 1].transform.parent = transform;
        if (AreasList.Count == 1) {
            AreasList[0].transform.localPosition = new Vector3(
                (AreasList[0].MaxX() + AreasList[0].MinX()) * -0.5f,
                0,
                (AreasList[0].MaxY() + AreasList[0].MinY()) * -0.5f);
        } else {
            float maxX, maxY, minY;
            maxX = AreasList[0].MaxX();
            maxY = AreasList[0].MaxY();
            minY = AreasList[0].MinY();
            for (int i = 1; i < AreasList.Count - 1; i++) {
                if (AreasList[i].MaxX() > maxX) {
                    maxX = AreasList[i].MaxX();
                }
                if (AreasList[i].MaxY() > maxY) {
                    maxY = AreasList[i].MaxY();
                }
                if (AreasList[i].MinY() < minY) {
                    minY = AreasList[i].MinY();
                }
            }
            AreasList[AreasList.Count - 1].transform.localPosition = new Vector3(
                maxX + 1, 0,
                (maxY + minY) * 0.5f - (AreasList[AreasList.Count - 1].MaxY() - AreasList[AreasList.Count - 1].MinY()) * 0.5f
                );
        }
        UIController.TheUI.TheAreaM.AddTarg(AreasList[AreasList.Count - 1]);
        ResetView();
    }


    public void RotTheArea(TheArea TheA) {
        TheA.RotCW();
    }


    /// <summary>
    /// Destroys the object even if it is not in the list, then refreshes the totals.
    /// </summary>
    public void DeleteTheArea(TheArea TheA) {
        if (AreasList.Contains(TheA)) {
            AreasList.Remove(TheA);
        }
        Destroy(TheA.gameObject);
        RefreshAreaSum();
    }
    
    /// <summary>
    /// Walks backwards because each DeleteTheArea removes an entry and shifts later indices down.
    /// </summary>
    public void ClearAreas() {
        for (int i=AreasList.Count-1; i>=0; i--) {
            DeleteTheArea(AreasList[i]);
        }
    }

    /// <summary>
    /// Forces a save regardless of the serialization comparison. Each upload clears it and a failed
    /// upload sets it again.
    /// </summary>
    public bool NeedSave = false;
    private bool Can = false;//是否可以返回，用于更新数据以后
    /// <summary>
    /// Empty plans are refused here. The upload is delayed 0.35 s through Invoke, while the wait
    /// panel shows, after clearing the selection and resetting the view.
    /// </summary>
    public void SavePlne() {
        if (AreasList.Count == 0) {
            NoticePanel.TheNoticeP.StartToNotice("当前无数据", "不能保存空的户型。");
            return;
        }
        ResetView();
        UIController.TheUI.TheAreaM.NoTarg();
        WaitPanel.TheWaitP.StartToWait("保存户型", "正在保存，请稍候...");
        Invoke("WaitToSavePlan", 0.35f);
    }

    /// <summary>
    /// Before the render, the compass is shown and the camera is shifted right by
    /// orthographicSize/15 (0.4 units at size 6). Size labels are hidden and name labels drop 0.15
    /// in z. Every change is reversed straight after the 1920x1440 capture, so this order must be
    /// kept.
    /// </summary>
    void WaitToSavePlan() {
        PlanDirectionPic.transform.parent.gameObject.SetActive(true);
        InputController.TheInput.WorldCamera.transform.localPosition -= Vector3.left * (InputController.TheInput.WorldCamera.orthographicSize/15);

        foreach (TheArea TheA in AreasList) {
            TheA.AreaSizeMesh.gameObject.SetActive(false);
            TheA.AreaNameMesh.transform.localPosition -= Vector3.forward * 0.15f;
        }
        byte[] imgBytes = SaveRender.TheCameraRender.GetCameraRTBytes(1920, 1440);

        PlanDirectionPic.transform.parent.gameObject.SetActive(false);
        InputController.TheInput.WorldCamera.transform.localPosition += Vector3.left * (InputController.TheInput.WorldCamera.orthographicSize/15);
        foreach (TheArea TheA in AreasList) {
            TheA.AreaSizeMesh.gameObject.SetActive(true);
            TheA.AreaNameMesh.transform.localPosition += Vector3.forward * 0.15f;
        }
        //楼梯,主卧,次卧,书房,客厅,餐厅,卫生间,阳台,厨房,花园
        int[] subTypeList = AreasCount();
        // The baseline is set before the upload and wiped below if the upload fails.
        SavedPlanData = PlanSL.ToSavePlan(this);
        UploadChartDataResult sentResult = WebService.uploadChart(
            ChartId, UserId,
            ChartName, ChartMemo,
            GetAreaSum() + "",
            subTypeList[0] + "", subTypeList[1] + "", subTypeList[2] + "", subTypeList[3] + "", subTypeList[4] + "",
            subTypeList[5] + "", subTypeList[6] + "", subTypeList[7] + "", subTypeList[8] + "", subTypeList[9] + "",
            PlanDirection,
            SavedPlanData,
            imgBytes,
            DataManager.TheData.BlueToothAddress//雷达蓝牙ID
            );
        //逆向逻辑
        NeedSave = false;
        if (!sentResult.succeed) {
            SavedPlanData = string.Empty;
            NeedSave = true;
        }
        WaitPanel.TheWaitP.WaitEnd();
        // The server message is split on '|' into a title and body. When Can is set, a body
        // containing the operation-failed text asks before leaving, and any other body leaves at
        // once. A message without '|' is shown as is and keeps the editor open.
        string[] resultStrings = sentResult.msg.Split('|');
        if (Can) {
            if (resultStrings.Length > 1) {
                if (resultStrings[1].Contains("操作失败")) {
                    StartCoroutine(ToMakeSure());
                } else {
                    SureToBack();
                }
            } else {
                NoticePanel.TheNoticeP.StartToNotice(sentResult.msg);
            }
            // Cleared so a later manual save only shows a notice instead of leaving.
            Can = false;
        } else {
            if (resultStrings.Length > 1) {
                NoticePanel.TheNoticeP.StartToNotice(resultStrings[0], resultStrings[1]);
            } else {
                NoticePanel.TheNoticeP.StartToNotice(sentResult.msg);
            }
        }
    }

    /// <summary>
    /// Same flow as SavePlne but without the empty check, the view reset or clearing the selection.
    /// It never leaves the editor.
    /// </summary>
    public void AutoSavePlne() {
        WaitPanel.TheWaitP.StartToWait("自动保存户型", "自动保存中，请稍候...");
        Invoke("WaitToAutoSavePlan", 0.35f);
    }

    void WaitToAutoSavePlan() {
        PlanDirectionPic.transform.parent.gameObject.SetActive(true);
        InputController.TheInput.WorldCamera.transform.localPosition -= Vector3.left * (InputController.TheInput.WorldCamera.orthographicSize / 15);

        foreach (TheArea TheA in AreasList) {
            TheA.AreaSizeMesh.gameObject.SetActive(false);
            TheA.AreaNameMesh.transform.localPosition -= Vector3.forward * 0.15f;
        }
        // The auto-save thumbnail is 400x300, a quarter of the manual save's size in each
        // dimension, with the same 4:3 ratio.
        byte[] imgBytes = SaveRender.TheCameraRender.GetCameraRTBytes(400, 300);

        PlanDirectionPic.transform.parent.gameObject.SetActive(false);
        InputController.TheInput.WorldCamera.transform.localPosition += Vector3.left * (InputController.TheInput.WorldCamera.orthographicSize / 15);
        foreach (TheArea TheA in AreasList) {
            TheA.AreaSizeMesh.gameObject.SetActive(true);
            TheA.AreaNameMesh.transform.localPosition += Vector3.forward * 0.15f;
        }
        //楼梯,主卧,次卧,书房,客厅,餐厅,卫生间,阳台,厨房,花园
        int[] subTypeList = AreasCount();
        SavedPlanData = PlanSL.ToSavePlan(this);
        UploadChartDataResult sentResult = WebService.uploadChart(
            ChartId, UserId,
            ChartName, ChartMemo,
            GetAreaSum() + "",
            subTypeList[0] + "", subTypeList[1] + "", subTypeList[2] + "", subTypeList[3] + "", subTypeList[4] + "",
            subTypeList[5] + "", subTypeList[6] + "", subTypeList[7] + "", subTypeList[8] + "", subTypeList[9] + "",
            PlanDirection,
            SavedPlanData,
            imgBytes,
            DataManager.TheData.BlueToothAddress//雷达蓝牙ID
            );
        //逆向逻辑
        NeedSave = false;
        if (!sentResult.succeed) {
            SavedPlanData = string.Empty;
            NeedSave = true;
        }
        WaitPanel.TheWaitP.WaitEnd();
        string[] resultStrings = sentResult.msg.Split('|');
        if (resultStrings.Length > 1) {
            NoticePanel.TheNoticeP.StartToNotice(resultStrings[0], resultStrings[1]);
        } else {
            NoticePanel.TheNoticeP.StartToNotice(sentResult.msg);
        }
    }


    /// <summary>
    /// Same staging as saving, but the 1920x1440 image is stored locally under ChartName and
    /// nothing is uploaded or serialized.
    /// </summary>
    public void SavePlanPic() {
        if (AreasList.Count > 0) {
            ResetView();
            UIController.TheUI.TheAreaM.NoTarg();
            WaitPanel.TheWaitP.StartToWait("导出户型图", "正在导出，请稍候...");
            Invoke("WaitToSavePic", 0.35f);
        } else {
            NoticePanel.TheNoticeP.StartToNotice("当前无数据", "不能导出空的户型图。");
            return;
        }
    }
    void WaitToSavePic() {
        PlanDirectionPic.transform.parent.gameObject.SetActive(true);
        InputController.TheInput.WorldCamera.transform.localPosition -= Vector3.left * (InputController.TheInput.WorldCamera.orthographicSize/15);

        foreach (TheArea TheA in AreasList) {
            TheA.AreaSizeMesh.gameObject.SetActive(false);
            TheA.AreaNameMesh.transform.localPosition -= Vector3.forward * 0.15f;
        }
        SaveRender.TheCameraRender.SaveThePic(SaveRender.TheCameraRender.GetCameraRTBytes(1920, 1440), ChartName);
        // The wait panel closes before the temporary view changes are undone. This does not matter
        // for the capture, which has already been taken.
        WaitPanel.TheWaitP.WaitEnd();

        PlanDirectionPic.transform.parent.gameObject.SetActive(false);
        InputController.TheInput.WorldCamera.transform.localPosition += Vector3.left * (InputController.TheInput.WorldCamera.orthographicSize/15);
        foreach (TheArea TheA in AreasList) {
            TheA.AreaSizeMesh.gameObject.SetActive(true);
            TheA.AreaNameMesh.transform.localPosition += Vector3.forward * 0.15f;
        }
    }

    /// <summary>
    /// Returns false and shows the server message (title|body, or as is) when the download fails,
    /// leaving the current plan untouched. Only on success is the current plan cleared and
    /// replaced.
    /// </summary>
    public bool LoadPlan(string TheID) {
        GetChartResult downResult = WebService.getChart(TheID);
        if (!downResult.succeed) {
            string[] resultStrings = downResult.msg.Split('|');
            if (resultStrings.Length > 1) {
                NoticePanel.TheNoticeP.StartToNotice(resultStrings[0], resultStrings[1]);
            } else {
                NoticePanel.TheNoticeP.StartToNotice(downResult.msg);
            }
            return false;
        } else {
            //清空当前户型
            ClearAreas();
            UIController.TheUI.TheAreaM.NoTarg();
            ChartId = downResult.data.chartId;
            ChartName = downResult.data.name;
            UIController.TheUI.PlanNameLab.text = ChartName;
            ChartMemo = downResult.data.memo;
            // The plan direction is read from the chart's originalData field.
            SetPlanDirection(downResult.data.originalData);
            // What the loaded plan serialises to once its view is reset becomes the baseline, so an
            // unedited loaded plan counts as saved.
            SavedPlanData = downResult.data.currentData;
            PlanSL.BuildAreaFromJson(SavedPlanData, this);
            ResetView();
            SavedPlanData = PlanSL.ToSavePlan(this);
            return true;
        }
    }

    /// <summary>
    /// Starts a blank plan with a fresh id and an empty name for the user to fill in. SavedPlanData
    /// is empty, but BackToMain skips saving while no areas exist.
    /// </summary>
    public void CreatPlan() {
        ClearAreas();
        UIController.TheUI.TheAreaM.NoTarg();
        ChartId = (System.Guid.NewGuid() + string.Empty).Replace("-", string.Empty);
        ChartMemo = "Memo: " + DateTime.Now;
        ChartName = string.Empty;
        SavedPlanData = string.Empty;
        SetPlanDirection("北");
        //输入户型名称
        UIController.TheUI.InputName();
        //回收内存
        Resources.UnloadUnusedAssets();
        GC.Collect();
        ResetView();
    }

    /// <summary>
    /// With no areas the camera size is 8. Otherwise all areas are shifted so their combined bounds
    /// centre on the origin, and the size is picked from the aspect. Above a height/width ratio of
    /// 0.75 it is height/2 + 1.2, else width*0.375 + 1.2. At exactly 0.75 both give the same value,
    /// and width 8 with height 4 gives 4.2.
    /// </summary>
    public void ResetView() {
        float newSize, newScale;
        // First, so the total-area label below shows this plan's total.
        RefreshAreaSum();
        if (AreasList.Count<1) {
            newSize = 8;
            newScale = newSize / 6;
        } else {
            float maxX, minX, maxZ, minZ;
            Vector3 center;
            maxX = AreasList[0].MaxX();
            minX = AreasList[0].MinX();
            maxZ = AreasList[0].MaxY();
            minZ = AreasList[0].MinY();
            for (int i=1; i<AreasList.Count; i++) {
                if (maxX<AreasList[i].MaxX()) {
                    maxX = AreasList[i].MaxX();
                }
                if (minX>AreasList[i].MinX()) {
                    minX = AreasList[i].MinX();
                }
                if (maxZ<AreasList[i].MaxY()) {
                    maxZ = AreasList[i].MaxY();
                }
                if (minZ>AreasList[i].MinY()) {
                    minZ = AreasList[i].MinY();
                }
            }
            center = new Vector3((maxX+minX)*0.5f,0,(maxZ+minZ)*0.5f);
            if ((maxZ-minZ)/(maxX-minX)>0.75f) {
                newSize = (maxZ-minZ)*0.5f+1.2f;
            } else {
                newSize = (maxX-minX)*0.375f+1.2f;
            }
            for (int i=0; i<AreasList.Count; i++) {
                AreasList[i].transform.position -= center;
            }
            // The compass and total label follow the size. At size 6, scale is 1, the compass goes
            // to (8.3, 0, 5.5) and the total label to x = -7.6.
            newScale = newSize / 6;
            PlanDirectionPic.transform.parent.position = new Vector3(newSize*1.3f+0.5f*newScale,0,newSize-0.5f*newScale);
            PlanDirectionPic.transform.parent.localScale = new Vector3(newScale,1,newScale);
            TotleAreaSize.transform.position = new Vector3(-newSize*1.3f+0.2f,0,newSize);
            // Reads PlanAreaLab, which RefreshAreaSum set at the top of this method.
            TotleAreaSize.text = "总面积："+UIController.TheUI.PlanAreaLab.text;
        }
        // The camera moves to height 3 and takes the new orthographic size over 0.2 s, so a save
        // or export waits 0.35 s to capture after the tween ends.
        TweenPosition.Begin(InputController.TheInput.WorldCamera.gameObject, 0.2f, Vector3.up*3);
        TweenOrthoSize.Begin(InputController.TheInput.WorldCamera.gameObject, 0.2f, newSize);
    }
}
