using System;
using System.Windows.Forms;
using TPMSConfigUtility;
using Xunit;

namespace Tests.Program
{
    public class Form1Tests
    {
        [Fact]
        public void ConnectShowsTheSimulatorsBoxInfo()
        {
            TPMSConfigUtility.Program.Simulate = true;
            using (Form1 form = new Form1())
            {
                form.Show();
                var messages = Ui.Answer(() => Ui.Click(form, "uxConnect"));
                Assert.Empty(messages);
                Assert.Equal("7.09", Ui.Find<Label>(form, "uxInfo0").Text);
                Assert.Equal("Lite", Ui.Find<Label>(form, "uxInfo4").Text);
                Assert.Equal("Disconnect", Ui.Find<Button>(form, "uxConnect").Text);
            }
        }

        [Fact]
        public void ABadTypedPincodeIsRefused()
        {
            TPMSConfigUtility.Program.Simulate = true;
            using (Form1 form = new Form1())
            {
                form.Show();
                Ui.Find<TextBox>(form, "uxPincode").Text = new string('Y', tpmsSensorId.PINCODE_LENGTH);
                var messages = Ui.Answer(() => Ui.Click(form, "uxAuthorise"));
                Assert.Single(messages);
                Assert.Contains("Invalid Pincode", messages[0]);
            }
        }
    }
}
