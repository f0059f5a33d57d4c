using System.Windows;

namespace prj.obterix.cn;

/// <summary>
/// App.xaml 的交互逻辑
/// </summary>
public partial class App : Application
{
}
