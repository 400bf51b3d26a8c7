using System;
using FenveVia;
using PatternLibrary.Models;
using PatternLibrary.Models.DTOs;

// Signs in to PatternLibrary through FenveVia.MelvaLor and prints the account's data.
// Usage: FenveViaExample.exe USERNAME PASSWORD [BLUETOOTH_ADDRESS]
// With a Bluetooth address, a linked device with that address is created first.
class Program
{
    static int Main(string[] args)
    {
        var api = new MelvaLor();
        api.Authenticated += (sender, session) => Console.WriteLine("Signed in as user {0}", session.userid);
        if (args.Length < 2 || !api.LoginSynchronous(args[0], args[1]))
        {
            Console.WriteLine("Sign-in failed.");
            return 1;
        }
        if (args.Length > 2)
            Console.WriteLine("Created linked device {0}", api.CreateLinkedDevice(new DTOConnectedDevice { Name = "EXAMPLE", Address = args[2] }).ID);

        foreach (Device device in api.GetRegisteredDevices().Result)
            Console.WriteLine("Device {0}: {1} ({2})", device.ID, device.Name, device.Serial);
        foreach (ConnectedDevice linked in api.GetLinkedDevices().Result)
            Console.WriteLine("Linked device {0}: {1} {2}, pattern set {3}", linked.ID, linked.Name, linked.Address, linked.PatternSet == null ? "none" : linked.PatternSet.Name);
        foreach (PatternSet patternSet in api.GetPatternSets())
            Console.WriteLine("Pattern set {0}: {1}, {2} files", patternSet.ID, patternSet.Name, api.GetPatternSet(patternSet.ID).Files.Count);
        Console.WriteLine("Last modified: {0}", api.GetLastDataModifiedDate());
        return 0;
    }
}
