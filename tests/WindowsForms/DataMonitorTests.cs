/*
 * Tests DataMonitor against a sample object. They check which fields it caches and in what order,
 * and how each kind of formatted value (text, coloured text, a colour, a control) is kept and
 * painted. They also check clearing the object, and the size button, format flag and grid line
 * events. Show puts a styled monitor on a shown form and pumps so it exists on screen before a
 * test uses it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValviDor.Windows.Forms;
using Xunit;

namespace Tests.WindowsForms
{
    public class DataMonitorTests
    {
        /// <summary>
        /// Sample's public fields are what the monitor reads. FormatString turns Level into red
        /// ColorText, with "%" added when the flags are 1, Status into orange, and Strength into
        /// the progress bar set to its value. IsHidden leaves out Secret and Bar.
        /// </summary>
        class Sample : IMonitorObject
        {
            public string Name = "left";
            public int Level = 80;
            public ushort Status = 1;
            public int Strength = 42;
            public int Secret = 7;
            public ProgressBar Bar = new ProgressBar();

            public bool Valid { get { return true; } }

            public void FormatString(string Name, uint FmtFlags, ref object value)
            {
                if (Name == "Level")
                    value = new ColorText(String.Format("{0}{1}", value, FmtFlags == 1 ? "%" : ""), Color.Red);
                else if (Name == "Status")
                    value = Color.Orange;
                else if (Name == "Strength")
                {
                    // Strength 42 lands within a ProgressBar's default range of 0 to 100, so
                    // setting Value does not throw.
                    Bar.Value = (int)value;
                    value = Bar;
                }
                else
                    value = String.Format("{0}", value);
            }

            public bool IsHidden(string Name)
            {
                return Name == "Secret" || Name == "Bar";
            }
        }

        static DataMonitor Show(Form form)
        {
            DataMonitor monitor = new DataMonitor();
            monitor.Text = "Front Left";
            monitor.NullDataString = "No Signal";
            monitor.Bounds = new Rectangle(0, 0, 300, 200);
            monitor.BackColor = Color.Black;
            monitor.ForeColor = Color.Lime;
            form.Controls.Add(monitor);
            form.Show();
            Ui.Pump(50);
            return monitor;
        }

        [Fact]
        public void ShowsEachFieldOfItsObjectThenTheNullString()
        {
            using (Form form = new Form())
            {
                DataMonitor monitor = Show(form);
                Sample sample = new Sample();
                monitor.DataObject = sample;
                Ui.Pump(50);

                var cache = monitor.CopyFieldCache();
                // The keys follow the fields' declared order, and Secret and Bar are left out
                // because IsHidden returns true for them.
                Assert.Equal(new[] { "Name", "Level", "Status", "Strength" }, new System.Collections.Generic.List<string>(cache.Keys).ToArray());
                Assert.Equal("left", cache["Name"]);
                Assert.Equal("80", ((ColorText)cache["Level"]).Text);
                Assert.Equal(Color.Orange, cache["Status"]);
                // The cache holds the bar itself, and the monitor takes it as a visible child.
                Assert.Same(sample.Bar, cache["Strength"]);
                Assert.Same(monitor, sample.Bar.Parent);
                Assert.True(sample.Bar.Visible);

                using (Bitmap shot = new Bitmap(300, 200))
                {
                    // OnPaint is invoked onto a bitmap so the drawing can be checked without
                    // capturing the screen; an orange pixel shows the Status colour was painted.
                    using (Graphics g = Graphics.FromImage(shot))
                        typeof(Control).GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .Invoke(monitor, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 300, 200)) });
                    Assert.True(HasColor(shot, Color.Orange));
                }

                // Clearing the object empties the cache and takes the bar back off the monitor.
                monitor.DataObject = null;
                Assert.Empty(monitor.CopyFieldCache());
                Assert.Null(sample.Bar.Parent);
            }
        }

        /// <summary>
        /// ARGB values are compared because Color equality also compares whether a colour is named,
        /// and a pixel read from a bitmap never is.
        /// </summary>
        static bool HasColor(Bitmap bitmap, Color color)
        {
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                        return true;
            return false;
        }

        [Fact]
        public void TheSizeButtonTogglesAndFlagsReformat()
        {
            using (Form form = new Form())
            {
                DataMonitor monitor = Show(form);
                var sizes = new System.Collections.Generic.List<DataMonitorSize>();
                int flagChanges = 0, gridChanges = 0;
                monitor.SizeButtonClick += (s, e) => sizes.Add(e.Size);
                monitor.FormatFlagsChanged += (s, e) => flagChanges++;
                monitor.GridLinesChanged += (s, e) => gridChanges++;

                Button size = null;
                // The size button is the last Button among the monitor's first child's controls.
                foreach (Control c in monitor.Controls[0].Controls)
                    if (c is Button)
                        size = (Button)c;
                size.PerformClick();
                size.PerformClick();
                // Two clicks alternate between Maximized and Normal.
                Assert.Equal(new[] { DataMonitorSize.Maximized, DataMonitorSize.Normal }, sizes.ToArray());

                monitor.DataObject = new Sample();
                // Setting 1 twice raises FormatFlagsChanged once, so only a real change fires it;
                // Level is then shown as "80%".
                monitor.FormatFlags = 1;
                monitor.FormatFlags = 1;
                monitor.GridLines = true;
                Assert.Equal("80%", ((ColorText)monitor.CopyFieldCache()["Level"]).Text);
                Assert.Equal(1, flagChanges);
                Assert.Equal(1, gridChanges);
            }
        }
    }
}
