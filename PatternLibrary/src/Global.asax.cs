/*
 * Sets up routing at start. After authentication on each request, it puts a principal built from
 * the request's token on the context, which is what [Authorize] checks.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace PatternLibrary
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteCollection routes = RouteTable.Routes;
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // Routes are matched in order, so this route must come before Default. Any path under
            // PatternLibrary/ goes to the Load action with the rest of the path as ImagePath.
            routes.MapRoute("PatternLibrary", "PatternLibrary/{*ImagePath}", new { controller = "PatternLibrary", action = "Load" });
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        /// <summary>
        /// A request with a signed-in user's token runs as that user, so [Authorize] lets it through.
        /// </summary>
        protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            if (identity != null)
                Context.User = new GenericPrincipal(identity, null);
        }
    }
}
