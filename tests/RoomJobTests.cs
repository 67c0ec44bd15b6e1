using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Rooms added, measured, edited and viewed.</summary>
public class RoomJobTests : IDisposable
{
    /// <summary>The Bluetooth statics back as at a first start, before and after each test.</summary>
    public void Dispose()
    {
        BluetoothManager._state = BluetoothManager.States.None;
        BluetoothManager.canConnect = false;
        BluetoothManager.handlerOfBtValue = null;
        BluetoothLEHardwareInterface.DeInitialize(() => { });
    }

    /// <summary>A new plan with one room typed in by hand, given the function at index name.</summary>
    static Player Room(string lengths = "3,3,3,3", int name = 0) { return Add(Plan(), lengths, name); }

    static Player Plan(bool rangeFinder = false)
    {
        Player p = App.Open(rangeFinder: rangeFinder);
        p.Do("send UI/ChartList CreatChart");
        return p;
    }

    static Player Add(Player p, string lengths, int name = 0)
    {
        p.Do("send UI/Survey ToStartAreaByHand " + lengths);
        p.Do("toggle UI/Survey/Function/Name[" + name + "]");
        p.Do("send UI/Survey ChoosEnd");
        p.Do("wait 0.5");
        return p;
    }

    static TheArea Area(int i = 0) { return PlanController.ThePlan.AreasList[i]; }
    static string Mesh(string path) { return App.Get<TextMesh>(path).text; }

    /// <summary>A survey started with the rangefinder; connected after the confirmation if asked.</summary>
    Player Rangefinder(bool connect = true)
    {
        Dispose();
        Player p = Plan(true);
        p.Do("send UI/Survey ToStart");
        p.Do("wait 7");
        if (connect)
        {
            Assert.Equal("发现测距仪", App.Asked());
            p.Do("send UI/Ask ChooseYes");
            p.Do("wait 6");
        }
        return p;
    }

    /// <summary>A reading taken as if over two seconds (real time) had passed since the last.</summary>
    static void Reading(Player p, string metres)
    {
        typeof(BluetoothManager).GetField("_lastMeasureTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
        p.Do("measure " + metres);
        p.Do("wait 0.2");
    }

    /// <summary>One more area record for the chart; the server answers how many it holds.</summary>
    static string Probe(string chartId)
    {
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["chartId"] = chartId, ["areaId"] = "probe", ["userId"] = "probe" });
        return new HttpClient().PostAsync(App.Url + "/area/upload", form).Result.Content.ReadAsStringAsync().Result;
    }

    [Fact]
    public void PresetRectangleIsDrawnNamedAddedAndUploaded()
    {
        Player p = Plan();
        p.Do("send UI/Style OnClickStyle Rectangle");
        Assert.False(App.Active("UI/Style"));
        Assert.Equal("4.84㎡", App.Text("UI/Survey/Outlines/Outline[0]/Size"));
        AreaRender preview = App.Get<AreaRender>("World/Previews/Preview[0]");
        Assert.Equal(1.3f, preview.RenderCam.orthographicSize, 3);
        Assert.Same(preview.TheTexture, App.Get<UITexture>("UI/Survey/Outlines/Outline[0]/Picture").mainTexture);
        Assert.True(App.Active("UI/Survey/Function"));
        p.Do("toggle UI/Survey/Function/Name[2]");
        p.Do("send UI/Survey ChoosEnd");
        p.Do("wait 0.5");
        Assert.False(App.Active("UI/Survey"));
        Assert.Single(PlanController.ThePlan.AreasList);
        Assert.Equal("次卧", Area().AreaNameMesh.text);
        Assert.Equal("4.84㎡", Area().AreaSizeMesh.text);
        Assert.Contains("共 2 条", Probe(PlanController.ThePlan.ChartId));
    }

    [Fact]
    public void LengthsThatCloseNoOutlineAddNoRoom()
    {
        Player p = Plan();
        p.Do("send UI/Survey ToStartAreaByHand 1,2,3");
        Assert.False(App.Active("UI/Survey/Function"));
        p.Do("send UI/Survey ChoosEnd");
        Assert.Empty(PlanController.ThePlan.AreasList);
    }

    [Fact]
    public void RangefinderReadingsAreReadAloudAndBuildARoom()
    {
        Player p = Rangefinder();
        Assert.Equal(UIController.TheUI.BTEnable, App.Get<UISprite>("UI/MainMenu/BTState").color);
        string said = App.Log(() => { Reading(p, "3.5"); p.Do("wait 2"); });
        Assert.Contains("Audio: 3\nAudio: dot\nAudio: 5\n", said);
        Assert.Equal("第1条", App.Text("UI/Survey/Measure/Count"));
        Assert.Equal("3.5米", App.Text("UI/Survey/Measure/Last"));
        p.Do("send UI/Survey DeleteLastLine");
        // The device's dot decimal on a phone whose culture writes a comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Reading(p, "2.25"); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(2.25f, App.Get<SurveyArea>("UI/Survey").SurveyLines[0]);
        p.Do("send UI/Survey DeleteLastLine");
        Assert.Equal("0", App.Text("UI/Survey/Measure/Count"));
        foreach (string m in new[] { "3", "3", "3" }) Reading(p, m);
        p.Do("send UI/Survey ToChartArea");
        Assert.Equal("无法生成区域", App.Notice().Split('|')[0]);
        Reading(p, "3");
        p.Do("send UI/Survey ToChartArea");
        Assert.Equal("(1个结果)", App.Text("UI/Survey/Outlines/Results"));
        p.Do("send UI/Survey BackToSurvey");
        Assert.Equal("第4条", App.Text("UI/Survey/Measure/Count"));
        p.Do("send UI/Survey ToChartArea");
        p.Do("send UI/Survey ToChooseName");
        p.Do("send UI/Survey BackToChooseArea");
        Assert.True(App.Active("UI/Survey/Outlines"));
        p.Do("send UI/Survey ToChooseName");
        p.Do("toggle UI/Survey/Function/Name[5]");
        p.Do("send UI/Survey ChoosEnd");
        p.Do("wait 0.5");
        Assert.Equal("厨房", Area().AreaNameMesh.text);
        Assert.Equal("10.24㎡", Area().AreaSizeMesh.text);
    }

    [Fact]
    public void AReadingWithinTwoSecondsOfTheLastIsDropped()
    {
        Player p = Rangefinder();
        Reading(p, "2");
        Reading(p, "4");
        p.Do("measure 5");
        p.Do("wait 0.2");
        Assert.Equal("第2条", App.Text("UI/Survey/Measure/Count"));
        p.RealTime = true;
        p.Do("wait 2.1");
        p.Do("measure 5");
        p.Do("wait 0.1");
        Assert.Equal("第3条", App.Text("UI/Survey/Measure/Count"));
    }

    [Fact]
    public void ADeviceUnderAnotherNameIsNotConnected()
    {
        BluetoothLEHardwareInterface.DeviceName = "OTHER";
        try
        {
            Player p = Rangefinder(false);
            p.Do("wait 6");
            Assert.Null(App.Asked());
            Assert.Equal("蓝牙未连接|请开启手机蓝牙和测距仪", App.Notice());
            Assert.Equal(UIController.TheUI.BTDiable, App.Get<UISprite>("UI/MainMenu/BTState").color);
        }
        finally { BluetoothLEHardwareInterface.DeviceName = "[DOBIY]"; }
    }

    [Fact]
    public void ReconnectingDropsTheConnectionAndAsksAgain()
    {
        Player p = Rangefinder();
        p.Do("send UI ToConnectDevice");
        // The state is polled every 5 s and each poll that finds the device asks again; the answer
        // is given midway between two polls, so no new question resets it before it is read.
        p.Do("wait 5");
        Assert.Equal("发现测距仪", App.Asked());
        Reading(p, "3");
        Assert.Equal("0", App.Text("UI/Survey/Measure/Count"));
        p.Do("send UI/Ask ChooseYes");
        p.Do("wait 1");
        Reading(p, "3");
        Assert.Equal("第1条", App.Text("UI/Survey/Measure/Count"));
    }

    [Fact]
    public void EndingASurveyAsksFirstAndThenStopsTheReadings()
    {
        Player p = Rangefinder();
        p.Do("send UI/Survey ToEndSurvey");
        Assert.Equal("取消测量", App.Asked());
        p.Do("send UI/Ask ChooseNo");
        p.Do("wait 0.5");
        Assert.True(App.Active("UI/Survey"));
        p.Do("send UI/Survey ToEndSurvey");
        p.Do("send UI/Ask ChooseYes");
        p.Do("wait 0.5");
        Assert.False(App.Active("UI/Survey"));
        Reading(p, "3");
        Assert.Empty(App.Get<SurveyArea>("UI/Survey").SurveyLines);
    }

    [Fact]
    public void TheRoomMenuSelectsCopiesTurnsDeletesAndRenamesARoom()
    {
        Player p = Room("4,2,4,2");
        AreaMenu menu = UIController.TheUI.TheAreaM;
        p.Do("touch 7,5");
        Assert.Null(menu.TargArea);
        p.Do("touch 0,0");
        Assert.Same(Area(), menu.TargArea);
        p.Do("send UI/AreaMenu CopyArea");
        p.Do("wait 0.5");
        Assert.Same(Area(1), menu.TargArea);
        Assert.Equal("客厅", Area(1).AreaNameMesh.text);
        Assert.Equal("9.24㎡", Area(1).AreaSizeMesh.text);
        float wide = Area(1).MaxX() - Area(1).MinX(), deep = Area(1).MaxY() - Area(1).MinY();
        p.Do("send UI/AreaMenu RotArea");
        Assert.Equal(deep, Area(1).MaxX() - Area(1).MinX(), 3);
        Assert.Equal(wide, Area(1).MaxY() - Area(1).MinY(), 3);
        p.Do("send UI/AreaMenu DeleteArea");
        Assert.Equal("删除", App.Asked());
        p.Do("send UI/Ask ChooseYes");
        p.Do("wait 0.5");
        Assert.Single(PlanController.ThePlan.AreasList);
        Assert.Null(menu.TargArea);
        Add(p, "1,1,1,1");
        p.Do("send UI/AreaMenu ToResetAreaName");
        p.Do("toggle UI/AreaName/Name[3]");
        p.Do("send UI/AreaMenu SureToResetAreaName");
        p.Do("wait 0.5");
        Assert.Equal("书房", Area(1).AreaNameMesh.text);
        Assert.False(App.Active("UI/AreaName"));
    }

    [Fact]
    public void ADeleteAnsweredNoAndARenameWithNoChoiceChangeNothing()
    {
        Player p = Room();
        p.Do("send UI/AreaMenu DeleteArea");
        p.Do("send UI/Ask ChooseNo");
        p.Do("wait 0.5");
        Assert.Single(PlanController.ThePlan.AreasList);
        p.Do("send UI/AreaMenu ToResetAreaName");
        p.Do("send UI/AreaMenu SureToResetAreaName");
        Assert.Equal("修改无效", App.Notice().Split('|')[0]);
        Assert.Equal("客厅", Area().AreaNameMesh.text);
    }

    [Fact]
    public void UndoRestoresTheRoomBeforeTheLastEdit()
    {
        Player p = Room();
        p.Do("send UI/AreaMenu ToEditArea");
        p.Do("wait 0.5");
        Assert.True(App.Active("UI/EditArea/Undo"));
        // A door and a window on the bottom wall, then the left wall marked an aisle.
        foreach (string c in new[] { "touch 0,-1.6", "send UI/EditArea AddDoor0ToWall", "send UI/EditArea NoTargThing", "touch 0.9,-1.6", "send UI/EditArea AddWindow0ToWall", "send UI/EditArea NoTargThing", "touch -1.6,0" }) { p.Do(c); p.Do("wait 0.3"); }
        p.Do("send UI/EditArea SetCross");
        Assert.True(Area().AreaWalls[0].IsCross);
        p.Do("send UI/Revoke ToRevoke");
        p.Do("wait 0.5");
        Assert.False(Area().AreaWalls[0].IsCross);
        Assert.Equal("10.24㎡", Area().AreaSizeMesh.text);
        Assert.Equal(new[] { "Door0", "Window0" }, Area().AreaWalls[3].ThingsList.Select(t => t.name));
    }

    [Fact]
    public void UndoNeedsTwoSnapshotsSoTheStateOnEnteringStays()
    {
        Player p = Room();
        p.Do("send UI/AreaMenu ToEditArea");
        p.Do("wait 0.5");
        Assert.False(App.Get<UIButton>("UI/EditArea/Undo").enabled);
        TheWall wall = Area().AreaWalls[0];
        p.Do("send UI/Revoke ToRevoke");
        Assert.Same(wall, Area().AreaWalls[0]);
        Assert.Single(RevokeControl.TheRevokeInfo);
    }

    [Fact]
    public void TheChosenDirectionShowsOnThePlan()
    {
        Player p = Room();
        p.Do("send UI/DirectionPanel ViewThisPanel");
        Assert.True(App.Active("UI/DirectionPanel"));
        p.Do("send UI/DirectionPanel SetDirectin E");
        p.Do("wait 0.6");
        Assert.Equal(90f, Player.Find("UI/DirectionPanel/Compass").transform.localEulerAngles.z, 1);
        p.Do("send UI/DirectionPanel ChooseEnd");
        p.Do("wait 0.5");
        Assert.False(App.Active("UI/DirectionPanel"));
        Assert.Equal("东", App.Text("UI/MainMenu/Direction"));
        Assert.Equal("东", Mesh("World/Compass/Direction"));
    }

    [Fact]
    public void TwoCharacterDirectionsGetASmallerFontAndUnknownOnesFallBackToNorth()
    {
        Player p = App.Open();
        foreach (string d in new[] { "SE", "Q" })
        {
            p.Do("send UI/DirectionPanel ViewThisPanel");
            p.Do("send UI/DirectionPanel SetDirectin " + d);
            p.Do("send UI/DirectionPanel ChooseEnd");
            Assert.Equal(d == "SE" ? "东南" : "北", App.Text("UI/MainMenu/Direction"));
            Assert.Equal(d == "SE" ? 35 : 45, App.Get<UILabel>("UI/MainMenu/Direction").fontSize);
        }
    }

    [Fact]
    public void DimensionLinesShowThePlanAndTheEditedRoomInMillimetres()
    {
        Player p = Add(Room("2,4,2,4"), "2,3,2,3");
        Assert.Equal("8300", Mesh("World/PlanSizes/Lines/UpTotal"));
        Assert.Equal("4200", Mesh("World/PlanSizes/Lines/UpTexts1"));
        p.Do("send UI/AreaMenu ToEditArea");
        p.Do("wait 0.5");
        Assert.False(App.Active("World/PlanSizes/Lines"));
        Assert.Equal("3200", Mesh("World/AreaSizes/Lines/UpTotal"));
        Assert.Equal("2200", Mesh("World/AreaSizes/Lines/LeftTotal"));
    }

    [Fact]
    public void APlanWithoutRoomsHidesItsDimensionLines()
    {
        Player p = Room();
        p.Do("send UI/AreaMenu DeleteArea");
        p.Do("send UI/Ask ChooseYes");
        p.Do("wait 0.5");
        Assert.False(App.Active("World/PlanSizes/Lines"));
    }

    [Fact]
    public void KeyATurnsThePlanButNotItsLabelsUnlessARoomIsSelected()
    {
        Player p = Room();
        p.Do("key A");
        Assert.Equal(0f, Player.Find("World/Plan").transform.localEulerAngles.y, 1);
        p.Do("touch 7,5");
        p.Do("key A");
        Assert.Equal(90f, Player.Find("World/Plan").transform.localEulerAngles.y, 1);
        Assert.Equal(270f, Area().AreaNameMesh.transform.localEulerAngles.y, 1);
        Assert.Equal(270f, Area().AreaSizeMesh.transform.localEulerAngles.y, 1);
    }

    [Fact]
    public void ClickingARulerLengthOpensTheWallWidthPanelWithThatLength()
    {
        Player p = Room("4.2,3.4,4.2,3.4");
        p.Do("send World/Plan/EgArea(Clone) DrawScale");
        Assert.Equal("4.4", Mesh("World/Plan/EgArea(Clone)/ScaleWall[0]/Length"));
        Assert.Equal("3.6", Mesh("World/Plan/EgArea(Clone)/ScaleWall[1]/Length"));
        for (int i = 0; i < 4; i++)
        {
            // Each label lies at the middle of its ruler.
            Transform ruler = Player.Find("World/Plan/EgArea(Clone)/ScaleWall[" + i + "]").transform;
            Vector3 middle = (ruler.FindChild("StartPoint").position + ruler.FindChild("EndPoint").position) / 2;
            Vector3 label = ruler.FindChild("Length").position;
            Assert.Equal(middle.x, label.x, 3);
            Assert.Equal(middle.z, label.z, 3);
        }
        p.Do("send World/Plan/EgArea(Clone)/ScaleWall[1]/Length OnClick");
        p.Do("wait 0.3");
        Assert.True(App.Active("UI/WallWidth/Panel"));
        Assert.Equal("3.6", App.Get<UIInput>("UI/WallWidth/Panel/Input").value);
    }

    [Fact]
    public void StartingARoomIsReportedToAnalytics()
    {
        Player p = null;
        string log = App.Log(() => { p = App.Open(platform: RuntimePlatform.Android); p.Do("send UI/Survey ToStart"); });
        Assert.Contains("Bugly: init", log);
        Assert.Contains("Umeng: resume", log);
        Assert.Contains("Umeng: event NewRoom", log);
        Assert.Equal("10.24㎡", App.Text("UI/Survey/Outlines/Outline[0]/Size"));
        Assert.Equal("Umeng: pause\n", App.Log(() => p.Do("pause")));
        Assert.Equal("Umeng: resume\n", App.Log(() => p.Do("resume")));
        p.Do("send World/Plan BackToMain");
        p.Do("wait 1");
        Assert.Contains("Umeng: kill process", App.Log(() => p.Do("key Escape")));
    }

    [Fact]
    public void ToggleButtonsSwitchTheirToggle()
    {
        // The room-function toggles carry a SetToggle, as every toggle of the scene does.
        Player p = Room();
        p.Do("send UI/AreaMenu ToResetAreaName");
        p.Do("send UI/AreaName/Name[4] SetToggleTrue");
        // NGUI's group rule: the one toggle on in its group is not switched off alone.
        p.Do("send UI/AreaName/Name[4] SetToggleFalse");
        Assert.True(App.Get<UIToggle>("UI/AreaName/Name[4]").value);
        p.Do("send UI/AreaMenu SureToResetAreaName");
        Assert.Equal("餐厅", Area().AreaNameMesh.text);
    }
}
