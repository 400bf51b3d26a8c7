using System;

namespace FirmwareUpdate {
    /// <summary>
    /// Text received from the hoop's serial port, with the time it arrived.
    /// </summary>
    public class SerialMessage : EventArgs {
        public SerialMessage(string message) {
            this.Message = message;
            this.Timestamp = DateTime.Now;
        }

        public string Message { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public enum MessageType {
        ApplicationLevel,
        DeviceLevel
    }
}
