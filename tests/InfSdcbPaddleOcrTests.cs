using System;
using System.Drawing;
using System.Threading.Tasks;
using Xunit;

namespace prj.obterix.cn;

public class InfSdcbPaddleOcrTests
{
    [Fact]
    public async Task readsTheNumberDrawnOnABitmap()
    {
        using var bmp = new Bitmap(240, 60);
        using (var g = Graphics.FromImage(bmp))
        using (var font = new Font(FontFamily.GenericSansSerif, 28))
        {
            g.Clear(Color.White);
            g.DrawString("1,234", font, Brushes.Black, 10, 5);
        }
        var engine = new InfSdcbPaddleOcr();
        await engine.initEngineAsync("AUTO");

        Assert.Equal(1234, uu.getInt(engine.ocr(bmp)));
    }

    [Fact]
    public void ocrBeforeTheModelsAreLoadedThrows()
    {
        using var bmp = new Bitmap(10, 10);
        Assert.Throws<InvalidOperationException>(() => new InfSdcbPaddleOcr().ocr(bmp));
    }
}
