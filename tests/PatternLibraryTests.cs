/*
 * Tests PatternLibrary mostly through the running server, using PatternLibraryServer's shared
 * HttpClient, its login helper and its S3 helpers, plus one test that opens the data context
 * directly and one that calls Util alone. The HTTP tests log in as SampleUser and pass the token
 * in the query string. Records a test adds are deleted again, usually within that test, so fixed
 * seeded numbers used elsewhere, such as the 197 files of set 1, stay true. Tests that read
 * pattern images put or delete the S3 objects they need first.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PatternLibrary;
using PatternLibrary.DAL;
using PatternLibrary.Models;
using Xunit;
using static Tests.PatternLibraryServer;

namespace Tests
{
    public class PatternLibraryTests
    {
        [Fact]
        public void FirstStartCreatesAndSeedsTheDatabaseAndLaterStartsKeepItsData()
        {
            // A new empty folder for each run, used as DataDirectory, so the context finds no
            // existing database and the checks below see only what its first start creates and
            // seeds.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder + Path.DirectorySeparatorChar);

            using (var db = new PatternLibraryContext())
            {
                // Single requires that seeding created exactly one user.
                User user = db.Users.Include("PatternSets.Files").Include("ConnectedDevices").Single();
                Assert.Equal("SampleUser", user.Username);
                Assert.Equal(new[] { "SN123123123", "SN123123124" }, db.Devices.Select(x => x.Serial).OrderBy(x => x).ToArray());
                PatternSet patternSet = Assert.Single(user.PatternSets);
                Assert.Equal("Phoenix 2016 Patterns", patternSet.Name);
                Assert.Contains(patternSet.Files, x => x.URL == "/PatternLibrary/SampleUser/1/afghan.bmp");
                Assert.Equal("PHOENIX", Assert.Single(user.ConnectedDevices).Name);
                // A changed field gives the second context something to show the data was kept.
                user.Email = "changed@mail.example";
                db.SaveChanges();
            }
            using (var db = new PatternLibraryContext())
            {
                // Forcing the initializer to run again must not reseed or recreate the database:
                // the changed email is still there.
                db.Database.Initialize(force: true);
                Assert.Equal("changed@mail.example", db.Users.Single().Email);
            }
        }

        [Fact]
        public async Task HomePagesRenderTheirViews()
        {
            Assert.Contains("<h1>PatternLibrary</h1>", await Http.GetStringAsync(BaseUrl + "/"));
            Assert.Contains("Your application description page.", await Http.GetStringAsync(BaseUrl + "/Home/About"));
            Assert.Contains("Your contact page.", await Http.GetStringAsync(BaseUrl + "/Home/Contact"));
        }

        [Fact]
        public async Task LoginGivesATokenForAuthorizedCallsAndRefusesUnknownUsers()
        {
            JToken login = await Json(await Post("/User/Login", new { username = "SampleUser", password = "any" }));
            // The user id is the fixed seeded value; the token and the cookie are expected to be
            // the same string.
            Assert.Equal(180, (int)login["userid"]);
            Assert.Equal((string)login["token"], (string)login["cookie"]);

            Assert.Equal(HttpStatusCode.Unauthorized, (await Post("/User/Login", new { username = "Nobody", password = "any" })).StatusCode);
            // Refused cases are an unknown user, no token and an unknown token; only the real
            // token gets OK.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Http.GetAsync(BaseUrl + "/PatternSet/List")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Http.GetAsync(BaseUrl + "/PatternSet/List?token=unknown")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await Http.GetAsync(BaseUrl + "/PatternSet/List?token=" + login["token"])).StatusCode);
        }

        [Fact]
        public async Task EveryChangeSetsTheLastDataModifiedDate()
        {
            string token = await Login();
            DateTime before = (DateTime)await GetJson("/User/GetLastDataModifiedDate?token=" + token);
            // Adding a device with only a name is enough to count as a change.
            var added = await Json(await Post("/Device/Add?token=" + token, new { Name = "Dated" }));
            DateTime after = (DateTime)await GetJson("/User/GetLastDataModifiedDate?token=" + token);
            // The device is deleted before the asserts so it never stays on the server.
            await Http.DeleteAsync(BaseUrl + "/Device/Delete?registeredDeviceID=" + added["ID"] + "&token=" + token);

            Assert.True(after > before);
            // The bound also rejects a date that moved forward but is still old, such as one left
            // from an earlier change.
            Assert.True(after > DateTime.UtcNow.AddMinutes(-1));
        }

        [Fact]
        public async Task PatternSetsAreListedAndGotWithTheirFiles()
        {
            string token = await Login();
            JToken list = await GetJson("/PatternSet/List?token=" + token);
            // Set 1 is the seeded set; its 197 files hold only while no test adds to it, and the
            // copy test copies into a new set instead.
            JToken patternSet = await GetJson("/PatternSet/Get?ID=1&token=" + token);

            Assert.Contains(list, x => (string)x["Name"] == "Phoenix 2016 Patterns");
            Assert.Equal("Phoenix 2016 Patterns", (string)patternSet["Name"]);
            Assert.Equal(197, patternSet["Files"].Count());
            Assert.Contains(patternSet["Files"], x => (string)x["URL"] == "/PatternLibrary/SampleUser/1/zyellow.bmp");
        }

        [Fact]
        public async Task DevicesAreAddedListedAndDeleted()
        {
            string token = await Login();
            // A random serial keeps runs from matching devices left by other runs.
            string serial = Guid.NewGuid().ToString("N");
            JToken added = await Json(await Post("/Device/Add?token=" + token, new { Name = "Third Phoenix", Serial = serial, PurchaseDate = "2020-02-01" }));
            Assert.Contains(await GetJson("/Device/List?token=" + token), x => (string)x["Serial"] == serial);

            JToken removed = await Json(await Http.DeleteAsync(BaseUrl + "/Device/Delete?registeredDeviceID=" + added["ID"] + "&token=" + token));
            Assert.Equal(serial, (string)removed["RemovedDevices"][0]["Serial"]);
            Assert.DoesNotContain(await GetJson("/Device/List?token=" + token), x => (string)x["Serial"] == serial);
            // Deleting the same device a second time reports this error text, the same text used
            // for other missing records.
            Assert.Equal("File doesn't exist.", (string)(await Json(await Http.DeleteAsync(BaseUrl + "/Device/Delete?registeredDeviceID=" + added["ID"] + "&token=" + token)))["Error"]);
        }

        [Fact]
        public async Task ConnectedDevicesAreAddedUpdatedAndDeletedWithNormalisedAddresses()
        {
            string token = await Login();
            // Dashes in the address are replaced by colons and the letters upper-cased.
            JToken added = await Json(await Post("/ConnectedDevice/Add?token=" + token, new { Name = "LINKED", Address = "a1-b2-c3-d4-e5-f6", DeviceID = 2, PatternSetID = 1 }));
            Assert.Equal("A1:B2:C3:D4:E5:F6", (string)added["Address"]);

            // An update that leaves out PatternSetID clears it, so callers have to send every
            // field they want kept.
            JToken updated = await Json(await Post("/ConnectedDevice/Update?token=" + token, new { ID = added["ID"], Name = "RENAMED", Address = "a1b2c3d4e5f7", Pin = "1234", DeviceID = 2 }));
            Assert.Equal("A1:B2:C3:D4:E5:F7", (string)updated["Address"]);
            Assert.Null((int?)updated["PatternSetID"]);
            JToken listed = (await GetJson("/ConnectedDevice/List?token=" + token)).Single(x => (int)x["ID"] == (int)added["ID"]);
            Assert.Equal("RENAMED", (string)listed["Name"]);
            // DeviceID 2 is the seeded device with serial SN123123124.
            Assert.Equal("SN123123124", (string)listed["Device"]["Serial"]);
            long othersDevice = AddOtherUsersConnectedDevice();
            JToken refused = await Json(await Post("/ConnectedDevice/Update?token=" + token, new { ID = othersDevice, Name = "TAKEN", Address = "a1b2c3d4e5f8" }));
            // A device owned by another user gets the same error as a missing one.
            Assert.Equal("File doesn't exist.", (string)refused["Error"]);

            await Http.DeleteAsync(BaseUrl + "/ConnectedDevice/Delete?connectedDeviceID=" + added["ID"] + "&token=" + token);
            Assert.DoesNotContain(await GetJson("/ConnectedDevice/List?token=" + token), x => (int)x["ID"] == (int)added["ID"]);
        }

        [Fact]
        public async Task PatternsAreCopiedRenamedZippedAndDeletedWithTheirS3Objects()
        {
            string token = await Login();
            // The copy needs these source objects to exist in S3.
            PutS3Object("SampleUser/1/afghan.bmp", "afghan");
            PutS3Object("SampleUser/1/blackstar.bmp", "blackstar");
            JToken seeded = (await GetJson("/PatternSet/Get?ID=1&token=" + token))["Files"];
            int[] ids = new[] { "afghan.bmp", "blackstar.bmp" }.Select(n => (int)seeded.Single(x => (string)x["Name"] == n)["ID"]).ToArray();

            // Giving a new set name instead of IDs makes the server create that set for the
            // copies.
            JToken copied = (await Json(await Post("/Pattern/CopyToPatternSet?token=" + token, new { PatternIDs = ids, DestinationPatternSetName = Guid.NewGuid().ToString() })))["CopiedFiles"];
            // The prefix comes from the first copy, assumed to be afghan.bmp: for a URL of
            // /PatternLibrary/SampleUser/7/afghan.bmp, prefix is /PatternLibrary/SampleUser/7/,
            // key is SampleUser/7/ and setID below is 7.
            string prefix = ((string)copied[0]["URL"]).Replace("afghan.bmp", "");
            string key = prefix.Substring("/PatternLibrary/".Length);
            Assert.True(S3ObjectExists(key + "afghan.bmp") && S3ObjectExists(key + "blackstar.bmp"));
            int setID = int.Parse(key.Split('/')[1]);
            JToken again = await Json(await Post("/Pattern/CopyToPatternSet?token=" + token, new { PatternIDs = ids, DestinationPatternSetIDs = new[] { setID } }));
            // Copying the same patterns into the same set again reports both names as existing.
            Assert.Equal(2, again["ExistingNames"].Count());

            int afghanCopy = (int)copied[0]["ID"];
            // BLACKSTAR.bmp differs from blackstar.bmp only in case yet is refused, so the name
            // check ignores case; the object of the existing file stays.
            JToken refused = await Json(await Post("/Pattern/Edit?token=" + token, new { ID = afghanCopy, Name = "BLACKSTAR.bmp" }));
            Assert.Equal("File already exists with this name.", (string)refused["Error"]);
            Assert.True(S3ObjectExists(key + "blackstar.bmp"));
            JToken renamed = await Json(await Post("/Pattern/Edit?token=" + token, new { ID = afghanCopy, Name = "renamed.bmp" }));
            Assert.Equal(prefix + "renamed.bmp", (string)renamed["URL"]);
            // A rename moves the S3 object: the new key exists and the old one is gone.
            Assert.True(S3ObjectExists(key + "renamed.bmp") && !S3ObjectExists(key + "afghan.bmp"));

            string copiedIDs = afghanCopy + "," + copied[1]["ID"];
            using (var zip = new ZipArchive(await Http.GetStreamAsync(BaseUrl + "/Pattern/Download?patternIDs=" + copiedIDs + "&token=" + token)))
            {
                Assert.Equal(new[] { "blackstar.bmp", "renamed.bmp" }, zip.Entries.Select(x => x.Name).OrderBy(x => x).ToArray());
                // The renamed entry still holds afghan's content, so the rename moved the content
                // and did not copy another file.
                Assert.Equal("afghan", new StreamReader(zip.GetEntry("renamed.bmp").Open()).ReadToEnd());
            }

            // The ids go as the strings from Split; the reply lists the two deleted patterns.
            JToken deleted = await Json(await Post("/Pattern/Delete?token=" + token, new { ids = copiedIDs.Split(',') }));
            Assert.Equal(2, deleted.Count());
            Assert.False(S3ObjectExists(key + "renamed.bmp") || S3ObjectExists(key + "blackstar.bmp"));
            Assert.Empty((await GetJson("/PatternSet/Get?ID=" + setID + "&token=" + token))["Files"]);
            // Editing a deleted pattern reports it as missing.
            Assert.Equal("File doesn't exist.", (string)(await Json(await Post("/Pattern/Edit?token=" + token, new { ID = afghanCopy, Name = "x.bmp" })))["Error"]);
        }

        [Fact]
        public async Task PatternImagesAreServedFromS3ToTheirOwnerAndMissingOnesAre404()
        {
            PutS3Object("SampleUser/1/zpink.bmp", "zpink");
            // zyellow.bmp is removed from S3 while its record stays seeded, so its URL has to
            // answer 404.
            DeleteS3Objects("SampleUser/1/zyellow.bmp");
            string token = await Login();
            Assert.Equal("zpink", await Http.GetStringAsync(BaseUrl + "/PatternLibrary/SampleUser/1/zpink.bmp?token=" + token));
            Assert.Equal(HttpStatusCode.NotFound, (await Http.GetAsync(BaseUrl + "/PatternLibrary/SampleUser/1/zyellow.bmp?token=" + token)).StatusCode);
            // The seeded patterns are private: none loads without its owner's token.
            Assert.Equal(HttpStatusCode.NotFound, (await Http.GetAsync(BaseUrl + "/PatternLibrary/SampleUser/1/zpink.bmp")).StatusCode);
        }

        [Fact]
        public void MacAddressesAreNormalisedToUpperCaseWithColons()
        {
            // Both the dashed and the bare twelve-digit forms come out the same; a short input is
            // returned unchanged and null stays null.
            Assert.Equal("0A:1B:2C:3D:4E:5F", Util.FixMacAddress("0a-1b-2c-3d-4e-5f"));
            Assert.Equal("0A:1B:2C:3D:4E:5F", Util.FixMacAddress("0a1b2c3d4e5f"));
            Assert.Equal("0a-1b", Util.FixMacAddress("0a-1b"));
            Assert.Null(Util.FixMacAddress(null));
        }
    }
}
