using System;
using System.Collections.Concurrent;
using System.Web;

namespace PatternLibrary
{
    /// <summary>
    /// Maps the token given at sign-in (sent as ?token=, or as the cookie named token) to its user.
    /// </summary>
    public static class IdentityUtilities
    {
        private static readonly ConcurrentDictionary<string, ApiIdentity> identities = new ConcurrentDictionary<string, ApiIdentity>();

        public static string CreateToken(ApiIdentity identity)
        {
            string token = Guid.NewGuid().ToString("N");
            identities[token] = identity;
            return token;
        }

        /// <summary>
        /// The identity of the current request's token; null without a known token.
        /// </summary>
        public static ApiIdentity GetApiIdentity()
        {
            string token = HttpContext.Current.Request["token"];
            ApiIdentity identity;
            return token != null && identities.TryGetValue(token, out identity) ? identity : null;
        }
    }
}
