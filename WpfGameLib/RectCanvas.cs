using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using NLog;

namespace WpfGameLib
{
    /// <summary>
    /// The board's drawing layer. Children are placed in pixels and found by their Name, which
    /// is unique on the canvas.
    /// </summary>
    public class RectCanvas : Canvas
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A brush showing aVisual. A FrameworkElement that is not on screen is laid out first
        /// at the size it asks for (its Width and Height), or the brush would paint nothing.
        /// </summary>
        public static VisualBrush CreateVisualBrush(Visual aVisual)
        {
            FrameworkElement element = aVisual as FrameworkElement;
            if (element != null)
            {
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                element.Arrange(new Rect(element.DesiredSize));
                element.UpdateLayout();
            }
            return new VisualBrush(aVisual);
        }

        /// <summary>
        /// A rectangle of the image's pixel size filled with the image.
        /// </summary>
        public static Rectangle CreateImageRectangle(BitmapImage aImage, string aTag, string aName)
        {
            return CreateImageRectangle(new ImageBrush(aImage), aImage.PixelWidth, aImage.PixelHeight,
                aTag, aName);
        }

        public static Rectangle CreateImageRectangle(Brush aFill, int aWidth, int aHeight,
            string aTag, string aName)
        {
            return new Rectangle
            {
                Width = aWidth,
                Height = aHeight,
                Fill = aFill,
                Tag = aTag,
                Name = aName
            };
        }

        public bool AddLabelToCanvas(Label aLabel, int aX, int aY, int aZ, out string aErr)
        {
            return AddElement(aLabel, aX, aY, aZ, out aErr);
        }

        public bool AddShapeToCanvas(Shape aShape, int aX, int aY, int aZ, out string aErr)
        {
            return AddElement(aShape, aX, aY, aZ, out aErr);
        }

        /// <summary>
        /// Puts aElement at pixel (aX, aY) with z-index aZ. False when its name is already used
        /// on the canvas.
        /// </summary>
        private bool AddElement(FrameworkElement aElement, int aX, int aY, int aZ, out string aErr)
        {
            if (FindChild<FrameworkElement>(aElement.Name) != null)
            {
                aErr = "name '" + aElement.Name + "' is already on the canvas";
                return false;
            }
            SetLeft(aElement, aX);
            SetTop(aElement, aY);
            SetZIndex(aElement, aZ);
            Children.Add(aElement);
            aErr = null;
            return true;
        }

        public void RemoveLabelByName(string aName)
        {
            Label label = FindChild<Label>(aName);
            if (label != null)
            {
                Children.Remove(label);
            }
        }

        public void RemoveShapeByName(string aName)
        {
            Shape shape = FindChild<Shape>(aName);
            if (shape != null)
            {
                Children.Remove(shape);
            }
        }

        /// <summary>
        /// Adds a line from aFrom to aTo in canvas pixels. aDashArray (null: solid), aTag and
        /// aToolTip are set on the line when given. False when the name is already used.
        /// </summary>
        public bool AddLineAbsolute(string aName, Point aFrom, Point aTo, Brush aBrush,
            double aThickness, DoubleCollection aDashArray, object aTag, object aToolTip,
            out string aErr, out Line aLine)
        {
            aLine = null;
            if (FindChild<FrameworkElement>(aName) != null)
            {
                aErr = "name '" + aName + "' is already on the canvas";
                return false;
            }
            aLine = new Line
            {
                Name = aName,
                X1 = aFrom.X,
                Y1 = aFrom.Y,
                X2 = aTo.X,
                Y2 = aTo.Y,
                Stroke = aBrush,
                StrokeThickness = aThickness,
                Tag = aTag,
                ToolTip = aToolTip
            };
            if (aDashArray != null)
            {
                aLine.StrokeDashArray = aDashArray;
            }
            Children.Add(aLine);
            aErr = null;
            return true;
        }

        /// <summary>
        /// The line named aName, or null. With aLogIfMissing a missing line is logged.
        /// </summary>
        public Line FindLine(string aName, bool aLogIfMissing)
        {
            Line line = FindChild<Line>(aName);
            if (line == null && aLogIfMissing)
            {
                logger.Warn("FindLine: no line named '" + aName + "'");
            }
            return line;
        }

        public void RemoveLine(Line aLine)
        {
            Children.Remove(aLine);
        }

        /// <summary>
        /// The child of type T named aName. An empty name finds nothing: unnamed children are
        /// not looked up.
        /// </summary>
        private T FindChild<T>(string aName) where T : FrameworkElement
        {
            if (string.IsNullOrEmpty(aName))
            {
                return null;
            }
            return Children.OfType<T>().FirstOrDefault(c => c.Name == aName);
        }
    }
}
