using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PlopCiv
{
  /// <summary>
  /// One commodity in the main window: its icon and its amount, with an explanation as tooltip.
  /// </summary>
  public partial class CommodityUc : UserControl
  {
    public CommodityUc()
    {
      InitializeComponent();
    }

    /// <summary>
    /// aPath is a program resource, e.g. "Images/woodIcon.png".
    /// </summary>
    public void SetIcon(string aPath)
    {
      iconImg.Source = new BitmapImage(new Uri("pack://application:,,,/" + aPath));
    }

    public void SetAmount(string aAmount, string aTip)
    {
      amountLbl.Content = aAmount;
      ToolTip = aTip;
    }
  }
}
