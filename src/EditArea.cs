/*
 * Runs the edit mode for one area of a floor plan. ToEditArea slides this panel in, changes the
 * area's materials, selects its first wall and tweens the orthographic world camera onto the area;
 * ExitEditArea undoes each of those steps and sets input back to plan editing. While the mode is
 * active, either a wall (TargWall) or a door/window line (TargThing) is selected, and the Choose
 * methods clear both before setting one. The aisle, curve, door, window, flip, delete and width
 * commands act on that selection, reject invalid cases with a notice, and record the area in
 * RevokeControl after a change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EditArea : MonoBehaviour
{

    /// <summary>
    /// Set by ToEditArea and set to null by ExitEditArea; most methods here read it without a null
    /// check, so they are meant to run only while the edit mode is active.
    /// </summary>
    public TheArea TargArea;
    /// <summary>
    /// TargWall and TargThing hold the current selection; ChooseTargWall and ChooseTargThing clear
    /// both first, so after either call at most one of them is set.
    /// </summary>
    public TheWall TargWall;
    public ThePoint TargetPoint;
    public LineRenderer TargThing;
    public GameObject EditAreaBg;
    public GameObject MainMenu;
    public GameObject ThingsMenu;

    public GameObject SetWidthPanel;
    public UIInput WidthInput;

    public SizeView PlanSizeView;
    public SizeView AreaSizeView;

    //编辑指定区域
    public static EditArea TheAreaControl;

    /// <summary>
    /// Working values written by FocusToArea on each call; nothing else reads them.
    /// </summary>
    private float AreaWidth;
    private float AreaHight;
    private float FocusSize;
    private Vector2 AreaCenterPos;

    public UILabel WidthButtonLabel;
    public UILabel SetWidthLabel;

    /// <summary>
    /// Flip state for Door0 lines in Rot180; it is stored on this component, not on the door.
    /// </summary>
    bool IsOne = true;
    int MatOne = 1;

    void OnEnable()
    {
        // Set in OnEnable, so the static points to the EditArea enabled most recently, and the
        // methods below reach the instance through it.
        TheAreaControl = this;
    }

    //进入区域编辑模式
    public void ToEditArea(TheArea TheA)
    {
        // Swaps the size views: the plan-wide view sleeps and the area view is set up for this
        // area; ExitEditArea does the reverse.
        PlanSizeView.ToSleep();
        AreaSizeView.InitToView(TheA);

        TargArea = TheA;
        // The background fades to 0.9 alpha, the main menu slides 600 units left and this panel
        // slides to the origin; ExitEditArea runs the mirror tweens.
        TweenAlpha.Begin(EditAreaBg, 0.2f, 0.9f);
        TweenPosition.Begin(MainMenu, 0.2f, new Vector3(-600, 0, 0));
        TweenPosition.Begin(gameObject, 0.2f, Vector3.zero);

        InputController.TheInput.NowInput = InputController.InputState.EditArea;
        TargArea.ChangeMat(PlanController.ThePlan.DefaultMat, PlanController.ThePlan.CrossShowMat, PlanController.ThePlan.RoundWallMat);

        // Reads AreaWalls[0], so the area must have at least one wall. With drag false and no
        // range finder, the move tag is attached to this wall.
        ChooseTargWall(TargArea.AreaWalls[0], false);

        FocusToArea();

        // Without a range finder, RevokeInfo is cleared and the area becomes its first entry, so
        // the recorded states start at the moment editing began.
        if (!TheGlobalControl.HasRangeFinder)
        {
            RevokeControl.TheRevokeInfo.Clear();
            RevokeControl.TheRevokeControl.AddTheInfo(TheA);
        }
    }

    //退出区域编辑模式
    public void ExitEditArea()
    {
        AreaSizeView.ToSleep();
        PlanSizeView.InitToView();

        // Restores the selected wall's and line's materials, the wall's height and the menu, and
        // hides the move tags, before the area is released.
        NoTargWall();
        NoTargThing();

        // Outside edit mode the area's walls and curved walls both use ChooseMat, unlike
        // DefaultMat and RoundWallMat used while editing.
        TargArea.ChangeMat(PlanController.ThePlan.ChooseMat, PlanController.ThePlan.CrossShowMat, PlanController.ThePlan.ChooseMat);
        TargArea = null;

        TweenAlpha.Begin(EditAreaBg, 0.2f, 0);
        TweenPosition.Begin(MainMenu, 0.2f, Vector3.zero);
        TweenPosition.Begin(gameObject, 0.2f, new Vector3(-600, 0, 0));

        RestThingMenu();

        InputController.TheInput.NowInput = InputController.InputState.EditPlan;
        BackViewAll();
    }

    public void RestThingMenu()
    {
        // x = 210 is the hidden position used by every hide path in this class; x = 2 is the shown
        // position.
        TweenPosition.Begin(ThingsMenu, 0.2f, new Vector3(210f, 0f, 0f));
    }

    public void FocusToArea()
    {
        // AreaCenter is offset by the area's world x and z, so the centre is in world XZ; the
        // camera is then placed 5 units above it.
        AreaCenterPos = TargArea.AreaCenter() + new Vector2(TargArea.transform.position.x, TargArea.transform.position.z) ;
        AreaWidth = TargArea.MaxX() - TargArea.MinX();
        AreaHight = TargArea.MaxY() - TargArea.MinY();

        // Tall areas fit by height, others by width. Example: 8 wide, 4 high gives ratio 0.5, so
        // size = 8 × 0.5 × 0.75 + 1.5 = 4.5; 4 wide, 6 high gives ratio 1.5, so size = 6 × 0.5 +
        // 1.5 = 4.5.
        if (AreaHight / AreaWidth > 0.75f)
        {
            FocusSize = AreaHight * 0.5f + 1.5f;
        }
        else
        {
            FocusSize = AreaWidth * 0.5f * 0.75f + 1.5f;
        }


        TweenPosition.Begin(InputController.TheInput.WorldCamera.gameObject, 0.2f, new Vector3(AreaCenterPos.x, 5, AreaCenterPos.y));
        TweenOrthoSize.Begin(InputController.TheInput.WorldCamera.gameObject, 0.2f, FocusSize);
    }

    public void BackViewAll()
    {
        PlanController.ThePlan.ResetView();
    }

    /// <summary>
    /// Toggles the selected wall between aisle and normal. Curved walls and walls that hold doors
    /// or windows are refused with a notice.
    /// </summary>
    public void SetCross()
    {
        if (TargWall)
        {
            if (TargWall.RoundLong != 0f)
            {
                NoticePanel.TheNoticeP.StartToNotice("无法标记", "曲面墙无法被标记为过道，请先将其恢复为正常墙体。");
                return;
            }

            if (TargWall.ThingsList.Count > 0)
            {
                NoticePanel.TheNoticeP.StartToNotice("无法标记", "墙面上存在门窗，请先将其删除在标记。");
                return;
            }

            TargWall.IsCross = !TargWall.IsCross;

            if (TargWall.IsCross)
            {
                TheGlobalControl.AnalyEvent("MarkingAisle");
                TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.CrossShowMat;
                RevokeControl.TheRevokeControl.AddTheInfo(TheAreaControl.TargArea);
            }
            else
            {
                TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.ChooseMat;
                RevokeControl.TheRevokeControl.AddTheInfo(TheAreaControl.TargArea);
            }

            // NoTargWall deselects the wall and chooses its final material from the new IsCross
            // value.
            NoTargWall();
        }
        else
        {
            NoticePanel.TheNoticeP.StartToNotice("未选中墙体", "请先点击选择需要操作的墙体。");
        }
    }

    /// <summary>
    /// Toggles the selected wall between curved and straight. A non-zero RoundLong means curved;
    /// its sign gives the side (Rot180 negates it), and its absolute value is the curve height.
    /// isReDraw only skips the RevokeControl record when a curve is added.
    /// </summary>
    public void SetRoundWall(bool isReDraw = false)
    {
        if (TargWall)
        {
            // The analytics event fires before the aisle check, so it is sent even when the
            // command is refused.
            TheGlobalControl.AnalyEvent("MarkerWall");

            if (TargWall.IsCross)
            {
                NoticePanel.TheNoticeP.StartToNotice("无法标记", "过道无法被标记为曲面墙，请先将其恢复为正常墙体。");
                return;
            }


            if (TargWall.RoundLong != 0)
            {
                TargWall.RoundLong = 0;
                TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.ChooseMat;
                TargWall.TheRenderer.colorGradient = PlanController.ThePlan.DefaultColor;
                RevokeControl.TheRevokeControl.AddTheInfo(TheAreaControl.TargArea);
            }
            else
            {
                //门窗禁止曲面
                if (TargWall.ThingsList.Count > 0)
                {
                    NoticePanel.TheNoticeP.StartToNotice("无法标记", "墙上存在门窗等组件时需要先将其删掉。");
                    return;
                }


                // Only axis-aligned walls (0.01 tolerance) can be curved, with a default height of
                // a quarter of their length. Example: a wall from z = 0 to z = 4 at equal x gets
                // RoundLong = 1. Slanted walls are refused.
                if (Mathf.Abs(TargWall.StartPoint.GetPos().x - TargWall.EndPoint.GetPos().x) < 0.01f)
                {
                    TargWall.RoundLong = Mathf.Abs(TargWall.StartPoint.GetPos().z - TargWall.EndPoint.GetPos().z) * 0.25f;
                }
                else if (Mathf.Abs(TargWall.StartPoint.GetPos().z - TargWall.EndPoint.GetPos().z) < 0.01f)
                {
                    TargWall.RoundLong = Mathf.Abs(TargWall.StartPoint.GetPos().x - TargWall.EndPoint.GetPos().x) * 0.25f;
                }
                else
                {
                    NoticePanel.TheNoticeP.StartToNotice("功能未开放", "暂不支持设置倾斜墙面为曲面墙。");
                    return;
                }

                TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.RoundWallMat;
                if (!isReDraw) RevokeControl.TheRevokeControl.AddTheInfo(TheAreaControl.TargArea);
            }


            // Curving changes the area's outline, so area totals are recomputed and the camera
            // refits before the wall is deselected.
            PlanController.ThePlan.RefreshAreaSum();
            FocusToArea();
            NoTargWall();
        }
        else
        {
            NoticePanel.TheNoticeP.StartToNotice("未选中墙体", "请先点击选择需要操作的墙体。");
        }
    }

    //选中点
    public void ChooseTargPoint(ThePoint TheW)
    {

    }

    /// <summary>
    /// Sets each centre point of the area back to DefaultMat and y = 0 in local space.
    /// </summary>
    public void NoTargetPoint()
    {
        for (int i = 0; i < TargArea.CenterPoints.Count; i++)
        {
            ThePoint TheCPoint = TargArea.CenterPoints[i];
            TheCPoint.TheRenderer.sharedMaterial = PlanController.ThePlan.DefaultMat;
            TheCPoint.transform.localPosition = new Vector3(TheCPoint.transform.localPosition.x, 0f, TheCPoint.transform.localPosition.z);
        }
    }

    //选中墙体
    public void ChooseTargWall(TheWall TheW, bool drag = false)
    {
        NoTargWall();
        NoTargThing();

        TargWall = TheW;
        TargWall.transform.localPosition += Vector3.up * 0.1f;



        // Curved walls and aisles open the things menu; curved walls also switch the width labels
        // to curve-height wording, which NoTargWall restores.
        if (TargWall.RoundLong != 0)
        {
            TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.ChooseMat;
            TweenPosition.Begin(ThingsMenu, 0.2f, new Vector3(2f, 0f, 0f));
            WidthButtonLabel.text = "曲面高度";
            SetWidthLabel.text = "设定曲面高度";
        }
        else if (TargWall.IsCross)
        {
            TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.ChooseMat;
            TweenPosition.Begin(ThingsMenu, 0.2f, new Vector3(2f, 0f, 0f));

        }
        else
        {
            TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.ChooseMat;
            
        }

        if (!TheGlobalControl.HasRangeFinder && !drag)
        {
            TheGlobalControl.IsDrag = false;
            TheTagMoveControl.TheTag.ToMoveWall(TargWall);

        }

        if (drag)
        {
            TheGlobalControl.IsDrag = true;
        }
    }

    /// <summary>
    /// The material is picked in the order aisle, curved, default, so a wall's look after
    /// deselection follows its flags.
    /// </summary>
    public void NoTargWall()
    {
        if (TargWall)
        {
            if (TargWall.IsCross)
            {
                TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.CrossShowMat;
            }
            else if (TargWall.RoundLong != 0)
            {
                TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.RoundWallMat;
            }
            else
            {
                TargWall.TheRenderer.sharedMaterial = PlanController.ThePlan.DefaultMat;
            }


            TweenPosition.Begin(ThingsMenu, 0.2f, new Vector3(210f, 0f, 0f));
            TargWall.transform.localPosition = new Vector3(TargWall.transform.localPosition.x, 0f, TargWall.transform.localPosition.z);
            TargWall = null;

            WidthButtonLabel.text = "设宽度";
            SetWidthLabel.text = "设定宽度";

            // The tag objects are null-checked, since they may not exist yet.
            if (TheTagMoveControl.TheTag.TheWallMoveTag)
            {
                TheTagMoveControl.TheTag.TheWallMoveTag.SetActive(false);
            }

            if (TheTagMoveControl.TheTag.TheKneePoint)
            {
                TheTagMoveControl.TheTag.TheKneePoint.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Selection of a door/window is shown through its colour gradient, not its material, and
    /// NoTargThing resets it to DefaultColor.
    /// </summary>
    public void ChooseTargThing(LineRenderer TheThing)
    {
        NoTargWall();
        NoTargThing();


        TweenPosition.Begin(ThingsMenu, 0.2f, new Vector3(2f, 0f, 0f));
        TargThing = TheThing;
        TheThing.colorGradient = PlanController.ThePlan.ChoosedColor;
    }

    public void NoTargThing()
    {
        if (TargThing)
        {
            TargThing.colorGradient = PlanController.ThePlan.DefaultColor;
            TargThing = null;
            TweenPosition.Begin(ThingsMenu, 0.2f, new Vector3(210f, 0f, 0f));
        }
    }

    /// <summary>
    /// Adds a door only to straight, non-aisle walls, then selects the last entry of ThingsList,
    /// taken to be the door just added. The sliding-door and window methods below follow the same
    /// steps.
    /// </summary>
    public void AddDoor0ToWall()
    {
        TheGlobalControl.AnalyEvent("AddOrdinaryDoor");

        if (TargWall)
        {
            if (TargWall.RoundLong == 0 && !TargWall.IsCross)
            {
                TargWall.AddDoor0();
                ChooseTargThing(TargWall.ThingsList[TargWall.ThingsList.Count - 1]);
            }
            else
            {
                NoticePanel.TheNoticeP.StartToNotice("添加失败", "曲面墙/过道上无法添加门，请先将其恢复为正常墙体。");
            }
        }
        else
        {
            NoticePanel.TheNoticeP.StartToNotice("未选中墙体", "请先点击选择需要操作的墙体。");
        }
    }

    public void AddDoor1ToWall()
    {
        TheGlobalControl.AnalyEvent("AddSlidingDoor");
        if (TargWall)
        {
            if (TargWall.RoundLong == 0 && !TargWall.IsCross)
            {
                TargWall.AddDoor1();
                ChooseTargThing(TargWall.ThingsList[TargWall.ThingsList.Count - 1]);
            }
            else
            {
                NoticePanel.TheNoticeP.StartToNotice("添加失败", "曲面墙/过道上无法添加门，请先将其恢复为正常墙体。");
            }
        }
        else
        {
            NoticePanel.TheNoticeP.StartToNotice("未选中墙体", "请先点击选择需要操作的墙体。");
        }
    }

    public void AddWindow0ToWall()
    {
        TheGlobalControl.AnalyEvent("AddOrdinaryWindow");

        if (TargWall)
        {
            if (TargWall.RoundLong == 0 && !TargWall.IsCross)
            {
                TargWall.AddWindow0();
                ChooseTargThing(TargWall.ThingsList[TargWall.ThingsList.Count - 1]);
            }
            else
            {
                NoticePanel.TheNoticeP.StartToNotice("添加失败", "曲面墙/过道上无法添加窗，请先将其恢复为正常墙体。");
            }
        }
        else
        {
            NoticePanel.TheNoticeP.StartToNotice("未选中墙体", "请先点击选择需要操作的墙体。");
        }
    }

    /// <summary>
    /// A selected Door0 line switches between Door01Mat and Door0Mat on each call and is turned
    /// 180° about Y when MatOne reaches 2. Starting from IsOne true and MatOne 1, the first call
    /// rotates, the second only swaps back, the third rotates again. A selected curved wall has its
    /// curve moved to the other side by negating RoundLong.
    /// </summary>
    public void Rot180()
    {
        TheGlobalControl.AnalyEvent("Filp");

        if (TargThing && TargThing.name == "Door0")
        {
            if (IsOne)
            {
                IsOne = false;
                TargThing.sharedMaterial = PlanController.ThePlan.Door01Mat;
                MatOne++;
            }
            else
            {
                IsOne = true;
                TargThing.sharedMaterial = PlanController.ThePlan.Door0Mat;
                MatOne++;
            }

            if (MatOne == 2)
            {
                MatOne = 0;
                TargThing.transform.localEulerAngles = new Vector3(0f, TargThing.transform.localEulerAngles.y + 180, 0f);
            }
        }
        else if (TargWall && TargWall.RoundLong != 0f)
        {
            TargWall.RoundLong = TargWall.RoundLong * -1;
            PlanController.ThePlan.RefreshAreaSum();
        }

        TheTagMoveControl.TheTag.ToMoveWall(TargWall);

        RevokeControl.TheRevokeControl.AddTheInfo(TheAreaControl.TargArea);
    }

    float SetAngle(LineRenderer TheWall)
    {
        // Direction in degrees of the line from point 0 to point 1 in the XZ plane; for example
        // (0,0,0) to (0,0,1) gives 90.
        return Mathf.Atan2(TheWall.GetPosition(1).z - TheWall.GetPosition(0).z, TheWall.GetPosition(1).x - TheWall.GetPosition(0).x) / Mathf.PI * 180;
    }

    public void DeleteThing()
    {
        TheGlobalControl.AnalyEvent("EditDelete");
        if (TargThing || TargWall)
        {
            StartCoroutine(ToMakeSureDelete());
        }
    }

    /// <summary>
    /// Polls the ask panel every 0.1 s until ChooseEnd is set; SureToDelete runs only on a yes.
    /// </summary>
    IEnumerator ToMakeSureDelete()
    {
        AskPanel.TheAskP.StartToAskYesOrNo("删除", "您确认要删除吗？此操作无法恢复。");
        while (!AskPanel.TheAskP.ChooseEnd)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (AskPanel.TheAskP.ChooseValue)
        {
            SureToDelete();
        }
    }



    /// <summary>
    /// Only one of TargThing and TargWall can be set. For a wall, "delete" reverts a curve or aisle
    /// through the toggle methods, and each toggle deselects the wall, so the later checks see
    /// null. A plain wall is left as it is.
    /// </summary>
    private void SureToDelete()
    {
        if (TargThing)
        {
            TargThing.transform.parent.GetComponent<TheWall>().DeleteThing(TargThing);
            NoTargThing();
            RevokeControl.TheRevokeControl.AddTheInfo(TheAreaControl.TargArea);
        }

        if (TargWall && TargWall.RoundLong != 0)
        {
            SetRoundWall();
            TweenPosition.Begin(ThingsMenu, 0.2f, new Vector3(210f, 0f, 0f));
        }

        if (TargWall && TargWall.IsCross)
        {
            SetCross();
            TweenPosition.Begin(ThingsMenu, 0.2f, new Vector3(210f, 0f, 0f));
        }
    }

    /// <summary>
    /// Prefills the input with the selected line's width or the absolute curve height. Aisles are
    /// refused. With a plain wall selected, the panel opens with the previous text.
    /// </summary>
    public void ToViewSetWidth()
    {
        TheGlobalControl.AnalyEvent("SetWidth");
        if (TargThing)
        {
            WidthInput.value = DataManager.TheData.GoodFloat(TargThing.widthMultiplier);
        }
        else if (TargWall && TargWall.RoundLong != 0)
        {
            WidthInput.value = DataManager.TheData.GoodFloat(Mathf.Abs(TargWall.RoundLong));
        }
        else if (TargWall && TargWall.IsCross)
        {
            NoticePanel.TheNoticeP.StartToNotice("无法设定宽度", "抱歉，过道无法设定宽度。");
            return;
        }



        SetWidthPanel.SetActive(true);
        TweenAlpha.Begin(SetWidthPanel, 0.2f, 1f);

        if (TheGlobalControl.HasRangeFinder)
        {
            // With a range finder, each measured value is routed into the input through
            // SetWidthByBT; ToHideSetWidth removes that callback.
            DataManager.TheData.SetTheBTAuto(SetWidthByBT, false);
        }
    }

    public void ToHideSetWidth()
    {
        DataManager.TheData.SetTheBTAuto(null, false);
        TweenAlpha.Begin(SetWidthPanel, 0.2f, 0f);
        // Deactivation waits 0.2 s so the 0.2 s fade-out can finish first.
        Invoke("SetWidthHide", 0.2f);
    }

    public void SetWidthByBT(float TheWidth)
    {
        WidthInput.value = string.Empty + TheWidth;
    }

    private void SetWidthHide()
    {
        SetWidthPanel.SetActive(false);
    }

    public void SureToSetWidth()
    {
        float TheWidth;
        if (!float.TryParse(WidthInput.value, out TheWidth))
        {
            if (TargWall && TargWall.RoundLong != 0)
            {
                NoticePanel.TheNoticeP.StartToNotice("无效高度", "请正确输入高度信息。");
            }
            else
            {
                NoticePanel.TheNoticeP.StartToNotice("无效宽度", "请正确输入宽度信息。");
            }
            return;
        }

        // Accepted range is 0.1 to 10 m; text that is not a number got the notice above.
        if (float.Parse(WidthInput.value) < 0.1f || float.Parse(WidthInput.value) > 10f)
        {
            if (TargWall && TargWall.RoundLong != 0)
            {
                NoticePanel.TheNoticeP.StartToNotice("无效高度", "请输入10m以内的高度。");
            }
            else
            {
                NoticePanel.TheNoticeP.StartToNotice("无效宽度", "请输入10m以内的宽度。");
            }
            return;
        }

        // For a door/window, the width is capped at the parent wall's length minus one WallWidth.
        // The length comes from the parent LineRenderer for axis-aligned walls (0.1 tolerance) or
        // from the TheWall points for slanted ones. Values above the cap are clamped without a
        // notice.
        TheWidth = float.Parse(WidthInput.value);

        if (TargThing)
        {
            LineRenderer TheLine = TargThing;
            LineRenderer TheParentW = TargThing.transform.parent.GetComponent<LineRenderer>();
            float MaxWidth = 0f;
            bool IsSlant = false;

            //直墙
            if (Mathf.Abs(TheParentW.GetPosition(0).x - TheParentW.GetPosition(1).x) < 0.1f)
            {
                MaxWidth = Mathf.Abs(TheParentW.GetPosition(0).z - TheParentW.GetPosition(1).z) - PlanController.ThePlan.WallWidth;
            }
            else if (Mathf.Abs(TheParentW.GetPosition(0).z - TheParentW.GetPosition(1).z) < 0.1f)
            {
                MaxWidth = Mathf.Abs(TheParentW.GetPosition(0).x - TheParentW.GetPosition(1).x) - PlanController.ThePlan.WallWidth;
            }
            else
            {
                IsSlant = true;
                TheWall TheParentV = TargThing.transform.parent.GetComponent<TheWall>();

                MaxWidth = Vector3.Distance(TheParentV.StartPoint.GetPos(), TheParentV.EndPoint.GetPos()) - PlanController.ThePlan.WallWidth;

                if (TheWidth > MaxWidth)
                {
                    TheWidth = MaxWidth;
                }
                TargThing.widthMultiplier = TheWidth;

                // For Door0, the second point is moved to width − 0.075 so the drawn line keeps
                // pace with the new width.
                if (TargThing.name == "Door0")
                {
                    TargThing.SetPosition(1, new Vector3(TheWidth - 0.075f, 0f, 0f));
                }
            }

            if (!IsSlant)
            {
                if (TheWidth > MaxWidth)
                {
                    TheWidth = MaxWidth;
                }
                TheLine.widthMultiplier = TheWidth;

                if (TargThing.name == "Door0")
                {
                    TargThing.SetPosition(1, new Vector3(TheWidth - 0.075f, 0f, 0f));
                }
            }


            // On axis-aligned walls, the line's local centre is shifted so that centre ± width/2
            // stays within the wall ends inset by WallWidth/2. Example: wall x 0..4, WallWidth
            // 0.2, width 1 at x = 3.6: the right edge 4.1 exceeds 3.9, so the centre moves to 4 −
            // 0.5 − 0.1 = 3.4. Lines on slanted walls are not moved.
            if (Mathf.Abs(TheParentW.GetPosition(0).x - TheParentW.GetPosition(1).x) < 0.1f)
            {
                if (TheLine.transform.localPosition.z + TheLine.widthMultiplier * 0.5f > Mathf.Max(TheParentW.GetPosition(0).z, TheParentW.GetPosition(1).z) - PlanController.ThePlan.WallWidth * 0.5f)
                {
                    TheLine.transform.localPosition = new Vector3(TheLine.transform.localPosition.x, TheLine.transform.localPosition.y, Mathf.Max(TheParentW.GetPosition(0).z, TheParentW.GetPosition(1).z) - TheLine.widthMultiplier * 0.5f - PlanController.ThePlan.WallWidth * 0.5f);
                }


                if (TheLine.transform.localPosition.z - TheLine.widthMultiplier * 0.5f < Mathf.Min(TheParentW.GetPosition(0).z, TheParentW.GetPosition(1).z) + PlanController.ThePlan.WallWidth * 0.5f)
                {
                    TheLine.transform.localPosition = new Vector3(TheLine.transform.localPosition.x, TheLine.transform.localPosition.y, Mathf.Min(TheParentW.GetPosition(0).z, TheParentW.GetPosition(1).z) + TheLine.widthMultiplier * 0.5f + PlanController.ThePlan.WallWidth * 0.5f);
                }
            }
            else if (Mathf.Abs(TheParentW.GetPosition(0).z - TheParentW.GetPosition(1).z) < 0.1f)
            {

                if (TheLine.transform.localPosition.x + TheLine.widthMultiplier * 0.5f > Mathf.Max(TheParentW.GetPosition(0).x, TheParentW.GetPosition(1).x) - PlanController.ThePlan.WallWidth * 0.5f)
                {
                    TheLine.transform.localPosition = new Vector3(Mathf.Max(TheParentW.GetPosition(0).x, TheParentW.GetPosition(1).x) - TheLine.widthMultiplier * 0.5f - PlanController.ThePlan.WallWidth * 0.5f, TheLine.transform.localPosition.y, TheLine.transform.localPosition.z);
                }


                if (TheLine.transform.localPosition.x - TheLine.widthMultiplier * 0.5f < Mathf.Min(TheParentW.GetPosition(0).x, TheParentW.GetPosition(1).x) + PlanController.ThePlan.WallWidth * 0.5f)
                {
                    TheLine.transform.localPosition = new Vector3(Mathf.Min(TheParentW.GetPosition(0).x, TheParentW.GetPosition(1).x) + TheLine.widthMultiplier * 0.5f + PlanController.ThePlan.WallWidth * 0.5f, TheLine.transform.localPosition.y, TheLine.transform.localPosition.z);
                }

            }
        }
        else if (TargWall && TargWall.RoundLong != 0)
        {
            // The new height keeps the old sign, so the curve stays on the side chosen by Rot180.
            if (TargWall.RoundLong > 0)
            {
                TargWall.RoundLong = TheWidth;
            }
            else
            {
                TargWall.RoundLong = -TheWidth;
            }

            PlanController.ThePlan.RefreshAreaSum();
        }

        FocusToArea();
        ToHideSetWidth();
        RevokeControl.TheRevokeControl.AddTheInfo(TheAreaControl.TargArea);
    }

}
