using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    [Collection("FirmwareUpdater")]
    public class FirmwareUpdaterTests
    {
        [Fact]
        public void StartShowsTheWindowAndChecksForUpdates()
        {
            using (var window = new FirmwareUpdaterWindow())
            {
                FirmwareUpdaterWindow.WaitFor(() => window.Log.Contains("Downloading Update Infinity_Wand_92.hex"));
                Assert.Contains("Checking for updates...", window.Log);
                Assert.Contains("Skipping update with invalid file name '../Phoenix_92_outside.hex'", window.Log);
                Assert.Equal("Device Status: NOT FOUND", window.Control<Label>("lblHoopStatus").Text);
            }
        }
    }
}
