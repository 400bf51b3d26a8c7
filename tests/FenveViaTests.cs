/*
 * Tests the MelvaLor client against a running PatternLibrary server and its seeded sample account.
 * It covers sign-in and its event, the synchronous sign-in under a synchronization context, calls
 * made without a token, reads of devices and pattern sets, creating a linked device, and URL
 * joining. Each test builds its own client. Http, BaseUrl, Login, Post and Json come from
 * PatternLibraryServer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenveVia;
using PatternLibrary.Models;
using PatternLibrary.Models.DTOs;
using Xunit;
using static Tests.PatternLibraryServer;

namespace Tests
{
    public class FenveViaTests
    {
        [Fact]
        public async Task LoginRaisesAuthenticatedWithTheSession()
        {
            var api = new MelvaLor();
            LoginFenveViaResponse session = null;
            api.Authenticated += (sender, args) => session = args;

            Assert.True(await api.Login("SampleUser", "any"));
            Assert.True(api.IsLoggedIn);
            Assert.Equal(180, session.userid);
            // The server sends one token as both token and cookie, so the session's two fields
            // must match.
            Assert.Equal(session.token, session.cookie);
        }

        [Fact]
        public void RefusedLoginReturnsFalseAndStaysLoggedOut()
        {
            var api = new MelvaLor();
            bool authenticated = false;
            api.Authenticated += (sender, args) => authenticated = true;

            // Nobody has no row in Users, so the server answers 401, and the Authenticated handler
            // must not run.
            Assert.False(api.LoginSynchronous("Nobody", "any"));
            Assert.False(api.IsLoggedIn);
            Assert.False(authenticated);
        }

        /// <summary>
        /// The context of a UI thread that LoginSynchronous blocks: what is posted to it never runs.
        /// </summary>
        class BlockedThreadContext : SynchronizationContext
        {
            /// <summary>
            /// Dropping every posted callback means a continuation resumed on this context never
            /// runs. LoginSynchronous can return only if it does not resume here.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { }
        }

        [Fact]
        public void LoginSynchronousReturnsOnAThreadWithASynchronizationContext()
        {
            bool loggedIn = false;
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new BlockedThreadContext());
                loggedIn = new MelvaLor().LoginSynchronous("SampleUser", "any");
            }) { IsBackground = true };
            thread.Start();
            // The 20-second join turns a deadlock into a failed assert instead of a hung run. The
            // background flag lets the process exit with the thread stuck.
            Assert.True(thread.Join(20000) && loggedIn);
        }

        [Fact]
        public async Task CallsWithoutATokenFail()
        {
            var api = new MelvaLor();
            // Without a token, each call fails in its own way: null from the linked devices, a
            // fault from the registered devices, null from GetPatternSet and an exception from
            // GetLastDataModifiedDate.
            Assert.Null(await api.GetLinkedDevices());
            await Assert.ThrowsAnyAsync<Exception>(() => api.GetRegisteredDevices());
            Assert.Null(api.GetPatternSet(1));
            Assert.ThrowsAny<Exception>(() => api.GetLastDataModifiedDate());
        }

        [Fact]
        public async Task DevicesAreListedAndALinkedDeviceIsCreated()
        {
            var api = new MelvaLor();
            api.LoginSynchronous("SampleUser", "any");

            Assert.Contains(await api.GetRegisteredDevices(), x => x.Serial == "SN123123124" && x.Type.Name == "Phoenix Hoop");
            ConnectedDevice seeded = (await api.GetLinkedDevices()).Single(x => x.Name == "PHOENIX");
            Assert.Equal("11:22:33:44:55:66", seeded.Address);
            Assert.Equal(1, seeded.PatternSet.ID);

            // Twelve lowercase hex characters from a new GUID give a fresh address without
            // separators. FixMacAddress turns it into the colon form that the listing returns; for
            // example, a1b2c3d4e5f6 becomes A1:B2:C3:D4:E5:F6.
            string address = string.Join("", Guid.NewGuid().ToString("N").Take(12));
            ConnectedDevice created = api.CreateLinkedDevice(new DTOConnectedDevice { Name = "CREATED", Address = address, DeviceID = 2, PatternSetID = 1 });
            ConnectedDevice listed = (await api.GetLinkedDevices()).Single(x => x.ID == created.ID);
            // The created device is deleted with a fresh token before the asserts, so a failing
            // assert leaves nothing behind.
            await Http.DeleteAsync(BaseUrl + "/ConnectedDevice/Delete?connectedDeviceID=" + created.ID + "&token=" + await Login());

            Assert.Equal(PatternLibrary.Util.FixMacAddress(address), listed.Address);
            Assert.Equal(2, listed.Device.ID);
        }

        [Fact]
        public void PatternSetsAreGotWithTheirFiles()
        {
            var api = new MelvaLor();
            api.LoginSynchronous("SampleUser", "any");

            Assert.Contains(api.GetPatternSets(), x => x.Name == "Phoenix 2016 Patterns" && x.Files.Count == 197);
            PatternSet patternSet = api.GetPatternSet(1);
            Assert.Equal("Phoenix 2016 Patterns", patternSet.Name);
            Assert.Contains(patternSet.Files, x => x.Name == "afghan.bmp" && x.URL == "/PatternLibrary/SampleUser/1/afghan.bmp");
        }

        [Fact]
        public async Task LastDataModifiedDateIsReadAndUrlsAreJoined()
        {
            var api = new MelvaLor();
            api.LoginSynchronous("SampleUser", "any");
            string token = await Login();
            // The device is added and then deleted just before the read; the one-minute window
            // around now depends on that.
            var added = await Json(await Post("/Device/Add?token=" + token, new { Name = "Dated" }));
            await Http.DeleteAsync(BaseUrl + "/Device/Delete?registeredDeviceID=" + added["ID"] + "&token=" + token);

            DateTime? lastModified = api.GetLastDataModifiedDate();
            // Both sides are compared in UTC, so the check holds whatever kind the date is parsed
            // as.
            Assert.InRange(lastModified.Value.ToUniversalTime(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
            Assert.Equal(BaseUrl + "/User/Login", api.GetApiURL("/User/Login"));
            // With or without a leading slash, GetApiURL joins the path to BaseUrl with exactly
            // one slash.
            Assert.Equal(BaseUrl + "/User/Login", api.GetApiURL("User/Login"));
        }
    }
}
