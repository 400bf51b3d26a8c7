using System.Collections.Generic;

namespace PatternLibrary.Models
{
    /// <summary>
    /// Patterns to copy into existing pattern sets, and into a new set when DestinationPatternSetName is given.
    /// </summary>
    public class PatternsCopyViewModel
    {
        public List<int> PatternIDs { get; set; }
        public List<int> DestinationPatternSetIDs { get; set; }
        public string DestinationPatternSetName { get; set; }
    }
}
