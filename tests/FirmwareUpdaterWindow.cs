using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FirmwareUpdate;

namespace Tests
{
    /// <summary>
    /// The FirmwareUpdater started as Program.Main starts it, on its own UI thread, in a new
    /// working folder; its controls are reached by name.
    /// </summary>
    sealed class FirmwareUpdaterWindow : IDisposable
    {
        public readonly FirmwareUpdater Form;
        readonly Thread thread;

        public FirmwareUpdaterWindow()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            Util.FirmwareUpdaterInstance = null;
            thread = new Thread(() => typeof(FirmwareUpdater).Assembly.EntryPoint.Invoke(null, null));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            WaitFor(() => Util.FirmwareUpdaterInstance != null && Util.FirmwareUpdaterInstance.IsHandleCreated && Util.FirmwareUpdaterInstance.Visible);
            Form = Util.FirmwareUpdaterInstance;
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

        public void Dispose()
        {
            Form.Invoke(new Action(Form.Close));
            thread.Join(30000);
        }
    }
}
