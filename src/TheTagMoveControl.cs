/*
 * Places two movable markers for walls with a RoundLong of zero: a knee point on the wall near
 * where the user pointed, and a move tag at the wall's midpoint turned to match the wall. Both are
 * cloned from prefabs on PlanController.ThePlan the first time they are needed, reused afterwards,
 * and reparented to the wall's parent on each call. Each wall is treated as vertical, horizontal
 * or sloped by comparing its LineRenderer ends. ShowHideTag separately toggles the children of a
 * room's center points and does nothing while a range finder is in use.
 */
using System.Linq;
using UnityEngine;


public class TheTagMoveControl : MonoBehaviour
{
    public static TheTagMoveControl TheTag;
    public GameObject TheWallMoveTag;//墙体调整位置的标签
    public ThePoint TheKneePoint;//节点的PFB
    private void Start()
    {
        // Clearing both references makes the first ToShowPonit and ToMoveWall calls instantiate
        // fresh markers.
        TheTag = this;
        TheKneePoint = null;
        TheWallMoveTag = null;
    }
    public void ToShowPonit(TheWall wall, Vector3 Pos)
    {
        // Null walls and walls with a nonzero RoundLong are ignored.
        if (wall == null || wall.RoundLong != 0)
        {
            return;
        }
        //异形墙的节点拖动
        if (TheKneePoint == null)
        {
            TheKneePoint = Instantiate(PlanController.ThePlan.KneePonit);
            TheKneePoint.name = "TheKneePoint";
        }
        TheKneePoint.transform.parent = wall.transform.parent;
        Vector2 StartPos = wall.StartPoint.GetV2Pos();
        Vector2 EndPos = wall.EndPoint.GetV2Pos();
        LineRenderer TheWT = wall.transform.GetComponent<LineRenderer>();
        //设置范围
        if (Mathf.Abs(TheWT.GetPosition(0).x - TheWT.GetPosition(1).x) < 0.1f)
        {
            // Vertical wall (x ends within 0.1): the point keeps the wall's x and only z is
            // clamped. A z past either end is pulled 0.5 back inside, so ends at z 0 and 4 with
            // Pos.z 5 give 3.5. Values already between the ends are kept.
            float TS = Mathf.Min(wall.StartPoint.GetWorldPos().z, wall.EndPoint.GetWorldPos().z);
            float TE = Mathf.Max(wall.StartPoint.GetWorldPos().z, wall.EndPoint.GetWorldPos().z);

            if (Pos.z > TE)
            {
                Pos.z = TE - 0.5f;
            }
            if (Pos.z < TS)
            {
                Pos.z = TS + 0.5f;
            }
            TheKneePoint.transform.position = new Vector3(StartPos.x, 3.5f, Pos.z);
        }
        else if (Mathf.Abs(TheWT.GetPosition(0).z - TheWT.GetPosition(1).z) < 0.1f)
        {
            // Horizontal wall: the same clamping on x, with z taken from the start point.
            float TS = Mathf.Min(wall.StartPoint.GetWorldPos().x, wall.EndPoint.GetWorldPos().x);
            float TE = Mathf.Max(wall.StartPoint.GetWorldPos().x, wall.EndPoint.GetWorldPos().x);
            if (Pos.x > TE)
            {
                Pos.x = TE - 0.5f;
            }
            if (Pos.x < TS)
            {
                Pos.x = TS + 0.5f;
            }
            TheKneePoint.transform.position = new Vector3(Pos.x, 3.5f, StartPos.y);
        }
        else
        {
            // Sloped wall: x is clamped as above, then z comes from the line z = K*x + B through
            // both ends. Ends (0,0) and (4,2) give K 0.5 and B 0, so Pos.x 1 lands at z 0.5.
            Vector2 Start = new Vector2(wall.StartPoint.GetWorldPos().x, wall.StartPoint.GetWorldPos().z);
            Vector2 End = new Vector2(wall.EndPoint.GetWorldPos().x, wall.EndPoint.GetWorldPos().z);
            float K = (End.y - Start.y) / (End.x - Start.x);//y=k*x+b
            float B = End.y - K * End.x;
            float TS = Mathf.Min(Start.x, End.x);
            float TE = Mathf.Max(Start.x, End.x);
            if (Pos.x > TE)
            {
                Pos.x = TE - 0.5f;
            }
            if (Pos.x < TS)
            {
                Pos.x = TS + 0.5f;
            }
            float NewY = K * Pos.x + B;
            TheKneePoint.transform.position = new Vector3(Pos.x, 3.5f, NewY);
        }
        TheKneePoint.gameObject.SetActive(true);
    }

    //移动墙体的标签
    public void ToMoveWall(TheWall wall)
    {
        if (!wall || wall.RoundLong != 0)
        {
            return;
        }
        LineRenderer TheWT = wall.GetComponent<LineRenderer>();

        if (TheWallMoveTag == null)
        {
            TheWallMoveTag = Instantiate(PlanController.ThePlan.MoveWallTag);
            TheWallMoveTag.name = "MoveWallTag";
        }
        // Yaw is reset first, so a vertical wall keeps 0 while the other branches override it.
        TheWallMoveTag.transform.localEulerAngles = new Vector3(0, 0, 0);
        float TheTemp;
        Vector3 TheNewPos = new Vector3();
        // The threshold here is 0.01, tighter than ToShowPonit's 0.1. A vertical wall puts the tag
        // at the mean z of its ends; a horizontal one puts it at the mean x with yaw 90.
        if (Mathf.Abs(TheWT.GetPosition(0).x - TheWT.GetPosition(1).x) < 0.01f)
        {
            TheTemp = (TheWT.GetPosition(0).z + TheWT.GetPosition(1).z) * 0.5f;
            TheNewPos = new Vector3(TheWT.GetPosition(0).x, 0.5f, TheTemp);
        }
        else if (Mathf.Abs(TheWT.GetPosition(0).z - TheWT.GetPosition(1).z) < 0.01f)
        {
            TheTemp = (TheWT.GetPosition(0).x + TheWT.GetPosition(1).x) * 0.5f;
            TheWallMoveTag.transform.localEulerAngles = new Vector3(0, 90, 0);
            TheNewPos = new Vector3(TheTemp, 0.5f, TheWT.GetPosition(0).z);
        }
        else
        {
            // Sloped walls use the midpoint from NewPos and a yaw of 90 minus the wall's angle, so
            // a wall at 45 degrees gives a yaw of 45.
            TheNewPos = NewPos(wall.EndPoint, wall.StartPoint);
            TheWallMoveTag.transform.localEulerAngles = new Vector3(0, 90 - SetAngle(TheWT), 0);
        }
        // Reparenting before setting localPosition makes the midpoint apply in the space of the
        // wall's parent.
        TheWallMoveTag.transform.parent = wall.transform.parent;
        TheWallMoveTag.transform.localPosition = TheNewPos;
        TheWallMoveTag.SetActive(true);
    }

    /// <summary>
    /// Computes each axis of the midpoint as the smaller coordinate plus half the difference, which
    /// equals their mean: x ends 6 and 2 give 2 + 2 = 4. Height is fixed at 0.5.
    /// </summary>
    public Vector3 NewPos(ThePoint EndPoint, ThePoint StartPoint)
    {
        float TheX;
        float TheZ;
        if (EndPoint.GetPos().x > StartPoint.GetPos().x)
        {
            TheX = (EndPoint.GetPos().x - StartPoint.GetPos().x) * 0.5f + StartPoint.GetPos().x;
        }
        else
        {
            TheX = (StartPoint.GetPos().x - EndPoint.GetPos().x) * 0.5f + EndPoint.GetPos().x;
        }
        if (EndPoint.GetPos().z > StartPoint.GetPos().z)
        {
            TheZ = (EndPoint.GetPos().z - StartPoint.GetPos().z) * 0.5f + StartPoint.GetPos().z;
        }
        else
        {
            TheZ = (StartPoint.GetPos().z - EndPoint.GetPos().z) * 0.5f + EndPoint.GetPos().z;
        }
        return new Vector3(TheX, 0.5f, TheZ);
    }
    /// <summary>
    /// Direction of the line renderer from its first point to its second in the x-z plane, in
    /// degrees between -180 and 180.
    /// </summary>
    private float SetAngle(LineRenderer TheWall)
    {
        return Mathf.Atan2((TheWall.GetPosition(1).z - TheWall.GetPosition(0).z), (TheWall.GetPosition(1).x - TheWall.GetPosition(0).x)) * 180f / Mathf.PI;
    }
    // 选择房间后操作位置
    public void ShowHideTag(TheArea TargArea, bool Cactive, bool Pactive)
    {
        if (TheGlobalControl.HasRangeFinder)
        {
            return;
        }
        for (int i = 0; i < TargArea.CenterPoints.Count; i++)
        {
            GameObject TheG = TargArea.CenterPoints[i].gameObject;
            for (int a = 0; a < TheG.transform.childCount; a++)
            {
                string TheName = TheG.transform.GetChild(a).gameObject.name;
                if (TheName == "cire")
                {
                    TheG.transform.GetChild(a).gameObject.SetActive(Cactive);
                }
                else
                {
                    TheG.transform.GetChild(a).gameObject.SetActive(Pactive);
                }
            }
        }
    }
}
