/*
 * Streams pattern images to the browser as BMP data. Load returns the image only if the database
 * holds a pattern with the requested URL that is public or owned by the caller. It then fetches
 * the file through the S3 adapter's local cache. The context lives as long as the controller and
 * is released in Dispose.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using PatternLibrary.DAL;

namespace PatternLibrary.Controllers
{
    public class PatternLibraryController : Controller
    {
        private PatternLibraryContext db = new PatternLibraryContext();

        // GET: PatternLibrary
        // A public pattern loads for anyone, any other only for its owner (token or cookie).
        [AllowAnonymous]
        public ActionResult Load(string ImagePath)
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int? userid = identity == null ? null : identity.UserID;
            // The stored URL carries the /PatternLibrary/ prefix, while the S3 path below is built
            // from the bare ImagePath.
            string url = "/PatternLibrary/" + ImagePath;
            if (!db.Patterns.Any(x => x.URL == url && (x.Public == true || x.PatternSet.Owner.UserID == userid)))
                return HttpNotFound();

            FileInfo f = AmazonS3Adapter.Instance.GetCachedObjectOrDownloadFromS3(AmazonS3Adapter.Instance.GetS3Path(ImagePath));
            if(f != null)
            {
                // The file is opened with shared read access, so other requests can read the same
                // cached file at the same time.
                return new FileStreamResult(new FileStream(f.FullName, FileMode.Open, FileAccess.Read, FileShare.Read), "image/bmp");
            }
            else
            {
                return HttpNotFound();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}
