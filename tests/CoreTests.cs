using System.Collections;
using UnityEngine;
using Xunit;

public class CoreTests
{
    [Fact]
    public void FourEqualWallsGiveOneSquareAndThreeWallsOfUnequalLengthsNone()
    {
        SC.ChartGenerator generator = new SC.ChartGenerator();
        ArrayList shapes = generator.getPoints(new float[] { 3, 3, 3, 3 });
        Assert.Single(shapes);
        ArrayList square = (ArrayList)shapes[0];
        // Four corners and the trailing area point.
        Assert.Equal(5, square.Count);
        Assert.Equal(9f, Mathf.Abs(((SC.Point)square[4]).x), 3);
        Assert.Empty(generator.getPoints(new float[] { 1, 2, 3 }));
    }

    [Fact]
    public void LzmaRoundTripKeepsChineseText()
    {
        string text = "{\"AreaName\":\"主卧\",\"note\":\"户型一 测试\"}";
        string packed = WebService.lzma(text);
        Assert.NotEqual(text, packed);
        Assert.Equal(text, WebService.unlzma(packed));
    }

    [Fact]
    public void GoodFloatPadsToTwoDecimals()
    {
        DataManager data = new GameObject("Data").AddComponent<DataManager>();
        Assert.Equal("0.05", data.GoodFloat(0.05f));
        Assert.Equal("0.50", data.GoodFloat(0.5f));
        Assert.Equal("9.00", data.GoodFloat(9f));
    }
}
