using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValviDor.Windows.Forms
{
  /// <summary>
  /// The grab frame put around a selected control. The frame takes the control's place on the
  /// parent and holds the control as Controls[0], BORDER_SIZE in from each side. A press or drag
  /// on the control moves the frame, resizing the frame resizes the control, and ReleaseChild
  /// puts the control back on the parent where the frame held it.
  /// </summary>
  public class SelectionFrame : GrabFrame
  {
    private Control child;

    public SelectionFrame( Control child )
    {
      this.child = child;
      Control parent = child.Parent;
      Rectangle rc = child.Bounds;
      rc.Inflate( BORDER_SIZE, BORDER_SIZE );
      this.Bounds = rc;

      if ( parent != null )
      {
        int index = parent.Controls.GetChildIndex( child );
        parent.Controls.Add( this );
        parent.Controls.SetChildIndex( this, index );
        parent.Controls.Remove( child );
      }
      child.Location = new Point( BORDER_SIZE, BORDER_SIZE );
      this.Controls.Add( child );

      child.MouseDown += new MouseEventHandler( control_MouseDown );
      child.MouseMove += new MouseEventHandler( control_MouseMove );
      child.MouseUp += new MouseEventHandler( control_MouseUp );
    }

    public Control GetChild()
    {
      return child;
    }

    public bool Primary
    {
      get { return primary; }
      set
      {
        primary = value;
        Invalidate();
      }
    }

    //! The child's rectangle in the parent's coordinates.
    public Rectangle GetActualChildRectangle()
    {
      Rectangle rc = this.Bounds;
      rc.Inflate( -BORDER_SIZE, -BORDER_SIZE );
      return rc;
    }

    //! Put the child back on the parent, where the frame holds it.
    public void ReleaseChild()
    {
      if ( child == null )
        return;

      Control c = child;
      child = null;
      c.MouseDown -= new MouseEventHandler( control_MouseDown );
      c.MouseMove -= new MouseEventHandler( control_MouseMove );
      c.MouseUp -= new MouseEventHandler( control_MouseUp );

      Rectangle rc = GetActualChildRectangle();
      this.Controls.Remove( c );
      c.Bounds = rc;

      Control parent = this.Parent;
      if ( parent != null )
      {
        int index = parent.Controls.GetChildIndex( this );
        parent.Controls.Add( c );
        parent.Controls.SetChildIndex( c, index );
        parent.Controls.Remove( this );
      }
    }

    private MouseEventArgs ToFrame( MouseEventArgs e )
    {
      Control c = this.Controls.Count > 0 ? this.Controls[0] : null;
      Point pt = ( c == null ) ? e.Location : new Point( e.X + c.Left, e.Y + c.Top );
      return new MouseEventArgs( e.Button, e.Clicks, pt.X, pt.Y, e.Delta );
    }

    //! A press on the child is a press on the frame's interior.
    public void control_MouseDown( object sender, MouseEventArgs e )
    {
      OnMouseDown( ToFrame( e ) );
    }

    private void control_MouseMove( object sender, MouseEventArgs e )
    {
      OnMouseMove( ToFrame( e ) );
    }

    private void control_MouseUp( object sender, MouseEventArgs e )
    {
      OnMouseUp( ToFrame( e ) );
    }

    //! The child follows the frame's size.
    protected override void OnSizeChanged( EventArgs e )
    {
      base.OnSizeChanged( e );
      if ( child != null )
        child.Bounds = GetChildRectangle();
    }
  }
}
