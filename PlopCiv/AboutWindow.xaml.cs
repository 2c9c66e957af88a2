using System.Windows;

namespace PlopCiv
{
  /// <summary>
  /// Help > About. OK (a cancel button) closes the dialog by itself.
  /// </summary>
  public partial class AboutWindow : Window
  {
    public AboutWindow()
    {
      InitializeComponent();
    }
  }
}
