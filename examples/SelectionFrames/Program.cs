using System;
using System.Drawing;
using System.Windows.Forms;
using ValviDor.Windows.Forms;

namespace SelectionFrames
{
  /// <summary>
  /// A panel of controls, a picture among them, under a SelectionFrameManager. Click selects,
  /// Ctrl-click adds, a drag moves, a handle resizes, a click on the panel releases; the buttons
  /// align, size, mirror and flip the selection, and lock it.
  /// </summary>
  public class ExampleForm : Form
  {
    private SelectionFrameManager manager;

    public ExampleForm()
    {
      Text = "Selection frames";
      ClientSize = new Size( 860, 400 );

      Panel surface = new Panel();
      surface.Name = "surface";
      surface.Bounds = new Rectangle( 0, 40, 860, 360 );
      surface.BackColor = Color.White;
      Controls.Add( surface );

      Label label = new Label();
      label.Name = "label";
      label.Text = "A label";
      label.BackColor = Color.LightYellow;
      label.Bounds = new Rectangle( 30, 30, 100, 30 );

      Button button = new Button();
      button.Name = "button";
      button.Text = "A button";
      button.Bounds = new Rectangle( 200, 80, 100, 40 );

      Bitmap bitmap = new Bitmap( 120, 80 );
      using ( Graphics g = Graphics.FromImage( bitmap ) )
      {
        g.Clear( Color.SkyBlue );
        g.FillPolygon( Brushes.DarkBlue, new Point[] { new Point( 0, 0 ), new Point( 60, 0 ), new Point( 0, 80 ) } );
      }
      PictureBox picture = new PictureBox();
      picture.Name = "picture";
      picture.Image = bitmap;
      picture.SizeMode = PictureBoxSizeMode.StretchImage;
      picture.Bounds = new Rectangle( 60, 180, 120, 80 );

      surface.Controls.AddRange( new Control[] { label, button, picture } );

      manager = new SelectionFrameManager( surface );
      manager.ClipRectangle = new Rectangle( 0, 0, surface.Width, surface.Height );
      manager.Add( label, false );
      manager.Add( button, false );
      manager.Add( picture, true );

      // tool strip buttons take no focus, so the focused frame stays the one others align to
      ToolStrip tools = new ToolStrip();
      tools.Name = "tools";
      foreach ( SelectionFrameManager.Alignment align in Enum.GetValues( typeof( SelectionFrameManager.Alignment ) ) )
      {
        SelectionFrameManager.Alignment a = align;
        tools.Items.Add( align.ToString(), null, delegate { manager.Align( a ); } );
      }
      tools.Items.Add( "Mirror", null, delegate { manager.Rotate( SelectionFrameManager.Rotation.Mirror ); } );
      tools.Items.Add( "Flip", null, delegate { manager.Rotate( SelectionFrameManager.Rotation.Flip ); } );
      ToolStripButton lockButton = new ToolStripButton( "Lock" );
      lockButton.CheckOnClick = true;
      lockButton.CheckedChanged += delegate { manager.Locked = lockButton.Checked; };
      tools.Items.Add( lockButton );
      Controls.Add( tools );
    }

    [STAThread]
    static void Main()
    {
      Application.Run( new ExampleForm() );
    }
  }
}
