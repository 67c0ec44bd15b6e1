/*
 * Drives the chart web service end to end: uploads twelve charts for a fresh user, checks paging,
 * overwrites one by reusing its id, then removes it and expects a second removal and a lookup to
 * fail.
 */
using System;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// The plan argument comes back as currentData and the "北" argument as originalData.
    /// </summary>
    static UploadChartDataResult Upload(string chartId, string userId, string name, string plan)
    {
        return WebService.uploadChart(chartId, userId, name, "memo", "9", "0", "1", "0", "0", "0", "0", "0", "0", "0", "0", "北", plan, new byte[] { 1, 2, 3 }, "addr");
    }

    [Fact]
    public void ChartsAreUploadedListedByPageFetchedAndRemoved()
    {
        App.StartServer();
        // A fresh GUID keeps the counts clear of records from earlier runs.
        string user = Guid.NewGuid().ToString("N");
        for (int i = 0; i < 12; i++) Assert.True(Upload("c" + user + i, user, "户型" + i, "{\"AreasList\":[]}").succeed);
        // Twelve records at ten per page give pages of 10 and 2, with the last upload listed
        // first.
        GetChartsResult first = WebService.getCharts(user, "1", "10");
        Assert.Equal(2, first.pageCount);
        Assert.Equal(12, first.recordCount);
        Assert.Equal("户型11", first.data[0].name);
        GetChartsResult second = WebService.getCharts(user, "2", "10");
        Assert.Equal(2, second.data.Length);

        // Reusing chart 0's id replaces that record, so the removal below leaves 11 rather than
        // 12.
        Assert.True(Upload("c" + user + "0", user, "户型零", "{\"AreasList\":[\"客厅\"]}").succeed);
        GetChartResult got = WebService.getChart("c" + user + "0");
        Assert.Equal("户型零", got.data.name);
        Assert.Equal("{\"AreasList\":[\"客厅\"]}", got.data.currentData);
        Assert.Equal("北", got.data.originalData);

        Assert.True(WebService.removeChart("c" + user + "0").succeed);
        Assert.Equal(11, WebService.getCharts(user, "1", "10").recordCount);
        RemoveChartResult again = WebService.removeChart("c" + user + "0");
        Assert.False(again.succeed);
        GetChartResult unknown = WebService.getChart("c" + user + "0");
        Assert.False(unknown.succeed);
        Assert.Contains("操作失败", unknown.msg.Split('|')[1]);
    }
}
