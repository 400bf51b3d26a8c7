// UserController.Login is a stand-in for the account sign-in service, which is not part of this
// program: a username found in the Users table signs in (the password is not checked) and gets a
// token; any other username is refused with 401.
using PatternLibrary.DAL;
using PatternLibrary.Models;
using System.Linq;
using System.Web.Mvc;

namespace PatternLibrary.Controllers
{
    [Authorize]
    public class UserController : Controller
    {
        private PatternLibraryContext db = new PatternLibraryContext();

        // POST /User/Login
        [HttpPost]
        [AllowAnonymous]
        public ActionResult Login(string username, string password)
        {
            User user = db.Users.Where(x => x.Username == username).SingleOrDefault();
            if (user == null)
                return new HttpUnauthorizedResult();

            string token = IdentityUtilities.CreateToken(new ApiIdentity(user.Username, user.UserID));
            return Json(new { token = token, cookie_name = "token", cookie = token, userid = user.UserID });
        }

        // GET /User/GetLastDataModifiedDate
        [HttpGet]
        public JsonResult GetLastDataModifiedDate()
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;

            User user = db.Users.Where(x => x.UserID == userid).Single();
            return Json(user.LastDataModifiedDate, JsonRequestBehavior.AllowGet);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}
