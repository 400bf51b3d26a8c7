/*
 * Drives the firmware updater's window through FirmwareUpdaterWindow. It covers the start-up
 * update download and a re-check, the advanced and simple firmware lists, driver installation, the
 * debug window, the serial port wrapper, and account sign-in. The window and the files it writes
 * to the working directory are shared state. For that reason, parallel test runs are disabled for
 * the assembly and the class sits in a named collection. Most tests first wait for the start-up
 * check, since the window checks for updates when it opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FirmwareUpdate;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    [Collection("FirmwareUpdater")]
    public class FirmwareUpdaterTests
    {
        /// <summary>
        /// The five firmware files the update check downloads. The check also sees one name
        /// pointing outside the folder, which must be skipped.
        /// </summary>
        static readonly string[] AllUpdates = { "Phoenix_92_WS2812.hex", "Phoenix_107_APA102.hex", "Phoenix_107_APA102_WS2812.hex", "Phoenix_V2_107_APA102_WS2812.hex", "Infinity_Wand_92.hex" };

        static void WaitForUpdates(FirmwareUpdaterWindow window)
        {
            // The tests treat both the log line and the file for Infinity_Wand_92.hex as the sign
            // that a check has finished.
            FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("Downloading Update Infinity_Wand_92.hex") && File.Exists("Infinity_Wand_92.hex"));
        }

        [Fact]
        public void StartShowsTheWindowAndChecksForUpdates()
        {
            using (var window = new FirmwareUpdaterWindow())
            {
                WaitForUpdates(window);
                Assert.Contains("Checking for updates...", window.Log);
                // Controls are read through window.Call so that the UI thread owning them does the
                // reading.
                Assert.Equal(new[] { "Filename", "Description" }, window.Call(() => window.Control<ListView>("lstFiles").Columns.Cast<ColumnHeader>().Select(x => x.Text).ToArray()));
                FirmwareUpdaterWindow.WaitFor(() => window.Control<Label>("lblHoopStatus").Text == "Device Status: NOT FOUND");
                // Start-up also leaves the driver batch file and the original settings file in the
                // working directory.
                Assert.True(File.Exists(Path.Combine("Windows7", "InstallDrivers.bat")) && File.Exists(Path.Combine("OriginalFiles", "settings.cfg")));
            }
        }

        [Fact]
        public void CheckForUpdatesDownloadsEachFirmwareAndSkipsBadFileNames()
        {
            using (var window = new FirmwareUpdaterWindow())
            {
                WaitForUpdates(window);
                // Deleting one update makes the second check download it again. A second log line
                // for the last file marks the end of that check.
                File.Delete("Phoenix_92_WS2812.hex");
                window.ClickMenu("checkForUpdatesToolStripMenuItem");
                FirmwareUpdaterWindow.WaitFor(() => Regex.Matches(window.Log, "Downloading Update Infinity_Wand_92.hex").Count == 2);

                Assert.All(AllUpdates, x => Assert.True(File.Exists(x)));
                Assert.Contains("Skipping update with invalid file name '../Phoenix_92_outside.hex'", window.Log);
                // The skipped name is refused on disk as well: nothing is written one folder up.
                Assert.False(File.Exists(Path.Combine("..", "Phoenix_92_outside.hex")));
                Assert.Equal(5, window.Form.Updates.Count);
            }
        }

        [Fact]
        public void AdvancedModeListsEveryUpdateAndLocalFilesAndSimpleModeTheHoopsRevision()
        {
            using (var window = new FirmwareUpdaterWindow())
            {
                WaitForUpdates(window);
                // A single Intel HEX end-of-file record makes a local build, which advanced mode
                // must list beside the downloads.
                File.WriteAllText("Local_Build.hex", ":00000001FF");
                // With later set, the click returns while the handler shows its warning box, which
                // AnswerMessageBox then closes with OK.
                window.ClickMenu("advancedModeToolStripMenuItem", later: true);
                window.AnswerMessageBox("Warning!", "OK");
                FirmwareUpdaterWindow.WaitFor(() => window.Files.Contains("Local_Build.hex"));
                Assert.Equal(AllUpdates.Concat(new[] { "Local_Build.hex" }).OrderBy(x => x), window.Files.OrderBy(x => x));

                // Toggling back to simple mode after setting the revision rebuilds the list with
                // only that revision's files.
                window.Form.Hoop.BoardRevision = 92;
                window.ClickMenu("advancedModeToolStripMenuItem");
                Assert.Equal(new[] { "Infinity_Wand_92.hex", "Phoenix_92_WS2812.hex" }, window.Files.OrderBy(x => x));
                window.Form.Hoop.BoardRevision = 107;
                // Switching to revision 107 takes a round trip: into advanced mode, answering its
                // warning, then back to simple mode, which rebuilds the list.
                window.ClickMenu("advancedModeToolStripMenuItem", later: true);
                window.AnswerMessageBox("Warning!", "OK");
                window.ClickMenu("advancedModeToolStripMenuItem");
                Assert.Equal(new[] { "Phoenix_107_APA102_WS2812.hex", "Phoenix_V2_107_APA102_WS2812.hex" }, window.Files.OrderBy(x => x));
            }
        }

        [Fact]
        public void InstallDriversRunsTheBatchFileOfTheWindowsVersion()
        {
            using (var window = new FirmwareUpdaterWindow())
            {
                string folder = Environment.CurrentDirectory;
                window.ClickMenu("installDriversToolStripMenuItem");

                // Linux reports its kernel version, 6.x: the Windows 7 branch, on this 64-bit machine.
                Assert.Contains("Detected Windows7 x64", window.Log);
                string batchFile = File.ReadAllText(Path.Combine("Windows7", "InstallDrivers.bat"));
                // The batch file is rewritten to point at the driver's .inf by its full path, with
                // a backslash. The working directory must be unchanged afterwards.
                Assert.Contains(Path.Combine(folder, "Windows7") + "\\atmel_usb_dfu.inf", batchFile);
                Assert.Equal(folder, Environment.CurrentDirectory);
                Assert.False(window.Form.CheckIfDriversInstalled());
            }
        }

        [Fact]
        public void DebugWindowShowsDeviceMessagesWithTimestampsWhereAsked()
        {
            using (var window = new FirmwareUpdaterWindow())
            {
                window.ClickMenu("openDebugWindowToolStripMenuItem");
                FormDebug debug = window.Dialog<FormDebug>();
                // The lambda reads the text box on the UI thread each time, so WaitFor polls its
                // latest text.
                Func<string> deviceMessages = () => window.Call(() => debug.Controls.Find("txtDeviceMessages", true).Single().Text);

                // A port that was open and is closed now: the next status check reports the lost connection.
                COMPort port = window.Form.Hoop.COMPort;
                port.SerialPort = new System.IO.Ports.SerialPort("hoop-serial-port");
                port.IsOpen = true;
                FirmwareUpdaterWindow.WaitFor(() => deviceMessages().Contains("---Serial connection LOST---"));
                // Each timestamped line starts with a time to the millisecond followed by a colon
                // and a space.
                Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3}: ---Serial connection LOST---", deviceMessages());

                var message = new SerialMessage("hoop says hello\r\n");
                port.LogDebugMessage(message, true);
                // Passing false adds the message without a timestamp, straight after the previous
                // one, as the joined expected text shows.
                port.LogDebugMessage(new SerialMessage("no timestamp\r\n"), false);
                FirmwareUpdaterWindow.WaitFor(() => deviceMessages().Contains("no timestamp"));
                Assert.Contains(message.Timestamp + ": hoop says hello\r\nno timestamp", deviceMessages());
            }
        }

        [Fact]
        public void ClosingALostSerialPortLeavesAPortOpenedAfterIt()
        {
            // The port is disposed and then given a new serial port. The test checks that closing
            // the lost port does not clear or replace the one assigned afterwards. The one-second
            // sleep leaves time for any closing work still running.
            var port = new COMPort { SerialPort = new System.IO.Ports.SerialPort("lost-port") };
            var reopened = new System.IO.Ports.SerialPort("reopened-port");
            port.Dispose();
            port.SerialPort = reopened;
            System.Threading.Thread.Sleep(1000);
            Assert.Same(reopened, port.SerialPort);
        }

        [Fact]
        public void AccountSettingsAreSavedAndLoggedInWithAndTheSavedNameSignsInAtTheNextStart()
        {
            using (var window = new FirmwareUpdaterWindow())
            {
                // The refused name goes first so the log shows a failed sign-in. The valid name
                // then leaves the client signed in.
                foreach (string username in new[] { "Nobody", "SampleUser" })
                {
                    window.ClickMenu("accountSettingsToolStripMenuItem", later: true);
                    AccountSettingsForm settings = window.Dialog<AccountSettingsForm>();
                    window.Call(() => settings.Controls["txtUsername"].Text = username);
                    window.Call(() => settings.Controls["txtPassword"].Text = "secret");
                    // PerformClick is wrapped in a lambda that returns a value so it fits Call's
                    // function form.
                    window.Call(() => { ((Button)settings.Controls["btnSave"]).PerformClick(); return 0; });
                    FirmwareUpdaterWindow.WaitFor(() => !window.Call(() => settings.Visible));
                }
                FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("---FenveVia user 'SampleUser' successfully logged in---"));
                Assert.Contains("---FenveVia user 'Nobody' failed to log in. Syncing will be disabled--", window.Log);
                Assert.True(window.Form.api.IsLoggedIn);
                // The saved password setting must not hold the typed password as it was entered.
                Assert.DoesNotContain("secret", (string)FirmwareUpdaterWindow.Settings["Password"]);
            }
            // A new window built with the saved account must sign in as SampleUser with no input.
            using (var window = new FirmwareUpdaterWindow(keepSavedAccount: true))
            {
                FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("---FenveVia user 'SampleUser' successfully logged in---"));
            }
        }
    }
}
