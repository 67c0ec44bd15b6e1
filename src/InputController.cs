/*
 * Turns touch and mouse-wheel input into edits of a floor plan. In plan mode, one finger pans the
 * camera, a tap selects a room, and dragging the selected room moves it and snaps it to walls and
 * corners of other rooms. In room mode, taps pick doors, windows, walls or wall points. Drags then
 * slide a door or window along its wall, or move a wall or point and rebuild the room. Update
 * finds where a touch starts and ends by comparing Input.touchCount with LastFrameTouchCount. Drag
 * state lives in shared fields that are set when a touch starts and cleared when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class InputController : MonoBehaviour
{
    /// <summary>
    /// Set to this instance in Awake, which gives other scripts static access to it; if more than
    /// one instance exists, the last to wake wins.
    /// </summary>
    public static InputController TheInput;
    /// <summary>
    /// Camera whose orthographic size is zoomed and whose local X and Z are panned; it also
    /// projects every touch into plan coordinates.
    /// </summary>
    public Camera WorldCamera;
    /// <summary>
    /// Background UI object: a touch starts a drag, pan or pinch only when UICamera.selectedObject
    /// equals it, so touches that land on other widgets move nothing.
    /// </summary>
    public GameObject TheUI;
    /// <summary>
    /// While this panel is active, Update returns at once and no input is handled.
    /// </summary>
    public GameObject DirectionPanel;
    /// <summary>
    /// Only EditPlan and EditArea have a branch in Update; in any other state only wheel and pinch
    /// zoom run.
    /// </summary>
    public enum InputState
    {
        EditPlan=1,
        EditArea=2,
        EditThings=3
    }
    public InputState NowInput=InputState.EditPlan;
    /// <summary>
    /// The room dragged in plan mode, with its transform; both are set together when a finger lands
    /// on the selected room and cleared on release.
    /// </summary>
    public Transform AreaTrans;
    public TheArea TargetArea;
    /// <summary>
    /// Door or window line renderer held by the finger in room mode; while it is set, drags slide
    /// it along its wall instead of moving walls, points or the camera.
    /// </summary>
    public LineRenderer TargThing;
    /// <summary>
    /// Wall point and wall picked under the finger when there is no range finder; at most one of
    /// them drives a drag, and a point takes priority over a wall.
    /// </summary>
    private ThePoint TheTargetPoint;
    private TheWall TargWall;
    List<Vector2> TheNewPos = new List<Vector2>();
    private PlanController ThePlan;
    /// <summary>
    /// Snap limits in world units: a parallel wall within 0.4, or a corner within 0.2, of another
    /// room pulls the dragged room onto it.
    /// </summary>
    public float WallAdsorbDis=0.4f;
    public float PointAdsorbDis = 0.2f;

    /// <summary>
    /// Scratch distance shared by FindTouchTarget and FindTouchedWall; each of them overwrites it
    /// before reading it.
    /// </summary>
    private float InputDistance;
    private float TheDis;
    private float TheDisToPointStart;
    private float TheDisToPointEnd;

    /// <summary>
    /// CanDrag marks a single-finger gesture that began on the background, and CanDragPlan marks
    /// that this gesture pans the camera. CanRevoke means a wall or point moved during the gesture,
    /// so an undo record is owed on release.
    /// </summary>
    private bool CanDrag;
    private bool CanDragPlan;
    private bool CanRevoke;
    private Vector3 TouchPos;
    private Vector3 TouchOffset;

    /// <summary>
    /// Screen position of the finger at the previous pan step. It gives the pan delta and, on
    /// release, the end point for tap detection.
    /// </summary>
    private Vector3 LastTouchPos;

    /// <summary>
    /// StartTouchPos and StartTouchTime mark the start of a possible tap; LastFrameTouchCount lets
    /// Update find the frames where a finger lands or lifts.
    /// </summary>
    private Vector2 StartTouchPos;
    private int LastFrameTouchCount;

    /// <summary>
    /// Wall and point drags aim at the finger position plus 1.2 times this frame's movement.
    /// TouchDis is the 0.3-unit pick radius for walls.
    /// </summary>
    private float TheSensitivity = 1.2f;
    private float TouchDis = 0.3f;

#region Control Camera Drag
    /// <summary>
    /// Camera local X and Z are each clamped to plus or minus this value when panning.
    /// </summary>
    public float MaxCameraOffset=20f;
    /// <summary>
    /// Pinch state: CanUseTwoFinger is set only when the second finger lands while the background
    /// is selected. Finger gaps are stored as screen pixels times 0.01.
    /// </summary>
    private bool CanUseTwoFinger;
    private float FingerStartDis;
    private float FingerLastDis;
#endregion

#region Control Camera Scale
    /// <summary>
    /// Limits on the camera's orthographic size: 3 is the closest zoom and 20 the farthest.
    /// </summary>
    public float MaxCameraSize=20f;
    public float MinCameraSize=3f;
    /// <summary>
    /// Time the current possible tap began; a release within 0.5 seconds of it can count as a tap.
    /// </summary>
    private float StartTouchTime;
    private float StartTime;
#endregion

#region Adsorb
    /// <summary>
    /// Working data for snapping in OnInputGoseOn. Names ending in 0 refer to the dragged room and
    /// names ending in 1 to the room it is compared with. The offsets keep the best candidate found
    /// so far in the current call.
    /// </summary>
    private List<ThePoint> AreaPoints0;
    private List<ThePoint> AreaPoints1;
    private List<TheWall> AreaWall0;
    private List<TheWall> AreaWall1;
    private bool CanAdsorbPoint;
    private bool CanAdsorbWallX;
    private bool CanAdsorbWallY;
    private Vector3 PointAdsorbOffset;
    private Vector3 PointOffset;
    private float WallAdsorbOffset;
    private float WallOffsetX;
    private float WallOffsetY;
    private Vector2 RealPos0;
    private Vector2 RealPos1;
    private float RealXY0;
    private float RealXY1;
#endregion
    private void Awake()
    {
        TheInput=this;
    }
    /// <summary>
    /// Pinch zoom starts only after the finger gap has changed by more than 0.1 (10 pixels) from
    /// where the pinch began.
    /// </summary>
    public float MinScalDIs=0.1f;
    /// <summary>
    /// Caches PlanController.ThePlan; FindTouchTarget, OnInputGoseOn and the door and window tests
    /// read this cached field.
    /// </summary>
    void Start()
    {
        ThePlan=PlanController.ThePlan;
    }

    void Update()
    {
        
        // Returning here also skips the LastFrameTouchCount update at the end of Update. So after
        // the panel closes, touch changes are compared with the last frame handled before it
        // opened.
        if(DirectionPanel.activeSelf){
            return;
        }

#region Control Camera Scale and Drag
        // Wheel input is reversed and doubled: scrolling by +0.1 shrinks the orthographic size by
        // 0.2, which zooms in.
        if(Input.GetAxis("Mouse ScrollWheel")!=0){
            SetCameraScale(Input.GetAxis("Mouse ScrollWheel")*-2);
        }
        // Each frame applies the negated change since the previous frame, but only once the total
        // change since the pinch began exceeds MinScalDIs. Example: a start gap of 300 px (3.0)
        // growing to 320 px (3.2) gives 0.2 > 0.1, so the size shrinks and the view zooms in.
        if(CanUseTwoFinger&&Input.touchCount==2){
            float TheNewDis=Vector2.Distance(Input.touches[0].position,Input.touches[1].position)*0.01f;
            if(Mathf.Abs(FingerStartDis-TheNewDis)>MinScalDIs){
                float ChangeValue=(TheNewDis-FingerLastDis);
                SetCameraScale(-ChangeValue);
            }
            // This is updated even below the threshold. Once the threshold is crossed, only the
            // latest per-frame change is applied, not the whole change built up before it.
            FingerLastDis=TheNewDis;
        }
        // The second finger landed this frame, so the baseline gap is recorded. The pinch block
        // above runs earlier in the frame with CanUseTwoFinger still unset, so this frame does not
        // zoom.
        if(LastFrameTouchCount!=2&&Input.touchCount==2){
            FingerStartDis=Vector2.Distance(Input.touches[0].position,Input.touches[1].position)*0.01f;
            FingerLastDis=FingerStartDis;


            // Pinch zoom is enabled only if the background was the selected UI object when the
            // second finger landed.
            if(UICamera.selectedObject== TheUI){
                CanUseTwoFinger=true;
            }
        }
        // Lifting either finger ends the pinch; a new pinch needs both fingers to land again.
        if(LastFrameTouchCount==2&&Input.touchCount!=2){
            CanUseTwoFinger=false;
        }
#endregion

        // Plan mode: a single held finger either drags the selected room or pans the camera.
        if(NowInput==InputState.EditPlan){
            if(CanDrag&&Input.touchCount==1){
                // The camera's world Y is passed as the depth, and only the X and Z of the result
                // are used afterwards, as plan coordinates.
                TouchPos=WorldCamera.ScreenToWorldPoint(new Vector3(Input.touches[0].position.x,Input.touches[0].position.y,WorldCamera.transform.position.y));
                if(TargetArea){
                    OnInputGoseOn(TouchPos);
                }
                else if(CanDragPlan){
                    // The pan delta is measured in world space between the current and previous
                    // finger positions. DragCamera subtracts it, so the plan moves with the
                    // finger.
                    Vector3 CameraOffSet=TouchPos-WorldCamera.ScreenToWorldPoint(new Vector3(LastTouchPos.x,LastTouchPos.y,WorldCamera.transform.position.y));
                    LastTouchPos=Input.touches[0].position;
                    DragCamera(CameraOffSet);
                }
            }
            // Runs on the frame the lone finger stops being the only touch, whether it lifted or a
            // second finger joined.
            if(LastFrameTouchCount==1&&Input.touchCount!=1){

                // A release of every finger counts as a tap when it lasts under 0.5 s and moves under
                // 10 pixels; a second finger starts a pinch. A tap selects the room under the finger,
                // or clears the selection if there is none.
                if(Input.touchCount==0&&Time.time-StartTouchTime<0.5f&&Vector2.Distance((Vector2)LastTouchPos,StartTouchPos)<10){
                    TheArea TA=FindTouchTarget(WorldCamera.ScreenToWorldPoint(new Vector3(LastTouchPos.x,LastTouchPos.y,WorldCamera.transform.position.y)));
                    if(TA){
                        // Selecting a room goes through the area UI, which holds the selection
                        // that the next touch checks with FindTouchTarget.
                        UIController.TheUI.TheAreaM.AddTarg(TA);
                    }
                    else{
                        UIController.TheUI.TheAreaM.NoTarg();
                    }
                }


                // If a room was dragged, FindAdsorbArea and AutoAlign run on it while TargetArea
                // is still set. DisAdsorbArea was called on it when the drag began. Then the drag
                // state is cleared and RefreshAreaSum runs.
                CanDragPlan=false;
                CanDrag=false;
                if(TargetArea){
                    TargetArea.FindAdsorbArea();
                    TargetArea.AutoAlign();
                }
                TargetArea=null;
                AreaTrans=null;
                PlanController.ThePlan.RefreshAreaSum();
            }
            // A finger lands on the background. If it lands inside the room already selected in
            // the UI, that room is grabbed; otherwise the touch may become a tap or a camera pan.
            if(LastFrameTouchCount==0&&Input.touchCount==1){

                if(UICamera.selectedObject==TheUI){
                    CanDrag=true;
                    TouchPos=WorldCamera.ScreenToWorldPoint(new Vector3(Input.touches[0].position.x,Input.touches[0].position.y,WorldCamera.transform.position.y));
                    // FindTouchTarget returns null when no room contains the point. The second
                    // check stops an empty selection from matching such a miss.
                    if(UIController.TheUI.TheAreaM.TargArea==FindTouchTarget(TouchPos)&&UIController.TheUI.TheAreaM.TargArea){
                        TargetArea=UIController.TheUI.TheAreaM.TargArea;
                        AreaTrans=TargetArea.transform;
                        TargetArea.DisAdsorbArea();
                        // The grab offset keeps the room under the same spot of the finger, so its
                        // origin does not jump to the touch. Example: a room at (2,0,2) touched at
                        // (3,0,5) gives the offset (1,0,3), and a later touch at (4,0,6) moves the
                        // room to (3,y,3).
                        TouchOffset= TouchPos-AreaTrans.position;
                        TargThing=null;
                    }
                    else{
                        StartTouchPos=Input.touches[0].position;
                        StartTouchTime=Time.time;
                        LastTouchPos=StartTouchPos;
                        CanDragPlan=true;
                    }
                }
                else{
                    // A touch that starts on another widget clears all drag state, so nothing
                    // moves for the rest of that touch.
                    CanDragPlan=false;
                    CanDrag=false;
                    TargetArea=null;
                    AreaTrans=null;
                    TargThing=null;
                }


                

            }
        }
        else if(NowInput==InputState.EditArea){
            // Room mode with one finger held: a held door or window slides along its wall each
            // frame, and its undo record is pushed on the frame the touch ends.
            if(CanDrag&&Input.touchCount==1){
                TouchPos=WorldCamera.ScreenToWorldPoint(new Vector3(Input.touches[0].position.x,Input.touches[0].position.y,WorldCamera.transform.position.y));
                if(TargThing){
                    ToDragDoorAndWind(TouchPos);
                    if(Input.GetTouch(0).phase==TouchPhase.Ended){
                        RevokeControl.TheRevokeControl.AddTheInfo(EditArea.TheAreaControl.TargArea);
                    }
                }
                if(TargetArea){
                    OnInputGoseOn(TouchPos);
                }
                else if(CanDragPlan){
                    Vector3 CameraOffSet=TouchPos-WorldCamera.ScreenToWorldPoint(new Vector3(LastTouchPos.x,LastTouchPos.y,WorldCamera.transform.position.y));
                    DragCamera(CameraOffSet);
                }
                // Unlike plan mode, LastTouchPos follows the finger on every frame here. Tap
                // detection on release therefore compares the final finger position with the
                // start.
                LastTouchPos=Input.touches[0].position;

            }
            // The finger grabs a door or window only if that item is the one already selected in
            // the UI and lies under the finger. The three kinds are tested in the order Door0,
            // Door1, Window0.
            if(LastFrameTouchCount==0&&Input.touchCount==1&&UICamera.selectedObject==TheUI){
                CanDrag=true;
                TouchPos=WorldCamera.ScreenToWorldPoint(new Vector3(Input.touches[0].position.x,Input.touches[0].position.y,WorldCamera.transform.position.y));
                // Each finder returns null on a miss. Without the non-null check, a miss would
                // match an empty selection.
                if(UIController.TheUI.TheEditA.TargThing==FindTouchedDoor0(TouchPos,UIController.TheUI.TheEditA.TargArea)&&UIController.TheUI.TheEditA.TargThing){
                    TargThing=UIController.TheUI.TheEditA.TargThing;
                    TargWall=null;
                    TheTargetPoint=null;
                    CanDragPlan=false;
                }
                else if(UIController.TheUI.TheEditA.TargThing==FindTouchedDoor1(TouchPos,UIController.TheUI.TheEditA.TargArea)&&UIController.TheUI.TheEditA.TargThing){
                    TargThing=UIController.TheUI.TheEditA.TargThing;
                    TargWall=null;
                    TheTargetPoint=null;
                    CanDragPlan=false;
                }
                else if(UIController.TheUI.TheEditA.TargThing==FindTouchedWind0(TouchPos,UIController.TheUI.TheEditA.TargArea)&&UIController.TheUI.TheEditA.TargThing){
                    TargThing=UIController.TheUI.TheEditA.TargThing;
                    TargWall=null;
                    TheTargetPoint=null;
                    CanDragPlan=false;
                }
                else{
                    // Nothing is held, so the touch is prepared as a possible tap or camera pan.
                    StartTouchPos=Input.touches[0].position;
                    StartTouchTime=Time.time;
                    LastTouchPos=Input.touches[0].position;
                    TargThing=null;
                    CanDragPlan=true;
                }

            }
            if(LastFrameTouchCount==1&&Input.touchCount!=1){
                
                // A tap in room editing, every finger lifted, picks a door or window first. In
                // range-finder mode, if nothing is hit, it tries to pick a wall.
                if(Input.touchCount==0&&Time.time-StartTouchTime<0.5f&&Vector2.Distance((Vector2)LastTouchPos,StartTouchPos)<10){
                    // The tap is resolved at the last recorded finger position, inside the room
                    // being edited.
                    Vector3 InputPos=WorldCamera.ScreenToWorldPoint(new Vector3(LastTouchPos.x,LastTouchPos.y,WorldCamera.transform.position.y));
                    TheArea TA=UIController.TheUI.TheEditA.TargArea;
                    LineRenderer LR;
                    LR=FindTouchedDoor0(InputPos,TA);
                    if(LR){
                        UIController.TheUI.TheEditA.ChooseTargThing(LR);
                        TargWall=null;
                        TheTargetPoint=null;
                        CanDragPlan=false;
                    }
                    else{
                        LineRenderer LR1;
                        LR1=FindTouchedDoor1(InputPos,TA);
                        if(LR1){
                            UIController.TheUI.TheEditA.ChooseTargThing(LR1);
                            TargWall=null;
                            TheTargetPoint=null;
                            CanDragPlan=false;
                        }
                        else{
                            LineRenderer LR2;
                            LR2=FindTouchedWind0(InputPos,TA);
                            if(LR2){
                            UIController.TheUI.TheEditA.ChooseTargThing(LR2);
                            TargWall=null;
                            TheTargetPoint=null;
                            CanDragPlan=false;
                            }
                            else{
                                // Tapping empty space clears the door or window selection and
                                // leaves camera panning enabled.
                                CanDragPlan=true;
                                UIController.TheUI.TheEditA.NoTargThing();
                                // Walls are chosen by tap only when a range finder is present;
                                // without one, they are picked by the per-frame test below.
                                if(TheGlobalControl.HasRangeFinder){
                                    TargWall=FindTouchedWall(InputPos,TA);
                                    if(TargWall){
                                        UIController.TheUI.TheEditA.ChooseTargWall(TargWall,false);
                                    }
                                    else{
                                        UIController.TheUI.TheEditA.NoTargWall();
                                    }
                                }
                            }
                        }
                    }
                    
                }

                // TargThing is cleared on every release, so the next touch must grab the door or
                // window again; the selection in the UI is kept.
                CanDrag=false;
                TargThing=null;
                PlanController.ThePlan.RefreshAreaSum();
            }
            // Without a range finder, walls and wall points are picked and dragged directly. The
            // pick repeats every frame while exactly one finger is down and no door or window is
            // held. After each rebuild, the target is therefore looked up again among the new
            // walls.
            if(!TheGlobalControl.HasRangeFinder){
                if(Input.touchCount==1&&!TargThing){
                    Vector3 InputPos=WorldCamera.ScreenToWorldPoint(new Vector3(Input.touches[0].position.x,Input.touches[0].position.y,WorldCamera.transform.position.y));
                    TheArea TA=UIController.TheUI.TheEditA.TargArea;
                    TheTargetPoint=null;
                    TargWall=null;
                    // A point within 0.4 wins over a wall: a point hit sets TargWall back to null,
                    // so the wall branch below is skipped.
                    TheTargetPoint=FindTouchedPoint(InputPos,TA);
                    TargWall=FindTouchedWall(InputPos,TA);
                    if(TheTargetPoint){
                        TargWall=null;
                        CanDragPlan=false;
                        UIController.TheUI.TheEditA.ChooseTargPoint(TheTargetPoint);
                        UIController.TheUI.TheEditA.NoTargWall();
                    }
                    else{
                        // No point is under the finger, so any previous point selection in the UI
                        // is cleared.
                        UIController.TheUI.TheEditA.NoTargetPoint();
                    }
                    if(TargWall){
                        UIController.TheUI.TheEditA.ChooseTargWall(TargWall,false);
                        UIController.TheUI.TheEditA.NoTargetPoint();

                        TheTagMoveControl.TheTag.ToMoveWall(TargWall);
                        TheTagMoveControl.TheTag.ToShowPonit(TargWall,InputPos);


                        TheTargetPoint=null;
                        CanDragPlan=false;
                    }
                }
                // Wall drag: only a straight wall (RoundLong equal to 0) moves, and only on frames
                // where the finger has moved.
                if(TargWall&&TheTargetPoint==null&&Input.touchCount==1){
                    if(Input.GetTouch(0).phase==TouchPhase.Moved){
                        if(!TargThing&&TargWall.RoundLong==0){
                            CanDragPlan=false;
                            // The aim is the finger position plus 1.2 times this frame's movement.
                            // Example: a 10 px move aims 12 px past where the finger now is.
                            Vector2 OldPos=Input.touches[0].position;
                            Vector2 Offset=Input.GetTouch(0).deltaPosition*TheSensitivity;
                            Vector2 NewPos=OldPos+Offset;
                            Vector2 StartPos=new Vector2(TargWall.StartPoint.transform.position.x,TargWall.StartPoint.transform.position.z);
                            Vector2 EndPos=new Vector2(TargWall.EndPoint.transform.position.x,TargWall.EndPoint.transform.position.z);
                            Vector3 RealPos=WorldCamera.ScreenToWorldPoint(new Vector3(NewPos.x,NewPos.y,WorldCamera.transform.position.y));
                            List<Vector2> Info=new List<Vector2>();

                            Vector2 JustToMove=new Vector2(RealPos.x,RealPos.z);
                            // GetAllInfo takes the room's walls, the held wall's two end points
                            // and the aim point, and returns the new list of room points that
                            // ReInit rebuilds from.
                            Info = Calculator.GetAllInfo(EditArea.TheAreaControl.TargArea.AreaWalls, StartPos, EndPos, JustToMove);
                            // Children are destroyed back to front because DestroyImmediate
                            // removes each child from the list at once, which would shift the
                            // later indices in a forward loop. Children whose names contain Text
                            // or TheKneePonit survive the rebuild.
                            for (int i = EditArea.TheAreaControl.TargArea.transform.childCount-1; i >-1; i--)
                            {
                                if (!EditArea.TheAreaControl.TargArea.transform.GetChild(i).name.Contains("Text") && !EditArea.TheAreaControl.TargArea.transform.GetChild(i).name.Contains("TheKneePonit"))
                            {
                                DestroyImmediate(EditArea.TheAreaControl.TargArea.transform.GetChild(i).gameObject);
                            }
                            }
                            // ReInit creates new walls from the new points. Each new wall then
                            // gets its doors, windows, passage flag and curve back from its
                            // getWallInfo string, through AnayleInfo.
                            EditArea.TheAreaControl.TargArea.ReInit(Info);
                            for (int i = 0; i < EditArea.TheAreaControl.TargArea.AreaWalls.Count; i++)
                            {
                                AnayleInfo(Calculator.getWallInfo(EditArea.TheAreaControl.TargArea.AreaWalls[i],false,EditArea.TheAreaControl.TargArea.AreaWalls), EditArea.TheAreaControl.TargArea.AreaWalls[i]);
                            }
                            PlanController.ThePlan.RefreshAreaSum();
                            TheGlobalControl.TheGlControl.ClearTemp();
                            // Marks that an undo record is owed; it is pushed once when the finger
                            // lifts, not on every drag frame.
                            CanRevoke=true;
                            
                        }
                    }
                }
                // Point drag: the point's current X and Z are passed as both wall ends, so
                // GetAllInfo moves just that point to the aim position.
                if(TheTargetPoint&&TargWall==null&&Input.touchCount==1){
                    if(Input.GetTouch(0).phase==TouchPhase.Moved){
                        if(!TargThing){
                            CanDragPlan=false;
                            Vector2 OldPos=Input.touches[0].position;
                            Vector2 Offset=Input.GetTouch(0).deltaPosition*TheSensitivity;
                            Vector2 NewPos=OldPos+Offset;
                            Vector3 RealPos=WorldCamera.ScreenToWorldPoint(new Vector3(NewPos.x,NewPos.y,WorldCamera.transform.position.y));
                            Vector2 JustToMove=new Vector2(RealPos.x,RealPos.z);
                            Vector2 ToMovePos=new Vector2(TheTargetPoint.transform.position.x,TheTargetPoint.transform.position.z);
                            // A point that ends a curved wall cannot be moved. The user gets a
                            // notice, and the return leaves Update without updating
                            // LastFrameTouchCount or the undo button for this frame.
                            if(IsOnRoung(ToMovePos)){
                                NoticePanel.TheNoticeP.StartToNotice("功能未开放","暂不支持曲面墙端点移动。");
                                return;
                            }
                            List<Vector2> Info=new List<Vector2>();
                            Info = Calculator.GetAllInfo(EditArea.TheAreaControl.TargArea.AreaWalls, ToMovePos, ToMovePos, JustToMove);
                            for (int i = EditArea.TheAreaControl.TargArea.transform.childCount-1; i >-1; i--)
                            {
                                if (!EditArea.TheAreaControl.TargArea.transform.GetChild(i).name.Contains("Text") && !EditArea.TheAreaControl.TargArea.transform.GetChild(i).name.Contains("TheKneePonit"))
                                {
                                DestroyImmediate(EditArea.TheAreaControl.TargArea.transform.GetChild(i).gameObject);
                            }
                            }
                            EditArea.TheAreaControl.TargArea.ReInit(Info);
                            for (int i = 0; i < EditArea.TheAreaControl.TargArea.AreaWalls.Count; i++)
                            {
                                // Here getWallInfo receives null as its third argument, where the
                                // wall-drag branch passes the room's wall list.
                                AnayleInfo(Calculator.getWallInfo(EditArea.TheAreaControl.TargArea.AreaWalls[i],false,null), EditArea.TheAreaControl.TargArea.AreaWalls[i]);
                            }
                            PlanController.ThePlan.RefreshAreaSum();
                            TheGlobalControl.TheGlControl.ClearTemp();
                            CanRevoke=true;
                        }

                    }
                }
                // One undo record per drag: it is pushed on the frame the touch ends, and only if
                // a wall or point actually moved.
                if(Input.touchCount==1){
                    if(Input.GetTouch(0).phase==TouchPhase.Ended&&CanRevoke){
                        CanRevoke=false;
                        CanDragPlan=false;
                        RevokeControl.TheRevokeControl.AddTheInfo(EditArea.TheAreaControl.TargArea);
                    }
                }
            }
            // The undo button state is refreshed every frame in room mode.
            RevokeControl.TheRevokeControl.SetRevokeBtn();
        }
        // This must stay last: the touch-start and release tests above rely on it holding the
        // previous frame's count.
        LastFrameTouchCount= Input.touchCount;
    }

    /// <summary>
    /// True when Pos matches the start or end point of any curved wall (RoundLong not 0) in the
    /// room being edited. Unity's Vector2 equality allows only a tiny difference.
    /// </summary>
    bool IsOnRoung(Vector2 Pos){
        for (int i = 0; i < EditArea.TheAreaControl.TargArea.AreaWalls.Count; i++)
        {
            if(EditArea.TheAreaControl.TargArea.AreaWalls[i].RoundLong!=0){
                if(EditArea.TheAreaControl.TargArea.AreaWalls[i].StartPoint.GetV2Pos()==Pos||EditArea.TheAreaControl.TargArea.AreaWalls[i].EndPoint.GetV2Pos()==Pos){
                    return true;
                }
            }
        }
        return false;
    }
    

    /// <summary>
    /// Data is split on '|'. Field 0 is the passage flag and field 1 is the curve length, where "0"
    /// means a straight wall. Each later field is an object record split on ';'. Fields that a
    /// record leaves out keep their value from the previous record in the loop; the line points
    /// are each record's own.
    /// </summary>
    void AnayleInfo(string Data,TheWall Wall){
        string[] SplitData;
        string[] SplitPos;
        string[] SplitInfo;
        string Type="";
        string Fixed="";
        string IsCross="";
        string RoundLong="";
        string FixedDir="";
        Vector3 Pos=Vector3.zero;
        float Width=0;
        List<Vector3> PosList = new List<Vector3>();
        SplitData=Data.Split('|');   //0 是否是过道.1 弧墙的长度
        IsCross=SplitData[0];
        RoundLong=SplitData[1];

        // Strings of 11 characters or fewer skip record parsing, and only the passage flag and
        // curve length below are applied. Example: "true|0" has 6 characters, so the wall becomes
        // a straight passage with no doors or windows.
        if(Data.Length>11)
        {
           for (int i = 2; i < SplitData.Length; i++)
           {
            //0 墙体类型.1 墙体位置.2 墙体朝向.3 墙体开关类型.4 宽度.5.门垫脚石开始位置.6门垫脚石结束位置
               SplitInfo=SplitData[i].Split(';');
               // Example: "false|0|Window0;1,0,2" holds one record. Pos becomes (1, 1.5, 2), Width
               // is still 0 and the point list is empty, so the call is
               // AddWindow0ForSencod((1,1.5,2), 0, empty list).
               Type=SplitInfo[0];
               PosList = new List<Vector3>();
               if(SplitInfo.Length >= 2)
               {
                SplitPos=SplitInfo[1].Split(',');
                // Only the first and third coordinates are read; the height is fixed at 1.5.
                Pos=new Vector3(float.Parse(SplitPos[0]),1.5f,float.Parse(SplitPos[2]));
               }
               if(SplitInfo.Length >= 3)
               {
                Fixed=SplitInfo[2];
               }
               if(SplitInfo.Length >= 4)
               {
                FixedDir=SplitInfo[3];
               }
               if(SplitInfo.Length >= 5)
               {
                Width=float.Parse(SplitInfo[4]);
               }
               if(SplitInfo.Length >= 6)
               {
               PosList.Add(new Vector3(float.Parse(SplitInfo[5].Split(',')[0]),float.Parse(SplitInfo[5].Split(',')[1]),float.Parse(SplitInfo[5].Split(',')[2])));
               }
               if(SplitInfo.Length >= 7)
               {
               PosList.Add(new Vector3(float.Parse(SplitInfo[6].Split(',')[0]),float.Parse(SplitInfo[6].Split(',')[1]),float.Parse(SplitInfo[6].Split(',')[2])));
               }
               // Door0 is the only type that receives the Fixed and FixedDir fields; any other
               // type string adds nothing.
               switch (Type)
               {
                   case "Door0":
                   Wall.AddDoor0ForSencod(Pos,Fixed,FixedDir,Width,PosList);
                       break;
                       case"Door1":
                       Wall.AddDoor1ForSencod(Pos,Width,PosList);
                       break;
                       case"Window0":
                       Wall.AddWindow0ForSencod(Pos,Width,PosList);
                       break;
                   default:
                       break;
               }
           }
        }
        // Only the exact string "true" marks a passage; the wall then draws with the plan's
        // CrossShowMat.
        if(IsCross=="true")
        {
            Wall.GetComponent<LineRenderer>().sharedMaterial=PlanController.ThePlan.CrossShowMat;
            
            Wall.IsCross=true;
        }
        // Any curve length other than the string "0" makes the wall curved. The room-editing
        // controller's TargWall and round-wall flag are set before the parsed length is stored on
        // the wall.
        if(RoundLong!="0")
        {
            EditArea.TheAreaControl.TargWall=Wall;
            EditArea.TheAreaControl.SetRoundWall(true);
        Wall.RoundLong=float.Parse(RoundLong);
        }
    }
    /// <summary>
    /// Deselects the picked point: restores the default material, lowers its local height to 0 and
    /// clears the reference. Does nothing when no point is held.
    /// </summary>
    void SetPointTarget(){
        if(TheTargetPoint){
            TheTargetPoint.TheRenderer.sharedMaterial=PlanController.ThePlan.DefaultMat;
            TheTargetPoint.transform.localPosition=new Vector3(TheTargetPoint.transform.localPosition.x,0,TheTargetPoint.transform.localPosition.z);
            TheTargetPoint=null;
        }
    }
    /// <summary>
    /// Same as SetPointTarget, for the picked wall.
    /// </summary>
    void SetWallTarget(){
        if(TargWall){
            TargWall.TheRenderer.sharedMaterial=PlanController.ThePlan.DefaultMat;
            TargWall.transform.localPosition=new Vector3(TargWall.transform.localPosition.x,0,TargWall.transform.localPosition.z);
            TargWall=null;
        }
    }

    /// <summary>
    /// The selected wall is recognised by its material: this returns the first wall, in list order,
    /// whose line renderer uses ChooseMat, or null.
    /// </summary>
    TheWall GetTargWall(){
        List<TheWall>  wallList=EditArea.TheAreaControl.TargArea.AreaWalls;
        for (int i = 0; i < wallList.Count; i++)
        {
            if(wallList[i].GetComponent<LineRenderer>().sharedMaterial==PlanController.ThePlan.ChooseMat)
            {
                return wallList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Splits the selected wall at the split point placed by the tag controller. It refuses with a
    /// notice when no wall is selected, when the wall is curved or a passage, or when no split
    /// point exists. The analytics event is sent before any of these checks.
    /// </summary>
    public void AddKneePoint(){
        TargWall=GetTargWall();
        TheGlobalControl.AnalyEvent("PartitionWall");
        if(!TargWall){
            NoticePanel.TheNoticeP.StartToNotice("未选中墙体","请先点击选择需要操作的墙体。");                
            return;
        }
        if(TargWall && TargWall.RoundLong!=0 || TargWall && TargWall.IsCross)
        {
            NoticePanel.TheNoticeP.StartToNotice("分割失败","曲面墙/过道无法分割，请先将其恢复为正常墙体。");
            return;
        }
        if(TargWall && TargWall.RoundLong==0 && !TargWall.IsCross && TheTagMoveControl.TheTag.TheKneePoint){
            TheNewPos.Clear();
            TheNewPos=EditArea.TheAreaControl.TargArea.GetAllPoints();
            List<Vector2> Info=new List<Vector2>();
            Info.Clear();
            // getTouchListPointd takes the wall's end points and the split point and returns the
            // room's new point list. The rebuild then follows the same destroy, ReInit and replay
            // steps as a wall drag, but passes true as getWallInfo's second argument.
            Info = Calculator.getTouchListPointd(EditArea.TheAreaControl.TargArea.AreaWalls, new Vector2(TargWall.StartPoint.transform.position.x, TargWall.StartPoint.transform.position.z), new Vector2(TargWall.EndPoint.transform.position.x, TargWall.EndPoint.transform.position.z), new Vector2(TheTagMoveControl.TheTag.TheKneePoint.transform.position.x, TheTagMoveControl.TheTag.TheKneePoint.transform.position.z));
            for (int i = EditArea.TheAreaControl.TargArea.transform.childCount-1; i >-1; i--)
            {
                if (!EditArea.TheAreaControl.TargArea.transform.GetChild(i).name.Contains("Text") && !EditArea.TheAreaControl.TargArea.transform.GetChild(i).name.Contains("TheKneePonit"))
                {
                    DestroyImmediate(EditArea.TheAreaControl.TargArea.transform.GetChild(i).gameObject);
                }
            }
            EditArea.TheAreaControl.TargArea.ReInit(Info);
            for (int i = 0; i < EditArea.TheAreaControl.TargArea.AreaWalls.Count; i++)
            {
                AnayleInfo(Calculator.getWallInfo(EditArea.TheAreaControl.TargArea.AreaWalls[i],true,EditArea.TheAreaControl.TargArea.AreaWalls), EditArea.TheAreaControl.TargArea.AreaWalls[i]);
            }

            // After the rebuild, the wall held in TheGlobalControl.Checkdwall, if any, is selected
            // again in the UI.
            if(TheGlobalControl.Checkdwall){
                UIController.TheUI.TheEditA.ChooseTargWall(TheGlobalControl.Checkdwall,false);
            }
            PlanController.ThePlan.RefreshAreaSum();
            // Unlike drags, a split pushes its undo record at once.
            RevokeControl.TheRevokeControl.AddTheInfo(EditArea.TheAreaControl.TargArea);
        }
        else{
            NoticePanel.TheNoticeP.StartToNotice("未指定分割点位置","请在选中墙体上指定分割点位置。");
        }
    }

    /// <summary>
    /// Returns the room that contains the point; when several rooms do, the one whose bounding-box
    /// centre is nearest. The best distance starts at 1000, so a containing room whose centre is
    /// 1000 or more away is never chosen.
    /// </summary>
    public TheArea  FindTouchTarget(Vector3 InputPos){
        InputDistance=1000f;
        TheArea Target=null;

        for (int i = 0; i < ThePlan.AreasList.Count; i++)
        {//首先判断触点是否在某一个区域范围内
            ArrayList Polygon=new ArrayList();
            for (int j = 0; j < ThePlan.AreasList[i].AreaWalls.Count; j++)
            {//构建每个区域的数据
                Vector3 AreaPos=ThePlan.AreasList[i].AreaWalls[j].transform.position;
                LineRenderer TheLR=ThePlan.AreasList[i].AreaWalls[j].GetComponent<LineRenderer>();
                // Line positions are local to the wall, so the wall's world position is added.
                // Each wall adds its first position, giving one polygon vertex per wall in
                // AreaWalls order.
                Polygon.Add(new SC.Point(TheLR.GetPosition(0).x+AreaPos.x,TheLR.GetPosition(0).z+AreaPos.z));
                // Curved walls (more than two positions) also add positions 10, 20, 30 and 40, so
                // their line renderers need at least 41 positions.
                if(TheLR.numPositions>2){
                    Polygon.Add(new SC.Point(TheLR.GetPosition(10).x+AreaPos.x,TheLR.GetPosition(10).z+AreaPos.z));
                    Polygon.Add(new SC.Point(TheLR.GetPosition(20).x+AreaPos.x,TheLR.GetPosition(20).z+AreaPos.z));
                    Polygon.Add(new SC.Point(TheLR.GetPosition(30).x+AreaPos.x,TheLR.GetPosition(30).z+AreaPos.z));
                    Polygon.Add(new SC.Point(TheLR.GetPosition(40).x+AreaPos.x,TheLR.GetPosition(40).z+AreaPos.z));
                }
            }
            if(SC.ChartGenerator.isInside(Polygon,new SC.Point(InputPos.x,InputPos.z))){
                // Distance to the centre of the room's MinX/MaxX and MinY/MaxY box; the Y bounds
                // are compared with the touch's world Z.
                TheDis= Vector3.Distance(new Vector3(InputPos.x,0,InputPos.z),new Vector3((ThePlan.AreasList[i].MinX()+ThePlan.AreasList[i].MaxX())*0.5f,0,(ThePlan.AreasList[i].MinY()+ThePlan.AreasList[i].MaxY())*0.5f));
               if(InputDistance>TheDis){
                   InputDistance=TheDis;
                   Target=ThePlan.AreasList[i];
               }
            }
        }

        

        return Target;
    }


    /// <summary>
    /// Returns the first wall of the room, in list order, within 0.3 of the point; this is not
    /// necessarily the nearest. On the Began frame of a single touch it first calls ToCast with the
    /// screen position. While TheGlobalControl.IsUI is set, no wall is returned.
    /// </summary>
    public TheWall FindTouchedWall(Vector3 InputPos,TheArea InArea){
        if(Input.touchCount==1)
        {
            if(Input.GetTouch(0).phase==TouchPhase.Began)
            {
                TheGlobalControl.TheGlControl.ToCast(Input.GetTouch(0).position);
            }
        }
        if(!TheGlobalControl.IsUI){
        for (int i = 0; i < InArea.AreaWalls.Count; i++)
        {
            TheWall TW=InArea.AreaWalls[i];
            // A curved wall is hit when any of its line vertices lies within 0.3 of the point.
            if(TW.RoundLong!=0){
                Vector3 AreaPos=TW.transform.position;
                for (int j = 0; j < TW.TheRenderer.numPositions; j++)
                {
                    InputDistance=Vector2.Distance( new Vector2(InputPos.x, InputPos.z),new Vector2(TW.TheRenderer.GetPosition(j).x+AreaPos.x,TW.TheRenderer.GetPosition(j).z+AreaPos.z));
                    if(InputDistance<TouchDis){
                        return TW;
                    }
                }
            }else{
            // Straight walls use the distance to the segment between their end points; see
            // PointToLineDis.
            Vector3 P0=TW.StartPoint.transform.position;
            Vector3 P1=TW.EndPoint.transform.position;
            InputDistance=PointToLineDis(new Vector2(P0.x,P0.z),new Vector2(P1.x,P1.z),new Vector2(InputPos.x,InputPos.z));
            if(InputDistance<TouchDis){
                return TW;
            }
            }
        }}

        return null;
    }

    /// <summary>
    /// Every call shows the room's tags through ShowHideTag. It then returns the first centre point
    /// within 0.4 in X and Z, and switches that point's children so the one named cire is hidden
    /// and the rest are shown.
    /// </summary>
    public ThePoint FindTouchedPoint(Vector3 InputPos,TheArea InArea){
        TheTagMoveControl.TheTag.ShowHideTag(InArea,true,false);
        for (int i = 0; i < InArea.CenterPoints.Count; i++)
        {
            ThePoint TP=InArea.CenterPoints[i];
            if(Vector2.Distance( new Vector2(TP.transform.position.x,TP.transform.position.z),new Vector2(InputPos.x,InputPos.z))<0.4f){
                ShowHide(TP.gameObject,false,true);
                return TP;
            }
        }
        return null;
    }

    /// <summary>
    /// Children named exactly cire get Cactive; every other child gets Pactive.
    /// </summary>
    public void ShowHide(GameObject go,bool Cactive,bool Pactive){
        for (int i = 0; i < go.transform.childCount; i++)
        {
            string childName=go.transform.GetChild(i).gameObject.name;
            if(childName=="cire"){
                go.transform.GetChild(i).gameObject.SetActive(Cactive);
            }else{
                go.transform.GetChild(i).gameObject.SetActive(Pactive);
            }
        }
    }

    /// <summary>
    /// Returns the first active Door0 under the point. With a range finder, the door's footprint is
    /// an axis-aligned box chosen by its local Y rotation. The box spans the line's X extent along
    /// the wall and widthMultiplier across it. Without a range finder, the footprint is a circle
    /// with a radius of half the width plus 0.3.
    /// </summary>
    public LineRenderer  FindTouchedDoor0(Vector3 InputPos , TheArea InArea){
        float MinX=0;
        float MaxX=0;
        float MinZ=0;
        float MaxZ=0;
        foreach (TheWall Wall in InArea.AreaWalls)
        {
            foreach (LineRenderer item in Wall.ThingsList)
            {
                if(item.name=="Door0"){
                    if(item.gameObject.activeSelf){
                        if(TheGlobalControl.HasRangeFinder){
                        // localEulerAngles.y lies in [0, 360), so the y+90 test below matches 270
                        // and the y-90 test matches 90. Example at 0 degrees: a door at (2,0,5)
                        // with line X from -0.45 to 0.45 and width 0.2 gives X in (1.55, 2.45) and
                        // Z in (4.9, 5.1).
                        if(Mathf.Abs(item.transform.localEulerAngles.y)%360<1.0f){
                        MinX=item.transform.position.x+item.GetPosition(0).x;
                        MaxX=item.transform.position.x+item.GetPosition(1).x;
                        MaxZ=item.transform.position.z+item.widthMultiplier*0.5f;
                        MinZ=item.transform.position.z-item.widthMultiplier*0.5f;
                    }
                    else if(Mathf.Abs(item.transform.localEulerAngles.y-180)%360<1.0f){
                        MinX=item.transform.position.x-item.GetPosition(1).x;
                        MaxX=item.transform.position.x-item.GetPosition(0).x;
                        MaxZ=item.transform.position.z+item.widthMultiplier*0.5f;
                        MinZ=item.transform.position.z-item.widthMultiplier*0.5f;
                    }
                    else if(Mathf.Abs(item.transform.localEulerAngles.y+90)%360<1.0f){
                        MinX=item.transform.position.x-item.widthMultiplier*0.5f;
                        MaxX=item.transform.position.x+item.widthMultiplier*0.5f;
                        MaxZ=item.transform.position.z+item.GetPosition(1).x;
                        MinZ=item.transform.position.z+item.GetPosition(0).x;
                    }
                    else if(Mathf.Abs(item.transform.localEulerAngles.y-90)%360<1.0f){
                        MinX=item.transform.position.x-item.widthMultiplier*0.5f;
                        MaxX=item.transform.position.x+item.widthMultiplier*0.5f;
                        MaxZ=item.transform.position.z-item.GetPosition(0).x;
                        MinZ=item.transform.position.z-item.GetPosition(1).x;
                    }
                    // Both bounds are exclusive, so a touch exactly on an edge is a miss.
                    if(InputPos.x>MinX&&InputPos.x<MaxX&&InputPos.z>MinZ&&InputPos.z<MaxZ){
                        return item;
                    }
                    }
                    else{
                        Vector2 MousePos=new Vector2(InputPos.x,InputPos.z);
                        Vector2 ObjPos=new Vector2(item.transform.position.x,item.transform.position.z);
                        float Dis= Vector2.Distance(MousePos,ObjPos);
                        // The 0.3 margin widens the hit circle for Door0 only; Door1 and Window0
                        // use half the width alone.
                        float Longdis=item.widthMultiplier*0.5f+0.3f;
                        if(Dis<Longdis){
                            return item;
                        }
                    }
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Works like FindTouchedDoor0 for items named Door1, with three differences. Angles 0 and 180
    /// share one box, and 90 and 270 share another. The box is lengthened by ThePlan.WallWidth at
    /// both ends. The circle test has no extra margin.
    /// </summary>
    public LineRenderer  FindTouchedDoor1(Vector3 InputPos , TheArea InArea){
        float MinX=0;
        float MaxX=0;
        float MinZ=0;
        float MaxZ=0;
        foreach (TheWall Wall in InArea.AreaWalls)
        {
            foreach (LineRenderer item in Wall.ThingsList)
            {
                if(item.name=="Door1"){
                    if(item.gameObject.activeSelf){
                        if(TheGlobalControl.HasRangeFinder){
                        if(Mathf.Abs(item.transform.localEulerAngles.y)%360<1.0f ||Mathf.Abs(item.transform.localEulerAngles.y-180)%360<1.0f){
                        MinX=item.transform.position.x+item.GetPosition(0).x-ThePlan.WallWidth;
                        MaxX=item.transform.position.x+item.GetPosition(1).x+ThePlan.WallWidth;
                        MaxZ=item.transform.position.z+item.widthMultiplier*0.5f;
                        MinZ=item.transform.position.z-item.widthMultiplier*0.5f;
                    }
                    else if( Mathf.Abs(item.transform.localEulerAngles.y-90)%360<1.0f|| Mathf.Abs(item.transform.localEulerAngles.y+90)%360<1.0f){
                        MinX=item.transform.position.x-item.widthMultiplier*0.5f;
                        MaxX=item.transform.position.x+item.widthMultiplier*0.5f;
                        MaxZ=item.transform.position.z-item.GetPosition(0).x+ThePlan.WallWidth;
                        MinZ=item.transform.position.z-item.GetPosition(1).x-ThePlan.WallWidth;
                    }
                    if(InputPos.x>MinX&&InputPos.x<MaxX&&InputPos.z>MinZ&&InputPos.z<MaxZ){
                        return item;
                    }
                }
                    else{
                        Vector2 MousePos=new Vector2(InputPos.x,InputPos.z);
                        Vector2 ObjPos=new Vector2(item.transform.position.x,item.transform.position.z);
                        float Dis= Vector2.Distance(MousePos,ObjPos);
                        float Longdis=item.widthMultiplier*0.5f;
                        if(Dis<Longdis){
                            return item;
                        }
                    }
                    
                }
            }
        }
        }
        return null;
    }

    /// <summary>
    /// Same test as FindTouchedDoor1, applied to items named Window0.
    /// </summary>
    public LineRenderer  FindTouchedWind0(Vector3 InputPos , TheArea InArea){
        float MinX=0;
        float MaxX=0;
        float MinZ=0;
        float MaxZ=0;
        foreach (TheWall Wall in InArea.AreaWalls)
        {
            foreach (LineRenderer item in Wall.ThingsList)
            {
                if(item.name=="Window0"){
                    if(item.gameObject.activeSelf){
                        if(TheGlobalControl.HasRangeFinder){
                        if(Mathf.Abs(item.transform.localEulerAngles.y)%360<1.0f || Mathf.Abs(item.transform.localEulerAngles.y-180)%360<1.0f){
                        MinX=item.transform.position.x+item.GetPosition(0).x-ThePlan.WallWidth;
                        MaxX=item.transform.position.x+item.GetPosition(1).x+ThePlan.WallWidth;
                        MaxZ=item.transform.position.z+item.widthMultiplier*0.5f;
                        MinZ=item.transform.position.z-item.widthMultiplier*0.5f;
                    }
                    else if( Mathf.Abs(item.transform.localEulerAngles.y-90)%360<1.0f||Mathf.Abs(item.transform.localEulerAngles.y+90)%360<1.0f){
                        MinX=item.transform.position.x-item.widthMultiplier*0.5f;
                        MaxX=item.transform.position.x+item.widthMultiplier*0.5f;
                        MaxZ=item.transform.position.z-item.GetPosition(0).x+ThePlan.WallWidth;
                        MinZ=item.transform.position.z-item.GetPosition(1).x-ThePlan.WallWidth;
                    }
                    if(InputPos.x>MinX&&InputPos.x<MaxX&&InputPos.z>MinZ&&InputPos.z<MaxZ){
                        return item;
                    }
                    }
                    else{
                        Vector2 MousePos=new Vector2(InputPos.x,InputPos.z);
                        Vector2 ObjPos=new Vector2(item.transform.position.x,item.transform.position.z);
                        float Dis= Vector2.Distance(MousePos,ObjPos);
                        float Longdis=item.widthMultiplier*0.5f;
                        if(Dis<Longdis){
                            return item;
                        }
                    }
                    
                }
            }
        }
        }
        return null;
    }

    /// <summary>
    /// Moves the held door or window to the touch while keeping it on its wall. The wall's extent
    /// is its line positions plus its parent's position, shrunk at each end by half the item's
    /// width plus 0.075. Example: a horizontal wall from x 0 to 4 and an item of width 0.9 give a
    /// margin of 0.525, so a touch at x 3.9 places the item at 3.475.
    /// </summary>
    void ToDragDoorAndWind(Vector3 InputPos){
        LineRenderer TheTarg= TargThing;
        float Width=TheTarg.widthMultiplier*0.5f+0.075f;
        LineRenderer  TheOldMuchine = TargThing.transform.parent.GetComponent<LineRenderer>();
        float NowZ=InputPos.z;
        float MaxZ=Mathf.Max(TheOldMuchine.GetPosition(0).z+TheOldMuchine.transform.parent.position.z,TheOldMuchine.GetPosition(1).z+TheOldMuchine.transform.parent.position.z);
        float MinZ=Mathf.Min(TheOldMuchine.GetPosition(0).z+TheOldMuchine.transform.parent.position.z,TheOldMuchine.GetPosition(1).z+TheOldMuchine.transform.parent.position.z);
        if(NowZ>MaxZ-Width){
            NowZ=MaxZ-Width;
        }
        if(NowZ<MinZ+Width){
            NowZ=MinZ+Width;
        }

        float NowX=InputPos.x;
        float MaxX=Mathf.Max(TheOldMuchine.GetPosition(0).x+TheOldMuchine.transform.parent.position.x,TheOldMuchine.GetPosition(1).x+TheOldMuchine.transform.parent.position.x);
        float MinX=Mathf.Min(TheOldMuchine.GetPosition(0).x+TheOldMuchine.transform.parent.position.x,TheOldMuchine.GetPosition(1).x+TheOldMuchine.transform.parent.position.x);
        if(NowX>MaxX-Width){
            NowX=MaxX-Width;
        }
        if(NowX<MinX+Width){
            NowX=MinX+Width;
        }

        // A wall within 0.1 of vertical moves the item only in Z, and one within 0.1 of horizontal
        // only in X; the clamped values are used in both cases.
        if(Mathf.Abs(TheOldMuchine.GetPosition(0).x-TheOldMuchine.GetPosition(1).x)<0.1f){
            TheTarg.transform.position=new Vector3(TheTarg.transform.position.x,TheTarg.transform.position.y,NowZ);
        }
        else if(Mathf.Abs(TheOldMuchine.GetPosition(0).z-TheOldMuchine.GetPosition(1).z)<0.1f){
            TheTarg.transform.position=new Vector3(NowX,TheTarg.transform.position.y,TheTarg.transform.position.z);
        }
        else
        {
            // Slanted wall: the item goes onto the line z = kx + b through the wall's world end
            // points, at the touch's X. This happens only while that X lies strictly between the
            // end points; otherwise the item stays put. No end margin applies here.
            TheWall TW=TheTarg.transform.parent.GetComponent<TheWall>();
            Vector2 StartPoint=new Vector2(TW.StartPoint.GetWorldPos().x,TW.StartPoint.GetWorldPos().z);
            Vector2 EndPoint=new Vector2(TW.EndPoint.GetWorldPos().x,TW.EndPoint.GetWorldPos().z);
            float k=(EndPoint.y-StartPoint.y)/ (EndPoint.x-StartPoint.x);
            float b=EndPoint.y-k*EndPoint.x;
            float minDir=Mathf.Abs(TheOldMuchine.GetPosition(0).x-TheOldMuchine.GetPosition(1).x);
            float minDir2=Mathf.Abs(TheOldMuchine.GetPosition(0).z-TheOldMuchine.GetPosition(1).z);
            NowX=InputPos.x;
            NowZ=InputPos.z;
            Width=0;
            MaxX=Mathf.Max(StartPoint.x,EndPoint.x)-Width;
            MinX=Mathf.Min(StartPoint.x,EndPoint.x)+Width;
            float MaxZ2=Mathf.Max(StartPoint.y,EndPoint.y)-Width;
            float MinZ2=Mathf.Min(StartPoint.y,EndPoint.y)+Width;
            
            if(MinX<NowX&&NowX<MaxX){
                TheTarg.transform.position=new Vector3(NowX,TheTarg.transform.position.y,k*NowX+b);
            }
        }
    }

    /// <summary>
    /// Moves the dragged room so it keeps the grab offset, then snaps it. A straight wall of this
    /// room can pair with a straight wall of another room that runs the same way, lies within
    /// WallAdsorbDis across and overlaps lengthwise. For each axis, the smallest such gap wins.
    /// Corner snapping between centre points is tried only when no wall snapped.
    /// </summary>
    void OnInputGoseOn(Vector3 InputPos){
        AreaTrans.position=new Vector3(InputPos.x-TouchOffset.x,AreaTrans.position.y,InputPos.z-TouchOffset.z);
        CanAdsorbWallX=false;
        CanAdsorbWallY=false;
        CanAdsorbPoint=false;

        AreaPoints0=TargetArea.CenterPoints;
        AreaWall0=TargetArea.AreaWalls;
        // The best-so-far values start 10% above the limits, so any candidate inside a limit beats
        // them. PointOffset starts at Vector3.one * 0.22, a squared length of about 0.145, above
        // the 0.04 maximum of any offset that passes the 0.2 filter.
        WallOffsetX=WallOffsetY=WallAdsorbDis*1.1f;
        PointOffset=Vector3.one*PointAdsorbDis*1.1f;

        Vector3[] PointWorldPos0=new Vector3[2];
        Vector3[] PointWorldPos1=new Vector3[2];

        for (int i = 0; i < ThePlan.AreasList.Count; i++)
        {
            if(ThePlan.AreasList[i]!=TargetArea){
                AreaWall1=ThePlan.AreasList[i].AreaWalls;
                for (int j = 0; j < AreaWall0.Count; j++)
                {
                    if(AreaWall0[j].RoundLong!=0){
                        continue;
                    }
                    for (int k = 0; k < AreaWall1.Count; k++)
                    {
                        if(AreaWall1[k].RoundLong!=0){
                            continue;
                        }
                        PointWorldPos0[0]=AreaWall0[j].StartPoint.transform.position;
                        PointWorldPos0[1]=AreaWall0[j].EndPoint.transform.position;

                        PointWorldPos1[0]=AreaWall1[k].StartPoint.transform.position;
                        PointWorldPos1[1]=AreaWall1[k].EndPoint.transform.position;

                        // Both walls vertical: the gap is measured in X between their start
                        // points. Example: this wall at x 3.15 and the other at x 3.0 give an
                        // offset of -0.15, which is below the 0.44 start value, so the room shifts
                        // 0.15 toward -X.
                        if(Mathf.Abs(PointWorldPos0[0].x-PointWorldPos0[1].x)<0.1f&&Mathf.Abs(PointWorldPos1[0].x-PointWorldPos1[1].x)<0.1f){

                            if(Mathf.Abs(PointWorldPos0[0].x-PointWorldPos1[0].x)<WallAdsorbDis){
                                if(PointWorldPos0[0].z<Mathf.Max(PointWorldPos1[0].z,PointWorldPos1[1].z)&&PointWorldPos0[0].z>Mathf.Min(PointWorldPos1[0].z,PointWorldPos1[1].z)||PointWorldPos0[1].z<Mathf.Max(PointWorldPos1[0].z,PointWorldPos1[1].z)&&PointWorldPos0[1].z>Mathf.Min(PointWorldPos1[0].z,PointWorldPos1[1].z)||PointWorldPos1[0].z<Mathf.Max(PointWorldPos0[0].z,PointWorldPos0[1].z)&&PointWorldPos1[1].z>Mathf.Min(PointWorldPos0[0].z,PointWorldPos0[1].z)||PointWorldPos1[1].z<Mathf.Max(PointWorldPos0[0].z,PointWorldPos0[1].z)&&PointWorldPos1[1].z>Mathf.Min(PointWorldPos0[0].z,PointWorldPos0[1].z)){
                                    WallAdsorbOffset=PointWorldPos1[0].x-PointWorldPos0[0].x;
                                    // A strictly closer wall replaces the previous one and clears
                                    // CanAdsorbPoint. A corner offset then applies only if this
                                    // wall yields one, along Z between the two walls' end points,
                                    // that is smaller than the best found so far.
                                    if(Mathf.Abs(WallAdsorbOffset)<Mathf.Abs(WallOffsetX)){
                                        CanAdsorbWallX=true;
                                        WallOffsetX=WallAdsorbOffset;
                                        CanAdsorbPoint=false;

                                        for (int m = 0; m < PointWorldPos0.Length; m++)
                                        {
                                            for (int n = 0; n < PointWorldPos1.Length; n++)
                                            {
                                                if(Mathf.Abs(PointWorldPos0[m].z-PointWorldPos1[n].z)<PointAdsorbDis){
                                                    PointAdsorbOffset=new Vector3(0,0,PointWorldPos1[n].z-PointWorldPos0[m].z);
                                                    if(PointAdsorbOffset.sqrMagnitude<PointOffset.sqrMagnitude)
                                                    {
                                                        CanAdsorbPoint=true;
                                                        PointOffset=PointAdsorbOffset;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if(Mathf.Abs(WallAdsorbOffset)==Mathf.Abs(WallOffsetX)){
                                        for (int m = 0; m < PointWorldPos0.Length; m++)
                                        {
                                            for (int n = 0; n < PointWorldPos1.Length; n++)
                                            {
                                                if(Mathf.Abs(PointWorldPos0[m].z-PointWorldPos1[n].z)<PointAdsorbDis){
                                                    PointAdsorbOffset=new Vector3(0,0,PointWorldPos1[n].z-PointWorldPos0[m].z);
                                                    if(PointAdsorbOffset.sqrMagnitude<PointOffset.sqrMagnitude)
                                                    {
                                                        CanAdsorbWallX=true;
                                                        WallOffsetX=WallAdsorbOffset;
                                                        CanAdsorbPoint=true;
                                                        PointOffset=PointAdsorbOffset;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if(Mathf.Abs(PointWorldPos0[0].z-PointWorldPos0[1].z)<0.1f&&Mathf.Abs(PointWorldPos1[0].z-PointWorldPos1[1].z)<0.1f){
                            if(Mathf.Abs(PointWorldPos0[0].z-PointWorldPos1[0].z)<WallAdsorbDis){
                                if(PointWorldPos0[0].x<Mathf.Max(PointWorldPos1[0].x,PointWorldPos1[1].x)&&PointWorldPos0[0].x>Mathf.Min(PointWorldPos1[0].x,PointWorldPos1[1].x)||PointWorldPos0[1].x<Mathf.Max(PointWorldPos1[0].x,PointWorldPos1[1].x)&&PointWorldPos0[1].x>Mathf.Min(PointWorldPos1[0].x,PointWorldPos1[1].x)||PointWorldPos1[0].x<Mathf.Max(PointWorldPos0[0].x,PointWorldPos0[1].x)&&PointWorldPos1[1].x>Mathf.Min(PointWorldPos0[0].x,PointWorldPos0[1].x)||PointWorldPos1[1].x<Mathf.Max(PointWorldPos0[0].x,PointWorldPos0[1].x)&&PointWorldPos1[1].x>Mathf.Min(PointWorldPos0[0].x,PointWorldPos0[1].x)){
                                    WallAdsorbOffset=PointWorldPos1[0].z-PointWorldPos0[0].z;
                                    if(Mathf.Abs(WallAdsorbOffset)<Mathf.Abs(WallOffsetY)){
                                        CanAdsorbWallY=true;
                                        WallOffsetY=WallAdsorbOffset;
                                        CanAdsorbPoint=false;

                                        for (int m = 0; m < PointWorldPos0.Length; m++)
                                        {
                                            for (int n = 0; n < PointWorldPos1.Length; n++)
                                            {
                                                if(Mathf.Abs(PointWorldPos0[m].x-PointWorldPos1[n].x)<PointAdsorbDis){
                                                    PointAdsorbOffset=new Vector3(PointWorldPos1[n].x-PointWorldPos0[m].x,0,0);
                                                    if(PointAdsorbOffset.sqrMagnitude<PointOffset.sqrMagnitude)
                                                    {
                                                        CanAdsorbPoint=true;
                                                        PointOffset=PointAdsorbOffset;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if(Mathf.Abs(WallAdsorbOffset)==Mathf.Abs(WallOffsetY)){
                                        for (int m = 0; m < PointWorldPos0.Length; m++)
                                        {
                                            for (int n = 0; n < PointWorldPos1.Length; n++)
                                            {
                                                if(Mathf.Abs(PointWorldPos0[m].x-PointWorldPos1[n].x)<PointAdsorbDis){
                                                    PointAdsorbOffset=new Vector3(PointWorldPos1[n].x-PointWorldPos0[m].x,0,0);
                                                    if(PointAdsorbOffset.sqrMagnitude<PointOffset.sqrMagnitude)
                                                    {
                                                        CanAdsorbWallY=true;
                                                        WallOffsetY=WallAdsorbOffset;
                                                        CanAdsorbPoint=true;
                                                        PointOffset=PointAdsorbOffset;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        // Corner snap without any wall snap: any pair of centre points within 0.2 in the plane
        // qualifies, and the offset may have both X and Z parts.
        if(!CanAdsorbWallX&&!CanAdsorbWallY){
        for (int i = 0; i < ThePlan.AreasList.Count; i++)
        {
            if(ThePlan.AreasList[i]!=TargetArea){
                AreaPoints1=ThePlan.AreasList[i].CenterPoints;
                for (int j = 0; j < AreaPoints0.Count; j++)
                {
                    for (int k = 0; k < AreaPoints1.Count; k++)
                    {
                        RealPos0=new Vector2(AreaTrans.position.x+AreaPoints0[j].GetPos().x,AreaTrans.position.z+AreaPoints0[j].GetPos().z);
                        RealPos1=new Vector2(ThePlan.AreasList[i].transform.position.x+AreaPoints1[k].GetPos().x,ThePlan.AreasList[i].transform.position.z+AreaPoints1[k].GetPos().z);
                        if(Vector2.Distance(RealPos0,RealPos1)<=PointAdsorbDis){
                            PointAdsorbOffset=new Vector3(RealPos1.x-RealPos0.x,0,RealPos1.y-RealPos0.y);
                            if(PointAdsorbOffset.sqrMagnitude<PointOffset.sqrMagnitude)
                            {
                                CanAdsorbPoint=true;
                                PointOffset=PointAdsorbOffset;
                            }
                        }
                    }
                }
            }
        }
        }

        // The offsets add up: an X wall snap together with a Z end-point snap lines up a corner.
        // The point offset is skipped when walls snapped on both axes.
        if(CanAdsorbWallX){
            AreaTrans.position+=new Vector3(WallOffsetX,0,0);
        }
        if(CanAdsorbWallY){
            AreaTrans.position+=new Vector3(0,0,WallOffsetY);
        }
        if(CanAdsorbPoint){
            if(!(CanAdsorbWallX&&CanAdsorbWallY))
            {
                AreaTrans.position+=PointOffset;
            }
        }
    }

    /// <summary>
    /// Subtracting the world delta moves the camera against the finger, so the plan follows it.
    /// Local X and Z are each clamped to plus or minus MaxCameraOffset; for example, 19.5 minus -1
    /// gives 20.5, which is stored as 20.
    /// </summary>
    public void DragCamera(Vector3 CameraOffSet){
        float MaxMoveValueX=WorldCamera.transform.localPosition.x-CameraOffSet.x;
        float MaxMoveValueZ=WorldCamera.transform.localPosition.z-CameraOffSet.z;
        if(MaxMoveValueX>MaxCameraOffset){
            MaxMoveValueX=MaxCameraOffset;
        }
        if(MaxMoveValueX<-MaxCameraOffset){
            MaxMoveValueX=-MaxCameraOffset;
        }
        if(MaxMoveValueZ>MaxCameraOffset){
            MaxMoveValueZ=MaxCameraOffset;
        }
        if(MaxMoveValueZ<-MaxCameraOffset){
            MaxMoveValueZ=-MaxCameraOffset;
        }
        WorldCamera.transform.localPosition=new Vector3(MaxMoveValueX,WorldCamera.transform.localPosition.y,MaxMoveValueZ);
    }

    /// <summary>
    /// Adds the value to the orthographic size and clamps the result to [MinCameraSize,
    /// MaxCameraSize]; a positive value zooms out. Example: 19.9 + 0.4 becomes 20.
    /// </summary>
    public void SetCameraScale(float ScaleValue){
        float MaxCameraValue=WorldCamera.orthographicSize+ScaleValue;
        if(MaxCameraValue>MaxCameraSize){
            MaxCameraValue=MaxCameraSize;
        }
        if(MaxCameraValue<MinCameraSize){
            MaxCameraValue=MinCameraSize;
        }
        WorldCamera.orthographicSize=MaxCameraValue;
    }
    /// <summary>
    /// Distance from P0 to the segment P1-P2, not to the infinite line. It is zero when P0 lies on
    /// an end, and the distance to P1 for a zero-length segment. When the angle at P1 or P2 is
    /// obtuse, it is the distance to that end. Otherwise it is the triangle's height, 2 * area / a,
    /// with the area from Heron's formula. Example: P1 (0,0), P2 (4,0), P0 (2,3) give a = 4, b = c
    /// ≈ 3.606, area ≈ 6, distance 3.
    /// </summary>
    public static float PointToLineDis(Vector2 P1, Vector2 P2, Vector2 P0)
    {
        float distance = 0.0f;

        float a = Vector2.Distance(P1, P2);
        float b = Vector2.Distance(P1, P0);
        float c = Vector2.Distance(P2, P0);
        if (c <= 0.000001 || b <= 0.000001)
        {
            distance = 0.0f;
            return distance;
        }
        if (a <= 0.000001)
        {
            distance = b;
            return distance;
        }
        if (c * c >= a * a + b * b)
        {
            distance = b;
            return distance;
        }
        if (b * b >= a * a + c * c)
        {
            distance = c;
            return distance;
        }
        float p = (a + b + c) / 2;
        float s = Mathf.Sqrt(p * (p - a) * (p - b) * (p - c));
        distance = 2 * s / a;
        return distance;
    }
}
