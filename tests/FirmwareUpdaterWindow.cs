using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FirmwareUpdate;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Tests.WindowTestsLast", "Tests")]

namespace Tests
{
    /// <summary>
    /// Runs the FirmwareUpdater's window tests last: dialogs that it shows from its timer threads leave
    /// WinForms' synchronization context on thread-pool threads, where later async tests would wait forever.
    /// </summary>
    public class WindowTestsLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(x => x.DisplayName == "FirmwareUpdater" ? 1 : 0);
        }
    }

    /// <summary>
    /// The FirmwareUpdater started by Program.Main, in a new working folder; its controls are
    /// reached by name. Every window runs on one UI thread, as in the program.
    /// </summary>
    sealed class FirmwareUpdaterWindow : IDisposable
    {
        static readonly BlockingCollection<Action> starts = new BlockingCollection<Action>();
        static Control uiControl;
        static readonly Thread uiThread = StartUiThread();

        public readonly FirmwareUpdater Form;
        readonly ManualResetEventSlim ended = new ManualResetEventSlim();
        // Set while no action of Later runs: Mono drops a Close, or the end of Run, that comes while a dialog winds down.
        readonly ManualResetEventSlim pending = new ManualResetEventSlim(true);

        static Thread StartUiThread()
        {
            // Synchronous web calls under Mono wait for thread-pool threads, and the windows that
            // the tests open and close leave some blocked (status checks queued on their lock):
            // the test process gets threads to spare.
            ThreadPool.SetMinThreads(200, 200);
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;
            var thread = new Thread(() =>
            {
                uiControl = new Control();
                uiControl.CreateControl();
                foreach (Action start in starts.GetConsumingEnumerable()) start();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Starts the window with no saved account, unless the one saved before is kept.
        /// </summary>
        public FirmwareUpdaterWindow(bool keepSavedAccount = false)
        {
            if (!keepSavedAccount)
            {
                Settings["Username"] = Settings["Password"] = "";
                Settings.Save();
            }
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            Util.FirmwareUpdaterInstance = null;
            starts.Add(() =>
            {
                try { typeof(FirmwareUpdater).Assembly.EntryPoint.Invoke(null, null); }
                finally { ended.Set(); }
            });
            WaitFor(() => Util.FirmwareUpdaterInstance != null && Util.FirmwareUpdaterInstance.IsHandleCreated && Util.FirmwareUpdaterInstance.Visible);
            Form = Util.FirmwareUpdaterInstance;
            // Load has run once the status check has set the status line and the update check has logged.
            WaitFor(() => Control<Label>("lblHoopStatus").Text.StartsWith("Device Status: ") && Log.Contains("Checking for updates..."));
        }

        /// <summary>
        /// The FirmwareUpdater's user settings (Properties.Settings.Default).
        /// </summary>
        public static ApplicationSettingsBase Settings
        {
            get { return (ApplicationSettingsBase)typeof(FirmwareUpdater).Assembly.GetType("FirmwareUpdate.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Thread.Sleep(100);
            }
        }

        public T Call<T>(Func<T> function)
        {
            return (T)Form.Invoke(function);
        }

        public T Control<T>(string name) where T : Control
        {
            return Call(() => (T)Form.Controls.Find(name, true).Single());
        }

        public string Log
        {
            get { return Call(() => Control<TextBox>("txtLog").Text); }
        }

        public string[] Files
        {
            get { return Call(() => Control<ListView>("lstFiles").Items.Cast<ListViewItem>().Select(x => x.Text).ToArray()); }
        }

        /// <summary>
        /// Clicks an item of the Options menu. Later is true for items that open a dialog: the click then
        /// runs on the UI thread without being waited for.
        /// </summary>
        public void ClickMenu(string name, bool later = false)
        {
            Action click = () => ((ToolStripMenuItem)Form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single().DropDownItems[name]).PerformClick();
            if (later)
                Later(click);
            else
                Form.Invoke(click);
        }

        /// <summary>
        /// Runs an action that opens a dialog on the UI thread, once the one before has returned.
        /// </summary>
        public void Later(Action action)
        {
            pending.Wait(30000);
            pending.Reset();
            Form.BeginInvoke(new Action(() =>
            {
                try { action(); }
                finally { pending.Set(); }
            }));
        }

        /// <summary>
        /// The dialog of the given type once it is open.
        /// </summary>
        public T Dialog<T>() where T : Form
        {
            T dialog = null;
            WaitFor(() => (dialog = Call(() => Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible))) != null);
            return dialog;
        }

        /// <summary>
        /// Clicks a button of the message box with the given title once it is open, on the thread that shows it.
        /// </summary>
        public void AnswerMessageBox(string title, string button)
        {
            Form box = null;
            WaitFor(() => (box = Call(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.Text == title && x.GetType().Name == "MessageBoxForm"))) != null);
            box.Invoke(new Action(() => box.Controls.OfType<Button>().Single(x => x.Text == button).PerformClick()));
            // The window is disabled while the box's modal loop runs, and would not close then.
            WaitFor(() => Call(() => Form.Enabled));
        }

        public void Dispose()
        {
            pending.Wait(30000);
            for (int i = 0; i < 6 && !ended.IsSet; i++)
            {
                if (Form.IsHandleCreated)
                    Form.BeginInvoke(new Action(Form.Close));
                else
                    uiControl.BeginInvoke(new Action(Application.ExitThread));
                ended.Wait(5000);
            }
        }
    }
}
