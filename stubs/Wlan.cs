// Stand-in for the maker's common library (Jalrovik.CSharp.Common), which cannot be had: the
// PC's WLAN service. It is a device, so this is a plain stand-in: what the adapters see is read
// from the text file named by the environment variable WLAN_NETWORKS, one network a line,
// "interface;ssid;auth;cipher", with a fifth field, the BSSID as 12 hex digits, on the network
// that interface is connected to.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Jalrovik.CSharp.Common.Helpers.Wlan
{
    public enum Dot11AuthAlgorithm
    {
        IEEE80211_OpenSystem = 1,
        WPA = 3,
        WPA_PSK = 4,
        RSNA = 6,
        RSNA_PSK = 7
    }

    public enum Dot11CipherAlgorithm
    {
        None = 0x00,
        TKIP = 0x02,
        CCMP = 0x04,
        WEP = 0x101
    }

    public enum WlanGetAvailableNetworkFlags
    {
        None = 0
    }

    /// <summary>
    /// An SSID as the adapter gives it: a fixed 32-byte buffer of which SSIDLength bytes count.
    /// </summary>
    public struct Dot11Ssid
    {
        public uint SSIDLength;
        public byte[] SSID;
    }

    public struct WlanAvailableNetwork
    {
        public Dot11Ssid dot11Ssid;
        public Dot11AuthAlgorithm dot11DefaultAuthAlgorithm;
        public Dot11CipherAlgorithm dot11DefaultCipherAlgorithm;
    }

    public struct WlanAssociationAttributes
    {
        public Dot11Ssid dot11Ssid;
        public byte[] dot11Bssid;
    }

    /// <summary>
    /// A struct as the adapter gives it: a default instance holds no SSID or BSSID arrays.
    /// </summary>
    public struct WlanConnectionAttributes
    {
        public WlanAssociationAttributes wlanAssociationAttributes;
    }

    public class WlanClient
    {
        private readonly List<WlanInterface> interfaces = new List<WlanInterface>();

        public WlanClient()
        {
            string path = Environment.GetEnvironmentVariable("WLAN_NETWORKS");
            if (path == null || !File.Exists(path))
            {
                throw new Win32Exception(1062, "The WLAN service is not running.");
            }

            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }

                string[] fields = line.Split(';');
                WlanInterface wlanInterface = interfaces.Find(i => i.Name == fields[0]);
                if (wlanInterface == null)
                {
                    wlanInterface = new WlanInterface(fields[0]);
                    interfaces.Add(wlanInterface);
                }

                byte[] ssidBytes = Encoding.UTF8.GetBytes(fields[1]);
                WlanAvailableNetwork network = new WlanAvailableNetwork();
                network.dot11Ssid.SSID = new byte[32];
                network.dot11Ssid.SSIDLength = (uint)ssidBytes.Length;
                Array.Copy(ssidBytes, network.dot11Ssid.SSID, ssidBytes.Length);
                network.dot11DefaultAuthAlgorithm = (Dot11AuthAlgorithm)Enum.Parse(typeof(Dot11AuthAlgorithm), fields[2]);
                network.dot11DefaultCipherAlgorithm = (Dot11CipherAlgorithm)Enum.Parse(typeof(Dot11CipherAlgorithm), fields[3]);
                wlanInterface.Networks.Add(network);

                if (fields.Length > 4 && fields[4].Length > 0)
                {
                    WlanConnectionAttributes connection = new WlanConnectionAttributes();
                    connection.wlanAssociationAttributes.dot11Ssid = network.dot11Ssid;
                    connection.wlanAssociationAttributes.dot11Bssid = new byte[6];
                    for (int i = 0; i < 6; i++)
                    {
                        connection.wlanAssociationAttributes.dot11Bssid[i] = Convert.ToByte(fields[4].Substring(2 * i, 2), 16);
                    }
                    wlanInterface.Connection = connection;
                }
            }
        }

        public WlanInterface[] Interfaces
        {
            get { return interfaces.ToArray(); }
        }

        public class WlanInterface
        {
            internal readonly List<WlanAvailableNetwork> Networks = new List<WlanAvailableNetwork>();
            internal WlanConnectionAttributes? Connection;

            internal WlanInterface(string name)
            {
                Name = name;
            }

            internal string Name { get; private set; }

            /// <summary>
            /// Throws Win32Exception when the interface is not connected.
            /// </summary>
            public WlanConnectionAttributes CurrentConnection
            {
                get
                {
                    if (Connection == null)
                    {
                        throw new Win32Exception(0x139F, "The group or resource is not in the correct state to perform the requested operation.");
                    }
                    return Connection.Value;
                }
            }

            public WlanAvailableNetwork[] GetAvailableNetworkList(WlanGetAvailableNetworkFlags flags)
            {
                return Networks.ToArray();
            }
        }
    }
}
