using System;

namespace FenveVia
{
    /// <summary>
    /// The answer to a FenveVia login: the session token, its cookie and the user's id.
    /// </summary>
    public class LoginFenveViaResponse : EventArgs
    {
        public string token { get; set; }
        public string cookie_name { get; set; }
        public string cookie { get; set; }
        public int userid { get; set; }
    }
}
