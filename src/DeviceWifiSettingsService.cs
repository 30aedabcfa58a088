/*
 * Collects the wireless networks visible either to this PC's WLAN interfaces or to a networked
 * device, and keeps them in one AccessPoints list that both paths clear and refill. Passing false
 * to the constructor scans the PC at once. Passing true leaves the list empty until
 * FetchWirelessNetworksFromDevice runs. That method opens a device-side enumeration and polls it
 * for up to three minutes. It then parses the entries on the UI thread, closes the enumeration and
 * raises WirelessNetworkListDiscoverComplete. MapAccessPointSettings turns each device security
 * type into the auth and cipher pair and display strings the device path stores.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Jalrovik.CSharp.Common.Helpers;
using Jalrovik.CSharp.Common.Helpers.Wlan;
using Jalrovik.CSharp.Common.Models;
using Jalrovik.CSharp.Common.Services;
using Jalrovik.CSharp.Common.Services.DeviceSettings;
using HelperClasses;
using HelperClasses.Properties;
using System.Windows;

namespace WifiSetupTool.Services
{
    public class DeviceWifiSettingsService
    {
        /// <summary>
        /// Handler signature for the discovery event; the arguments carry the access point list.
        /// </summary>
        public delegate void ChangedEventHandler(object sender, FoundWirelessNetworkListArgs e);
        /// <summary>
        /// Raised only by FetchWirelessNetworksFromDevice, on the thread that called it. It is not
        /// raised by the PC scan or when the user token is null.
        /// </summary>
        public event ChangedEventHandler WirelessNetworkListDiscoverComplete;

		/// <summary>
		/// Set only by the PC scan, when an available network's SSID equals the SSID of an
		/// interface's current connection; a device fetch never sets it.
		/// </summary>
		private AccessPoint currentAccessPoint = null;
		/// <summary>
		/// Created lazily by AccessPoints, so readers never see null. Both fetch paths clear and
		/// refill this same instance, so a reference handed out earlier changes with every fetch.
		/// </summary>
		private List<AccessPoint> accessPoints = null;

		private LoggerService Log;
		
		/// <summary>
		/// With fetchFromDevice false, the local scan runs synchronously here and its errors are
		/// only logged. With true, nothing is fetched until FetchWirelessNetworksFromDevice is
		/// called.
		/// </summary>
		public DeviceWifiSettingsService(bool fetchFromDevice)
		{
            Log = new LoggerService(typeof(DeviceWifiSettingsService));
            if (!fetchFromDevice)
            {
                FetchWirelessNetworksFromClientPC();
            }
		}

		public List<AccessPoint> AccessPoints
		{
			get
			{
				if (accessPoints == null)
				{
					accessPoints = new List<AccessPoint>();
				}
				return accessPoints;
			}
		}

		public AccessPoint CurrentAccessPoint
		{
			get { return currentAccessPoint; }
			// Callers can only read it, and it may be null when no connected network was matched.
			private set { currentAccessPoint = value; }
		}

        /// <summary>
        /// Each byte becomes two lower-case hex digits, joined with no separator, so a six-byte
        /// BSSID yields 12 characters; for example, bytes 0x0A and 0xFF give "0aff".
        /// </summary>
        private string GetStringForBSSID(byte[] bytes)
        {
            int length = bytes.Length;
            string[] hexBytes = new string[length];
            for (int i = 0; i < length; ++i)
            {
                hexBytes[i] = bytes[i].ToString("x2"); // Lower-case hexadecimal
            }

            return string.Join("", hexBytes);
        }

        private string GetStringForSSID(Dot11Ssid ssid)
        {
            // Only the first SSIDLength bytes are decoded, as the buffer is fixed size; they are
            // read as UTF-8, so names beyond ASCII keep their characters.
            return Encoding.UTF8.GetString(ssid.SSID, 0, (int)ssid.SSIDLength);
        }

		/// <summary>
		/// Networks are keyed by decoded SSID in one dictionary shared by all interfaces. A network
		/// seen by several interfaces, or several networks with one name, therefore collapse into
		/// one entry, and the last one read wins. Any exception ends the scan and is only logged,
		/// leaving whatever had been added.
		/// </summary>
		private void FetchWirelessNetworksFromClientPC()
		{
            Log.Info(">>>>> FetchWirelessNetworksFromClientPC()");
			
			try
			{
				Dictionary<string, WlanAvailableNetwork> networks = new Dictionary<string, WlanAvailableNetwork>();
				WlanClient wlanClient = new WlanClient();
				foreach (WlanClient.WlanInterface wlanIface in wlanClient.Interfaces)
				{
                    WlanAvailableNetwork[] availableNetworks = wlanIface.GetAvailableNetworkList(WlanGetAvailableNetworkFlags.None);

                    // Buffers are preset so that if reading CurrentConnection throws, conn still
                    // holds arrays that the SSID and BSSID decoders below can read.
                    WlanConnectionAttributes conn = new WlanConnectionAttributes();
                    conn.wlanAssociationAttributes.dot11Ssid.SSID = new byte[32];
                    conn.wlanAssociationAttributes.dot11Bssid = new byte[6];
                    try
                    {
                        // A Win32Exception here is caught and logged, and this interface is still
                        // scanned using the preset conn.
                        conn = wlanIface.CurrentConnection;
                        Log.Info(string.Format("Currently connected to SSID {0} BSSID {1}", GetStringForSSID(conn.wlanAssociationAttributes.dot11Ssid), GetStringForBSSID(conn.wlanAssociationAttributes.dot11Bssid)));
                    }
                    catch (System.ComponentModel.Win32Exception ex)
                    {
                        Log.Error("This interface is not connected any network...");
                        Log.Error(ex.Message);
                    }

                    foreach (WlanAvailableNetwork network in availableNetworks)
                    {
                        // Indexer assignment rather than Add, so a repeated SSID replaces the
                        // earlier entry instead of throwing.
                        networks[GetStringForSSID(network.dot11Ssid)] = network;
                        Log.Info(string.Format("Wireless network found. [SSID: {0}] [Security: {1}] [Encryption: {2}]", GetStringForSSID(network.dot11Ssid), network.dot11DefaultAuthAlgorithm.ToString(), network.dot11DefaultCipherAlgorithm.ToString()));
                    }

                    // This walks the whole dictionary once per interface, so AccessPoints is cleared
                    // first, else networks seen on an earlier interface would be added again.
                    AccessPoints.Clear();
                    foreach (KeyValuePair<string, WlanAvailableNetwork> nw in networks)
                    {
                        // CurrentAccessPoint is never reset, so with several interfaces the last
                        // one whose connection matches an entry decides it.
                        if (nw.Key == GetStringForSSID(conn.wlanAssociationAttributes.dot11Ssid))
                        {
                            CurrentAccessPoint = new AccessPoint(GetStringForBSSID(conn.wlanAssociationAttributes.dot11Bssid), nw.Value);
                        }

                        // The connected network is added here as well, so it appears both as
                        // CurrentAccessPoint and in the list, as two separate objects.
                        AccessPoints.Add(new AccessPoint(GetStringForBSSID(conn.wlanAssociationAttributes.dot11Bssid), nw.Value));
                    }
                    // Logged once per interface; the count grows across interfaces because the
                    // dictionary is shared.
                    Log.Info(string.Format("Wireless networks found: {0}",AccessPoints.Count));
				}
			}
			catch (Exception ex)
			{
                Log.Error("This environment does not suport Wireless Connection");
                Log.Error(ex.Message);
			}

            // After a caught exception, this count shows what was collected before the failure.
            Log.Info(string.Format("AccessPoints found: {0}", AccessPoints.Count));
            Log.Info("<<<<< FetchWirelessNetworksFromClientPC()");		
		}

        /// <summary>
        /// Blocks the calling thread for up to about three minutes of sleeps while polling, so it
        /// is meant for a worker thread; parsing is marshalled to the UI thread through
        /// Application.Current.Dispatcher.
        /// </summary>
        public void FetchWirelessNetworksFromDevice(USERTOKEN_ENTRY userToken, string deviceIP)
        {
            Log.Info(">>>>> FetchWirelessNetworksFromDevice()");

            // The list is cleared before the token check. A null token therefore leaves an empty
            // list and returns early without raising the event.
            AccessPoints.Clear();

            if (userToken == null)
            {
                Log.Info("User token is null!");
                return;
            }

            try
            {
                DeviceSettingService deviceSettingsService = new DeviceSettingService(IPAddressValidator.WrapIP(deviceIP));
                deviceSettingsService.UserToken = userToken;

                create_wifi_access_point_enumerationRequest request = new create_wifi_access_point_enumerationRequest();
                request.number = 0; //< Reserved. Please clear it as 0.

                // The returned enumeration handle is used by both the information request and the
                // destroy request. A result other than RESULT_OK skips both, and the event then
                // carries an empty list.
                create_wifi_access_point_enumerationResponse create_response = deviceSettingsService.create_wifi_access_point_enumeration(request);
                Log.Info("create_wifi_access_point_enumeration() Result: " + create_response.result.ToString());
                Log.Info("create_wifi_access_point_enumeration() Enumeration: " + create_response.enumeration.ToString());

                if (create_response.result == (RESULT_CODE_TYPE)RESULT_CODE.RESULT_OK)
                {

                    //
                    // Get the wifi information
                    //

                    get_wifi_access_point_informationRequest wifiRequest = new get_wifi_access_point_informationRequest();
                    wifiRequest.enumeration = create_response.enumeration;

                    get_wifi_access_point_informationResponse wifiResponse = null;
                    const int sleepMilliseconds = 250; // each "sleeping cycle" lasts this long 
                    int i = 0;
                    // 720 attempts with 250 ms sleeps gives 720 × 250 = 180,000 ms, the three
                    // minutes stated, not counting the time each request itself takes.
                    int maxAttempts = 60 * 12; // number of attempts. Wait at most 3 min until there is nothing found.
                    do
                    {
                        // The counter starts at zero, so the log shows attempts 0 through 719 out
                        // of 720.
                        Log.Info("get_wifi_access_point_information() attempt: " + i + " out of " + maxAttempts);

                        // The same enumeration is queried each time; a result other than RESULT_OK
                        // simply leads to another attempt after the sleep.
                        wifiResponse = deviceSettingsService.get_wifi_access_point_information(wifiRequest);
                        if (wifiResponse.result == (RESULT_CODE_TYPE)RESULT_CODE.RESULT_OK)
                        {
                            // The list is parsed on the UI thread, and this thread waits for it,
                            // so the list is filled before the event below fires.
                            Application.Current.Dispatcher.Invoke(
                                new Action(() =>
                                {
                                    //
                                    // Completed parsing Wifi
                                    //
                                    ParseWiFiInformation(wifiResponse.wifi_access_point_information);
                                }));
                        }
                        
                        // Pause our background worker; the worker thread will be sleeping, not
                        // consuming CPU resources or performing work.  After the specified amount of time,
                        // the worker thread will come out of its involuntary sleep and continue
                        // executing.  When Thread.Sleep() is used this way, the "sleeping cycles" loop 
                        // ends when either:
                        //
                        // 1) wifiResponse.result == RESULT_CODE.RESULT_OK if all Wifi SSID are uploaded to the tool.
                        //		We are completed and parsing returns true.
                        // 2) A fixed amount of time elapses and nothing is found.
                        //
                        Thread.Sleep(sleepMilliseconds);
                        // The sleep also runs after a successful attempt, adding one 250 ms pause
                        // before the loop condition sees RESULT_OK and exits.
                        i++;
                    } while (wifiResponse.result != (RESULT_CODE_TYPE)RESULT_CODE.RESULT_OK && i < maxAttempts);


                    //
                    // destroy_wifi_access_point_enumeration
                    //

                    destroy_wifi_access_point_enumerationRequest request_destroy = new destroy_wifi_access_point_enumerationRequest();
                    // The destroy request is sent whether polling succeeded or ran out of
                    // attempts, and its result is only logged. An exception earlier in the try
                    // jumps to the catch and bypasses it.
                    request_destroy.enumeration = create_response.enumeration;

                    destroy_wifi_access_point_enumerationResponse response_destroy = deviceSettingsService.destroy_wifi_access_point_enumeration(request_destroy);
                    Log.Info("destroy_wifi_access_point_enumeration() Result: " + response_destroy.result.ToString());
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers learn of a failure only
                // through an empty or partial list in the event.
                Log.Error("FetchWirelessNetworksFromDevice() Exception: ", ex);
            }

            Log.Info(string.Format("AccessPoints found: {0}", AccessPoints.Count));
			
			// Raised on every path after the token check, including after an exception, so
			// listeners always get a reply; the list passed is the same instance as
			// AccessPoints.
			if(WirelessNetworkListDiscoverComplete != null)
			{
				WirelessNetworkListDiscoverComplete(this, new FoundWirelessNetworkListArgs(AccessPoints));
			}

            Log.Info("<<<<< FetchWirelessNetworksFromDevice()");
        }

        //
        // Converting the device values to readable values
        // Then output the values
        //

        private void ParseWiFiInformation(WIFI_ACCESS_POINT_INFORMATION_ENTRY[] wifiEntries)
        {
            // Runs inside Dispatcher.Invoke on the UI thread. It appends to AccessPoints rather
            // than replacing it, relying on FetchWirelessNetworksFromDevice having cleared the
            // list, and it takes BSSID and SSID strings straight from each device entry.
            Log.Info(">>>>> ParseWiFiInformation()");            
            AccessPoint ap = null;

            string authentication, encryption;
            WlanAvailableNetwork wlanAvailableNetwork;

            // Entries are added in device order with no merging of repeated SSIDs, unlike the PC
            // scan's dictionary.
            foreach (WIFI_ACCESS_POINT_INFORMATION_ENTRY wifiEntry in wifiEntries)
            {
                MapAccessPointSettings(wifiEntry, out wlanAvailableNetwork, out authentication, out encryption);
                ap = new AccessPoint(wifiEntry.bssid, wifiEntry.ssid, wlanAvailableNetwork, authentication, encryption);
                AccessPoints.Add(ap);
                Log.Info(string.Format("[SSID: {0}], [Security: {1}], [Encryption: {2}], [BSSID: {3}]",
                                    ap.SSID, ap.Security, ap.Encryption, ap.BSSID));
            }
            Log.Info("<<<<< ParseWiFiInformation()");
        }

        /// <summary>
        /// Every branch assigns all three out values, which C# requires before the method returns.
        /// </summary>
        private void MapAccessPointSettings(WIFI_ACCESS_POINT_INFORMATION_ENTRY wifiEntry,
            out WlanAvailableNetwork network,
            out string networkAuth, out string encryption)
        {
            network = new WlanAvailableNetwork();

            // WPA2 types map to the RSNA algorithms and WPA types to WPA. AES variants pick CCMP,
            // while plain PSK and EAP pick TKIP with the Auto encryption text. For example,
            // WPA2_PSK_AES gives RSNA_PSK with CCMP and the WPA2_PSK and AES resource strings.
            switch (wifiEntry.security)
            {
                case WIRELESS_LAN_SECURITY_TYPE.WIRELESS_LAN_SECURITY_OPEN:
                    network.dot11DefaultAuthAlgorithm = Dot11AuthAlgorithm.IEEE80211_OpenSystem;
                    network.dot11DefaultCipherAlgorithm = Dot11CipherAlgorithm.None;

                    networkAuth = Resources.ConfirmAccessPointsSettingsScreen_NetworkAuth_Open;
                    encryption = Resources.ConfirmAccessPointsSettingsScreen_Encryption_Disable;
                    break;
                case WIRELESS_LAN_SECURITY_TYPE.WIRELESS_LAN_SECURITY_WEP:
                    network.dot11DefaultAuthAlgorithm = Dot11AuthAlgorithm.IEEE80211_OpenSystem;
                    network.dot11DefaultCipherAlgorithm = Dot11CipherAlgorithm.WEP;

                    networkAuth = Resources.ConfirmAccessPointsSettingsScreen_NetworkAuth_Open;
                    encryption = Resources.ConfirmAccessPointsSettingsScreen_Encryption_WEP;
                    break;
                case WIRELESS_LAN_SECURITY_TYPE.WIRELESS_LAN_SECURITY_WPA_PSK:
                    network.dot11DefaultAuthAlgorithm = Dot11AuthAlgorithm.WPA_PSK;
                    network.dot11DefaultCipherAlgorithm = Dot11CipherAlgorithm.TKIP;

                    // WPA_PSK and WPA_PSK_AES share this authentication text; only the cipher and
                    // encryption text tell them apart.
                    networkAuth = Resources.ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_WPA_PSK;
                    encryption = Resources.ConfirmAccessPointsSettingsScreen_Encryption_Auto;
                    break;
                case WIRELESS_LAN_SECURITY_TYPE.WIRELESS_LAN_SECURITY_WPA_PSK_AES:
                    network.dot11DefaultAuthAlgorithm = Dot11AuthAlgorithm.WPA_PSK;
                    network.dot11DefaultCipherAlgorithm = Dot11CipherAlgorithm.CCMP;

                    networkAuth = Resources.ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_WPA_PSK;
                    encryption = Resources.ConfirmAccessPointsSettingsScreen_Encryption_AES;
                    break;
                case WIRELESS_LAN_SECURITY_TYPE.WIRELESS_LAN_SECURITY_WPA2_PSK_AES:
                    network.dot11DefaultAuthAlgorithm = Dot11AuthAlgorithm.RSNA_PSK;
                    network.dot11DefaultCipherAlgorithm = Dot11CipherAlgorithm.CCMP;

                    networkAuth = Resources.ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_PSK;
                    encryption = Resources.ConfirmAccessPointsSettingsScreen_Encryption_AES;
                    break;
                case WIRELESS_LAN_SECURITY_TYPE.WIRELESS_LAN_SECURITY_WPA_EAP:
                    network.dot11DefaultAuthAlgorithm = Dot11AuthAlgorithm.WPA;
                    network.dot11DefaultCipherAlgorithm = Dot11CipherAlgorithm.TKIP;

                    networkAuth = Resources.ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_WPA_EAP;
                    encryption = Resources.ConfirmAccessPointsSettingsScreen_Encryption_Auto;
                    break;
                case WIRELESS_LAN_SECURITY_TYPE.WIRELESS_LAN_SECURITY_WPA_EAP_AES:
                    network.dot11DefaultAuthAlgorithm = Dot11AuthAlgorithm.WPA;
                    network.dot11DefaultCipherAlgorithm = Dot11CipherAlgorithm.CCMP;

                    networkAuth = Resources.ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_WPA_EAP;
                    encryption = Resources.ConfirmAccessPointsSettingsScreen_Encryption_AES;
                    break;
                case WIRELESS_LAN_SECURITY_TYPE.WIRELESS_LAN_SECURITY_WPA2_EAP_AES:
                    network.dot11DefaultAuthAlgorithm = Dot11AuthAlgorithm.RSNA;
                    network.dot11DefaultCipherAlgorithm = Dot11CipherAlgorithm.CCMP;

                    networkAuth = Resources.ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_EAP;
                    encryption = Resources.ConfirmAccessPointsSettingsScreen_Encryption_AES;
                    break;
                // Any security value not listed above is handled exactly like OPEN, so it is
                // stored and shown as open with encryption disabled.
                default:
                    network.dot11DefaultAuthAlgorithm = Dot11AuthAlgorithm.IEEE80211_OpenSystem;
                    network.dot11DefaultCipherAlgorithm = Dot11CipherAlgorithm.None;

                    networkAuth = Resources.ConfirmAccessPointsSettingsScreen_NetworkAuth_Open;
                    encryption = Resources.ConfirmAccessPointsSettingsScreen_Encryption_Disable;
                    break;
            }
        }
    }
}
