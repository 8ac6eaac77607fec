namespace SOLNOTEC.License
{
    /// <summary>
    /// Fixed words of the licence files and the log. None holds '~'. cNoKey and cInvalidKey hold
    /// letters that are not hex digits, so fileKey never returns them for a real key.
    /// </summary>
    public static class SOLNOTECLicenseOrdertal
    {
        public const string cNoKey = "NOKEY";
        public const string cInvalidKey = "INVALIDKEY";
        public const string cFreeKey = "FREE";
        public const string cSiteLicense = "SITE";
        public const string cUnknown = "unknown";
        public const string cON = "on";
        public const string cOFF = "off";
    }
}
