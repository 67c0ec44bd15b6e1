/*
 * Drives the context menu for one selected room area. It slides in when an area is picked and out
 * when the selection is cleared, and it passes copy, rotate, delete, edit and rename actions to
 * PlanController.ThePlan, UIController.TheUI and TheTagMoveControl.TheTag. TargArea is the shared
 * state that every action checks first, so AddTarg must run before any action has an effect.
 * Deletion waits on AskPanel's yes/no answer through a coroutine, and renaming opens a toggle
 * panel whose choice SureToResetAreaName confirms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AreaMenu : MonoBehaviour
{
    public TheArea TargArea;
    public GameObject SetAreaNamePanel;
    public GameObject RevokeBtn;
    private float HalfWallWidth;
    /// <summary>
    /// Parallel to AreaNames: toggle i selects name i, so both lists need the same order and at
    /// least as many names as toggles.
    /// </summary>
    public List<UIToggle> AreaNameToggles;
    public List<string> AreaNames;

    //出来的位置
    public Vector3 EnablePos = new Vector3(0f, 0f, 0f);
    //初始的位置
    public Vector3 DisablePos = new Vector3(0, 210, 0);
    //复制的字符
    private string Size;
    private string Name=string.Empty;
    //复制的字符
    private float AreaSize;

    public void CopyArea()//复制的区域
    {
        List<Vector2> TheP = new List<Vector2>();
        if (TargArea)
        {
            TheGlobalControl.AnalyEvent("CopyRoom");
            TheP = TargArea.LocalCenterPos;
            Name = TargArea.AreaNameMesh.text;
            Size = TargArea.AreaSizeMesh.text;
            // Drops the last character of the size label before parsing, so only the number before
            // a one-character suffix reaches float.Parse. An empty label makes Substring throw,
            // and a non-numeric remainder makes float.Parse throw, both before CopyAddArea runs.
            Size = Size.Substring(0, Size.Length - 1);
            AreaSize = float.Parse(Size);      
            PlanController.ThePlan.CopyAddArea(TargArea);
        }
    }

    public void RotArea()//选中的区域旋转
    {
        if (TargArea)
        {
            PlanController.ThePlan.RotTheArea(TargArea);
            TheGlobalControl.AnalyEvent("Rotate");
        }
    }

    public void DeleteArea()//删除的区域
    {
        if (TargArea)
        {
            TheGlobalControl.AnalyEvent("Delete");
            StartCoroutine(ToMakeSureDelete());
        }
    }
    /// <summary>
    /// Polls the shared AskPanel every 0.1 s until the user answers. Only a yes deletes, so a no
    /// leaves TargArea selected and the menu shown.
    /// </summary>
    IEnumerator ToMakeSureDelete()
    {
        AskPanel.TheAskP.StartToAskYesOrNo("删除","您确认要删除吗？此操作无法恢复！");
        while (!AskPanel.TheAskP.ChooseEnd)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (AskPanel.TheAskP.ChooseValue)
        {
            SureToDelete();
        }
    }

    private void SureToDelete()
    {
        // NoTarg runs after the delete so the menu no longer points at the removed area and slides
        // out.
        PlanController.ThePlan.DeleteTheArea(TargArea);
        NoTarg();
    }
    //拿到选中的区间
    public void AddTarg(TheArea TheA)
    {
        // The menu only slides in when nothing was selected. Switching between areas keeps it open
        // and unselects the previous area, so one area at a time shows as selected.
        if (!TargArea)
        {
            TweenPosition.Begin(gameObject, 0.2f, EnablePos);
        }
        else
        {
            TargArea.UnSelected();
        }
        TargArea = TheA;
        TargArea.BeSelected();
    }

    public void NoTarg()
    {
        // With no selection this only slides the menu to DisablePos.
        if (TargArea)
        {
            TargArea.UnSelected();
            TargArea = null;
        }
        TweenPosition.Begin(gameObject, 0.2f, DisablePos);
    }

    public void ToEditArea()
    {
        if (TargArea)
        {
            TheGlobalControl.AnalyEvent("EditRoom");
            UIController.TheUI.TheEditA.ToEditArea(TargArea);
            // Editing hides this menu and shows the center points' "cire" children; ExitEditArea
            // reverses both.
            TweenPosition.Begin(gameObject, 0.2f, DisablePos);
            TheTagMoveControl.TheTag.ShowHideTag(TargArea, true, false);
            // Undo buttons are only set up in manual mode, when no range finder is in use.
            if (!TheGlobalControl.HasRangeFinder)
            {
                RevokeControl.TheRevokeControl.SetButtonInfo(true);
                RevokeControl.TheRevokeControl.SetRevokeBtn();
            }
        }
    }

    public void ExitEditArea()
    {
        UIController.TheUI.TheEditA.ExitEditArea();
        TweenPosition.Begin(gameObject, 0.2f, EnablePos);
        // Undo history is cleared on exit, so steps taken while editing cannot be undone
        // afterwards.
        RevokeControl.TheRevokeInfo.Clear();
        TheTagMoveControl.TheTag.ShowHideTag(TargArea, false, false);
        if (!TheGlobalControl.HasRangeFinder)
        {
            RevokeControl.TheRevokeControl.SetButtonInfo(false);
        }
    }

    public void ToResetAreaName()
    {
        if (TargArea)
        {
            TheGlobalControl.AnalyEvent("ModifyFunction");
            SetAreaNamePanel.SetActive(true);
            TweenAlpha.Begin(SetAreaNamePanel, 0.2f, 1f);
           // optionCanBeNone is lifted only while each toggle is cleared so it can be switched
           // off, then restored so one option stays picked once the user chooses it.
           for (int i = 0; i < AreaNameToggles.Count; i++ )
            {
                AreaNameToggles[i].optionCanBeNone = true;
                AreaNameToggles[i].value = false;
                AreaNameToggles[i].optionCanBeNone = false;
            }
        }
    }

    public void SureToResetAreaName()
    {

        if (TargArea)
        {
            // The first checked toggle wins: its index picks the name from AreaNames, and the
            // area's size label is refreshed after the rename.
            for (int i = 0; i < AreaNameToggles.Count; i++)
            {
                if (AreaNameToggles[i].value)
                {
                    TargArea.SetAreaName(AreaNames[i]);
                    TargArea.ViewAreaSize(TargArea.GetTheArea());
                    
                    ToHideAreaNamePanel();
                    // Returning here skips the notice below, which shows only when no area is
                    // selected or no toggle is checked.
                    return;
                }
            }
        }
        NoticePanel.TheNoticeP.StartToNotice("修改无效", "请先选择需要修改的房间功能，再点击确认按钮。");
    }

    public void ToHideAreaNamePanel()
    {
        // Fades the panel over 0.2 s and deactivates it after the same delay, so the fade finishes
        // before the panel disappears.
        TweenAlpha.Begin(SetAreaNamePanel, 0.2f, 0f);
        //延时执行ToSetDisable方法
        Invoke("ToSetDisable", 0.2f);
    }
    private void ToSetDisable()
    {
        SetAreaNamePanel.SetActive(false);
    }
}
