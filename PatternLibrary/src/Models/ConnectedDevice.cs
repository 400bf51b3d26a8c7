namespace PatternLibrary.Models
{
    /// <summary>
    /// A device linked to a user for syncing, found by its Bluetooth address.
    /// </summary>
    public class ConnectedDevice
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Pin { get; set; }
        public Device Device { get; set; }
        public PatternSet PatternSet { get; set; }
    }
}
