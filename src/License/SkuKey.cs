namespace SOLNOTEC.License
{
    /// <summary>
    /// The parts of a licence file name, as SOLNOTECLicenseFiles.parse reads them.
    /// </summary>
    public struct SkuKey
    {
        public string sku;
        public string key;
        public string id;
        public string version;
        public string bundle;
        public bool isEntry;
    }
}
