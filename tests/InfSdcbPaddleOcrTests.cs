using System;
using System.Drawing;
using System.Threading.Tasks;
using Xunit;

namespace prj.obterix.cn;

public class InfSdcbPaddleOcrTests
{
    [Theory]
    [InlineData("1,234", 1234)]
    [InlineData("-56", -56)]
    public async Task readsTheNumberDrawnOnABitmap(string text, int expected)
    {
        using var bmp = new Bitmap(240, 60);
        using (var g = Graphics.FromImage(bmp))
        using (var font = new Font(FontFamily.GenericSansSerif, 28))
        {
            g.Clear(Color.White);
            g.DrawString(text, font, Brushes.Black, 10, 5);
        }
        var engine = new InfSdcbPaddleOcr();
        await engine.initEngineAsync("AUTO");

        Assert.Equal(expected, uu.getInt(engine.ocr(bmp)));
    }

    [Fact]
    public void ocrBeforeTheModelsAreLoadedThrows()
    {
        using var bmp = new Bitmap(10, 10);
        Assert.Throws<InvalidOperationException>(() => new InfSdcbPaddleOcr().ocr(bmp));
    }
}
