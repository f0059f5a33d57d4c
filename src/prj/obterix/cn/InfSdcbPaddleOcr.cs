using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using RapidOcrNet;
using SkiaSharp;

namespace prj.obterix.cn;

/// <summary>
/// OCR引擎：由 RapidOcrNet 运行 PaddleOCR 的 PP-OCRv5 模型（程序目录下 models/v5）
/// </summary>
public class InfSdcbPaddleOcr
{
    private RapidOcr? _ocr;

    /// <summary>
    /// 在后台线程加载模型；device 为 "AUTO" 时由运行时选择设备
    /// </summary>
    public async Task initEngineAsync(string device)
    {
        string dir = AppContext.BaseDirectory;
        RapidOcrModelSet v5 = RapidOcrModelSet.PPOCRv5Latin;
        RapidOcrModelSet models = v5 with
        {
            DetModelPath = Path.Combine(dir, v5.DetModelPath),
            ClsModelPath = Path.Combine(dir, v5.ClsModelPath),
            RecModelPath = Path.Combine(dir, v5.RecModelPath),
            KeysPath = Path.Combine(dir, v5.KeysPath),
        };
        this._ocr = await Task.Run(() =>
        {
            var ocr = new RapidOcr();
            ocr.InitModels(models);
            return ocr;
        });
    }

    /// <summary>
    /// 识别图片中的文字；模型未加载时抛出异常
    /// </summary>
    public string ocr(Bitmap bmp)
    {
        if (this._ocr == null)
        {
            throw new InvalidOperationException("OCR模型尚未加载");
        }
        using var ms = new MemoryStream();
        bmp.Save(ms, ImageFormat.Png);
        using SKBitmap skBmp = SKBitmap.Decode(ms.ToArray());
        return this._ocr.Detect(skBmp, RapidOcrOptions.Default).StrRes;
    }
}
