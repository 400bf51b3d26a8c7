using System.Xml;

namespace FirmwareUpdate {
    /// <summary>
    /// A firmware update from the update list.
    /// </summary>
    public class UpdateInfo {
        public string FileName { get; set; }
        public string Url { get; set; }
        public int Revision { get; set; }
        public string Hint { get; set; }

        /// <summary>
        /// Reads a FIRMWARE entry: &lt;FIRMWARE filename="..." url="..." revision="92" hint="..." /&gt;
        /// </summary>
        public static UpdateInfo FromXML(XmlNode node) {
            return new UpdateInfo {
                FileName = node.Attributes["filename"]?.Value,
                Url = node.Attributes["url"]?.Value,
                Revision = int.Parse(node.Attributes["revision"]?.Value ?? "0"),
                Hint = node.Attributes["hint"]?.Value
            };
        }
    }
}
