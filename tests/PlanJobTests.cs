using UnityEngine;
using Xunit;

public class PlanJobTests
{
    [Fact]
    public void NewPlanWithARoomIsSavedAndListed()
    {
        Player p = App.Open();
        p.Do("send UI/ChartList CreatChart");
        Assert.StartsWith("户型一 (", App.Text("UI/MainMenu/PlanName"));
        p.Do("send UI/Survey ToStartAreaByHand 3,3,3,3");
        p.Do("toggle UI/Survey/Function/Name[1]");
        p.Do("send UI/Survey ChoosEnd");
        Assert.Single(PlanController.ThePlan.AreasList);
        Assert.Equal("主卧", PlanController.ThePlan.AreasList[0].AreaNameMesh.text);
        Assert.Equal("总面积：10.24㎡", App.Get<TextMesh>("World/TotalArea").text);
        p.Do("send World/Plan SavePlne");
        p.Do("wait 1");
        Assert.Equal("保存成功", App.Notice().Split('|')[0]);
        p.Do("send World/Plan BackToMain");
        p.Do("wait 1");
        Assert.StartsWith("户型一", App.Text("UI/ChartList/Chart[0]/Name"));
    }
}

public class ExportAndRuleTests
{
    [Fact]
    public void PlanPictureIsExportedAsJpeg()
    {
        Player p = App.Open();
        p.Do("send UI/ChartList CreatChart");
        p.Do("send UI/Survey ToStartAreaByHand 3,3,3,3");
        p.Do("send UI/Survey ChoosEnd");
        p.Do("send World/Plan SavePlanPic");
        p.Do("wait 1");
        Assert.Equal("导出成功", App.Notice().Split('|')[0]);
        string[] files = System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.persistentDataPath, "StarChartPictures"), "*.jpg");
        byte[] jpg = System.IO.File.ReadAllBytes(Assert.Single(files));
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpg[0], jpg[1] });
    }

    [Fact]
    public void EmptyPlanIsNeitherSavedNorExported()
    {
        Player p = App.Open();
        p.Do("send UI/ChartList CreatChart");
        p.Do("send World/Plan SavePlne");
        Assert.Equal("当前无数据|不能保存空的户型。", App.Notice());
        p.Do("send World/Plan SavePlanPic");
        Assert.Equal("当前无数据|不能导出空的户型图。", App.Notice());
        // A room function is only changed once one is chosen.
        p.Do("send UI/Survey ToStartAreaByHand 3,3,3,3");
        p.Do("send UI/Survey ChoosEnd");
        p.Do("send UI/AreaMenu ToResetAreaName");
        p.Do("send UI/AreaMenu SureToResetAreaName");
        Assert.StartsWith("修改无效|", App.Notice());
    }

    [Fact]
    public void ChartGeneratorKeepsOnlyClosedOutlinesOfSomeSize()
    {
        // The end may miss the start by up to 0.4.
        Assert.Single(new SC.ChartGenerator().getPoints(new float[] { 3, 3, 3, 3.3f }));
        Assert.Empty(new SC.ChartGenerator().getPoints(new float[] { 3, 3, 3, 3.5f }));
        // Outlines of 0.1 square metres or less are dropped.
        Assert.Empty(new SC.ChartGenerator().getPoints(new float[] { 0.3f, 0.3f, 0.3f, 0.3f }));
        // An L-shaped room is read one way only, turning clockwise.
        System.Collections.ArrayList shape = (System.Collections.ArrayList)Assert.Single(new SC.ChartGenerator().getPoints(new float[] { 4, 2, 2, 2, 2, 4 }));
        Assert.Equal(12f, ((SC.Point)shape[shape.Count - 1]).x, 3);
    }

    [Fact]
    public void PlanJsonRebuildsRoomsWallsAndDoors()
    {
        Player p = App.Open();
        p.Do("send UI/ChartList CreatChart");
        p.Do("send UI/Survey ToStartAreaByHand 4,3,4,3");
        p.Do("send UI/Survey ChoosEnd");
        PlanController plan = PlanController.ThePlan;
        plan.AreasList[0].AreaWalls[1].AddDoor0();
        plan.AreasList[0].AreaWalls[2].IsCross = true;
        string json = PlanSL.ToSavePlan(plan);
        plan.ClearAreas();
        p.Do("wait 0.1");
        PlanSL.BuildAreaFromJson(json, plan);
        p.Do("wait 0.1");
        TheArea room = Assert.Single(plan.AreasList);
        Assert.Equal(4, room.CenterPoints.Count);
        Assert.Equal("Door0", Assert.Single(room.AreaWalls[1].ThingsList).name);
        Assert.True(room.AreaWalls[2].IsCross);
        Assert.Equal(json, PlanSL.ToSavePlan(plan));
    }

    [Fact]
    public void SizeViewRoundsToTensAndMergesCloseTicks()
    {
        Player p = App.Open();
        SizeView sizes = App.Get<SizeView>("World/PlanSizes");
        Assert.Equal("1230", sizes.BetterFloatView(1234.6f));
        Assert.Equal("1240", sizes.BetterFloatView(1236f));
        p.Do("send UI/ChartList CreatChart");
        // The second room is put 0.9 right of the first: its near tick on the top side is merged.
        p.Do("send UI/Survey ToStartAreaByHand 3,3,3,3");
        p.Do("send UI/Survey ChoosEnd");
        p.Do("send UI/Survey ToStartAreaByHand 3,3,3,3");
        p.Do("send UI/Survey ChoosEnd");
        p.Do("wait 0.5");
        Assert.Equal("7300", App.Get<TextMesh>("World/PlanSizes/Lines/UpTotal").text);
        Assert.Equal(3 * 3, App.Get<LineRenderer>("World/PlanSizes/Lines/Up").numPositions);
        Assert.Equal("4100", App.Get<TextMesh>("World/PlanSizes/Lines/UpTexts2").text);
    }
}
