/*
 * Serves JSON endpoints that list, add, update and delete the connected devices of the user named
 * by the current API identity. Every action takes the user ID from IdentityUtilities and loads
 * that user with each connected device's Device and PatternSet eagerly included. List, Delete and
 * Update find entries only through the user's own collection. Add, Update and Delete stamp the
 * user's LastDataModifiedDate and commit with one SaveChanges. Entities returned directly have the
 * Owner links on their Device and PatternSet cleared first, so the JSON stops there instead of
 * walking back to the user.
 */
using Newtonsoft.Json;
using PatternLibrary.DAL;
using PatternLibrary.Models;
using PatternLibrary.Models.DTOs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web.Mvc;

namespace PatternLibrary.Controllers
{
    public class ConnectedDeviceController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by whichever action runs and released in
        /// Dispose, so loaded entities stay tracked until then.
        /// </summary>
        private PatternLibraryContext db = new PatternLibraryContext();

        // GET: /ConnectedDevice/List
        [HttpGet]
        public JsonResult List()
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;

            // The Include paths load each connected device with its Device and PatternSet in the
            // same query, so the loop and the serializer find them populated; SingleOrDefault
            // gives null when no user matches and throws if more than one does.
            User user = db.Users.Include("ConnectedDevices").Include("ConnectedDevices.Device").Include("ConnectedDevices.PatternSet").Where(x => x.UserID == userid).SingleOrDefault();

            if (user != null)
            {
                ICollection<ConnectedDevice> connectedDevices = user.ConnectedDevices;
                foreach (ConnectedDevice connectedDevice in connectedDevices)
                {
                    // Cutting Owner keeps the serializer from following the link back into the
                    // user record; no SaveChanges follows in this action, so the cleared value is
                    // not written to the database.
                    if (connectedDevice.Device != null)
                        connectedDevice.Device.Owner = null;
                    if (connectedDevice.PatternSet != null)
                        connectedDevice.PatternSet.Owner = null;
                }
                // AllowGet is required because MVC refuses to send JSON in answer to a GET request
                // without it.
                return Json(connectedDevices, JsonRequestBehavior.AllowGet);
            }
            return Json(new { Message = "User not found." }, JsonRequestBehavior.AllowGet);
        }

        // DELETE ConnectedDevice/Delete
        [HttpDelete]
        public JsonResult Delete(int connectedDeviceID)
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;

            User user = db.Users.Include("ConnectedDevices").Include("ConnectedDevices.Device").Include("ConnectedDevices.PatternSet").Where(x => x.UserID == userid).SingleOrDefault();

            if (user != null)
            {
                // The reply always wraps a list, so an ID that is not one of the user's devices
                // yields an empty RemovedDevices array rather than an error.
                var rd = new { RemovedDevices = new List<ConnectedDevice>() };

                ConnectedDevice connectedDevice = user.ConnectedDevices.Where(x => x.ID == connectedDeviceID).SingleOrDefault();
                if (connectedDevice != null)
                {
                    db.ConnectedDevices.Remove(connectedDevice);
                    user.LastDataModifiedDate = DateTime.Now;
                    db.SaveChanges();

                    // Owner is cleared only after SaveChanges has run, so the change shapes the
                    // returned JSON and is never persisted.
                    if (connectedDevice.Device != null)
                        connectedDevice.Device.Owner = null;
                    if (connectedDevice.PatternSet != null)
                        connectedDevice.PatternSet.Owner = null;
                    rd.RemovedDevices.Add(connectedDevice);
                }
                return Json(rd);
            }

            // Reached only when no user row matches the identity.
            return Json(new { Error = "File doesn't exist." });
        }

        // POST /ConnectedDevice/Add
        [HttpPost]
        public JsonResult Add(DTOConnectedDevice newConnectedDevice)
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;

            User user = db.Users.Include("ConnectedDevices").Include("ConnectedDevices.Device").Include("ConnectedDevices.PatternSet").Where(x => x.UserID == userid).SingleOrDefault();

            // Each lookup yields null when its ID has no row, and the new device is then stored
            // without that link.
            PatternSet patternSet = db.PatternSets.Where(x => x.ID == newConnectedDevice.PatternSetID).SingleOrDefault();
            Device device = db.Devices.Where(x => x.ID == newConnectedDevice.DeviceID).SingleOrDefault();
            // Pin is not taken from the DTO here, whereas Update copies it.
            ConnectedDevice newConnectedDeviceModel = new ConnectedDevice { Address = Util.FixMacAddress(newConnectedDevice.Address), Name = newConnectedDevice.Name, PatternSet = patternSet, Device = device };
            user.ConnectedDevices.Add(newConnectedDeviceModel);
            user.LastDataModifiedDate = DateTime.Now;
            db.SaveChanges();

            return Json(new DTOConnectedDevice(newConnectedDeviceModel));
        }

        // POST /ConnectedDevice/Update
        [HttpPost]
        public JsonResult Update(DTOConnectedDevice updatedConnectedDevice)
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;

            User user = db.Users.Include("ConnectedDevices").Include("ConnectedDevices.Device").Include("ConnectedDevices.PatternSet").Where(x => x.UserID == userid).SingleOrDefault();

            // Matching inside the user's collection restricts edits to the caller's own devices;
            // an ID from another user gets the error reply.
            ConnectedDevice existingConnectedDevice = user.ConnectedDevices.Where(x => x.ID == updatedConnectedDevice.ID).SingleOrDefault();
            if (existingConnectedDevice == null)
                return Json(new { Error = "File doesn't exist." });
            PatternSet patternSet = db.PatternSets.Where(x => x.ID == updatedConnectedDevice.PatternSetID).SingleOrDefault();
            Device device = db.Devices.Where(x => x.ID == updatedConnectedDevice.DeviceID).SingleOrDefault();

            // Every field is overwritten from the request, so an empty value clears the stored one
            // and an unknown PatternSetID or DeviceID removes that link.
            existingConnectedDevice.Address = Util.FixMacAddress(updatedConnectedDevice.Address);
            existingConnectedDevice.Pin = updatedConnectedDevice.Pin;
            existingConnectedDevice.Name = updatedConnectedDevice.Name;
            existingConnectedDevice.PatternSet = patternSet;
            existingConnectedDevice.Device = device;
            user.LastDataModifiedDate = DateTime.Now;
            db.SaveChanges();

            return Json(new DTOConnectedDevice(existingConnectedDevice));
        }

        protected override void Dispose(bool disposing)
        {
            // The context is disposed only on explicit disposal, which MVC performs when it
            // releases the controller.
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}
