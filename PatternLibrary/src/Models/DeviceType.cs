/*
 * A named kind of device, referenced by Device.Type.
 */
namespace PatternLibrary.Models
{
    public class DeviceType
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
