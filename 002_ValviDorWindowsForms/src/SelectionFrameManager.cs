/*
 * Keeps selection frames around the child controls of one parent. A left press on a registered
 * control creates a frame, holding Ctrl adds it to the current selection, and a press on the
 * parent itself releases them all. Each frame's ChildResized is relayed to the other frames with
 * broadcasting off, so a drag on one frame moves or resizes the whole selection without echoing
 * back. Aspect ratios are stored per control at registration and copied into frames as they are
 * created. Align reads a reference value from the focused frame, drives the other frames through
 * ResizeChild, then releases every frame.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ValviDor.Windows.Forms
{
  public class SelectionFrameManager : IDisposable
  {
    /// <summary>
    /// Most recently created frame; Control_MouseDown forwards the press to it right after creating
    /// it.
    /// </summary>
    private SelectionFrame ctrl;
    private List<SelectionFrame> _frames;
    private List<Control> _controls;
    /// <summary>
    /// Width-to-height ratios of controls registered to keep their aspect; a key being present
    /// turns aspect keeping on for that control's frames.
    /// </summary>
    private Dictionary<Control, float> _aspects;
    private Control _parent;
    /// <summary>
    /// Copied into each frame when it is created; changing it later does not reach existing frames.
    /// </summary>
    private Rectangle clipRectangle;
    private EventHandler<SelectionFrameEventArgs> _FrameResized;
    private EventHandler _SelectionChanged;
    /// <summary>
    /// Backs the SelectionFrameCreated event.
    /// </summary>
    private EventHandler<SelectionFrameEventArgs> _SelectionFrameChanged;

    /// <summary>
    /// When true, presses on registered controls neither create nor promote frames; a press on the
    /// parent still releases them.
    /// </summary>
    public bool Locked
    {
      get;
      set;
    }

    public SelectionFrameManager( Control parent )
    {
      Locked = false;
      _parent = parent;
      clipRectangle = Rectangle.Empty;
      _frames = new List<SelectionFrame>();
      _aspects = new Dictionary<Control, float>();
      _controls = new List<Control>();
      // A press on the parent's own surface clears the selection.
      parent.MouseDown += new MouseEventHandler( Parent_MouseDown );
    }

    /// <summary>
    /// Clears the three event handler lists; the mouse handlers stay attached.
    /// </summary>
    public void Dispose()
    {
      _FrameResized = null;
      _SelectionChanged = null;
      _SelectionFrameChanged = null;
    }

    #region Events
    public enum ControlEvent
    {
      Move,
      TabSelect,
      Deleted,
    }

    public class SelectionFrameEventArgs : EventArgs
    {
      private SelectionFrame _frame;
      private bool _complete;

      public SelectionFrameEventArgs( SelectionFrame frame, bool complete )
      {
        _frame = frame;
        _complete = complete;
      }

      public SelectionFrame Frame
      {
        get { return _frame; }
      }

      /// <summary>
      /// Asks the frame for its child each time it is read.
      /// </summary>
      public Control Child
      {
        get { return _frame.GetChild(); }
      }

      public bool Complete
      {
        get { return _complete; }
      }
    }

    public event EventHandler<SelectionFrameEventArgs> FrameResized
    {
      add { _FrameResized += value; }
      remove { _FrameResized -= value; }
    }

    protected virtual void OnFrameResized( SelectionFrameEventArgs e )
    {
      if ( _FrameResized != null )
        _FrameResized( this, e );
    }

    public event EventHandler SelectionChanged
    {
      add { _SelectionChanged += value; }
      remove { _SelectionChanged -= value; }
    }

    protected virtual void OnSelectionChanged( EventArgs e )
    {
      if ( _SelectionChanged != null )
        _SelectionChanged( this, e );
    }

    public event EventHandler<SelectionFrameEventArgs> SelectionFrameCreated
    {
      add { _SelectionFrameChanged += value; }
      remove { _SelectionFrameChanged -= value; }
    }

    protected virtual void OnSelectionFrameCreated( SelectionFrameEventArgs e )
    {
      if ( _SelectionFrameChanged != null )
        _SelectionFrameChanged( this, e );
    }
    #endregion Events

    #region Methods
    /// <summary>
    /// The ratio is taken from the current size, so 200 by 100 gives 2.0; registering the same
    /// control twice with maintainAspect throws because Dictionary.Add rejects a duplicate key, and
    /// each call attaches another MouseDown handler.
    /// </summary>
    public void Add( Control child, bool maintainAspect )
    {
      _controls.Add( child );
      if ( maintainAspect )
        _aspects.Add( child, ( float )child.Width / ( float )child.Height );
      child.MouseDown += new MouseEventHandler( Control_MouseDown );
    }

    //! Find the selection frame, based on the selected control.
    public SelectionFrame this[Control child]
    {
      get { return Find( child ); }
    }

    public int SelectionFrameCount
    {
      get { return _frames.Count; }
    }

    //! Find the selection frame, based on the selected control.
    public SelectionFrame Find( Control child )
    {
      // Searches by reference; returns null when no frame holds the child, including for a null
      // child.
      foreach ( SelectionFrame frame in _frames )
      {
        Control control = frame.GetChild();
        if ( control != null && Object.ReferenceEquals( control, child ) )
          return frame;
      }
      return null;
    }

    //! Get the available selection frames.
    public List<SelectionFrame> SelectionFrames
    {
      // Returns the live list, so callers that change it change the manager's selection.
      get { return _frames; }
    }

    public SelectionFrame PrimaryFrame
    {
      get
      {
        // Returns the first frame marked primary, or null when none is.
        foreach ( SelectionFrame frame in _frames )
          if ( frame.IsPrimary )
            return frame;
        return null;
      }
    }

    //! Release the control from the selection frame.
    public void Release( Control child )
    {
      // Does nothing when the child has no frame; otherwise the frame leaves the list before its
      // child is released and the frame is disposed.
      SelectionFrame frame = Find( child );
      if ( frame != null )
      {
        _frames.Remove( frame );
        frame.ReleaseChild();
        frame.Dispose();
        OnSelectionChanged( new EventArgs() );
      }
    }

    //! Update the aspect ratio.
    public void SetChildAspectRatio( Control child, float aspect )
    {
      // The indexer adds or replaces, so this also turns on aspect keeping for frames created
      // later for this child; of the existing frames, only the first one holding the child is
      // updated.
      _aspects[child] = aspect;
      foreach ( SelectionFrame frame in _frames )
      {
        Control control = frame.GetChild();
        if ( control != null && Object.ReferenceEquals( control, child ) )
        {
          frame.AspectRatio = aspect;
          break;
        }
      }
    }

    public enum Rotation
    {
      Mirror, Flip
    }

    /// <summary>
    /// Only frames whose first child is a PictureBox with an image are touched, and the image
    /// itself is flipped in place. Rotate180FlipX gives the same result as a vertical flip.
    /// </summary>
    public void Rotate( Rotation rotate )
    {
      foreach ( SelectionFrame frame in _frames )
      {
        if ( frame.Controls[0] is PictureBox && ( ( PictureBox )frame.Controls[0] ).Image != null )
        {
          PictureBox ctrl = ( PictureBox )frame.Controls[0];
          if ( rotate == Rotation.Mirror )
            ctrl.Image.RotateFlip( RotateFlipType.RotateNoneFlipX );
          else if ( rotate == Rotation.Flip )
            ctrl.Image.RotateFlip( RotateFlipType.Rotate180FlipX );
          // RotateFlip changes the bitmap in place without notifying the PictureBox, so the
          // control is invalidated to redraw it.
          frame.Controls[0].Invalidate();
        }
      }
    }

    public enum Alignment
    {
      Lefts,
      Centers,
      Rights,
      Tops,
      Middles,
      Bottoms,
      SameWidth,
      SameHeight,
      SameSize
    }

    //! Align the selected controls.
    public void Align( Alignment align )
    {
      Size size = Size.Empty;

      GrabFrame.DragMode mode = GrabFrame.DragMode.None;
      // The first frame that holds the focus, itself or through its child (a Button takes the
      // focus a frame is given), is the reference. With none, mode stays None and no frame changes.
      foreach ( SelectionFrame frame in _frames )
      {
        size = Size.Empty;
        if ( frame.ContainsFocus )
        {
          switch ( align )
          {
            case Alignment.Lefts:
              size.Width = frame.Left;
              mode = GrabFrame.DragMode.Move;
              break;
            case Alignment.Centers:
              size.Width = frame.Left + frame.Width / 2;
              mode = GrabFrame.DragMode.Move;
              break;
            case Alignment.Rights:
              size.Width = frame.Right;
              mode = GrabFrame.DragMode.Move;
              break;
            case Alignment.Tops:
              size.Height = frame.Top;
              mode = GrabFrame.DragMode.Move;
              break;
            case Alignment.Middles:
              size.Height = frame.Top + frame.Height / 2;
              mode = GrabFrame.DragMode.Move;
              break;
            case Alignment.Bottoms:
              size.Height = frame.Bottom;
              mode = GrabFrame.DragMode.Move;
              break;
            case Alignment.SameWidth:
              size.Width = frame.Width;
              mode = GrabFrame.DragMode.BottomRight;
              break;
            case Alignment.SameHeight:
              size.Height = frame.Height;
              mode = GrabFrame.DragMode.BottomRight;
              break;
            case Alignment.SameSize:
              size.Width = frame.Width;
              size.Height = frame.Height;
              mode = GrabFrame.DragMode.BottomRight;
              break;
          }
          break;
        }
      }

      // Each unfocused frame gets the difference between the reference and its own value: Lefts
      // with a reference Left of 40 and a frame at Left 100 gives a width offset of -60, which
      // Move turns into Left 40; SameWidth with widths 120 and 80 gives +40, which BottomRight
      // adds.
      bool maintainAspect = true;
      Size sizeDelta;
      foreach ( SelectionFrame frame in _frames )
      {
        sizeDelta = size;
        if ( !frame.ContainsFocus )
        {
          switch ( align )
          {
            case Alignment.Lefts:
              sizeDelta.Width -= frame.Left;
              break;
            case Alignment.Centers:
              sizeDelta.Width -= frame.Left + frame.Width / 2;
              break;
            case Alignment.Rights:
              sizeDelta.Width -= frame.Right;
              break;
            case Alignment.Tops:
              sizeDelta.Height -= frame.Top;
              break;
            case Alignment.Middles:
              sizeDelta.Height -= frame.Top + frame.Height / 2;
              break;
            case Alignment.Bottoms:
              sizeDelta.Height -= frame.Bottom;
              break;
            case Alignment.SameWidth:
              sizeDelta.Width -= frame.Width;
              break;
            case Alignment.SameHeight:
              sizeDelta.Height -= frame.Height;
              break;
            case Alignment.SameSize:
              sizeDelta.Width -= frame.Width;
              sizeDelta.Height -= frame.Height;
              break;
          }

          // Aspect keeping is off during the resize so BottomRight does not recompute height from
          // width, and broadcast is off so ctrl_ChildResized does not apply the same delta to the
          // other frames.
          maintainAspect = frame.MaintainAspectRatio;
          frame.MaintainAspectRatio = false;
          frame.ResizeChild( mode, sizeDelta, false, false );
          frame.MaintainAspectRatio = maintainAspect;
          // This call with mode None marks the step complete and refreshes the parent.
          frame.ResizeChild( GrabFrame.DragMode.None, Size.Empty, true, true );
        }
      }
      ReleaseChildren(); // forces a repaint.
    }

    //! Get or set the clipping rectangle.
    public Rectangle ClipRectangle
    {
      get { return clipRectangle; }
      set { clipRectangle = value; }
    }

    //! Get the selected control rectangle.
    public Rectangle GetChildRectangle( Control child )
    {
      // Returns the frame's child rectangle when the control is selected, its bounds when it is
      // only registered, and Rectangle.Empty otherwise.
      SelectionFrame frame = this.Find( child );
      if ( frame != null )
      {
        return frame.GetActualChildRectangle();
      }
      else if ( _controls.Contains( child ) )
      {
        return child.Bounds;
      }

      return Rectangle.Empty;
    }

    private void ctrl_ChildResized( object sender, GrabFrame.ResizeEventArgs e )
    {
      // Relays the step to every other frame with broadcast off, which keeps the relay from
      // re-entering this handler; FrameResized is raised for each frame, the sender included.
      foreach ( SelectionFrame frame in _frames )
      {
        if ( !Object.ReferenceEquals( frame, sender ) )
          frame.ResizeChild( e.Mode, e.Offset, false, e.Refresh );
        OnFrameResized( new SelectionFrameEventArgs( frame, e.Complete ) );
      }
      SelectionFrame ctrl = sender as SelectionFrame;
      // Paints the parent's pending invalid regions now instead of waiting for the message queue.
      ctrl.Parent.Update();
    }
    #endregion Methods

    #region Child Event Handlers
    public SelectionFrame CreateSelectionFrame( Control child, bool multiple )
    {
      // A single selection first releases every existing frame; a multiple one demotes them, so
      // the new frame is the only primary.
      if ( !multiple )
        ReleaseChildren();
      else
        SetSecondaryStatus();

      ctrl = new SelectionFrame( child );
      ctrl.ClipRectangle = clipRectangle;
      ctrl.Primary = true;
      float aspect = 0f;
      // Only controls registered with an aspect ratio get aspect keeping; the others keep the
      // frame's default.
      if ( _aspects.TryGetValue( child, out aspect ) )
      {
        ctrl.MaintainAspectRatio = true;
        ctrl.AspectRatio = aspect;
      }
      // Every frame shares this handler, which is how a drag on any one of them reaches the rest.
      ctrl.ChildResized += new EventHandler<GrabFrame.ResizeEventArgs>( ctrl_ChildResized );
      _frames.Add( ctrl );
      OnSelectionFrameCreated( new SelectionFrameEventArgs( ctrl, true ) );
      OnSelectionChanged( new EventArgs() );

      return ctrl;
    }

    //! Create a selection frame, based on the selected control.
    private void Control_MouseDown( object sender, MouseEventArgs e )
    {
      if ( Locked )
        return;

      Control control = ( Control )sender;
      if ( ( e.Button & MouseButtons.Left ) == MouseButtons.Left )
      {
        // A registered control that is a direct child of the parent gets a new frame; a modifier
        // of exactly Ctrl adds it to the selection, and the press is forwarded so a drag can start
        // at once; for any other control, a frame found for it becomes primary and every other
        // frame is demoted.
        if ( _parent.Controls.IndexOf( control ) > -1 )
        {
          CreateSelectionFrame( control, Control.ModifierKeys == Keys.Control );
          ctrl.control_MouseDown( sender, e );
        }
        else
        {
          SelectionFrame frame = Find( control );
          if ( frame != null )
          {
            frame.Primary = true;
            foreach ( SelectionFrame f in _frames )
            {
              if ( !Object.ReferenceEquals( f, frame ) )
                f.Primary = false;
            }
          }
        }
      }
    }

    private void Parent_MouseDown( object sender, MouseEventArgs e )
    {
      ReleaseChildren();
    }
    #endregion Child Event Handlers

    #region Private methods
    /// <summary>
    /// Raises SelectionChanged even when there were no frames.
    /// </summary>
    public void ReleaseChildren()
    {
      foreach ( SelectionFrame frame in _frames )
      {
        frame.ReleaseChild();
        frame.Dispose();
      }
      _frames.Clear();
      OnSelectionChanged( new EventArgs() );
    }

    //! Set all other selection frames to be not-primary.
    private void SetSecondaryStatus()
    {
      foreach ( SelectionFrame frame in _frames )
        frame.Primary = false;
    }
    #endregion Private methods

    /// <summary>
    /// Traces each frame's bounds and its z-order index among the parent's controls.
    /// </summary>
    public void DumpZOrder()
    {
      foreach ( SelectionFrame ctrl in _frames )
        Trace.TraceInformation( "Bounds {0} {1}", ctrl.Bounds, ctrl.Parent.Controls.GetChildIndex( ctrl ) );
    }
  }
}
