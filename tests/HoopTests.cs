/*
 * Drives the FirmwareUpdater through FirmwareUpdaterWindow while StandInHoop instances come and
 * go, checking the status label, the log, fields of the form and the files left in
 * StandInHoop.Drive. Each test opens its window first and its hoop second in nested using blocks,
 * so the hoop is disposed before the window closes. The updater reacts on its own, so every check
 * polls with WaitFor rather than reading once. Clicks that open a message box go through Later or
 * ClickMenu(later: true) and are answered by AnswerMessageBox, which keeps the test thread free
 * while the box's modal loop runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenveVia;
using FirmwareUpdate;
using Xunit;
using static Tests.PatternLibraryServer;

namespace Tests
{
    /// <summary>
    /// The FirmwareUpdater's device jobs with the stand-in hoop of stubs/hoop.
    /// </summary>
    [Collection("FirmwareUpdater")]
    public class HoopTests
    {
        /// <summary>
        /// Exact label text once a hoop is mounted; WaitForStatus compares with ==, so any change
        /// of wording or spacing in the label must be made here too.
        /// </summary>
        const string MassStorage = "Device Status: MASS_STORAGE - /media/PHOENIX (/media/PHOENIX)";

        /// <summary>
        /// The label is read on the UI thread through Control, which invokes; a status that never
        /// appears ends in a TimeoutException after the given seconds.
        /// </summary>
        static void WaitForStatus(FirmwareUpdaterWindow window, string status, int seconds = 30)
        {
            FirmwareUpdaterWindow.WaitFor(() => window.Control<Label>("lblHoopStatus").Text == status, seconds);
        }

        static void Update(FirmwareUpdaterWindow window, string fileName)
        {
            // Single throws when the list lacks the file or holds it twice, which is why callers
            // first wait for window.Files to contain the name.
            window.Call(() => window.Control<ListView>("lstFiles").Items.Cast<ListViewItem>().Single(x => x.Text == fileName).Selected = true);
            // Call needs a Func and waits for the click to return, so this is only for clicks that
            // start work without a modal box; the no-selection case below uses Later instead.
            window.Call(() => { window.Control<Button>("btnUpdate").PerformClick(); return 0; });
        }

        [Fact]
        public void DeviceStatusFollowsTheHoopAndAnUnconfiguredHoopGetsTheWizard()
        {
            using (var window = new FirmwareUpdaterWindow())
            {
                // With no hoop present, the status has to settle on NOT FOUND before one is
                // plugged in.
                WaitForStatus(window, "Device Status: NOT FOUND");
                using (new StandInHoop("--revision 107 --led APA102"))
                {
                    WaitForStatus(window, MassStorage);
                    Assert.Contains("Detected Phoenix hoop. Revision=107", window.Log);
                    Assert.Equal(LedType.APA102, window.Form.Hoop.LED_TYPE);
                    Assert.DoesNotContain(Application.OpenForms.OfType<ConfigurationWizard>(), x => x.Visible);
                }
                // Disposing the hoop must bring the status back to NOT FOUND before the second
                // hoop arrives, or the wizard check below would see the previous hoop.
                WaitForStatus(window, "Device Status: NOT FOUND");

                using (new StandInHoop("--revision 92 --led NONE"))
                {
                    // A hoop with LED type NONE is unconfigured, so the wizard opens on its own
                    // without any click from the test.
                    ConfigurationWizard wizard = window.Dialog<ConfigurationWizard>();
                    // InvokeRequired is read on the window's UI thread; false there means the
                    // wizard's handle belongs to that same thread.
                    Assert.False(window.Call(() => wizard.InvokeRequired));     // shown on the window's thread
                    Assert.Equal(UpdateOrder.ConfigureFirstThenUpdateFirmware, window.Form._UpdateOrder);
                    // The wizard is driven through its own Invoke because its controls belong to
                    // the UI thread.
                    wizard.Invoke(new Action(() => ((Button)wizard.Controls["btnCancel"]).PerformClick()));
                    WaitForStatus(window, MassStorage);
                    // Cancelling leaves no model, yet the hoop still reaches mass storage status.
                    Assert.Null(wizard.Model);
                }
            }
        }

        [Fact]
        public void ConfigurationGoesToTheHoopWhichRestartsWithTheNewValues()
        {
            using (var window = new FirmwareUpdaterWindow())
            using (new StandInHoop("--revision 92 --led NONE"))
            {
                ConfigurationWizard wizard = window.Dialog<ConfigurationWizard>();
                wizard.Invoke(new Action(() =>
                {
                    ((RadioButton)wizard.Controls["rbRevision107"]).Checked = true;
                    ((CheckBox)wizard.Controls["chkUpgraded"]).Checked = true;
                    // Hoop starts as revision 92 with LED NONE; the values set here must reach the
                    // hoop's info file below.
                    wizard.Controls["txtSerial"].Text = "SN-777";
                    ((Button)wizard.Controls["btnOK"]).PerformClick();
                }));

                // The log only grows, so once the final message shows, the earlier waiting message
                // has to be in it already.
                FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("Configuration complete. Waiting for hoop to restart..."));
                Assert.Contains("Waiting for configuration to complete...", window.Log);
                WaitForStatus(window, MassStorage);
                // LED_TYPE comes out as WS2812 although the hoop started with NONE, so it follows
                // from the wizard's choices.
                Assert.Contains("BOARD_VERSION=107\r\nLED_TYPE=WS2812\r\nSERIAL=SN-777", StandInHoop.Info);
            }
        }

        [Fact]
        public void UpdateFirmwareFlashesTheSelectedFileAndRestartsTheHoop()
        {
            // Drivers are installed before the window opens, so the update goes straight to the
            // bootloader step instead of installing them.
            StandInHoop.Run("install-driver");
            using (var window = new FirmwareUpdaterWindow())
            using (new StandInHoop("--revision 92 --led WS2812"))
            {
                FirmwareUpdaterWindow.WaitFor(() => window.Files.Contains("Phoenix_92_WS2812.hex"));
                Update(window, "Phoenix_92_WS2812.hex");

                FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("Update SUCCESSFUL!"));
                string log = window.Log;
                // The positions in the log check that driver check, bootloader setup, flashing and
                // validation happened in that order.
                Assert.True(log.IndexOf("Drivers found.") < log.IndexOf("Configuring bootloader...")
                    && log.IndexOf("Configuring bootloader...") < log.IndexOf("Bootloader found. Performing firmware update...")
                    && log.IndexOf("Bootloader found.") < log.IndexOf("Validating..."));
                WaitForStatus(window, MassStorage);
                Assert.Equal(FirmwareUpdater.FirmwareUpdateStatus.Success, window.Form.firmwareUpdateStatus);
            }
        }

        [Fact]
        public void UpdateFirmwareFailsForACorruptFileMissingDriversOrNoSelection()
        {
            using (var window = new FirmwareUpdaterWindow())
            using (new StandInHoop("--revision 92 --led WS2812"))
            {
                // Clicking Update with nothing selected shows a message box with an empty title;
                // Later lets the test answer it while the modal loop runs.
                window.Later(() => window.Control<Button>("btnUpdate").PerformClick());
                window.AnswerMessageBox("", "OK");
                // No hoop wait starts when nothing was selected.
                Assert.DoesNotContain("Waiting for hoop...", window.Log);

                StandInHoop.Run("install-driver");
                // The file is written to the window's working folder, which the constructor made
                // the current directory.
                File.WriteAllText("Corrupt.hex", ":10000000714DD2E29E041E9B2D65A72945742800E1\r\n:00000001FF\r\n");
                // Advanced mode asks for confirmation first; only after it is on does the test
                // expect Corrupt.hex in the file list.
                window.ClickMenu("advancedModeToolStripMenuItem", later: true);
                window.AnswerMessageBox("Warning!", "OK");
                FirmwareUpdaterWindow.WaitFor(() => window.Files.Contains("Corrupt.hex"));
                Update(window, "Corrupt.hex");
                FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("Update FAILED."));
                Assert.DoesNotContain("Update SUCCESSFUL!", window.Log);

                // With drivers removed, the update must try to install them and fail, leaving the
                // status Failed.
                StandInHoop.Run("remove-driver");
                Update(window, "Phoenix_92_WS2812.hex");
                FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("Driver installation failed."));
                Assert.Contains("Drivers not installed. Installing drivers...", window.Log);
                Assert.Equal(FirmwareUpdater.FirmwareUpdateStatus.Failed, window.Form.firmwareUpdateStatus);
            }
        }

        [Fact]
        public void FormatAndLoadOriginalFilesLeavesTheOriginalFilesOnTheHoop()
        {
            using (var window = new FirmwareUpdaterWindow())
            using (new StandInHoop("--led WS2812 --file old_pattern.bmp"))
            {
                WaitForStatus(window, MassStorage);
                window.ClickMenu("formatLoadOriginalFilesToolStripMenuItem", later: true);
                window.AnswerMessageBox("Confirm Format & Reload", "Yes");

                // Waiting for the log to end with OK! after the loading line ensures the load step
                // itself has finished, not just the format step.
                FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("Loading files to /media/PHOENIX") && window.Log.EndsWith("OK!\r\n"));
                Assert.Contains("Formatting /media/PHOENIX (/media/PHOENIX)...\r\nOK!", window.Log);
                // The hoop writes its hoopinfo.txt again after the format.
                FirmwareUpdaterWindow.WaitFor(() => File.Exists(Path.Combine(StandInHoop.Drive, "hoopinfo.txt")));
                // Exactly these three files are left, so old_pattern.bmp was wiped by the format.
                Assert.Equal(new[] { "hoopinfo.txt", "rainbow.bmp", "settings.cfg" }, Directory.GetFiles(StandInHoop.Drive).Select(Path.GetFileName).OrderBy(x => x));
                Assert.Equal(File.ReadAllBytes(Path.Combine("OriginalFiles", "rainbow.bmp")), File.ReadAllBytes(Path.Combine(StandInHoop.Drive, "rainbow.bmp")));
            }
        }

        [Fact]
        public void ALinkedHoopGetsItsPatternSetAndARegisteredOneIsOfferedLinking()
        {
            // Of the seeded set, only these three are in S3: zyellow.bmp and the rest fail to download.
            DeleteS3Objects("SampleUser/1/");
            PutS3Object("SampleUser/1/afghan.bmp", "afghan");
            PutS3Object("SampleUser/1/blackstar.bmp", "blackstar");
            PutS3Object("SampleUser/1/zpink.bmp", "zpink");
            using (var window = new FirmwareUpdaterWindow())
            {
                // The login runs on the thread pool so its async work does not wait for the test's
                // synchronization context.
                Assert.True(Task.Run(() => window.Form.api.LoginSynchronous("SampleUser", "any")).Result);
                using (new StandInHoop("--led WS2812 --serial SN123123123 --bluetooth 11:22:33:44:55:66 --file old_pattern.bmp --file settings.cfg --file deviceinfo.txt --file blackstar.bmp"))
                {
                    // The first hoop's bluetooth address is taken to be linked to the seeded
                    // pattern set: zyellow.bmp fails, and up to 60 seconds are allowed for the
                    // downloads before it.
                    FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("Failed to download file 'zyellow.bmp'"), 60);
                    Assert.Contains("Deleting file 'old_pattern.bmp' from device", window.Log);
                    // blackstar.bmp is already on the hoop, so it is kept and not downloaded
                    // again.
                    Assert.DoesNotContain("Downloading file 'blackstar.bmp'", window.Log);
                    Assert.Equal(new[] { "afghan.bmp", "blackstar.bmp", "deviceinfo.txt", "hoopinfo.txt", "settings.cfg", "zpink.bmp" },
                        Directory.GetFiles(StandInHoop.Drive).Select(Path.GetFileName).OrderBy(x => x));
                    // The content is what was put in S3 above, so the file came from S3.
                    Assert.Equal("zpink", File.ReadAllText(Path.Combine(StandInHoop.Drive, "zpink.bmp")));
                }
                FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("Device /media/PHOENIX (/media/PHOENIX) disconnected."));

                using (new StandInHoop("--led WS2812 --serial SN123123123 --bluetooth 0A:0B:0C:0D:0E:77"))
                {
                    // Declined: the sync timer does not ask again while the account's data stays the same.
                    window.AnswerMessageBox("Link Device?", "No");
                    // The sync timer's handler is private and is called by reflection with a null
                    // sender and null arguments, on the thread pool; it must return within 20
                    // seconds.
                    var syncTimerElapsed = typeof(FirmwareUpdater).GetMethod("TmrSyncDevices_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance);
                    Assert.True(Task.Run(() => syncTimerElapsed.Invoke(window.Form, new object[] { null, null })).Wait(20000));
                }
                // Two disconnect messages split the log into three parts, so the second hoop has
                // gone before the third one is plugged in.
                FirmwareUpdaterWindow.WaitFor(() => window.Log.Split(new[] { "disconnected." }, StringSplitOptions.None).Length == 3);

                using (new StandInHoop("--led WS2812 --serial SN123123123 --bluetooth 0A:0B:0C:0D:0E:77"))
                {
                    window.AnswerMessageBox("Link Device?", "Yes");
                    // Calls into async code run on the thread pool, away from the synchronization context of the dialogs.
                    var api = new MelvaLor();
                    Task.Run(() => api.LoginSynchronous("SampleUser", "any")).Wait();
                    PatternLibrary.Models.ConnectedDevice linked = null;
                    FirmwareUpdaterWindow.WaitFor(() => (linked = Task.Run(() => api.GetLinkedDevices()).Result.SingleOrDefault(x => x.Address == "0A:0B:0C:0D:0E:77")) != null);
                    // The link is deleted before the asserts, so the server's data goes back to
                    // how it was even when an assert fails.
                    Task.Run(async () => await Http.DeleteAsync(BaseUrl + "/ConnectedDevice/Delete?connectedDeviceID=" + linked.ID + "&token=" + await Login())).Wait();
                    // The new link is named after the hoop's drive path and tied to the hoop's
                    // serial.
                    Assert.Equal("/media/PHOENIX", linked.Name);
                    Assert.Equal("SN123123123", linked.Device.Serial);
                }
            }
        }
    }
}
