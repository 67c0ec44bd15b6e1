/*
 * Shared yes/no dialog reached through the static TheAskP, which Awake sets. A caller opens it
 * with StartToAskYesOrNo, polls ChooseEnd until it turns true, then reads the answer from
 * ChooseValue. The buttons call ChooseYes or ChooseNo, which fade the panel out and deactivate it
 * 0.2 s later.
 */
using UnityEngine;


public class AskPanel : MonoBehaviour
{
    public static AskPanel TheAskP;
    public UILabel AskTitle;
    public UILabel AskText;
    public UIWidget OffsetPanel;
    public bool ChooseEnd;
    public bool ChooseValue;

    private void Awake()
    {
        TheAskP = this;
    }

    /// <summary>
    /// Same as the two-argument form but with an empty title.
    /// </summary>
    public void StartToAskYesOrNo(string TheAskText)
    {
        AskTitle.text = string.Empty;
        AskText.text = TheAskText;
        ChooseEnd = false;
        ChooseValue = false;
        OffsetPanel.gameObject.SetActive(true);
        TweenAlpha.Begin(OffsetPanel.gameObject, 0.2f, 1f);
    }

    public void StartToAskYesOrNo(string TheAskTitle, string TheAskText)
    {
        AskTitle.text = TheAskTitle;
        AskText.text = TheAskText;
        ChooseEnd = false;
        ChooseValue = false;
        OffsetPanel.gameObject.SetActive(true);
        TweenAlpha.Begin(OffsetPanel.gameObject, 0.2f, 1f);
    }

    public void ChooseYes()
    {
        // Guarded by ChooseEnd so only the first click per question counts.
        if (!ChooseEnd)
        {
            ChooseEnd = true;
            ChooseValue = true;
            EndChoose();
        }
    }
    public void ChooseNo()
    {
        if (!ChooseEnd)
        {
            ChooseEnd = true;
            ChooseValue = false;
            EndChoose();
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
