using System;
using System.Drawing;
using Xunit;

namespace prj.obterix.cn;

public class uuTests
{
    [Fact]
    public void savedSettingsReadBackAndUnsavedKeysAreEmpty()
    {
        string key = "test_" + Guid.NewGuid().ToString("N");
        Assert.Equal("", uu.getConfigStr(key));
        Assert.False(uu.getConfigB(key));

        uu.saveConfigStr(key, "100,100 300,100");
        Assert.Equal("100,100 300,100", uu.getConfigStr(key));
        uu.saveConfigB(key, true);
        Assert.True(uu.getConfigB(key));
    }

    [Fact]
    public void getIntReadsTheNumberAndThrowsWithoutOne()
    {
        Assert.Equal(1234, uu.getInt("1,234"));
        Assert.Equal(-56, uu.getInt("-56"));
        Assert.Throws<FormatException>(() => uu.getInt("abc"));
    }

    [Fact]
    public void snapScrOfAnEmptyAreaIsNull()
    {
        Assert.Null(uu.snapScr(new Rectangle(10, 10, 0, 0)));
    }
}
