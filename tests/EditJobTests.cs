/*
 * xUnit tests that drive the app through a Player running text commands (send, touch, type,
 * scroll, wait) and then read the plan back. Each test opens the app, creates a plan, surveys one
 * or two rooms and often enters room editing before it acts. Results are compared as strings of
 * world XZ points rounded to two decimals, built from wall and item LineRenderers and from room
 * corners, or as materials, texts and notices. One test and part of another call Calculator
 * directly with hand-built point lists instead of going through the UI.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Dragging rooms and the view, editing a room's walls, doors and windows, moving and splitting walls.</summary>
public class EditJobTests
{
    /// <summary>
    /// Prints x and z with at most two decimals in the invariant culture, and rewrites a coordinate
    /// printed as -0 to 0 so that rounding leftovers still match; e.g. (1.234, -0.001) gives
    /// "(1.23,0)".
    /// </summary>
    static string P(float x, float z) { return string.Format(CultureInfo.InvariantCulture, "({0:0.##},{1:0.##})", x, z).Replace("-0,", "0,").Replace(",-0)", ",0)"); }
    /// <summary>
    /// Each point is passed through the renderer's own transform, so doors with local points and
    /// walls lowered by 0.2 are all compared in world space. numPositions is used, so a curved wall
    /// prints every one of its points.
    /// </summary>
    static string Line(LineRenderer r) { return string.Join(" ", Enumerable.Range(0, r.numPositions).Select(n => r.transform.TransformPoint(r.GetPosition(n))).Select(v => P(v.x, v.z))); }
    static string Corners(TheArea a) { return string.Join(" ", a.CenterPoints.Select(c => P(c.transform.position.x, c.transform.position.z))); }
    static string S(IEnumerable<Vector2> ps) { return string.Join(" ", ps.Select(v => P(v.x, v.y))); }
    /// <summary>
    /// Pairs the values into Vector2s; V(0, 0, 0, 4) gives (0,0) (0,4), and an odd last value is
    /// dropped.
    /// </summary>
    static List<Vector2> V(params float[] xy) { return Enumerable.Range(0, xy.Length / 2).Select(i => new Vector2(xy[2 * i], xy[2 * i + 1])).ToList(); }

    static TheArea Area { get { return PlanController.ThePlan.AreasList[0]; } }
    static string Wall(int i) { return Line(Area.AreaWalls[i].TheRenderer); }
    /// <summary>
    /// Single throws if the wall has no item with that name or more than one, so a duplicated item
    /// also fails the test.
    /// </summary>
    static LineRenderer Thing(int wall, string name) { return Area.AreaWalls[wall].ThingsList.Single(t => t.name == name); }

    /// <summary>Runs the commands, letting the view settle after each (the camera tweens when a room is framed).</summary>
    static void Do(Player p, params string[] commands) { foreach (string c in commands) { p.Do(c); p.Do("wait 0.3"); } }

    /// <summary>A new plan with one 3,3,3,3 room (corners ±1.6), or two side by side.</summary>
    static Player Plan(int rooms = 1)
    {
        Player p = App.Open();
        p.Do("send UI/ChartList CreatChart");
        for (int i = 0; i < rooms; i++) Do(p, "send UI/Survey ToStartAreaByHand 3,3,3,3", "send UI/Survey ChoosEnd");
        return p;
    }

    static Player Edit()
    {
        Player p = Plan();
        Do(p, "send UI/AreaMenu ToEditArea");
        return p;
    }

    [Fact]
    public void RoomIsTappedDraggedAndSnapsToItsNeighbourAndTheViewPansAndZooms()
    {
        Player p = Plan(2);
        TheArea a = PlanController.ThePlan.AreasList[0], b = PlanController.ThePlan.AreasList[1];
        // The rooms are 0.9 apart in x, and A sits 0.1 higher in z than B.
        Assert.Equal("(-3.65,-1.55) (-3.65,1.65) (-0.45,1.65) (-0.45,-1.55)", Corners(a));
        Assert.Equal("(0.45,-1.65) (0.45,1.55) (3.65,1.55) (3.65,-1.65)", Corners(b));
        Do(p, "touch -2,0");
        Assert.Equal("ChooseMat", a.AreaWalls[0].TheRenderer.sharedMaterial.name);
        Assert.Equal("DefaultMat", b.AreaWalls[0].TheRenderer.sharedMaterial.name);
        // 0.3 short of B's wall and 0.1 off its corners: A lands on both.
        Do(p, "touch -2,0 -1.4,0");
        // The drag moves A by 0.6, leaving a 0.3 gap to B, and the snap then adds 0.3 in x and
        // -0.1 in z: -3.65 + 0.9 = -2.75 and -1.55 - 0.1 = -1.65.
        Assert.Equal("(-2.75,-1.65) (-2.75,1.55) (0.45,1.55) (0.45,-1.65)", Corners(a));

        Camera cam = InputController.TheInput.WorldCamera;
        float size = cam.orthographicSize;
        // Dragging empty ground 1 to the right moves the camera 1 to the left, and the chosen room
        // stays chosen.
        Do(p, "touch 0,3 1,3");
        Assert.Equal(-1f, cam.transform.position.x, 3);
        Assert.Equal("ChooseMat", a.AreaWalls[0].TheRenderer.sharedMaterial.name);
        Do(p, "scroll -0.5");
        Assert.Equal(size + 1, cam.orthographicSize, 3);
        // A tap on empty ground clears the choice.
        Do(p, "touch -5,-3");
        Assert.Equal("DefaultMat", a.AreaWalls[0].TheRenderer.sharedMaterial.name);
    }

    [Fact]
    public void WallIsMarkedAisleCurvedFlippedGivenAHeightAndRestored()
    {
        Player p = Edit();
        Do(p, "touch 0,1.6", "send UI/EditArea SetCross");
        // An aisle wall is pulled in by 0.075 at each end, so 1.6 becomes 1.525, printed as 1.53.
        Assert.Equal("(-1.53,1.6) (1.53,1.6)", Wall(1));
        Do(p, "touch 1.6,0", "send UI/EditArea SetRoundWall");
        // Index 20 is the middle of the 41 curve points, where the bulge is full: 1.6 + 0.8 = 2.4.
        Assert.Equal("(2.4,0)", Wall(2).Split(' ')[20]);
        Assert.Equal("12.05㎡", Area.AreaSizeMesh.text);
        Do(p, "touch 2.4,0");
        Assert.Equal("曲面高度", App.Text("UI/ThingsMenu/WidthButton"));
        Do(p, "send UI/EditArea Rot180");
        // The flipped bulge points inward: 1.6 - 0.8 = 0.8.
        Assert.Equal("(0.8,0)", Wall(2).Split(' ')[20]);
        Do(p, "send UI/EditArea ToViewSetWidth");
        Assert.Equal("0.80", Player.Find("UI/SetWidth/Input").GetComponent<UIInput>().value);
        Do(p, "type UI/SetWidth/Input 0.5", "send UI/EditArea SureToSetWidth");
        // A height of 0.5 keeps the inward side: 1.6 - 0.5 = 1.1.
        Assert.Equal("(1.1,0)", Wall(2).Split(' ')[20]);
        Do(p, "send UI/EditArea DeleteThing", "send UI/Ask ChooseYes");
        // Deleting on a curved wall turns it back into a straight wall with two points.
        Assert.Equal("(1.6,1.6) (1.6,-1.6)", Wall(2));
        Do(p, "touch 0,1.6", "send UI/EditArea DeleteThing", "send UI/Ask ChooseYes");
        Assert.Equal("(-1.6,1.6) (1.6,1.6)", Wall(1));
        // Without the curve the room is the 3.2 by 3.2 square again.
        Assert.Equal("10.24㎡", Area.AreaSizeMesh.text);
    }

    [Fact]
    public void DoorsAndWindowsAreAddedDraggedResizedFlippedAndDeleted()
    {
        Player p = Edit();
        Do(p, "touch -1.6,0", "send UI/EditArea AddDoor1ToWall");
        Do(p, "touch 0,1.6", "send UI/EditArea AddWindow0ToWall");
        Do(p, "touch 0,-1.6", "send UI/EditArea AddDoor0ToWall");
        Assert.Equal("(-1.7,0) (-1.5,0)", Line(Thing(0, "Door1")));
        Assert.Equal("(0,1.7) (0,1.5)", Line(Thing(1, "Window0")));
        LineRenderer door = Thing(3, "Door0");
        // Door0 runs from 0.1 outside the wall to 0.7 inside it, -1.7 to -0.9, which is 0.8 long.
        Assert.Equal("(0,-1.7) (0,-0.9)", Line(door));
        // The end point is repeated to finish the drag, which moves the door 1 along the wall.
        Do(p, "touch 0,-1.6 1,-1.6 1,-1.6");
        Assert.Equal("(1,-1.7) (1,-0.9)", Line(door));
        // The sliding door: a tap picks it, a drag moves it along its wall.
        Do(p, "touch -1.6,0", "touch -1.6,0 -1.6,-0.5 -1.6,-0.5");
        Assert.Equal("(-1.7,-0.5) (-1.5,-0.5)", Line(Thing(0, "Door1")));

        Do(p, "touch 1,-1.6", "send UI/EditArea ToViewSetWidth");
        Assert.Equal("0.80", Player.Find("UI/SetWidth/Input").GetComponent<UIInput>().value);
        Do(p, "type UI/SetWidth/Input 1.2", "send UI/EditArea SureToSetWidth");
        Assert.Equal(1.2f, door.widthMultiplier);
        Assert.Equal("(0.9,-1.7) (0.9,-0.48)", Line(door));
        Do(p, "send UI/EditArea Rot180");
        Assert.Equal("Door01Mat", door.sharedMaterial.name);
        // The flip changes the material and swings the door line to the other side of the wall.
        Assert.Equal("(0.9,-1.5) (0.9,-2.73)", Line(door));
        Do(p, "send UI/EditArea DeleteThing");
        Assert.Equal("删除", App.Text("UI/Ask/Panel/Title"));
        Do(p, "send UI/Ask ChooseYes");
        Assert.Empty(Area.AreaWalls[3].ThingsList);
        // The door's object is gone from the room, not only from ThingsList.
        Assert.DoesNotContain(p.Lines(Area.gameObject), l => l.Contains("Door0"));
        // Nothing is chosen now: the width panel opens with nothing to read.
        Assert.DoesNotContain("Exception", App.Log(() => Do(p, "send UI/EditArea ToViewSetWidth")));
    }

    [Fact]
    public void ADoorOrWindowOnAShortWallIsTheWallLessAWallWidth()
    {
        Player p = App.Open();
        p.Do("send UI/ChartList CreatChart");
        // The wall is 0.8 long, too short for a 0.9 door or a 0.7 window, so each becomes 0.8 less
        // a 0.2 wall width: 0.6.
        Do(p, "send UI/Survey ToStartAreaByHand 3,0.6,3,0.6", "send UI/Survey ChoosEnd", "send UI/AreaMenu ToEditArea");
        // The top wall runs from x -0.4 to 0.4.
        Do(p, "touch 0,1.6", "send UI/EditArea AddDoor1ToWall");
        Assert.Equal(0.6f, Thing(1, "Door1").widthMultiplier, 3);
        Do(p, "send UI/EditArea DeleteThing", "send UI/Ask ChooseYes", "touch 0,1.6", "send UI/EditArea AddWindow0ToWall");
        Assert.Equal(0.6f, Thing(1, "Window0").widthMultiplier, 3);
    }

    [Fact]
    public void WallAndCornerAreMovedByTouchAndAWallIsSplitAtTheMarker()
    {
        Player p = Edit();
        Do(p, "touch 1.6,0 2.6,0 2.6,0");
        // The right wall moves from x 1.6 to 2.6, so the area is 4.2 × 3.2 = 13.44.
        Assert.Equal("(-1.6,-1.6) (-1.6,1.6) (2.6,1.6) (2.6,-1.6)", Corners(Area));
        Assert.Equal("13.44㎡", Area.AreaSizeMesh.text);
        Do(p, "touch 2.6,1.6 3,2 3,2");
        Assert.Equal("(-1.6,-1.6) (-1.6,1.6) (3,2) (2.6,-1.6)", Corners(Area));
        Assert.Equal("(-1.6,1.6) (3,2)", Wall(1));
        // The marker goes where the wall was touched; the split puts a corner there, on the wall.
        Do(p, "touch 0.5,1.6", "send UI/Input AddKneePoint");
        // The touch at z 1.6 is placed on the slanted wall: t = 2.1 / 4.6 ≈ 0.457 and z = 1.6 +
        // 0.4 × 0.457 ≈ 1.78.
        Assert.Equal("(-1.6,-1.6) (-1.6,1.6) (0.5,1.78) (3,2) (2.6,-1.6)", Corners(Area));
        Assert.Equal(5, Area.AreaWalls.Count);
        // A split on the wall leaves the shape unchanged; the shoelace sum of the four earlier
        // corners is 29.84, and half of it is 14.92.
        Assert.Equal("14.92㎡", Area.AreaSizeMesh.text);
    }

    [Fact]
    public void MovedWallEndsFollowTheNeighbourLinesOrStepOffAParallelNeighbour()
    {
        // Square, a slanted right-hand neighbour, a slanted wall itself, the closing wall.
        Assert.Equal("(0,0) (0,2) (4,2) (4,0)", S(Calculator.GetOneLine(V(0, 0, 0, 4, 4, 4, 4, 0), new Vector2(0, 4), new Vector2(4, 4), new Vector2(1, 2))));
        Assert.Equal("(0,0) (0,2) (4,2) (4,0)", S(Calculator.GetOneLine(V(0, 0, 0, 4, 4, 4, 4, 0), new Vector2(4, 4), new Vector2(0, 4), new Vector2(1, 2))));
        // The slanted right neighbour runs from (6,0) to (4,4), so at z 2 its x is 5.
        Assert.Equal("(0,0) (0,2) (5,2) (6,0)", S(Calculator.GetOneLine(V(0, 0, 0, 4, 4, 4, 6, 0), new Vector2(0, 4), new Vector2(4, 4), new Vector2(1, 2))));
        // A line through (5,3) parallel to (4,4)-(6,0) meets z 4 at x 4.5 and z 0 at x 6.5.
        Assert.Equal("(0,0) (0,4) (4.5,4) (6.5,0)", S(Calculator.GetOneLine(V(0, 0, 0, 4, 4, 4, 6, 0), new Vector2(4, 4), new Vector2(6, 0), new Vector2(5, 3))));
        // Moving the closing wall also keeps the in-line corner (2,4) of the top edge.
        Assert.Equal("(0,-1) (0,4) (2,4) (4,4) (4,-1)", S(Calculator.GetOneLine(V(0, 0, 0, 4, 2, 4, 4, 4, 4, 0), new Vector2(4, 0), new Vector2(0, 0), new Vector2(1, -1))));
        // A neighbour in line with the moved wall gets a new wall at right angles to it.
        Assert.Equal("(0,0) (0,4) (2,4) (2,5) (4,5) (4,0)", S(Calculator.GetOneLine(V(0, 0, 0, 4, 2, 4, 4, 4, 4, 0), new Vector2(2, 4), new Vector2(4, 4), new Vector2(3, 5))));
        // The new line through (2,4) is z = x + 2 and meets x = 0 at (0,2). The neighbour
        // (2,6)-(4,8) is parallel, so a step from (2,6) at right angles reaches the line at (3,5).
        Assert.Equal("(0,0) (0,2) (3,5) (2,6) (4,8) (6,0)", S(Calculator.GetOneLine(V(0, 0, 0, 4, 2, 6, 4, 8, 6, 0), new Vector2(0, 4), new Vector2(2, 6), new Vector2(2, 4))));
    }

    [Fact]
    public void MovedWallKeepsItsAisleCurveAndDoorsOnTheRebuiltWalls()
    {
        Player p = Edit();
        Do(p, "touch 0,1.6", "send UI/EditArea SetCross");
        Do(p, "touch -1.6,0", "send UI/EditArea SetRoundWall");
        Do(p, "touch 0,-1.6", "send UI/EditArea AddDoor0ToWall", "send UI/EditArea NoTargThing");
        Do(p, "touch 0.9,-1.6", "send UI/EditArea AddWindow0ToWall", "send UI/EditArea NoTargThing");
        Do(p, "touch 1.6,0 2.6,0 2.6,0");
        // The aisle wall now ends 0.075 short of the moved wall at 2.6, printed as 2.53.
        Assert.Equal("(-1.53,1.6) (2.53,1.6)", Wall(1));
        // The curved wall still has its 41 points after the walls are rebuilt.
        Assert.Equal(41, Area.AreaWalls[0].TheRenderer.numPositions);
        // The door and the window keep their share of the wall's length, the middle, and their own lines.
        Assert.Equal("(0.5,-1.7) (0.5,-0.9)", Line(Thing(3, "Door0")));
        Assert.Equal("(0.5,-1.7) (0.5,-1.5)", Line(Thing(3, "Window0")));
    }

    [Fact]
    public void TouchNearACornerMovesTheCornerButNotTheEndOfACurvedWall()
    {
        Player p = Edit();
        // 0.35 from the corner, 0.25 from both its walls: the corner is taken.
        Do(p, "touch 1.35,1.35 2.35,2.35 2.35,2.35");
        Assert.Equal("(-1.6,-1.6) (-1.6,1.6) (2.35,2.35) (1.6,-1.6)", Corners(Area));
        Do(p, "touch -1.6,0", "send UI/EditArea SetRoundWall");
        // Dragging a corner of the curved wall shows a notice and moves nothing.
        Do(p, "touch -1.6,1.6 -1,1 -1,1");
        Assert.Equal("功能未开放|暂不支持曲面墙端点移动。", App.Notice());
        Assert.Equal("(-1.6,-1.6) (-1.6,1.6) (2.35,2.35) (1.6,-1.6)", Corners(Area));
    }

    [Fact]
    public void SplitNeedsAStraightChosenWallAndAMarkerOnItAndKeepsItsDoorOnce()
    {
        Player p = Edit();
        List<TheWall> walls = Area.AreaWalls;
        Vector2 start = walls[1].StartPoint.GetV2Pos(), end = walls[1].EndPoint.GetV2Pos();
        // A marker more than 0.5 off the wall splits nothing; a nearer one is put on the wall.
        Assert.Equal(4, Calculator.getTouchListPointd(walls, start, end, new Vector2(0, 2.2f)).Count);
        // z 1.9 is 0.3 off the wall, so (0.5,1.6) is put between the wall's two ends.
        Assert.Equal("(-1.6,-1.6) (-1.6,1.6) (0.5,1.6) (1.6,1.6) (1.6,-1.6)", S(Calculator.getTouchListPointd(walls, start, end, new Vector2(0.5f, 1.9f))));

        // Splitting right after the wall has been made curved gives the notice for no chosen wall.
        Do(p, "touch 1.6,0", "send UI/EditArea SetRoundWall", "send UI/Input AddKneePoint");
        Assert.StartsWith("未选中墙体|", App.Notice());
        // Touching the bulge picks the curved wall, but a curved wall is not split.
        Do(p, "touch 2.4,0", "send UI/Input AddKneePoint");
        Assert.StartsWith("分割失败|", App.Notice());

        // The closing wall, from the last corner to the first, with a door on it.
        Do(p, "touch 0,-1.6", "send UI/EditArea AddDoor0ToWall", "send UI/EditArea NoTargThing");
        Do(p, "touch -1,-1.6", "send UI/Input AddKneePoint");
        // A split on the closing wall adds the new corner at the end of the list, after the last
        // corner.
        Assert.Equal("(-1.6,-1.6) (-1.6,1.6) (1.6,1.6) (1.6,-1.6) (-1,-1.6)", Corners(Area));
        // The door stays on only one of the two walls that come from the split.
        Assert.Single(Area.AreaWalls.SelectMany(w => w.ThingsList));
    }

    [Fact]
    public void DraggedRoomSnapsToAWallOrACornerOnlyWithinTheLimits()
    {
        Player p = Plan(2);
        TheArea b = PlanController.ThePlan.AreasList[1];
        // 0.45 from A's wall: left where dropped.
        Do(p, "touch 2,0 1.55,0");
        // B's left edge moves from 0.45 to 0; 0.45 from A's edge at -0.45 is too far to snap.
        Assert.Equal("(0,-1.65) (0,1.55) (3.2,1.55) (3.2,-1.65)", Corners(b));
        // 0.3 from the wall, corners 0.3 and 0.4 apart along it: only the wall is met.
        Do(p, "touch 1.6,0 1.45,-0.2");
        // B's left edge is dragged to 0.3 from A's edge and snaps to -0.45, while z keeps the
        // drag: -1.65 - 0.2 = -1.85.
        Assert.Equal("(-0.45,-1.85) (-0.45,1.35) (2.75,1.35) (2.75,-1.85)", Corners(b));
        // Corner to corner, 0.14 apart, with no wall alongside: the corners meet.
        Do(p, "touch 1.2,0 1.3,-3");
        // The drag leaves B's top-left corner at (-0.35,-1.65), 0.14 from A's corner
        // (-0.45,-1.55), and the snap moves it there.
        Assert.Equal("(-0.45,-4.75) (-0.45,-1.55) (2.75,-1.55) (2.75,-4.75)", Corners(b));
    }
}
