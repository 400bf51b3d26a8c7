using System;
using System.Collections.Generic;
using System.IO;
using FenveVia.DriveUtilities;
using PatternLibrary.Models;

namespace FirmwareUpdate {
    /// <summary>
    /// The LED type a hoop is configured for; NotConfigured until the configuration sets one.
    /// </summary>
    public enum LedType {
        NotConfigured,
        WS2812,
        APA102
    }

    /// <summary>
    /// A hoop: its drive, serial port and state, what its hoopinfo.txt says about it, and the
    /// devices of the FenveVia account it matches.
    /// </summary>
    public class HoopInfo {
        public COMPort COMPort { get; set; } = new COMPort();
        public DriveInfo DriveInfo { get; set; }
        public HoopStatusInfo Status { get; set; }
        public int BoardRevision { get; set; }
        public string SERIAL { get; set; }
        public string BLUETOOTH_ADDRESS { get; set; }
        public LedType LED_TYPE { get; set; }
        /// <summary>
        /// Firmware that keeps its configuration reports its LED type in hoopinfo.txt, even before one is set.
        /// </summary>
        public bool SupportsNonVolatileConfiguration { get; set; }
        public Device RegisteredDevice { get; set; }
        public ConnectedDevice LinkedDevice { get; set; }
        public SyncStatus SyncStatus { get; set; }
        public SyncResult LastSyncResult { get; set; }

        /// <summary>
        /// Reads the hoop's hoopinfo.txt on the given drive: one KEY=VALUE a line, with the keys
        /// BOARD_VERSION, LED_TYPE, SERIAL and BLUETOOTH_ADDRESS.
        /// </summary>
        public void GetHoopVersion(DriveInfo drive) {
            this.DriveInfo = drive;
            var values = new Dictionary<string, string>();
            foreach (string line in System.IO.File.ReadAllLines(Path.Combine(drive.RootDirectory.FullName, "hoopinfo.txt"))) {
                int separator = line.IndexOf('=');
                if (separator > 0) {
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }

            string value;
            int revision;
            this.BoardRevision = values.TryGetValue("BOARD_VERSION", out value) && int.TryParse(value, out revision) ? revision : 0;
            LedType ledType;
            this.SupportsNonVolatileConfiguration = values.TryGetValue("LED_TYPE", out value);
            this.LED_TYPE = Enum.TryParse(value, out ledType) ? ledType : LedType.NotConfigured;
            this.SERIAL = values.TryGetValue("SERIAL", out value) ? value : null;
            this.BLUETOOTH_ADDRESS = values.TryGetValue("BLUETOOTH_ADDRESS", out value) ? value : null;
        }
    }
}
