/*
 * A user's named, dated set of pattern files, with a public flag.
 */
using System;
using System.Collections.Generic;

namespace PatternLibrary.Models
{
    public class PatternSet
    {
        public PatternSet()
        {
            // Files starts empty so files can be added to a new set before it is saved.
            Files = new List<File>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public DateTime DateCreated { get; set; }
        public bool Public { get; set; }
        public User Owner { get; set; }
        public ICollection<File> Files { get; set; }
    }
}
