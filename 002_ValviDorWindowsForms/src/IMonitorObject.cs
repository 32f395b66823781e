using System;
using System.Drawing;

namespace ValviDor.Windows.Forms
{
  /// <summary>
  /// A data object that a DataMonitor shows: one row per public field that is not hidden, each
  /// value formatted by the object itself.
  /// </summary>
  public interface IMonitorObject
  {
    bool Valid { get; }

    //! Replace value by what is shown: a string, a ColorText, a Color or a Control.
    void FormatString( string Name, uint FmtFlags, ref object value );

    bool IsHidden( string Name );
  }

  //! Text shown in its own colour.
  public class ColorText
  {
    public ColorText( string text, Color color )
    {
      Text = text;
      Color = color;
    }

    public string Text { get; private set; }
    public Color Color { get; private set; }

    public override string ToString()
    {
      return Text;
    }
  }

  public enum DataMonitorSize
  {
    Normal,
    Maximized
  }

  public class SizeButtonClickEventArgs : EventArgs
  {
    public SizeButtonClickEventArgs( DataMonitorSize size )
    {
      Size = size;
    }

    public DataMonitorSize Size { get; private set; }
  }
}
