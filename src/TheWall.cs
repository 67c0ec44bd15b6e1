/*
 * Keeps a LineRenderer wall between two ThePoint handles in step with them, redrawing it every
 * 0.05 s once ToInit has run. CheckPoint picks one of three shapes: a shortened, raised segment
 * for cross walls, a sampled arc when RoundLong is nonzero, or a straight two-point line with
 * round caps. It then snaps the attached doors and windows onto the wall and shows or hides the
 * endpoint handles. Doors and windows are copies of LineRenderer templates on
 * PlanController.ThePlan, parented to the wall and kept in ThingsList. The no-argument Add methods
 * derive position, width and rotation from the wall's current renderer points, and the ForSencod
 * variants build the items from values passed in. Arcs come from a unit half-circle template in
 * PointPos shared by all walls, or from per-wall TheDrawPoints for walls not aligned to an axis.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TheWall : MonoBehaviour
{
	public LineRenderer TheRenderer;
	public float TheWidth;
	public ThePoint StartPoint, EndPoint;

	public bool IsCross;

	/// <summary>
	/// Doors and windows attached to this wall; CheckPoint realigns each one on every tick, and
	/// DeleteThing only removes entries found here.
	/// </summary>
	public List<LineRenderer> ThingsList;

	/// <summary>
	/// Height of the arc at its middle; zero gives a straight wall unless IsCross is set.
	/// </summary>
	public float RoundLong;

	/// <summary>
	/// When false, the bulge sign worked out from the wall's direction is negated, so the arc moves
	/// to the other side.
	/// </summary>
	public bool RoundIsOut = true;

	/// <summary>
	/// Per-wall points for arcs whose ends differ in both X and Z; GetPointsToDraw builds them once
	/// and they are reused while non-empty.
	/// </summary>
	public Vector3[] TheDrawPoints = new Vector3[0];

	private Vector3 StartP;
	private Vector3 EndP;
	/// <summary>
	/// Signed span along the wall's axis (end minus start), used to stretch the unit template
	/// between the two ends.
	/// </summary>
	private float XLone;

	/// <summary>
	/// Unit half-circle template shared by every wall and filled lazily by GetStaticPoints; with
	/// PointCount 30 it holds 41 points.
	/// </summary>
	public static Vector3[] PointPos = new Vector3[0];
	public static int PointCount = 30;


	/// <summary>
	/// Moves the wall to local origin, stores its endpoints and width, draws once, then restarts
	/// the 0.05 s repeat of CheckPoint; cancelling first stops a second ToInit from stacking two
	/// repeats.
	/// </summary>
	public void ToInit(ThePoint SPoi, ThePoint EPoi, float TheW)
	{
		transform.localPosition = Vector3.zero;
		StartPoint = SPoi;
		EndPoint = EPoi;
		TheWidth = TheW;
		TheRenderer.SetPosition(0, StartPoint.GetPos());
		TheRenderer.SetPosition(1, EndPoint.GetPos());
		TheRenderer.widthMultiplier = TheWidth;
		CheckPoint();

		if (IsInvoking("CheckPoint"))
		{
			CancelInvoke("CheckPoint");
		}
		InvokeRepeating("CheckPoint", 0.05F, 0.05F);
	}

	/// <summary>
	/// 保证端点对齐
	/// </summary>
	public void CheckPoint()
	{
		// Endpoints are read again on every call, so moving a ThePoint reshapes the wall at the
		// next tick; StartP and EndP are then adjusted for the chosen shape.
		StartP = StartPoint.GetPos();
		EndP = EndPoint.GetPos();

		// Set when the arc branch meets a wall that is not aligned with X or Z, so that
		// TheDrawPoints is drawn instead of the template.
		bool ChangeAngle = false;
		if (IsCross)
		{
			TheRenderer.numCapVertices = 0;

			// Both ends are pulled 0.075 toward each other; EndP uses the already moved StartP,
			// which lies on the same line, so the direction is unchanged.
			StartP = StartP - (StartP - EndP).normalized * 0.075f;
			EndP = EndP - (EndP - StartP).normalized * 0.075f;
			// The points are raised 0.2 while the object is lowered to local Y -0.2; only
			// non-cross walls are reset to Y 0 further down.
			TheRenderer.SetPosition(0, StartP + Vector3.up * 0.2f);
			TheRenderer.SetPosition(1, EndP + Vector3.up * 0.2f);
			transform.localPosition = new Vector3(transform.localPosition.x, -0.2f, transform.localPosition.z);
		}
		else if (RoundLong != 0f)
		{
			TheRenderer.numCapVertices = 0;

			if (PointPos.Length == 0)   //得到默认点
			{
				GetStaticPoints();
			}


			if (TheDrawPoints.Length == 0 && !TheGlobalControl.HasRangeFinder)  //后面确定墙体不为圆的时候才产生数值 
			{
				GetPointsToDraw();
			}


			// One output point per template point; the entries stay zero for a diagonal wall, but
			// WallPos is not drawn in that case.
			Vector3[] WallPos = new Vector3[PointPos.Length];
			float LongLong;
			if (Mathf.Abs(StartP.x - EndP.x) < 0.1F)           //X轴位置一致就放大到Z轴大小
			{
				// Worked case: StartP.z 2 and EndP.z 6 give XLone 4, so template x -0.5 maps to z
				// 2 and 0.5 maps to z 6, and the X offset reaches RoundLong at the middle, where
				// template z is 1.
				XLone = EndP.z - StartP.z;
				// The sign choice here and in the X branch puts the bulge, with RoundIsOut set, on
				// the left of the start-to-end direction when seen from above with X to the right
				// and Z up.
				if (XLone > 0)
				{
					LongLong = -RoundLong;
				}
				else
				{
					LongLong = RoundLong;
				}
				if (!RoundIsOut)
				{
					LongLong = -LongLong;
				}
				for (int i = 0; i < PointPos.Length; i++)
				{
					WallPos[i] = new Vector3(PointPos[i].z * LongLong + StartP.x, StartP.y, PointPos[i].x * XLone + StartP.z + XLone * 0.5f);
				}
			}
			else if (Mathf.Abs(StartP.z - EndP.z) < 0.1F)         //Z轴位置一致就放大到X轴大小
			{
				// Same mapping with the axes swapped: template x runs along X from StartP.x to
				// EndP.x, and template z times LongLong offsets Z.
				XLone = EndP.x - StartP.x;
				if (XLone > 0)
				{
					LongLong = RoundLong;
				}
				else
				{
					LongLong = -RoundLong;
				}
				if (!RoundIsOut)
				{
					LongLong = -LongLong;
				}
				for (int i = 0; i < PointPos.Length; i++)
				{
					WallPos[i] = new Vector3(PointPos[i].x * XLone + StartP.x + XLone * 0.5f, StartP.y, PointPos[i].z * LongLong + StartP.z);
				}
			}
			else
			{
				// The ends differ by 0.1 or more on both axes, so the template cannot be laid
				// along a single axis.
				ChangeAngle = true;
			}

			// If the field is unassigned, the renderer is fetched from this object; numPositions
			// is set before SetPositions so that the whole array is drawn.
			if (!TheRenderer)
			{
				TheRenderer = gameObject.GetComponent<LineRenderer>();
			}
			if (TheRenderer)
			{
				if (ChangeAngle)
				{
					// While TheDrawPoints is still empty, as it stays while
					// TheGlobalControl.HasRangeFinder is true, no points are drawn.
					TheRenderer.numPositions = TheDrawPoints.Length;
					TheRenderer.SetPositions(TheDrawPoints);
				}
				else
				{
					TheRenderer.numPositions = WallPos.Length;
					TheRenderer.SetPositions(WallPos);
				}
			}
		}
		else
		{
			TheRenderer.numCapVertices = 10;   //在两端产生半圆形
			TheRenderer.numPositions = 2;  //点个数为两个
			TheRenderer.SetPosition(0, StartP);
			TheRenderer.SetPosition(1, EndP);
		}


		if (!IsCross)
		{
			// Undoes the local Y of -0.2 left by an earlier cross state once IsCross has been
			// cleared.
			transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
		}

		// Attached items follow the current endpoints on each tick; on diagonal walls
		// ToSetThingsPos leaves them where they are.
		foreach (var TheThing in ThingsList)
		{
			ToSetThingsPos(TheThing);
		}

		// Walls that use the plan's CrossHideMat hide both endpoint handles, and any other
		// material shows them again, so a change of material takes effect on the next tick.
		if (GetComponent<LineRenderer>().sharedMaterials[0] == PlanController.ThePlan.CrossHideMat)
		{
			StartPoint.gameObject.SetActive(false);
			EndPoint.gameObject.SetActive(false);
		}
		else
		{
			StartPoint.gameObject.SetActive(true);
			EndPoint.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Snaps an item onto the wall with a tighter 0.01 tolerance than CheckPoint's 0.1: on a wall
	/// of constant X it copies that X, on one of constant Z it copies Z, and it keeps the item's
	/// other coordinates.
	/// </summary>
	private void ToSetThingsPos(LineRenderer TheThing)
	{
		if (Mathf.Abs(StartPoint.GetPos().x - EndPoint.GetPos().x) < 0.01f)
		{
			TheThing.transform.localPosition = new Vector3(StartPoint.GetPos().x, TheThing.transform.localPosition.y, TheThing.transform.localPosition.z);
		}
		else if (Mathf.Abs(StartPoint.GetPos().z - EndPoint.GetPos().z) < 0.01f)
		{
			TheThing.transform.localPosition = new Vector3(TheThing.transform.localPosition.x, TheThing.transform.localPosition.y, StartPoint.GetPos().z);
		}
	}

	/// <summary>
	/// Direction of the wall in the XZ plane in degrees, from Atan2(dz, dx): from (0,0,0) to
	/// (0,0,1) gives 90, and to (1,0,0) gives 0.
	/// </summary>
	private float SetAngle(LineRenderer TheWall)
	{
		return Mathf.Atan2(TheWall.GetPosition(1).z - TheWall.GetPosition(0).z, TheWall.GetPosition(1).x - TheWall.GetPosition(0).x) * 180 / Mathf.PI;
	}

	#region     +_+_+_+_+_+_+_+_+_+_+_+_+___门窗安装_____+_+_+_+_+_+_+_+_+_+_+_
	/// <summary>
	/// 第一种门
	/// </summary>
	public void AddDoor0()
	{
		// For a diagonal wall the defaults stay as they are (position 0, no rotation); the
		// overload then places the door at NewPos and ignores DoorRot unless HasRangeFinder is
		// set.
		float DoorPos = 0;
		Vector3 DoorRot = Vector3.zero;
		if (Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) < 0.01f)
		{
			// The door is centred at the wall's midpoint along Z, its Y rotation of 0 or 180
			// follows the drawing direction, and its width is fixed at 0.8.
			DoorPos = (TheRenderer.GetPosition(0).z + TheRenderer.GetPosition(1).z) * 0.5f;
			if (TheRenderer.GetPosition(0).z < TheRenderer.GetPosition(1).z)
			{
				DoorRot = new Vector3(90, 0, 0);
			}
			else
			{
				DoorRot = new Vector3(90, 180, 0);
			}
		}
		else if (Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) < 0.01f)
		{
			DoorPos = (TheRenderer.GetPosition(0).x + TheRenderer.GetPosition(1).x) * 0.5f;
			if (TheRenderer.GetPosition(0).x < TheRenderer.GetPosition(1).x)
			{
				DoorRot = new Vector3(90, 90, 0);
			}
			else
			{
				DoorRot = new Vector3(90, -90, 0);
			}
		}
		AddDoor0(DoorPos, 0.8f, DoorRot);
	}

	/// <summary>
	/// 第二次读取地图的时候产生
	/// </summary>
	public void AddDoor0ForSencod(Vector3 DoorPos, string Tag, string MaterilName, float DoorWidth = 0, List<Vector3> Pos = null)
	{
		// DoorPos is a world position; Pos, if given, must hold at least two points and replaces
		// the default span, and MaterilName picks one of two plan materials or keeps the
		// template's material.
		LineRenderer NewDoor = UnityEngine.Object.Instantiate(PlanController.ThePlan.EgDoor0.gameObject).GetComponent<LineRenderer>();
		NewDoor.name = "Door0";
		NewDoor.transform.parent = transform;
		NewDoor.gameObject.SetActive(true);
		NewDoor.transform.position = DoorPos;
		NewDoor.widthMultiplier = DoorWidth;
		if (Pos != null)
		{
			NewDoor.SetPosition(0, Pos[0]);
			NewDoor.SetPosition(1, Pos[1]);
		}
		else
		{
			NewDoor.SetPosition(0, new Vector3(-PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
			NewDoor.SetPosition(1, new Vector3(DoorWidth - PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
		}

		switch (MaterilName)
		{
			case "Door0Mat":
				{
					NewDoor.sharedMaterial = PlanController.ThePlan.Door0Mat;
					break;
				}
			case "Door01Mat":
				{
					NewDoor.sharedMaterial = PlanController.ThePlan.Door01Mat;
					break;
				}
		}
		// A tag with a negative exponent, such as 1E-05, is replaced by 0, so the door's rotation
		// becomes exactly 0 instead of the tiny parsed value.
		if (Tag.Contains("e-") || Tag.Contains("E-"))
		{
			Tag = "0";
		}
		// The tag must parse as a float; it becomes the door's local Y angle in degrees.
		NewDoor.transform.localEulerAngles = new Vector3(0, float.Parse(Tag), 0);
		ThingsList.Add(NewDoor);

	}

	/// <summary>
	/// 传入位置角度大小材质需要的值即可 初始角度为 0，0，0 ，
	/// </summary>
	public void AddDoor0(float DoorPos, float DoorWidth, Vector3 DoorRot)
	{
		// The position along the axis comes from DoorPos at local height 0.2, and the fixed
		// coordinate is taken from the wall's first renderer point.
		LineRenderer NewDoor = UnityEngine.Object.Instantiate(PlanController.ThePlan.EgDoor0.gameObject).GetComponent<LineRenderer>();
		NewDoor.name = "Door0";
		NewDoor.transform.parent = transform;
		NewDoor.gameObject.SetActive(true);
		if (Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) < 0.01f)
		{
			NewDoor.transform.localPosition = new Vector3(TheRenderer.GetPosition(0).x,0.2f, DoorPos);
		}
		else if (Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) < 0.01f)
		{
			NewDoor.transform.localPosition = new Vector3(DoorPos, 0.2f,TheRenderer.GetPosition(0).z);
		}
		else
		{
			NewDoor.transform.localPosition = NewPos();
		}
		NewDoor.widthMultiplier = DoorWidth;
		// The line starts half a wall width before the origin and runs DoorWidth along local X:
		// with WallWidth 0.2 and DoorWidth 0.8 it spans -0.1 to 0.7.
		NewDoor.SetPosition(0, new Vector3(-PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
		NewDoor.SetPosition(1, new Vector3(DoorWidth - PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
		// Without HasRangeFinder the door turns by 90 minus the wall angle, so a wall along +X
		// (angle 0) gives Y 90 and one along +Z gives Y 0.
		if (TheGlobalControl.HasRangeFinder)
		{
			NewDoor.transform.localEulerAngles = DoorRot;
		}
		else
		{
			NewDoor.transform.localEulerAngles = new Vector3(0, 90f - SetAngle(TheRenderer), 0);
		}
		ThingsList.Add(NewDoor);

		//保存信息
		RevokeControl.TheRevokeControl.AddTheInfo(EditArea.TheAreaControl.TargArea);
	}

	/// <summary>
	/// Midpoint of the two endpoints in X and Z at height 0.2; both branches give the same value
	/// whatever the order, so start x 4 and end x 2 give 3.
	/// </summary>
	public Vector3 NewPos()
	{
		float x, y;
		if (EndPoint.GetPos().x > StartPoint.GetPos().x)
		{
			x = (EndPoint.GetPos().x - StartPoint.GetPos().x) * 0.5f + StartPoint.GetPos().x;
		}
		else
		{
			x = (StartPoint.GetPos().x - EndPoint.GetPos().x) * 0.5f + EndPoint.GetPos().x;
		}
		if (EndPoint.GetPos().z > StartPoint.GetPos().z)
		{
			y = (EndPoint.GetPos().z - StartPoint.GetPos().z) * 0.5f + StartPoint.GetPos().z;
		}
		else
		{
			y = (StartPoint.GetPos().z - EndPoint.GetPos().z) * 0.5f + EndPoint.GetPos().z;
		}

		return new Vector3(x, 0.2f, y);
	}

	/// <summary>
	/// 第二种门
	/// </summary>
	public void AddDoor1()
	{
		// The default width of 0.9 shrinks on short walls to the wall length minus WallWidth: a
		// wall 0.8 long with WallWidth 0.2 is under 1.1, so the width becomes 0.6.
		float DoorPos = 0f, DoorWidth = 0.9f;
		Vector3 DoorRot = Vector3.zero;
		if (Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) < 0.01F)
		{
			DoorPos = (TheRenderer.GetPosition(0).z + TheRenderer.GetPosition(1).z) * 0.5f;
			// Unlike AddDoor0, the rotation ignores the drawing direction: 90,0,0 for walls along
			// Z and 90,90,0 for walls along X.
			DoorRot = new Vector3(90, 0, 0);
			if (Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) < DoorWidth + PlanController.ThePlan.WallWidth)
			{
				DoorWidth = Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) - PlanController.ThePlan.WallWidth;
			}
		}
		else if (Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) < 0.01F)
		{
			DoorPos = (TheRenderer.GetPosition(0).x + TheRenderer.GetPosition(1).x) * 0.5f;
			DoorRot = new Vector3(90, 90, 0);
			if (Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) < DoorWidth + PlanController.ThePlan.WallWidth)
			{
				DoorWidth = Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) - PlanController.ThePlan.WallWidth;
			}
		}
		AddDoor1(DoorPos, DoorWidth, DoorRot);
	}
	/// <summary>
	/// 第二次读取地图的时候产生
	/// </summary>
	public void AddDoor1ForSencod(Vector3 Door1Pos, float Door1Width = 0.9f, List<Vector3> Pos = null)
	{
		// Built like the door-0 variant, but the rotation always comes from the wall angle and the
		// default span is one wall width centred on the origin.
		LineRenderer NewDoor = UnityEngine.Object.Instantiate(PlanController.ThePlan.EgDoor1.gameObject).GetComponent<LineRenderer>();
		NewDoor.name = "Door1";
		NewDoor.transform.parent = transform;
		NewDoor.gameObject.SetActive(true);
		NewDoor.transform.position = Door1Pos;
		NewDoor.widthMultiplier = Door1Width;
		if (Pos != null)
		{
			NewDoor.SetPosition(0, Pos[0]);
			NewDoor.SetPosition(1, Pos[1]);
		}
		else
		{
			NewDoor.SetPosition(0, new Vector3(-PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
			NewDoor.SetPosition(1, new Vector3(PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
		}
		NewDoor.transform.localEulerAngles = new Vector3(0, 90f - SetAngle(TheRenderer), 0);
		ThingsList.Add(NewDoor);
	}
	/// <summary>
	/// 传入位置角度大小 
	/// </summary>
	public void AddDoor1(float Door1Pos, float Door1Width, Vector3 Door1Rot)
	{
		// Placement and rotation follow the AddDoor0 overload; only the template and the span
		// differ.
		LineRenderer NewDoor = UnityEngine.Object.Instantiate(PlanController.ThePlan.EgDoor1.gameObject).GetComponent<LineRenderer>();
		NewDoor.name = "Door1";
		NewDoor.transform.parent = transform;
		NewDoor.gameObject.SetActive(true);
		if (Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) < 0.01f)
		{
			NewDoor.transform.localPosition = new Vector3(TheRenderer.GetPosition(0).x, 0.2f, Door1Pos);
		}
		else if (Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) < 0.01f)
		{
			NewDoor.transform.localPosition = new Vector3(Door1Pos, 0.2f, TheRenderer.GetPosition(0).z);
		}
		else
		{
			NewDoor.transform.localPosition = NewPos();
		}
		NewDoor.widthMultiplier = Door1Width;
		// The line spans just one WallWidth centred on the origin, while Door1Width only sets
		// widthMultiplier.
		NewDoor.SetPosition(0, new Vector3(-PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
		NewDoor.SetPosition(1, new Vector3(PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
		if (TheGlobalControl.HasRangeFinder)
		{
			NewDoor.transform.localEulerAngles = Door1Rot;
		}
		else
		{
			NewDoor.transform.localEulerAngles = new Vector3(0, 90f - SetAngle(TheRenderer), 0);
		}
		ThingsList.Add(NewDoor);
		//保存信息
		RevokeControl.TheRevokeControl.AddTheInfo(EditArea.TheAreaControl.TargArea);
	}

	/// <summary>
	/// 第一种窗户
	/// </summary>
	public void AddWindow0()
	{
		// Sized like AddDoor1 with a default of 0.7, cut to the wall length minus WallWidth when
		// the wall is shorter than 0.7 plus WallWidth.
		float Wind0Pos = 0f, Wind0Width = 0.7f;
		Vector3 Wind0Rot = Vector3.zero;
		if (Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) < 0.01F)
		{
			Wind0Pos = (TheRenderer.GetPosition(0).z + TheRenderer.GetPosition(1).z) * 0.5f;
			Wind0Rot = new Vector3(90, 0, 0);
			if (Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) < Wind0Width + PlanController.ThePlan.WallWidth)
			{
				Wind0Width = Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) - PlanController.ThePlan.WallWidth;
			}
		}
		else if (Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) < 0.01F)
		{
			Wind0Pos = (TheRenderer.GetPosition(0).x + TheRenderer.GetPosition(1).x) * 0.5f;
			Wind0Rot = new Vector3(90, 90, 0);
			if (Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) < Wind0Width + PlanController.ThePlan.WallWidth)
			{
				Wind0Width = Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) - PlanController.ThePlan.WallWidth;
			}
		}
		AddWindow0(Wind0Pos, Wind0Width, Wind0Rot);
	}
	/// <summary>
	/// 第二次读取地图的时候产生
	/// </summary>
	public void AddWindow0ForSencod(Vector3 Wind0Pos, float Wind0Width = 0.7f, List<Vector3> Pos = null)
	{
		// Wind0Pos is a world position, Pos needs at least two entries if given, and the rotation
		// is computed again from the current wall angle.
		LineRenderer NewWindow = UnityEngine.Object.Instantiate(PlanController.ThePlan.EgWindow0.gameObject).GetComponent<LineRenderer>();
		NewWindow.name = "Window0";
		NewWindow.transform.parent = transform;
		NewWindow.gameObject.SetActive(true);
		NewWindow.transform.position = Wind0Pos;
		NewWindow.widthMultiplier = Wind0Width;
		if (Pos != null)
		{
			NewWindow.SetPosition(0, Pos[0]);
			NewWindow.SetPosition(1, Pos[1]);
		}
		else
		{
			NewWindow.SetPosition(0, new Vector3(-PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
			NewWindow.SetPosition(1, new Vector3(PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
		}
		NewWindow.transform.localEulerAngles = new Vector3(0, 90f - SetAngle(TheRenderer), 0);
		ThingsList.Add(NewWindow);
	}
	/// <summary>
	/// 传入位置角度大小 
	/// </summary>
	public void AddWindow0(float Wind0Pos, float Wind0Width, Vector3 Wind0Rot)
	{
		// Placement, span and rotation follow AddDoor1, using the window template instead.
		LineRenderer NewWindow = UnityEngine.Object.Instantiate(PlanController.ThePlan.EgWindow0.gameObject).GetComponent<LineRenderer>();
		NewWindow.name = "Window0";
		NewWindow.transform.parent = transform;
		NewWindow.gameObject.SetActive(true);
		if (Mathf.Abs(TheRenderer.GetPosition(0).x - TheRenderer.GetPosition(1).x) < 0.01f)
		{
			NewWindow.transform.localPosition = new Vector3(TheRenderer.GetPosition(0).x, 0.2f, Wind0Pos);
		}
		else if (Mathf.Abs(TheRenderer.GetPosition(0).z - TheRenderer.GetPosition(1).z) < 0.01f)
		{
			NewWindow.transform.localPosition = new Vector3(Wind0Pos, 0.2f, TheRenderer.GetPosition(0).z);
		}
		else
		{
			NewWindow.transform.localPosition = NewPos();
		}
		NewWindow.widthMultiplier = Wind0Width;
		NewWindow.SetPosition(0, new Vector3(-PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
		NewWindow.SetPosition(1, new Vector3(PlanController.ThePlan.WallWidth * 0.5f, 0, 0));
		if (TheGlobalControl.HasRangeFinder)
		{
			NewWindow.transform.localEulerAngles = Wind0Rot;
		}
		else
		{
			NewWindow.transform.localEulerAngles = new Vector3(0, 90f - SetAngle(TheRenderer), 0);
		}
		ThingsList.Add(NewWindow);
		//保存信息
		RevokeControl.TheRevokeControl.AddTheInfo(EditArea.TheAreaControl.TargArea);
	}

	/// <summary>
	/// 删除物体
	/// </summary>
	public void DeleteThing(LineRenderer TheThing)
	{
		// Items not in this wall's list are ignored, so a wall only destroys its own doors and
		// windows.
		if (ThingsList.Contains(TheThing))
		{
			ThingsList.Remove(TheThing);
			UnityEngine.Object.Destroy(TheThing.gameObject);
		}
	}
	#endregion

	/// <summary>
	/// 获取墙体基本数组
	/// </summary>
	public void GetStaticPoints()
	{
		// Layout for PointCount 30: indices 0 and 40 are flat ends at x -0.5 and 0.5, 1 to 5
		// subdivide the first 1/30 step, 6 to 34 are the regular steps, and 35 to 39 subdivide the
		// last step, so samples are denser where the half circle is steepest.
		PointPos = new Vector3[PointCount + 11];
		PointPos[0] = new Vector3(-0.5f, 0, 0);
		PointPos[PointCount + 10] = new Vector3(0.5f, 0, 0);

		float len;
		for (int i = 1; i < 6; i++)
		{
			len = Mathf.Lerp(0, 1f / PointCount, i / 6f);
			// len in the range 0 to 1 becomes template x len-0.5 and circle input -1 to 1; at len
			// 0.5 the input is 0 and the height is 1, the peak of the arc.
			PointPos[i] = new Vector3(len - 0.5f, 0, GetTheY(Mathf.Lerp(-1f, 1f, len)));
		}

		for (int i = 1; i < PointCount; i++)
		{
			len = 1f / PointCount * i;
			PointPos[i + 5] = new Vector3(len - 0.5f, 0, GetTheY(Mathf.Lerp(-1f, 1f, len)));
		}

		for (int i = 1; i < 6; i++)
		{
			len = Mathf.Lerp(1 - 1f / PointCount, 1, i / 6f);
			PointPos[PointCount + 4 + i] = new Vector3(len - 0.5f, 0, GetTheY(Mathf.Lerp(-1f, 1f, len)));
		}
	}

	/// <summary>
	/// 得到自适应点位置
	/// </summary>
	public void GetPointsToDraw()
	{
		// The end points are the endpoints' local positions; inner points use the raw fraction len
		// from 0 to 1 as x and GetY with the coefficients below as z.
		TheDrawPoints = new Vector3[PointCount + 11];
		TheDrawPoints[0] = StartPoint.transform.localPosition;
		TheDrawPoints[PointCount + 10] = EndPoint.transform.localPosition;

		// XC is three quarters of the endpoint distance; each endpoint's x is shifted by XC and
		// then by XC again before squaring.
		float dis = Vector3.Distance(StartPoint.transform.localPosition, EndPoint.transform.localPosition);
		float XC = dis * 0.75f;
		float x1 = StartPoint.transform.localPosition.x - XC;
		float x2 = EndPoint.transform.localPosition.x - XC;

		// 椭圆坐标系方程式 x^2/a^2 + y^2/b^2 =1
		float X1 = (x1 - XC) * (x1 - XC);    //后续x赋值
		float X2 = (x2 - XC) * (x2 - XC);
		float Y1 = StartPoint.transform.localPosition.z * StartPoint.transform.localPosition.z;   //后续y赋值
		float Y2 = EndPoint.transform.localPosition.z * EndPoint.transform.localPosition.z;
		// a1 is the slope between (X1,Y1) and (X2,Y2); from it _A is |(a1*X1 + Y1)/a1| and _B is
		// |a1*_A*_A|.
		float a1 = (Y2 - Y1) / (X2 - X1);
		//椭圆方程系数
		float _A, _B;
		_A = Mathf.Abs((a1 * X1 + Y1) / a1);

		_B = Mathf.Abs(a1 * _A * _A);

		float len;
		for (int i = 1; i < 6; i++)
		{
			len = Mathf.Lerp(0, 1f / PointCount, i / 6f);
			TheDrawPoints[i] = new Vector3(len, 0, GetY(_A, _B, Mathf.Lerp(-1f, 1f, len)));
		}

		for (int i = 1; i < PointCount; i++)
		{
			len = 1f / PointCount * i;
			TheDrawPoints[i + 5] = new Vector3(len, 0, GetY(_A, _B, Mathf.Lerp(-1f, 1f, len)));
		}

		for (int i = 1; i < 6; i++)
		{
			len = Mathf.Lerp(1 - 1f / PointCount, 1, i / 6f);
			TheDrawPoints[PointCount + 4 + i] = new Vector3(len, 0, GetY(_A, _B, Mathf.Lerp(-1f, 1f, len)));
		}
	}

	/// <summary>
	/// Upper half of the unit circle: input 0 gives 1 and input ±1 gives 0; callers here pass only
	/// values from -1 to 1.
	/// </summary>
	public static float GetTheY(float TheX)
	{
		return Mathf.Sqrt(1 - TheX * TheX);
	}

	/// <summary>
	/// Returns sqrt((1 - X/A) * B), which is real only while the product is non-negative.
	/// </summary>
	public static float GetY(float A, float B, float X)
	{
		return Mathf.Sqrt((1 - X / A) * B);
	}
}
