/*
 * Static helpers that edit a closed outline of walls, treating the unique wall endpoints, in
 * first-seen order, as the outline's points. getTouchListPointd inserts a touched point into a
 * wall, and GetAllInfo either moves one corner or shifts a whole wall so it passes through the
 * touched point, using GetOneLine for the shift. Both refresh the per-wall snapshots in wall_info
 * through SavaWallsInfo and store the point list before and after the edit in points_g and
 * point_new_g. getWallInfo must follow one of these calls: it compares those two counts to choose
 * how a new wall is matched to an old snapshot, and returns a '|'-separated string of cross flag,
 * round length and attached things, re-placed along the new wall by getLocationPostioninfo. Lines
 * are carried as a slope and an intercept, with a fixed marker value filling one of the pair for
 * vertical and horizontal lines; GetRules and surePointLine stand alone, while SetWallLength also
 * refills wall_info.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// Every member except SetAngle is static, so each caller reads and overwrites the same shared
/// fields below; an edit call and the getWallInfo that reads its results must not be interleaved
/// with another edit.
/// </summary>
public class Calculator : MonoBehaviour {
    /// <summary>
    /// The touched point after it has been projected onto the wall, set only when
    /// getTouchListPointd gets past its 0.5 distance check; getWallInfo looks for the new wall that
    /// starts exactly here.
    /// </summary>
    public static Vector2 touch_three;
    /// <summary>
    /// Per-wall snapshots of endpoints, cross flag, round length, attached things and an info
    /// string. SavaWallsInfo clears and refills it, and getWallInfo reads it to find the old data
    /// for a wall after the outline has changed.
    /// </summary>
    static List<TheWallInfo> wall_info = new List<TheWallInfo>();

    /// <summary>
    /// Outline points as they were before the last edit; getWallInfo compares its count with
    /// point_new_g and throws if neither list has been set yet.
    /// </summary>
    static private List<Vector2> points_g;
    /// <summary>
    /// Outline points after the last edit. An equal count to points_g means points only moved; a
    /// larger count means getTouchListPointd or the collinear branch of GetOneLine inserted points.
    /// </summary>
    static private List<Vector2> point_new_g;
		
    #region widths
    /// <summary>
    /// 计算返回新的 换头或换尾后的点集合
    /// </summary>
    /// <param name="walls"></param>
    /// <param name="startpoint"></param>
    /// <param name="endpoint"></param>
    /// <param name="touch"></param>
    /// <returns></returns>
    public static List<Vector2> getTouchListPointd(List<TheWall> walls, Vector2 startpoint, Vector2 endpoint, Vector2 touch) {
        // SavaWallsInfo clears wall_info again and adds one snapshot per wall; the loop below then
        // appends a second entry per wall, so lookups that scan from index 0 reach the
        // SavaWallsInfo entries first.
        wall_info.Clear();
        SavaWallsInfo(walls);
        List<Vector2> points_s = new List<Vector2>();
        // Each entry's info starts with "true" or "false" for IsCross, then "|" and RoundLong (or
        // "|0" when it is zero), then one "|"-separated block per attached thing.
        for (int j = 0; j < walls.Count; j++) {//求出总的数据
            TheWallInfo a = new TheWallInfo();
            a.startpoint = walls[j].StartPoint.GetV2Pos();
            a.endpoint = walls[j].EndPoint.GetV2Pos();
            // Points are collected start-then-end per wall and skipped when already present, so a
            // closed chain of n walls yields n points in walking order.
            if (!points_s.Contains(walls[j].StartPoint.GetV2Pos()))
                points_s.Add(walls[j].StartPoint.GetV2Pos());
            if (!points_s.Contains(walls[j].EndPoint.GetV2Pos()))
                points_s.Add(walls[j].EndPoint.GetV2Pos());
            if (!walls[j].IsCross)
                a.info = "false";
            else
                a.info = "true";
            if (walls[j].RoundLong != 0) {
                a.IsRound = true;
                a.info = a.info + "|" + walls[j].RoundLong;
            }
            else {
                a.IsRound = false;
                a.info = a.info + "|0";
            }
            // Each thing block reads "name;x,y,z;rotY;material,width,startX,endX" from the local
            // transform and the LineRenderer, so every thing needs a LineRenderer with a shared
            // material and at least two positions.
            if (walls[j].ThingsList.Count > 0 && walls[j].ThingsList != null) {
                for (int k = 0; k < walls[j].ThingsList.Count; k++) {//诸元件
                    string infomore = string.Empty;
                    Vector3 star = walls[j].ThingsList[k].GetComponent<LineRenderer>().GetPosition(0);
                    Vector3 end = walls[j].ThingsList[k].GetComponent<LineRenderer>().GetPosition(1);
                    infomore = "," + star.x + "," + end.x;
                    a.info = a.info + "|" + walls[j].ThingsList[k].name + ";" + walls[j].ThingsList[k].transform.localPosition.x + "," +
                        walls[j].ThingsList[k].transform.localPosition.y + "," +
                        walls[j].ThingsList[k].transform.localPosition.z + ";" +
                         walls[j].ThingsList[k].transform.localEulerAngles.y + ";" + walls[j].ThingsList[k].GetComponent<LineRenderer>().sharedMaterials[0].name + "," +
                        walls[j].ThingsList[k].GetComponent<LineRenderer>().widthMultiplier + infomore; 
                }
            }
            wall_info.Add(a);
        }
        // points_g holds this same list object, so the early return below hands back the very list
        // stored as points_g.
        points_g = points_s;
        List<Vector2> points_r = new List<Vector2>();
        // IndexOf returns -1 when a point is not among the wall endpoints; that case falls through
        // to the append branch further down.
        int ignoreindex_strat = points_s.IndexOf(startpoint);
        int ignoreindex_end = points_s.IndexOf(endpoint);
        float start_s_x = startpoint.x;
        float start_s_y = startpoint.y;
        float end_s_x = endpoint.x;
        float end_s_y = endpoint.y;
        float kx = 0;
        float bx = 0;
        float distance_point_to_line = 0;
        // Distance from touch to the infinite line through the two ends: a plain coordinate
        // difference for vertical or horizontal walls, otherwise the point-to-line formula.
        if (startpoint.x == endpoint.x){
            distance_point_to_line = System.Math.Abs(startpoint.x - touch.x);
        }
        else if (startpoint.y == endpoint.y){
            distance_point_to_line = System.Math.Abs(startpoint.y - touch.y);
        }
        else{
            // Worked example: start (0,0), end (2,2) give kx=1, bx=0; touch (1,1.2) gives zz = -1
            // + 1.2 - 0 = 0.2 and zx = √2 ≈ 1.414, so the distance is about 0.141.
            kx = (end_s_y - start_s_y) / (end_s_x - start_s_x);
            bx = start_s_y - ((end_s_y - start_s_y) / (end_s_x - start_s_x)) * (start_s_x);
            float zx = float.Parse(System.Math.Pow(((kx) * (kx) + 1), 0.5) + string.Empty);
            float zz = (touch.x) * kx * (-1) + touch.y - bx;
            float ans = zz / zx;
            distance_point_to_line = System.Math.Abs(ans);
        }
        // A touch farther than 0.5 from the wall line changes nothing; point_new_g and touch_three
        // keep whatever the previous call left there.
        if (distance_point_to_line > 0.5f){
            return points_s;
        }
        // The touch is moved onto the wall line. For sloped walls it is intersected with a line of
        // slope -kx through the touch: with the example above, ky=-1, by=1.2+1=2.2, x=2.2/2=1.1,
        // y=1.1, giving (1.1,1.1).
        if (startpoint.x == endpoint.x){
            touch.x = startpoint.x;
        }
        else if (startpoint.y == endpoint.y){
            touch.y = startpoint.y;
        }
        else{
            kx = (end_s_y - start_s_y) / (end_s_x - start_s_x);
            bx = start_s_y - ((end_s_y - start_s_y) / (end_s_x - start_s_x)) * (start_s_x);
            float ky = kx * (-1);
            float by = touch.y + kx * touch.x;
            touch.x = (by - bx) / (kx - ky);
            touch.y = ky * touch.x + by;
        }
        // Stored for getWallInfo, which uses it to find the new wall that begins at the split
        // point.
        touch_three = touch;
        // When the two ends are neighbours in the point list, the touch goes between them: for
        // [A,B,C,D] with start C (index 2) and end B (index 1), the result is [A,B,T,C,D],
        // whichever end is passed first.
        if (ignoreindex_strat - ignoreindex_end == 1 || ignoreindex_strat - ignoreindex_end == -1){
            if (ignoreindex_strat < ignoreindex_end){
                for (int i = 0; i <= ignoreindex_strat; i++){
                    points_r.Add(points_s[i]);
                }
                points_r.Add(touch);
                for (int i = ignoreindex_end; i < points_s.Count; i++){
                    points_r.Add(points_s[i]);
                }
            }
            else{
                for (int i = 0; i <= ignoreindex_end; i++){
                    points_r.Add(points_s[i]);
                }
                points_r.Add(touch);
                for (int i = ignoreindex_strat; i < points_s.Count; i++){
                    points_r.Add(points_s[i]);
                }
            }

        }
        else {
            // A copy, so points_g keeps the count before the split and getWallInfo sees one.
            points_r = new List<Vector2>(points_s);
            // The first and last points are also neighbours on the closed outline, so for start D
            // (3) and end A (0) in [A,B,C,D], appending gives [A,B,C,D,T], with T between D and A.
            points_r.Add(touch);
        }
        // The list grows by one here on every path past the distance check, which is what sends
        // getWallInfo to its split-case lookup.
        point_new_g = points_r;
        return points_r;
    }
    /// <summary>
    /// 搜寻相连线
    /// </summary>
    /// <param name="points">点集合</param>
    /// <param name="one">空间的两点</param>
    /// <param name="two"></param>
    /// <param name="touch"></param>
    /// <returns></returns>
    public static List<Vector2> GetOneLine(List<Vector2> points, Vector2 one, Vector2 two, Vector2 touch) {
        // Indices are found by exact x and y comparison; a point that is not found leaves its
        // index at 0, and a point listed twice keeps the last match.
        int posindex_one = 0;
        int posindex_two = 0;
        List<Vector2> reslist = new List<Vector2>();
        for (int i = 0; i < points.Count; i++) {
            if (points[i].x == one.x)
                if (points[i].y == one.y)
                    posindex_one = i;
            if (points[i].x == two.x)
                if (points[i].y == two.y)
                    posindex_two = i;
        }
        Vector2 I_3;
        Vector2 I_0;
        Vector2 I_1;
        Vector2 I_2;

        // I_0 and I_1 are the moved wall's ends in list order, I_3 is the point before I_0 and I_2
        // the point after I_1, wrapping round the closed list. When the lower index is 0, I_3 is
        // the last point and I_2 is points[2], so at least three points are needed.
        if ((posindex_one - posindex_two) == 1) {
            if (posindex_two == 0) {
                I_3 = points[points.Count - 1];
                I_0 = points[0];
                I_1 = points[1];
                I_2 = points[2];

            }
            else {
                I_3 = points[posindex_two - 1];
                I_0 = points[posindex_two];
                I_1 = points[posindex_one];
                if ((posindex_one + 1) == points.Count)
                    I_2 = points[0];
                else
                    I_2 = points[posindex_one + 1];
            }
        }
        else if ((posindex_two - posindex_one) == 1) {
            if (posindex_one == 0) {
                I_3 = points[points.Count - 1];
                I_0 = points[0];
                I_1 = points[1];
                I_2 = points[2];
            }
            else {
                I_3 = points[posindex_one - 1];
                I_0 = points[posindex_one];
                I_1 = points[posindex_two];
                if ((posindex_two + 1) == points.Count)
                    I_2 = points[0];
                else
                    I_2 = points[posindex_two + 1];
            }
        }
        else {
            // Ends that are not neighbours in the list are taken as the closing wall from the last
            // point back to the first, so I_0 is the last point and I_1 the first.
            I_3 = points[points.Count - 2];
            I_0 = points[points.Count - 1];
            I_1 = points[0];
            I_2 = points[1];
        }

        // The three walls used are bef (I_3 to I_0), opp (the moved wall I_0 to I_1) and opp_two
        // (I_1 to I_2), and the touch fixes where the moved wall's new line runs.
        Vector2 point_filix = touch;//结尾点

        float _k1_1x_s = I_3.x;
        float _k1_1y_s = I_3.y;
        float _k1_2x_e = I_0.x;
        float _k1_2y_e = I_0.y;
        float _k2_1x_s = I_1.x;
        float _k2_1y_s = I_1.y;
        float _k2_2x_e = I_2.x;
        float _k2_2y_e = I_2.y;
        float _filix = point_filix.x;
        float _filiy = point_filix.y;
        // Line encoding used below: a vertical line stores its x in k and this marker in b, a
        // horizontal line stores the marker in k and its y in b, and any other line stores slope
        // and intercept. So "b == shuxian" tests vertical and "k == shuxian" tests horizontal.
        float shuxian = 12321.241f;
        Vector2 _tempfinally_1;
        _tempfinally_1 = new Vector2();
        Vector2 _tempfinally_2;
        _tempfinally_2 = new Vector2();
        float bef_k = 0;
        float bef_b = 0;
        float opp_k = 0;
        float opp_b = 0;
        float opp_two_k = 0;
        float opp_two_b = 0;
        float _temp_b = 0;
        // bef is encoded from I_3 and I_0.
        if (_k1_1x_s == _k1_2x_e) {//竖线
            bef_k = _k1_1x_s;
            bef_b = shuxian;
        }
        else if (_k1_1y_s == _k1_2y_e) {
            bef_k = shuxian;
            bef_b = _k1_1y_s;
        }
        else {
            bef_k = (_k1_2y_e - _k1_1y_s) / (_k1_2x_e - _k1_1x_s);
            bef_b = _k1_1y_s - ((_k1_2y_e - _k1_1y_s) / (_k1_2x_e - _k1_1x_s)) * (_k1_1x_s);
        }
        // opp is encoded from I_0 and I_1; the vertical test compares I_1.x with I_0.x.
        if (_k2_1x_s == _k1_2x_e) {
            opp_k = _k1_2x_e;
            opp_b = shuxian;
        }
        else if (_k1_2y_e == _k2_1y_s) {
            opp_k = shuxian;
            opp_b = _k1_2y_e;
        }
        else {
            opp_k = (_k2_1y_s - _k1_2y_e) / (_k2_1x_s - _k1_2x_e);
            opp_b = _k1_2y_e - ((_k2_1y_s - _k1_2y_e) / (_k2_1x_s - _k1_2x_e)) * (_k1_2x_e);
        }
        // opp_two is encoded from I_1 and I_2.
        if (_k2_1x_s == _k2_2x_e) {
            opp_two_k = _k2_1x_s;
            opp_two_b = shuxian;
        }
        else if (_k2_1y_s == _k2_2y_e) {
            opp_two_k = shuxian;
            opp_two_b = _k2_1y_s;
        }
        else {
            opp_two_k = (_k2_2y_e - _k2_1y_s) / (_k2_2x_e - _k2_1x_s);
            opp_two_b = _k2_1y_s - ((_k2_2y_e - _k2_1y_s) / (_k2_2x_e - _k2_1x_s)) * (_k2_1x_s);
        }
        // bef shares I_0 with opp and opp_two shares I_1, so an equal encoded k means that
        // neighbour runs on the same line as the moved wall. Such a neighbour cannot be cut by a
        // parallel line, so new corner points are added instead and this branch returns a longer
        // list.
        if (System.Math.Abs(bef_k - opp_k) < 0.00001 || System.Math.Abs(opp_two_k - opp_k) < 0.00001) {//a1b1/b2c2平行线即e平衡点
            List<Vector2> _temppointslist = new List<Vector2>();
            Vector2 _pointone;
            Vector2 _pointtwo;
            // _pointone is the end shared with a collinear neighbour: I_0 when bef lines up with
            // opp, otherwise I_1.
            if (bef_k == opp_k) {
                _pointone = I_0;
                _pointtwo = I_1;
            }
            else {
                _pointone = I_1;
                _pointtwo = I_0;
            }
            float _zbef_k = 0;
            float _zbef_b = 0;
            // _zbef is the line through _pointone at right angles to the wall: vertical when the
            // wall is horizontal, horizontal when it is vertical, otherwise slope -1/opp_k.
            if (opp_k == shuxian) {
                _zbef_b = shuxian;
                _zbef_k = _pointone.x;
            }
            else if (opp_b == shuxian) {
                _zbef_k = shuxian;
                _zbef_b = _pointone.y;
            }
            else {
                _zbef_k = 1 / opp_k * (-1);
                _zbef_b = _pointone.y - _zbef_k * _pointone.x;
            }
            // _zopp is the line through the touch parallel to the wall, encoded the same way as
            // opp; the new wall will lie on it.
            float _zopp_k = opp_k;
            float _zopp_b = 0;
            if (opp_k == shuxian)
                _zopp_b = _filiy;
            else if (opp_b == shuxian) {
                _zopp_b = shuxian;
                _zopp_k = _filix;
            }
            else {
                _zopp_b = _filiy - opp_k * (_filix);
            }
            // With both neighbours collinear, the corners are where perpendiculars from I_0 and
            // from I_1 meet _zopp, so the wall segment is copied sideways to pass through the
            // touch and both old ends stay in the outline.
            if (System.Math.Abs(bef_k - opp_k) < 0.00001 && System.Math.Abs(opp_two_k - opp_k) < 0.00001) {
                if (_zopp_b == shuxian) {
                    _tempfinally_1.x = _zopp_k;
                    if (_zbef_k == shuxian)
                        _tempfinally_1.y = _k1_2y_e;
                    else
                        _tempfinally_1.y = _zbef_k * _zopp_k + _zbef_b;
                }
                else if (_zopp_k == shuxian) { //竖线判断
                    _tempfinally_1.y = _zopp_b;
                    if (_zbef_b == shuxian)
                        _tempfinally_1.x = _k1_2x_e;
                    else
                        _tempfinally_1.x = (_zopp_b - _zbef_b) / _zbef_k;
                }
                else {
                    if (opp_k == shuxian) {
                        _zopp_b = _filiy;
                    }
                    else if (opp_b == shuxian) {
                        _zopp_b = shuxian;
                        _zopp_k = _filix;
                    }
                    else {
                        _zopp_b = _filiy - opp_k * (_filix);
                    }
                    if (_zbef_k == shuxian) {
                        _tempfinally_1.y = _zbef_b;
                        _tempfinally_1.x = (_zbef_b - _zopp_b) / _zopp_k;
                    }
                    else if (_zbef_b == shuxian) {
                        _tempfinally_1.x = _zbef_k;
                        _tempfinally_1.y = _zopp_k * _zbef_k + _zopp_b;
                    }
                    else {
                        if (opp_k == shuxian) {
                            _zbef_b = shuxian;
                            _zbef_k = _pointone.x;
                        }
                        else if (opp_b == shuxian) {
                            _zbef_k = shuxian;
                            _zbef_b = _pointone.y;
                        }
                        else {
                            _zbef_k = 1 / opp_k * (-1);
                            _zbef_b = _k1_2y_e - _zbef_k * _k1_2x_e;
                        }
                        _tempfinally_1.x = (_zopp_b - _zbef_b) / (_zbef_k - _zopp_k);
                        _tempfinally_1.y = _tempfinally_1.x * _zopp_k + _zopp_b;
                    }
                }
                // _zopptwo is the perpendicular to the wall through I_1, reusing the slope
                // -1/opp_k for sloped walls.
                float _zopptwo_k = 0;
                float _zopptwo_b = 0;
                if (opp_k == shuxian) {
                    _zopptwo_b = shuxian;
                    _zopptwo_k = _k2_1x_s;
                }
                else if (opp_b == shuxian) {
                    _zopptwo_k = shuxian;
                    _zopptwo_b = _k2_1y_s;
                }
                else {
                    _zopptwo_k = 1 / opp_k * (-1);
                    _zopptwo_b = _k2_1y_s - _zbef_k * _k2_1x_s;
                }
                if (_zopp_k == shuxian) {
                    _tempfinally_2.y = _zopp_b;
                    if (_zopptwo_b == shuxian)
                        _tempfinally_2.x = _zopptwo_k;
                    else
                        _tempfinally_2.x = (_zopp_b - _zopptwo_b) / _zopptwo_k;
                }
                else if (_zopp_b == shuxian) { //e横判再判竖
                    _tempfinally_2.x = _zopp_k;
                    if (_zopptwo_k == shuxian)
                        _tempfinally_2.y = _zopptwo_b;
                    else
                        _tempfinally_2.y = _zopptwo_k * _zopp_k + _zopptwo_b;
                }
                else if (_zopptwo_b == shuxian) {//竖判再判横
                    _tempfinally_2.x = _zopptwo_k;
                    _tempfinally_2.y = _zopptwo_k * _zopp_k + _zopp_b;
                }
                else if (_zopptwo_k == shuxian) {//横判再判竖
                    _tempfinally_2.y = _zopptwo_b;
                    _tempfinally_2.x = (_zopptwo_b = _zopp_b) / _zopp_k;
                }
                else {//求d点
                    _tempfinally_2.x = (_zopptwo_b - _zopp_b) / (_zopp_k - _zopptwo_k);
                    _tempfinally_2.y = _zopp_k * _tempfinally_2.x + _zopp_b;
                }
            }
            else if (System.Math.Abs(bef_k - opp_k) < 0.00001) {//a1b1//b2c2平行线即e平衡点
                if (_zopp_b == shuxian) {
                    _tempfinally_1.x = _zopp_k;
                    if (_zbef_k == shuxian)
                        _tempfinally_1.y = _k1_2y_e;
                    else
                        _tempfinally_1.y = _zbef_k * _zopp_k + _zbef_b;
                }
                else if (_zopp_k == shuxian) { //竖线判断
                    _tempfinally_1.y = _zopp_b;
                    if (_zbef_b == shuxian)
                        _tempfinally_1.x = _k1_2x_e;
                    else
                        _tempfinally_1.x = (_zopp_b - _zbef_b) / _zbef_k;
                }
                else {
                    if (opp_k == shuxian) {
                        _zbef_b = shuxian;
                        _zbef_k = _k1_2x_e;
                    }
                    else if (opp_b == shuxian) {
                        _zbef_k = shuxian;
                        _zbef_b = _k1_2y_e;
                    }
                    else {
                        _zbef_k = 1 / opp_k * (-1);
                        _zbef_b = _k1_2y_e - _zbef_k * _k1_2x_e;
                    }
                    if (opp_k == shuxian) {
                        _zopp_b = _filiy;
                    }
                    else if (opp_b == shuxian) {
                        _zopp_b = shuxian;
                        _zopp_k = _filix;
                    }
                    else {
                        _zopp_b = _filiy - opp_k * (_filix);
                    }
                    if (_zbef_k == shuxian) {
                        _tempfinally_1.y = _zbef_b;
                        _tempfinally_1.x = (_zbef_b - _zopp_b) / _zopp_k;
                    }
                    else if (_zbef_b == shuxian) {
                        _tempfinally_1.x = _zbef_k;
                        _tempfinally_1.y = _zopp_k * _zbef_k + _zopp_b;
                    }
                    else {
                        _tempfinally_1.x = (_zopp_b - _zbef_b) / (_zbef_k - _zopp_k);
                        _tempfinally_1.y = _tempfinally_1.x * _zopp_k + _zopp_b;
                    }
                }
                // Second corner: intersection of _zopp with the opp_two line as encoded above.
                if (_zopp_k == shuxian) {
                    _tempfinally_2.y = _zopp_b;
                    if (opp_two_b == shuxian)
                        _tempfinally_2.x = opp_two_k;
                    else
                        _tempfinally_2.x = (_zopp_b - opp_two_b) / opp_two_k;
                }
                else if (_zopp_b == shuxian) { //竖线判断
                    _tempfinally_2.x = _zopp_k;
                    if (opp_two_k == shuxian)
                        _tempfinally_2.y = opp_two_b;
                    else
                        _tempfinally_2.y = opp_two_k * _zopp_k + opp_two_b;
                }
                else {
                    if (opp_k == shuxian) {
                        _zopp_b = _filiy;
                    }
                    else if (opp_b == shuxian) {
                        _zopp_b = shuxian;
                        _zopp_k = _filix;
                    }
                    else {
                        _zopp_b = _filiy - opp_k * (_filix);
                    }
                    if (_k2_1x_s == _k2_2x_e) {
                        opp_two_k = _k2_1x_s;
                        opp_two_b = shuxian;
                    }
                    else if (_k2_1y_s == _k2_2y_e) {
                        opp_two_k = shuxian;
                        opp_two_b = _k2_1y_s;
                    }
                    else {
                        opp_two_k = (_k2_2y_e - _k2_1y_s) / (_k2_2x_e - _k2_1x_s);
                        opp_two_b = _k2_1y_s - opp_two_k * _k2_1x_s;
                    }
                    if (opp_two_b == shuxian) {
                        _tempfinally_2.x = opp_two_k;
                        _tempfinally_2.y = _zopp_k * opp_two_k + _zopp_b;
                    }
                    else if (opp_two_k == shuxian) {
                        _tempfinally_2.y = opp_two_b;
                        _tempfinally_2.x = (opp_two_b - _zopp_b) / _zopp_k;
                    }
                    else {
                        _tempfinally_2.x = (opp_two_b - _zopp_b) / (_zopp_k - opp_two_k);
                        _tempfinally_2.y = _zopp_k * _tempfinally_2.x + _zopp_b;
                    }
                }
            }
            else {//a2b2//c1e半行线
                if (_zopp_k == shuxian) {
                    _tempfinally_1.y = _zopp_b;
                    if (bef_b == shuxian)
                        _tempfinally_1.x = bef_k;
                    else
                        _tempfinally_1.x = (_zopp_b - bef_b) / bef_k;
                }
                else if (_zopp_b == shuxian) { //竖线判断
                    _tempfinally_1.x = _zopp_k;
                    if (bef_k == shuxian)
                        _tempfinally_1.y = bef_b;
                    else
                        _tempfinally_1.y = bef_k * _zopp_k + bef_b;
                }
                else if (bef_b == shuxian) {
                    _tempfinally_1.x = bef_k;
                    _tempfinally_1.y = _zopp_k * bef_k + _zopp_b;
                }
                else if (bef_k == shuxian) {
                    _tempfinally_1.y = bef_b;
                    _tempfinally_1.x = (bef_b - _zopp_b) / _zopp_k;
                }
                else {
                    _tempfinally_1.x = (bef_b - _zopp_b) / (_zopp_k - bef_k);
                    _tempfinally_1.y = _zopp_k * _tempfinally_1.x + _zopp_b;
                }
                // Second corner: intersection of _zopp with the perpendicular through _pointone,
                // which is I_1 in this branch.
                if (_zopp_k == shuxian) {
                    _tempfinally_2.y = _zopp_b;
                    if (_zbef_b == shuxian)
                        _tempfinally_2.x = _zbef_k;
                    else
                        _tempfinally_2.x = (_zopp_b - _zbef_b) / _zbef_k;
                }
                else if (_zopp_b == shuxian) { //竖线判断
                    _tempfinally_2.x = _zopp_k;
                    if (_zbef_k == shuxian)
                        _tempfinally_2.y = _zbef_b;
                    else
                        _tempfinally_2.y = _zbef_k * _zopp_k + _zbef_b;
                }
                else if (_zbef_b == shuxian) {
                    _tempfinally_2.x = _zbef_k;
                    _tempfinally_2.y = _zbef_k * _zopp_k + _zopp_b;
                }
                else if (_zbef_k == shuxian) {
                    _tempfinally_2.y = _zbef_b;
                    _tempfinally_2.x = (_zbef_b = _zopp_b) / _zopp_k;
                }
                else {
                    _tempfinally_2.x = (_zbef_b - _zopp_b) / (_zopp_k - _zbef_k);
                    _tempfinally_2.y = _zopp_k * _tempfinally_2.x + _zopp_b;
                }
            }
            _temppointslist.Clear();

            // Worked example: points A(0,0),B(2,0),C(4,0),D(6,0),E(6,3),F(0,3), ends B and C,
            // touch (3,-1). The corners are (2,-1) and (4,-1), and since I_3=A is at index 0 the
            // result is [A,B,(2,-1),(4,-1),C,D,E,F], with E and F taken from index 4 on.
            if (System.Math.Abs(opp_two_k - opp_k) < 0.00001 && System.Math.Abs(bef_k - opp_k) < 0.00001) {
                if (points.IndexOf(I_3) == 0) {
                    _temppointslist.Add(I_3);
                    _temppointslist.Add(I_0);
                    _temppointslist.Add(_tempfinally_1);
                    _temppointslist.Add(_tempfinally_2);
                    _temppointslist.Add(I_1);
                    _temppointslist.Add(I_2);
                    if (points.Count > 4) {
                        for (int i = 4; i < points.Count; i++) {
                            _temppointslist.Add(points[i]);
                        }
                    }
                }
                else if (points.IndexOf(I_2) <= (points.Count - 1) && points.IndexOf(I_2) > points.IndexOf(I_3)) {
                    for (int i = 0; i < points.IndexOf(I_3); i++) {
                        _temppointslist.Add(points[i]);
                    }
                    _temppointslist.Add(I_3);
                    _temppointslist.Add(I_0);
                    _temppointslist.Add(_tempfinally_1);
                    _temppointslist.Add(_tempfinally_2);
                    _temppointslist.Add(I_1);
                    _temppointslist.Add(I_2);
                    for (int j = (points.IndexOf(I_2) + 1); j < points.Count; j++) {
                        _temppointslist.Add(points[j]);
                    }
                }
                else {
                    // When the block wraps past the list end, the output starts at I_2 and runs to
                    // I_3, then the new block follows, so the list's starting point changes.
                    for (int j = points.IndexOf(I_2); j <= points.IndexOf(I_3); j++) {
                        _temppointslist.Add(points[j]);
                    }
                    _temppointslist.Add(I_0);
                    _temppointslist.Add(_tempfinally_1);
                    _temppointslist.Add(_tempfinally_2);
                    _temppointslist.Add(I_1);
                    if(points.IndexOf(I_2) > points.IndexOf(_pointone))
                        _temppointslist.Add(_pointone);
                }
            }
            else if (System.Math.Abs(opp_two_k - opp_k) < 0.00001) {
                if (points.IndexOf(I_3) == 0) {
                    _temppointslist.Add(I_3);
                    _temppointslist.Add(_tempfinally_1);
                    _temppointslist.Add(_tempfinally_2);
                    _temppointslist.Add(_pointone);
                    _temppointslist.Add(I_2);
                    if (points.Count > 4) {
                        for (int i = 4; i < points.Count; i++) {
                            _temppointslist.Add(points[i]);
                        }
                    }
                }
                else if (points.IndexOf(I_2) <= (points.Count - 1) && points.IndexOf(I_2) > points.IndexOf(I_3)) {
                    for (int i = 0; i < points.IndexOf(I_3); i++) {
                        _temppointslist.Add(points[i]);
                    }
                    _temppointslist.Add(I_3);
                    _temppointslist.Add(_tempfinally_1);
                    _temppointslist.Add(_tempfinally_2);
                    _temppointslist.Add(_pointone);
                    _temppointslist.Add(I_2);
                    for (int j = (points.IndexOf(I_2) + 1); j < points.Count; j++) {
                        _temppointslist.Add(points[j]);
                    }
                }
                else {
                    for (int j = points.IndexOf(I_2); j <= points.IndexOf(I_3); j++) {
                        _temppointslist.Add(points[j]);
                    }
                    _temppointslist.Add(_tempfinally_1);
                    _temppointslist.Add(_tempfinally_2);
                    _temppointslist.Add(_pointone);
                }
            }
            else {
                // For a collinear bef the block is I_3, I_0, corner, corner, I_2, dropping I_1.
                if (points.IndexOf(I_3) == 0) {
                    _temppointslist.Add(I_3);
                    _temppointslist.Add(I_0);
                    _temppointslist.Add(_tempfinally_1);
                    _temppointslist.Add(_tempfinally_2);
                    _temppointslist.Add(I_2);
                    if (points.Count > points.IndexOf(I_2)) {
                        for (int i = points.IndexOf(I_2) + 1; i < points.Count; i++) {
                            _temppointslist.Add(points[i]);
                        }
                    }
                }
                else if (points.IndexOf(I_2) <= (points.Count - 1) && points.IndexOf(I_2) > points.IndexOf(I_3)) {
                    for (int i = 0; i < points.IndexOf(I_3); i++) {
                        _temppointslist.Add(points[i]);
                    }
                    _temppointslist.Add(I_3);
                    _temppointslist.Add(I_0);
                    _temppointslist.Add(_tempfinally_1);
                    _temppointslist.Add(_tempfinally_2);
                    _temppointslist.Add(I_2);
                    for (int i = (points.IndexOf(I_2) + 1); i < points.Count; i++) {
                        _temppointslist.Add(points[i]);
                    }
                }
                else {
                    for (int i = points.IndexOf(I_2); i < points.IndexOf(I_3); i++) {
                        _temppointslist.Add(points[i]);
                    }
                    _temppointslist.Add(I_3);
                    _temppointslist.Add(I_0);
                    _temppointslist.Add(_tempfinally_1);
                    _temppointslist.Add(_tempfinally_2);
                }
            }
            return _temppointslist;
        }
        // No neighbour is collinear, so each new corner is where the line through the touch
        // parallel to the wall meets a neighbour's line. Example: A(0,0),B(4,0),C(4,4),D(0,4),
        // ends B and C, touch (6,2): opp is vertical, the parallel line is x=6, bef gives (6,0)
        // and opp_two gives (6,4), and the result is [A,(6,0),(6,4),D].
        if (opp_b == shuxian) {
            _tempfinally_1.x = point_filix.x;
            if (bef_k == shuxian)
                _tempfinally_1.y = bef_b;
            else
                _tempfinally_1.y = bef_k * point_filix.x + bef_b;
        }
        else if (opp_k == shuxian) {
            if (bef_b == shuxian)
                _tempfinally_1.x = bef_k;
            else
                _tempfinally_1.x = (point_filix.y - bef_b) / bef_k;
            _tempfinally_1.y = point_filix.y;
        }
        else {
            // _temp_b is the intercept of the parallel line through the touch, y = opp_k·x +
            // _temp_b, which is then intersected with bef in whichever encoding bef has.
            _temp_b = _filiy - opp_k * _filix;
            if (bef_k == shuxian) {
                _tempfinally_1.x = (bef_b - _temp_b) / opp_k;
                _tempfinally_1.y = bef_b;
            }
            else if (bef_b == shuxian) {
                _tempfinally_1.x = bef_k;
                _tempfinally_1.y = opp_k * bef_k + _temp_b;
            }
            else {
                _tempfinally_1.x = (bef_b - _temp_b) / (opp_k - bef_k);
                _tempfinally_1.y = bef_k * _tempfinally_1.x + bef_b;
            }
        }
        // The second corner uses the same parallel line against opp_two instead of bef.
        if (opp_b == shuxian) {
            _tempfinally_2.x = point_filix.x;
            if (opp_two_k == shuxian)
                _tempfinally_2.y = opp_two_b;
            else
                _tempfinally_2.y = opp_two_k * point_filix.x + opp_two_b;
        }
        else if (opp_k == shuxian) {
            if (opp_two_b == shuxian)
                _tempfinally_2.x = opp_two_k;
            else
                _tempfinally_2.x = (point_filix.y - opp_two_b) / opp_two_k;
            _tempfinally_2.y = point_filix.y;
        }
        else {
            _temp_b = _filiy - opp_k * _filix;
            if (opp_two_k == shuxian) {
                _tempfinally_2.x = (opp_two_b - _temp_b) / opp_k;
                _tempfinally_2.y = opp_two_b;
            }
            else if (opp_two_b == shuxian) {
                _tempfinally_2.x = opp_two_k;
                _tempfinally_2.y = opp_k * opp_two_k + _temp_b;
            }
            else {
                _tempfinally_2.x = (opp_two_b - _temp_b) / (opp_k - opp_two_k);
                _tempfinally_2.y = opp_two_k * _tempfinally_2.x + opp_two_b;
            }
        }
        // _tempfinally_1 is the corner at I_0, which is the point at posindex_two when that end was
        // passed second.
        if (points[posindex_two] == I_0) {
            Vector2 _swap = _tempfinally_1;
            _tempfinally_1 = _tempfinally_2;
            _tempfinally_2 = _swap;
        }
        // The two corners replace the moved ends in place, so the point count is unchanged. If
        // both indices are equal, for example both ends missing and left at 0, that slot receives
        // both corners.
        for (int i = 0; i < points.Count; i++) {
            if (i == posindex_one || i == posindex_two) {
                if (i == posindex_two) {
                    reslist.Add(_tempfinally_2);
                }
                if (i == posindex_one) {
                    reslist.Add(_tempfinally_1);
                }
            }
            else {
                reslist.Add(points[i]);
            }
        }
        return reslist;
    }

    /// <summary>
    /// wallinfo方法  返回点的信息包括连接线
    /// </summary>
    /// <param name="wall"></param>
    /// <returns></returns>
    public static string getWallInfo(TheWall wall, bool isFromPart = false, List<TheWall> walls_new = null) {
        // list_copy is a new list that holds the same snapshot objects, so removing entries below
        // leaves wall_info whole.
        List<TheWallInfo> list_copy = new List<TheWallInfo>();
        for (int i = 0; i < wall_info.Count; i++)
            list_copy.Add(wall_info[i]);
        // Any new wall whose start equals touch_three becomes TheGlobalControl.Checkdwall; when
        // several match, the last one wins.
        if (walls_new != null) {
            for (int i = 0; i < walls_new.Count; i++) {
                if (touch_three == walls_new[i].StartPoint.GetV2Pos()) {
                    TheGlobalControl.Checkdwall = walls_new[i];
                }
            }
        }
        // Equal counts mean the last edit only moved points, as a corner move or a plain wall
        // shift does. This needs points_g and point_new_g from an earlier edit call; after a
        // rejected touch in getTouchListPointd, point_new_g still holds the earlier list.
        if (points_g.Count == point_new_g.Count) {
            for (int i = 0; i < wall_info.Count; i++) {
                // A snapshot matches when its start equals the wall's start or its end equals the
                // wall's end (&& binds tighter than ||); the first match in wall_info order is
                // used.
                if (wall_info[i].startpoint.x == wall.StartPoint.GetV2Pos().x && wall_info[i].startpoint.y == wall.StartPoint.GetV2Pos().y
                    || wall_info[i].endpoint.x == wall.EndPoint.GetV2Pos().x && wall_info[i].endpoint.y == wall.EndPoint.GetV2Pos().y) {
                    if (wall_info[i].ThingsList != null) {
                        if (wall_info[i].ThingsList.Count > 0) {
                            return getLocationPostioninfo(wall_info[i], wall);
                        }
                        else
                            return wall_info[i].info;
                    }
                    return wall_info[i].info;
                }
            }
            string result = string.Empty;

            // Snapshots whose start or end matches any new wall are dropped, with the index
            // stepped back so the entry that moves into slot i is also checked.
            if (walls_new != null) {
                for (int i = 0; i < list_copy.Count; i++) {
                    for (int j = 0; j < walls_new.Count; j++) {
                        if (list_copy[i].startpoint.x == walls_new[j].StartPoint.GetV2Pos().x && list_copy[i].startpoint.y == walls_new[j].StartPoint.GetV2Pos().y
                            || list_copy[i].endpoint.x == walls_new[j].EndPoint.GetV2Pos().x && list_copy[i].endpoint.y == walls_new[j].EndPoint.GetV2Pos().y) {
                            list_copy.RemoveAt(i);
                            // The next copy now stands at i; it is checked against every new wall.
                            i--;
                            break;
                        }
                    }
                }
            }
            // list_copy[0] is the first old wall with no counterpart among the new walls, and its
            // flags build the result; at least one entry must remain here, or the indexing throws.
            if (list_copy[0].IsCross)
                result = "true";
            else
                result = "false";
            if (list_copy[0].IsRound)
                result = result + "|" + list_copy[0].RoundLong;
            else
                result = result + "|0";
            
            if (list_copy[0].ThingsList != null && list_copy[0].ThingsList.Count > 0) {
                return getLocationPostioninfo(list_copy[0], wall);
            }
            return result;
        }
        else {
            // After a split, an old snapshot is matched by its start point alone, so the part of
            // the wall that keeps the old start takes the old info.
            for (int i = 0; i < wall_info.Count; i++) {
                if (wall_info[i].startpoint.x == wall.StartPoint.GetV2Pos().x && wall_info[i].startpoint.y == wall.StartPoint.GetV2Pos().y) {
                    if (wall_info[i].ThingsList != null && wall_info[i].ThingsList.Count > 0) {
                        return getLocationPostioninfo(wall_info[i], wall);
                    }
                    return wall_info[i].info;
                }
            }
            // No snapshot starts at this wall's start, so the string for a plain wall is returned.
            return "false|0";
        }
    }
    #endregion
    /// <summary>
    /// method of 0 & 90
    ///取到这个集合的点集
    /// </summary>
    /// <returns></returns>
    public static List<Vector2> GetAllInfo(List<TheWall> walls ,Vector2 one, Vector2 two, Vector2 touch) {
        // Refreshes wall_info and takes the outline points; points_g then refers to this exact
        // list.
        List<Vector2> points = SavaWallsInfo(walls);
        points_g = points;
        List<Vector2> reslist = new List<Vector2>();
        // Equal points mean one corner is being dragged: each list point equal to it is replaced
        // by the touch, so the count stays the same and getWallInfo takes its equal-count path.
        if (two == one) {
            for (int i = 0; i < points.Count; i++) {
                if (points[i] == one)
                    reslist.Add(touch);
                else
                    reslist.Add(points[i]);
            }
            point_new_g = reslist;
        }
        else {
            // Two different points mean a wall is moved; GetOneLine may add points when a
            // neighbour is collinear.
            reslist = GetOneLine(points, one, two, touch);
            point_new_g = reslist;
        }
        return reslist;
    }
    /// <summary>
    /// 判断a点是否在ST线上
    /// </summary>
    /// <returns></returns>
    public static bool surePointLine(Vector2 p1, Vector2 p2, Vector2 point) {
        // Vertical and horizontal lines are tested by exact coordinate equality with no tolerance,
        // and the test covers the whole infinite line through p1 and p2, not just the segment
        // between them.
        if (p1.x == p2.x) {
            if (point.x == p1.x)
                return true;
            else return false;
        }
        if (p1.y == p2.y) {
            if (point.y == p1.y)
                return true;
            else return false;
        }

        // Sloped lines allow a vertical miss under 0.01: p1 (0,0), p2 (2,1) give k=0.5, b=0, so
        // point (4,2.005) sits 0.005 from y=2 and passes.
        float k = (p2.y - p1.y) / (p2.x - p1.x);
        float b = p1.y - k * p1.x;
        float result = k * point.x + b;
        if (System.Math.Abs(point.y - result) < 0.010f)
            return true;
        else return false;
    }

    /// <summary>
    /// 根据墙体的线判断点,返回信息
    /// </summary>
    /// <param name="oldwall"></param>
    /// <param name="newwall"></param>
    /// <returns></returns>
    private static string getLocationPostioninfo(TheWallInfo oldwall, TheWall newwall) {
        // The header repeats the snapshot's cross flag and round length in the same "flag|length"
        // form the info strings use.
        string info = string.Empty;
        if (oldwall.IsCross)
            info = "true";
        else
            info = "false";
        if (oldwall.IsRound)
            info = info + "|" + oldwall.RoundLong;
        else
            info = info + "|0";
        for (int i = 0; i < oldwall.ThingsList.Count; i++) {
            double res = 0;
            Vector3 resppoint = new Vector3();
            // A thing keeps its fraction along the wall: old wall (0,0)-(4,0) with a thing at x=1,
            // z=0 gives res = 1/4 = 0.25, and on a new wall (0,0)-(0,-8) it lands at z = 0 -
            // 8·0.25 = -2. A zero-length old wall makes res NaN or infinity.
            Vector2 oldpoint = new Vector2(oldwall.ThingsList[i].transform.position.x, oldwall.ThingsList[i].transform.position.z);
            double a = Vector2.Distance(oldwall.startpoint, oldpoint);
            double b = Vector2.Distance(oldwall.startpoint, oldwall.endpoint);
            res = a / b;
            double newlen = Vector2.Distance(newwall.StartPoint.GetV2Pos(), newwall.EndPoint.GetV2Pos());
            resppoint.y = oldwall.ThingsList[i].transform.position.y;
            string roation = string.Empty;//旋转
            // On a vertical or horizontal new wall the thing stays on the wall's fixed coordinate,
            // moves res of the length toward the end point, and keeps its old Y rotation.
            if (newwall.StartPoint.GetV2Pos().x == newwall.EndPoint.GetV2Pos().x) {//为平行线
                resppoint.x = newwall.StartPoint.GetV2Pos().x;
                if (newwall.StartPoint.GetV2Pos().y > newwall.EndPoint.GetV2Pos().y) {
                    resppoint.z = float.Parse((newwall.StartPoint.GetV2Pos().y - newlen * res) + string.Empty);
                }
                else
                    resppoint.z = float.Parse((newwall.StartPoint.GetV2Pos().y + newlen * res) + string.Empty);
                roation = oldwall.ThingsList[i].transform.localEulerAngles.y + string.Empty;
            }
            else if (newwall.StartPoint.GetV2Pos().y == newwall.EndPoint.GetV2Pos().y) {
                resppoint.z = newwall.StartPoint.GetV2Pos().y;
                if (newwall.StartPoint.GetV2Pos().x > newwall.EndPoint.GetV2Pos().x) {
                    resppoint.x = float.Parse((newwall.StartPoint.GetV2Pos().x - newlen * res) + string.Empty);
                }
                else
                    resppoint.x = float.Parse((newwall.StartPoint.GetV2Pos().x + newlen * res) + string.Empty);
                
                roation = oldwall.ThingsList[i].transform.localEulerAngles.y + string.Empty;
            }
            else {
                // On a sloped wall res is applied to the x span only, and z then comes from the
                // wall's line z = k·x + bc, so the point stays on the wall.
                float p2x = newwall.EndPoint.GetV2Pos().x;//y=k*x+bc
                float p1x = newwall.StartPoint.GetV2Pos().x;
                float p2y = newwall.EndPoint.GetV2Pos().y;
                float p1y = newwall.StartPoint.GetV2Pos().y;
                float k = (p1y - p2y) / (p1x - p2x);
                float bc = p2y - k * p2x;
                float lm = float.Parse(System.Math.Abs(newwall.StartPoint.GetV2Pos().x - newwall.EndPoint.GetV2Pos().x) * res + string.Empty);
                if (newwall.StartPoint.GetV2Pos().x > newwall.EndPoint.GetV2Pos().x) {
                    resppoint.x = newwall.StartPoint.GetV2Pos().x - lm;
                }
                else
                    resppoint.x = newwall.StartPoint.GetV2Pos().x + lm;
                resppoint.z = k * resppoint.x + bc;
                // Angle of the end-to-start direction in degrees, less 90.
                double mathanlux = System.Math.Atan2(p1y - p2y, p1x - p2x) * 180 / System.Math.PI - 90;
                // The old rotation is kept unless the wall kept its start or its end. Otherwise
                // the angle is remapped: start (2,2), end (0,0) give atan2(2,2)=45, so
                // mathanlux=-45, which maps to -180+45 = -135.
                if (oldwall.startpoint != newwall.StartPoint.GetV2Pos() && oldwall.endpoint != newwall.EndPoint.GetV2Pos()) {
                    roation = oldwall.ThingsList[i].transform.localEulerAngles.y + string.Empty;
                }
                else if (mathanlux < 0) {
                    if (mathanlux > -180)
                        roation = (-180 - mathanlux) + string.Empty;
                    else
                        roation = ((180 + mathanlux) * (-1)) + string.Empty;
                }
                else
                    roation = (180 - mathanlux) + string.Empty;
            }
            // Each thing adds "|name;x,y,z;rotation;materialname", where materialname comes from
            // the TheWallInfo component that SavaWallsInfo puts on its copies; things without that
            // component cannot be handled here.
            info = info + "|" + oldwall.ThingsList[i].name + ";" + resppoint.x + "," + resppoint.y + "," + resppoint.z + ";" + roation + ";" + oldwall.ThingsList[i].GetComponent<TheWallInfo>().materialname;
        }
        return info;
    }
    /// <summary>
    /// set length
    /// </summary>
    /// <returns></returns>
    public static List<Vector2> SetWallLength(List<TheWall> walls,float length,TheWall wall) {
        // Also refills wall_info with fresh snapshots, which replaces whatever an earlier edit
        // left there.
        List<Vector2> points = SavaWallsInfo(walls);
        Vector2 startpoint = wall.StartPoint.GetV2Pos();
        Vector2 endpoint = wall.EndPoint.GetV2Pos();
        float kx = 0;
        float bx = 0;
        // The same vertical and horizontal encoding as GetOneLine, but with its own marker value;
        // for sloped walls only the slope is kept.
        float shuxian = 23512.123f;
        if (startpoint.x == endpoint.x) {//垂直线
            bx = shuxian;
            kx = startpoint.x;
        }
        else if (startpoint.y == endpoint.y) {
            bx = startpoint.y;
            kx = shuxian;
        } else {//(10,-0) (-10,-10)
            kx = (endpoint.y - startpoint.y) / (endpoint.x - startpoint.x);
        }
        List<Vector2> list_points = new List<Vector2>();
        // Each outline edge runs from point i to the next, with the last point joined back to the
        // first; an edge's start point is collected when the edge is parallel to the given wall.
        for (int i = 0; i < points.Count; i++) {//查找出的点
            Vector2 one;
            Vector2 two;
            if (i == points.Count - 1) {
                one = points[i];
                two = points[0];
            }
            else {
                one = points[i];
                two = points[i + 1];
            }
            if (bx == shuxian) {//垂直线
                if (one.x == two.x) {
                    list_points.Add(one);
                }
            }
            else if (kx == shuxian) {
                if (one.y == two.y) {
                    list_points.Add(one);
                }
            }
            else if (System.Math.Abs(((two.y - one.y) / (two.x - one.x)) - kx) < 0.00001) {
                list_points.Add(one);
            }
        }
        // With more than one parallel edge, the neighbouring parallel edge in list order is
        // picked: at either end of list_points the single neighbour is used, otherwise the one
        // with the smaller index gap in points.
        if (list_points.Count > 1) {
            int m = points.IndexOf(startpoint);
            int n = list_points.IndexOf(startpoint);
            Vector2 touchpoint;
            if (n == 0) {
                touchpoint = list_points[1];
            }
            else if (n == list_points.Count - 1) {
                touchpoint = list_points[list_points.Count - 2];
            }
            else {
                int len1 = m - points.IndexOf(list_points[n - 1]);
                int len2 = points.IndexOf(list_points[n + 1]) - m;
                if (len1 > len2) {
                    touchpoint = list_points[n + 1];
                }
                else
                    touchpoint = list_points[n - 1];
            }
            // Each path returns null; touchpoint is only computed here and is not passed back.
            if (points.IndexOf(touchpoint) > points.IndexOf(startpoint)) {
                return null;
            }
            return null;
        }
        return null;
    }

    #region 公共方法
    /// <summary>
    /// 存储从墙中的数据 
    /// </summary>
    /// <param name="walls"></param>
    static List<Vector2> SavaWallsInfo(List<TheWall> walls) {
        //静态保存到内存中等待调用 一次是为了算法过程有些数据不用调用矩阵
        wall_info.Clear();
        // Outline points are collected in the same start-then-end, skip-if-present order as in
        // getTouchListPointd.
        List<Vector2> points_s = new List<Vector2>();
        for (int j = 0; j < walls.Count; j++) {//求出总的数据
            TheWallInfo a = new TheWallInfo();
            a.startpoint = walls[j].StartPoint.GetV2Pos();
            a.endpoint = walls[j].EndPoint.GetV2Pos();
            if (walls[j].RoundLong != 0) {
                a.IsRound = true;
                a.RoundLong = walls[j].RoundLong;
            } else
                a.IsRound = false;
            List<GameObject> list_things = new List<GameObject>();

            if(walls[j].ThingsList.Count>0 && walls[j].ThingsList != null){
                for(int i=0;i< walls[j].ThingsList.Count;i++){
                    // Each attached thing is copied into a new GameObject holding its world
                    // position and only its Y rotation. The snapshot's ThingsList refers to these
                    // copies, so they keep the placement at the time of this call even if the
                    // originals later move.
                    GameObject obj = new GameObject();
                    obj.name = walls[j].ThingsList[i].name;
                    obj.transform.position = new Vector3(walls[j].ThingsList[i].transform.position.x, walls[j].ThingsList[i].transform.position.y,
                        walls[j].ThingsList[i].transform.position.z);
                    string infomore = string.Empty;
                    Vector3 star = walls[j].ThingsList[i].GetComponent<LineRenderer>().GetPosition(0);
                    Vector3 end = walls[j].ThingsList[i].GetComponent<LineRenderer>().GetPosition(1);
                    // materialname packs "material;width;sx,sy,sz;ex,ey,ez" from the original's
                    // LineRenderer, and getLocationPostioninfo later writes it out unchanged.
                    infomore = ";" + star.x + "," + star.y+","+star.z + ";" + end.x + "," + end.y + "," + end.z;
                    obj.AddComponent<TheWallInfo>().materialname = walls[j].ThingsList[i].GetComponent<LineRenderer>().sharedMaterials[0].name+";"+ walls[j].ThingsList[i].GetComponent<LineRenderer>().widthMultiplier
                        + infomore;
                    obj.transform.localEulerAngles = new Vector3(0, walls[j].ThingsList[i].transform.localEulerAngles.y, 0);
                    // The copies are parented under TheGlobalControl.TheGlControl.TheTemp, and
                    // each call adds a new set.
                    obj.transform.parent = TheGlobalControl.TheGlControl.TheTemp;
                    list_things.Add(obj);
                }
            }
            a.ThingsList = list_things;
            a.IsCross = walls[j].IsCross;
            if (!points_s.Contains(walls[j].StartPoint.GetV2Pos()))
                points_s.Add(walls[j].StartPoint.GetV2Pos());
            if (!points_s.Contains(walls[j].EndPoint.GetV2Pos()))
                points_s.Add(walls[j].EndPoint.GetV2Pos());
            // This info string lists each thing as "name;x,y,z;rotY" from the local transform,
            // without the material and width part that getTouchListPointd adds.
            if (walls[j].IsCross) {
                if (walls[j].RoundLong != 0)
                    a.info = "true" + "|" + a.RoundLong;
                else
                    a.info = "true" + "|" + 0;
                if (walls[j].ThingsList.Count > 0 && walls[j].ThingsList != null) {
                    for (int k = 0; k < walls[j].ThingsList.Count; k++) {//诸元件
                        a.info = a.info + "|" + walls[j].ThingsList[k].name + ";" + walls[j].ThingsList[k].transform.localPosition.x + "," +
                             walls[j].ThingsList[k].transform.localPosition.y + "," +
                             walls[j].ThingsList[k].transform.localPosition.z + ";" +
                             walls[j].ThingsList[k].transform.localEulerAngles.y;
                    }
                }
            }
            else {
                if (walls[j].RoundLong != 0) {
                    a.info = "false" + "|" + a.RoundLong;
                }
                else {
                    a.info = "false" + "|" + 0;
                }
                if (walls[j].ThingsList != null && walls[j].ThingsList.Count > 0) {
                    for (int k = 0; k < walls[j].ThingsList.Count; k++) {//诸元件
                        a.info = a.info + "|" + walls[j].ThingsList[k].name + ";" + walls[j].ThingsList[k].transform.localPosition.x + "," +
                             walls[j].ThingsList[k].transform.localPosition.y + "," +
                             walls[j].ThingsList[k].transform.localPosition.z + ";" +
                             walls[j].ThingsList[k].transform.localEulerAngles.y;
                    }
                }
            }
            wall_info.Add(a);
        }
        return points_s;
    }

    /// <summary>
    /// 得到门窗信息
    /// </summary>
    /// <param name="walls"></param>
    public static List<TheWallRuleInfo> GetRules(List<TheWall> walls) {
        List<TheWallRuleInfo> res = new List<TheWallRuleInfo>();
        // horizon is the sideways offset used for all the rule points below.
        float horizon = 0.25f;
        for (int i = 0; i < walls.Count; i++) {
            TheWallRuleInfo a = new TheWallRuleInfo();
            float ns_x = walls[i].StartPoint.GetV2LocPos().x;//开始点x
            float ns_y = walls[i].StartPoint.GetV2LocPos().y;//开始点y
            float ne_x = walls[i].EndPoint.GetV2LocPos().x;//终止点x
            float ne_y = walls[i].EndPoint.GetV2LocPos().y;//结束点y
            // This is half the distance between the ends. For example, ns_x=-1 and
            // ne_x=5 give ch_x=3, so the centre is at x=2.
            float ch_x = (System.Math.Abs(ns_x - ne_x) / 2);
            float ch_y = (System.Math.Abs(ns_y - ne_y) / 2);
            a.length = Vector2.Distance(walls[i].StartPoint.GetV2LocPos(), walls[i].EndPoint.GetV2LocPos());
            // Vertical wall: rotation 90 and every point shifted +0.25 in x. For example, (2,0) to
            // (2,6) gives start (2.25,0), end (2.25,6) and centre (2.25,3).
            if (ns_x == ne_x) {//垂直线
                a.roration = 90;
                a.startpoint = new Vector2(ns_x + horizon, ns_y);//垂直线起始点的中心点
                a.endpoint = new Vector2(ns_x + horizon, ne_y);//垂直线起始点的中心点
                if (ns_y > ne_y)
                    a.centerpoint = new Vector2(ns_x + horizon, ns_y - ch_y);
                else
                    a.centerpoint = new Vector2(ns_x + horizon, ns_y + ch_y);
            }
            else if (ns_y == ne_y) {
                a.roration = 0;
                a.startpoint = new Vector2(ns_x , ns_y + horizon);//垂直线起始点的中心点
                a.endpoint = new Vector2(ne_x , ne_y + horizon);//垂直线起始点的中心点
                if (ns_x > ne_x)
                    a.centerpoint = new Vector2(ns_x - ch_x, ns_y + horizon);
                else
                    a.centerpoint = new Vector2(ns_x + ch_x, ns_y + horizon);
            }
            else {
                // Sloped wall: rotation is 90 plus the wall's direction in degrees; (0,0) to (1,1)
                // gives 90 + 45 = 135.
                a.roration = float.Parse((90 + (System.Math.Atan2(ne_y - ns_y, ne_x - ns_x) * 180 / System.Math.PI))+string.Empty);
                float k = (ne_y - ns_y) / (ne_x - ns_x);
                // Start and end are moved along the perpendiculars through each end, to x + 0.25;
                // for (0,0)-(1,1), k1=-1 and b=0, so the start becomes (0.25,-0.25), about 0.354
                // away.
                float k1 = (-1 / k);
                float b = ns_y - k1 * ns_x;
                float b1 = ne_y - k1 * ne_x;
                a.startpoint = new Vector2(ns_x + horizon, k1 * (ns_x + horizon) + b);//垂直线起始点的中心点
                a.endpoint = new Vector2(ne_x + horizon, k1 * (ne_x + horizon) + b1);//垂直线起始点的中心点
                // The centre's x is the midpoint of the two ends' x values, reached from the start
                // toward the end.
                if (ns_x > ne_x)
                    a.centerpoint = new Vector2(ns_x - ch_x, k1 * ((ns_x - ne_x) / 2) + b);
                else
                    a.centerpoint = new Vector2(ns_x + ch_x, k1 * ((ns_x - ne_x) / 2) + b);
            }
            res.Add(a);
        }
        return res;
    }

    /// <summary>
    /// 用于显示的旋转角度
    /// </summary>
    /// <param name="TheWall"></param>
    /// <returns></returns>
    private float SetAngle(LineRenderer TheWall) {
        // The LineRenderer's direction from position 0 to position 1 in the x–z plane, in degrees
        // from -180 to 180; (0,0,0) to (0,0,1) gives 90.
        return Mathf.Atan2(TheWall.GetPosition(1).z - TheWall.GetPosition(0).z, TheWall.GetPosition(1).x - TheWall.GetPosition(0).x) * 180 / Mathf.PI;
    }
    #endregion
}
