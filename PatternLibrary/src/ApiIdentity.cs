using System.Security.Principal;

namespace PatternLibrary
{
    /// <summary>
    /// The signed-in user of an API call.
    /// </summary>
    public class ApiIdentity : GenericIdentity
    {
        public ApiIdentity(string username, int? userID) : base(username, "Token")
        {
            UserID = userID;
        }

        public int? UserID { get; private set; }
    }
}
