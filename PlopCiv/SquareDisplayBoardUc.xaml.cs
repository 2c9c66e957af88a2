using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using PlopLib;
using WpfGameLib;

using DrawingPoint = System.Drawing.Point;

namespace PlopCiv
{
  /// <summary>
  /// A scrolling window onto a board of NumRows x NumCols squares. The squares are drawn on gc,
  /// which sits inside a band of scroll zones round the control's edge. Board and display cells
  /// are given as points with X = column and Y = row; display cell (0,0) shows the board square at
  /// UpperLeftPosition, which may lie off the board (those cells show no square).
  /// </summary>
  public partial class SquareDisplayBoardUc : UserControl
  {
    /// <summary>
    /// Each side's band is a scroll zone. Each corner's band square is split by its diagonal into
    /// two triangles (1 on the top or bottom side, 2 on the left or right side), except for the
    /// quarter at the very corner, the double step.
    /// </summary>
    public enum ScrollType { UP, DOWN, LEFT, RIGHT, UP_LEFT1, UP_LEFT2, UP_RIGHT1, UP_RIGHT2
                           , DOWN_LEFT1, DOWN_LEFT2, DOWN_RIGHT1, DOWN_RIGHT2
                           , UP_LEFT_DOUBLE, UP_RIGHT_DOUBLE, DOWN_LEFT_DOUBLE, DOWN_RIGHT_DOUBLE };

    // Width in pixels of the scroll band round the board.
    private const double ScrollBand = 20;

    // Per corner (up-left, up-right, down-left, down-right): corner square, triangle 1, triangle 2.
    private static readonly ScrollType[,] CornerZones =
    {
      { ScrollType.UP_LEFT_DOUBLE, ScrollType.UP_LEFT1, ScrollType.UP_LEFT2 },
      { ScrollType.UP_RIGHT_DOUBLE, ScrollType.UP_RIGHT1, ScrollType.UP_RIGHT2 },
      { ScrollType.DOWN_LEFT_DOUBLE, ScrollType.DOWN_LEFT1, ScrollType.DOWN_LEFT2 },
      { ScrollType.DOWN_RIGHT_DOUBLE, ScrollType.DOWN_RIGHT1, ScrollType.DOWN_RIGHT2 }
    };

    private Func<ScrollType, bool> mCanScroll;
    private int mSquareWidth;
    private int mSquareHeight;

    public event EventHandler<SelectEventArgs> OnSdMouseMove;
    public event EventHandler<SelectEventArgs> OnLeftButtonUp;
    public event EventHandler<SelectEventArgs> OnSdMouseLeave;
    public event EventHandler<SelectEventArgs> OnSdMouseWheel;
    public event EventHandler<SelectEventArgs> OnScrollButton;
    public event EventHandler<SelectEventArgs> OnSizeChanged;

    public SquareDisplayBoardUc()
    {
      InitializeComponent();
      gc.Margin = new Thickness(ScrollBand);
    }

    public int NumRows { get; private set; }
    public int NumCols { get; private set; }
    public int NumVisibleRows { get; private set; }
    public int NumVisibleCols { get; private set; }
    /// <summary>
    /// The board square shown in the upper left display cell, X = column. Not kept on the board:
    /// the scroll test decides how far it may go.
    /// </summary>
    public DrawingPoint UpperLeftPosition { get; set; }
    public Brush BackgroundBrush
    {
      get { return Background; }
      set { Background = value; }
    }

    /// <summary>
    /// aCanScroll tells whether a scroll zone is offered now. The visible rows and columns are
    /// recounted from the control's size whenever it changes.
    /// </summary>
    public void Init(Func<ScrollType, bool> aCanScroll, int aRows, int aCols
                   , int aVisibleCols, int aVisibleRows, int aSquareWidth, int aSquareHeight)
    {
      mCanScroll = aCanScroll;
      SetBoardSize(aRows, aCols);
      NumVisibleCols = aVisibleCols;
      NumVisibleRows = aVisibleRows;
      mSquareWidth = aSquareWidth;
      mSquareHeight = aSquareHeight;
      UpperLeftPosition = new DrawingPoint(0, 0);
    }
    public void SetBoardSize(int aRows, int aCols)
    {
      NumRows = aRows;
      NumCols = aCols;
    }
    public void SetSquareSize(int aSize)
    {
      mSquareWidth = aSize;
      mSquareHeight = aSize;
    }
    /// <summary>
    /// As many whole squares as fit inside the scroll band.
    /// </summary>
    public void SetNumberVisibleRowsCols()
    {
      NumVisibleCols = Math.Max(0, (int)((ActualWidth - 2 * ScrollBand) / mSquareWidth));
      NumVisibleRows = Math.Max(0, (int)((ActualHeight - 2 * ScrollBand) / mSquareHeight));
    }
    public RectCanvas GetRectCanvas()
    {
      return gc;
    }

    #region Drawing
    /// <summary>
    /// A new grid of the visible cells at square size; aDrawSquare(grid, boardRow, boardCol,
    /// drawRow, drawCol, false) fills each cell.
    /// </summary>
    public void RedrawAllSquares(out Grid aGrid, Action<Grid, int, int, int, int, bool> aDrawSquare)
    {
      aGrid = new Grid { Width = NumVisibleCols * mSquareWidth, Height = NumVisibleRows * mSquareHeight };
      for (int row = 0; row < NumVisibleRows; row++)
      {
        aGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(mSquareHeight) });
      }
      for (int col = 0; col < NumVisibleCols; col++)
      {
        aGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(mSquareWidth) });
      }

      for (int row = 0; row < NumVisibleRows; row++)
      {
        for (int col = 0; col < NumVisibleCols; col++)
        {
          DrawingPoint boardPt = DisplayToBoardCoord(row, col);
          aDrawSquare(aGrid, boardPt.Y, boardPt.X, row, col, false);
        }
      }
    }
    /// <summary>
    /// Empties the canvas and puts aPicture (the whole visible board) at its back.
    /// </summary>
    public void RedrawAllSquares(Rectangle aPicture)
    {
      gc.Children.Clear();
      Canvas.SetLeft(aPicture, 0);
      Canvas.SetTop(aPicture, 0);
      Panel.SetZIndex(aPicture, -1);
      gc.Children.Add(aPicture);
    }
    #endregion

    #region Coordinates
    public DrawingPoint BoardToDisplayCoord(int aRow, int aCol)
    {
      return new DrawingPoint(aCol - UpperLeftPosition.X, aRow - UpperLeftPosition.Y);
    }
    public DrawingPoint DisplayToBoardCoord(int aRow, int aCol)
    {
      return new DrawingPoint(aCol + UpperLeftPosition.X, aRow + UpperLeftPosition.Y);
    }
    /// <summary>
    /// True for a display cell outside the visible rows and columns.
    /// </summary>
    public bool DrawCoordIsOffScreen(int aRow, int aCol)
    {
      return aRow < 0 || aCol < 0 || aRow >= NumVisibleRows || aCol >= NumVisibleCols;
    }
    /// <summary>
    /// The board square under the mouse, or null when the mouse is not over a visible cell.
    /// </summary>
    public DrawingPoint? GetBoardPtFromMousePosition()
    {
      DrawingPoint? cell = GetDisplayCell(Mouse.GetPosition(gc));
      if (!cell.HasValue)
      {
        return null;
      }
      return DisplayToBoardCoord(cell.Value.Y, cell.Value.X);
    }
    /// <summary>
    /// The display cell at aPos (pixels on gc), or null off the visible cells.
    /// </summary>
    private DrawingPoint? GetDisplayCell(Point aPos)
    {
      if (aPos.X < 0 || aPos.Y < 0)
      {
        return null;
      }
      int col = (int)(aPos.X / mSquareWidth);
      int row = (int)(aPos.Y / mSquareHeight);
      if (DrawCoordIsOffScreen(row, col))
      {
        return null;
      }
      return new DrawingPoint(col, row);
    }
    #endregion

    #region Scroll Zones
    /// <summary>
    /// The scroll zone at aPos (pixels on this control) with its outline added to aShape, or null
    /// inside the band.
    /// </summary>
    private ScrollType? FindScrollZone(Point aPos, PointCollection aShape)
    {
      double w = ActualWidth;
      double h = ActualHeight;
      double b = ScrollBand;
      bool isLeft = aPos.X < b;
      bool isRight = aPos.X >= w - b;
      bool isTop = aPos.Y < b;
      bool isBottom = aPos.Y >= h - b;

      if ((isLeft || isRight) && (isTop || isBottom))
      {
        // Work in the corner's own frame: origin at the control's corner, axes pointing inwards.
        double cx = isLeft ? 0 : w;
        double cy = isTop ? 0 : h;
        double sx = isLeft ? 1 : -1;
        double sy = isTop ? 1 : -1;
        Point local = new Point((aPos.X - cx) * sx, (aPos.Y - cy) * sy);
        int corner = (isTop ? 0 : 2) + (isLeft ? 0 : 1);
        int part;
        Point[] outline;
        if (local.X < b / 2 && local.Y < b / 2)
        {
          part = 0;
          outline = new[] { new Point(0, 0), new Point(b / 2, 0), new Point(b / 2, b / 2), new Point(0, b / 2) };
        }
        else if (Utility.IsPointInTriangle(new Point(0, 0), new Point(b, 0), new Point(b, b), local))
        {
          part = 1;
          outline = new[] { new Point(b / 2, 0), new Point(b, 0), new Point(b, b), new Point(b / 2, b / 2) };
        }
        else
        {
          part = 2;
          outline = new[] { new Point(0, b / 2), new Point(b / 2, b / 2), new Point(b, b), new Point(0, b) };
        }
        foreach (Point pt in outline)
        {
          aShape.Add(new Point(cx + sx * pt.X, cy + sy * pt.Y));
        }
        return CornerZones[corner, part];
      }

      Rect side;
      ScrollType zone;
      if (isTop)
      {
        side = new Rect(b, 0, w - 2 * b, b);
        zone = ScrollType.UP;
      }
      else if (isBottom)
      {
        side = new Rect(b, h - b, w - 2 * b, b);
        zone = ScrollType.DOWN;
      }
      else if (isLeft)
      {
        side = new Rect(0, b, b, h - 2 * b);
        zone = ScrollType.LEFT;
      }
      else if (isRight)
      {
        side = new Rect(w - b, b, b, h - 2 * b);
        zone = ScrollType.RIGHT;
      }
      else
      {
        return null;
      }
      aShape.Add(side.TopLeft);
      aShape.Add(side.TopRight);
      aShape.Add(side.BottomRight);
      aShape.Add(side.BottomLeft);
      return zone;
    }
    /// <summary>
    /// Highlights the zone at aPos when scrolling that way is allowed now, and returns it; null
    /// (nothing highlighted) otherwise.
    /// </summary>
    private ScrollType? ShowScrollZone(Point aPos)
    {
      PointCollection shape = new PointCollection();
      ScrollType? zone = FindScrollZone(aPos, shape);
      if (zone.HasValue && !mCanScroll(zone.Value))
      {
        zone = null;
      }
      zonePoly.Points = shape;
      zonePoly.Visibility = zone.HasValue ? Visibility.Visible : Visibility.Hidden;
      Cursor = zone.HasValue ? Cursors.Hand : null;
      return zone;
    }
    #endregion

    #region Events
    private void Raise(EventHandler<SelectEventArgs> aEvent, object aSelected)
    {
      aEvent?.Invoke(this, new SelectEventArgs(aSelected));
    }
    /// <summary>
    /// Sends the display cell under the mouse, or null over a scroll zone or off the cells.
    /// </summary>
    private void UserControl_MouseMove(object sender, MouseEventArgs e)
    {
      ScrollType? zone = ShowScrollZone(e.GetPosition(this));
      Raise(OnSdMouseMove, zone.HasValue ? null : GetDisplayCell(e.GetPosition(gc)));
    }
    /// <summary>
    /// A click on an offered scroll zone scrolls; a click on a visible cell sends that cell.
    /// </summary>
    private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      ScrollType? zone = ShowScrollZone(e.GetPosition(this));
      if (zone.HasValue)
      {
        Raise(OnScrollButton, zone.Value);
        // The view has moved: offer the zone only if it can still scroll.
        ShowScrollZone(e.GetPosition(this));
        return;
      }

      DrawingPoint? cell = GetDisplayCell(e.GetPosition(gc));
      if (cell.HasValue)
      {
        Raise(OnLeftButtonUp, cell.Value);
      }
    }
    private void UserControl_MouseLeave(object sender, MouseEventArgs e)
    {
      zonePoly.Visibility = Visibility.Hidden;
      Cursor = null;
      Raise(OnSdMouseLeave, null);
    }
    private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
    {
      Raise(OnSdMouseWheel, e.Delta);
    }
    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      SetNumberVisibleRowsCols();
      Raise(OnSizeChanged, null);
    }
    #endregion
  }
}
