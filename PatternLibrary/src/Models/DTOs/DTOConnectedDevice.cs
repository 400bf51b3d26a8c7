namespace PatternLibrary.Models.DTOs
{
    /// <summary>
    /// A connected device as the API takes and returns it, with its device and pattern set by ID.
    /// </summary>
    public class DTOConnectedDevice
    {
        public DTOConnectedDevice()
        {
        }

        public DTOConnectedDevice(ConnectedDevice connectedDevice)
        {
            ID = connectedDevice.ID;
            Name = connectedDevice.Name;
            Address = connectedDevice.Address;
            Pin = connectedDevice.Pin;
            DeviceID = connectedDevice.Device == null ? (int?)null : connectedDevice.Device.ID;
            PatternSetID = connectedDevice.PatternSet == null ? (int?)null : connectedDevice.PatternSet.ID;
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Pin { get; set; }
        public int? DeviceID { get; set; }
        public int? PatternSetID { get; set; }
    }
}
