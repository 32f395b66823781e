/*
 * Draws a transparent selection outline with eight grab handles and turns mouse drags on it into
 * moves and resizes of its own bounds. A left press records the press point and a drag-threshold
 * box. Once the pointer leaves that box, the press point picks a DragMode from the handle
 * rectangles computed in OnPaint, and each later move passes the pointer's offset from the box
 * center to ResizeChild. ResizeChild builds the new bounds, shifts the box so offsets stay
 * incremental, lets subclasses adjust through BeforeResize, applies the bounds when the clip check
 * allows and raises ChildResized. Mouse-up ends the drag through EndResizeChild, which reports
 * completion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValviDor.Windows.Forms.Properties;

#pragma warning disable 0649

namespace ValviDor.Windows.Forms
{
  public class GrabFrame : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Smallest width and height ParentContains accepts; they are only checked when a clip
    /// rectangle is set.
    /// </summary>
    public const int MIN_WIDTH = 10;
    public const int MIN_HEIGHT = 10;
    /// <summary>
    /// Size in pixels of each grab handle, and the width of the band around the child rectangle in
    /// which edge drags start.
    /// </summary>
    protected const int BORDER_SIZE = 7;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Eight handle rectangles in client coordinates, indexed by the DragMode value of the edge or
    /// corner they sit on; only OnPaint fills them, so before the first paint they are empty and
    /// contain no point.
    /// </summary>
    protected Rectangle[] grabRect;
    /// <summary>
    /// Current drag kind; it stays None until the pointer leaves the drag box after a left press,
    /// and it goes back to None when the drag ends.
    /// </summary>
    protected DragMode dragMode;
    /// <summary>
    /// Box of the system drag size centered on the press point; its center is the reference the
    /// next mouse-move offset is measured from, and ResizeChild shifts it whenever the control does
    /// not move along with the pointer.
    /// </summary>
    protected Rectangle dragBoxFromMouseDown;
    /// <summary>
    /// Client point of the left press, used to decide which handle or area the drag started on.
    /// </summary>
    protected Point mouseDown;
    /// <summary>
    /// Area in parent coordinates that the bounds must stay inside; Rectangle.Empty turns off both
    /// clipping and the minimum size check.
    /// </summary>
    protected Rectangle clipRectangle;
    protected bool keepAspectRatio;
    protected float aspectRatio;
    /// <summary>
    /// Passed to DrawGrabHandle as its primary flag, which selects the handle style.
    /// </summary>
    protected bool primary;

    protected override void Dispose( bool disposing )
    {
      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();

      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "GrabFrame";
      this.Size = new System.Drawing.Size( 168, 160 );
      this.ResumeLayout( false );

    }

    /// <summary>
    /// Values 0 to 7 double as indexes into grabRect.
    /// </summary>
    public enum DragMode
    {
      None = -1,
      TopLeft = 0,
      Top = 1,
      TopRight = 2,
      Right = 3,
      BottomRight = 4,
      Bottom = 5,
      BottomLeft = 6,
      Left = 7,
      Move = 8,
    }

    #region Events
    /// <summary>
    /// Carries one drag step to listeners: the mode, the pixel offset of this step, whether the
    /// parent should repaint, and whether this call ended a drag.
    /// </summary>
    public class ResizeEventArgs : EventArgs
    {
      private DragMode _mode;
      private Size _offset;
      private bool _refresh;
      private bool _complete;

      public ResizeEventArgs( DragMode mode, Size offset, bool refresh, bool complete )
      {
        _mode = mode;
        _offset = offset;
        _refresh = refresh;
        _complete = complete;
      }

      public DragMode Mode
      {
        get { return _mode; }
      }

      public Size Offset
      {
        get { return _offset; }
      }

      public bool Refresh
      {
        get { return _refresh; }
      }

      public bool Complete
      {
        get { return _complete; }
      }
    }

    public event EventHandler<ResizeEventArgs> ChildResized;
    protected virtual void OnChildResized( ResizeEventArgs e )
    {
      if ( ChildResized != null )
        ChildResized( this, e );
    }
    #endregion Events

    #region Methods
    public GrabFrame()
    {
      primary = true;
      grabRect = new Rectangle[8];
      dragMode = DragMode.None;
      aspectRatio = 1f;
      keepAspectRatio = false;
      clipRectangle = Rectangle.Empty;

      InitializeComponent();
      // Makes the control selectable so the Focus call in OnMouseDown can give it the keyboard
      // focus.
      this.SetStyle( ControlStyles.Selectable, true );
    }

    /// <summary>
    /// Drops all ChildResized subscribers, then disposes through the base class.
    /// </summary>
    public void Dispose()
    {
      ChildResized = null;
      base.Dispose();
    }

    public Rectangle ClipRectangle
    {
      get { return clipRectangle; }
      set { clipRectangle = value; }
    }

    public bool IsPrimary
    {
      get { return primary; }
    }

    public bool MaintainAspectRatio
    {
      get { return keepAspectRatio; }
      set { keepAspectRatio = value; }
    }

    public float AspectRatio
    {
      get { return aspectRatio; }
      set { aspectRatio = value; }
    }

    /// <summary>
    /// True when the current width-to-height ratio is within 3 percent of AspectRatio; for
    /// AspectRatio 1.5 that accepts 1.455 through 1.545.
    /// </summary>
    public bool IsAspectCorrect
    {
      get
      {
        float f = this.GetAspectRatio();
        return ( ( f >= ( aspectRatio - ( aspectRatio * 0.03f ) ) ) &&
                 ( f <= ( aspectRatio + ( aspectRatio * 0.03f ) ) ) );
      }
    }

    /// <summary>
    /// Float division, so a zero height yields infinity or NaN instead of an exception, and
    /// IsAspectCorrect then reports false for a positive finite AspectRatio.
    /// </summary>
    protected virtual float GetAspectRatio()
    {
      return ( float )this.Width / ( float )this.Height;
    }

    /// <summary>
    /// Tests corner handles first, then the bands above or below the child rectangle, then those
    /// left or right of it, then the interior; a point matching none leaves the cursor unchanged,
    /// and the edge handles are covered by the band tests.
    /// </summary>
    private void SetCursor( Point pt )
    {
      Rectangle clientRect = GetChildRectangle();

      if ( grabRect[0].Contains( pt ) )
        Cursor.Current = Cursors.SizeNWSE;
      else if ( grabRect[2].Contains( pt ) )
        Cursor.Current = Cursors.SizeNESW;
      else if ( grabRect[4].Contains( pt ) )
        Cursor.Current = Cursors.SizeNWSE;
      else if ( grabRect[6].Contains( pt ) )
        Cursor.Current = Cursors.SizeNESW;
      else if ( ( pt.X >= clientRect.Left && pt.X <= clientRect.Right ) &&
                ( ( pt.Y < clientRect.Top || pt.Y >= clientRect.Bottom ) ) )
        Cursor.Current = Cursors.SizeNS;
      else if ( pt.Y >= clientRect.Top && pt.Y <= clientRect.Bottom &&
                ( pt.X < clientRect.Left || pt.X >= clientRect.Right ) )
        Cursor.Current = Cursors.SizeWE;
      else if ( clientRect.Contains( pt ) )
        Cursor.Current = Cursors.SizeAll;
    }

    /// <summary>
    /// Client area shrunk by BORDER_SIZE on every side; for the default 168 by 160 control this is
    /// (7, 7, 154, 146).
    /// </summary>
    protected virtual Rectangle GetChildRectangle()
    {
      Rectangle rc = this.ClientRectangle;
      rc.Inflate( -BORDER_SIZE, -BORDER_SIZE );
      return rc;
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      Rectangle rc = this.ClientRectangle;
      Rectangle rcBorder = rc;
      // The dotted outline is inset 3 pixels, which puts it inside the 7-pixel handle band.
      rcBorder.Inflate( -( BORDER_SIZE - 4 ), -( BORDER_SIZE - 4 ) );

      rc.Width -= BORDER_SIZE; // 7 pixels for the grabber
      rc.Height -= BORDER_SIZE;

      // Make the grab-frame highly visible
      ControlPaint.DrawBorder( e.Graphics, rcBorder, Color.Gray, ButtonBorderStyle.Dotted ); // a gray line... just like Blend.

      // Shrinking rc by BORDER_SIZE puts the right and bottom handles flush with the control edge:
      // for width 168, rc.Width is 161, so the right handles cover x 161 to 167 and the middle
      // handles start at x 80.
      grabRect[0] = new Rectangle( 0, 0, BORDER_SIZE, BORDER_SIZE );
      ControlPaint.DrawGrabHandle( e.Graphics, grabRect[0], primary, this.Enabled );
      grabRect[1] = new Rectangle( rc.Width / 2, 0, BORDER_SIZE, BORDER_SIZE );
      ControlPaint.DrawGrabHandle( e.Graphics, grabRect[1], primary, this.Enabled );
      grabRect[2] = new Rectangle( rc.Width, 0, BORDER_SIZE, BORDER_SIZE );
      ControlPaint.DrawGrabHandle( e.Graphics, grabRect[2], primary, this.Enabled );

      grabRect[3] = new Rectangle( rc.Width, rc.Height / 2, BORDER_SIZE, BORDER_SIZE );
      ControlPaint.DrawGrabHandle( e.Graphics, grabRect[3], primary, this.Enabled );
      grabRect[7] = new Rectangle( 0, rc.Height / 2, BORDER_SIZE, BORDER_SIZE );
      ControlPaint.DrawGrabHandle( e.Graphics, grabRect[7], primary, this.Enabled );

      grabRect[6] = new Rectangle( 0, rc.Height, BORDER_SIZE, BORDER_SIZE );
      ControlPaint.DrawGrabHandle( e.Graphics, grabRect[6], primary, this.Enabled );
      grabRect[5] = new Rectangle( rc.Width / 2, rc.Height, BORDER_SIZE, BORDER_SIZE );
      ControlPaint.DrawGrabHandle( e.Graphics, grabRect[5], primary, this.Enabled );
      grabRect[4] = new Rectangle( rc.Width, rc.Height, BORDER_SIZE, BORDER_SIZE );
      ControlPaint.DrawGrabHandle( e.Graphics, grabRect[4], primary, this.Enabled );
    }

    //! Resize the child control.
    public virtual void ResizeChild( DragMode mode, Size offset, bool broadcast, bool refresh )
    {
      // True only on the call that switches an active drag back to None, as EndResizeChild does;
      // it is passed on as Complete.
      bool completed = dragMode != DragMode.None && mode == DragMode.None;
      dragMode = mode;
      Rectangle newRect = this.Bounds;

      int tmp;
      switch ( dragMode )
      {
        // Left-side drags move the left edge and keep the right edge fixed; the control moves with
        // the pointer, so the pointer keeps its client position and the drag box is not shifted
        // horizontally.
        case DragMode.TopLeft:
        case DragMode.BottomLeft:
        case DragMode.Left:
          newRect.X += offset.Width;
          newRect.Width -= offset.Width;

          if ( keepAspectRatio && dragMode != DragMode.Left )
          {
            // With the aspect kept on a corner, height follows width: aspect 2 and a new width of
            // 120 give height 60, and for TopLeft with a previous height of 50 the Y position
            // moves up by 10 so the bottom edge stays put.
            tmp = ( int )( newRect.Width / aspectRatio );
            newRect.Height = tmp;
            if ( dragMode == DragMode.TopLeft )
              newRect.Y += this.Height - tmp; // alter the Y-pos because we are dragging from the right side
            else
              dragBoxFromMouseDown.Offset( 0, offset.Height );
          }
          break;
      }

      switch ( dragMode )
      {
        case DragMode.TopLeft:
        case DragMode.Top:
        case DragMode.TopRight:
          // With the aspect kept, corner heights were already set from the width, so here only a
          // pure Top drag moves the top edge.
          if ( !keepAspectRatio || dragMode == DragMode.Top )
          {
            newRect.Y += offset.Height;
            newRect.Height -= offset.Height;
          }
          break;
      }

      switch ( dragMode )
      {
        case DragMode.TopRight:
        case DragMode.Right:
        case DragMode.BottomRight:
          // Right-side drags grow the width while the control stays put, so the pointer moves in
          // client coordinates; shifting the box by the same amount makes the next offset measure
          // only new movement.
          newRect.Width += offset.Width;
          dragBoxFromMouseDown.Offset( offset.Width, 0 );

          if ( keepAspectRatio && dragMode != DragMode.Right )
          {
            tmp = ( int )( newRect.Width / aspectRatio );
            newRect.Height = tmp;
            if ( dragMode == DragMode.TopRight ) // alter the Y-pos because we are dragging from the left side
              newRect.Y += this.Height - tmp;
            else
              dragBoxFromMouseDown.Offset( 0, offset.Height );
          }
          break;
      }

      switch ( dragMode )
      {
        case DragMode.BottomRight:
        case DragMode.Bottom:
        case DragMode.BottomLeft:
          // Bottom growth likewise shifts the box vertically; with the aspect kept, corner heights
          // come from the width instead.
          if ( !keepAspectRatio || dragMode == DragMode.Bottom )
          {
            newRect.Height += offset.Height;
            dragBoxFromMouseDown.Offset( 0, offset.Height );
          }
          break;
      }

      // Move shifts the whole rectangle and leaves the box alone, since the control follows the
      // pointer; when the clip check would reject the new bounds, the box is shifted instead, so
      // the distance the pointer travels past the limit is dropped and not carried into later
      // offsets.
      if ( dragMode == DragMode.Move )
      {
        newRect.X += offset.Width;
        newRect.Y += offset.Height;
        if ( !clipRectangle.IsEmpty && !ParentContains( newRect ) )
          dragBoxFromMouseDown.Offset( offset.Width, offset.Height );
      }

      // subclasses can change the rectangle.
      this.BeforeResize( ref newRect );

      // Set the resized control bounds
      if ( dragMode != DragMode.None && !offset.IsEmpty )
      {
        // Bounds change only for an active drag with a nonzero offset and, when clipping is on,
        // only if ParentContains accepts them; a rejected step leaves the bounds as they were.
        if ( clipRectangle.IsEmpty || ParentContains( newRect ) )
          this.Bounds = newRect;
      }
      
      // Runs on every call, whether or not the bounds changed.
      this.BeforeRefresh();

      // tell everyone else to get with the picture
      if ( broadcast )
        OnChildResized( new ResizeEventArgs( dragMode, offset, refresh, completed ) );

      // Cause a refresh event
      if ( refresh || ( !offset.IsEmpty && dragMode != DragMode.None ) )
        if ( this.Parent != null )
          this.Parent.Invalidate( this.Bounds, true );
    }

    protected virtual void BeforeRefresh() {} // subclasses optionally override
    
    protected virtual void BeforeResize( ref Rectangle newRect ) {} // subclasses can override this.

    //! Subclasses can override this, e.g. If the selection is larger than the parent.
    protected virtual bool ParentContains( Rectangle newRect )
    {
      // Requires at least 10 by 10 pixels and full containment in clipRectangle, both in parent
      // coordinates.
      return ( newRect.Width >= MIN_WIDTH && newRect.Height >= MIN_HEIGHT ) &&
             clipRectangle.Contains( newRect );
    }

    //! Subclasses can override this, e.g. cleanup stuff when done resizing.
    protected virtual void EndResizeChild( Cursor newCursor )
    {
      // Clears the drag box and the cursor clip set in OnMouseDown, then calls ResizeChild with
      // None, so listeners get a Complete event and the parent repaints.
      dragBoxFromMouseDown = Rectangle.Empty;
      Cursor.Clip = Rectangle.Empty;
      Cursor.Current = newCursor;
      ResizeChild( DragMode.None, Size.Empty, true, true );
    }
    #endregion Methods

    #region Mouse handlers
    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );
      // Capturing the mouse keeps moves and the release coming to this control when the pointer
      // leaves it during a drag.
      this.Capture = true;

      // Determine when we should be dragging
      if ( ( e.Button & MouseButtons.Left ) == MouseButtons.Left )
      {
        Size dragSize = SystemInformation.DragSize;

        // Capture the drag rectangle around the selected rectangle
        mouseDown = e.Location;
        // Pointer travel within this box does not start a drag.
        dragBoxFromMouseDown = new Rectangle(
          new Point( e.X - ( dragSize.Width / 2 ), e.Y - ( dragSize.Height / 2 ) ),
          dragSize );
        this.Focus();

        if ( !clipRectangle.IsEmpty )
        {
          // The clip rectangle is in parent coordinates and Cursor.Clip is in screen coordinates;
          // inflating by BORDER_SIZE lets the pointer reach handles that sit on the clip edge.
          Rectangle rc = this.Parent.RectangleToScreen( clipRectangle );
          rc.Inflate( BORDER_SIZE, BORDER_SIZE );
          Cursor.Clip = rc;
        }
      }
      else
        dragBoxFromMouseDown = Rectangle.Empty;
     
      this.SetCursor( e.Location );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      // Drag mode
      Size sizeOffset = new Size( e.X - ( dragBoxFromMouseDown.X + ( dragBoxFromMouseDown.Width / 2 ) ),
                                 ( e.Y - ( dragBoxFromMouseDown.Y + ( dragBoxFromMouseDown.Height / 2 ) ) ) );
      
      // The offset is the pointer's distance from the drag box center; with the left button down,
      // each move forwards it to ResizeChild, which changes no bounds while the mode is still
      // None.
      if ( ( e.Button & MouseButtons.Left ) == MouseButtons.Left )
        this.ResizeChild( dragMode, sizeOffset, true, false );

      // Cursor mode
      if ( dragMode != DragMode.None )
        return;

      Point cursor = e.Location;
      if ( ( e.Button & MouseButtons.Left ) == MouseButtons.Left )
      {
        // Determine if we should be dragging
        if ( !dragBoxFromMouseDown.IsEmpty && !dragBoxFromMouseDown.Contains( e.Location ) )
        {
          // Once the pointer leaves the drag box, the mode is chosen from the press point, not the
          // current one, with the same precedence as SetCursor: corners, then the top and bottom
          // bands, then the left and right bands, then the interior for Move.
          cursor = mouseDown;
          Rectangle clientRect = GetChildRectangle();
          if ( grabRect[0].Contains( cursor ) )
            dragMode = DragMode.TopLeft;
          else if ( grabRect[2].Contains( cursor ) )
            dragMode = DragMode.TopRight;
          else if ( grabRect[4].Contains( cursor ) )
            dragMode = DragMode.BottomRight;
          else if ( grabRect[6].Contains( cursor ) )
            dragMode = DragMode.BottomLeft;
          else if ( ( cursor.X >= clientRect.Left && cursor.X <= clientRect.Right ) &&
                    ( cursor.Y < clientRect.Top || cursor.Y >= clientRect.Bottom ) )
          {
            if ( cursor.Y < clientRect.Top )
              dragMode = DragMode.Top;
            else
              dragMode = DragMode.Bottom;
          }
          else if ( ( cursor.Y >= clientRect.Top && cursor.Y <= clientRect.Bottom ) &&
                    ( cursor.X < clientRect.Left || cursor.X >= clientRect.Right ) )
          {
            if ( cursor.X < clientRect.Left )
              dragMode = DragMode.Left;
            else
              dragMode = DragMode.Right;
          }
          else if ( clientRect.Contains( cursor ) )
            dragMode = DragMode.Move;
        }
      }
      SetCursor( cursor );
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );
      // Any release ends the drag and restores the default cursor, whichever button went up.
      this.EndResizeChild( Cursors.Default );
    }
    #endregion Mouse handlers

    #region WndProc
    /// <summary>
    /// With WS_EX_TRANSPARENT set, skipping the background leaves what lies beneath visible inside
    /// the frame.
    /// </summary>
    protected override void OnPaintBackground( PaintEventArgs e )
    {
      // don't paint the background... it will mess us up.
    }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        cp.ExStyle |= 0x20; // WS_EX_TRANSPARENT; ensures that Paint messges are handled.
        return cp;
      }
    }
    #endregion WndProc
  }
}
