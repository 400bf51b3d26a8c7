/*
 * Carries a device's own fields to and from the API. The copying constructor takes every field
 * except Owner, so the user object is never serialized. The empty constructor lets model binding
 * build one.
 */
using System;

namespace PatternLibrary.Models.DTOs
{
    /// <summary>
    /// A registered device as the API takes and returns it, without its owner.
    /// </summary>
    public class DTORegisteredDevice
    {
        public DTORegisteredDevice()
        {
        }

        public DTORegisteredDevice(Device device)
        {
            ID = device.ID;
            Name = device.Name;
            Serial = device.Serial;
            ManufactureDate = device.ManufactureDate;
            PurchaseDate = device.PurchaseDate;
            Type = device.Type;
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string Serial { get; set; }
        public DateTime ManufactureDate { get; set; }
        public DateTime PurchaseDate { get; set; }
        public DeviceType Type { get; set; }
    }
}
