using System;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace prj.obterix.cn;

/// <summary>
/// 通用工具：窗口、控件、拖动、截屏区域、按键、声音（依赖WPF的部分）
/// </summary>
public static partial class uu
{
    private static Window _window = null!;
    private static Cfg _cfg = new();
    private static Button _btnStart = null!;
    private static object _btnStartText = "";

    /// <summary>
    /// 初始化：窗口、参数、日志输出（可为 null）
    /// </summary>
    public static void init(Window window, Cfg cfg, Action<string>? logSink)
    {
        _window = window;
        _cfg = cfg;
        _logSink = logSink;
    }

    #region 坐标
    /// <summary>
    /// 点集合转为字符串，PointCollection.Parse 可读回
    /// </summary>
    public static string getPointCollStr(PointCollection pc)
    {
        return pc.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 平移点集合
    /// </summary>
    public static void offsetPointCollection(PointCollection pc, double dx, double dy)
    {
        for (int i = 0; i < pc.Count; i++)
        {
            pc[i] = new Point(pc[i].X + dx, pc[i].Y + dy);
        }
    }

    /// <summary>
    /// 控件在Canvas中的位置 "left,top"
    /// </summary>
    public static string getCanvasPos(UIElement e)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Canvas.GetLeft(e), Canvas.GetTop(e));
    }

    /// <summary>
    /// 设置控件在Canvas中的位置 "left,top"
    /// </summary>
    public static void setCanvasPos(UIElement e, string pos)
    {
        string[] a = pos.Split(',');
        setCanvasPos(e, double.Parse(a[0], CultureInfo.InvariantCulture), double.Parse(a[1], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// 设置控件在Canvas中的位置
    /// </summary>
    public static void setCanvasPos(UIElement e, double left, double top)
    {
        Canvas.SetLeft(e, left);
        Canvas.SetTop(e, top);
    }
    #endregion

    #region 拖动
    /// <summary>
    /// 按住拖动控件（在Canvas中）
    /// </summary>
    public static void handle_canvasDragFxElem(FrameworkElement elem)
    {
        handle_drag(elem, (dx, dy) => setCanvasPos(elem, Canvas.GetLeft(elem) + dx, Canvas.GetTop(elem) + dy));
    }

    /// <summary>
    /// 按住拖动图形，onMove 收到每次鼠标移动的距离
    /// </summary>
    public static void handle_canvasDragShape(Shape shape, Action<double, double> onMove)
    {
        handle_drag(shape, onMove);
    }

    /// <summary>
    /// 按下时捕获鼠标，移动时回调移动距离，松开时释放
    /// </summary>
    private static void handle_drag(UIElement elem, Action<double, double> onMove)
    {
        Point last = default;
        elem.MouseLeftButtonDown += (_, e) =>
        {
            last = e.GetPosition(_window);
            elem.CaptureMouse();
            e.Handled = true;
        };
        elem.MouseMove += (_, e) =>
        {
            if (!elem.IsMouseCaptured)
            { return; }
            Point p = e.GetPosition(_window);
            onMove(p.X - last.X, p.Y - last.Y);
            last = p;
        };
        elem.MouseLeftButtonUp += (_, _) => elem.ReleaseMouseCapture();
    }
    #endregion

    /// <summary>
    /// 截屏区域：多边形的外框，换算为屏幕物理像素
    /// </summary>
    public static void initSnapInfo(Polygon polygon, ref System.Drawing.Rectangle rc)
    {
        double minX = polygon.Points.Min(p => p.X), minY = polygon.Points.Min(p => p.Y);
        double maxX = polygon.Points.Max(p => p.X), maxY = polygon.Points.Max(p => p.Y);
        DpiScale dpi = VisualTreeHelper.GetDpi(_window);
        double sx = _cfg.IsUseDpi ? dpi.DpiScaleX : 1;
        double sy = _cfg.IsUseDpi ? dpi.DpiScaleY : 1;
        // PointToScreen 已是物理像素，不再缩放
        Point origin = _window.PointToScreen(new Point(0, 0));
        rc = new System.Drawing.Rectangle(
            (int)Math.Round(origin.X + minX * sx), (int)Math.Round(origin.Y + minY * sy),
            (int)Math.Round((maxX - minX) * sx), (int)Math.Round((maxY - minY) * sy));
    }

    #region 任务
    /// <summary>
    /// 记录开始按钮
    /// </summary>
    public static void initJobCtls(Button btnStart)
    {
        _btnStart = btnStart;
        _btnStartText = btnStart.Content;
    }

    /// <summary>
    /// 标记任务运行，按钮显示“停止”
    /// </summary>
    public static void job_markRunning()
    {
        _jobCancel = false;
        _jobRunning = true;
        _btnStart.Content = "停止";
    }

    /// <summary>
    /// 标记任务停止，按钮恢复原文字
    /// </summary>
    public static void job_markStopped()
    {
        _jobRunning = false;
        _btnStart.Content = _btnStartText;
    }

    /// <summary>
    /// 在窗口的UI线程执行
    /// </summary>
    public static void job_ui(Action action)
    {
        _window.Dispatcher.Invoke(action);
    }
    #endregion

    /// <summary>
    /// 模拟按键（SendKeys 语法，如 "{ENTER}"）
    /// </summary>
    public static void keydown(string keys)
    {
        System.Windows.Forms.SendKeys.SendWait(keys);
    }

    /// <summary>
    /// 播放程序目录下的 wav 文件
    /// </summary>
    public static void playSound(string file)
    {
        new SoundPlayer(System.IO.Path.Combine(AppContext.BaseDirectory, file)).Play();
    }
}
