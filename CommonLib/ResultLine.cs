using System.Drawing;

namespace CommonLib
{
    /// <summary>
    /// One line of text in a ResultBox, with the brush it is drawn in and whether it is centred.
    /// </summary>
    public class ResultLine
    {
        private string mText;
        public string TextValue
        {
            get { return mText; }
        }

        private Brush mBrush;
        public Brush BrushValue
        {
            get { return mBrush; }
        }

        // True centres the line in the box; false puts it at the left.
        private bool mCentered;
        public bool CenteredValue
        {
            get { return mCentered; }
        }

        /// <summary>
        /// A blank line.
        /// </summary>
        public ResultLine() : this("", Brushes.Black)
        {
        }

        /// <summary>
        /// A left-aligned line.
        /// </summary>
        public ResultLine(string aText, Brush aBrush)
            : this(aText, aBrush, ResultBox.CenterState.CURMOUSE)
        {
        }

        /// <summary>
        /// CenterState.Center centres the line; any other value puts it at the left.
        /// </summary>
        public ResultLine(string aText, Brush aBrush, ResultBox.CenterState aAlign)
        {
            mText     = aText;
            mBrush    = aBrush;
            mCentered = aAlign == ResultBox.CenterState.Center;
        }
    }
}
