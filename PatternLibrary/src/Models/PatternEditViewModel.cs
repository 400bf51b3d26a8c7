/*
 * The ID, name and public flag of a pattern being edited.
 */
namespace PatternLibrary.Models
{
    public class PatternEditViewModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool Public { get; set; }
    }
}
