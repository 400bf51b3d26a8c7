using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FirmwareUpdate;

namespace Tests
{
    /// <summary>
    /// The FirmwareUpdater started by Program.Main, in a new working folder; its controls are
    /// reached by name. Every window runs on one UI thread, as in the program.
    /// </summary>
    sealed class FirmwareUpdaterWindow : IDisposable
    {
        static readonly BlockingCollection<Action> starts = new BlockingCollection<Action>();
        static readonly Thread uiThread = StartUiThread();

        public readonly FirmwareUpdater Form;
        readonly ManualResetEventSlim ended = new ManualResetEventSlim();

        static Thread StartUiThread()
        {
            var thread = new Thread(() => { foreach (Action start in starts.GetConsumingEnumerable()) start(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        public FirmwareUpdaterWindow()
        {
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
                Form.BeginInvoke(click);
            else
                Form.Invoke(click);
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
        }

        public void Dispose()
        {
            Form.Invoke(new Action(Form.Close));
            ended.Wait(30000);
        }
    }
}
