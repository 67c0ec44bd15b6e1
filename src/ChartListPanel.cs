/*
 * Shows the user's saved charts as a paged list of toggle rows, filled from WebService.getCharts.
 * The list can page back and forward, and the selected row can be edited, deleted or replaced by a
 * new plan. Init resets the page to 1 and re-enables input, then calls RefreshList. Paging and
 * deleting change NowPage and call RefreshList again; paging undoes its page change if the fetch
 * fails. Leaving the page sets CanControl false, which blocks every action until ToViewPage runs
 * Init again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ChartListPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds whichever instance woke last.
    /// </summary>
    public static ChartListPanel TheChartList;
    public UILabel PageView;
    public GameObject LastPageButton;
    public GameObject NextPageButton;
    public GetChartsResult NowPageCharts;

    public List<GameObject> ChartLists = new List<GameObject>();
    public List<UILabel> ChartNames = new List<UILabel>();
    /// <summary>
    /// One-based page number; RefreshList sends it to the service as a string.
    /// </summary>
    public int NowPage = 1;
    public int PageSize = 10;
    /// <summary>
    /// Taken from pageCount of the last successful fetch; ViewNextPage and the next button check
    /// against it.
    /// </summary>
    public int TotlePage = 1;

    private readonly string Style = "@!thumbnail_148x148.jpg";
    private readonly string Url = "http://img.test.example/";

    /// <summary>
    /// Cleared by ToExitPage during the fade-out and set again only by Init.
    /// </summary>
    private bool CanControl = true;

    public UIButton EidtorBtn;
    public UIButton DeleteBtn;
    public UISprite EidtorIcon;
    public UISprite DeleteIcon;
    public UILabel EditorName;
    public UILabel DeleteName;

    public UITexture TheImge;

    void Awake()
    {
        TheChartList = this;
    }

    void Start()
    {

    }

    /// <summary>
    /// Edit and delete are enabled and tinted blue when true, disabled and greyed when false.
    /// RefreshList greys them because a refresh clears every selection; SetValue turns them back
    /// on.
    /// </summary>
    void SetButton(bool active)
    {
        if (active)
        {
            EidtorBtn.enabled = true;
            DeleteBtn.enabled = true;
            EidtorIcon.color = new Color(0.055f, 0.25f, 0.54f, 1);
            DeleteIcon.color = new Color(0.055f, 0.25f, 0.54f, 1);
            EditorName.color = new Color(0.055f, 0.25f, 0.54f, 1);
            DeleteName.color = new Color(0.055f, 0.25f, 0.54f, 1);
        }
        else
        {
            EidtorBtn.enabled = false;
            DeleteBtn.enabled = false;
            EidtorIcon.color = new Color(0.76f, 0.76f, 0.76f, 1);
            EditorName.color = new Color(0.7f, 0.7f, 0.7f, 0.7f);
            DeleteIcon.color = new Color(0.76f, 0.76f, 0.76f, 1);
            DeleteName.color = new Color(0.7f, 0.7f, 0.7f, 0.7f);
        }
    }

    public void SetValue()
    {
        SetButton(true);
    }

    /// <summary>
    /// Hides and unchecks every row and clears the page controls first, so a failed fetch leaves an
    /// empty list instead of rows from an earlier visit.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < ChartLists.Count; i++)
        {
            ChartLists[i].SetActive(false);
            ChartLists[i].GetComponent<UIToggle>().value = false;
        }

        PageView.text = string.Empty;
        LastPageButton.SetActive(false);
        NextPageButton.SetActive(false);

        NowPage = 1;
        CanControl = true;
        RefreshList();
    }

    public bool RefreshList()
    {
        if (!CanControl)
            return false;
        // Numbers become strings by concatenation, e.g. page 2 and size 10 give "2" and "10".
        GetChartsResult TheCharts = WebService.getCharts(PlanController.ThePlan.UserId, NowPage+string.Empty, PageSize+string.Empty);


        if (!TheCharts.succeed)
        {
            // A message holding '|' is passed to the notice as two arguments, e.g. "A|B" gives "A"
            // and "B"; otherwise the whole text is passed.
            string[] msgParts = TheCharts.msg.Split('|');
            if (msgParts.Length > 1)
            {
                NoticePanel.TheNoticeP.StartToNotice(msgParts[0], msgParts[1]);
            }
            else
            {
                NoticePanel.TheNoticeP.StartToNotice(TheCharts.msg);
            }
            // On failure the rows, page buttons and NowPageCharts keep what they held before this
            // call.
            return false;
        }
        NowPageCharts = TheCharts;

        string[] nameParts;
        string tempname = string.Empty;

        // Rows past the returned data are hidden, e.g. 10 rows and 3 charts show rows 0 to 2.
        for (int i = 0; i < ChartLists.Count; i++)
        {
            if (i < NowPageCharts.data.Length)
            {
                ChartLists[i].SetActive(true);
                tempname = NowPageCharts.data[i].name;
                // Names with this marker are broken before the first '(' onto two lines in a wider
                // label (250). Other names over 10 characters keep their first 10 plus "……", e.g.
                // a 14-character name shows 10 characters.
                if (tempname.Contains("户型一 ("))
                {
                    nameParts = tempname.Split('(');
                    ChartNames[i].width = 250;
                    ChartNames[i].height = 120;
                    ChartNames[i].text = nameParts[0] + "\n(" + nameParts[1];
                }
                else
                {
                    if (tempname.Length > 10)
                    {
                        tempname = tempname.Substring(0, 10) + "……";
                    }
                    ChartNames[i].width = 170;
                    ChartNames[i].height = 120;
                    ChartNames[i].text = tempname;
                }
            }
            else
            {
                ChartLists[i].SetActive(false);
            }
        }

        SetButton(false);

        for (int i = 0; i < ChartLists.Count; i++)
        {
            // optionCanBeNone is turned on just while the toggle is set to false, so the clear is
            // accepted, then turned back off.
            ChartLists[i].GetComponent<UIToggle>().optionCanBeNone = true;
            ChartLists[i].GetComponent<UIToggle>().value = false;
            ChartLists[i].GetComponent<UIToggle>().optionCanBeNone = false;
        }

        TotlePage = NowPageCharts.pageCount;
        PageView.text = NowPage + "/" + TotlePage;
        if (NowPage > 1)
        {
            LastPageButton.SetActive(true);
        }
        else
        {
            LastPageButton.SetActive(false);
        }
        if (NowPage < TotlePage)
        {
            NextPageButton.SetActive(true);
        }
        else
        {
            NextPageButton.SetActive(false);
        }

        // NowPage reaches 0 when SureToDelete steps back from page 1; the view then shows "1/1"
        // with no page buttons.
        if (NowPage <= 0)
        {
            LastPageButton.SetActive(false);
            NextPageButton.SetActive(false);
            PageView.text = 1 + "/" + 1;
        }
        return true;
    }

    public void ViewLastPage()
    {
        if (!CanControl)
            return;
        // The page changes before the fetch, and RefreshList reads NowPage, so a failed fetch
        // undoes the change to keep NowPage matching the rows shown.
        if (NowPage > 1)
        {
            NowPage--;
            if (!RefreshList())
                NowPage++;
        }
    }

    public void ViewNextPage()
    {
        if (!CanControl)
            return;
        if (NowPage < TotlePage)
        {
            NowPage++;
            if (!RefreshList())
                NowPage--;
        }
    }

    /// <summary>
    /// Only the first checked row is used; the delete itself waits for confirmation in
    /// ToMakeSureDelete.
    /// </summary>
    public void DeleteChart()
    {
        if (!CanControl)
            return;
        TheGlobalControl.AnalyEvent("DeleteApartment");
        for (int i = 0; i < ChartLists.Count; i++)
        {
            if (ChartLists[i].GetComponent<UIToggle>().value)
            {
                StartCoroutine(ToMakeSureDelete(i));
                break;
            }
        }
    }

    IEnumerator ToMakeSureDelete(int ChooseNum)
    {
        AskPanel.TheAskP.StartToAskYesOrNo("删除", "您确认要删除吗？此操作无法恢复。");
        // Polls every 0.1 seconds until the ask panel reports a choice; deletes only on a yes.
        while (!AskPanel.TheAskP.ChooseEnd)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (AskPanel.TheAskP.ChooseValue)
        {
            SureToDelete(ChooseNum);
        }
    }

    private void SureToDelete(int ChooseNum)
    {
        // Uses the chart id from the page data that filled the rows, so ChooseNum must be a row
        // index from the current page.
        RemoveChartResult TheDelete = WebService.removeChart(NowPageCharts.data[ChooseNum].chartId);
        string[] msgParts = TheDelete.msg.Split('|');
        if (msgParts.Length > 1)
        {
            NoticePanel.TheNoticeP.StartToNotice(msgParts[0], msgParts[1]);
        }
        else
        {
            NoticePanel.TheNoticeP.StartToNotice(TheDelete.msg);
        }
        // Row 0 selected with row 1 hidden means the page held one chart, so the view steps back a
        // page, e.g. page 3 becomes page 2.
        if (ChooseNum == 0 && !ChartLists[1].activeSelf && NowPage > 0)
        {
            NowPage--;
        }
        // The list is refreshed whatever the delete result was.
        RefreshList();
    }

    public void EditChart()
    {
        if (!CanControl)
            return;
        TheGlobalControl.AnalyEvent("EditApartment");
        for (int i = 0; i < ChartLists.Count; i++)
        {
            if (ChartLists[i].GetComponent<UIToggle>().value)
            {
                // The page closes only when LoadPlan reports success.
                if (PlanController.ThePlan.LoadPlan(NowPageCharts.data[i].chartId))
                {
                    ToExitPage();
                }
                break;
            }
        }
    }

    public void CreatChart()
    {
        if (!CanControl)
            return;
        TheGlobalControl.AnalyEvent("NewRoom");

        // A new plan is created and the list closes with no further check.
        PlanController.ThePlan.CreatPlan();
        ToExitPage();
    }

    IEnumerator LoadImg(string imgurl, GameObject go)
    {
        // The row must have a child named "Icon" carrying a UITexture.
        UITexture Pic = go.transform.FindChild("Icon").GetComponent<UITexture>(); ;
        
        
        {
            // The image address is Url, then imgurl, then the thumbnail Style suffix.
            WWW TheW = new WWW(Url + imgurl + Style);
            yield return TheW;
            // If the download failed, the shared placeholder texture TheImge is shown
            // instead.
            if (string.IsNullOrEmpty(TheW.error))
            {
                TheImge.gameObject.SetActive(false);
                Pic.mainTexture = TheW.texture;
            }
            else
            {
                Pic = TheImge;
                TheImge.gameObject.SetActive(true);
            }
            TheW.Dispose();
        }
        // Runs after the request is disposed, so unused assets left by the download can be freed.
        Resources.UnloadUnusedAssets();
    }

    public void ToViewPage()
    {
        gameObject.SetActive(true);
        Init();
        // Init runs before the fade-in, so the rows are fetched as the panel becomes visible.
        TweenAlpha.Begin(gameObject, 0.3f, 1, 0);
    }

    public void ToExitPage()
    {
        if (!CanControl)
            return;
        // Set before the tween so repeat calls and other actions are ignored while the panel
        // fades; SetActiveF hides it after 0.3 seconds, the same length as the fade.
        CanControl = false;
        TweenAlpha.Begin(gameObject, 0.3f, 0, 0);
        Invoke("SetActiveF", 0.3f);
    }

    void SetActiveF()
    {
        gameObject.SetActive(false);
    }
}
