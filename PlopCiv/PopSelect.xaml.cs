/*
 * Modal picker: Load fills it with a square's terrain image and two lists, and the window closes
 * with DialogResult true once a valid item is clicked or demolish is pressed, leaving the choice
 * in mIdentity for the caller.
 */
using PlopLib;
using System.Collections.Generic;
using System.Windows;

namespace PlopCiv
{
    public partial class PopSelect : Window
	{
        /// <summary>
        /// Holds the chosen identity; stays null unless a choice was made, since Load clears it.
        /// </summary>
        public string mIdentity;

        public PopSelect()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public void Load(PlayerItem aPlayer,Square aSq, List<SelectPopUc> spuL, List<SelectPopUc> invalidSpuL)
        {
            mIdentity = null;

            curImageLbl.Background = aSq.GetTerrainColor();
            double opacity;
            curImage.Source = aSq.GetSquareBitmap(40, "curImage", out opacity);

            foreach(SelectPopUc spu in spuL)
            {
                // Only valid items get the click handler, so the invalid list is display-only.
                spu.MouseLeftButtonUp += PopSelect_LeftButtonUp;
                ItemsLb.Items.Add(spu);
            }
            foreach (SelectPopUc spu in invalidSpuL)
            {
                InvalidItemsLb.Items.Add(spu);
            }
        }

        private void PopSelect_LeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = sender as SelectPopUc;
            if (sender == null) return;

            mIdentity = item.mIdentity;
            this.DialogResult = true;
            this.Close();
        }

        private void demolishBtn_Click(object sender, RoutedEventArgs e)
        {
            // Demolish returns a fixed identity built by Industry instead of a list entry.
            mIdentity = Industry.ToIdentityString("x", ".", 1, 0);
            this.DialogResult = true;
            this.Close();
        }
    }
}
