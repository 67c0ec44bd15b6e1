/*
 * Collects wall lengths, either one per Bluetooth range-finder reading or all at once from a
 * comma-separated string. It asks DataManager to turn them into candidate closed areas, lets the
 * user pick one area and a name, then adds that area to the plan and uploads the measurements.
 * Three panels act as stages: View0 shows the live count and last length, View1 shows the rendered
 * candidates with their sizes, and View2 picks a name. ToChartArea or ToStartAreaByHand fill the
 * shared lists and timing fields, ChoosEnd sets the selection fields from them, and SaveArea sends
 * them, so SaveArea depends on ChoosEnd running first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SurveyArea : MonoBehaviour
{
    public UIPanel ThisPanel;
    public UILabel LineCountLabel;
    public UILabel LastLineLone;
    public GameObject View0Panel;
    public GameObject View1Panel;
    public GameObject View2Panel;
    public GameObject TheSelectPanel;
    /// <summary>
    /// TheARs is indexed for every slot up to AreaChooseButtons.Count, and TheAreaTextures and
    /// AreaSizeLable for every slot that shows a candidate, so these lists need at least as many
    /// entries as there are slots.
    /// </summary>
    public List<AreaRender> TheARs = new List<AreaRender>();
    public List<GameObject> AreaChooseButtons = new List<GameObject>();
    public List<UITexture> TheAreaTextures = new List<UITexture>();
    public List<UILabel> AreaSizeLable = new List<UILabel>();
    public UILabel AreaCount;
    public List<GameObject> NameChooseButtons = new List<GameObject>();
    /// <summary>
    /// NameText runs parallel to NameChooseButtons: ChoosEnd takes NameText[j] for the checked
    /// toggle j.
    /// </summary>
    public List<string> NameText = new List<string>();
    float AreaSize;
    int ChooseWallNum;
    string ChooseName;
    bool choose;

    /// <summary>
    /// SurveyLines holds measured lengths in order. WallCodeList holds one coordinate string per
    /// candidate, in the same order as the candidate slots.
    /// </summary>
    public List<float> SurveyLines = new List<float>();
    public List<string> WallCodeList = new List<string>();
    /// <summary>
    /// _firstLineTime is stamped at the first reading. The two generate times bracket only the
    /// TheLineAreas call, and SaveArea sends both differences in milliseconds.
    /// </summary>
    DateTime _firstLineTime;
    DateTime _generateStartTime;
    DateTime _generateEndTime;

    /// <summary>
    /// _lengthData is the comma-joined lengths and _generatedCount the candidate count. _areaData
    /// is all candidate codes joined by '|', _selectedAreaData the chosen code, and TheAreaSum the
    /// chosen size text without its unit.
    /// </summary>
    string _lengthData;
    int _generatedCount;
    string _areaData;
    string _selectedAreaData;
    string TheAreaSum;
    public UIButton BackButton;
    UISprite BackButtongBg;
    UISprite BackButtonIcon;
    UILabel BackButtonName;
    BoxCollider BackButtonCollider;
    Color BgNotUseColor;
    Color IconNotUseColor;
    Color IconCanUseColor;

    /// <summary>
    /// With a range finder the live survey starts; otherwise the manual path runs at once with four
    /// equal lengths of 3.
    /// </summary>
    public void ToStart()
    {
        TheGlobalControl.AnalyEvent("NewRoom");
        if (TheGlobalControl.HasRangeFinder)
        {
            StartNewSurvey();
        }
        else
        {
            ToStartAreaByHand("3,3,3,3");
        }
    }

    public void StartNewSurvey()
    {

        View0Panel.SetActive(true);
        View1Panel.SetActive(false);
        View2Panel.SetActive(false);
        LineCountLabel.text = "0";
        LastLineLone.text = "0.00";
        SurveyLines.Clear();
        ViewValue();

        // Alpha is forced to 0 before activation so the 0.3 s tween fades in from invisible.
        ThisPanel.alpha = 0f;
        gameObject.SetActive(true);
        TweenAlpha.Begin(gameObject, 0.3f, 1f);
        //bluetooth data input setting--
        DataManager.TheData.SetTheBTAuto(new FloatDelegate(BTValueIn), true);

    }

    public void ToEndSurvey()
    {
        StartCoroutine(AskEndOrNot());
    }

    /// <summary>
    /// Polls every 0.1 s until AskPanel reports a choice. Only a yes closes the panel; a no leaves
    /// the survey and its readings untouched.
    /// </summary>
    IEnumerator AskEndOrNot()
    {
        AskPanel.TheAskP.StartToAskYesOrNo("取消测量", "您确认要取消本次测量吗？\n已测量数据将不可恢复！");
        while (!AskPanel.TheAskP.ChooseEnd)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (AskPanel.TheAskP.ChooseValue)
        {
            SureToEnd();
        }
    }

    private void SureToEnd()
    {
        ClosePanel();
    }

    /// <summary>
    /// The Bluetooth callback is cleared first so no reading can append while the panel fades.
    /// Deactivation is delayed by the same 0.3 s as the fade, so the object stays visible until the
    /// tween ends.
    /// </summary>
    public void ClosePanel()
    {
        DataManager.TheData.SetTheBTAuto(null, false);
        TweenAlpha.Begin(gameObject, 0.3f, 0f);
        Invoke("SetActiveF", 0.3f);
    }
    void SetActiveF()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-registers the callback that ToChartArea removed. SurveyLines is kept, so new readings
    /// append after the existing ones.
    /// </summary>
    public void BackToSurvey()
    {
        DataManager.TheData.SetTheBTAuto(new FloatDelegate(BTValueIn), true);
        View1Panel.SetActive(false);
        View0Panel.SetActive(true);
        ViewValue();
    }

    public void ToChartArea()
    {
        // Fewer than four lengths are rejected before the generator is called.
        if (SurveyLines.Count < 4)
        {
            NoticePanel.TheNoticeP.StartToNotice("无法生成区域", "请按顺时针顺序测量，并且所测量区域必须封闭。");
            return;
        }

        WallCodeList.Clear();
        float[] l = new float[SurveyLines.Count];
        _lengthData = string.Empty;
        for (int i = 0; i < SurveyLines.Count; i++)
        {
            l[i] = SurveyLines[i];
            // Builds the comma-joined length string, e.g. 2.5 and 3 give "2.5,3,". The Remove
            // below then strips the trailing comma.
            _lengthData += SurveyLines[i] + ",";

        }
        _lengthData = _lengthData.Remove(_lengthData.Length - 1);
        _generateStartTime = DateTime.Now;
        ArrayList wallList = DataManager.TheData.TheLineAreas(l);
        _generateEndTime = DateTime.Now;

        _generatedCount = wallList.Count;
        if (wallList.Count > 0)
        {
            //bluetooth data input setting--
            DataManager.TheData.SetTheBTAuto(null, false);

            View0Panel.SetActive(false);
            View1Panel.SetActive(true);

            AreaCount.text = "(" + wallList.Count.ToString() + "个结果)";

            for (int m = 0; m < AreaChooseButtons.Count; m++)
            {

                if (m < wallList.Count)
                {
                    // Each candidate is an ArrayList of SC.Point. The loop skips the last point
                    // and negates y, e.g. (0,1),(2,1),(2,3),(0,1) give "0,-1,2,-1,2,-3".
                    ArrayList theWalls = (ArrayList)wallList[m];
                    WallCodeList.Add(string.Empty);
                    for (int o = 0; o < theWalls.Count - 1; o++)
                    {
                        SC.Point p = (SC.Point)theWalls[o];
                        WallCodeList[m] += p.x + "," + (-1f * p.y) + ",";
                    }
                    WallCodeList[m] = WallCodeList[m].Remove(WallCodeList[m].Length - 1);


                    AreaChooseButtons[m].SetActive(true);
                    TheARs[m].gameObject.SetActive(true);
                    // The size is read from the renderer's AreaR after TheRT has been given this
                    // candidate's code.
                    TheAreaTextures[m].mainTexture = TheARs[m].TheRT(WallCodeList[m]);
                    AreaSize = TheARs[m].AreaR.GetTheArea();
                    AreaSizeLable[m].text = DataManager.TheData.GoodFloat(AreaSize) + "㎡";
                }
                else
                {
                    // Slots beyond the candidate count are hidden. Candidates beyond the slot
                    // count get no slot, though _generatedCount still counts them.
                    AreaChooseButtons[m].SetActive(false);
                    TheARs[m].gameObject.SetActive(false);
                }
            }

            for (int n = 0; n < AreaChooseButtons.Count; n++)
            {
                // optionCanBeNone is briefly true so the toggle may be set to false. It is then
                // restored so the user cannot clear every choice.
                AreaChooseButtons[n].GetComponent<UIToggle>().optionCanBeNone = true;
                AreaChooseButtons[n].GetComponent<UIToggle>().value = false;
                AreaChooseButtons[n].GetComponent<UIToggle>().optionCanBeNone = false;
            }

            if (wallList.Count == 1)
            {
                // A lone candidate is preselected.
                AreaChooseButtons[0].GetComponent<UIToggle>().value = true;
            }

        }
        else
        {
            NoticePanel.TheNoticeP.StartToNotice("无法生成区域", "请按顺时针顺序测量，并且所测量区域必须封闭。");
        }
    }

    #region 经典测法的开始和结束
    /// <summary>
    /// Manual path. It parses all lengths at once, skips ToChartArea's four-length check and the
    /// live count labels, and ends in ToChooseName. When there is exactly one candidate it is
    /// preselected, so ToChooseName moves straight to the name view.
    /// </summary>
    public void ToStartAreaByHand(string data)
    {
        SurveyLines.Clear();

        // Alpha starts at 1 here, so unlike StartNewSurvey there is no visible fade-in.
        ThisPanel.alpha = 1f;
        gameObject.SetActive(true);
        TweenAlpha.Begin(gameObject, 0.3f, 1f);


        WallCodeList.Clear();
        _lengthData = string.Empty;
        string[] thed = data.Split(new char[] { ',' });
        float _t;
        float[] l = new float[thed.Length];
        for (int i = 0; i < thed.Length; i++)
        {
            // float.Parse throws a FormatException on any non-numeric piece, such as the empty
            // piece a trailing comma produces.
            _t = float.Parse(thed[i]);
            SurveyLines.Add(_t);
            l[i] = _t;
        }
        // All lengths arrive at once here, so the first step starts when they do.
        _lengthData = data;
        _firstLineTime = DateTime.Now;
        _generateStartTime = DateTime.Now;
        ArrayList wallList = DataManager.TheData.TheLineAreas(l);
        _generateEndTime = DateTime.Now;

        _generatedCount = wallList.Count;
        if (wallList.Count > 0)
        {
            //bluetooth data input setting--
            DataManager.TheData.SetTheBTAuto(null, false);

            View0Panel.SetActive(false);
            View1Panel.SetActive(true);

            for (int m = 0; m < AreaChooseButtons.Count; m++)
            {

                if (m < wallList.Count)
                {
                    ArrayList theWalls = (ArrayList)wallList[m];
                    WallCodeList.Add(string.Empty);
                    for (int o = 0; o < theWalls.Count - 1; o++)
                    {
                        SC.Point p = (SC.Point)theWalls[o];
                        WallCodeList[m] += p.x + "," + (-1f * p.y) + ",";
                    }
                    WallCodeList[m] = WallCodeList[m].Remove(WallCodeList[m].Length - 1);

                    AreaChooseButtons[m].SetActive(true);
                    TheARs[m].gameObject.SetActive(true);
                    TheAreaTextures[m].mainTexture = TheARs[m].TheRT(WallCodeList[m]);
                    AreaSize = TheARs[m].AreaR.GetTheArea();
                    AreaSizeLable[m].text = DataManager.TheData.GoodFloat(AreaSize) + "㎡";
                }
                else
                {
                    AreaChooseButtons[m].SetActive(false);
                    TheARs[m].gameObject.SetActive(false);
                }
            }

            for (int n = 0; n < AreaChooseButtons.Count; n++)
            {
                AreaChooseButtons[n].GetComponent<UIToggle>().optionCanBeNone = true;
                AreaChooseButtons[n].GetComponent<UIToggle>().value = false;
                AreaChooseButtons[n].GetComponent<UIToggle>().optionCanBeNone = false;
            }
            if (wallList.Count == 1)
            {
                AreaChooseButtons[0].GetComponent<UIToggle>().value = true;
            }
        }
        ToChooseName();
    }
    #endregion

    public void BackToChooseArea()
    {
        View1Panel.SetActive(true);
        View2Panel.SetActive(false);
    }

    /// <summary>
    /// Switches to the name view only if some candidate toggle among the first WallCodeList.Count
    /// is on. Either way, the first name becomes the default selection.
    /// </summary>
    public void ToChooseName()
    {
        for (int i = 0; i < WallCodeList.Count; i++)
        {
            if (AreaChooseButtons[i].GetComponent<UIToggle>().value)
            {
                View1Panel.SetActive(false);
                View2Panel.SetActive(true);

                for (int j = 0; j < NameChooseButtons.Count; j++)
                {
                    NameChooseButtons[j].GetComponent<UIToggle>().value = false;
                }

                break;
            }

        }
        NameChooseButtons[0].GetComponent<UIToggle>().value = true;
    }

    /// <summary>
    /// Takes the first checked candidate and the first checked name. Only when both exist does it
    /// add the area to the plan, record the upload fields, close the panel and upload. For example,
    /// with three candidates and the second checked, ChooseWallNum is 1.
    /// </summary>
    public void ChoosEnd()
    {
        ChooseWallNum = -1;
        ChooseName = string.Empty;
        choose = false;
        for (int i = 0; i < WallCodeList.Count; i++)
        {
            if (AreaChooseButtons[i].GetComponent<UIToggle>().value)
            {
                ChooseWallNum = i;
                break;
            }
        }
        for (int j = 0; j < NameChooseButtons.Count; j++)
        {
            if (NameChooseButtons[j].GetComponent<UIToggle>().value)
            {
                ChooseName = NameText[j];
                choose = true;
                break;
            }
        }

        if (choose)
        {
            if (ChooseWallNum > -1)
            {
                PlanController.ThePlan.AddArea(WallCodeList[ChooseWallNum], ChooseName);

                _areaData = string.Empty;
                for (int nni = 0; nni < WallCodeList.Count; nni++)
                {
                    // Every candidate code is joined with '|', e.g. two candidates give
                    // "codeA|codeB" after the trailing bar is removed.
                    _areaData += WallCodeList[nni] + "|";
                }
                _areaData = _areaData.Remove(_areaData.Length - 1);

                _selectedAreaData = WallCodeList[ChooseWallNum];
                // The unit is stripped from the label so TheAreaSum carries only the number
                // formatted by GoodFloat.
                TheAreaSum = AreaSizeLable[ChooseWallNum].text.Replace("㎡", string.Empty);

                ClosePanel();
                SaveArea();
            }
        }
        else
        {
            ChooseName = NameText[0];
        }
    }

    /// <summary>
    /// Called by DataManager for each Bluetooth reading while the callback is registered. The first
    /// reading of a survey stamps _firstLineTime, which SaveArea measures against the generation
    /// start.
    /// </summary>
    public void BTValueIn(float TheValue)
    {
        if (SurveyLines.Count == 0)
        {
            _firstLineTime = DateTime.Now;
        }
        SurveyLines.Add(TheValue);
        ViewValue();
    }

    /// <summary>
    /// Removal is guarded for an empty list. The refresh disables the back button once no lines
    /// remain.
    /// </summary>
    public void DeleteLastLine()
    {
        if (SurveyLines.Count > 0)
        {
            SurveyLines.RemoveAt(SurveyLines.Count - 1);
        }
        ViewValue();
    }


    /// <summary>
    /// Besides the labels, this enables the back button only while at least one line exists.
    /// </summary>
    public void ViewValue()
    {
        if (SurveyLines.Count > 0)
        {
            SetBackButton(true);
            LineCountLabel.text = "第" + SurveyLines.Count + "条";
            LastLineLone.text = SurveyLines[SurveyLines.Count - 1] + "米";
        }
        else
        {
            SetBackButton(false);
            LineCountLabel.text = "0";
            LastLineLone.text = "0.00";
        }

    }

    /// <summary>
    /// Sends one record per saved area. The area id is a new GUID without dashes, and both
    /// durations are rounded to whole milliseconds. Several hardware and sensor fields go out as
    /// "0" or empty.
    /// </summary>
    public void SaveArea()
    {
        WebService.uploadArea(
                PlanController.ThePlan.ChartId,             //房间ID
                Convert.ToString(Guid.NewGuid()).Replace("-", string.Empty),//区域ID
                PlanController.ThePlan.UserId,              //用户ID
                 TheAreaSum,                                //区域面积
                ChooseName,                                 //区域类型
                Convert.ToString((long)Math.Round((_generateStartTime - _firstLineTime).TotalMilliseconds)), //第一步击发时间
                Convert.ToString(SurveyLines.Count),        //量尺数组长度
                _lengthData,                                //量尺数据
                Convert.ToString(_generatedCount),                       //生成区域个数
                _areaData,                                  //生成区域数据
                Convert.ToString((long)Math.Round((_generateEndTime - _generateStartTime).TotalMilliseconds)),   //生成区域时间
                _selectedAreaData,                          //选中区域
                DataManager.TheData.BlueToothAddress,                   //蓝牙激光测距模块唯一标示            
                UnityEngine.SystemInfo.processorType + "|" + UnityEngine.SystemInfo.processorFrequency + "|" + UnityEngine.SystemInfo.processorCount, //用户硬件基本信息-CPU
                UnityEngine.SystemInfo.systemMemorySize + "|" + UnityEngine.SystemInfo.graphicsMemorySize, //用户硬件基本信息-显存
                string.Empty,                               //用户硬件基本信息-GPU
                "0",                                        //用户手机UDID
                "0",                                        //用户朝向角度
                "0",                                        //轨迹纠偏后的结果 
                string.Empty,                               //感应器离地距离
                string.Empty                                //姿态感应器角度数值
        );
    }

    public void SetBackButton(bool CanUse)
    {
        // The components and colours are looked up once, on the first call, detected by
        // BackButtongBg still being null. The lookup needs children named Bg, Icon and Name under
        // BackButton.
        if (!BackButtongBg)
        {
            BgNotUseColor = new Color(0.7f, 0.7f, 0.7f);
            IconNotUseColor = new Color(0.5f, 0.5f, 0.5f);
            IconCanUseColor = new Color(0.055f, 0.25f, 0.54f);

            BackButtongBg = BackButton.transform.FindChild("Bg").GetComponent<UISprite>();
            BackButtonIcon = BackButton.transform.FindChild("Icon").GetComponent<UISprite>();
            BackButtonName= BackButton.transform.FindChild("Name").GetComponent<UILabel>();
            BackButtonCollider = BackButton.GetComponent<BoxCollider>();
        }

        if (CanUse)
        {
            // What the button actually accepts is decided by the collider and the colours set
            // here.
            BackButton.SetState(UIButtonColor.State.Normal, true);
            BackButtonCollider.enabled = true;
            BackButtongBg.color = Color.white;
            BackButtonIcon.color = IconCanUseColor;
            BackButtonName.color = IconCanUseColor;
        }
        else
        {
            BackButton.SetState(UIButtonColor.State.Disabled, true);
            BackButtonCollider.enabled = false;
            BackButtongBg.color = BgNotUseColor;
            BackButtonIcon.color = IconNotUseColor;
            BackButtonName.color = IconNotUseColor;
        }
    }
}
