/*
 * Serves JSON endpoints that list, register and delete the devices a user owns. Each action takes
 * the user ID from the current API identity and works only with devices whose Owner is that user.
 * Changes stamp the user's LastDataModifiedDate before a single SaveChanges. Owner is cleared on
 * returned devices so the serialized JSON does not include the user record.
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
    public class DeviceController : Controller
    {
        private PatternLibraryContext db = new PatternLibraryContext();

        // GET: /device/List
        [HttpGet]
        public JsonResult List()
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;

            // The Owner filter runs in the database query, so only this user's devices are loaded;
            // Type is included so it is serialized with each device.
            List<Device> devices = db.Devices.Include("Type").Include("Owner").Where(x => x.Owner.UserID == userid).ToList();
            foreach (Device d in devices)
                d.Owner = null;
            
            return Json(devices, JsonRequestBehavior.AllowGet);
        }

        // POST /device/Add
        [HttpPost]
        public JsonResult Add(DTORegisteredDevice newRegisteredDevice)
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;

            User user = db.Users.Include("ConnectedDevices").Include("ConnectedDevices.Device").Include("ConnectedDevices.PatternSet").Where(x => x.UserID == userid).SingleOrDefault();

            // Setting Owner to the loaded user is what ties the new device to the caller and makes
            // it appear in List.
            Device newRegisteredDeviceModel = new Device { Name = newRegisteredDevice.Name, Serial = newRegisteredDevice.Serial, ManufactureDate = newRegisteredDevice.ManufactureDate, PurchaseDate = newRegisteredDevice.PurchaseDate, Type = newRegisteredDevice.Type, Owner = user };
            db.Devices.Add(newRegisteredDeviceModel);
            user.LastDataModifiedDate = DateTime.Now;
            db.SaveChanges();

            return Json(new DTORegisteredDevice(newRegisteredDeviceModel));
        }

        // DELETE device/Delete
        [HttpDelete]
        public JsonResult Delete(int registeredDeviceID)
        {
            ApiIdentity identity = IdentityUtilities.GetApiIdentity();
            int userid = (int)identity.UserID;

            User user = db.Users.Include("ConnectedDevices").Include("ConnectedDevices.Device").Include("ConnectedDevices.PatternSet").Where(x => x.UserID == userid).SingleOrDefault();
            // Requiring both the ID and the owner means another user's device ID falls through to
            // the error reply.
            Device device = db.Devices.Where(x => x.ID == registeredDeviceID && x.Owner.UserID == userid).SingleOrDefault();
            if (user != null && device != null)
            {
                var rd = new { RemovedDevices = new List<Device>() };
                db.Devices.Remove(device);
                user.LastDataModifiedDate = DateTime.Now;
                db.SaveChanges();

                // Cleared after SaveChanges, so it affects only the returned JSON.
                device.Owner = null;
                rd.RemovedDevices.Add(device);
                return Json(rd);
            }

            return Json(new { Error = "File doesn't exist." });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}
