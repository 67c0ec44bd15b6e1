/*
 * Draws dimension lines and length labels around the walls of either a whole plan or a single
 * area, refreshed by a repeating invoke every 0.033 s while active. An InitToView overload picks
 * the target and starts the repeat, and ToSleep cancels it and hides ParentGO. Each tick,
 * CheckAllWalls collects wall endpoints, grows an x/z bounding box, splits the points into up,
 * down, left and right sides around the box center, then sorts and thins them. DrawTheSize then
 * turns each side into tick marks on one LineRenderer plus pooled TextMesh labels. The bounds and
 * point lists are plain fields that every tick overwrites.
 */
using UnityEngine;
using System.Collections.Generic;


public class SizeView : MonoBehaviour {

	/// <summary>
	/// Distance of each dimension line outside the bounding box, in world units. The total label
	/// sits a further 0.25 beyond it, and segment labels sit 0.2 back toward the walls.
	/// </summary>
	public float TheSizeDis = 0.4f;
	public TextMesh LoneTextEg;
	public PlanController TargPlan;
	public TheArea TargArea;
	/// <summary>
	/// Length of every tick mark, drawn from the dimension line toward the walls.
	/// </summary>
	public float TheSizeLone = 0.25f;
	/// <summary>
	/// Neighbouring points on one side closer than this along the side are merged by the two Check
	/// methods.
	/// </summary>
	public float MinSizeDis = 1.0f;
	public GameObject ParentGO;
	public LineRenderer UpLine,DownLine,LeftLine,RightLine;

	List<TheWall> ViewWalls;
	/// <summary>
	/// Index 0 of each list holds the overall-length label and must already exist, because
	/// DrawTheSize writes to it before adding anything. Higher indices are cloned from LoneTextEg
	/// on demand and reused on later ticks.
	/// </summary>
	public List <TextMesh> UpTexts,DownTexts,LeftTexts,RightTexts;
	/// <summary>
	/// Left and Right bound x; Down and Up bound z, since walls lie on the x/z plane.
	/// </summary>
	float Left,Right,Up,Down;
	Vector2 CenterPos;
	/// <summary>
	/// ViewPointsX feeds the top and bottom rows and ViewPointsY the left and right columns. A
	/// point is skipped when the list already contains an equal vector.
	/// </summary>
	List<Vector3> ViewPointsX,ViewPointsY;
	/// <summary>
	/// Each entry is (position along the side, position across it): (x, z) for up and down, (z, x)
	/// for left and right. Sorting and thinning can then treat all four alike.
	/// </summary>
	List<Vector2> UpPoint,DownPoint,LeftPoint,RightPoint;
	List<Vector3> LinePositions;

	// Use this for initialization
	void Start () {
		InitToView ();
	}

	/// <summary>
	/// Starts the repeat only when a target is already assigned. Unlike the overloads it leaves
	/// ParentGO alone, so the first tick decides visibility.
	/// </summary>
	public void InitToView(){
		// this will ask the sizeview be ready to check the something
			if (TargPlan||TargArea) {
				// The IsInvoking check stops a second repeat from stacking on a running one.
				if (!IsInvoking ("ToViewSize")) {
					InvokeRepeating ("ToViewSize", 0.033f,0.033f);
				}
			}
	}
	/// <summary>
	/// get the plan ready to check out.
	/// </summary>
	/// <param name="TheTargPlan">Target plan.</param>
	public void InitToView(PlanController TheTargPlan){
		// The other target is cleared because CheckAllWalls uses TargPlan first whenever it is
		// set.
		TargPlan = TheTargPlan;
		TargArea = null;
		if (!IsInvoking("ToViewSize")) {
			InvokeRepeating ("ToViewSize", 0.033f, 0.033f);
		}
		ParentGO.SetActive(true);
	}

	public void InitToView(TheArea TheTargArea){
		TargArea = TheTargArea;
		TargPlan = null;
		if (!IsInvoking("ToViewSize")) {
			InvokeRepeating ("ToViewSize", 0.033f, 0.033f);
		}
		ParentGO.SetActive(true);
	}

	public void ToSleep(){
		if (IsInvoking("ToViewSize")) {
			CancelInvoke ("ToViewSize");
		}
		ParentGO.SetActive (false);
	}

	/// <summary>
	/// Called by name through InvokeRepeating, so renaming it means changing every "ToViewSize"
	/// string too.
	/// </summary>
	public void ToViewSize(){
			CheckAllWalls ();

	}

	public void CheckAllWalls(){
		ViewWalls = new List<TheWall> ();
		ViewPointsX = new List<Vector3> ();
		ViewPointsY = new List<Vector3> ();
		if (TargPlan) {
			foreach (TheArea EachA in TargPlan.AreasList) {
				foreach (TheWall EachW in EachA.AreaWalls) {
					ViewWalls.Add (EachW);
				}
			}
		} else {
			if (TargArea) {
				foreach (TheWall EachW in TargArea.AreaWalls) {
					ViewWalls.Add (EachW);
				}
			}
		}
		// With no walls the box would have no seed, so the view is hidden before ViewWalls[0] is
		// read.
		if (ViewWalls.Count == 0) {
			ParentGO.SetActive (false);
			return;
		}
		ParentGO.SetActive(true);
		// The box starts as the first wall's own extent, and the loop below only ever widens it.
		Left = Mathf.Min (ViewWalls[0].StartPoint.transform.position.x,ViewWalls[0].EndPoint.transform.position.x);
		Right = Mathf.Max(ViewWalls[0].StartPoint.transform.position.x,ViewWalls[0].EndPoint.transform.position.x);
		Down = Mathf.Min (ViewWalls[0].StartPoint.transform.position.z,ViewWalls[0].EndPoint.transform.position.z);
		Up = Mathf.Max(ViewWalls[0].StartPoint.transform.position.z,ViewWalls[0].EndPoint.transform.position.z);
		for (int i = 0; i < ViewWalls.Count; i++) {
			// A wall whose ends differ by less than 0.01 in x runs along z. Its ends go to the
			// left/right columns, and it widens only Up and Down.
			if (Mathf.Abs(ViewWalls[i].StartPoint.transform.position.x - ViewWalls[i].EndPoint.transform.position.x) < 0.01f) {
				//是Y轴
				if (!ViewPointsY.Contains (ViewWalls [i].StartPoint.transform.position)) {
					ViewPointsY.Add (ViewWalls [i].StartPoint.transform.position);
				}
				if (!ViewPointsY.Contains (ViewWalls [i].EndPoint.transform.position)) {
					ViewPointsY.Add (ViewWalls [i].EndPoint.transform.position);
				}
				if (Mathf.Max (ViewWalls [i].StartPoint.transform.position.z, ViewWalls [i].EndPoint.transform.position.z) > Up) {
					Up = Mathf.Max (ViewWalls [i].StartPoint.transform.position.z, ViewWalls [i].EndPoint.transform.position.z);
				}
				if (Mathf.Min (ViewWalls [i].StartPoint.transform.position.z, ViewWalls [i].EndPoint.transform.position.z) < Down) {
					Down = Mathf.Min (ViewWalls [i].StartPoint.transform.position.z, ViewWalls [i].EndPoint.transform.position.z);
				}
				LineRenderer theLine = ViewWalls [i].GetComponent<LineRenderer> ();
				// A renderer with more than two positions is treated as a curved wall. The
				// position at index 20, offset by the wall's world position, is added to the
				// opposite axis list. It widens Left when it lies left of the start point and
				// Right otherwise. For example, a start at x 2 and a curve point at x 3.5 may push
				// Right out to 3.5.
				if (theLine.numPositions > 2) {
					//点数多过直线，特殊处理
					Vector3 ToChange = theLine.GetPosition(20)+ViewWalls[i].transform.position;
					if (!ViewPointsX.Contains (ToChange)) {
						ViewPointsX.Add (ToChange);
					}
					if (ViewWalls [i].StartPoint.transform.position.x > ToChange.x) {
						if (Left > ToChange.x) {
							Left = ToChange.x;
						}
					} else {
						if (Right < ToChange.x) {
							Right = ToChange.x;
						}
					}
				}
			} else {
				// Ends level within 0.01 in z make a wall along x; its ends feed the top/bottom
				// rows and widen only Left and Right.
				if (Mathf.Abs(ViewWalls[i].StartPoint.transform.position.z - ViewWalls[i].EndPoint.transform.position.z) < 0.01f) {
					//是X轴
					if (!ViewPointsX.Contains (ViewWalls [i].StartPoint.transform.position)) {
						ViewPointsX.Add (ViewWalls [i].StartPoint.transform.position);
					}
					if (!ViewPointsX.Contains (ViewWalls [i].EndPoint.transform.position)) {
						ViewPointsX.Add (ViewWalls [i].EndPoint.transform.position);
					}
					if (Mathf.Max (ViewWalls [i].StartPoint.transform.position.x, ViewWalls [i].EndPoint.transform.position.x) > Right) {
						Right = Mathf.Max (ViewWalls [i].StartPoint.transform.position.x, ViewWalls [i].EndPoint.transform.position.x);
					}
					if (Mathf.Min (ViewWalls [i].StartPoint.transform.position.x, ViewWalls [i].EndPoint.transform.position.x) < Left) {
						Left = Mathf.Min (ViewWalls [i].StartPoint.transform.position.x, ViewWalls [i].EndPoint.transform.position.x);
					}
					LineRenderer theLine = ViewWalls [i].GetComponent<LineRenderer> ();
					if (theLine.numPositions > 2) {
						//点数多过直线，特殊处理
						Vector3 ToChange = theLine.GetPosition(20)+ViewWalls[i].transform.position;
						if (!ViewPointsY.Contains (ToChange)) {
							ViewPointsY.Add (ToChange);
						}
						if (ViewWalls [i].StartPoint.transform.position.z > ToChange.z) {
							if (Down > ToChange.z) {
								Down = ToChange.z;
							}
						} else {
							if (Up < ToChange.z) {
								Up = ToChange.z;
							}
						}
					}
				} else {
					//是斜线
					if (!ViewPointsY.Contains (ViewWalls [i].StartPoint.transform.position)) {
						// Slanted walls widen all four bounds, but their ends are recorded only in
						// the left/right columns.
						ViewPointsY.Add (ViewWalls [i].StartPoint.transform.position);
					}
					if (!ViewPointsY.Contains (ViewWalls [i].EndPoint.transform.position)) {
						ViewPointsY.Add (ViewWalls [i].EndPoint.transform.position);
					}
					if (Mathf.Max (ViewWalls [i].StartPoint.transform.position.z, ViewWalls [i].EndPoint.transform.position.z) > Up) {
						Up = Mathf.Max (ViewWalls [i].StartPoint.transform.position.z, ViewWalls [i].EndPoint.transform.position.z);
					}
					if (Mathf.Min (ViewWalls [i].StartPoint.transform.position.z, ViewWalls [i].EndPoint.transform.position.z) < Down) {
						Down = Mathf.Min (ViewWalls [i].StartPoint.transform.position.z, ViewWalls [i].EndPoint.transform.position.z);
					}
					if (Mathf.Max (ViewWalls [i].StartPoint.transform.position.x, ViewWalls [i].EndPoint.transform.position.x) > Right) {
						Right = Mathf.Max (ViewWalls [i].StartPoint.transform.position.x, ViewWalls [i].EndPoint.transform.position.x);
					}
					if (Mathf.Min (ViewWalls [i].StartPoint.transform.position.x, ViewWalls [i].EndPoint.transform.position.x) < Left) {
						Left = Mathf.Min (ViewWalls [i].StartPoint.transform.position.x, ViewWalls [i].EndPoint.transform.position.x);
					}
					LineRenderer theLine = ViewWalls [i].GetComponent<LineRenderer> ();
					if (theLine.numPositions > 2) {
						//点数多过直线，特殊处理
						Vector3 ToChange = theLine.GetPosition(20)+ViewWalls[i].transform.position;
						if (!ViewPointsX.Contains (ToChange)) {
							ViewPointsX.Add (ToChange);
						}
						if (ViewWalls [i].StartPoint.transform.position.x > ToChange.x) {
							if (Left > ToChange.x) {
								Left = ToChange.x;
							}
						} else {
							if (Right < ToChange.x) {
									Right = ToChange.x;
							}
						}
					}
				}
			}
		}
		// For example, Left 0, Right 4, Down 0, Up 3 give a center of (2, 1.5). A row point with z
		// 2 then joins UpPoint, and a column point with x 1 joins LeftPoint.
		CenterPos = new Vector2 ((Left+Right)*0.5f, (Up+Down)*0.5f);
		//分出4边
		UpPoint = new List<Vector2> ();
		DownPoint = new List<Vector2> ();
		LeftPoint = new List<Vector2> ();
		RightPoint = new List<Vector2> ();
		// A point exactly on the center line goes to Down or Left, because the tests are strict
		// greater-than.
		for (int i = 0; i < ViewPointsX.Count; i++) {
			if (ViewPointsX[i].z>CenterPos.y) {
				UpPoint.Add (new Vector2 (ViewPointsX [i].x, ViewPointsX [i].z));
			} else {
				DownPoint.Add (new Vector2 (ViewPointsX [i].x, ViewPointsX [i].z));
			}
		}
		for (int i = 0; i < ViewPointsY.Count; i++) {
			if (ViewPointsY[i].x > CenterPos.x) {
				RightPoint.Add (new Vector2 (ViewPointsY [i].z, ViewPointsY [i].x));
			} else {
				LeftPoint.Add (new Vector2 (ViewPointsY [i].z, ViewPointsY [i].x));
			}
		}
		//添加边界
		LeftPoint.Add(new Vector2(Up,Left));
		// Together with the line above, each side gets both box corners, so its first and last
		// ticks span the full box.
		LeftPoint.Add(new Vector2(Down,Left));
		RightPoint.Add(new Vector2(Up,Right));
		RightPoint.Add(new Vector2(Down,Right));
		UpPoint.Add(new Vector2(Left,Up));
		UpPoint.Add(new Vector2(Right,Up));
		DownPoint.Add(new Vector2(Left,Down));
		DownPoint.Add(new Vector2(Right,Down));
		//排序
		UpPoint.Sort (CompareByX);
		// Sorting by .x orders each side by its along-side coordinate, which the thinning pass
		// relies on.
		DownPoint.Sort (CompareByX);
		LeftPoint.Sort (CompareByX);
		RightPoint.Sort (CompareByX);
		// Up and right keep the larger cross coordinate, and down and left keep the smaller, so
		// the outermost point of each close pair survives.
		UpPoint = CheckPointsUpAndRight (UpPoint);
		DownPoint = CheckPointsLeftAndDown (DownPoint);
		LeftPoint = CheckPointsLeftAndDown (LeftPoint);
		RightPoint = CheckPointsUpAndRight (RightPoint);

		DrawTheSize ();
	}

	/// <summary>
	/// 排序函数
	/// </summary>
	public static int CompareByX(Vector2 V0,Vector2 V1){
		return V0.x.CompareTo(V1.x); 
	}

	/// <summary>
	/// Walks pairs from the end backwards, so a removal never shifts a pair still to be checked.
	/// When a gap is under MinSizeDis, it drops whichever point has the smaller .y, except that
	/// index 0 is always kept. Example with MinSizeDis 1: (0,3),(0.5,2.8),(4,3). The 3.5 gap
	/// passes, and the 0.5 gap at i 0 removes index 1, leaving (0,3),(4,3). The list is edited in
	/// place and returned.
	/// </summary>
	List<Vector2> CheckPointsUpAndRight(List<Vector2> ThePoints){
		//求出合乎标准的点
		for (int i = ThePoints.Count-2; i >= 0 ; i--) {
			if (ThePoints [i + 1].x - ThePoints [i].x < MinSizeDis) {
				//筛选出最大的点，移除最小的点
				if (ThePoints [i].y <= ThePoints [i + 1].y &&i>0) {
					ThePoints.RemoveAt (i);
				} else {
					ThePoints.RemoveAt (i+1);
				}
			}
		}

		return ThePoints;
	}
	/// <summary>
	/// Mirror of CheckPointsUpAndRight: within a close pair it drops the point with the larger .y,
	/// again never index 0.
	/// </summary>
	List<Vector2> CheckPointsLeftAndDown(List<Vector2> ThePoints){
		//求出合乎标准的点
		for (int i = ThePoints.Count-2; i >= 0 ; i--) {
			if (ThePoints [i + 1].x - ThePoints [i].x < MinSizeDis) {
				//筛选出最大的点，移除最小的点
				if (ThePoints [i].y >= ThePoints [i + 1].y &&i>0) {
					ThePoints.RemoveAt (i);
				} else {
					ThePoints.RemoveAt (i+1);
				}
			}
		}

		return ThePoints;
	}
	public void DrawTheSize(){
		// Each side repeats one pattern. It hides pooled segment labels, places the total label,
		// and then adds three vertices per point (line, tick end, back to line). One polyline thus
		// draws both the baseline and all ticks. For example, UpPoint x values 0, 2, 4 give a
		// total of "4000" and segment labels "2000" centred at x 1 and x 3.
		LinePositions = new List<Vector3>();
		for (int i = 1; i < UpTexts.Count; i++) {
			UpTexts [i].gameObject.SetActive (false);
		}
		UpTexts [0].text = BetterFloatView(((Right - Left) * 1000));
		UpTexts [0].transform.localPosition = new Vector3 ((Right + Left) * 0.5f, 0, Up + TheSizeDis+0.25f);
		for (int i = 0; i < UpPoint.Count; i++) {
			LinePositions.Add (new Vector3 (UpPoint [i].x, 0, Up + TheSizeDis));
			LinePositions.Add (new Vector3 (UpPoint [i].x, 0, (Up + TheSizeDis) - TheSizeLone));
			LinePositions.Add (new Vector3 (UpPoint [i].x, 0, Up + TheSizeDis));
			if (UpTexts.Count <= i) {
				UpTexts.Add (Instantiate (LoneTextEg.gameObject).GetComponent<TextMesh>());
				UpTexts [i].transform.parent = ParentGO.transform;
				UpTexts [i].name = "UpTexts" + i;
			}
			// Index 0 has no predecessor, so a segment label starts at i 1 and measures the gap to
			// the previous point.
			if (i > 0) {
				UpTexts [i].gameObject.SetActive (true);
				UpTexts [i].text =BetterFloatView( (UpPoint [i].x - UpPoint [i - 1].x) * 1000);
				UpTexts [i].transform.localPosition = new Vector3 ((UpPoint [i].x + UpPoint [i - 1].x)*0.5f, 0, Up + TheSizeDis-0.2f);
			}
		}
		UpLine.numPositions = LinePositions.Count;
		UpLine.SetPositions (LinePositions.ToArray());

		LinePositions = new List<Vector3>();
		for (int i = 1; i < DownTexts.Count; i++) {
			DownTexts [i].gameObject.SetActive (false);
		}
		DownTexts [0].text = BetterFloatView(((Right - Left) * 1000));
		DownTexts [0].transform.localPosition = new Vector3 ((Right + Left) * 0.5f, 0, Down - TheSizeDis-0.25f);
		for (int i = 0; i < DownPoint.Count; i++) {
			LinePositions.Add (new Vector3 (DownPoint [i].x, 0, Down - TheSizeDis));
			LinePositions.Add (new Vector3 (DownPoint [i].x, 0, (Down - TheSizeDis) + TheSizeLone));
			LinePositions.Add (new Vector3 (DownPoint [i].x, 0, Down - TheSizeDis));
			if (DownTexts.Count <= i) {
				DownTexts.Add (Instantiate (LoneTextEg.gameObject).GetComponent<TextMesh>());
				DownTexts [i].transform.parent = ParentGO.transform;
				// Down labels are turned to yaw 0, left labels to -90 and right labels to 90,
				// while up labels keep the template's rotation.
				DownTexts [i].transform.localEulerAngles = new Vector3 (DownTexts [i].transform.localEulerAngles.x,0,DownTexts [i].transform.localEulerAngles.z);
				DownTexts [i].name = "DownTexts" + i;
			}
			if (i > 0) {
				DownTexts [i].gameObject.SetActive (true);
				DownTexts [i].text = BetterFloatView((DownPoint [i].x - DownPoint [i - 1].x) * 1000);
				DownTexts [i].transform.localPosition = new Vector3 ((DownPoint [i].x + DownPoint [i - 1].x)*0.5f, 0, Down - TheSizeDis+0.2f);
			}
		}
		DownLine.numPositions = LinePositions.Count;
		DownLine.SetPositions (LinePositions.ToArray());



		LinePositions = new List<Vector3>();
		for (int i = 1; i < LeftTexts.Count; i++) {
			LeftTexts [i].gameObject.SetActive (false);
		}
		LeftTexts [0].text = BetterFloatView(((Up - Down) * 1000));
		LeftTexts [0].transform.localPosition = new Vector3 (Left-TheSizeDis-0.25f,0, (Up + Down) * 0.5f);
		for (int i = 0; i < LeftPoint.Count; i++) {
			LinePositions.Add (new Vector3 (Left- TheSizeDis, 0, LeftPoint [i].x));
			LinePositions.Add (new Vector3 (Left- TheSizeDis+TheSizeLone, 0, LeftPoint [i].x));
			LinePositions.Add (new Vector3 (Left- TheSizeDis, 0, LeftPoint [i].x));
			if (LeftTexts.Count <= i) {
				LeftTexts.Add (Instantiate (LoneTextEg.gameObject).GetComponent<TextMesh>());
				LeftTexts [i].transform.parent = ParentGO.transform;
				LeftTexts [i].transform.localEulerAngles = new Vector3 (LeftTexts [i].transform.localEulerAngles.x,-90,LeftTexts [i].transform.localEulerAngles.z);
				LeftTexts [i].name = "LeftTexts" + i;
			}
			if (i > 0) {
				LeftTexts [i].gameObject.SetActive (true);
				LeftTexts [i].text = BetterFloatView((LeftPoint [i].x - LeftPoint [i - 1].x) * 1000);
				LeftTexts [i].transform.localPosition = new Vector3 (Left- TheSizeDis+0.2f, 0, (LeftPoint [i].x + LeftPoint [i - 1].x)*0.5f);
			}
		}
		LeftLine.numPositions = LinePositions.Count;
		LeftLine.SetPositions (LinePositions.ToArray());
				

		LinePositions = new List<Vector3>();
		for (int i = 1; i < RightTexts.Count; i++) {
			RightTexts [i].gameObject.SetActive (false);
		}
		RightTexts [0].text = BetterFloatView(((Up - Down) * 1000));
		RightTexts [0].transform.localPosition = new Vector3 (Right+TheSizeDis+0.25f,0, (Up + Down) * 0.5f);
		for (int i = 0; i < RightPoint.Count; i++) {
			LinePositions.Add (new Vector3 (Right+ TheSizeDis, 0, RightPoint [i].x));
			LinePositions.Add (new Vector3 (Right+ TheSizeDis-TheSizeLone, 0, RightPoint [i].x));
			LinePositions.Add (new Vector3 (Right+ TheSizeDis, 0, RightPoint [i].x));
			if (RightTexts.Count <= i) {
				RightTexts.Add (Instantiate (LoneTextEg.gameObject).GetComponent<TextMesh>());
				RightTexts [i].transform.parent = ParentGO.transform;
				RightTexts [i].transform.localEulerAngles = new Vector3 (RightTexts [i].transform.localEulerAngles.x,90,RightTexts [i].transform.localEulerAngles.z);
				RightTexts [i].name = "RightTexts" + i;
			}
			if (i > 0) {
				RightTexts [i].gameObject.SetActive (true);
				RightTexts [i].text = BetterFloatView((RightPoint [i].x - RightPoint [i - 1].x) * 1000);
				RightTexts [i].transform.localPosition = new Vector3 (Right+ TheSizeDis-0.2f, 0, (RightPoint [i].x + RightPoint [i - 1].x)*0.5f);
			}
		}
		RightLine.numPositions = LinePositions.Count;
		RightLine.SetPositions (LinePositions.ToArray());
	}

	/// <summary>
	/// Rounds a value to the nearest ten and prints it as an integer string. For example, 2347
	/// gives TheFloat 234 and a remainder of 7, which is 5 or more, so the result is "2350"; 2344
	/// gives "2340". For negative input, the cast truncates toward zero and the remainder is never
	/// 5 or more, so -2347 becomes "-2340".
	/// </summary>
	public string BetterFloatView(float TheF){
		int TheFloat = (int)(TheF * 0.1f);
		if ((TheF%10)>=5) {
			return (TheFloat+1)+"0";
		} else {
			return TheFloat+"0";
		}
	}
}
