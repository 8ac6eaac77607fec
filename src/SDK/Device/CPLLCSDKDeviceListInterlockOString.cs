namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// The messages of CPLLCSDKDeviceListInterlock, kept hidden. These hold no words: s0 only
    /// formats its three arguments.
    /// </summary>
    internal static class CPLLCSDKDeviceListInterlockOString
    {
        internal const string s0 = "{0}{1}{2}";
        internal const string s1 = "";
        internal const string s2 = "";
    }
}
