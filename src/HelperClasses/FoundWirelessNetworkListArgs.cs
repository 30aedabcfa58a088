using System;
using System.Collections.Generic;

namespace HelperClasses
{
    /// <summary>
    /// Carries the list of access points found to the listeners of WirelessNetworkListDiscoverComplete.
    /// </summary>
    public class FoundWirelessNetworkListArgs : EventArgs
    {
        public FoundWirelessNetworkListArgs(List<AccessPoint> accessPoints)
        {
            AccessPoints = accessPoints;
        }

        public List<AccessPoint> AccessPoints { get; private set; }
    }
}
