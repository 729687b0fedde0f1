using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Draviria.WebServices.Common
{
    /// <summary>
    /// Checks of the values that callers send to the web services.
    /// </summary>
    public static class InputValidation
    {
        // A host name: dot-separated labels of letters, digits and inner hyphens (RFC 1123).
        private static readonly Regex HostName = new Regex(@"^(?=.{1,253}$)[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?)*$");
        private static readonly Regex UserID = new Regex(@"^[A-Za-z0-9_.@\\-]{1,64}$");

        /// <summary>
        /// An IPv4 address in dotted form, or a host name.
        /// </summary>
        public static bool IsValidIPAddress(string ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress))
            {
                return false;
            }
            IPAddress address;
            if (Regex.IsMatch(ipAddress, @"^[0-9.]+$"))
            {
                return ipAddress.Split('.').Length == 4 && IPAddress.TryParse(ipAddress, out address) && address.AddressFamily == AddressFamily.InterNetwork;
            }
            return HostName.IsMatch(ipAddress);
        }

        /// <summary>
        /// One to 64 letters, digits, or any of _ . @ \ -.
        /// </summary>
        public static bool IsValidUserID(string userID)
        {
            return userID != null && UserID.IsMatch(userID);
        }

        /// <summary>
        /// One to 128 characters, none of them a control character.
        /// </summary>
        public static bool IsValidPassword(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length > 128)
            {
                return false;
            }
            foreach (char c in password)
            {
                if (char.IsControl(c))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsValidGUID(string guid)
        {
            Guid parsed;
            return Guid.TryParse(guid, out parsed);
        }
    }
}
