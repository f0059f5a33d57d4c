using System;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace prj.obterix.cn;

/// <summary>
/// 通用工具：配置、数字、截屏、任务状态、延时、日志（不依赖WPF的部分）
/// </summary>
public static partial class uu
{
    /// <summary>
    /// 初始化参数
    /// </summary>
    public class Cfg
    {
        /// <summary>
        /// 截屏时是否按窗口DPI缩放
        /// </summary>
        public bool IsUseDpi { get; set; }
    }

    private static Action<string>? _logSink;
    private static volatile bool _jobRunning;
    private static volatile bool _jobCancel;

    #region 配置
    /// <summary>
    /// 读取配置字符串，从未保存过时为 ""
    /// </summary>
    public static string getConfigStr(string key)
    {
        return ConfigurationManager.AppSettings[key] ?? "";
    }

    /// <summary>
    /// 保存配置字符串，立即可读回
    /// </summary>
    public static void saveConfigStr(string key, string value)
    {
        var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        var settings = config.AppSettings.Settings;
        if (settings[key] == null)
        {
            settings.Add(key, value);
        }
        else
        {
            settings[key].Value = value;
        }
        config.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
    }

    /// <summary>
    /// 读取配置布尔值，从未保存过时为 false
    /// </summary>
    public static bool getConfigB(string key)
    {
        return bool.TryParse(getConfigStr(key), out bool b) && b;
    }

    /// <summary>
    /// 保存配置布尔值
    /// </summary>
    public static void saveConfigB(string key, bool value)
    {
        saveConfigStr(key, value.ToString());
    }
    #endregion

    #region 数字
    /// <summary>
    /// 取文本中的整数（可带负号，去掉千位分隔符","），没有数字时抛出 FormatException
    /// </summary>
    public static int getInt(string s)
    {
        Match m = Regex.Match(s.Replace(",", ""), @"-?\d+");
        if (!m.Success)
        {
            throw new FormatException("文本中没有数字：" + s);
        }
        return int.Parse(m.Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 转为 double
    /// </summary>
    public static double getDouble(object o)
    {
        return Convert.ToDouble(o, CultureInfo.InvariantCulture);
    }
    #endregion

    /// <summary>
    /// 截取屏幕区域，不能截取时为 null
    /// </summary>
    public static Bitmap? snapScr(Rectangle rc)
    {
        Bitmap? bmp = null;
        try
        {
            bmp = new Bitmap(rc.Width, rc.Height);
            using (var g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(rc.Location, System.Drawing.Point.Empty, rc.Size);
            }
            return bmp;
        }
        catch (Exception)
        {
            bmp?.Dispose();
            return null;
        }
    }

    #region 任务
    /// <summary>
    /// 任务正在运行且未取消
    /// </summary>
    public static bool jobChkIsRunning => _jobRunning && !_jobCancel;

    /// <summary>
    /// 取消任务
    /// </summary>
    public static void job_cancel()
    {
        _jobCancel = true;
    }

    /// <summary>
    /// 异步延时，不抛出异常
    /// </summary>
    public static async Task job_delay(int ms)
    {
        try
        {
            await Task.Delay(ms);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 阻塞延时
    /// </summary>
    public static void sleep(int ms)
    {
        Thread.Sleep(ms);
    }

    /// <summary>
    /// 写日志：程序目录下 log.txt，带时间
    /// </summary>
    public static void job_log(string s)
    {
        string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + s;
        File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "log.txt"), line + Environment.NewLine);
        _logSink?.Invoke(line);
    }
    #endregion
}
