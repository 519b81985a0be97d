/*
 * Checks the single-instance pipe, the choice to keep running when the window is closed, and the
 * notification shown after a scan while hidden. The first test drives PipeClient and PipeServer
 * directly against pipe names of its own. The others start MainForm through the base class and
 * then read its forms, controls and registry values after each step.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace MelneNo.Tests
{
    public class BackgroundTests : MelneNoTest
    {
        [Fact]
        public void SecondStartShowsTheHiddenWindowEveryTime()
        {
            // A fresh pipe name per run keeps this listener from meeting another instance or an
            // earlier test's server.
            MainForm.pipeName = "MelneNo-tests-" + Guid.NewGuid().ToString("N");
            MainForm form = Start(true);
            Assert.False(form.Visible);

            // Two rounds show that the hidden window is shown again after the first message, so
            // the listener still answers a second one.
            for (int i = 0; i < 2; i++)
            {
                Assert.True(new PipeClient().Send("show", MainForm.pipeName));
                WaitFor(() => form.Visible);
                Assert.True(form.Visible);
                form.Hide();
            }
            // With no server on that name, Send gives up after the 200 passed and returns false.
            Assert.False(new PipeClient().Send("show", MainForm.pipeName + "-none", 200));

            // Two hundred non-ASCII characters check that a long message arrives whole on a
            // listener of its own.
            string received = null, message = new string('\u00e9', 200);
            PipeServer server = new PipeServer();
            server.PipeMessage += text => received = text;
            server.Listen(MainForm.pipeName + "-long");
            Assert.True(new PipeClient().Send(message, MainForm.pipeName + "-long"));
            WaitFor(() => received != null);
            Assert.Equal(message, received);
        }

        [Fact]
        public void ClosingAsksWhetherToKeepRunningAndKeepsTheAnswer()
        {
            MainForm form = Start();

            // Closing the question without answering leaves the window open.
            Answering("MinimizeForm", question => question.Close(), form.Close);
            Assert.True(form.Visible);

            Answering("MinimizeForm", question =>
            {
                Find<CheckBox>(question, "chkDontAskAgain").Checked = true;
                Find<Button>(question, "btnYES").PerformClick();
            }, form.Close);
            Assert.False(form.Visible);
            Assert.Equal("1", AppProperties.GetAppRegString("run_in_background"));

            form.Visible = true;
            form.Close();
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);

            AppProperties.SetAppRegString("run_in_background", "0");
            form.Visible = true;
            form.Close();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void ScanWhileHiddenOpensNotifyFormWhoseButtonShowsTheDrivers()
        {
            MainForm form = Start(true);

            Assert.NotNull(form.frmNotify);
            Assert.Equal("2 Drivers Outdated", Find<Label>(form.frmNotify, "lblOutdatedDrivers").Text);
            Find<Button>(form.frmNotify, "btnUpdateAll").PerformClick();
            Assert.True(form.Visible);
            Assert.True(Find<Panel>(form, "pnlDrivers").Visible);
            Assert.Null(form.frmNotify);
        }
    }
}
