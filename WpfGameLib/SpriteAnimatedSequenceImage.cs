using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace WpfGameLib
{
    /// <summary>
    /// An animation shown on a RectCanvas: either the frames of a sprite sheet played in turn on
    /// a rectangle, or a DoubleAnimation of an existing line (a zapper beam).
    /// </summary>
    public class SpriteAnimatedSequenceImage
    {
        // The element animated: the sprite's rectangle, or the line. Null for a null line.
        private Shape mShape;

        // Sheet sprite only: the sheet brush and the animation of its Viewbox, one frame a key.
        private ImageBrush mSheetBrush;
        private RectAnimationUsingKeyFrames mFrameAnimation;

        private DoubleAnimation mDoubleAnimation;
        private DependencyProperty mDoubleProperty;

        private Action<object> mEnding;
        private object mEndingArg;

        /// <summary>
        /// A sprite from a sheet of aRows x aCols frames, read left to right then top to bottom.
        /// Each frame shows for aFrameMs milliseconds in turn; one run lasts aSpan (frames past it
        /// are cut, the last one holds if they end sooner) and aRunCount runs play (-1: forever).
        /// The sprite has the pixel size of the still image at aImagePath. Both paths are the
        /// program's resources.
        /// </summary>
        public SpriteAnimatedSequenceImage(string aSheetPath, string aImagePath, string aName,
            int aRows, int aCols, TimeSpan aSpan, int aFrameMs, int aRunCount)
        {
            Name = aName;
            BitmapImage still = LoadImage(aImagePath);
            mSheetBrush = new ImageBrush(LoadImage(aSheetPath))
            {
                Stretch = Stretch.Fill,
                ViewboxUnits = BrushMappingMode.RelativeToBoundingBox,
                Viewbox = new Rect(0, 0, 1.0 / aCols, 1.0 / aRows)
            };
            mShape = new Rectangle
            {
                Width = still.PixelWidth,
                Height = still.PixelHeight,
                Fill = mSheetBrush
            };

            int frames = aRows * aCols;
            mFrameAnimation = new RectAnimationUsingKeyFrames
            {
                Duration = aSpan,
                RepeatBehavior = aRunCount < 0 ? RepeatBehavior.Forever : new RepeatBehavior(aRunCount)
            };
            for (int i = 0; i < frames; i++)
            {
                Rect frame = new Rect((i % aCols) / (double)aCols, (i / aCols) / (double)aRows,
                    1.0 / aCols, 1.0 / aRows);
                mFrameAnimation.KeyFrames.Add(new DiscreteRectKeyFrame(frame,
                    KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * aFrameMs))));
            }
            mFrameAnimation.Completed += OnCompleted;
        }

        /// <summary>
        /// An animation of aLine, which takes the line's name. A null line gives an animation
        /// that adds and plays nothing.
        /// </summary>
        public SpriteAnimatedSequenceImage(Line aLine)
        {
            mShape = aLine;
            Name = aLine == null ? null : aLine.Name;
        }

        public string Name { get; set; }

        /// <summary>
        /// Names the element aName and puts it at pixel (aX, aY) on aCanvas with z-index aZ, or,
        /// for a null aZ, above everything else on the canvas. An element already on aCanvas is
        /// only moved; one on another panel is taken off it first. A sprite starts its frames.
        /// False, with the reason in aText, when there is no element.
        /// </summary>
        public bool AddAnimationToCanvas(RectCanvas aCanvas, string aName, int aX, int aY, int? aZ,
            out string aText)
        {
            if (mShape == null)
            {
                aText = "no element to animate for '" + aName + "'";
                return false;
            }
            Panel parent = mShape.Parent as Panel;
            if (parent != null && parent != aCanvas)
            {
                parent.Children.Remove(mShape);
            }
            mShape.Name = aName;
            Canvas.SetLeft(mShape, aX);
            Canvas.SetTop(mShape, aY);
            Panel.SetZIndex(mShape, aZ ?? aCanvas.Children.OfType<UIElement>()
                .Where(c => c != mShape).Select(Panel.GetZIndex).DefaultIfEmpty(0).Max() + 1);
            if (mShape.Parent == null)
            {
                aCanvas.Children.Add(mShape);
            }
            if (mFrameAnimation != null)
            {
                mSheetBrush.BeginAnimation(TileBrush.ViewboxProperty, mFrameAnimation);
            }
            aText = null;
            return true;
        }

        /// <summary>
        /// Sets the animation BeginDoubleAnimation plays: aProperty from aFrom to aTo over
        /// aDuration, back again when aAutoReverse, aRepeatCount times (-1: forever).
        /// </summary>
        public void AddDoubleAnimation(double aFrom, double aTo, TimeSpan aDuration, bool aAutoReverse,
            int aRepeatCount, DependencyProperty aProperty, FillBehavior aFillBehavior)
        {
            mDoubleProperty = aProperty;
            mDoubleAnimation = new DoubleAnimation(aFrom, aTo, new Duration(aDuration), aFillBehavior)
            {
                AutoReverse = aAutoReverse,
                RepeatBehavior = aRepeatCount < 0 ? RepeatBehavior.Forever : new RepeatBehavior(aRepeatCount)
            };
            mDoubleAnimation.Completed += OnCompleted;
        }

        /// <summary>
        /// aEnding(aArg) is called when the animation completes.
        /// </summary>
        public void SetEnding(Action<object> aEnding, object aArg)
        {
            mEnding = aEnding;
            mEndingArg = aArg;
        }

        /// <summary>
        /// Starts the animation set by AddDoubleAnimation on aLine. A null line does nothing.
        /// </summary>
        public void BeginDoubleAnimation(Line aLine)
        {
            if (aLine == null)
            {
                return;
            }
            aLine.BeginAnimation(mDoubleProperty, mDoubleAnimation);
        }

        private void OnCompleted(object aSender, EventArgs aArgs)
        {
            if (mEnding != null)
            {
                mEnding(mEndingArg);
            }
        }

        private static BitmapImage LoadImage(string aPath)
        {
            return new BitmapImage(new Uri("pack://application:,,,/" + aPath));
        }
    }
}
