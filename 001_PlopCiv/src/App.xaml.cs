using System.Windows;

namespace PlopCiv
{
  /// <summary>
  /// The program's start: App.xaml opens MainWindow. App.xaml loads no markup of its own, so
  /// StartupUri is taken from the program's root, where MainWindow.xaml lies under src/.
  /// </summary>
  public partial class App : Application
  {
  }
}
