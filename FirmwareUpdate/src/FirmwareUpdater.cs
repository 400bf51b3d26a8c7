/*
 * Runs a desktop window that flashes firmware onto a USB hoop and keeps the files on connected
 * hoop drives matched to an account's pattern set. Load extracts bundled driver and file folders,
 * then starts a one-second heartbeat timer that polls the COM port and the drive lists, and a
 * slower sync timer; both take lock_HeartBeat, so device-list changes and syncs run one at a time.
 * A firmware update runs on a BackgroundWorker that steps RunUpdateProcess through driver, hoop,
 * bootloader and flashing states, while the heartbeat's DoStatusCheck moves Hoop.Status through
 * configuration and restart. Timer and worker threads reach the controls through Invoke-based
 * helpers such as LogMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;
using FirmwareUpdate.Properties;
using System.Drawing;
using System.Diagnostics;
using FenveVia.DriveUtilities;
using System.Management;
using System.IO;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Timers;
using FenveVia;
using System.Xml;
using PatternLibrary.Models;
using PatternLibrary.Models.DTOs;

namespace FirmwareUpdate {
    public partial class FirmwareUpdater : Form {

        [DllImport("Setupapi.dll", EntryPoint = "InstallHinfSection", CallingConvention = CallingConvention.StdCall)]
        public static extern void InstallHinfSection([In] IntPtr hwnd, [In] IntPtr ModuleHandle, [In, MarshalAs(UnmanagedType.LPWStr)] string CmdLineBuffer, int nCmdShow);

        /// <summary>
        /// Client for the account service: login, linked and registered devices, pattern sets, the
        /// last-modified date and API URLs all go through this one instance, and its Authenticated
        /// event supplies the cookie that pattern downloads send.
        /// </summary>
        public FenveVia.MelvaLor api = new FenveVia.MelvaLor();
        /// <summary>
        /// One wizard instance lives as long as the form, so its Model survives between showings;
        /// DoStatusCheck applies a Model that is already set instead of opening the wizard again.
        /// </summary>
        public ConfigurationWizard wizard = new ConfigurationWizard();
        public AccountSettingsForm accountSettingsForm = new AccountSettingsForm();
        /// <summary>
        /// StartProgress replaces this with a new timer each time, so the Stop calls in
        /// StopProgress and FormClosing reach only the most recent one.
        /// </summary>
        private System.Timers.Timer tmrProgress = new System.Timers.Timer();
        /// <summary>
        /// Has no SynchronizingObject, so its Elapsed handler runs on a thread-pool thread, not the
        /// window's thread; every control it touches goes through the Invoke helpers.
        /// </summary>
        private System.Timers.Timer tmrHeartbeat = new System.Timers.Timer();
        /// <summary>
        /// Interval comes from the AccountDataUpdateCheckInterval setting; each pass re-checks
        /// every identified device that is not mid-sync.
        /// </summary>
        private System.Timers.Timer tmrSyncDevices = new System.Timers.Timer();
        /// <summary>
        /// Reports volume arrivals and removals through WMI; its events are only logged, while
        /// device tracking itself comes from the heartbeat's polling.
        /// </summary>
        private ManagementEventWatcher watcher = new ManagementEventWatcher();
        /// <summary>
        /// Hoops currently mounted as formatted drives, matched by drive root name; entries are
        /// added and removed only in CheckForNewOrDisconnectedDevices and enumerated by
        /// SyncPatternSetsWithConnectedDevices, both under lock_HeartBeat.
        /// </summary>
        private List<HoopInfo> IdentifiedDevices = new List<HoopInfo>();
        /// <summary>
        /// The one hoop that the status and update logic act on; its Status is the state that
        /// DoStatusCheck, UpdateHoopConfiguration and UpdateFirmware_DFUProgrammer move forward,
        /// and its COM port carries configuration commands. It is a separate object from the
        /// entries in IdentifiedDevices.
        /// </summary>
        public HoopInfo Hoop = new HoopInfo();
        private FormDebug DebugWindow;
        /// <summary>
        /// Firmware entries read from the downloaded update list; cleared before each parse and
        /// filtered into lstFiles by RefreshFirmwareList.
        /// </summary>
        public List<UpdateInfo> Updates = new List<UpdateInfo>();
        private Thread watcherThread;

        //delegates
        private delegate void AddUpdateToListDelegate(UpdateInfo updateInfo);
        /// <summary>
        /// Each UI helper below uses its own delegate type to call itself again through Invoke when
        /// it is reached from a timer or worker thread.
        /// </summary>
        private delegate void LogMessageDelegate(string obj);
        private delegate void RefreshFirmwareListDelegate();
        private delegate void SetSelectedUpdateDelegate(int obj);
        private delegate void SetUpdateButtonStatusDelegate();
        private delegate void UpdateHoopStatusLabelDelegate(string obj);
        public delegate void DeviceConnectedDelegate(object sender, HoopInfo args);
        public delegate void DeviceDisconnectedDelegate(object sender, HoopInfo args);
        /// <summary>
        /// Raised from the heartbeat thread while lock_HeartBeat is held, so their handlers run
        /// inside that lock and hold up later ticks and sync passes, which wait on it.
        /// </summary>
        public event EventHandler<HoopInfo> DeviceConnected;
        public event EventHandler<HoopInfo> DeviceDisconnected;

        //variables
        public BackgroundWorker bwHoopStatusCheck = new BackgroundWorker();

        /// <summary>
        /// Serializes heartbeat ticks with each other and with sync passes; System.Timers ticks can
        /// overlap when one tick runs longer than the one-second interval.
        /// </summary>
        private object lock_HeartBeat = new object();
        /// <summary>
        /// When set, RefreshFirmwareList lists updates for every board revision and also every .hex
        /// file in the current directory.
        /// </summary>
        private bool AdvancedMode;
        /// <summary>
        /// Last account data date seen; it starts at DateTime.MinValue, so any real date from the
        /// server counts as a change at the first check.
        /// </summary>
        private DateTime UserLastDataModifiedDate;
        /// <summary>
        /// Cookie header value in name=value form, set by Api_Authenticated and null until a login
        /// succeeds.
        /// </summary>
        private string patternLibraryCookie;
        /// <summary>
        /// Time of the last change of firmwareUpdateStatus; RunUpdateProcess measures its
        /// one-minute and three-minute hints from it.
        /// </summary>
        public DateTime firmwareUpdateStatusChanged = DateTime.Now;

        /// <summary>
        /// Step of the running firmware update, written by the update worker and read by
        /// SetUpdateButtonStatus on every heartbeat tick to decide whether the button is enabled.
        /// </summary>
        public FirmwareUpdateStatus firmwareUpdateStatus;

        //Wait For Hoop Parameters
        private bool bReportedLongWaitForBootloader_Unknown = false;

        /// <summary>
        /// Each flag lets its slow-progress hint be logged at most once per update run;
        /// RunUpdateProcess clears all four when a run starts.
        /// </summary>
        private bool bReportedLongWaitForBootloader_Unformatted = false;
        private bool bReportedLongWaitForBootloader_Formatted = false;
        private bool bReportedLongWaitForHoop = false;

        public FirmwareUpdater() {
            this.InitializeComponent();
            //Mono knows the window's thread (InvokeRequired) only once its handle exists, and runs Load while it creates
            //a visible window's handle: created here, the threads that Load starts log through Invoke.
            this.CreateHandle();

            Util.FirmwareUpdaterInstance = this;
        }

        /// <summary>
        /// Wires events, extracts the bundled folders, starts the background timers, begins the
        /// update check, warns when not elevated, starts drive watching and logs in with saved
        /// credentials. Init has to stay ahead of anything that reads the extracted driver or file
        /// folders.
        /// </summary>
        private void FirmwareUpdater_Load(object sender, EventArgs e) {
            // Subscribed before the automatic login below, so the cookie from a successful login
            // is captured for pattern downloads.
            api.Authenticated += Api_Authenticated;

            // Subscribed before the heartbeat starts, because the first tick finds
            // IdentifiedDevices empty and reports every already mounted hoop drive as newly
            // connected.
            this.DeviceConnected += FirmwareUpdater_DeviceConnected;
            this.DeviceDisconnected += FirmwareUpdater_DeviceDisconnected;

            //FormDebug
            DebugWindow = new FormDebug();
            DebugWindow.FirmwareUpdater = this;
            // Showing and then hiding the form at once creates its window handle without leaving
            // the debug window on screen.
            DebugWindow.Visible = true;
            DebugWindow.Visible = false;

            // Whatever opens the wizard, from the menu or from a heartbeat tick, the settings are
            // applied in wizard_FormClosed.
            this.wizard.FormClosed += this.wizard_FormClosed;

            lstFiles.MultiSelect = false;
            lstFiles.BorderStyle = BorderStyle.FixedSingle;
            lstFiles.Scrollable = true;
            lstFiles.ForeColor = Color.White;
            // Two columns at half the list width each; AddUpdateToList puts the file name in the
            // first and UpdateInfo.Hint in the second.
            lstFiles.Columns.Insert(0, "Filename", lstFiles.Width / 2, HorizontalAlignment.Left);
            lstFiles.Columns.Insert(1, "Description", lstFiles.Width / 2, HorizontalAlignment.Left);

            // InstallDrivers later looks up the Windows7 and WindowsXP folders and the format menu
            // copies OriginalFiles, all of which this call writes into the current directory.
            Init();

            //bwHoopStatusCheck

            bwHoopStatusCheck.WorkerSupportsCancellation = true;
            bwHoopStatusCheck.DoWork += bwHoopStatusCheck_DoWork;
            // This worker only sleeps until FormClosing cancels it.
            bwHoopStatusCheck.RunWorkerAsync();

            //tmrHeartbeat
            tmrHeartbeat.Interval = 1000;
            // Every tick runs the COM port lookup and DoStatusCheck under lock_HeartBeat.
            tmrHeartbeat.Start();
            tmrHeartbeat.Elapsed += TmrHeartbeat_Tick;

            //tmrSyncDevices
            tmrSyncDevices.Interval = double.Parse(System.Configuration.ConfigurationManager.AppSettings["AccountDataUpdateCheckInterval"]);
            // The setting is read as milliseconds; a missing or non-numeric value makes
            // double.Parse throw, and Load stops at that point.
            tmrSyncDevices.Start();
            tmrSyncDevices.Elapsed += TmrSyncDevices_Elapsed;

            // CheckForUpdates returns an empty list at once; the downloaded list is logged later
            // from worker threads.
            this.LogMessage(this.CheckForUpdates());

            tableLayoutPanel1.BackColor = Color.Transparent;
            lblHoopStatus.BackColor = Color.Transparent;

            //Check for Administrator privileges

            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Membership in the built-in Administrators role decides only whether the warning
            // below is printed; nothing else depends on it.
            bool isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            if (!isAdmin) {
                this.LogMessage("------------------WARNING-----------------------");
                this.LogMessage("FirmwareUpdater has detected it is running with limited permissions.");
                this.LogMessage("This could interfere with the functionality of the program. For best results, please run the application with Administrator rights.");
                this.LogMessage("To do this follow these steps:");
                this.LogMessage(" - Run the program by right-clicking 'FirmwareUpdater.exe'");
                this.LogMessage(" - Choose 'Run as Administrator'");
                this.LogMessage("-----------------------------------------------------------\r\n");
            }

            // Failure to start the WMI watcher is swallowed inside, so Load goes on without the
            // drive event lines.
            this.StartDriveWatcher();

            //Auto login if already logged in previously
            string username = null;
            string pword = null;
            // Both saved settings must be non-empty for a login attempt; the stored password
            // passes through Util.UnprotectPassword before it is used.
            if (Properties.Settings.Default["Username"] != null) {
                username = Properties.Settings.Default["Username"].ToString();
            }
            if (Properties.Settings.Default["Password"] != null) {
                pword = Util.UnprotectPassword(Properties.Settings.Default["Password"].ToString());
            }
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(pword)) {
                // The login runs asynchronously and the continuation only logs the outcome;
                // patternLibraryCookie is set by the Authenticated event, not here.
                api.Login(username, pword).ContinueWith(t => {
                    string msg = "";
                    if (t.Result) {
                        msg = string.Format("---FenveVia user '{0}' successfully logged in---", username);
                        this.LogMessage(msg);
                    } else {
                        msg = string.Format("---FenveVia user '{0}' failed to log in. Syncing will be disabled--", username);
                        this.LogMessage(msg);
                    }
                });
            }

            this.FormClosing += this.FirmwareUpdater_FormClosing;

            //Add handler for Hoop's COM port
            this.Hoop.COMPort.MessageReceivedEvent += this.COMPort_MessageReceivedEvent;
            // COM port messages are routed by the two handlers below: device-level text to the
            // debug window, the rest to the main log.
            this.Hoop.COMPort.LogMessageEvent += this.COMPort_LogMessageEvent;
        }

        private void COMPort_LogMessageEvent(object sender, LogMessageParameters e) {
            // Device-level messages keep their own timestamp flag and go only to the debug window;
            // every other type is appended to txtLog.
            if (e.Type == MessageType.DeviceLevel) {
                //log detailed debug messages
                this.DebugWindow.LogDebugMessage(e.Message, e.PrintTimestamp);
            } else {
                //print normal messages
                this.LogMessage(e.Message);
            }
        }

        private void COMPort_MessageReceivedEvent(object sender, SerialMessage e) {
            // Raw serial traffic is written to the debug window without a timestamp.
            this.DebugWindow.LogDebugMessage(e, false);
        }

        /// <summary>
        /// The timer is stopped for the whole pass and restarted after it, so a slow sync cannot
        /// overlap the next one and the interval counts from the end of each pass; a failure is
        /// logged and the timer still restarts.
        /// </summary>
        private void TmrSyncDevices_Elapsed(object sender, ElapsedEventArgs e) {
            tmrSyncDevices.Stop();
            try {
                lock (lock_HeartBeat) {     //the heartbeat adds and removes the devices, and syncs a new one
                    this.SyncPatternSetsWithConnectedDevices();
                }
            } catch (Exception ex) {
                this.LogMessage(string.Format("Pattern set sync failed: {0}", ex.Message));
            }

            tmrSyncDevices.Start();
        }

        private void FirmwareUpdater_DeviceDisconnected(object sender, HoopInfo device) {
            // Only logs; the device was already removed from IdentifiedDevices before this event
            // was raised.
            this.LogMessage(string.Format("Device {0} ({1}) disconnected.", device.DriveInfo.VolumeLabel, device.DriveInfo.Name));
        }

        private void FirmwareUpdater_DeviceConnected(object sender, HoopInfo device) {
            // Runs at once on the heartbeat thread, inside lock_HeartBeat, before the same tick
            // looks for disconnected drives.
            this.CheckForDeviceAndPatternSetUpdates(device);
        }

        /// <summary>
        /// Example with a stored date D: the server reports D again, so a device whose
        /// LastSyncResult is Complete is skipped, while a fresh device or one left at
        /// CompleteWithErrors goes on to the association check and possibly a sync.
        /// </summary>
        private void CheckForDeviceAndPatternSetUpdates(HoopInfo device) {
            //1. Get last modified date from server if not already set
            //2. If the current pattern set has been modified since the last time the server was synced OR the device hasn't been synced yet, determine if we're allowed to sync
            //3. Get all info for the pattern set on the server synchronously
            //4. Get list of files on the SD Card

            var currentModifiedDate = api.GetLastDataModifiedDate();
            // A null date from the server skips everything. The stored date is shared by all
            // devices, so once one device's check stores it, another device goes on only while its
            // own LastSyncResult is not Complete.
            if (currentModifiedDate != null &&
                (UserLastDataModifiedDate != currentModifiedDate || device.LastSyncResult != SyncResult.Complete)) {
                UserLastDataModifiedDate = currentModifiedDate.Value;

                // Blocks until both account device lists arrive and sets device.LinkedDevice or
                // device.RegisteredDevice, which the sync and the link request below read.
                var association = this.GetDeviceAssociationStatus(device, null);
                if (association == DeviceAssociationStatus.LinkedOnly || association == DeviceAssociationStatus.RegisteredAndLinked) {
                    this.SyncPatternSetWithDevice(device);
                } else if (association == DeviceAssociationStatus.RegisteredOnly) {
                    // The dialog is shown from the heartbeat thread, so lock_HeartBeat stays held
                    // and later ticks wait until the user answers.
                    if (MessageBox.Show("This device is registered but doesn't appear to be linked for automatic syncing. Do you want to link it now?", "Link Device?", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                        var connectedDevice = new DTOConnectedDevice() {
                            Name = device.DriveInfo.VolumeLabel,
                            Address = device.BLUETOOTH_ADDRESS,
                            DeviceID = device.RegisteredDevice.ID
                        };
                        // No sync happens in this pass after linking, and LastSyncResult is not
                        // touched here.
                        api.CreateLinkedDevice(connectedDevice);
                    } else {
                        device.LastSyncResult = SyncResult.Complete;    //not asked again until the account's data changes
                    }
                } else if (association == DeviceAssociationStatus.Unknown && !string.IsNullOrEmpty(device.BLUETOOTH_ADDRESS)) {
                    // Without a registration the link is built from the Bluetooth address alone,
                    // so an Unknown device reporting no address is not offered a link.
                    if (MessageBox.Show("This device doesn't appear to be associated with your account. Do you want to link it now?", "Link Device?", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                        var connectedDevice = new DTOConnectedDevice() {
                            Name = device.DriveInfo.VolumeLabel,
                            Address = device.BLUETOOTH_ADDRESS
                        };
                        api.CreateLinkedDevice(connectedDevice);
                    } else {
                        device.LastSyncResult = SyncResult.Complete;
                    }
                }
            }
        }

        /// <summary>
        /// Makes the drive's root folder match the linked pattern set by deleting extra files and
        /// then downloading missing ones. SyncStatus stays Syncing for the duration and is set back
        /// to Idle in finally, so SyncPatternSetsWithConnectedDevices skips the device meanwhile
        /// and picks it up again even after an exception.
        /// </summary>
        private void SyncPatternSetWithDevice(HoopInfo device) {
            device.SyncStatus = SyncStatus.Syncing;
            try {
                // With no pattern set assigned nothing is changed on the drive and LastSyncResult
                // keeps its earlier value.
                if (device.LinkedDevice.PatternSet != null) {
                    PatternSet patternSet = api.GetPatternSet(device.LinkedDevice.PatternSet.ID);

                    var deleteErrors = this.DeleteFilesNotPresentInPatternSet(device, patternSet);
                    var downloadErrors = this.DownloadFilesFromPatternSetNotPresentOnDevice(device, patternSet);

                    var syncErrors = deleteErrors.Concat(downloadErrors);

                    // Any recorded error gives CompleteWithErrors, which
                    // CheckForDeviceAndPatternSetUpdates treats as unfinished and retries on later
                    // passes.
                    if (syncErrors.Where(x => x.Type == SyncErrorType.DeleteFailure).Any() || syncErrors.Where(y => y.Type == SyncErrorType.DownloadFailure).Any()) {
                        device.LastSyncResult = SyncResult.CompleteWithErrors;
                    } else {
                        device.LastSyncResult = SyncResult.Complete;
                    }
                }
            } finally {
                device.SyncStatus = SyncStatus.Idle;
            }
        }

        /// <summary>
        /// Only names are compared, exactly and case-sensitively: a file already in the drive's
        /// root folder under the same name is kept even if its contents differ. Subfolders are not
        /// listed.
        /// </summary>
        private List<SyncError> DownloadFilesFromPatternSetNotPresentOnDevice(HoopInfo device, PatternSet patternSet) {
            var errors = new List<SyncError>();

            //Get list of files to send
            DirectoryInfo di = new DirectoryInfo(device.DriveInfo.Name);
            FileInfo[] patternFiles = di.GetFiles();

            var webClient = new WebClient();
            webClient.Headers.Add(HttpRequestHeader.Cookie, patternLibraryCookie);    //private patterns load only for their owner
            foreach (var file in patternSet.Files) {
                if (!patternFiles.Where(x => x.Name == file.Name).Any()) {
                    // IsPlainFileName rejects path separators and dot names, so the Path.Combine
                    // below keeps the target in the drive's root folder; a rejected name is
                    // recorded as a download error.
                    if (!IsPlainFileName(file.Name)) {
                        string invalidMsg = string.Format("Skipping file with invalid name '{0}'", file.Name);
                        LogMessage(invalidMsg);
                        errors.Add(new SyncError() {
                            Message = invalidMsg,
                            Type = SyncErrorType.DownloadFailure
                        });
                        continue;
                    }
                    LogMessage(string.Format("Downloading file '{0}' to device '{1}' ({2}) from pattern set '{3}'", file.Name, device.DriveInfo.VolumeLabel, device.DriveInfo.Name, patternSet.Name));
                    try {
                        // Each file is fetched synchronously from the API's URL for it; one
                        // failure is logged and recorded, and the loop goes on with the rest.
                        webClient.DownloadFile(api.GetApiURL(file.URL), Path.Combine(device.DriveInfo.Name, file.Name));
                    } catch (Exception) {
                        string msg = string.Format("Failed to download file '{0}'", file.Name);
                        LogMessage(msg);
                        errors.Add(new SyncError() {
                            Message = msg,
                            Type = SyncErrorType.DownloadFailure
                        });
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Lists only top-level files, so subfolders and their contents are never deleted; failures
        /// are collected rather than stopping the loop.
        /// </summary>
        private List<SyncError> DeleteFilesNotPresentInPatternSet(HoopInfo device, PatternSet patternSet) {
            var errors = new List<SyncError>();

            //get the current list of files available to the device
            DirectoryInfo di = new DirectoryInfo(device.DriveInfo.Name);
            FileInfo[] deviceFiles = di.GetFiles();
            List<string> filesToDelete = new List<string>();

            foreach (var file in deviceFiles) {
                // Example: the drive holds a.bin, settings.cfg and b.bin and the pattern set lists
                // only a.bin; b.bin is deleted, while settings.cfg stays as one of the three
                // housekeeping names.
                if (file.Name != "hoopinfo.txt" &&
                    file.Name != "deviceinfo.txt" &&
                    file.Name != "settings.cfg" &&
                    !patternSet.Files.Where(x => x.Name == file.Name).Any()) {    //this is a device file, and not a file used by the device for housekeeping, that isn't in the pattern set
                    filesToDelete.Add(file.Name);
                }
            }

            foreach (var fileToDelete in filesToDelete) {
                var fileToDeletePath = Path.Combine(device.DriveInfo.Name, fileToDelete);
                LogMessage(string.Format("Deleting file '{0}' from device '{1}' ({2}) not found in pattern set '{3}'", fileToDelete, device.DriveInfo.VolumeLabel, device.DriveInfo.Name, patternSet.Name));
                // A failed delete is logged and recorded, and the remaining files are still tried.
                try {
                    System.IO.File.Delete(fileToDeletePath);
                } catch (Exception) {
                    string msg = string.Format("Failed to delete file '{0}'", fileToDelete);
                    LogMessage(msg);
                    errors.Add(new SyncError() {
                        Message = msg,
                        Type = SyncErrorType.DownloadFailure
                    });
                }
            }

            return errors;
        }

        private void Api_Authenticated(object sender, LoginFenveViaResponse args) {
            // Joined into one Cookie header value, name=value, that
            // DownloadFilesFromPatternSetNotPresentOnDevice sends with every pattern file request.
            patternLibraryCookie = args.cookie_name + "=" + args.cookie;
        }

        /// <summary>
        /// Result of matching a hoop against the account: linked by Bluetooth address, registered
        /// by serial, both, or neither.
        /// </summary>
        enum DeviceAssociationStatus {
            RegisteredOnly,
            LinkedOnly,
            RegisteredAndLinked,
            Unknown
        }

        /// <summary>
        /// Fetches the hoop's version information, requests the account's linked and registered
        /// device lists, and matches the hoop against both. Matches are stored on the hoop and
        /// described in messages.
        /// </summary>
        private DeviceAssociationStatus GetDeviceAssociationStatus(HoopInfo hoop, List<string> messages) {
            // A null list is replaced by a local one, so callers that pass null simply lose the
            // messages.
            if (messages == null) {
                messages = new List<string>();
            }

            //Get info from the Hoop firmware
            hoop.GetHoopVersion(hoop.DriveInfo);

            //Check the FenveVia dataset
            var linkedDevicesResult = api.GetLinkedDevices();
            // Both requests are started before any waiting, so they run at the same time.
            var registeredDevicesResult = api.GetRegisteredDevices();

            // The outer Result blocks the calling thread until both lists are in; a failed request
            // rethrows from there wrapped in an AggregateException.
            return Task.WhenAll(linkedDevicesResult, registeredDevicesResult).ContinueWith<DeviceAssociationStatus>(t => {
                var linkedDevices = linkedDevicesResult.Result;
                var registeredDevices = registeredDevicesResult.Result;

                // Case is ignored and null counts as empty, so an account address ab12 matches a
                // hoop reporting AB12. SingleOrDefault throws when two account entries match the
                // same hoop.
                var linkedDeviceMatchesBLEAddress = linkedDevices.SingleOrDefault(x => ((x.Address ?? "").ToUpper() == (hoop.BLUETOOTH_ADDRESS ?? "").ToUpper()));
                var registeredDeviceMatchesSerial = registeredDevices.SingleOrDefault(x => ((x.Serial ?? "").ToUpper() == (hoop.SERIAL ?? "").ToUpper()));

                // A match on both lists wins over a single match; a linked match alone wins over a
                // registered match alone.
                if (linkedDeviceMatchesBLEAddress != null && registeredDeviceMatchesSerial != null) {
                    messages.Add(string.Format("Device '{1}' ({0}) matched a linked device ({2}) and a registered device ({3}) associated with your account.",
                                hoop.DriveInfo.Name, hoop.DriveInfo.VolumeLabel, linkedDeviceMatchesBLEAddress.Name, registeredDeviceMatchesSerial.Name));
                    hoop.RegisteredDevice = registeredDeviceMatchesSerial;
                    hoop.LinkedDevice = linkedDeviceMatchesBLEAddress;
                    return DeviceAssociationStatus.RegisteredAndLinked;
                } else if (linkedDeviceMatchesBLEAddress != null) {
                    messages.Add(string.Format("Device '{1}' ({0}) matched a linked device ({2}) associated with your account.", hoop.DriveInfo.Name, hoop.DriveInfo.VolumeLabel, linkedDeviceMatchesBLEAddress.Name));
                    hoop.LinkedDevice = linkedDeviceMatchesBLEAddress;
                    return DeviceAssociationStatus.LinkedOnly;
                } else if (registeredDeviceMatchesSerial != null) {
                    messages.Add(string.Format("Device '{1}' ({0}) matched a registered device ({2}) associated with your account but is not yet linked for automatic updates.",
                                hoop.DriveInfo.Name, hoop.DriveInfo.VolumeLabel, registeredDeviceMatchesSerial.Name));
                    hoop.RegisteredDevice = registeredDeviceMatchesSerial;
                    return DeviceAssociationStatus.RegisteredOnly;
                } else {
                    return DeviceAssociationStatus.Unknown;
                }
            }).Result;
        }

        private void FirmwareUpdater_FenveViaApiAuthenticated(object sender, string args) {
        }

        /// <summary>
        /// Asks WMI for volume change events of type 2 (arrival) and 3 (removal); if building or
        /// starting the query fails, the exception is dropped and the program runs without these
        /// log lines.
        /// </summary>
        private void StartDriveWatcher() {
            try {
                WqlEventQuery query = new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2 OR EventType = 3");
                watcher.EventArrived += Watcher_EventArrived;
                watcher.Query = query;
                watcher.Start();
            } catch (Exception ex) {
                ex.ToString();
                //not much other graceful handling to do here...
            }
        }

        private void Watcher_EventArrived(object sender, EventArrivedEventArgs e) {
            // EventType and DriveName are read from the event's properties; only types 2 and 3 are
            // logged, matching the query's filter.
            int eventType = int.Parse(e.NewEvent.Properties["EventType"].Value.ToString());
            string driveName = e.NewEvent.Properties["DriveName"].Value.ToString();
            if (eventType == 2) {   //device arrival
                string message = string.Format("****Device {0} Connected***\r\n", driveName);
                LogMessage(message);
                this.DebugWindow.LogDebugMessage(message, true);

            } else if (eventType == 3) {   //device removal
                string message = string.Format("***Device {0} Disconnected****\r\n", driveName);
                LogMessage(message);
                this.DebugWindow.LogDebugMessage(message, true);
            }
        }

        /// <summary>
        /// Disposes the hoop's COM port first, then stops the three timers, asks the status worker
        /// to cancel and detaches and disposes the WMI watcher.
        /// </summary>
        private void FirmwareUpdater_FormClosing(object sender, FormClosingEventArgs e) {
            if (this.Hoop != null && this.Hoop.COMPort != null)
                this.Hoop.COMPort.Dispose();

            tmrHeartbeat.Stop();
            tmrProgress.Stop();
            tmrSyncDevices.Stop();
            bwHoopStatusCheck.CancelAsync();
            watcher.EventArrived -= Watcher_EventArrived;
            watcher.Dispose();
        }

        private void TmrHeartbeat_Tick(object sender, EventArgs e) {
            // Both checks run under the lock, so a tick that is still running makes the next one
            // wait rather than run beside it.
            lock (lock_HeartBeat) {
                this.DoCOMPortCheck();
                this.DoStatusCheck();
            }
        }

        private void bwHoopStatusCheck_DoWork(object sender, DoWorkEventArgs e) {
            // Only sleeps in one-second steps until CancelAsync from FormClosing sets
            // CancellationPending.
            while (!bwHoopStatusCheck.CancellationPending) {
                try {
                    Thread.Sleep(1000);
                } catch (Exception ex) {
                    ex.ToString();
                }
            }
        }

        private void DoCOMPortCheck() {
            // Looked up again on every tick; other code checks COMPort.IsOpen to choose between
            // serial commands and drive-based ones.
            this.Hoop.COMPort.FindCOMPort();
        }

        /// <summary>
        /// Advances Hoop.Status from what the drive lists show now. Three waiting states each watch
        /// for one change; every other state is worked out fresh each tick. It then refreshes the
        /// menu, the status label and the update button.
        /// </summary>
        private void DoStatusCheck() {



            // Runs first, so connection handlers, and any sync they start, finish before
            // Hoop.Status is examined in this tick.
            this.CheckForNewOrDisconnectedDevices();

            try {
                DriveInfo device = null;
                // After configuration was sent, no formatted drive being left is taken as the hoop
                // acting on it and going into a restart.
                if (this.Hoop.Status == HoopStatusInfo.WAITING_FOR_CONFIGURATION_TO_COMPLETE) {
                    if (DriveMonitor.GetFormattedDevices().Count <= 0) {
                        //if formatted devices hits 0, we've finished waiting for the hoop to finish processing the configuration
                        this.LogMessage("Configuration complete. Waiting for hoop to restart...");
                        this.Hoop.Status = HoopStatusInfo.RESTARTING;
                    }
                } else if (this.Hoop.Status == HoopStatusInfo.RESTARTING) {
                    // The restart is done once the hoop shows up as either a bootloader or a
                    // formatted drive; the bootloader takes precedence, and a formatted drive
                    // becomes the label's device.
                    if ((DriveMonitor.GetBootloaderDevices().Count > 0) || (FenveVia.DriveMonitor.GetFormattedDevices().Count > 0)) {
                        if (_UpdateOrder == UpdateOrder.UpdateFirmwareThenConfigure) {
                            this.LogMessage("Hoop restarted successfully. Okay, we're all set! You may unplug your hoop now.");
                        }

                        if (DriveMonitor.GetBootloaderDevices().Count > 0) {
                            this.Hoop.Status = HoopStatusInfo.BOOTLOADER;
                        } else if (DriveMonitor.GetFormattedDevices().Count > 0) {
                            this.Hoop.Status = HoopStatusInfo.MASS_STORAGE;
                            device = DriveMonitor.GetFormattedDevices()[0];
                        }
                    }
                } else if (this.Hoop.Status == HoopStatusInfo.WAITING_FOR_BOOTLOADER) {
                    // While the update waits for the bootloader, only a bootloader device changes
                    // the status; a still-mounted hoop drive is ignored.
                    if (DriveMonitor.GetBootloaderDevices().Count > 0) {
                        this.Hoop.Status = HoopStatusInfo.BOOTLOADER;
                    }
                } else {
                    // Otherwise the first match wins in this order: bootloader, formatted drive,
                    // unformatted drive, nothing. Only the first drive of a list is used.
                    if (DriveMonitor.GetBootloaderDevices().Count > 0) {
                        this.Hoop.Status = HoopStatusInfo.BOOTLOADER;
                    } else if (DriveMonitor.GetFormattedDevices().Count > 0) {
                        device = DriveMonitor.GetFormattedDevices()[0];
                        // This setup runs once on the step into MASS_STORAGE, not every tick, so
                        // the version read, the list refresh and the wizard do not repeat while
                        // the hoop stays connected.
                        if (this.Hoop.Status != HoopStatusInfo.MASS_STORAGE) {
                            this.Hoop.GetHoopVersion(device);

                            this.LogMessage("Detected Phoenix hoop. Revision=" + this.Hoop.BoardRevision);
                            this.RefreshFirmwareList();

                            //check to see if we need to prompt for hoop configuration
                            this.Hoop.Status = HoopStatusInfo.MASS_STORAGE;

                            // A hoop with on-board configuration but no LED type set is configured
                            // before flashing. _UpdateOrder changes only while NoSpecifiedOrder,
                            // so the first order chosen sticks.
                            if (this.Hoop.SupportsNonVolatileConfiguration && this.Hoop.LED_TYPE == LedType.NotConfigured) {
                                if (_UpdateOrder == UpdateOrder.NoSpecifiedOrder) {
                                    _UpdateOrder = UpdateOrder.ConfigureFirstThenUpdateFirmware;
                                }
                                if (wizard.Model == null) {
                                    this.BeginInvoke(new Action(() => this.wizard.ShowDialog()));   //on the window's thread, without holding the heartbeat
                                } else {
                                    // A wizard Model from an earlier showing is applied at once,
                                    // still on the heartbeat thread.
                                    this.UpdateHoopConfiguration(wizard.Model, this.Hoop);
                                }
                            } else if (!this.Hoop.SupportsNonVolatileConfiguration) {
                                if (_UpdateOrder == UpdateOrder.NoSpecifiedOrder) {
                                    // A hoop without on-board configuration gets firmware first;
                                    // its wizard is opened unless it is already on screen, and
                                    // BeginInvoke returns without waiting for it.
                                    _UpdateOrder = UpdateOrder.UpdateFirmwareThenConfigure;
                                }
                                if (wizard.Visible != true) {
                                    this.BeginInvoke(new Action(() => wizard.ShowDialog()));
                                }
                            }
                        }
                    } else if (DriveMonitor.GetUnformattedDevices().Count > 0) {
                        // An unformatted drive is shown in the label, but nothing is done to it
                        // here.
                        device = DriveMonitor.GetUnformattedDevices()[0];
                        this.Hoop.Status = HoopStatusInfo.MASS_STORAGE_UNFORMATTED;
                    } else {
                        this.Hoop.Status = HoopStatusInfo.NOT_FOUND;
                    }
                }

                // Refreshed every tick from the current Hoop.Status, so the menu, label and button
                // follow status changes made on any thread within about a second.
                this.UpdateMenuItemStates();
                this.UpdateHoopStatus(this.Hoop.Status, device);

                SetUpdateButtonStatus();
            } catch (Exception ex) {
                // Any failure in this tick, including the rethrow from
                // CheckForNewOrDisconnectedDevices, is dropped; the timer keeps firing and the
                // next tick starts over.
                ex.ToString();
            }
        }

        /// <summary>
        /// Runs under lock_HeartBeat, so the heartbeat cannot add or remove entries while the
        /// foreach walks IdentifiedDevices. Devices still Syncing are skipped.
        /// </summary>
        private void SyncPatternSetsWithConnectedDevices() {
            foreach (var hoop in this.IdentifiedDevices) {
                if (hoop.SyncStatus == SyncStatus.Idle) {
                    CheckForDeviceAndPatternSetUpdates(hoop);
                }
            }
        }

        /// <summary>
        /// Compares the mounted formatted drives with IdentifiedDevices by drive root name.
        /// Example: one tick sees E:\ and F:\ and adds a new HoopInfo for each; a later tick sees
        /// only E:\, so F:\ is removed and DeviceDisconnected fires for it. A drive that comes back
        /// gets a fresh HoopInfo with none of its old sync state.
        /// </summary>
        private void CheckForNewOrDisconnectedDevices() {
            try {
                List<DriveInfo> formattedDevices = DriveMonitor.GetFormattedDevices();
                foreach (var device in formattedDevices) {
                    if (!(this.IdentifiedDevices.Where(x => x.DriveInfo.Name == device.Name).Any())) {
                        //This is a new device
                        var newHoop = new HoopInfo() { DriveInfo = device };
                        this.IdentifiedDevices.Add(newHoop);
                        if (DeviceConnected != null) {
                            // Raised synchronously, so the connection handler's sync check
                            // finishes before the removal pass below.
                            this.DeviceConnected(this, newHoop);
                        }

                    }
                }

                // ToList walks a copy because entries are removed from the list inside the loop.
                foreach (var device in this.IdentifiedDevices.ToList()) {
                    if (!formattedDevices.Where(x => x.Name == device.DriveInfo.Name).Any()) {
                        //This device is no longer connected
                        this.IdentifiedDevices.Remove(device);
                        if (DeviceDisconnected != null) {
                            this.DeviceDisconnected(this, device);
                        }
                    }
                }
            } catch (Exception) {
                throw;
            }
        }

        private void UpdateMenuItemStates() {
            try {
                // The wizard menu item is usable only for a hoop with on-board configuration that
                // is currently MASS_STORAGE; in every other case it is disabled and greyed.
                if (this.Hoop.SupportsNonVolatileConfiguration && this.Hoop.Status == HoopStatusInfo.MASS_STORAGE) {
                    this.runConfigurationWizardToolStripMenuItem.Enabled = true;
                    this.runConfigurationWizardToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
                } else {
                    this.runConfigurationWizardToolStripMenuItem.Enabled = false;
                    this.runConfigurationWizardToolStripMenuItem.ForeColor = System.Drawing.Color.LightGray;
                }
            } catch (Exception ex) {
                ex.ToString();
            }
        }

        /// <summary>
        /// Runs on the window's thread after every close of the wizard. A null Model leaves
        /// everything as it is; otherwise a hoop with on-board configuration is sent the settings
        /// and any other hoop gets its firmware list rebuilt.
        /// </summary>
        private void wizard_FormClosed(object sender, FormClosedEventArgs e) {
            HoopConfigModel Model = ((ConfigurationWizard)sender).Model;
            if (Model != null) {
                if (this.Hoop.SupportsNonVolatileConfiguration) {
                    this.UpdateHoopConfiguration(Model, this.Hoop);
                } else {
                    this.RefreshFirmwareList();
                }
            }
        }

        /// <summary>
        /// Builds a command script from the wizard Model and sends it to the hoop. Example:
        /// Revision 107, IsUpgraded false, Serial X1 gives the lines flash BOARD_VERSION 107, flash
        /// LED_TYPE APA102, flash SERIAL "X1", and reset.
        /// </summary>
        private void UpdateHoopConfiguration(HoopConfigModel Model, HoopInfo hoop) {
            StringBuilder s = new StringBuilder();

            // Only revisions 92 and 107 add the board and LED lines; any other revision sends just
            // the optional serial and the reset.
            if (Model.Revision == 92) {
                s.AppendLine("flash BOARD_VERSION 92");
                s.AppendLine("flash LED_TYPE WS2812");
            } else if (Model.Revision == 107) {
                s.AppendLine("flash BOARD_VERSION 107");
                if (Model.IsUpgraded) {
                    s.AppendLine("flash LED_TYPE WS2812");
                } else {
                    s.AppendLine("flash LED_TYPE APA102");
                }
            }

            if (!string.IsNullOrEmpty(Model.Serial)) {
                // The serial is wrapped in double quotes inside the command line.
                s.AppendLine(string.Format("flash SERIAL \"{0}\"", Model.Serial));
            }

            // Always last, after every flash line.
            s.AppendLine("reset");

            // The script is sent only when exactly one formatted drive is mounted; with none or
            // several nothing is sent and Hoop.Status is left as it was.
            if (DriveMonitor.GetFormattedDevices().Count == 1) {
                DriveInfo device = DriveMonitor.GetFormattedDevices()[0];

                // Both callers pass this.Hoop, so the port tested and the port written are the
                // same; the script is sent one line per SendData call.
                if (this.Hoop.COMPort.IsOpen) {
                    StringReader reader = new StringReader(s.ToString());
                    string line = "";
                    while ((line = reader.ReadLine()) != null) {
                        hoop.COMPort.SendData(line);
                    }
                } else {
                    // Without an open port the whole script is handed, with the drive, to
                    // Util.CreateRunNow.
                    FenveVia.Util.CreateRunNow(device, s.ToString());
                }

                this.LogMessage("Waiting for configuration to complete...");
                // DoStatusCheck now waits for the formatted drive to go away, then treats the hoop
                // as restarting.
                this.Hoop.Status = HoopStatusInfo.WAITING_FOR_CONFIGURATION_TO_COMPLETE;

                this.SetUpdateButtonStatus();
            }
        }

        /// <summary>
        /// Marshals to the button's thread with a blocking Invoke. The button is disabled while
        /// configuration is pending; otherwise NotStarted, Success and Failed enable it, and
        /// CheckDrivers, WaitForHoop and WaitForBootloader disable it.
        /// </summary>
        private void SetUpdateButtonStatus() {
            if (btnUpdate.InvokeRequired) {
                btnUpdate.Invoke(new SetUpdateButtonStatusDelegate(SetUpdateButtonStatus));
            } else {
                if (this.Hoop.Status == HoopStatusInfo.WAITING_FOR_CONFIGURATION_TO_COMPLETE) {
                    btnUpdate.Enabled = false;
                } else {
                    if (firmwareUpdateStatus == FirmwareUpdateStatus.Failed
                        || firmwareUpdateStatus == FirmwareUpdateStatus.Success
                        || firmwareUpdateStatus == FirmwareUpdateStatus.NotStarted) {
                        btnUpdate.Enabled = true;
                    } else {
                        btnUpdate.Enabled = false;
                    }
                }
            }
        }

        private void UpdateHoopStatusLabel(string label) {
            // Invoke waits until the label is set on the window's thread.
            if (lblHoopStatus.InvokeRequired) {
                lblHoopStatus.Invoke(new UpdateHoopStatusLabelDelegate(UpdateHoopStatusLabel), new object[] { label });
            } else {
                lblHoopStatus.Text = label;
            }
        }

        /// <summary>
        /// MASS_STORAGE and MASS_STORAGE_UNFORMATTED read the drive passed in; when it is null the
        /// exception is caught and the label keeps its old text. Statuses without a case also leave
        /// the label unchanged.
        /// </summary>
        private void UpdateHoopStatus(HoopStatusInfo status, DriveInfo device) {
            try {
                switch (status) {
                    case HoopStatusInfo.BOOTLOADER:
                        this.UpdateHoopStatusLabel("Device Status: BOOTLOADER");
                        break;

                    case HoopStatusInfo.MASS_STORAGE:
                        this.UpdateHoopStatusLabel("Device Status: MASS_STORAGE - " + device.VolumeLabel + " (" + device.Name + ")");
                        break;

                    case HoopStatusInfo.MASS_STORAGE_UNFORMATTED:
                        this.UpdateHoopStatusLabel("Device Status: MASS_STORAGE - UNFORMATTED (" + device.Name + ")");
                        break;

                    case HoopStatusInfo.NOT_FOUND:
                        this.UpdateHoopStatusLabel("Device Status: NOT FOUND");
                        break;

                    case HoopStatusInfo.RESTARTING:
                        this.UpdateHoopStatusLabel("Device Status: Waiting for device to restart...");
                        break;

                    case HoopStatusInfo.WAITING_FOR_BOOTLOADER:
                        this.UpdateHoopStatusLabel("Device Status: Waiting for bootloader...");
                        break;

                    case HoopStatusInfo.WAITING_FOR_CONFIGURATION_TO_COMPLETE:
                        this.UpdateHoopStatusLabel("Device Status: Waiting for configuration to complete...");
                        break;
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Starts the update on a new BackgroundWorker with the selected file name. Entries from
        /// the update list carry their UpdateInfo in Tag; .hex files added in advanced mode have no
        /// Tag, so their shown text is used as the file name.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e) {
            if (lstFiles.SelectedItems.Count > 0) {
                this.StartProgress();
                ListViewItem item = lstFiles.SelectedItems[0];

                if (item != null) {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += bw_DoUpdate;
                    string updateFileName = "";
                    if (item.Tag != null) {
                        updateFileName = ((UpdateInfo)item.Tag).FileName;
                    } else {
                        updateFileName = item.Text;
                    }
                    bw.RunWorkerAsync(updateFileName);
                } else {
                    LogMessage("Please select a firmware file from the list.");
                }
                this.StopProgress();
            } else {
                MessageBox.Show("Please select a firmware file from the list.");
            }
        }

        /// <summary>
        /// Calls RunUpdateProcess again and again until it reaches Success or Failed; each call
        /// advances through whatever states can finish now and otherwise only polls the drives.
        /// </summary>
        private void bw_DoUpdate(object sender, DoWorkEventArgs e) {
            // Reset first so RunUpdateProcess begins with its driver check and clears the hint
            // flags.
            firmwareUpdateStatus = FirmwareUpdateStatus.NotStarted;
            while (firmwareUpdateStatus != FirmwareUpdateStatus.Success && firmwareUpdateStatus != FirmwareUpdateStatus.Failed) {
                try {
                    RunUpdateProcess((string)e.Argument);
                } catch (Exception) {
                    throw;
                }
            }
        }

        /// <summary>
        /// The state blocks are tested in order within one call, so a call can run straight
        /// through. Example: drivers present and the hoop already in bootloader mode: NotStarted
        /// moves to WaitForHoop, the bootloader is seen and the state becomes WaitForBootloader,
        /// and the same call flashes and ends at Success or Failed.
        /// </summary>
        private void RunUpdateProcess(string updateFileName) {
            if (firmwareUpdateStatus == FirmwareUpdateStatus.NotStarted) {
                this.bReportedLongWaitForBootloader_Unknown = false;
                this.bReportedLongWaitForBootloader_Unformatted = false;
                this.bReportedLongWaitForBootloader_Formatted = false;
                this.bReportedLongWaitForHoop = false;

                // CheckDrivers holds while a possibly long driver install runs, which keeps the
                // update button disabled on the next heartbeat.
                firmwareUpdateStatus = FirmwareUpdateStatus.CheckDrivers;
                if (this.EnsureDriversInstalled()) {
                    this.LogMessage("Waiting for hoop...");
                    firmwareUpdateStatus = FirmwareUpdateStatus.WaitForHoop;
                    this.firmwareUpdateStatusChanged = DateTime.Now;
                } else {
                    firmwareUpdateStatus = FirmwareUpdateStatus.Failed;
                    this.firmwareUpdateStatusChanged = DateTime.Now;
                }
            }

            if (firmwareUpdateStatus == FirmwareUpdateStatus.WaitForHoop) {
                // Logged once per run when more than one minute passes in WaitForHoop without a
                // hoop drive or bootloader appearing.
                if ((DateTime.Now - firmwareUpdateStatusChanged).TotalMinutes > 1 && !this.bReportedLongWaitForHoop) {
                    this.LogMessage("This seems to be taking longer than expected.");
                    this.LogMessage(" - Please ensure that your hoop is plugged in and turned on. ");
                    this.LogMessage(" - If it is, try unplugging & plugging it back in. ");
                    this.bReportedLongWaitForHoop = true;
                }

                // A hoop already in bootloader mode skips the bootloader request entirely.
                if (DriveMonitor.GetBootloaderDevices().Count > 0) {
                    firmwareUpdateStatus = FirmwareUpdateStatus.WaitForBootloader;
                    this.firmwareUpdateStatusChanged = DateTime.Now;
                } else if (FenveVia.Util.GetFormattedDevices().Count > 0) {
                    // Every formatted drive is asked to enter the bootloader; when there are
                    // several, the last drive's result decides the state.
                    foreach (var device in FenveVia.Util.GetFormattedDevices()) {
                        this.LogMessage("Found hoop '" + device.VolumeLabel + "' (" + device.Name + "). Configuring bootloader...");

                        bool bResult = false;
                        // With an open COM port the request goes over serial and counts as sent,
                        // since that call returns no result; otherwise the drive-based call
                        // reports whether it worked.
                        if (this.Hoop.COMPort.IsOpen) {
                            FenveVia.Util.SetBootloader(this.Hoop.COMPort.SerialPort);
                            bResult = true;
                        } else {
                            bResult = FenveVia.Util.SetBootloader(device);
                        }
                        if (bResult) {
                            this.LogMessage("Waiting for bootloader. Your hoop should turn off and enter bootloader mode within 1 minute...");
                            // Keeps DoStatusCheck in its waiting branch, which moves only to
                            // BOOTLOADER, and shows the waiting label.
                            this.Hoop.Status = HoopStatusInfo.WAITING_FOR_BOOTLOADER;
                            firmwareUpdateStatus = FirmwareUpdateStatus.WaitForBootloader;
                            this.firmwareUpdateStatusChanged = DateTime.Now;
                        } else {
                            this.LogMessage("Failed to initialize bootloader. Please uplug/plug-in your hoop and try again.");
                            firmwareUpdateStatus = FirmwareUpdateStatus.Failed;
                            this.firmwareUpdateStatusChanged = DateTime.Now;
                        }
                    }
                }
            }

            if (firmwareUpdateStatus == FirmwareUpdateStatus.WaitForBootloader) {
                if (DriveMonitor.GetBootloaderDevices().Count > 0) {
                    this.LogMessage("Bootloader found. Performing firmware update...");

                    List<string> updateMessages = this.PerformUpdate(updateFileName);
                    this.LogMessage(updateMessages);
                    // Success depends on the exact "Update SUCCESSFUL!" prefix that
                    // UpdateFirmware_DFUProgrammer adds only after a validated flash; changing
                    // that text on one side alone makes every update count as failed.
                    firmwareUpdateStatus = updateMessages.Any(x => x.StartsWith("Update SUCCESSFUL!")) ? FirmwareUpdateStatus.Success : FirmwareUpdateStatus.Failed;

                    if (_UpdateOrder == UpdateOrder.UpdateFirmwareThenConfigure && firmwareUpdateStatus == FirmwareUpdateStatus.Success) {
                        this.LogMessage("Configuring hoop... Please do not unplug or turn off your hoop. We're almost done!");
                    }
                } else {
                    // Example: the state changed at 0:00; a pass at 1:05 that sees a formatted
                    // drive logs the bootloader hint once, or the unformatted hint when only an
                    // unformatted drive shows, and a pass at 3:05 logs the general hints once.
                    if ((DateTime.Now - firmwareUpdateStatusChanged).TotalMinutes > 1) {
                        if (DriveMonitor.GetFormattedDevices().Count > 0) {
                            if (!this.bReportedLongWaitForBootloader_Formatted) {
                                this.LogMessage("This appears to be taking longer than expected.");
                                this.LogMessage(" -Your hoop appears to be having trouble entering bootloader mode, please unplug & plug in your hoop again.");
                                this.bReportedLongWaitForBootloader_Formatted = true;
                            }
                        } else if (DriveMonitor.GetUnformattedDevices().Count > 0) {
                            if (!this.bReportedLongWaitForBootloader_Unformatted) {
                                this.LogMessage("This appears to be taking longer than expected.");
                                this.LogMessage(" -Your hoop appears to be unformatted. Please choose 'Format and Load Original Files' from the Options menu.");
                                this.bReportedLongWaitForBootloader_Unformatted = true;
                            }
                        }
                    }
                    if ((DateTime.Now - firmwareUpdateStatusChanged).TotalMinutes > 3) {
                        if (!this.bReportedLongWaitForBootloader_Unknown) {
                            this.LogMessage("This appears to be taking longer than expected.");
                            this.LogMessage(" - If your hoop's LEDs are still ON, please unplug & plug in your hoop.");
                            this.LogMessage(" - If your hoop's LEDs turned off, the hoop has entered bootloader mode successfully but your computer isn't able to detect it.");
                            this.LogMessage("   - Try unplugging & plugging your hoop back in.");
                            this.LogMessage("   - If that doesn't work, try re-installing the drivers from the 'Options' menu and try running the update again.");
                            this.bReportedLongWaitForBootloader_Unknown = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the driver registry key exists or a forced install succeeds; a failed
        /// install makes the update fail at its first step.
        /// </summary>
        private bool EnsureDriversInstalled() {
            bool bResult = true;
            if (!this.CheckIfDriversInstalled()) {
                this.LogMessage("Drivers not installed. Installing drivers...");

                bool bStatus = false;

                // bStatus can be set through the ref parameter by the install itself; the scan
                // also sets it when any output line contains the INF completion text. The
                // install's output is only scanned here, not logged.
                foreach (var s in this.InstallDrivers(true, ref bStatus)) {
                    if (s.Contains("Installation of INF atmel_usb_dfu.inf completed.")) {
                        bStatus = true;
                        break;
                    }
                }

                if (bStatus) {
                    this.LogMessage("Drivers installed successfully!");
                } else {
                    this.LogMessage("Driver installation failed.");
                    bResult = false;
                }
            } else {
                this.LogMessage("Drivers found.");
            }

            return bResult;
        }

        private void timerWaitForBootloader_Tick(object sender, EventArgs e) {
            this.LogMessage("Bootloader couldn't be found.");
            this.LogMessage(" - If your hoop's LEDs turned off automatically, then it has successfully entered bootloader mode.");
            this.LogMessage(" - If your hoop's LEDs are still ON, bootloader mode couldn't be started. Please unplug your hoop and plug it back in.");
        }

        /// <summary>
        /// Each call makes a new 10 ms timer and resets the bar to zero.
        /// </summary>
        private void StartProgress() {
            this.tmrProgress = new System.Timers.Timer();
            this.tmrProgress.Elapsed += tmrProgress_Tick;
            this.tmrProgress.Interval = 10;
            this.tmrProgress.Start();
            progressBar1.Value = 0;
        }

        private void StopProgress() {
            try {
                // Shows a full bar, then stops the most recent timer; any exception is ignored.
                progressBar1.Value = 100;
                tmrProgress.Stop();
            } catch (Exception) {
            }
        }

        private void tmrProgress_Tick(object sender, EventArgs e) {
            try {
                // Counts from 0 to 99 and wraps: at 99 the next value is (99 + 1) % 100 = 0, so at
                // 10 ms per tick one sweep takes about a second.
                int NewValue = (progressBar1.Value + 1) % 100;
                if (NewValue >= 0 && NewValue <= 100) {
                    progressBar1.Value = NewValue;
                }
            } catch (Exception) {
            }
        }

        private void btnGetUpdates_Click(object sender, EventArgs e) {
            this.StartProgress();
            // The returned list is empty; the worker logs the real output later.
            this.LogMessage(this.CheckForUpdates());
            this.StopProgress();
        }

        private void btnInstallDrivers_Click(object sender, EventArgs e) {
            this.StartProgress();
            this.LogMessage(this.InstallDrivers(true));
            this.StopProgress();
        }

        /// <summary>
        /// Starts a worker that downloads the update list and returns an empty list at once, so
        /// callers that log the result log nothing; the progress is logged from the worker and from
        /// the download's completion handler.
        /// </summary>
        private List<string> CheckForUpdates() {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += bwCheckForUpdates_DoWork;
            bw.RunWorkerAsync();
            return new List<string>();
        }

        /// <summary>
        /// Starts the asynchronous download and logs the two start lines; parsing happens in
        /// CheckForUpdates_DownloadStringCompleted.
        /// </summary>
        private void bwCheckForUpdates_DoWork(object sender, DoWorkEventArgs e) {
            try {
                List<string> messages = new List<string>();
                messages.Add("Checking for updates...");

                //A pool thread that showed a dialog from a timer keeps WinForms' context: the completion below
                //and its firmware downloads would then run on the UI thread.
                SynchronizationContext.SetSynchronizationContext(null);
                WebClient web = new WebClient();
                web.DownloadStringCompleted += CheckForUpdates_DownloadStringCompleted;
                // A missing FirmwareUpdatesURL setting makes the Uri constructor throw, which the
                // catch below logs.
                Uri uri = new Uri(System.Configuration.ConfigurationManager.AppSettings["FirmwareUpdatesURL"]);
                messages.Add("Downloading " + uri.AbsoluteUri);
                web.DownloadStringAsync(uri);

                this.LogMessage(messages);
            } catch (Exception ex) {
                this.LogMessage(ex.ToString());
            }
        }

        private void CheckForUpdates_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e) {
            try {
                // Result throws when the download failed or was cancelled; the catch logs it, and
                // Updates keeps its old entries because Clear has not run yet.
                string xmlText = e.Result;
                // The relative path resolves against the current directory at that moment, which
                // InstallDrivers switches while it installs.
                System.IO.File.WriteAllText("Updates.xml", xmlText);

                //Reset updates
                this.Updates.Clear();
                this.LogMessage(this.ParseUpdatesXML("Updates.xml"));
            } catch (Exception ex) {
                this.LogMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Expects a root element named root; each ReadUpdates call below picks one device element
        /// type and name attribute value and reads its FIRMWARE entries. A missing root leaves root
        /// null, and the first ReadUpdates throws into the caller's catch.
        /// </summary>
        private List<string> ParseUpdatesXML(string xmlFilename) {
            List<string> messages = new List<string>();
            XmlDocument doc = new XmlDocument();
            // With no resolver the loader follows no external references in the document, such as
            // a DTD.
            doc.XmlResolver = null;
            doc.Load(xmlFilename);

            //Get connection files for all devices
            XmlNode root = doc.SelectSingleNode("root");

            //Hoop
            this.ReadUpdates(messages, root, "Hoop", "Phoenix");
            //Hoop V2
            this.ReadUpdates(messages, root, "HoopV2", "Phoenix_V2");
            //Wand
            this.ReadUpdates(messages, root, "Wand", "Infinity_Wand");

            return messages;
        }

        private void ReadUpdates(List<string> messages, XmlNode root, string deviceType, string deviceName) {
            // Reads the FIRMWARE children of each element named deviceType whose name attribute
            // equals deviceName; an element without a name attribute throws, ending the whole
            // parse.
            foreach (XmlNode hoop in root.SelectNodes(deviceType)) {
                if (hoop.Attributes["name"].Value == deviceName) {
                    foreach (XmlNode update in hoop.SelectNodes("FIRMWARE")) {
                        this.ParseFirmwareXmlNode(messages, update);
                    }
                }
            }
        }

        private void ParseFirmwareXmlNode(List<string> messages, XmlNode update) {
            // Each entry joins Updates before its download, so a failed download still leaves it
            // in the list. Downloads run one at a time on the calling thread.
            UpdateInfo newUpdate = UpdateInfo.FromXML(update);

            if (!IsPlainFileName(newUpdate.FileName)) {
                messages.Add("Skipping update with invalid file name '" + newUpdate.FileName + "'");
                return;
            }

            Updates.Add(newUpdate);

            WebClient web = new WebClient();
            try {
                // Any earlier copy in the current directory is removed before the new download.
                if (System.IO.File.Exists(newUpdate.FileName)) {
                    System.IO.File.Delete(newUpdate.FileName);
                }
                messages.Add("Downloading Update " + newUpdate.FileName);
                web.DownloadFile(newUpdate.Url, newUpdate.FileName);
                // The list is rebuilt after each successful download, so entries appear one by one
                // as their files arrive.
                this.RefreshFirmwareList();
            } catch (Exception) {
                messages.Add("Failed to download firmware from '" + newUpdate.Url + "'");
            }
        }

        /// <summary>
        /// Accepts a single file name only: fw.hex passes, while a name with a path separator or
        /// other invalid character, an empty name, "." and ".." are rejected.
        /// </summary>
        private static bool IsPlainFileName(string name) {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "."
                && name != "..";
        }

        private void RefreshFirmwareList() {
            // Always rebuilds on the list's thread; calls from the heartbeat or a worker wait
            // until it is done.
            if (lstFiles.InvokeRequired) {
                lstFiles.Invoke(new RefreshFirmwareListDelegate(RefreshFirmwareList));
            } else {
                lstFiles.Items.Clear();

                foreach (UpdateInfo update in Updates) {
                    if (update.Revision != 999) { //99 used to be used for "Don't include in this list, but it is used internally when building the firmware from the submodule. 999 is now preferred.
                        // An update is shown when its revision equals the hoop's BoardRevision, or
                        // for any revision in advanced mode.
                        if (update.Revision == Hoop.BoardRevision || AdvancedMode) {
                            // For hoops reporting 107 or 130 only file names containing both
                            // APA102 and WS2812 are listed, in advanced mode too:
                            // fw_APA102_WS2812.hex is shown, fw_APA102.hex is not.
                            if (Hoop.BoardRevision == 107 || Hoop.BoardRevision == 130) {   //For v107 hoops, only list the upgraded version updates
                                if (update.FileName.Contains("APA102") && update.FileName.Contains("WS2812")) {
                                    this.AddUpdateToList(update);
                                }
                            } else {
                                this.AddUpdateToList(update);
                            }
                        }
                    }
                }

                // Advanced mode also lists every .hex file in the current directory whose name is
                // not already shown; these items carry no Tag.
                if (AdvancedMode) {
                    DirectoryInfo di = new DirectoryInfo(Environment.CurrentDirectory);
                    FileInfo[] fi = di.GetFiles("*.hex");
                    foreach (FileInfo f in fi) {
                        bool exists = false;
                        foreach (var item2 in lstFiles.Items) {
                            if (((ListViewItem)item2).Text == f.Name) {
                                exists = true;
                            }
                        }
                        if (!exists) {
                            lstFiles.Items.Add(f.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The UpdateInfo kept in Tag is what btnUpdate_Click reads the file name from.
        /// </summary>
        private void AddUpdateToList(UpdateInfo updateInfo) {
            if (lstFiles.InvokeRequired) {
                lstFiles.Invoke(new AddUpdateToListDelegate(AddUpdateToList), new object[] { updateInfo });
            } else {
                ListViewItem item = new ListViewItem();
                item.Tag = updateInfo;                      //store a reference to this update
                item.Text = updateInfo.FileName;            //Update Filename
                item.SubItems.Add(updateInfo.Hint);

                lstFiles.Items.Add(item);
            }
        }

        private void SetSelectedUpdate(int x) {
            if (lstFiles.InvokeRequired) {
                lstFiles.Invoke(new SetSelectedUpdateDelegate(SetSelectedUpdate), new object[] { x });
            } else {
                lstFiles.Items[x].Selected = true;
            }
        }

        /// <summary>
        /// Deletes and recreates the four output folders in the current directory, then writes out
        /// every embedded resource whose extension is in the list below.
        /// </summary>
        private void mRecreateAllExecutableResources() {
            string outputDirectoryName = "Windows7";
            string outputDirectoryName_SignedDrivers = "Windows7_Signed";
            string outputDirectoryName_WindowsXP = "WindowsXP";
            string outputDirectoryName_OriginalFiles = "OriginalFiles";

            #region Check for Existing Folders

            //Make sure the directories don't exist before overwriting them
            if (Directory.Exists(outputDirectoryName)) {
                Directory.Delete(outputDirectoryName, true);
            }

            if (Directory.Exists(outputDirectoryName_SignedDrivers)) {
                Directory.Delete(outputDirectoryName_SignedDrivers, true);
            }

            if (Directory.Exists(outputDirectoryName_WindowsXP)) {
                Directory.Delete(outputDirectoryName_WindowsXP, true);
            }

            if (Directory.Exists(outputDirectoryName_OriginalFiles)) {
                Directory.Delete(outputDirectoryName_OriginalFiles, true);
            }

            //Sometimes these take a moment to delete, so we wait to make sure they are deleted
            while ((Directory.Exists(outputDirectoryName_SignedDrivers)) ||
                    Directory.Exists(outputDirectoryName) ||
                    Directory.Exists(outputDirectoryName_WindowsXP) ||
                    Directory.Exists(outputDirectoryName_OriginalFiles)) {
            }

            // The folders are recreated empty, so nothing from a previous run survives inside
            // them.
            Directory.CreateDirectory(outputDirectoryName);
            Directory.CreateDirectory(outputDirectoryName_SignedDrivers);
            Directory.CreateDirectory(outputDirectoryName_WindowsXP);
            Directory.CreateDirectory(outputDirectoryName_OriginalFiles);

            #endregion Check for Existing Folders

            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

            string[] resourceNames = assembly.GetManifestResourceNames();

            List<string> extensions = new List<string>();
            extensions.Add(".exe");
            extensions.Add(".dll");
            extensions.Add(".hex");
            extensions.Add(".cat");
            extensions.Add(".inf");
            extensions.Add(".sys");
            extensions.Add(".bat");
            extensions.Add(".bmp");
            extensions.Add(".cfg");

            // The folder prefix in a resource name becomes a real folder:
            // FirmwareUpdate.Resources.Windows7_Signed.x.inf becomes .\Windows7_Signed\x.inf,
            // because "Windows7." does not match "Windows7_". A resource with no folder prefix
            // lands in the current directory itself.
            foreach (string resourceName in resourceNames) {
                // Extensions match exactly and case-sensitively, so .HEX or .txt resources are not
                // written.
                if (extensions.Contains(Path.GetExtension(resourceName))) {
                    FileInfo outputFileInfo = new FileInfo(resourceName.Replace("FirmwareUpdate.Resources.", "")
                                                                       .Replace("Windows7.", Path.Combine(".", "Windows7") + Path.DirectorySeparatorChar)
                                                                       .Replace("Windows7_Signed.", Path.Combine(".", "Windows7_Signed") + Path.DirectorySeparatorChar)
                                                                       .Replace("WindowsXP.", Path.Combine(".", "WindowsXP") + Path.DirectorySeparatorChar)
                                                                       .Replace("OriginalFiles.", Path.Combine(".", "OriginalFiles") + Path.DirectorySeparatorChar));

                    FileStream outputFile = outputFileInfo.OpenWrite();
                    Stream inputFile = assembly.GetManifestResourceStream(resourceName);

                    var buffer = new byte[4096];
                    int bytesRead;
                    // Copies in 4 KB blocks until Read returns zero at the end of the resource
                    // stream.
                    while ((bytesRead = inputFile.Read(buffer, 0, buffer.Length)) > 0) {
                        outputFile.Write(buffer, 0, bytesRead);
                    }
                    outputFile.Close();
                    inputFile.Close();
                }
            }
        }

        public void Init() {
            // Called from Load before the timers and the update check start.
            this.mRecreateAllExecutableResources();
        }

        public List<string> PerformUpdate(string file) {
            return this.UpdateFirmware_DFUProgrammer(file);
        }

        /// <summary>
        /// Runs DFU-programmer.exe for erase and flash, first converting an .elf file to .hex, then
        /// decides success by looking for the programmer's validation text; after a success it
        /// resets and starts the device and marks the hoop as restarting.
        /// </summary>
        public List<string> UpdateFirmware_DFUProgrammer(string file) {
            List<string> messages = new List<string>();
            string results, errors;
            // The bootloader version output is collected first and also takes part in the
            // validation search below.
            FenveVia.Util.GetBootloaderVersion(out results, out errors);
            if (!string.IsNullOrEmpty(errors))
                messages.Add(TrimBlankLines(errors));
            if (!string.IsNullOrEmpty(results))
                messages.Add(TrimBlankLines(results));

            //Erase
            Process eraseProcess = new Process();
            eraseProcess.StartInfo.UseShellExecute = false;
            eraseProcess.StartInfo.RedirectStandardOutput = true;
            eraseProcess.StartInfo.FileName = "DFU-programmer.exe";
            eraseProcess.StartInfo.Arguments = "at32uc3b1256 erase";
            eraseProcess.StartInfo.CreateNoWindow = true;
            eraseProcess.StartInfo.RedirectStandardOutput = true;
            eraseProcess.StartInfo.RedirectStandardError = true;
            eraseProcess.Start();
            eraseProcess.WaitForExit();
            errors = eraseProcess.StandardError.ReadToEnd();
            results = eraseProcess.StandardOutput.ReadToEnd();
            if (!string.IsNullOrEmpty(results))
                messages.Add(TrimBlankLines(results));
            if (!string.IsNullOrEmpty(errors))
                messages.Add(TrimBlankLines(errors));

            //Flash
            results = errors = "";
            // Example: Fw_V2.ELF matches the case-insensitive test, avr32-objcopy writes
            // fw_v2.hex, and the lowercased name fw_v2.hex is flashed.
            if (file.EndsWith(".elf", StringComparison.InvariantCultureIgnoreCase)) {
                //firmware is new, and is packaged in an "elf" format which is not readable by the DFU programmer. We need to convert to "hex"
                ConvertElfToHex(file);
                file = file.ToLower().Replace(".elf", ".hex");
            }

            Process flashProcess = new Process() { StartInfo = { UseShellExecute = false, RedirectStandardOutput = true, FileName = "DFU-programmer.exe" } };
            // Quotes are stripped from the name so the path stays one quoted argument.
            flashProcess.StartInfo.Arguments = "at32uc3b1256 flash --suppress-bootloader-mem \"" + file.Replace("\"", "") + "\"";
            flashProcess.StartInfo.CreateNoWindow = true;
            flashProcess.StartInfo.RedirectStandardOutput = true;
            flashProcess.StartInfo.RedirectStandardError = true;
            flashProcess.Start();
            flashProcess.WaitForExit();
            results = errors = "";
            errors = flashProcess.StandardError.ReadToEnd();
            results = flashProcess.StandardOutput.ReadToEnd();
            if (!string.IsNullOrEmpty(results))
                messages.Add(TrimBlankLines(results));
            if (!string.IsNullOrEmpty(errors))
                messages.Add(TrimBlankLines(errors));

            //Did it flash successfully?
            bool bValidated = false;

            // Any collected message containing "Validating..." counts, whichever of the programmer
            // runs produced it.
            foreach (var message in messages) {
                if (message.Contains("Validating...")) {
                    bValidated = true;
                }
            }

            if (bValidated) {
                //Restart MCU and start code execution
                messages.Add("Update SUCCESSFUL!\r\nRestarting Hoop...\r\n");
                // Set before the reset so DoStatusCheck waits for the hoop to come back as a
                // bootloader or formatted drive.
                this.Hoop.Status = HoopStatusInfo.RESTARTING;
                Process resetProcess = new Process();
                resetProcess.StartInfo.UseShellExecute = false;
                resetProcess.StartInfo.RedirectStandardOutput = true;
                resetProcess.StartInfo.FileName = "DFU-programmer.exe";
                resetProcess.StartInfo.Arguments = "at32uc3b1256 reset";
                resetProcess.StartInfo.CreateNoWindow = true;
                resetProcess.StartInfo.RedirectStandardOutput = true;
                resetProcess.StartInfo.RedirectStandardError = true;
                resetProcess.Start();
                resetProcess.WaitForExit();
                results = errors = "";
                errors = resetProcess.StandardError.ReadToEnd();
                results = resetProcess.StandardOutput.ReadToEnd();
                if (!string.IsNullOrEmpty(results))
                    messages.Add(TrimBlankLines(results));
                if (!string.IsNullOrEmpty(errors))
                    messages.Add(TrimBlankLines(errors));

                Process startProcess = new Process();
                startProcess.StartInfo.UseShellExecute = false;
                startProcess.StartInfo.RedirectStandardOutput = true;
                startProcess.StartInfo.FileName = "DFU-programmer.exe";
                startProcess.StartInfo.Arguments = "at32uc3b1256 start";
                startProcess.StartInfo.CreateNoWindow = true;
                startProcess.StartInfo.RedirectStandardOutput = true;
                startProcess.StartInfo.RedirectStandardError = true;
                startProcess.Start();
                startProcess.WaitForExit();
                results = errors = "";
                errors = startProcess.StandardError.ReadToEnd();
                results = startProcess.StandardOutput.ReadToEnd();
            } else {
                messages.Add("Update FAILED. Please ensure the hoop is on and plugged in and try again or contact support@vendor.example for assistance.\r\n");
            }

            return messages;
        }

        /// <summary>
        /// Removes one leading "\n", since ^ here matches only the start of the string, and then
        /// every "\r\n" pair: "\nA\r\nB\r\n" becomes "AB". A lone "\n" elsewhere is kept.
        /// </summary>
        private static string TrimBlankLines(string errors) {
            errors = Regex.Replace(errors, "^\n", "");
            errors = errors.Replace("\r\n", "");
            return errors;
        }

        /// <summary>
        /// Runs avr32-objcopy with -O ihex, writing the .hex beside the .elf; both paths are
        /// lowercased and stripped of quotes, which matches the name UpdateFirmware_DFUProgrammer
        /// flashes next.
        /// </summary>
        private List<string> ConvertElfToHex(string file) {
            List<string> messages = new List<string>();
            string results;
            string errors;

            file = file.ToLower();

            results = errors = "";

            Process objcopyProcess = new Process();
            objcopyProcess.StartInfo.UseShellExecute = false;
            objcopyProcess.StartInfo.RedirectStandardOutput = true;
            objcopyProcess.StartInfo.FileName = "avr32-objcopy";
            objcopyProcess.StartInfo.Arguments = "-O ihex \"" + file.Replace("\"", "") + "\" \"" + file.Replace(".elf", ".hex").Replace("\"", "") + "\"";
            objcopyProcess.StartInfo.CreateNoWindow = true;
            objcopyProcess.StartInfo.RedirectStandardOutput = true;
            objcopyProcess.StartInfo.RedirectStandardError = true;
            objcopyProcess.Start();
            objcopyProcess.WaitForExit();
            results = errors = "";
            errors = objcopyProcess.StandardError.ReadToEnd();
            results = objcopyProcess.StandardOutput.ReadToEnd();
            if (!string.IsNullOrEmpty(results))
                messages.Add(TrimBlankLines(results));
            if (!string.IsNullOrEmpty(errors))
                messages.Add(TrimBlankLines(errors));
            return messages;
        }

        public int getOSArchitecture() {
            return Environment.Is64BitOperatingSystem ? 64 : 32;     //the Windows, not this process (32-bit on 64-bit Windows)
        }

        /// <summary>
        /// Drivers count as installed when that device class key exists under HKLM; a missing key
        /// or any exception while opening it gives false.
        /// </summary>
        public bool CheckIfDriversInstalled() {
            try {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{EB781AAF-9C70-4523-A5DF-642A87ECA567}")) {
                    if (key != null) {
                        return true;
                    }
                }
            } catch (Exception ex) {
                ex.ToString();
            }
            return false;
        }

        /// <summary>
        /// Runs the install and discards the success flag; the menu item and the hidden button log
        /// the returned messages.
        /// </summary>
        public List<string> InstallDrivers(bool force) {
            bool b = false;
            return this.InstallDrivers(force, ref b);
        }

        /// <summary>
        /// Switches the current directory into the extracted folder for this Windows version, fills
        /// in the placeholders of InstallDrivers.bat there and runs it. Without force an existing
        /// install returns at once; a major version other than 5 or 6 runs nothing and returns no
        /// messages.
        /// </summary>
        public List<string> InstallDrivers(bool force, ref bool success) {
            List<string> messages = new List<string>();

            if (CheckIfDriversInstalled() && !force) {
                messages.Add("Drivers already installed");
                return messages;
            }

            DirectoryInfo di = new DirectoryInfo(Environment.CurrentDirectory);
            // Indexing [0] throws when a folder is missing; Init creates all of them at startup.
            DirectoryInfo di_signedDrivers = di.GetDirectories("Windows7_Signed")[0];
            DirectoryInfo di_v7 = di.GetDirectories("Windows7")[0];
            DirectoryInfo di_XP = di.GetDirectories("WindowsXP")[0];

            int architecture = this.getOSArchitecture();
            OperatingSystem osInfo = System.Environment.OSVersion;
            // Version 5.0 only reports and switches to the XP folder; no installer runs.
            if (osInfo.Version.Major == 5 && osInfo.Version.Minor == 0) {//Windows 2000 x32
                messages.Add("Detected Windows 2000 x" + architecture);
                System.Environment.CurrentDirectory = di_XP.FullName;
            } else if (osInfo.Version.Major == 5 && osInfo.Version.Minor == 1) {//Windows XP x32
                messages.Add("Detected Windows XP x" + architecture);
                System.Environment.CurrentDirectory = di_XP.FullName;
                // The placeholders are replaced in the file itself, so a second install in the
                // same session finds none left and reuses the first values; Init rewrites the file
                // at the next start.
                string installDriversCommandLine = System.IO.File.ReadAllText("InstallDrivers.bat");
                installDriversCommandLine = installDriversCommandLine.Replace("%PATH%", Environment.CurrentDirectory);
                installDriversCommandLine = installDriversCommandLine.Replace("%ARCHITECTURE%", (architecture == 32 ? "86" : "64"));
                System.IO.File.WriteAllText("InstallDrivers.bat", installDriversCommandLine);
                List<string> results = FenveVia.ProcessUtil.LaunchProcess("InstallDrivers.bat", "", ref success);
                messages.Add(string.Join("\n", results.ToArray()));
            } else if (osInfo.Version.Major == 6) {//Vista(6.0), Windows 7(6.1), Windows 8(6.2) 32-bit or 64-bit
                if (osInfo.Version.Minor == 0) {
                    messages.Add("Detected Windows Vista x" + architecture);
                    Environment.CurrentDirectory = di_v7.FullName;      //Drivers for Vista are identical to Windows 7
                    messages.Add("Installing drivers for " + osInfo.VersionString + " x" + architecture);
                    string installDriversCommandLine = System.IO.File.ReadAllText("InstallDrivers.bat");
                    installDriversCommandLine = installDriversCommandLine.Replace("%PATH%", Environment.CurrentDirectory);
                    installDriversCommandLine = installDriversCommandLine.Replace("%ARCHITECTURE%", (architecture == 32 ? "86" : "64"));
                    System.IO.File.WriteAllText("InstallDrivers.bat", installDriversCommandLine);
                    List<string> results = FenveVia.ProcessUtil.LaunchProcess("InstallDrivers.bat", "", ref success);
                    messages.Add(string.Join("\n", results.ToArray()));
                } else {
                    messages.Add("Detected Windows7 x" + architecture);
                    Environment.CurrentDirectory = di_v7.FullName;
                    messages.Add("Installing drivers for " + osInfo.VersionString + " x" + architecture);
                    string installDriversCommandLine = System.IO.File.ReadAllText("InstallDrivers.bat");
                    installDriversCommandLine = installDriversCommandLine.Replace("%PATH%", Environment.CurrentDirectory);
                    installDriversCommandLine = installDriversCommandLine.Replace("%ARCHITECTURE%", (architecture == 32 ? "86" : "64"));
                    System.IO.File.WriteAllText("InstallDrivers.bat", installDriversCommandLine);
                    List<string> results = FenveVia.ProcessUtil.LaunchProcess("InstallDrivers.bat", "", ref success);
                    messages.Add(string.Join("\n", results.ToArray()));
                }
            }

            // Restored because relative paths elsewhere, such as Updates.xml, the firmware files
            // and OriginalFiles, resolve against the current directory.
            System.Environment.CurrentDirectory = di.FullName;
            return messages;
        }

        public void LogMessage(List<string> messages) {
            foreach (string s in messages) {
                this.LogMessage(s);
            }
        }

        /// <summary>
        /// Invoke blocks the calling worker or timer thread until the text is appended on the
        /// window's thread; the text also goes to the console, and failures while appending are
        /// ignored.
        /// </summary>
        public void LogMessage(string msg) {
            if (this.InvokeRequired) {
                this.Invoke(new LogMessageDelegate(LogMessage), new object[] { msg });
                return;
            }

            try {
                txtLog.AppendText(msg + "\r\n");
                txtLog.ScrollToCaret();
                Console.WriteLine(msg);
            } catch (Exception) {
            }
        }

        private void installDriversToolStripMenuItem_Click(object sender, EventArgs e) {
            this.StartProgress();
            this.LogMessage(this.InstallDrivers(true));
            this.StopProgress();
        }

        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e) {
            this.LogMessage(this.CheckForUpdates());
        }

        /// <summary>
        /// Asks separately for each unformatted and each formatted hoop drive; with none mounted
        /// nothing happens.
        /// </summary>
        private void formatLoadOriginalFilesToolStripMenuItem_Click(object sender, EventArgs e) {
            List<DriveInfo> UnformattedDrivesInfo = FenveVia.DriveMonitor.GetUnformattedDevices();
            List<DriveInfo> FormatDrivesInfo = FenveVia.DriveMonitor.GetFormattedDevices();

            if ((UnformattedDrivesInfo.Count > 0) || (FormatDrivesInfo.Count > 0)) {
                foreach (var item in UnformattedDrivesInfo) {
                    if (MessageBox.Show(string.Format("Confirm Format & Reload for {0} ({1})", item.Name, item.VolumeLabel), "Confirm Format & Reload", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                        // Unformatted drives are only formatted; the original files are not loaded
                        // onto them.
                        DriveMonitor.FormatDrive(item.Name, "Phoenix");
                    }
                }
                foreach (var item in FormatDrivesInfo) {
                    if (MessageBox.Show(string.Format("Confirm Format & Reload for {0} ({1})", item.Name, item.VolumeLabel), "Confirm Format & Reload", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                        // Files are loaded only after the format reports success.
                        if (this.FormatDevice(item)) {
                            this.LoadOriginalFiles(item);
                        }
                    }
                }
            }
        }

        private bool FormatDevice(DriveInfo device) {
            this.LogMessage(string.Format("Formatting {0} ({1})...", device.Name, device.VolumeLabel));
            try {
                DriveMonitor.FormatDrive(device.Name, "Phoenix");
                this.LogMessage("OK!");
                return true;
            } catch (Exception) {
                this.LogMessage("FAILED!");
                return false;
            }
        }

        /// <summary>
        /// Returns true as soon as the worker starts; the copy's outcome is only logged.
        /// </summary>
        private bool LoadOriginalFiles(DriveInfo device) {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += bw_LoadOriginalFiles;
            bw.RunWorkerAsync(device);
            return true;
        }

        private void bw_LoadOriginalFiles(object sender, DoWorkEventArgs e) {
            DriveInfo device = (DriveInfo)e.Argument;
            this.LogMessage(string.Format("Loading files to {0} ({1})...", device.Name, device.VolumeLabel));
            try {
                // OriginalFiles is the folder Init extracted, resolved against the current
                // directory.
                Util.Copy("OriginalFiles", device.Name);
                this.LogMessage("OK!");
            } catch (Exception) {
                this.LogMessage("FAILED!");
            }
        }

        private void advancedModeToolStripMenuItem_Click(object sender, EventArgs e) {
            // Each click flips the mode; the warning is shown only when entering advanced mode,
            // and the list is rebuilt either way.
            AdvancedMode = !AdvancedMode;
            if (AdvancedMode) {
                this.advancedModeToolStripMenuItem.Text = "Simple Mode";
                MessageBox.Show("Advanced mode allows you to install non version specific firmware. Installing firmware not intended for your hoop could cause it to malfunction. Only proceed if you know exactly which firmware you need to install.", "Warning!");
            } else {
                this.advancedModeToolStripMenuItem.Text = "Advanced Mode";
            }
            this.RefreshFirmwareList();
        }

        private void runConfigurationWizardToolStripMenuItem_Click(object sender, EventArgs e) {
            // Hoops without on-board configuration get nothing here, matching the disabled state
            // that UpdateMenuItemStates sets on this item.
            if (this.Hoop.SupportsNonVolatileConfiguration) {
                wizard.ShowDialog();
            }
        }

        private void openDebugWindowToolStripMenuItem_Click(object sender, EventArgs e) {
            this.DebugWindow.SetVisibility(true);
        }

        private void accountSettingsToolStripMenuItem_Click(object sender, EventArgs e) {
            // The dialog gets this form before it opens, then runs modally.
            accountSettingsForm.FirmwareUpdaterForm = this;
            accountSettingsForm.ShowDialog();
        }

        /// <summary>
        /// Steps of RunUpdateProcess: NotStarted begins a run, CheckDrivers covers the install,
        /// WaitForHoop and WaitForBootloader poll the drives, and Success or Failed end the loop in
        /// bw_DoUpdate.
        /// </summary>
        public enum FirmwareUpdateStatus {
            NotStarted,
            CheckDrivers,
            Failed,
            Success,
            WaitForHoop,
            WaitForBootloader
        }
    }
}
