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
        p.Do("send World/Plan SavePlne");
        p.Do("wait 1");
        Assert.Equal("保存成功", App.Notice().Split('|')[0]);
        p.Do("send World/Plan BackToMain");
        p.Do("wait 1");
        Assert.StartsWith("户型一", App.Text("UI/ChartList/Chart[0]/Name"));
    }
}
