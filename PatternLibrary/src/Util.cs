using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace PatternLibrary
{
    public static class Util
    {
        /// <summary>
        /// A MAC address in the form 11:22:33:44:55:66 (upper case, colon separated), whatever
        /// separators it was given with; an address without 12 hex digits is returned as given.
        /// </summary>
        public static string FixMacAddress(string address)
        {
            if (address == null)
                return null;
            string hex = Regex.Replace(address, "[^0-9A-Fa-f]", "").ToUpper();
            if (hex.Length != 12)
                return address;
            return String.Join(":", Enumerable.Range(0, 6).Select(i => hex.Substring(i * 2, 2)));
        }
    }
}
