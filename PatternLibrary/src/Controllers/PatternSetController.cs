/*
 * Serves the signed-in user's pattern sets as JSON. Both actions read the request token's identity
 * and load that user with their sets and files in one query. They then cut the back references
 * before the result is serialized. The context lives as long as the controller and is released in
 * Dispose.
 */
using PatternLibrary.DAL;
using PatternLibrary.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace PatternLibrary.Controllers
{
    [Authorize]
    public class PatternSetController : Controller
    {
        private PatternLibraryContext db = new PatternLibraryContext();

        // GET /PatternSet/List
        [HttpGet]
        public JsonResult List()
        {
            return Json(GetPatternSets(), JsonRequestBehavior.AllowGet);
        }

        // GET /PatternSet/Get?ID=
        [HttpGet]
        public JsonResult Get(int ID)
        {
            // The filter runs in memory over the user's own sets. An ID that matches none of them,
            // including another user's set, gives null.
            return Json(GetPatternSets().Where(x => x.ID == ID).SingleOrDefault(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The signed-in user's pattern sets with their files.
        /// </summary>
        private List<PatternSet> GetPatternSets()
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;

            // Single throws if the token's user has no row in Users.
            User user = db.Users.Include("PatternSets").Include("PatternSets.Files").Where(x => x.UserID == userid).Single();
            foreach (PatternSet patternSet in user.PatternSets)
            {
                // Clearing Owner and each file's PatternSet breaks the set-to-owner and
                // file-to-set cycles, which JsonResult's serializer rejects as circular
                // references.
                patternSet.Owner = null;
                foreach (PatternLibrary.Models.File file in patternSet.Files)
                    file.PatternSet = null; // Removing these removes DB access
            }
            return user.PatternSets.ToList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}
