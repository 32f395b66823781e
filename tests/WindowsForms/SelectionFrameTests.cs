/*
 * Tests SelectionFrameManager with real pointer and key input. Surface puts a 400x300 panel at the
 * top-left of the screen, holding a label and a picture that are both registered with the manager.
 * Its helpers turn panel points into xdotool commands and pump after each one, so the form has
 * handled the input before any assertion. The tests cover click, Ctrl-click, dragging, release,
 * resizing with a handle, alignment, mirroring and locking.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ValviDor.Windows.Forms;
using Xunit;

namespace Tests.WindowsForms
{
    /// <summary>
    /// Selection frames driven by real mouse and keyboard input (xdotool) under Xvfb.
    /// </summary>
    public class SelectionFrameTests
    {
        /// <summary>
        /// The label is added with false and the picture with true; the picture's frame then
        /// reports MaintainAspectRatio.
        /// </summary>
        class Surface : Form
        {
            public Panel Panel = new Panel();
            public Label Label = new Label();
            public PictureBox Picture = new PictureBox();
            public SelectionFrameManager Manager;

            public Surface()
            {
                // A fixed screen position, plus the Activate below, keeps panel points predictable
                // and the window focused for xdotool.
                StartPosition = FormStartPosition.Manual;
                Location = new Point(0, 0);
                ClientSize = new Size(400, 300);
                Panel.Bounds = new Rectangle(0, 0, 400, 300);
                Label.Bounds = new Rectangle(20, 20, 100, 30);
                Label.Text = "label";
                Picture.Image = new Bitmap(120, 80);
                Picture.Bounds = new Rectangle(100, 150, 120, 80);
                Panel.Controls.Add(Label);
                Panel.Controls.Add(Picture);
                Controls.Add(Panel);
                Manager = new SelectionFrameManager(Panel);
                // The clip is the whole panel, so a resize that would reach past 400 or 300 is
                // refused.
                Manager.ClipRectangle = new Rectangle(0, 0, 400, 300);
                Manager.Add(Label, false);
                Manager.Add(Picture, true);
                Show();
                Activate();
                Ui.Pump(300);
            }

            // xdotool at a point of the panel
            public void Mouse(Point p, string action)
            {
                // Panel coordinates are turned into screen coordinates. The move and the action go
                // in one xdotool call, and the process is awaited before the pump.
                Point s = Panel.PointToScreen(p);
                Process.Start("xdotool", string.Format("mousemove {0} {1} {2}", s.X, s.Y, action)).WaitForExit();
                Ui.Pump(150);
            }

            // Ctrl is held until the click has been handled
            public void CtrlClick(Point p)
            {
                Mouse(p, "keydown ctrl click 1");
                Mouse(p, "keyup ctrl");
            }

            public void Drag(Point from, Point to)
            {
                Mouse(from, "mousedown 1");
                // Four steps, each a quarter of the way: from (160,190) to (200,210) the pointer
                // passes (170,195), (180,200), (190,205) and (200,210).
                for (int i = 1; i <= 4; i++)
                    Mouse(new Point(from.X + (to.X - from.X) * i / 4, from.Y + (to.Y - from.Y) * i / 4), "");
                Mouse(to, "mouseup 1");
            }
        }

        [Fact]
        public void ClickSelectsCtrlClickAddsDragMovesAndAClickOnTheParentReleases()
        {
            using (Surface s = new Surface())
            {
                // The point (160,190) lies inside the picture at 100..220 by 150..230, and the
                // frame then holds the picture as its first control.
                s.Mouse(new Point(160, 190), "click 1");
                Assert.Equal(1, s.Manager.SelectionFrameCount);
                Assert.Same(s.Picture, s.Manager.PrimaryFrame.Controls[0]);

                // The point (60,35) lies inside the label at 20..120 by 20..50. Ctrl adds the
                // label to the selection, and its frame becomes the primary one.
                s.CtrlClick(new Point(60, 35));
                Assert.Equal(2, s.Manager.SelectionFrameCount);
                Assert.Same(s.Label, s.Manager.PrimaryFrame.GetChild());

                // A drag of (+40,+20) moves both selected controls: the picture from (100,150) to
                // (140,170) and the label from (20,20) to (60,40).
                s.Drag(new Point(160, 190), new Point(200, 210));
                Assert.Equal(new Rectangle(140, 170, 120, 80), s.Manager.GetChildRectangle(s.Picture));
                Assert.Equal(new Rectangle(60, 40, 100, 30), s.Manager.GetChildRectangle(s.Label));

                // A click at (380,20) hits neither control. It releases both frames and puts the
                // picture back on the panel at its moved bounds.
                s.Mouse(new Point(380, 20), "click 1");
                Assert.Equal(0, s.Manager.SelectionFrameCount);
                Assert.Same(s.Panel, s.Picture.Parent);
                Assert.Equal(new Rectangle(140, 170, 120, 80), s.Picture.Bounds);
            }
        }

        [Fact]
        public void AHandleResizesWithinTheClipAndKeepsTheAspect()
        {
            using (Surface s = new Surface())
            {
                s.Mouse(new Point(160, 190), "click 1");
                SelectionFrame frame = s.Manager.PrimaryFrame;
                Assert.True(frame.MaintainAspectRatio);

                // Grabbing 3 px inside the bottom-right corner catches the resize handle.
                Point corner = new Point(frame.Right - 3, frame.Bottom - 3);
                s.Drag(corner, new Point(corner.X + 40, corner.Y + 10));
                Rectangle rc = s.Manager.GetChildRectangle(s.Picture);
                // The drag of +40 across grows the width from 120 to about 160, while the location
                // stays put. The height follows the 120:80 ratio, so about 107, and the ratio
                // stays near 1.5.
                Assert.Equal(new Point(100, 150), rc.Location);
                Assert.InRange(rc.Width, 155, 165);
                Assert.Equal(s.Picture.Size, rc.Size);
                Assert.InRange(rc.Width / (float)rc.Height, 1.4f, 1.6f);

                // a drag that would leave the clip rectangle leaves the frame where it is
                corner = new Point(frame.Right - 3, frame.Bottom - 3);
                // A +300 move would take the right edge past the clip's 400.
                s.Drag(corner, new Point(corner.X + 300, corner.Y));
                Assert.Equal(rc, s.Manager.GetChildRectangle(s.Picture));
            }
        }

        [Fact]
        public void AlignAndSameSizeFollowTheFocusedFrame()
        {
            using (Surface s = new Surface())
            {
                s.Mouse(new Point(60, 35), "click 1");
                s.CtrlClick(new Point(160, 190));
                // The picture was Ctrl-clicked last, so the label's left takes the picture's 100,
                // and aligning releases every frame.
                s.Manager.Align(SelectionFrameManager.Alignment.Lefts);
                Assert.Equal(0, s.Manager.SelectionFrameCount);
                Assert.Equal(100, s.Label.Left);

                // The label now spans 100..200, so (110,35) hits it. SameSize gives it the
                // picture's 120x80 and keeps its location at (100,20).
                s.Mouse(new Point(110, 35), "click 1");
                s.CtrlClick(new Point(160, 190));
                s.Manager.Align(SelectionFrameManager.Alignment.SameSize);
                Assert.Equal(new Size(120, 80), s.Label.Size);
                Assert.Equal(new Point(100, 20), s.Label.Location);
            }
        }

        [Fact]
        public void AlignFollowsAFrameThatHoldsAButton()
        {
            using (Surface s = new Surface())
            {
                // The button spans 200..280 by 40..70, so (240,55) selects it; it was clicked
                // last, so both lefts become 200.
                Button button = new Button();
                button.Bounds = new Rectangle(200, 40, 80, 30);
                s.Panel.Controls.Add(button);
                s.Manager.Add(button, false);
                s.Mouse(new Point(60, 35), "click 1");
                s.CtrlClick(new Point(240, 55));
                s.Manager.Align(SelectionFrameManager.Alignment.Lefts);
                Assert.Equal(200, s.Label.Left);
                Assert.Equal(200, button.Left);
            }
        }

        [Fact]
        public void MirrorFlipsTheSelectedPictureAndLockStopsSelection()
        {
            using (Surface s = new Surface())
            {
                s.Mouse(new Point(160, 190), "click 1");
                // libgdiplus flips no bitmap that it has drawn once, so the frame gets a new one
                Bitmap image = new Bitmap(120, 80);
                // A 10x10 blue block at the top-left. Mirror moves it to the top-right, where
                // (115,5) falls, and Flip then moves it to the bottom, where (115,75) falls.
                for (int x = 0; x < 10; x++)
                    for (int y = 0; y < 10; y++)
                        image.SetPixel(x, y, Color.Blue);
                s.Picture.Image = image;
                s.Manager.Rotate(SelectionFrameManager.Rotation.Mirror);
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(115, 5).ToArgb());
                s.Manager.Rotate(SelectionFrameManager.Rotation.Flip);
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(115, 75).ToArgb());
                // Mirroring is called once more with no image, and the test goes on past it.
                s.Picture.Image = null;
                s.Manager.Rotate(SelectionFrameManager.Rotation.Mirror);

                s.Mouse(new Point(380, 20), "click 1");
                // After the release, locking the manager makes a click on the picture select
                // nothing.
                s.Manager.Locked = true;
                s.Mouse(new Point(160, 190), "click 1");
                Assert.Equal(0, s.Manager.SelectionFrameCount);
            }
        }
    }
}
