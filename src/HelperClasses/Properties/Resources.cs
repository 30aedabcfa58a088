/*
 * Holds the fixed labels that the access point settings screen shows for network authentication
 * and encryption. They are constants, so code in this assembly reads them directly rather than
 * through a resource lookup.
 */
namespace HelperClasses.Properties
{
    /// <summary>
    /// Display strings of the access point settings screen.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// In the authentication labels, a slash form names a mixed WPA2/WPA mode, PSK means a
        /// pre-shared key, and EAP means authentication through an 802.1X server.
        /// </summary>
        internal const string ConfirmAccessPointsSettingsScreen_NetworkAuth_Open = "Open";
        internal const string ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_WPA_PSK = "WPA2/WPA-PSK";
        internal const string ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_PSK = "WPA2-PSK";
        internal const string ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_WPA_EAP = "WPA2/WPA-EAP";
        internal const string ConfirmAccessPointsSettingsScreen_NetworkAuth_WPA2_EAP = "WPA2-EAP";
        internal const string ConfirmAccessPointsSettingsScreen_Encryption_Disable = "Disabled";
        internal const string ConfirmAccessPointsSettingsScreen_Encryption_WEP = "WEP";
        internal const string ConfirmAccessPointsSettingsScreen_Encryption_Auto = "Auto";
        internal const string ConfirmAccessPointsSettingsScreen_Encryption_AES = "AES";
    }
}
