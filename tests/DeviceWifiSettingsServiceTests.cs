/*
 * These xUnit tests drive DeviceWifiSettingsService through the WLAN_NETWORKS file that the Wlan
 * stub reads. Each test writes its lines to a temp file, points the variable at it, builds the
 * service for the PC (false) or not (true), and checks AccessPoints and CurrentAccessPoint.
 * Dispose then clears the variable and deletes the file.
 */
using System;
using System.IO;
using HelperClasses;
using WifiSetupTool.Services;
using Xunit;

namespace WifiSetupTool.Tests
{
    public class DeviceWifiSettingsServiceTests : IDisposable
    {
        /// <summary>
        /// Path.GetTempFileName creates an empty file. xUnit builds a new instance for each test,
        /// so every test gets a file of its own.
        /// </summary>
        private readonly string networksFile = Path.GetTempFileName();

        public void Dispose()
        {
            // Environment variables are shared by the whole process, so clearing this one stops a
            // later test from finding a path to a deleted file.
            Environment.SetEnvironmentVariable("WLAN_NETWORKS", null);
            File.Delete(networksFile);
        }

        private void SetWlanNetworks(params string[] lines)
        {
            File.WriteAllLines(networksFile, lines);
            // This must happen before the service is built, because the stub reads the file when a
            // WlanClient is constructed.
            Environment.SetEnvironmentVariable("WLAN_NETWORKS", networksFile);
        }

        [Fact]
        public void ScanListsEveryNetworkWithTheConnectionsBssidAndFindsTheConnectedOne()
        {
            // Both networks are on one interface. Only HomeNet has a fifth field, so the interface
            // counts as connected to it, with BSSID bytes 00 1A FF 2B 3C 4D.
            SetWlanNetworks("wlan0;Cafe;IEEE80211_OpenSystem;None",
                            "wlan0;HomeNet;RSNA_PSK;CCMP;001AFF2B3C4D");

            DeviceWifiSettingsService service = new DeviceWifiSettingsService(false);

            Assert.Equal(new[] { "Cafe", "HomeNet" }, service.AccessPoints.ConvertAll(ap => ap.SSID));
            // Every listed network, Cafe included, is given the BSSID of the interface's
            // connection, written as lower-case hex.
            Assert.All(service.AccessPoints, ap => Assert.Equal("001aff2b3c4d", ap.BSSID));
            AccessPoint home = service.AccessPoints[1];
            Assert.Equal("RSNA_PSK", home.Security);
            Assert.Equal("CCMP", home.Encryption);
            Assert.Equal("HomeNet", service.CurrentAccessPoint.SSID);
            Assert.Equal("001aff2b3c4d", service.CurrentAccessPoint.BSSID);
        }

        [Fact]
        public void ScanOfAnUnconnectedInterfaceListsItsNetworksWithAZeroBssid()
        {
            // With no fifth field the stub leaves Connection null, so CurrentConnection throws.
            // The test then expects six zero bytes as the BSSID and no current access point.
            SetWlanNetworks("wlan0;Office;WPA;TKIP");

            DeviceWifiSettingsService service = new DeviceWifiSettingsService(false);

            AccessPoint office = Assert.Single(service.AccessPoints);
            Assert.Equal("Office", office.SSID);
            Assert.Equal("000000000000", office.BSSID);
            Assert.Null(service.CurrentAccessPoint);
        }

        [Fact]
        public void ScanWithoutAWlanServiceLeavesTheListEmpty()
        {
            // With the variable unset, the WlanClient constructor throws Win32Exception. The
            // service is expected to end with an empty list rather than fail.
            Environment.SetEnvironmentVariable("WLAN_NETWORKS", null);

            DeviceWifiSettingsService service = new DeviceWifiSettingsService(false);

            Assert.Empty(service.AccessPoints);
            Assert.Null(service.CurrentAccessPoint);
        }

        [Fact]
        public void ServiceForADeviceScansNothing()
        {
            SetWlanNetworks("wlan0;HomeNet;RSNA_PSK;CCMP;001AFF2B3C4D");

            // True gives a service that scans nothing on the PC, even though the file holds a
            // connected network.
            DeviceWifiSettingsService service = new DeviceWifiSettingsService(true);

            Assert.Empty(service.AccessPoints);
            Assert.Null(service.CurrentAccessPoint);
        }
    }
}
