/*
 * Shows a message panel with an optional title. Each StartToNotice sets the labels, cancels any
 * pending hide, activates the panel and fades it in. ChooseOK fades the panel out, deactivates it
 * 0.2 s later, and quits the application when IsPc is set.
 */
using UnityEngine;

public class NoticePanel : MonoBehaviour
{
    public static NoticePanel TheNoticeP;

    public UILabel NoticeTitle;
    public UILabel NoticeText;

    public UIWidget OffsetPanel;

    public bool IsPc;

    void Awake()
    {
        TheNoticeP = this;
    }

    public void StartToNotice(string TheNoticeText)
    {
        NoticeTitle.text = string.Empty;
        NoticeText.text = TheNoticeText;
        // Cancelling the pending SetActiveF stops a hide scheduled by an earlier ChooseOK from
        // turning off this new notice.
        CancelInvoke("SetActiveF");
        OffsetPanel.gameObject.SetActive(true);
        TweenAlpha.Begin(OffsetPanel.gameObject, 0.2f, 1f);
    }

    public void StartToNotice(string TheNoticeTitle,string TheNoticeText)
    {
        NoticeTitle.text = TheNoticeTitle;
        NoticeText.text = TheNoticeText;
        CancelInvoke("SetActiveF");
        OffsetPanel.gameObject.SetActive(true);
        TweenAlpha.Begin(OffsetPanel.gameObject, 0.2f, 1f);
    }

    public void ChooseOK()
    {
        EndChoose();

        if (IsPc)
        {
            Application.Quit();
        }
    }

    private void EndChoose()
    {
        TweenAlpha.Begin(OffsetPanel.gameObject, 0.2f, 0f);
        Invoke("SetActiveF", 0.2f);
    }

    private void SetActiveF()
    {
        OffsetPanel.gameObject.SetActive(false);
    }


}
