/*
 * Serves the site's home, about and contact pages. Index loads the user table inside a try block
 * before rendering its view. About and Contact only set a ViewBag message for theirs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PatternLibrary.DAL;
using PatternLibrary.Models;

namespace PatternLibrary.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            try
            {
                // Any exception from opening the context or querying users is caught and ignored,
                // so Index renders its view either way.
                using (PatternLibraryContext db = new PatternLibraryContext())
                {
                    List<User> users = db.Users.ToList();
                }
            }
            catch (Exception e)
            {
            }
            return View();
        }

        public ActionResult About()
        {
            ViewBag.Message = "Your application description page.";
            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";
            return View();
        }
    }
}
