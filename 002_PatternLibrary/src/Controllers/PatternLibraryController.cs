using System.Web;
using System.Web.Mvc;
using System.IO;

namespace PatternLibrary.Controllers
{
    public class PatternLibraryController : Controller
    {
        // GET: PatternLibrary
        [AllowAnonymous]
        public ActionResult Load(string ImagePath)
        {
            FileInfo f = AmazonS3Adapter.Instance.GetCachedObjectOrDownloadFromS3(AmazonS3Adapter.Instance.GetS3Path(ImagePath));
            if(f != null)
            {
                return new FileStreamResult(new FileStream(f.FullName, FileMode.Open, FileAccess.Read, FileShare.Read), "image/bmp");
            }
            else
            {
                return HttpNotFound();
            }
        }
    }
}
