namespace SOLNOTEC.License
{
    /// <summary>
    /// Folders and names of the licence files. The folders lie under cRoot, relative to the
    /// working folder.
    /// </summary>
    public static class SOLNOTECLicensePaths
    {
        public const string cRoot = "solnotec-data";
        public const string cLocks = cRoot + "/locks";
        public const string cCaches = cRoot + "/caches";
        public const string cFlags = cRoot + "/flags";
        public const string cClearOn = cRoot + "/clearon";
        /// <summary>
        /// A flag file of this name counts as every flag being present in its folder.
        /// </summary>
        public const string cClearEverything = "everything";

        public const string cMarkerParent = cRoot;
        public const string cMarkerFile = "development";

        public static readonly string[] cBundles = new string[] { "lighting" };
        public const string cBundlePrefix = "bundle-";

        public const string cResourceTail = ".driver.txt";
        /// <summary>
        /// Group 1 captures the dotted digits, so "Version = 1.0.0" yields "1.0.0".
        /// </summary>
        public const string cResourceRegex = @"Version\s*=\s*([0-9.]+)";
        /// <summary>
        /// Group 1 captures one word, which is then compared against cResourceTrue.
        /// </summary>
        public const string cResourceLicenseRegex = @"License\s*=\s*(\w+)";
        public const string cResourceTrue = "true";

        public const string cTypeNVX = "NVX";
        public const string cTypeNVXS = "NVXS";
    }
}
