using System;

namespace PlopCiv
{
  /// <summary>
  /// What a SquareDisplayBoardUc event is about: a display cell, a wheel delta, a scroll type, or
  /// null.
  /// </summary>
  public class SelectEventArgs : EventArgs
  {
    public SelectEventArgs(object aSelectedObject)
    {
      SelectedObject = aSelectedObject;
    }

    public object SelectedObject { get; set; }
  }
}
