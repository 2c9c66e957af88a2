/*
 * Shows one industry as a clickable WPF tile: the constructor splits an identity string into type,
 * subtype and level, draws that square's bitmap on clear terrain beside two text lines, and grid
 * mouse-up events are passed on to subscribers. SetPriority stores a priority and colors the
 * background through GetPriorityBrush.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PlopLib;

namespace PlopCiv {
	public partial class SelectPopUc : UserControl {
		public string mIdentity;
		public int mPriority;

		public delegate void LeftButtonUpHandler(object sender, MouseButtonEventArgs e);
		public event LeftButtonUpHandler OnLeftButtonUp;

		public SelectPopUc() {
			this.InitializeComponent();
		}

		public SelectPopUc(string aIdentity, int aPriority, string aLine1, string aLine2) {
			this.InitializeComponent();
			mIdentity = aIdentity;
			string iIndType, iSubType;
			int iSquareNumber, iLevel;
			Industry.FromIdentityString(aIdentity, out iIndType, out iSubType, out iSquareNumber, out iLevel);
			// Only the priority value is stored here; the background keeps its default color until
			// SetPriority is called.
			mPriority = aPriority;
			// A null line is shown as an empty label.
			Line1.Content = aLine1 ?? "";
			Line2.Content = aLine2 ?? "";

			double iOpacity;
			BitmapImage iBitmap = Square.GetSquareBitmap(Terrain.TerrainType.CLEAR, iIndType, iSubType, iLevel, 40, "image1", out iOpacity);
			Img.Source = iBitmap;
		}

		private void Grid_MouseUp(object sender, MouseButtonEventArgs e) {
			// With no subscribers the event is skipped.
			OnLeftButtonUp?.Invoke(this, e);
		}

		public void SetPriority(int aPriority) {
			mPriority = aPriority;
			this.Background = GetPriorityBrush(aPriority);
		}

		public static Brush GetPriorityBrush(int aPriority) {
			switch (aPriority) {
				case Industry.PRIORITY_NORMAL: return Brushes.PaleGoldenrod;
				case Industry.PRIORITY_LOW: return Brushes.LightGray;
				case Industry.PRIORITY_OPTIMUM: return Brushes.PaleGreen;
				// Any value other than the three named constants falls through to this color.
				default: return Brushes.PaleVioletRed;
			}
		}
	}
}
