// Stand-in for the maker's common library (Jalrovik.CSharp.Common), which cannot be had: the
// client of a device's settings web service. The device is a plain stand-in: the access points it
// sees are read from the text file named by the environment variable DEVICE_NETWORKS, one a line,
// "ssid;bssid;security", security named as in WIRELESS_LAN_SECURITY_TYPE. With no such file the
// device does not answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Jalrovik.CSharp.Common.Services.DeviceSettings;

namespace Jalrovik.CSharp.Common.Models
{
    public enum RESULT_CODE
    {
        RESULT_OK = 0
    }
}

namespace Jalrovik.CSharp.Common.Services.DeviceSettings
{
    public enum RESULT_CODE_TYPE
    {
        RESULT_OK = 0
    }

    public enum WIRELESS_LAN_SECURITY_TYPE
    {
        WIRELESS_LAN_SECURITY_OPEN,
        WIRELESS_LAN_SECURITY_WEP,
        WIRELESS_LAN_SECURITY_WPA_PSK,
        WIRELESS_LAN_SECURITY_WPA_PSK_AES,
        WIRELESS_LAN_SECURITY_WPA2_PSK_AES,
        WIRELESS_LAN_SECURITY_WPA_EAP,
        WIRELESS_LAN_SECURITY_WPA_EAP_AES,
        WIRELESS_LAN_SECURITY_WPA2_EAP_AES
    }

    public class USERTOKEN_ENTRY
    {
    }

    public class WIFI_ACCESS_POINT_INFORMATION_ENTRY
    {
        public string ssid;
        public string bssid;
        public WIRELESS_LAN_SECURITY_TYPE security;
    }

    public class create_wifi_access_point_enumerationRequest
    {
        public uint number;
    }

    public class create_wifi_access_point_enumerationResponse
    {
        public RESULT_CODE_TYPE result;
        public uint enumeration;
    }

    public class get_wifi_access_point_informationRequest
    {
        public uint enumeration;
    }

    public class get_wifi_access_point_informationResponse
    {
        public RESULT_CODE_TYPE result;
        public WIFI_ACCESS_POINT_INFORMATION_ENTRY[] wifi_access_point_information;
    }

    public class destroy_wifi_access_point_enumerationRequest
    {
        public uint enumeration;
    }

    public class destroy_wifi_access_point_enumerationResponse
    {
        public RESULT_CODE_TYPE result;
    }
}

namespace Jalrovik.CSharp.Common.Services
{
    public class DeviceSettingService
    {
        private static uint lastEnumeration = 0;
        private readonly string address;

        public DeviceSettingService(string address)
        {
            this.address = address;
        }

        public USERTOKEN_ENTRY UserToken { get; set; }

        public create_wifi_access_point_enumerationResponse create_wifi_access_point_enumeration(create_wifi_access_point_enumerationRequest request)
        {
            GetNetworksFile();
            create_wifi_access_point_enumerationResponse response = new create_wifi_access_point_enumerationResponse();
            response.result = RESULT_CODE_TYPE.RESULT_OK;
            response.enumeration = ++lastEnumeration;
            return response;
        }

        public get_wifi_access_point_informationResponse get_wifi_access_point_information(get_wifi_access_point_informationRequest request)
        {
            List<WIFI_ACCESS_POINT_INFORMATION_ENTRY> entries = new List<WIFI_ACCESS_POINT_INFORMATION_ENTRY>();
            foreach (string line in File.ReadAllLines(GetNetworksFile()))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }

                string[] fields = line.Split(';');
                WIFI_ACCESS_POINT_INFORMATION_ENTRY entry = new WIFI_ACCESS_POINT_INFORMATION_ENTRY();
                entry.ssid = fields[0];
                entry.bssid = fields[1];
                entry.security = (WIRELESS_LAN_SECURITY_TYPE)Enum.Parse(typeof(WIRELESS_LAN_SECURITY_TYPE), fields[2]);
                entries.Add(entry);
            }

            get_wifi_access_point_informationResponse response = new get_wifi_access_point_informationResponse();
            response.result = RESULT_CODE_TYPE.RESULT_OK;
            response.wifi_access_point_information = entries.ToArray();
            return response;
        }

        public destroy_wifi_access_point_enumerationResponse destroy_wifi_access_point_enumeration(destroy_wifi_access_point_enumerationRequest request)
        {
            GetNetworksFile();
            destroy_wifi_access_point_enumerationResponse response = new destroy_wifi_access_point_enumerationResponse();
            response.result = RESULT_CODE_TYPE.RESULT_OK;
            return response;
        }

        private string GetNetworksFile()
        {
            string path = Environment.GetEnvironmentVariable("DEVICE_NETWORKS");
            if (path == null || !File.Exists(path))
            {
                throw new WebException("Unable to connect to the device at " + address, WebExceptionStatus.ConnectFailure);
            }
            return path;
        }
    }
}
