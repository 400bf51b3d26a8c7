/*
 * Manages a user's pattern files: deleting them, renaming or changing their visibility, copying
 * them into pattern sets, and downloading them as one zip. Rows live in the Patterns set grouped
 * by PatternSet, while file contents are reached through AmazonS3Adapter at paths built from each
 * file's URL, so deletes and renames touch both. Ownership is checked by matching
 * PatternSet.Owner.UserID to the identity's user; copy and download also accept public patterns.
 * Delete, Edit and creating a new pattern set in CopyToPatternSet stamp the user's
 * LastDataModifiedDate, and PatternSet links are cleared on returned files so serialization stops
 * there.
 */
using PatternLibrary.DAL;
using PatternLibrary.Models;
using PatternLibrary.Models.DTOs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace PatternLibrary.Controllers
{
    /// <summary>
    /// Unauthenticated requests are rejected before any action in this controller runs.
    /// </summary>
    [Authorize]
    public class PatternController : Controller
    {
        private PatternLibraryContext db = new PatternLibraryContext();

        // POST /Pattern/Delete
        [HttpPost]
        public JsonResult Delete(List<int> ids)
        {
            List<PatternLibrary.Models.File> removedFiles = new List<PatternLibrary.Models.File>();
            
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            // Single throws when no user row matches the identity.
            User user = db.Users.Where(x => x.UserID == identity.UserID).Single();
            int userid = user.UserID;
            // Only IDs whose pattern set belongs to this user are loaded; other IDs are dropped
            // silently. Example: ids [4, 9] with 9 owned by someone else deletes and returns only
            // 4, and if none remain the error reply is sent.
            var files = db.Patterns.Include("PatternSet").Where(x => ids.Contains(x.ID) && x.PatternSet.Owner.UserID == userid).ToList();
            if (files.Any())
            {
                foreach (var file in files)
                {
                    file.GetPath();
                    db.Patterns.Remove(file);

                    // Each storage object is deleted as its file is visited, while the row
                    // removals are committed together by the one SaveChanges after the loop.
                    AmazonS3Adapter.Instance.DeleteObjectFromS3(AmazonS3Adapter.Instance.GetS3Path(file.URL));

                    removedFiles.Add(file);

                }
                user.LastDataModifiedDate = DateTime.Now;
                db.SaveChanges();
                return Json(removedFiles);
            }
            return Json(new { Error = "File doesn't exist." });
        }

        // POST /Pattern/Edit
        [HttpPost]
        public JsonResult Edit(PatternEditViewModel model)
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            User user = db.Users.Where(x => x.UserID == identity.UserID).Single();
            int userid = user.UserID;
            var file = db.Patterns.Include("PatternSet").Where(x => x.ID == model.ID && x.PatternSet.Owner.UserID == userid).SingleOrDefault();
            // ToUpper on both sides makes the check case-insensitive within the file's own pattern
            // set, so "Kick" and "KICK" clash; SingleOrDefault throws if several rows match.
            var fileWithName = file == null ? null : db.Patterns.Where(x => x.PatternSet.ID == file.PatternSet.ID && x.Name.ToUpper() == model.Name.ToUpper()).SingleOrDefault();
            if (file != null)
            {
                if (fileWithName == null)
                {
                    // The old URL is captured before Name and Public change and GenerateURL runs,
                    // because the storage move needs both the old and the new path.
                    var sourceUrl = file.URL;
                    file.Name = model.Name;
                    file.Public = model.Public;
                    file.URL = file.GenerateURL();
                    var destinationUrl = file.URL;

                    // Delete any existing file; S3 does not require exact move operations
                    AmazonS3Adapter.Instance.DeleteObjectFromS3(AmazonS3Adapter.Instance.GetS3Path(destinationUrl));
                    // Runs before SaveChanges, so the object already sits at the new path when the
                    // row's new URL is committed.
                    AmazonS3Adapter.Instance.MoveObjectInS3(AmazonS3Adapter.Instance.GetS3Path(sourceUrl), AmazonS3Adapter.Instance.GetS3Path(destinationUrl));

                    user.LastDataModifiedDate = DateTime.Now;
                    db.SaveChanges();
                    // Cleared after saving, so it only keeps the pattern set and its owner out of
                    // the JSON.
                    file.PatternSet = null; // Removing these removes DB access
                    return Json(file);
                }
                return Json(new { Error = "File already exists with this name." });
            }
            return Json(new { Error = "File doesn't exist." });
        }

        // POST /Pattern/CopyToPatternSet
        [HttpPost]
        public JsonResult CopyToPatternSet(PatternsCopyViewModel model)
        {
            // We need a list of these to check if they're not already in the patternSet
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            User user = db.Users.Where(x => x.UserID == identity.UserID).Single();
            int userid = user.UserID;
            // Sources may be any public pattern or the caller's own; destinations below are
            // limited to sets the caller owns.
            var files = db.Patterns.Include("PatternSet").Where(x => model.PatternIDs.Contains(x.ID) && (x.Public == true || x.PatternSet.Owner.UserID == userid)).ToList();
            
            // Sets can be both existing or (a) new ones
            List<PatternSet> destinationPatternSets = new List<PatternSet>();
            if (model.DestinationPatternSetIDs != null)
            {
                // Files and their PatternSet are loaded so the name check below sees each
                // destination's current contents.
                destinationPatternSets = db.PatternSets.Include("Files").Include("Files.PatternSet").Where(x => model.DestinationPatternSetIDs.Contains(x.ID) && x.Owner.UserID == userid).ToList();
            }

            // PatternSet is unique to user ergo can't collide
            if (!string.IsNullOrEmpty(model.DestinationPatternSetName))
            {
                // Users can add banks (PatternSets) through plus sigh
                PatternSet newPatternSet = new PatternSet() { Name = model.DestinationPatternSetName, DateCreated = DateTime.Now, Owner = user, Public = false};
                user.PatternSets.Add(newPatternSet);
                user.LastDataModifiedDate = DateTime.Now;
                // Saving here gives the new set its row before anything is copied into it.
                db.SaveChanges();
                destinationPatternSets.Add(newPatternSet);
            }

            List<PatternLibrary.Models.File> copiedFiles = new List<PatternLibrary.Models.File>();
            List<object> existingNames = new List<object>();

            // Every source is tried against every destination, so 2 files and 3 sets make up to 6
            // copies; each name clash adds one message and the loop carries on.
            foreach (PatternSet patternSet in destinationPatternSets)
            {
                foreach (var sourceFile in files)
                {
                    if (sourceFile != null)
                    {
                        // If no file in the destination set has the same name as the to-be copied file
                        if (!patternSet.Files.Any(x => x.Name == sourceFile.Name))
                        {
                            PatternLibrary.Models.File copiedFile = sourceFile.CopyToPatternSet(patternSet, db);
                            copiedFiles.Add(copiedFile);
                        }
                        else
                        {
                            existingNames.Add(new { Message = String.Format("File '{0}' already exists.", sourceFile.Name) });
                        }
                    }
                }
            }

            foreach (var file in copiedFiles)
            {
                // Cleared so each copy serializes without its set and owner.
                file.PatternSet = null; // Removing these removes DB access
            }

            return Json(new { CopiedFiles = copiedFiles, ExistingNames = existingNames });
        }

        // GET /Pattern/Download
        [HttpGet]
        public FileContentResult Download(string patternIDs)
        {
            // Parses the comma-separated query value, for example "3,7" becomes [3, 7]; an empty
            // or non-numeric entry makes int.Parse throw.
            int[] ids = Array.ConvertAll(patternIDs.Split(','), s => int.Parse(s));

            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;
            // Private patterns are included only for their owner, and unknown IDs are dropped.
            var files = db.Patterns.Include("PatternSet").Where(x => ids.Contains(x.ID) && (x.Public == true || x.PatternSet.Owner.UserID == userid)).ToList();

            using (var compressedFileStream = new MemoryStream())
            {
                using (var zipArchive = new ZipArchive(compressedFileStream, ZipArchiveMode.Update, false))
                {
                    // Add some files to the archive
                    foreach (var file in files)
                    {
                        // Each file comes from a local cache or a download; a null result leaves
                        // that file out of the zip without error.
                        FileInfo fInfo = AmazonS3Adapter.Instance.GetCachedObjectOrDownloadFromS3(AmazonS3Adapter.Instance.GetS3Path(file.URL));

                        if (fInfo != null)
                            zipArchive.CreateEntryFromFile(fInfo.FullName, file.Name, CompressionLevel.Fastest);
                    }
                }

                // Read after the ZipArchive block has closed, because the archive writes its
                // central directory when disposed; ToArray still works on the closed MemoryStream.
                FileContentResult result = new FileContentResult(compressedFileStream.ToArray(), "application/zip");
                result.FileDownloadName = String.Format("Patterns_{0}", DateTime.Now.ToString("yyyMMdd")) + ".zip";
                return result;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The context is released only on explicit disposal of the controller.
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}
