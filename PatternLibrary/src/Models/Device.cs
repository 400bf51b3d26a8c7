/*
 * A stored device record, tied to its owning user through Owner. All its other fields are what
 * DTORegisteredDevice copies.
 */
using System;

namespace PatternLibrary.Models
{
    /// <summary>
    /// A device registered to its owner.
    /// </summary>
    public class Device
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Serial { get; set; }
        public DateTime ManufactureDate { get; set; }
        public DateTime PurchaseDate { get; set; }
        public DeviceType Type { get; set; }
        public User Owner { get; set; }
    }
}
