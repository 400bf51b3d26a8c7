using System;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Tests
{
    /// <summary>
    /// Calls to the running PatternLibrary (FenveViaApiBaseURL) and to its s3rver.
    /// </summary>
    static class PatternLibraryServer
    {
        static PatternLibraryServer()
        {
            // Responses the tests only look at the status of keep their connection until collected;
            // the two connections a host gets by default would run out.
            ServicePointManager.DefaultConnectionLimit = 100;
        }

        public static readonly string BaseUrl = ConfigurationManager.AppSettings["FenveViaApiBaseURL"].TrimEnd('/');
        public static readonly HttpClient Http = new HttpClient();
        static readonly AmazonS3Client s3 = new AmazonS3Client(new BasicAWSCredentials("S3RVER", "S3RVER"),
            new AmazonS3Config { ServiceURL = ConfigurationManager.AppSettings["S3ServiceURL"], ForcePathStyle = true, Timeout = TimeSpan.FromSeconds(10) });

        public static async Task<HttpResponseMessage> Post(string path, object body)
        {
            return await Http.PostAsync(BaseUrl + path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        }

        public static async Task<string> Login()
        {
            var response = await Post("/User/Login", new { username = "SampleUser", password = "any" });
            return (string)JObject.Parse(await response.Content.ReadAsStringAsync())["token"];
        }

        public static async Task<JToken> Json(HttpResponseMessage response)
        {
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        public static async Task<JToken> GetJson(string path)
        {
            return await Json(await Http.GetAsync(BaseUrl + path));
        }

        // The S3 calls run on the thread pool, away from the test's synchronization context.
        public static void PutS3Object(string key, string content)
        {
            Task.Run(() => s3.PutObject(new PutObjectRequest { BucketName = "patternlibrary", Key = key, ContentBody = content, UseChunkEncoding = false })).Wait();
        }

        public static void DeleteS3Objects(string prefix)
        {
            Task.Run(() => s3.ListObjects("patternlibrary", prefix).S3Objects.ForEach(x => s3.DeleteObject("patternlibrary", x.Key))).Wait();
        }

        /// <summary>
        /// A connected device of another user (OtherUser, added if missing), written straight to the running PatternLibrary's database.
        /// </summary>
        public static long AddOtherUsersConnectedDevice()
        {
            string database = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "PatternLibrary", "src", "App_Data", "PatternLibrary.sqlite");
            using (var connection = new SQLiteConnection("Data Source=" + database + ";Foreign Keys=True"))
            {
                connection.Open();
                var command = new SQLiteCommand("INSERT OR IGNORE INTO \"User\" (UserID, Username, LastDataModifiedDate) VALUES (181, 'OtherUser', @date);"
                    + " INSERT INTO ConnectedDevice (Name, Address, User_UserID) VALUES ('OTHER', '0A:0B:0C:0D:0E:0F', 181); SELECT last_insert_rowid();", connection);
                command.Parameters.AddWithValue("@date", DateTime.Now);
                return (long)command.ExecuteScalar();
            }
        }

        public static bool S3ObjectExists(string key)
        {
            return Task.Run(() => s3.ListObjects("patternlibrary", key).S3Objects.Exists(x => x.Key == key)).Result;
        }
    }
}
