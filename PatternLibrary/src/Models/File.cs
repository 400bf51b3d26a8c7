using System;
using PatternLibrary.DAL;

namespace PatternLibrary.Models
{
    /// <summary>
    /// A pattern image in a pattern set. Its object in S3 is found by its URL.
    /// </summary>
    public class File
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Size { get; set; }
        public bool Public { get; set; }
        public PatternSet PatternSet { get; set; }

        /// <summary>
        /// The URL of this file in its pattern set: /PatternLibrary/{owner's Username}/{set ID}/{Name}.
        /// The set and its owner must be loaded.
        /// </summary>
        public string GenerateURL()
        {
            return String.Format("/PatternLibrary/{0}/{1}/{2}", PatternSet.Owner.Username, PatternSet.ID, Name);
        }

        /// <summary>
        /// The S3 path of this file's object.
        /// </summary>
        public string GetPath()
        {
            return AmazonS3Adapter.Instance.GetS3Path(URL);
        }

        /// <summary>
        /// Adds a copy of this file, and of its object in S3, to the given pattern set and saves it.
        /// </summary>
        public File CopyToPatternSet(PatternSet patternSet, PatternLibraryContext db)
        {
            File copiedFile = new File { Name = Name, Width = Width, Height = Height, Size = Size, Public = Public, PatternSet = patternSet };
            copiedFile.URL = copiedFile.GenerateURL();
            AmazonS3Adapter.Instance.CopyObjectInS3(GetPath(), copiedFile.GetPath());

            patternSet.Files.Add(copiedFile);
            patternSet.Owner.LastDataModifiedDate = DateTime.Now;
            db.SaveChanges();
            return copiedFile;
        }
    }
}
