/*
 * Saves a floor plan to a JSON string and rebuilds it from one. Each level (plan, area, wall,
 * point, door or window) has a small class that reads a live object and is written with
 * JsonUtility. Children are stored as their own JSON strings inside the parent's string lists.
 * Loading runs the other way: BuildAreaFromJson parses each nested string and clones the plan's
 * template objects. It rebuilds points before walls because walls refer to their end points by
 * index into the area's point list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class PlanSL : MonoBehaviour
{
	public static string ToSavePlan (PlanController ThePlan)
	{
		PlanJson TheJson = new PlanJson (ThePlan);
		return TheJson.SaveToString ();
	}

	/// <summary>
	/// New areas are appended to ThePlan.AreasList without clearing it, so areas already in the
	/// plan are kept.
	/// </summary>
	public static void BuildAreaFromJson (string TheJson, PlanController ThePlan)
	{
		PlanJson TheGetPlanJson = new PlanJson (TheJson);
		for (int i = 0; i < TheGetPlanJson.AreasList.Count; i++) {
			AreaJson TheAreaJson = new AreaJson (TheGetPlanJson.AreasList [i]);
			// Each area, point, wall and name label is a clone of the matching template on
			// ThePlan, switched on and reparented under its owner.
			TheArea ClonedArea = Instantiate (ThePlan.EgArea.gameObject).GetComponent<TheArea> ();
			ClonedArea.gameObject.SetActive (true);
			ClonedArea.transform.parent = ThePlan.transform;
			ClonedArea.transform.localPosition = TheAreaJson.AreaPos;
			ClonedArea.LocalPoints = TheAreaJson.LocalPoints;
			ClonedArea.LocalCenterPos = TheAreaJson.LocalCenterPos;
			for (int j = 0; j < TheAreaJson.CenterPoints.Count; j++) {
				PointJson ThePointJson = new PointJson (TheAreaJson.CenterPoints [j]);
				ThePoint ClonedPoint = Instantiate (ThePlan.EgPoint.gameObject).GetComponent<ThePoint> ();
				ClonedPoint.gameObject.SetActive (true);
				ClonedPoint.transform.parent = ClonedArea.transform;
				// Only the stored x and z are passed on as a Vector2, and y is dropped.
				ClonedPoint.ToInit (new Vector2 (ThePointJson.PointPos.x, ThePointJson.PointPos.z), ThePlan.WallWidth, 0);
				ClonedArea.CenterPoints.Add (ClonedPoint);
			}
			for (int j = 0; j < TheAreaJson.AreaWalls.Count; j++) {
				WallJson TheWallJson = new WallJson (TheAreaJson.AreaWalls [j]);
				TheWall ClonedWall = Instantiate (ThePlan.EgWall.gameObject).GetComponent<TheWall> ();
				ClonedWall.gameObject.SetActive (true);
				ClonedWall.transform.parent = ClonedArea.transform;
				ClonedWall.transform.localPosition = Vector3.zero;
				ClonedWall.RoundLong = TheWallJson.RoundLong;
				ClonedWall.IsCross = TheWallJson.IsCross;
				// StartNum and EndNum index the CenterPoints rebuilt just above. An out-of-range
				// index, such as a -1 written when a point was not found, throws here.
				ClonedWall.ToInit (ClonedArea.CenterPoints [TheWallJson.StartNum], ClonedArea.CenterPoints [TheWallJson.EndNum], ThePlan.WallWidth);
				for (int m = 0; m < TheWallJson.ThingsList.Count; m++) {
					ThingsJson TheThingJson = new ThingsJson (TheWallJson.ThingsList [m]);
					// Things are matched by object name, and names other than Door0, Door1 and
					// Window0 are skipped.
					if (TheThingJson.TheName == "Door0") {
						ClonedWall.AddDoor0 (TheThingJson.ThePos, TheThingJson.TheWidth, TheThingJson.TheRot);
					} else if (TheThingJson.TheName == "Door1") {
						ClonedWall.AddDoor1 (TheThingJson.ThePos, TheThingJson.TheWidth, TheThingJson.TheRot);
					} else if (TheThingJson.TheName == "Window0") {
						ClonedWall.AddWindow0 (TheThingJson.ThePos, TheThingJson.TheWidth, TheThingJson.TheRot);
					}
				}
				ClonedArea.AreaWalls.Add (ClonedWall);
			}
			ClonedArea.AreaNameMesh = Instantiate (ThePlan.EgText.gameObject).GetComponent<TextMesh> ();
			ClonedArea.AreaNameMesh.gameObject.SetActive (true);
			ClonedArea.AreaNameMesh.transform.parent = ClonedArea.transform;
			ClonedArea.AreaNameMesh.text = TheAreaJson.AreaName;
			ClonedArea.AreaNameMesh.transform.localPosition = TheAreaJson.NamePos;
			ThePlan.AreasList.Add (ClonedArea);
			ClonedArea.UnSelected ();
		}
	}

	/// <summary>
	/// Top level of the format: one JSON string per area.
	/// </summary>
	public class PlanJson
	{
		public List<string> AreasList;

		public PlanJson (PlanController TheP)
		{
			AreasList = new List<string> ();
			for (int i = 0; i < TheP.AreasList.Count; i++) {
				AreaJson TheA = new AreaJson (TheP.AreasList [i]);
				AreasList.Add (TheA.SaveToString ());
			}
		}

		public PlanJson (string JsonString)
		{
			// Parses into a temporary instance and copies its fields. Every string constructor
			// below follows the same pattern.
			PlanJson TheGeted = JsonUtility.FromJson<PlanJson> (JsonString);
			AreasList = TheGeted.AreasList;	
		}

		public string SaveToString ()
		{
			return JsonUtility.ToJson (this);
		}
	}

	public class AreaJson
	{
		public Vector3 AreaPos;
		public List<Vector2> LocalPoints;
		public List<Vector2> LocalCenterPos;
		public List<string> CenterPoints;
		public List<string> AreaWalls;
		public string AreaName;
		public Vector3 NamePos;

		public AreaJson (TheArea TheA)
		{
			// y is forced to 0, so only the horizontal offset of the area is kept.
			AreaPos = new Vector3 (TheA.transform.localPosition.x, 0, TheA.transform.localPosition.z);
			LocalPoints = TheA.LocalPoints;
			LocalCenterPos = TheA.LocalCenterPos;
			CenterPoints = new List<string> ();
			for (int i = 0; i < TheA.CenterPoints.Count; i++) {
				PointJson ThePointJson = new PointJson (TheA.CenterPoints [i]);
				CenterPoints.Add (ThePointJson.SaveToString ());
			}
			AreaWalls = new List<string> ();
			for (int i = 0; i < TheA.AreaWalls.Count; i++) {
				WallJson TheWallJson = new WallJson (TheA, TheA.AreaWalls [i]);
				AreaWalls.Add (TheWallJson.SaveToString ());
			}
			AreaName = TheA.AreaNameMesh.text;
			NamePos = TheA.AreaNameMesh.transform.localPosition;
		}

		public AreaJson (string JsonString)
		{
			AreaJson TheJson = JsonUtility.FromJson<AreaJson> (JsonString);
			AreaPos = TheJson.AreaPos;
			LocalPoints = TheJson.LocalPoints;
			LocalCenterPos = TheJson.LocalCenterPos;
			CenterPoints = TheJson.CenterPoints;
			AreaWalls = TheJson.AreaWalls;
			AreaName = TheJson.AreaName;
			NamePos = TheJson.NamePos;
		}

		public string SaveToString ()
		{
			return JsonUtility.ToJson (this);
		}
	}

	public class WallJson
	{
		public int StartNum;
		public int EndNum;
		public bool IsCross;
		public List<string> ThingsList;
		public float RoundLong;

		public WallJson (TheArea TheA, TheWall TheW)
		{
			// End points are saved as positions in the area's CenterPoints list. IndexOf gives -1
			// when a point is not in that list.
			StartNum = TheA.CenterPoints.IndexOf (TheW.StartPoint);
			EndNum = TheA.CenterPoints.IndexOf (TheW.EndPoint);
			IsCross = TheW.IsCross;
			ThingsList = new List<string> ();
			for (int i = 0; i < TheW.ThingsList.Count; i++) {
				ThingsJson TheThingJson = new ThingsJson (TheW.ThingsList [i]);
				ThingsList.Add (TheThingJson.SaveToString ());
			}
			RoundLong = TheW.RoundLong;
		}

		public WallJson (string JsonString)
		{
			WallJson TheJson = JsonUtility.FromJson<WallJson> (JsonString);
			StartNum = TheJson.StartNum;
			EndNum = TheJson.EndNum;
			IsCross = TheJson.IsCross;
			ThingsList = TheJson.ThingsList;
			RoundLong = TheJson.RoundLong;
		}

		public string SaveToString ()
		{
			return JsonUtility.ToJson (this);
		}
	}

	public class PointJson
	{
		/// <summary>
		/// The whole local position is stored, but loading uses only x and z.
		/// </summary>
		public Vector3 PointPos;

		public PointJson (ThePoint TheP)
		{
			PointPos = TheP.transform.localPosition;
		}

		public PointJson (string JsonString)
		{
			PointJson ThePointJson = JsonUtility.FromJson<PointJson> (JsonString);
			PointPos = ThePointJson.PointPos;
		}

		public string SaveToString ()
		{
			return JsonUtility.ToJson (this);
		}
	}

	public class ThingsJson
	{
		public string TheName;
		public float ThePos;
		public float TheWidth;
		public Vector3 TheRot;

		/// <summary>
		/// Reads a door or window drawn as a LineRenderer. Its name selects the type on load, the
		/// width multiplier gives its width, and ThePos holds one coordinate of its local position.
		/// </summary>
		public ThingsJson (LineRenderer TheThing)
		{
			TheRot = TheThing.transform.localEulerAngles;
			TheWidth = TheThing.widthMultiplier;
			TheName = TheThing.name;
			// The axis depends on the y rotation. Within 1 degree of 0 or 180 the z coordinate is
			// kept, and within 1 degree of 90 or 270 the x coordinate is kept. For example, y =
			// 270 gives |270 + 90| % 360 = 0, so x is used. Any other angle leaves ThePos at 0.
			if (Mathf.Abs (TheRot.y) % 360 < 1) {
				ThePos = TheThing.transform.localPosition.z;
			} else if (Mathf.Abs (TheRot.y - 180) % 360 < 1) {
				ThePos = TheThing.transform.localPosition.z;
			} else if (Mathf.Abs (TheRot.y + 90) % 360 < 1) {
				ThePos = TheThing.transform.localPosition.x;
			} else if (Mathf.Abs (TheRot.y - 90) % 360 < 1) {
				ThePos = TheThing.transform.localPosition.x;
			}
		}

		public ThingsJson (string JsonString)
		{
			ThingsJson TheThingsJson = JsonUtility.FromJson<ThingsJson> (JsonString);
			ThePos = TheThingsJson.ThePos;
			TheWidth = TheThingsJson.TheWidth;
			TheName = TheThingsJson.TheName;
			TheRot = TheThingsJson.TheRot;
		}

		public string SaveToString ()
		{
			return JsonUtility.ToJson (this);
		}
	}
}
