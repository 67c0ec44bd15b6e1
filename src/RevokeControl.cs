/*
 * Keeps an undo history of an area's layout. AddTheInfo captures the area's CenterPoints, its name
 * and size, and each wall's state, including the objects attached to it, as pipe-delimited strings
 * in a static list capped at 50 snapshots. The newest snapshot stands for the current state, so
 * ToRevoke restores the one before it through AnalyInfo. AnalyInfo hands the shape to
 * TheArea.Revoke, then AnalyeOneWall rebuilds each wall's flags and attachments. SetRevokeBtn
 * greys or enables the undo button from the same count and relies on the label and icon found in
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class RevokeControl : MonoBehaviour {

    public UIButton TheBtn;
	
    private UILabel Name;

    private UISprite Icon;

    public static RevokeControl TheRevokeControl;


    /// <summary>
    /// Static, so the history is shared by every instance and survives a new instance replacing
    /// TheRevokeControl.
    /// </summary>
    public static List<TheAreaIteam> TheRevokeInfo = new List<TheAreaIteam>();

    public TheArea TheTargetArea;

    private List<GameObject> Things = new List<GameObject>();


    void Awake()
    {
        TheRevokeControl = this;
        // Hidden from the start; only SetButtonInfo(true) elsewhere shows it.
        SetButtonInfo(false);
    }

    void Start()
    {
        // SetRevokeBtn uses Name and Icon, so it must not run before Start.
        Name = TheBtn.transform.FindChild("Name").GetComponent<UILabel>();
        Icon = TheBtn.transform.FindChild("Icon").GetComponent<UISprite>();
    }

    public void SetButtonInfo(bool active)
    {
        TheBtn.gameObject.SetActive(active);
    }

    public void AddTheInfo(TheArea Target)
    {
        if (TheGlobalControl.HasRangeFinder)
        {
            return;
        }
        if (Target == null)
        {
            return;
        }

        TheAreaIteam Iteam = new TheAreaIteam();
        List<Vector2> LocalData = new List<Vector2>();
        for (int i = 0; i < Target.CenterPoints.Count; i++)
        {
            // Only x and z are kept, so the points are treated as lying on a flat plane.
            LocalData.Add(new Vector2(Target.CenterPoints[i].transform.localPosition.x,Target.CenterPoints[i].transform.localPosition.z));
        }
        Iteam.TheLocalData = LocalData;
        Iteam.AreaName = Target.AreaNameMesh.text;
        string str = Target.AreaSizeMesh.text;
        // Drops the last character before parsing, so "12.5" followed by one suffix character
        // becomes 12.5. An empty text makes Substring throw.
        str = str.Substring(0, str.Length - 1);
        Iteam.AreaSize = float.Parse(str);

        TheWall OtherWall;
        string InfoData = string.Empty;
        GameObject Thething = null;
        for (int WallIndex = 0; WallIndex < Target.AreaWalls.Count; WallIndex++)
        {
            OtherWall = Target.AreaWalls[WallIndex];
            // Each wall string begins with three fixed fields, read back by index 0, 1 and 2. Each
            // attached thing adds seven more, so a wall with one door has 10 fields.
            InfoData = OtherWall.IsCross + "|" + OtherWall.RoundLong + "|" + OtherWall.RoundIsOut;
            if (OtherWall.ThingsList.Count > 0)
            {
                for (int ThingIndex = 0; ThingIndex < OtherWall.ThingsList.Count; ThingIndex++)
                {
                    Thething = OtherWall.ThingsList[ThingIndex].gameObject;
                    InfoData += "|" + Thething.gameObject.name + "|" + Thething.transform.position.x + "," + Thething.transform.position.y + "," + Thething.transform.position.z + "|" + Thething.transform.localEulerAngles.y + "|" + Thething.GetComponent<LineRenderer>().sharedMaterials[0].name + "|" + Thething.GetComponent<LineRenderer>().widthMultiplier + "|" + Thething.GetComponent<LineRenderer>().GetPosition(0).x + "," + Thething.GetComponent<LineRenderer>().GetPosition(0).y + "," + Thething.GetComponent<LineRenderer>().GetPosition(0).z + "|" + Thething.GetComponent<LineRenderer>().GetPosition(1).x + "," + Thething.GetComponent<LineRenderer>().GetPosition(1).y + "," + Thething.GetComponent<LineRenderer>().GetPosition(1).z;
                }
            }
            Iteam.TheInfo.Add(InfoData);
        }
        // Removing the oldest when 50 are already stored keeps the list at no more than 50 after
        // the Add.
        if (TheRevokeInfo.Count >= 50)
        {
            TheRevokeInfo.RemoveAt(0);
        }
        TheRevokeInfo.Add(Iteam);
    }

    public void SetRevokeBtn()
    {
        // At least two snapshots are needed because the last one is the current state and the one
        // before it is what undo restores.
        if (TheRevokeInfo.Count >= 2)
        {
            TheBtn.GetComponent<UISprite>().color = new Color(0.25f, 0.52f, 0.95f, 1);
            TheBtn.enabled = true;
            Name.alpha = 1;
            Icon.alpha = 1;
        }
        else
        {
            TheBtn.GetComponent<UISprite>().color = new Color(0.81f, 0.81f, 0.81f, 1);
            TheBtn.enabled = false;
            // A count of 0 or 1 gives a grey, partly faded button that cannot be clicked.
            Name.alpha = 0.71f;
            Icon.alpha = 0.71f;
        }
    }

    public void ToRevoke()
    {
        TheTargetArea = EditArea.TheAreaControl.TargArea;
        TheGlobalControl.AnalyEvent("Revoke");
        if (TheRevokeInfo.Count >= 2)
        {
            // With 5 snapshots, index 3 is applied and index 4 is removed, leaving index 3 as the
            // new current state.
            AnalyInfo(TheRevokeInfo[TheRevokeInfo.Count - 2]);
            TheRevokeInfo.RemoveAt(TheRevokeInfo.Count - 1);
        }
    }

    public void AnalyInfo(TheAreaIteam Iteam)
    {
        List<TheWall> Walls = new List<TheWall>();
        // The wall list is taken before Revoke runs. The i-th saved string is then paired with the
        // i-th entry of that list.
        Walls = TheTargetArea.AreaWalls;
        TheTargetArea.Revoke(Iteam.TheLocalData,Iteam.AreaName,Iteam.AreaSize);
        for (int i = 0; i < Iteam.TheInfo.Count; i++)
        {
            AnalyeOneWall(Walls[i], Iteam.TheInfo[i]);
        }
    }

    void AnalyeOneWall(TheWall Wall, string Data)
    {
        if (Wall == null)
        {
            return;
        }
        string[] TheData = Data.Split('|');
        Wall.IsCross = bool.Parse(TheData[0]);
        if (Wall.IsCross)
        {
            // The cross material is only set when the flag is true. A false flag leaves whatever
            // material the wall already has.
            Wall.GetComponent<LineRenderer>().sharedMaterial = PlanController.ThePlan.CrossShowMat;
        }
        Wall.RoundIsOut = bool.Parse(TheData[2]);
        Wall.RoundLong = float.Parse(TheData[1]);

        // A nonzero RoundLong switches the wall's renderer to the round-wall material.
        if (float.Parse(TheData[1]) != 0)
        {
            Wall.TheRenderer.sharedMaterial = PlanController.ThePlan.RoundWallMat;
        }

        string TypeName = string.Empty,MatName = string.Empty,SubName = string.Empty;
        Vector3 TypePoint;
        float RotationY = 0;
        List<Vector3> Line = new List<Vector3>();
        string[] TheValue;

        // Only entries with more than three fields describe a door or window, seven fields each
        // from field 3. Later fields are optional and read only when present.
        for (int o = 3; TheData.Length > o; o += 7) { 
            TypeName = TheData[o];
            TheValue = TheData[o + 1].Split(',');
            TypePoint = new Vector3(float.Parse(TheValue[0]),float.Parse(TheValue[1]),float.Parse(TheValue[2]));
            Line = new List<Vector3>();

            // Each ">= o + n" check confirms that index o + n - 1 exists before it is read.
            // Missing trailing fields are skipped.
            if (TheData.Length >= o + 3)
            {
                MatName = TheData[o + 2];
            }
            if (TheData.Length >= o + 4)
            {
                SubName = TheData[o + 3];
            }
            if (TheData.Length >= o + 5)
            {
                RotationY = float.Parse(TheData[o + 4]);
            }

            if (TheData.Length >= o + 6)
            {
                Line.Add(new Vector3(float.Parse(TheData[o + 5].Split(',')[0]), float.Parse(TheData[o + 5].Split(',')[1]), float.Parse(TheData[o + 5].Split(',')[2])));
            }
            if (TheData.Length >= o + 7)
            {
                Line.Add(new Vector3(float.Parse(TheData[o + 6].Split(',')[0]), float.Parse(TheData[o + 6].Split(',')[1]), float.Parse(TheData[o + 6].Split(',')[2])));
            }
            // Names other than Door0, Door1 and Window0 are parsed but add nothing to the wall.
            switch (TypeName)
            {
                case "Door0":
                    Wall.AddDoor0ForSencod(TypePoint, MatName, SubName, RotationY, Line);
                    break;
                case "Door1":
                    Wall.AddDoor1ForSencod(TypePoint, RotationY, Line);
                    break;
                case "Window0":
                    Wall.AddWindow0ForSencod(TypePoint, RotationY, Line);
                    break;
            }
        }
    }
}
