using System.Text;
using Jalrovik.CSharp.Common.Helpers.Wlan;

namespace HelperClasses
{
    /// <summary>
    /// One wireless network as the tool shows it: its name, the BSSID it was listed with, and
    /// its security and encryption as display text.
    /// </summary>
    public class AccessPoint
    {
        /// <summary>
        /// A network the PC's adapter reported: the SSID is its first SSIDLength bytes read as
        /// UTF-8, security and encryption the names of its default algorithms.
        /// </summary>
        public AccessPoint(string bssid, WlanAvailableNetwork network)
            : this(bssid,
                   Encoding.UTF8.GetString(network.dot11Ssid.SSID, 0, (int)network.dot11Ssid.SSIDLength),
                   network,
                   network.dot11DefaultAuthAlgorithm.ToString(),
                   network.dot11DefaultCipherAlgorithm.ToString())
        {
        }

        public AccessPoint(string bssid, string ssid, WlanAvailableNetwork network, string security, string encryption)
        {
            BSSID = bssid;
            SSID = ssid;
            Security = security;
            Encryption = encryption;
        }

        public string SSID { get; private set; }

        public string BSSID { get; private set; }

        public string Security { get; private set; }

        public string Encryption { get; private set; }
    }
}
