using Newtonsoft.Json;
using PatternLibrary.Models;
using PatternLibrary.Models.DTOs;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace FenveVia
{
    /// <summary>
    /// The FenveVia API Interface class.
    /// Methods of this class interface with FenveVia.
    /// The FenveVia API Base URL is a key in the app.config denoted by 'FenveViaApiBaseURL'
    /// </summary>
    public class MelvaLor
    {
        /// <summary>
        /// Authentication token returned by the server on login
        /// </summary>
        private string token { get; set; }

        private KeyValuePair<string, string> cookie { get; set; }

        private int userId { get; set; }

        /// <summary>
        /// Delegate for the <see cref="Authenticated"/> event.
        /// </summary>
        /// <param name="sender">the object firing the event.</param>
        /// <param name="args">additional data to return.</param>
        public delegate void FenveViaApiAuthenticatedDelegate(object sender, LoginFenveViaResponse args);

        /// <summary>
        /// Event handler for an authenticated login to FenveVia used to return the session token
        /// </summary>
        public event EventHandler<LoginFenveViaResponse> Authenticated;

        /// <summary>
        /// ctor.
        /// </summary>
        public MelvaLor()
        {
        }

        /// <summary>
        /// Determines if the app is currently logged in.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                // Only a non-null token counts; a login whose response has a null token still
                // reports not logged in.
                return token != null;
            }
        }

        /// <summary>
        /// Logins to FenveVia via its web API.  Authorizes the interface.
        /// All FenveVia web server requests require authentication.
        /// Calls to other MelvaLor web server methods will fail unless
        /// this method is called to authorize the session.
        /// </summary>
        /// <param name="username">the FenveVia username</param>
        /// <param name="password">the FenveVia password</param>
        /// <returns>true on success, false on failure</returns>
        public async Task<bool> Login(String username, String password)
        {
            // Note this method is async
            String loginEndPoint = GetApiURL("/User/Login");
                
            Dictionary<string, string> credentials = new Dictionary<string, string>();
            credentials.Add("username", username);
            credentials.Add("password", password);

            using (var client = new HttpClient())
            {
                try
                {
                    // The credentials go in the JSON request body as an object with "username" and
                    // "password" properties, not in the query string.
                    var loginResponse = await client.PostAsJsonAsync(loginEndPoint, credentials).ConfigureAwait(false);
                    // A non-success status throws here and lands in the catch, so the token,
                    // cookie and user id keep their earlier values and Authenticated is not
                    // raised.
                    loginResponse.EnsureSuccessStatusCode();
                    String content = await loginResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                    var loginModel = JsonConvert.DeserializeObject<LoginFenveViaResponse>(content);
                    token = loginModel.token;
                    cookie = new KeyValuePair<string, string>(loginModel.cookie_name, loginModel.cookie);
                    userId = loginModel.userid;
                    
                    // Raised only after all three session fields are set, so handlers can already
                    // make authorized calls. An exception thrown by a handler is caught below and
                    // makes Login return false even though the session fields are already set.
                    Authenticated?.Invoke(this, loginModel);

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Execute the <see cref="MelvaLor.Login"/> method synchronously.
        /// </summary>
        /// <param name="username">the FenveVia username</param>
        /// <param name="password">the FenveVia password</param>
        /// <returns>true on success, false on failure</returns>
        public bool LoginSynchronous(String username, String password)
        {
            // Blocks the calling thread until Login finishes; Login's awaits do not resume on this
            // thread, so a UI thread does not deadlock. Login catches its own exceptions, so
            // this returns false on failure rather than throwing an AggregateException.
            return Login(username, password).Result;
        }

        /// <summary>
        /// Gets the devices registered as multidevice endpoints
        /// </summary>
        /// <returns>A list of all registered multidevice endpoints</returns>
        public async Task<List<Device>> GetRegisteredDevices()
        {
            String endpoint = GetApiURL("/Device/List");

            using (var client = new HttpClient())
            {
                try
                {
                    // No status check here, unlike Login. An error response body is handed to the
                    // deserializer as if it were a device list.
                    var response = await client.GetAsync($"{endpoint}?token={token}").ConfigureAwait(false);
                    String content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    // Return list
                    var deserializedResponse = JsonConvert.DeserializeObject<List<Device>>(content);
                    return deserializedResponse;
                }
                catch (Exception)
                {
                    // Rethrown, so network and parse errors reach the caller, unlike
                    // GetLinkedDevices, which returns null.
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the linked devices to which the user is authorized to pattern
        /// </summary>
        /// <returns>A list of linked devices per the parameters given in the argument</returns>
        public async Task<List<ConnectedDevice>> GetLinkedDevices()
        {
            String endpoint = GetApiURL("/ConnectedDevice/List");

            using (var client = new HttpClient())
            {
                try
                {
                    var response = await client.GetAsync($"{endpoint}?token={token}").ConfigureAwait(false);
                    String content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    var deserializedResponse = JsonConvert.DeserializeObject<List<ConnectedDevice>>(content);
                    return deserializedResponse;
                }
                catch (Exception)
                {
                    // Null means the request or parsing failed. Callers must tell this apart from
                    // an empty list, which the server can also return.
                    return null;
                }
            }
        }

        /// <summary>
        /// Creates a new linked device per the parameters given in the argument.
        /// </summary>
        /// <param name="device">The linked device information submitted for creation</param>
        /// <returns>the created linked device</returns>
        public ConnectedDevice CreateLinkedDevice(DTOConnectedDevice device)
        {
            String endpoint = GetApiURL("/ConnectedDevice/Add");

            ConnectedDevice connectedDevice = null;

            // Create device and get return value
            using (var client = new HttpClient())
            {
                try
                {
                    // Blocks on the async call. The device is sent as the JSON body and the token
                    // in the query string.
                    var response = client.PostAsJsonAsync(
                        $"{endpoint}?token={token}",
                        device
                    ).Result;
                    // A refused creation throws here, like a failed Login, and is rethrown below.
                    response.EnsureSuccessStatusCode();

                    string result = response.Content.ReadAsStringAsync().Result;
                    connectedDevice = JsonConvert.DeserializeObject<ConnectedDevice>(result);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return connectedDevice;
        }

        /// <summary>
        /// Returns a single <see cref="PatternSet"/> per the token and ID
        /// </summary>
        /// <param name="ID">The ID of the requested <see cref="PatternSet"/></param>
        /// <returns>The requested <see cref="PatternSet"/></returns>
        public PatternSet GetPatternSet(int ID)
        {
            // Call WebAPI
            String endpoint = GetApiURL("/PatternSet/Get");

            PatternSet patternSet = null;
            using (HttpClient req = new HttpClient())
            {
                try
                {
                    // The token is placed in the query string without escaping, so it must already
                    // be URL-safe.
                    var resp = req.GetAsync($"{endpoint}?ID={ID}&token={token}").Result;
                    var jsonContent = resp.Content.ReadAsStringAsync().Result;
                    patternSet = JsonConvert.DeserializeObject<PatternSet>(jsonContent);
                }
                catch (Exception)
                {
                    // Failures return null, the same value a JSON "null" response yields, so the
                    // two cases cannot be told apart.
                    return null;
                }
            }

            return patternSet;
        }

        /// <summary>
        /// Gets the authorized pattern sets.  Returns a list of all of the pattern sets to which the user is authorized
        /// </summary>
        /// <returns>All user authorized pattern sets</returns>
        public List<PatternSet> GetPatternSets()
        {
            // Call WebAPI
            String endpoint = GetApiURL("/PatternSet/List");

            List<PatternSet> patternSets = null;
            using (HttpClient req = new HttpClient())
            {
                try
                {
                    var resp = req.GetAsync($"{endpoint}?token={token}").Result;
                    var jsonContent = resp.Content.ReadAsStringAsync().Result;
                    patternSets = JsonConvert.DeserializeObject<List<PatternSet>>(jsonContent);
                }
                catch (Exception)
                {
                    // Returns null on any failure, so the caller cannot tell a failed request from
                    // a JSON "null" response.
                    return null;
                }
            }

            return patternSets;
        }

        /// <summary>
        /// Gets the last date the data was modified.  Used in deciding whether the app should download pattern lists from FenveVia
        /// </summary>
        /// <returns>DateTime of the last date data was modified on the FenveVia server.</returns>
        public DateTime? GetLastDataModifiedDate()
        {
            String endpoint = GetApiURL("/User/GetLastDataModifiedDate");

            DateTime? lastModified = null;

            using (var client = new HttpClient())
            {
                try
                {
                    var response = client.GetAsync($"{endpoint}?token={token}").Result;
                    var jsonContent = response.Content.ReadAsStringAsync().Result;

                    // Deserialized as a non-nullable DateTime, so a JSON null or unparsable body
                    // throws instead of leaving lastModified null. A null result therefore never
                    // comes from a successful call.
                    lastModified = JsonConvert.DeserializeObject<DateTime>(jsonContent);
                }
                catch (Exception)
                {
                    // Rethrown, so callers deciding whether to download must handle exceptions as
                    // well as dates.
                    throw;
                }
            }

            return lastModified;
        }

        /// <summary>
        /// Gets the api URL and checks to make sure that the correct slashes exist for the URL.  If URLs are not concatenated correctly
        /// the debug trace will be filled with exceptions.
        /// </summary>
        /// <param name="path">The extended URL</param>
        /// <returns>A formatted URL that is the FenveVia API base URL with the appended argument URL</returns>
        public String GetApiURL(String path)
        {
            // The setting must be present: a missing key yields null and the EndsWith check below
            // then throws, so every request method fails before any call is made.
            var fenveViaApiURL = ConfigurationManager.AppSettings["FenveViaApiBaseURL"];
            if (path.StartsWith("/"))
            {
                path = path.Substring(1);
            }

            if (!fenveViaApiURL.EndsWith("/"))
            {
                fenveViaApiURL += '/';
            }

            return fenveViaApiURL + path;
        }
    }
}
