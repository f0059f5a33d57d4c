using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Point = System.Windows.Point;

namespace prj.obterix.cn;

/// <summary>
///     MainWindow.xaml 的交互逻辑
/// </summary>
public partial class MainWindow : Window
    {
    private InfSdcbPaddleOcr _engine;
    private bool _isWavAlert;
    private PointCollection _pc1 = new();
    private List<Thumb> _listThumb = new();
    private Rectangle _si = default;
    private const int _r_thumb = 8;
    private int _lastData;
    public MainWindow()
    {
        InitializeComponent();
        uu.init(this, new uu.Cfg { IsUseDpi = true }, null);
        initData();
        uu.initJobCtls(btnStart);
        this.polygon1.Points = this._pc1;
        this._uiStatus = tagUIStatus.Design;
        Loaded += async (_, e) =>
        {
            uu.handle_canvasDragFxElem(this.panel1);
            // Dragging the region moves all points, but handle_shape_move ignores it outside
            // Design mode.
            uu.handle_canvasDragShape(this.polygon1, (shift_x, shift_y) => this.handle_shape_move(this._pc1, shift_x, shift_y));
            this.updatePostionBoxes();

            _engine = new InfSdcbPaddleOcr();
            await _engine.initEngineAsync("AUTO");
        };

        //close
        Closing += (_, _) =>
       {
           //停止后台任务
           if (uu.jobChkIsRunning)
           {
               // The short wait gives the job a chance to stop before the config values are saved.
               uu.job_cancel();
               uu.sleep(500);
           }
           //记录坐标
           uu.saveConfigStr("pc_area", uu.getPointCollStr(_pc1));
           //记录位置
           uu.saveConfigStr("position_panel", uu.getCanvasPos(panel1));
           uu.saveConfigB("isWavAlert", chkIsWaveAlert.IsChecked.GetValueOrDefault());
       };
    }


    /// <summary>
    /// 任务
    /// </summary>
    /// <returns></returns>
    private async Task job1()
    {
        //开始缓冲
        await uu.job_delay(500);
        // Starting at 0, a first reading can only raise an alert if it is negative.
        _lastData = 0;


        while (uu.jobChkIsRunning)
        {
            await uu.job_delay(1000);
            //截取屏幕 
            using Bitmap? bmp = uu.snapScr(this._si);
            // A failed capture ends the monitoring loop.
            if (bmp == null)
            { break; }

            try
            {
                string d = _engine.ocr(bmp);
                int data = uu.getInt(d);
                // Any drop ends the loop. The 3-second delay comes before the state returns to
                // Design.
                if (data < _lastData)
                {
                    uu.job_ui(() =>
                    {
                        this.setUIStatus(tagUIStatus.Alert);
                    });
                    await uu.job_delay(3000);
                    break;
                }

                _lastData = data;
            }
            catch (Exception ex)
            {
                log1("异常：" + ex.Message + ex.StackTrace);
            }
        }

    }

    private void log1(string s1)
    {
        uu.job_log(s1);
    }
    /// <summary>
    /// 更新坐标
    /// </summary>
    private void updatePostionBoxes()
    {
        // Count - 1 skips the closing point. Even indices 0 and 2 map to thumbs 0 and 1
        // through i / 2.
        for (int i = 0; i < _pc1.Count - 1; i++)
        {
            if (i % 2 == 0)
            {
                var thumb = this._listThumb[i / 2];
                Point p = this._pc1[i];
                // The offset of _r_thumb (half the 16-pixel thumb size) centres the thumb on the
                // corner.
                uu.setCanvasPos(thumb, p.X - _r_thumb, p.Y - _r_thumb);
            }
        }
    }
    private void initData()
    {
        //瞄准镜方块
        string s1 = uu.getConfigStr("position_panel");
        if (s1.Length < 1)
        {
            // With no saved position, the panel starts at the canvas origin.
            s1 = "0,0";
        }
        uu.setCanvasPos(this.panel1, s1);

        //区域坐标点
        this._pc1 = PointCollection.Parse(uu.getConfigStr("pc_area"));

        //点线区域
        foreach (var item in canvas1.Children)
        {
            if (item is Thumb thumb)
            {
                this._listThumb.Add(thumb);
            }
        }

        this.chkIsWaveAlert.IsChecked = uu.getConfigB("isWavAlert");
    }

    private void OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        Thumb ctrl = sender as Thumb;
        double left = uu.getDouble(ctrl.GetValue(Canvas.LeftProperty)) + e.HorizontalChange;
        double top = uu.getDouble(ctrl.GetValue(Canvas.TopProperty)) + e.VerticalChange;
        ctrl.SetValue(Canvas.LeftProperty, left);
        ctrl.SetValue(Canvas.TopProperty, top);
        // The thumb's top-left is offset by _r_thumb, so the corner point sits at the thumb's
        // centre.
        int bi = this.getBoxIndex(ctrl);
        Point p0 = _pc1[bi];
        p0.X = left + _r_thumb;
        p0.Y = top + _r_thumb;
        _pc1[bi] = p0;

        var p1a = this._pc1[0];
        var p2a = this._pc1[1];
        var p3a = this._pc1[2];
        // Indices 0 and 2 are opposite corners moved by the thumbs. 1 and 3 are rebuilt from them
        // so the region stays an axis-aligned rectangle. For example, with 0=(10,20) and
        // 2=(110,70), point 1 becomes (110,20) and point 3 becomes (10,70).
        var p4a = this._pc1[3];

        p2a.X = p3a.X;
        p2a.Y = p1a.Y;

        p4a.X = p1a.X;
        p4a.Y = p3a.Y;

        this._pc1[1] = p2a;
        this._pc1[3] = p4a;

        polygon1.Points[0] = this._pc1[0];
        polygon1.Points[1] = this._pc1[1];
        polygon1.Points[2] = this._pc1[2];
        polygon1.Points[3] = this._pc1[3];
        // Index 4 repeats index 0 to close the outline, so the saved point list needs at least
        // five points or these writes go out of range.
        polygon1.Points[4] = this._pc1[0];
    }

    /// <summary>
    /// 获取点的数组索引
    /// </summary>
    /// <param name="o1"></param>
    /// <returns></returns>
    private int getBoxIndex(Thumb o1)
    {
        // Any thumb other than the first is treated as the corner at index 2.
        if (o1 == this._listThumb[0])
        {
            return 0;
        }
        else
        {
            return 2;
        }
    }

    /// <summary>
    /// 处理按住区域平移
    /// </summary>
    private void handle_shape_move(PointCollection pc1, double shift_x, double shift_y)
    {
        // Moving the region is ignored while monitoring, so the capture area stays fixed.
        if (this._uiStatus != tagUIStatus.Design)
        { return; }
        uu.offsetPointCollection(pc1, shift_x, shift_y);

        updatePostionBoxes();
    }

    #region 基础 按钮
    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private async void btnStart_Click(object sender, RoutedEventArgs e)
    {
        if (uu.jobChkIsRunning)
        {
            log1("用户点击了停止");
            uu.job_cancel();
        }
        else
        {
            log1("用户点击了开始按钮。开始监控");
            this._isWavAlert = this.chkIsWaveAlert.IsChecked.Value;
            // The capture rectangle is taken once, at start, from the polygon's current position.
            uu.initSnapInfo(this.polygon1, ref this._si);
            this.setUIStatus(tagUIStatus.Running);
            uu.job_markRunning();
            await this.job1();
            uu.job_markStopped();
            this.setUIStatus(tagUIStatus.Design);
        }
    }
    #endregion

    #region 状态机
    /// <summary>
    ///     UI运行状态
    /// </summary>
    private tagUIStatus _uiStatus = tagUIStatus.Design;

    private void setUIStatus(tagUIStatus uiStatus)
    {
        // Repeating the same state does nothing, so an alert is not fired twice.
        if (_uiStatus == uiStatus)
        { return; }

        _uiStatus = uiStatus;
        enableDesignMode(this._uiStatus == tagUIStatus.Design);
        switch (this._uiStatus)
        {
            case tagUIStatus.Design:
                this.polygon1.Visibility = Visibility.Visible;
                break;
            case tagUIStatus.Running:
                this.polygon1.Visibility = Visibility.Hidden;
                break;
            case tagUIStatus.Alert:
                alertStart();
                ani_start();
                break;
        }
    }

    /// <summary>
    /// 报警需要处理的操作，如发声
    /// </summary>
    private void alertStart()
    {
        uu.keydown("{ENTER}");
        if (_isWavAlert)
        {
            uu.playSound("alert.wav");
        }
    }

    /// <summary>
    ///     控件闪动动画
    /// </summary>
    private void ani_start()
    {
        this.polygon1.Visibility = Visibility.Visible;
        var resource = this.FindResource("sbPolygon1") as Storyboard;
        resource.Begin();
    }
    #endregion

    #region 设计模式

    /// <summary>
    ///     是否启用可视化编程模式
    /// </summary>
    /// <param name="bEnable"></param>
    private void enableDesignMode(bool bEnable = true)
    {
        var visibility = bEnable ? Visibility.Visible : Visibility.Hidden;
        foreach (Thumb p in this._listThumb)
        {
            p.Visibility = visibility;
        }
    }

    #endregion

    /// <summary>
    /// 动画：区域闪动完成
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void sbPolygon1_Complete(object sender, EventArgs e)
    {
        if (this._uiStatus == tagUIStatus.Design)
        {
            this.polygon1.Visibility = Visibility.Visible;
        }
        else
        {
            this.polygon1.Visibility = Visibility.Hidden;
            // After the flash finishes outside Design mode, the state goes back to Running and the
            // polygon is hidden again.
            this.setUIStatus(tagUIStatus.Running);
        }

    }
    /// <summary>
    /// UI状态
    /// </summary>
    private enum tagUIStatus
    {
        Design = 0, //设计
        Running = 1,//运行
        Alert = 2,//报警
    }
}
