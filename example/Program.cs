using System;
using HelperClasses;
using WifiSetupTool.Services;

namespace Example
{
    /// <summary>
    /// Scans the PC's wireless networks and prints them, with the one the PC is connected to.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            log4net.Config.BasicConfigurator.Configure();

            DeviceWifiSettingsService service = new DeviceWifiSettingsService(false);
            foreach (AccessPoint ap in service.AccessPoints)
            {
                Console.WriteLine("SSID: {0}  BSSID: {1}  Security: {2}  Encryption: {3}", ap.SSID, ap.BSSID, ap.Security, ap.Encryption);
            }

            if (service.CurrentAccessPoint == null)
            {
                Console.WriteLine("Not connected to any network.");
            }
            else
            {
                Console.WriteLine("Current access point: {0}", service.CurrentAccessPoint.SSID);
            }
        }
    }
}
