/*
 * Builds one room-like area of a floor plan from a list of corner coordinates, and edits it
 * afterwards. From those corners it places wall centreline points, joins them into closed walls,
 * and labels the area with its name and size. ToInit, ReInit and Revoke rebuild CenterPoints,
 * AreaWalls and LocalCenterPos, which share one index order. The bounds, rotation, outline and
 * area methods read those lists. FindAdsorbArea links this area with neighbours whose points or
 * walls touch it, and AutoAlign then snaps its walls onto theirs without changing LocalCenterPos,
 * so DisAdsorbArea can restore the unsnapped shape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class TheArea : MonoBehaviour
{

	//局部坐标
	public List<Vector2> LocalPoints;

	/// <summary>
	/// Local x/z of each centreline point, kept in step with CenterPoints by index. AutoAlign and
	/// DisAdsorbArea treat it as the unsnapped baseline.
	/// </summary>
	public List<Vector2> LocalCenterPos;

	/// <summary>
	/// Point i is the start of wall i and the end of wall i-1, with the last wall closing back to
	/// point 0.
	/// </summary>
	public List<ThePoint> CenterPoints;

	public List<TheWall> AreaWalls;

	public TextMesh AreaNameMesh;

	public TextMesh AreaSizeMesh;

	/// <summary>
	/// The comma-separated coordinate text last passed to ToInit.
	/// </summary>
	public string TheOriginalData;

	//临时记录的参数
	Vector2 P0;
	/// <summary>
	/// P0 to P3 are scratch values shared by BuidPoint, FindAdsorbArea and AutoAlign, so nothing in
	/// them carries meaning between calls.
	/// </summary>
	Vector2 P1;
	Vector2 P2;
	Vector2 P3;
	float HalfWallWidth;

	/// <summary>
	/// MaX, MiX, MaY and MiY hold the world-space results of the last MaxX, MinX, MaxY and MinY
	/// calls.
	/// </summary>
	public float MaX;
	public float MiX;
	public float MaY;
	public float RoundWallPos;

	/// <summary>
	/// True while the area is being rebuilt; ToInit sets it false once building has finished.
	/// </summary>
	public bool IsChange = true;

	public float MiY;

	Vector2 TheCP;

	Vector2 TheC;

	/// <summary>
	/// Copy of the corner list that Revoke reads when it initialises each point.
	/// </summary>
	List<Vector2> v2temp = new List<Vector2>();

	/// <summary>
	/// Call order matters: the corners must be parsed before points are placed, the points must
	/// exist before walls can join them, and the walls must exist before SetAreaName can find the
	/// outline centre.
	/// </summary>
	public void ToInit(string TheCodes, string TheName) {
		this.transform.localPosition = Vector3.zero;
		TheOriginalData = TheCodes;
		ReadAreaCodes(TheCodes);
		BuidPoint();
		BuidWall();
		SetAreaName(TheName);
		IsChange = false;
	}
	/// <summary>
	/// Puts both label objects into the text list held by NewBehaviourScript, so they can be
	/// handled along with the plan's other texts.
	/// </summary>
	void Start() {
		NewBehaviourScript.TheScript.TheTex.Add(AreaNameMesh.gameObject);
        NewBehaviourScript.TheScript.TheTex.Add(AreaSizeMesh.gameObject);
	}
	/// <summary>
	/// 根据数据重新实例化区域
	/// </summary>
	/// <param name="TheData"></param>
	public void ReInit(List<Vector2> TheData) {
		// The lists are emptied before rebuilding because BuidPointByData and BuidWall append and
		// then index from 0.
		IsChange = true;
		LocalPoints.Clear();
		LocalCenterPos.Clear();
		CenterPoints.Clear();
		AreaWalls.Clear();
		// RestThingMenu on the area editor is called before the rebuild.
		UIController.TheUI.TheEditA.RestThingMenu();
        BuidPointByData(TheData);
	}
	public void Revoke(List<Vector2> TheDatas, string TheName, float AreaSize)
    {
		UIController.TheUI.TheEditA.RestThingMenu();
        // Children are removed from last to first so the indices stay valid while destroying. The
        // name and size texts stay, as registered for turning the view, and are written anew.
        for (int i = this.transform.childCount - 1; i>-1; i--)
        {
           if (!this.transform.GetChild(i).name.Contains("Text"))
           DestroyImmediate(this.transform.GetChild(i).gameObject);
        }
        IsChange = true;
		LocalPoints.Clear();
		LocalCenterPos.Clear();
		CenterPoints.Clear();
		AreaWalls.Clear();
        if (TheDatas.Count != 0)
        {
            v2temp.Clear();
            for (int i = 0; i < TheDatas.Count; i++)
            {
                v2temp.Add(TheDatas[i]);
            }
        }
		// HalfWallWidth is set here although this path passes the given positions straight to the
		// points without offsetting them.
		HalfWallWidth = PlanController.ThePlan.WallWidth * 0.5f;
        for (int i = 0; i < TheDatas.Count; i++)
        {
			// Each point is a copy of the plan's template point, activated and parented to this
			// area.
			this.CenterPoints.Add(GameObject.Instantiate(PlanController.ThePlan.EgPoint.gameObject).GetComponent<ThePoint>());
			CenterPoints[i].gameObject.SetActive(true);
			CenterPoints[i].transform.parent = this.transform;
			//重新实例化的点
			CenterPoints[i].ToInit(v2temp[i], PlanController.ThePlan.WallWidth, 0f);
			LocalCenterPos.Add(TheDatas[i]);
		}

		// Walls are built only after every point exists, as each wall needs its next point.
		BuidWall();
		SetAreaName(TheName);
		// ViewAreaSize is called after SetAreaName because it places the size text relative to the
		// name text.
		ViewAreaSize(AreaSize);
		TheTagMoveControl.TheTag.ShowHideTag(this, true, false);
    }

	/// <summary>
	/// Takes a fresh snapshot of the points' current local x/z as the new baseline, dropping any
	/// earlier baseline.
	/// </summary>
	public void UpdateLoaclPos() {
		LocalCenterPos.Clear();
        for (int i = 0; i < CenterPoints.Count; i++)
        {
			LocalCenterPos.Add(new Vector2(CenterPoints[i].transform.localPosition.x, CenterPoints[i].transform.localPosition.z));
        }
    }


    /// <summary>
    /// Adds a measuring ruler for each rule returned by Calculator.GetRules for this area's walls.
    /// Each ruler is two scale points, a thin wall 0.02 wide between them, and a clickable length
    /// label.
    /// </summary>
    public void DrawScale()
    {
        List<TheWallRuleInfo> scaleInfos = Calculator.GetRules(AreaWalls);

        for (int i = 0; i < scaleInfos.Count; i++)
        {
            ThePoint sp = (GameObject.Instantiate(PlanController.ThePlan.ScalePoint.gameObject).GetComponent<ThePoint>());
            sp.gameObject.SetActive(true);
            sp.transform.parent = gameObject.transform;
            sp.gameObject.name = "StartPoint";
            // Turns the point's Ruler child about y to the rule's angle so its tick lines up with
            // the measured wall.
            sp.transform.FindChild("Ruler").gameObject.transform.localEulerAngles = new Vector3(0, scaleInfos[i].roration, 0);
            sp.ToInit(scaleInfos[i].startpoint, 0f, 0.5f);

            ThePoint ep = GameObject.Instantiate(PlanController.ThePlan.ScalePoint.gameObject).GetComponent<ThePoint>();
            ep.gameObject.SetActive(true);
            ep.transform.parent = gameObject.transform;
            ep.gameObject.name = "EndPoint";
            ep.gameObject.transform.FindChild("Ruler").gameObject.transform.localEulerAngles = new Vector3(0, scaleInfos[i].roration, 0);
            ep.ToInit(scaleInfos[i].endpoint, 0f, 0.5f);
            
            TheWall sw = GameObject.Instantiate(PlanController.ThePlan.ScaleWall.gameObject).GetComponent<TheWall>();
            sw.name = "ScaleWall";
            sw.gameObject.SetActive(true);
            sw.transform.parent = gameObject.transform;
            sw.ToInit(sp, ep, 0.02f);
            // The endpoints are re-parented under the ruler wall only after sw.ToInit, so the wall
            // is set up from them first and then carries them along.
            ep.transform.parent = sw.transform;
            sp.transform.parent = sw.transform;
            //设置文本
            TextMesh tm = GameObject.Instantiate(PlanController.ThePlan.ScaleText);
            tm.name = "Length";
            tm.transform.parent = sw.transform;
            // The label is turned flat to read along the ruler; the y angle is offset by 270 from
            // the rule's rotation.
            tm.transform.localEulerAngles = new Vector3(90, scaleInfos[i].roration-270, 90);
            tm.transform.localPosition = new Vector3(scaleInfos[i].centerpoint.x, 2f, scaleInfos[i].centerpoint.y);
            // Seven digits, as Unity's runtime prints a float: 2.2, not 2.1999998.
            tm.text = scaleInfos[i].length.ToString("G7");
            // The collider gives the label something to hit, so the click listener can fire.
            tm.gameObject.AddComponent<BoxCollider>();
            UIEventListener.Get(tm.gameObject).onClick = OnClick;
        }
    }

    /// <summary>
    /// Opens the wall width control with the clicked label's length text.
    /// </summary>
    private void OnClick(GameObject go)
    {
        TheSetWallWidthControl.Instance.ShowWallWidth(go.GetComponent<TextMesh>().text.ToString());
    }

    /// <summary>
    /// Returns each point's world position as (x, z), with z in the Vector2's y slot.
    /// </summary>
    public List<Vector2> GetAllPoints() {
		List<Vector2> TheIs = new List<Vector2>();
		for(int i=0;i< CenterPoints.Count; i++) {
			TheIs.Add(new Vector2(CenterPoints[i].transform.position.x,CenterPoints[i].transform.position.z));
		}
		return TheIs;
	}
	/// <summary>
	/// Same as GetAllPoints but in this area's local space.
	/// </summary>
	public List<Vector2> GetAllPointsLocalPos() {
		List<Vector2> TheIs = new List<Vector2>();
		for (int i = 0; i < CenterPoints.Count; i++) {
			TheIs.Add(new Vector2(CenterPoints[i].transform.localPosition.x,CenterPoints[i].transform.localPosition.z));
		}
		return TheIs;
	}

	/// <summary>
	/// JsonUtility writes this component's serialisable fields, such as the coordinate lists and
	/// the original data string.
	/// </summary>
	public string SaveToString() {
		return JsonUtility.ToJson(this);
	}

	/// <summary>
	/// 设置区域名称
	/// </summary>
	/// <param name="TheName"></param>
	public void SetAreaName(string TheName) {
		if (!AreaNameMesh) {
			AreaNameMesh = GameObject.Instantiate(PlanController.ThePlan.EgText.gameObject).GetComponent<TextMesh>();
			AreaNameMesh.transform.parent = this.transform;
			AreaNameMesh.transform.localPosition = Vector3.zero;
			AreaNameMesh.gameObject.SetActive(true);
		}
		AreaNameMesh.text = TheName;
		//这里要计算一下区域中心坐标
		SC.Point PointCenter = SC.ChartGenerator.getCentroid(GetAreaLocalPoints());
		AreaNameMesh.transform.localPosition = new Vector3(PointCenter.x,0.3f,PointCenter.y+0.15f);
	}

	/// <summary>
	/// Reads "x,y,x,y,..." with invariant culture, so "1.5,2" always means 1.5 and 2 whatever the
	/// system locale. Null or empty text leaves LocalPoints as it was.
	/// </summary>
	void ReadAreaCodes(string TheCodes) {
		if (!string.IsNullOrEmpty(TheCodes)) {
			string[] TheCS = TheCodes.Split(',');
			LocalPoints.Clear();
			for (int i = 0; i < TheCS.Length; i += 2) {
				// An odd number of values makes TheCS[i + 1] run past the array and throw, and any
				// value that is not a number makes float.Parse throw.
				LocalPoints.Add(new Vector2(float.Parse(TheCS[i], CultureInfo.InvariantCulture), float.Parse(TheCS[i + 1], CultureInfo.InvariantCulture)));
			}
		}
	}
	/// <summary>
	/// Builds points from the given positions, passes them through ToInitByPos, then re-initialises
	/// each point from its resulting local position. Both AreaNameMesh and AreaSizeMesh must
	/// already exist, as they are moved at the end.
	/// </summary>
	public void BuidPointByData(List<Vector2> TheData)
    {
		HalfWallWidth = PlanController.ThePlan.WallWidth * 0.5f;
		Vector2 P0;
		Vector2 P;
		for (int i = 0; i < TheData.Count; i++)
        {
			this.CenterPoints.Add(GameObject.Instantiate(PlanController.ThePlan.EgPoint.gameObject).GetComponent<ThePoint>());
			CenterPoints[i].gameObject.SetActive(true);
			CenterPoints[i].transform.parent = this.transform;
			P = new Vector2(TheData[i].x, TheData[i].y);
			CenterPoints[i].ToInitByPos(P, PlanController.ThePlan.WallWidth);
			// The local position is read back after ToInitByPos, and that local value is what gets
			// stored and passed to ToInit.
			P0 = new Vector2(CenterPoints[i].transform.localPosition.x, CenterPoints[i].transform.localPosition.z);
			CenterPoints[i].ToInit(P0, PlanController.ThePlan.WallWidth, 0f);
			LocalCenterPos.Add(P0);
		}

		BuidWall();
		SC.Point PointCenter = SC.ChartGenerator.getCentroid(GetAreaLocalPoints());
		AreaNameMesh.transform.localPosition = new Vector3(PointCenter.x, 0.3f, PointCenter.y + 0.15f);
		// The size label sits 0.5 behind the name label on z.
		AreaSizeMesh.transform.localPosition = AreaNameMesh.transform.localPosition - Vector3.forward * 0.5f;
		TheTagMoveControl.TheTag.ShowHideTag(this, true, false);
	}
	/// <summary>
	/// 构造顶点
	/// </summary>
	void BuidPoint() {
		HalfWallWidth = PlanController.ThePlan.WallWidth * 0.5f;
		for(int i = 0; i < LocalPoints.Count; i++) {
			// Neighbours wrap around: corner 0 uses the last corner as previous, and the last
			// corner uses corner 0 as next.
			if (i == 0) {
				P1 = LocalPoints[LocalPoints.Count - 1];
				P2 = LocalPoints[0];
				P3 = LocalPoints[1];
			} else if (i == LocalPoints.Count - 1) {
				P1 = LocalPoints[LocalPoints.Count - 2];
				P2 = LocalPoints[i];
				P3 = LocalPoints[0];
			} else {
				P1 = LocalPoints[i - 1];
				P2 = LocalPoints[i];
				P3 = LocalPoints[i + 1];
			}
			// Example with wall width 0.2, so HalfWallWidth is 0.1: P1 (0,0), P2 (0,4), P3 (3,4).
			// The edge goes up (+y) and then turns right (+x), so P0 = (-0.1, 4.1).
			if (P2.y > P1.y) {
				if (P3.x > P2.x) {
					P0 = new Vector2(P2.x - HalfWallWidth, P2.y + HalfWallWidth);
				}else if (P3.x < P2.x) {
					P0 = new Vector2(P2.x - HalfWallWidth, P2.y - HalfWallWidth);
				}
			} else if(P2.y < P1.y) {
				if (P3.x > P2.x) {
					P0 = new Vector2(P2.x + HalfWallWidth, P2.y + HalfWallWidth);
				}else if (P3.x < P2.x) {
					P0 = new Vector2(P2.x + HalfWallWidth, P2.y - HalfWallWidth);
				}
			}else if (P2.x > P1.x) {
				if (P3.y > P2.y) {
					P0 = new Vector2(P2.x - HalfWallWidth, P2.y + HalfWallWidth);
				}else if (P3.y < P2.y) {
					P0 = new Vector2(P2.x + HalfWallWidth, P2.y + HalfWallWidth);
				}
			}else if (P2.x < P1.x) {
				if (P3.y > P2.y) {
					P0 = new Vector2(P2.x - HalfWallWidth, P2.y - HalfWallWidth);
				}else if (P3.y < P2.y) {
					P0 = new Vector2(P2.x + HalfWallWidth, P2.y - HalfWallWidth);
				}
			} else {
				// Reached when P2 equals P1, so the incoming edge has no direction.
				Debug.LogError("计算墙中线点出错！");
			}
			LocalCenterPos.Add(P0);

			this.CenterPoints.Add(GameObject.Instantiate(PlanController.ThePlan.EgPoint.gameObject).GetComponent<ThePoint>());
			CenterPoints[i].gameObject.SetActive(true);
			CenterPoints[i].transform.parent = this.transform;
			CenterPoints[i].ToInit(P0, PlanController.ThePlan.WallWidth, 0f);
		}
	}

	/// <summary>
	/// 构造墙
	/// </summary>
	void BuidWall() {
		for (int i = 0; i < CenterPoints.Count; i++) {
			AreaWalls.Add(GameObject.Instantiate(PlanController.ThePlan.EgWall.gameObject).GetComponent<TheWall>());
			AreaWalls[i].gameObject.SetActive(true);
			AreaWalls[i].transform.parent = this.transform;
			if ((i+1)< CenterPoints.Count) {
				AreaWalls[i].ToInit(CenterPoints[i],CenterPoints[i+1],PlanController.ThePlan.WallWidth);
			} else {
				AreaWalls[i].ToInit(CenterPoints[i], CenterPoints[0], PlanController.ThePlan.WallWidth);
			}
		}
	}

	/// <summary>
	/// Largest x over the points and over the sample at index 20 of each curved wall's line
	/// renderer, converted to world space by adding the area's x. The point values are treated as
	/// relative to the area. CenterPoints must not be empty.
	/// </summary>
	public float MaxX()
	{
		MaX = CenterPoints[0].GetPos().x;

		for (int i = 0; i < AreaWalls.Count; i++)
		{
			// Only walls with a non-zero RoundLong and more than two renderer positions count as
			// curved here.
			if (AreaWalls[i].RoundLong != 0 && AreaWalls[i].TheRenderer.numPositions > 2)
			{
				RoundWallPos = AreaWalls[i].TheRenderer.GetPosition(20).x;
				if (MaX < RoundWallPos)
				{
					MaX = RoundWallPos;
				}
			}
		}

		for (int i = 1; i < CenterPoints.Count; i++)
		{
			if (MaX < CenterPoints[i].GetPos().x)
			{
				MaX = CenterPoints[i].GetPos().x;
			}
		}
		MaX += transform.position.x;
		return MaX;
	}

	/// <summary>
	/// Smallest x, built the same way as MaxX.
	/// </summary>
	public float MinX()
	{
		MiX = CenterPoints[0].GetPos().x;

		for (int i = 0; i < AreaWalls.Count; i++)
		{
			if (AreaWalls[i].RoundLong != 0 && AreaWalls[i].TheRenderer.numPositions > 2)
			{
				RoundWallPos = AreaWalls[i].TheRenderer.GetPosition(20).x;
				if (MiX > RoundWallPos)
				{
					MiX = RoundWallPos;
				}
			}
		}

		for (int i = 1; i < CenterPoints.Count; i++)
		{
			if (MiX > CenterPoints[i].GetPos().x)
			{
				MiX = CenterPoints[i].GetPos().x;
			}
		}
		MiX += transform.position.x;
		return MiX;
	}

	/// <summary>
	/// Largest z, built the same way as MaxX.
	/// </summary>
	public float MaxY()
	{
		MaY = CenterPoints[0].GetPos().z;

		for (int i = 0; i < AreaWalls.Count; i++)
		{
			if (AreaWalls[i].RoundLong != 0 && AreaWalls[i].TheRenderer.numPositions > 2)
			{
				RoundWallPos = AreaWalls[i].TheRenderer.GetPosition(20).z;
				if (MaY < RoundWallPos)
				{
					MaY = RoundWallPos;
				}
			}
		}

		for (int i = 1; i < CenterPoints.Count; i++)
		{
			if (MaY < CenterPoints[i].GetPos().z)
			{
				MaY = CenterPoints[i].GetPos().z;
			}
		}
		MaY += transform.position.z;
		return MaY;
	}

	/// <summary>
	/// Smallest z, built the same way as MaxX.
	/// </summary>
	public float MinY()
	{
		MiY = CenterPoints[0].GetPos().z;

		for (int i = 0; i < AreaWalls.Count; i++)
		{
			if (AreaWalls[i].RoundLong != 0 && AreaWalls[i].TheRenderer.numPositions > 2)
			{
				RoundWallPos = AreaWalls[i].TheRenderer.GetPosition(20).z;
				if (MiY > RoundWallPos)
				{
					MiY = RoundWallPos;
				}
			}
		}

		for (int i = 1; i < CenterPoints.Count; i++)
		{
			if (MiY > CenterPoints[i].GetPos().z)
			{
				MiY = CenterPoints[i].GetPos().z;
			}
		}
		MiY += transform.position.z;
		return MiY;
	}

	/// <summary>
	/// Rotates the area 90 degrees clockwise seen from above, about the centre of its bounding box.
	/// Example with centre (0,0): a point at (x 1, z 0) goes to (0, -1). The points, the things on
	/// each wall and LocalCenterPos all get the same turn, so the baseline still matches the shape.
	/// </summary>
	public void RotCW() {
		// The centre is taken once, before anything moves; recomputing it mid-loop would give a
		// different pivot.
		TheCP = AreaCenter();
		for (int i = 0; i < CenterPoints.Count; i++) {
			CenterPoints[i].transform.localPosition = new Vector3(CenterPoints[i].transform.localPosition.z - TheCP.y + TheCP.x, 0, -(CenterPoints[i].transform.localPosition.x - TheCP.x) + TheCP.y);
		}
		for(int i = 0; i < AreaWalls.Count; i++) {
			for (int k = 0; k < AreaWalls[i].ThingsList.Count; k++) {
				AreaWalls[i].ThingsList[k].transform.localPosition = new Vector3(AreaWalls[i].ThingsList[k].transform.localPosition.z - TheCP.y + TheCP.x, AreaWalls[i].ThingsList[k].transform.localPosition.y, -(AreaWalls[i].ThingsList[k].transform.localPosition.x - TheCP.x) + TheCP.y);
				// Things on the walls also turn by +90 degrees about y, so they keep facing their
				// wall.
				AreaWalls[i].ThingsList[k].transform.localEulerAngles += new Vector3(0f, 90f, 0f);
			}
		}
		for (int i = 0; i < LocalCenterPos.Count; i++) {
			LocalCenterPos[i] = new Vector2(LocalCenterPos[i].y - TheCP.y + TheCP.x , -(LocalCenterPos[i].x - TheCP.x) + TheCP.y);
		}
		PlanController.ThePlan.RefreshAreaSum();
	}
	/// <summary>
	/// Inverse of RotCW: with centre (0,0), (x 1, z 0) goes to (0, 1), and things on the walls turn
	/// by -90 degrees.
	/// </summary>
	public void RotCCW() {
		TheCP = AreaCenter();
		for (int i = 0; i < CenterPoints.Count; i++) {
			CenterPoints[i].transform.localPosition = new Vector3(-(CenterPoints[i].transform.localPosition.z - TheCP.y) + TheCP.x, 0, CenterPoints[i].transform.localPosition.x - TheCP.x + TheCP.y);
		}
		for (int i = 0; i < AreaWalls.Count; i++) {
			for (int k = 0; k < AreaWalls[i].ThingsList.Count; k++) {
				AreaWalls[i].ThingsList[k].transform.localPosition = new Vector3(-(AreaWalls[i].ThingsList[k].transform.localPosition.z - TheCP.y) + TheCP.x,
					AreaWalls[i].ThingsList[k].transform.localPosition.y,
					AreaWalls[i].ThingsList[k].transform.localPosition.x - TheCP.x + TheCP.y);
				AreaWalls[i].ThingsList[k].transform.localEulerAngles -= new Vector3(0f, 90f, 0f);
			}
		}
		for (int i = 0; i < LocalCenterPos.Count; i++) {
			LocalCenterPos[i] = new Vector2(-(LocalCenterPos[i].y - TheCP.y) + TheCP.x, LocalCenterPos[i].x - TheCP.x + TheCP.y);
		}
		PlanController.ThePlan.RefreshAreaSum();
	}
	/// <summary>
	/// Midpoint of the bounding box in local space. The four bound methods return world values, so
	/// the area's position is subtracted back out. Each call also refreshes the four cached bound
	/// fields.
	/// </summary>
	public Vector2 AreaCenter() {
		TheC = new Vector2((MaxX()+MinX())*0.5f - transform.position.x, (MaxY()+MinY())*0.5f - transform.position.z);
		return TheC;
	}

	/// <summary>
	/// Shows the selected look and lifts the area to y 0.5; UnSelected puts it back at y 0.
	/// </summary>
	public void BeSelected() {
		ChangeMat(PlanController.ThePlan.ChooseMat,PlanController.ThePlan.CrossShowMat,PlanController.ThePlan.ChooseMat);
		transform.localPosition = new Vector3(transform.localPosition.x, 0.5f, transform.localPosition.z);
	}
	public void UnSelected() {
		ChangeMat(PlanController.ThePlan.DefaultMat, PlanController.ThePlan.CrossHideMat, PlanController.ThePlan.RoundWallMat);
		transform.localPosition = new Vector3(transform.localPosition.x, 0f, transform.localPosition.z);
	}
	/// <summary>
	/// Shoelace-style area over the world outline, curve samples included. The absolute value makes
	/// the result positive whichever way the corners wind.
	/// </summary>
	public float GetTheArea() {
		
        return Mathf.Abs(SC.ChartGenerator.calcArea(GetAreaPoints()));
    }
	/// <summary>
	/// The size text goes 0.4 behind the name, or 0.15 behind it when the name is empty, so the two
	/// do not overlap. AreaNameMesh must already exist.
	/// </summary>
	public void ViewAreaSize(float TheAreaSize) {
		if (!AreaSizeMesh) {
			AreaSizeMesh = GameObject.Instantiate(PlanController.ThePlan.EgText.gameObject).GetComponent<TextMesh>();
			AreaSizeMesh.transform.parent = this.transform;
			AreaSizeMesh.gameObject.SetActive(true);
			AreaSizeMesh.characterSize = 0.1f;
            AreaSizeMesh.fontSize = 30;
		}
        if (AreaNameMesh.text !=string.Empty)
        {
            AreaSizeMesh.transform.localPosition = AreaNameMesh.transform.localPosition - Vector3.forward * 0.4f;
        }
        else
        {
            AreaSizeMesh.transform.localPosition = AreaNameMesh.transform.localPosition - Vector3.forward * 0.15f;
        }
		AreaSizeMesh.text = DataManager.TheData.GoodFloat(TheAreaSize) + "㎡" ;
	}

	/// <summary>
	/// Points and straight walls get TargMat0, cross walls get TargMat1, and curved walls get
	/// TargMat2. IsCross is checked first, so a curved cross wall is treated as a cross wall.
	/// </summary>
	public void ChangeMat(Material TargMat0, Material TargMat1, Material TargMat2) {
		for (int j = 0; j < CenterPoints.Count; j++)
		{
			CenterPoints[j].TheRenderer.sharedMaterial = TargMat0;
		}
		for (int j = 0; j < AreaWalls.Count; j++)
		{
			if (AreaWalls[j].IsCross)
			{
				AreaWalls[j].TheRenderer.sharedMaterial = TargMat1;
				AreaWalls[j].transform.localPosition = Vector3.zero;
			}
			else if (AreaWalls[j].RoundLong != 0)
			{
				AreaWalls[j].TheRenderer.sharedMaterial = TargMat2;
				// Curved walls sit 0.1 lower than the other walls.
				AreaWalls[j].transform.localPosition = Vector3.down * 0.1f;
			}
			else
			{
				AreaWalls[j].TheRenderer.sharedMaterial = TargMat0;
				AreaWalls[j].transform.localPosition = Vector3.zero;
			}
		}
	}

	void DesSelf() {
		Destroy(this.gameObject);
	}

	/// <summary>
	/// AdsorbAreas lists areas this one snaps to. BeAdsorbedAreas lists areas that snap to this
	/// one, and each link is stored on both sides.
	/// </summary>
	public List<TheArea> AdsorbAreas;
	public List<TheArea> BeAdsorbedAreas;
	/// <summary>
	/// Breaks every link in both directions. Areas that were snapping to this one are realigned
	/// without it. This area's points then go back to the unsnapped baseline, or the current
	/// positions become the baseline if none was stored.
	/// </summary>
	public void DisAdsorbArea() {
		foreach (TheArea i in AdsorbAreas) {
			// The check skips links to areas whose objects have been destroyed.
			if (i) {
				i.BeAdsorbedAreas.Remove(this);
			}
		}
		AdsorbAreas.Clear();
		foreach (TheArea i in BeAdsorbedAreas) {
			if (i) {
				i.AdsorbAreas.Remove(this);
				i.AutoAlign();
			}
		}
		BeAdsorbedAreas.Clear();
		if (LocalCenterPos.Count > 0) {
			for (int j = 0; j < LocalCenterPos.Count; j++) {
				CenterPoints[j].transform.localPosition = new Vector3(LocalCenterPos[j].x, CenterPoints[j].transform.localPosition.y, LocalCenterPos[j].y);
			}
		} else {
			foreach (ThePoint i in CenterPoints) {
				LocalCenterPos.Add(new Vector2(i.transform.localPosition.x, i.transform.localPosition.z));
			}
		}
	}
	/// <summary>
	/// Snapping reach in world units: AutoAlign only moves a wall onto a neighbour's wall line when
	/// they are closer than this.
	/// </summary>
	float AdsorbDis = .2f;
	int P2Index;
	int P3Index;
	float NowDis;
	/// <summary>
	/// Links this area to any other plan area not yet linked when a pair of points lies within 0.01
	/// in world x/z, or when two walls lie on the same vertical or horizontal line and their spans
	/// overlap. Each link is added on both sides, and the Contains checks stop the search for an
	/// area once it is linked.
	/// </summary>
	public void FindAdsorbArea() {
		foreach (TheArea i in PlanController.ThePlan.AreasList) {
			if (i == this || AdsorbAreas.Contains(i)) { continue; }
			foreach (ThePoint j in i.CenterPoints) {
				if (AdsorbAreas.Contains(i)) { break; }
				P0 = new Vector2(j.transform.position.x, j.transform.position.z);
				foreach (ThePoint k in CenterPoints) {
					if (AdsorbAreas.Contains(i)) { break; }
					P1 = new Vector2(k.transform.position.x, k.transform.position.z);
					if (Vector2.Distance(P0, P1) < 0.01f) {
						AdsorbAreas.Add(i);
						i.BeAdsorbedAreas.Add(this);
					}
				}
			}
			foreach (TheWall j in i.AreaWalls) {
				if (AdsorbAreas.Contains(i)) { break; }
				P0 = new Vector2(j.StartPoint.transform.position.x, j.StartPoint.transform.position.z);
				P1 = new Vector2(j.EndPoint.transform.position.x, j.EndPoint.transform.position.z);
				foreach (TheWall k in AreaWalls) {
					if (AdsorbAreas.Contains(i)) { break; }
					P2 = new Vector2(k.StartPoint.transform.position.x, k.StartPoint.transform.position.z);
					P3 = new Vector2(k.EndPoint.transform.position.x, k.EndPoint.transform.position.z);
					// Both walls are vertical (constant x) on the same x. Their y spans overlap
					// when any endpoint of one lies within the other's span, so walls that only
					// touch end to end count as well.
					if (Mathf.Abs(P0.x - P1.x) < 0.01f && Mathf.Abs(P2.x - P3.x) < 0.01f && Mathf.Abs(P0.x - P2.x) < 0.01f) {
						if (	(P0.y <= Mathf.Max(P2.y,P3.y) && P0.y >= Mathf.Min(P2.y, P3.y)) 
							||	(P1.y <= Mathf.Max(P2.y, P3.y) && P1.y >= Mathf.Min(P2.y, P3.y)) 
							|| (P2.y <= Mathf.Max(P0.y, P1.y) && P2.y >= Mathf.Min(P0.y, P1.y)) 
							|| (P3.y <= Mathf.Max(P0.y, P1.y) && P3.y >= Mathf.Min(P0.y, P1.y))) {
							AdsorbAreas.Add(i);
							i.BeAdsorbedAreas.Add(this);
						}
					}else if (Mathf.Abs(P0.y - P1.y) < 0.01f && Mathf.Abs(P2.y- P3.y) < 0.01f && Mathf.Abs(P0.y - P2.y) < 0.01f) {
						if ((P0.x <= Mathf.Max(P2.x, P3.x) && P0.x >= Mathf.Min(P2.x, P3.x))
							|| (P1.x <= Mathf.Max(P2.x, P3.x) && P1.x >= Mathf.Min(P2.x, P3.x))
							|| (P2.x <= Mathf.Max(P0.x, P1.x) && P2.x >= Mathf.Min(P0.x, P1.x))
							|| (P3.x <= Mathf.Max(P0.x, P1.x) && P3.x >= Mathf.Min(P0.x, P1.x))) {
							AdsorbAreas.Add(i);
							i.BeAdsorbedAreas.Add(this);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Snaps this area's walls onto walls of the areas it adsorbs to. It works on a copy of
	/// LocalCenterPos and writes the result only to the point transforms, so the baseline stays
	/// unsnapped.
	/// </summary>
	public void AutoAlign() {
		List<Vector2> LocalCenterPosTemp = new List<Vector2>();
		for (int j = 0; j < LocalCenterPos.Count; j++) {
			LocalCenterPosTemp.Add(LocalCenterPos[j]);
		}
		// One flag per own wall, set once that wall has snapped. Example, with the wall at x 1.0
		// in world: it first snaps to a neighbour line at 1.15, so NowDis is 0.15. A later line at
		// 0.95 is 0.05 from the baseline, below 0.15, so the wall moves to 0.95 instead.
		List<bool> ReadyChange = new List<bool>();//墙跟随矫正逃逸锁
		for (int i = 0; i < AreaWalls.Count; i++) {
			ReadyChange.Add(false);
		}

		foreach (TheArea i in AdsorbAreas) {
			foreach (TheWall j in i.AreaWalls) {
				P0 = new Vector2(j.StartPoint.transform.position.x, j.StartPoint.transform.position.z);
				P1 = new Vector2(j.EndPoint.transform.position.x, j.EndPoint.transform.position.z);
				for (int k = 0; k < AreaWalls.Count; k++) {
					P2Index = CenterPoints.IndexOf(AreaWalls[k].StartPoint);
					P3Index = CenterPoints.IndexOf(AreaWalls[k].EndPoint);
					// P2 and P3 come from the working copy, so a corner already moved by an
					// adjacent wall's snap is seen in its moved place.
					P2 = LocalCenterPosTemp[P2Index] + new Vector2(this.transform.position.x, this.transform.position.z);
					P3 = LocalCenterPosTemp[P3Index] + new Vector2(this.transform.position.x, this.transform.position.z);
					// Both walls are vertical; the x gap is measured at the own wall's start
					// point.
					if (Mathf.Abs(P0.x - P1.x) < 0.01f && Mathf.Abs(P2.x - P3.x) < 0.01f) {//竖轴对齐
						NowDis = Mathf.Abs(LocalCenterPosTemp[P2Index].x- LocalCenterPos[P2Index].x);
						if (Mathf.Abs(P0.x - P2.x) < AdsorbDis) {
							if (!ReadyChange[k] || Mathf.Abs(P0.x - (LocalCenterPos[P2Index].x + transform.position.x)) < NowDis) {
								// Both endpoints take the neighbour's x, which keeps the wall
								// vertical and only shifts it sideways.
								P2 = new Vector2(P0.x, P2.y);
								P3 = new Vector2(P0.x, P3.y);
								LocalCenterPosTemp[P2Index] = P2 - new Vector2(this.transform.position.x, this.transform.position.z);
								LocalCenterPosTemp[P3Index] = P3 - new Vector2(this.transform.position.x, this.transform.position.z);
								ReadyChange[k] = true;
							}
						}
					}else if (Mathf.Abs(P0.y - P1.y) < 0.01f && Mathf.Abs(P2.y-P3.y) < 0.01f) {//横轴对齐
						NowDis = Mathf.Abs(LocalCenterPosTemp[P2Index].y - LocalCenterPos[P2Index].y);
						if (Mathf.Abs(P0.y - P2.y) < AdsorbDis) {
							if (!ReadyChange[k] || Mathf.Abs(P0.y - (LocalCenterPos[P2Index].y + transform.position.z)) < NowDis) {
								P2 = new Vector2(P2.x, P0.y);
								P3 = new Vector2(P3.x, P0.y);
								LocalCenterPosTemp[P2Index] = P2 - new Vector2(this.transform.position.x, this.transform.position.z);
								LocalCenterPosTemp[P3Index] = P3 - new Vector2(this.transform.position.x, this.transform.position.z);
								ReadyChange[k] = true;
							}
						}
					}
				}
			}
		}
		// Points are matched to the working copy by index; the y of each point is kept as it was.
		for (int j = 0; j < CenterPoints.Count; j++) {
			CenterPoints[j].transform.localPosition = new Vector3(LocalCenterPosTemp[j].x,CenterPoints[j].transform.localPosition.y, LocalCenterPosTemp[j].y);
		}

		PlanController.ThePlan.RefreshAreaSum();
	}

	/// <summary>
	/// Outline in local x/z: each wall's start point, plus four samples from each wall whose
	/// renderer has at least 40 positions. CheckPoint runs before the position count is read.
	/// Returns null when there are no walls.
	/// </summary>
	public System.Collections.ArrayList GetAreaLocalPoints() {
		if (AreaWalls.Count > 0) {
			System.Collections.ArrayList TempPoints = new System.Collections.ArrayList();
			for (int i = 0; i < AreaWalls.Count; i++)
			{
				TempPoints.Add(new SC.Point(AreaWalls[i].StartPoint.GetPos().x, AreaWalls[i].StartPoint.GetPos().z));
				LineRenderer TheLR = AreaWalls[i].GetComponent<LineRenderer>();
				AreaWalls[i].CheckPoint();
				if (TheLR.numPositions >= 40)
				{
					TempPoints.Add(new SC.Point(TheLR.GetPosition(10).x, TheLR.GetPosition(10).z));
					TempPoints.Add(new SC.Point(TheLR.GetPosition(20).x, TheLR.GetPosition(20).z));
					TempPoints.Add(new SC.Point(TheLR.GetPosition(30).x, TheLR.GetPosition(30).z));
					TempPoints.Add(new SC.Point(TheLR.GetPosition(40).x, TheLR.GetPosition(40).z));
				}
			}
			return TempPoints;
		} else {
			return null;
		}
	}
	/// <summary>
	/// Same as GetAreaLocalPoints, with the area's world x and z added to every point.
	/// </summary>
	public System.Collections.ArrayList GetAreaPoints()
	{
		if (AreaWalls.Count > 0)
		{
			System.Collections.ArrayList TempPoints = new System.Collections.ArrayList();
			Vector3 TheLocalPos = transform.position;
			for (int i = 0; i < AreaWalls.Count; i++)
			{
				TempPoints.Add(new SC.Point(AreaWalls[i].StartPoint.GetPos().x + TheLocalPos.x, AreaWalls[i].StartPoint.GetPos().z + TheLocalPos.z));
				LineRenderer TheLR = AreaWalls[i].GetComponent<LineRenderer>();
				AreaWalls[i].CheckPoint();
				if (TheLR.numPositions >= 40)
				{
					TempPoints.Add(new SC.Point(TheLR.GetPosition(10).x + TheLocalPos.x, TheLR.GetPosition(10).z + TheLocalPos.z));
					TempPoints.Add(new SC.Point(TheLR.GetPosition(20).x + TheLocalPos.x, TheLR.GetPosition(20).z + TheLocalPos.z));
					TempPoints.Add(new SC.Point(TheLR.GetPosition(30).x + TheLocalPos.x, TheLR.GetPosition(30).z + TheLocalPos.z));
					TempPoints.Add(new SC.Point(TheLR.GetPosition(40).x + TheLocalPos.x, TheLR.GetPosition(40).z + TheLocalPos.z));
				}
			}
			return TempPoints;
		}
		else
		{
			return null;
		}
	}
}
