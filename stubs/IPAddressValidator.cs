// Stand-in for the maker's common library (Jalrovik.CSharp.Common), which cannot be had:
// the address helper that makes a device address fit into a URL.
using System.Net;
using System.Net.Sockets;

namespace Jalrovik.CSharp.Common.Helpers
{
    public static class IPAddressValidator
    {
        /// <summary>
        /// An IPv6 address comes back in square brackets, e.g. "fe80::1" gives "[fe80::1]";
        /// anything else comes back as it was.
        /// </summary>
        public static string WrapIP(string ip)
        {
            IPAddress address;
            if (IPAddress.TryParse(ip, out address) && address.AddressFamily == AddressFamily.InterNetworkV6 && !ip.StartsWith("["))
            {
                return "[" + ip + "]";
            }
            return ip;
        }
    }
}
