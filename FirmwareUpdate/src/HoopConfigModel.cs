namespace FirmwareUpdate {
    /// <summary>
    /// A hoop's configuration as the wizard gives it: board revision (92 or 107), whether its LEDs
    /// were upgraded, and its serial.
    /// </summary>
    public class HoopConfigModel {
        public int Revision { get; set; }
        public bool IsUpgraded { get; set; }
        public string Serial { get; set; }
    }
}
