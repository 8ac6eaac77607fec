/*
 * Builds and parses the file names that record license entries, and wraps the file helpers that
 * create, delete and list them. An entry name joins key and SKU with '~', followed by optional id,
 * version and bundle fields, each reduced to a limited character set; parse turns a name back into
 * a SkuKey. Other helpers read settings from an embedded resource in a driver assembly and check
 * for marker and flag files. File operations catch every exception, report it to onException and
 * return an empty result or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using SOLNOTEC.Support;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;

namespace SOLNOTEC.License
{
    public static class SOLNOTECLicenseFiles
    {
        public static Action<String> onConsole;
        public static Action<String, Exception> onException;

        /// <summary>
        /// All three folders share one try, so a failure skips the folders after it.
        /// </summary>
        public static void ensureDirs()
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/ensureDirs");

            try
            {
                SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cLocks);
                SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cCaches);
                SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cFlags);
            }
            catch (Exception e)
            {
                if (onException != null) onException("SOLNOTECLicenseFiles/ensureDirs", e);
            }
        }

        /// <summary>
        /// delete catches per-file failures so one bad file does not stop the rest, but a failing
        /// List stops the whole clear.
        /// </summary>
        public static void clearFolder(string folder)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/clearFolder {folder}");

            try
            {
                foreach (string name in SOLNOTECFile.List(folder))
                {
                    delete(folder, name);
                }
            }
            catch (Exception e)
            {
                if (onException != null) onException("SOLNOTECLicenseFiles/clearFolder", e);
            }
        }

        /// <summary>
        /// The key goes through fileKey first, so an empty key becomes cNoKey and a non-hex key
        /// becomes cInvalidKey.
        /// </summary>
        public static string entryName(string sku, string key, string id = "", string version = "", string bundle = "")
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/entryName for SKU={sku}/{id}/{version}/{bundle}");

            return entry(fileKey(key), sku, id, version, bundle);
        }

        /// <summary>
        /// Trailing empty fields are dropped, but an empty field before a filled one stays as an
        /// empty slot. Example: key "K", SKU "S", no id and version "1.2" give "K~S~~1.2". A bundle
        /// not in cBundles counts as absent, and sku is used as given.
        /// </summary>
        private static string entry(string key, string sku, string id, string version, string bundle)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/entry for SKU={sku}/{id}/{version}/{bundle}");

            string main = $"{key}~{sku}";     // Dictinary<sku,block>
            string _id = fileId(id);           // Dictinary<id,block>
            string _ver = fileVersion(version);   // Dictinary<version,block>
            string _bundle = isBundle(bundle) ? bundle : string.Empty;    // Dictinary<bundle,block>

            if (_bundle != string.Empty)
            {
                return $"{main}~{_id}~{_ver}~{_bundle}";
            }

            if (_ver != string.Empty)
            {
                return $"{main}~{_id}~{_ver}";
            }

            if (_id != string.Empty)
            {
                return $"{main}~{_id}";
            }

            return $"{main}";
        }

        /// <summary>
        /// Keeps only digits and dots, up to 16 characters, so " v1.2.3-beta" gives "1.2.3".
        /// </summary>
        public static string fileVersion(string version)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/fileVersion");

            string s = string.Empty;
            string t = (version ?? string.Empty).Trim();

            for (int k = 0; k < t.Length; k++)
            {
                char c = t[k];
                if (s.Length == 16) break;
                if (c == '.' || (c >= '0' && c <= '9')) s = s + c;
            }

            return s;
        }

        /// <summary>
        /// Keeps only ASCII letters and digits, up to 32 characters, so "ab-12 cd" gives "ab12cd".
        /// </summary>
        public static string fileId(string id)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/fileId");

            string s = string.Empty;
            string t = (id ?? string.Empty).Trim();

            for (int k = 0; k < t.Length; k++)
            {
                char c = t[k];
                if (s.Length == 32) break;
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z')) s = s + c;
            }

            return s;
        }

        /// <summary>
        /// Uppercases first, then accepts only hex digits and dashes, up to 64 characters. "ab-cd"
        /// gives "AB-CD", and "xyz" gives cInvalidKey.
        /// </summary>
        public static string fileKey(string key)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/fileKey");

            string t = (key ?? string.Empty).Trim().ToUpper();

            if (t == string.Empty) return SOLNOTECLicenseOrdertal.cNoKey;
            if (t.Length > 64) return SOLNOTECLicenseOrdertal.cInvalidKey;

            foreach (char c in t)
            {
                if (c != '-' && (c < '0' || c > '9') && (c < 'A' || c > 'F')) return SOLNOTECLicenseOrdertal.cInvalidKey;
            }

            return t;
        }
        /// <summary>
        /// Uses cFreeKey directly without fileKey, and never adds a bundle.
        /// </summary>
        public static string freeName(string sku, string id = "", string version = "")
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/freeName for SKU={sku}/{id}/{version}");

            return entry(SOLNOTECLicenseOrdertal.cFreeKey, sku, id, version, string.Empty);
        }

        /// <summary>
        /// Compares the key exactly; a name that parse did not treat as an entry is never free.
        /// </summary>
        public static bool isFree(SkuKey sk)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/isFree for SKU={sk.sku}");

            return (sk.isEntry) && string.Equals(sk.key, SOLNOTECLicenseOrdertal.cFreeKey, StringComparison.Ordinal);
        }

        /// <summary>
        /// Site license entry: the SKU is fixed to cSiteLicense and only the key varies.
        /// </summary>
        public static string siteName(string key)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/siteName");

            return entryName(SOLNOTECLicenseOrdertal.cSiteLicense, key, String.Empty, String.Empty, String.Empty);
        }

        /// <summary>
        /// Exact, case-sensitive membership in cBundles; null or empty is never a bundle.
        /// </summary>
        public static bool isBundle(string bundle)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/isBundle {bundle}");

            return !(string.IsNullOrEmpty(bundle)) && Array.IndexOf(SOLNOTECLicensePaths.cBundles, bundle) >= 0;
        }

        /// <summary>
        /// Empty for an unknown bundle; bundleOfSku reverses it.
        /// </summary>
        public static string bundleSku(string bundle)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/bundleSku {bundle}");

            if (!isBundle(bundle)) return string.Empty;

            return $"{SOLNOTECLicensePaths.cBundlePrefix}{bundle}";
        }

        /// <summary>
        /// Empty when no bundle's prefixed SKU matches exactly.
        /// </summary>
        public static string bundleOfSku(string sku)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/bundleOfKeu SKU {sku}");

            foreach (string s in SOLNOTECLicensePaths.cBundles)
            {
                if (string.Equals(sku, $"{SOLNOTECLicensePaths.cBundlePrefix}{s}", StringComparison.Ordinal)) return s;
            }
            return string.Empty;
        }

        /// <summary>
        /// An unknown bundle gives an empty SKU, so the name reduces to the key followed by '~'.
        /// </summary>
        public static string bundleName(string bundle, string key)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/bundleName which={bundle}");

            return entryName(bundleSku(bundle), key, String.Empty, String.Empty, String.Empty);
        }

        public static void writeFlag(string folder, string name)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/writeFlag to {folder}/{name}");

            touch(folder, name);
        }

        /// <summary>
        /// Leaves an existing file as it is; otherwise writes an empty file with WriteAtomic.
        /// </summary>
        private static void touch(string folder, string name)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/touch {folder}/{name}");

            try
            {
                if (SOLNOTECFile.Exists(folder, name)) return;
                SOLNOTECFile.WriteAtomic(folder, name, String.Empty);
            }
            catch (Exception e)
            {
                if (onException != null) onException("SOLNOTECLicenseFiles/touch", e);
            }
        }

        public static void delete(string folder, string name)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/delete {folder}/{name}");

            try
            {
                SOLNOTECFile.Delete(folder, name);
            }
            catch (Exception e)
            {
                if (onException != null) onException("SOLNOTECLicenseFiles/delete", e);
            }
        }

        /// <summary>
        /// Two to five '~' parts make an entry: part 0 is the key, part 1 the SKU, then id, version
        /// and bundle. cNoKey becomes an empty key again. Any other count keeps the whole name as
        /// the SKU with isEntry false. Example: "K~S~~1.2" gives key K, SKU S, an empty id and
        /// version 1.2.
        /// </summary>
        public static SkuKey parse(string name)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/parse {name}");

            string[] parts = (name ?? string.Empty).Split('~');

            bool isEntry = parts.Length >= 2 && parts.Length <= 5;

            SkuKey sk = default(SkuKey);
            sk.sku = isEntry ? parts[1] : (name ?? string.Empty);
            sk.key = isEntry && parts[0] != SOLNOTECLicenseOrdertal.cNoKey ? parts[0] : String.Empty;
            sk.id = isEntry && parts.Length >= 3 ? parts[2] : String.Empty;
            sk.version = isEntry && parts.Length >= 4 ? parts[3] : String.Empty;
            sk.bundle = isEntry && parts.Length == 5 ? parts[4] : String.Empty;
            sk.isEntry = isEntry;
            return sk;
        }

        /// <summary>
        /// Names without '~' come back as non-entry SkuKeys. If listing fails part-way, the names
        /// parsed so far are returned.
        /// </summary>
        public static List<SkuKey> list(string folder)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/list {folder}");

            List<SkuKey> list = new List<SkuKey>();

            try
            {
                foreach (string name in SOLNOTECFile.List(folder))
                {
                    list.Add(SOLNOTECLicenseFiles.parse(name));
                }
            }
            catch(Exception e)
            {
                if (onException != null) onException("SOLNOTECLicenseFiles/list", e);
            }

            return list;
        }

        /// <summary>
        /// Group 1 of cResourceRegex in the resource text, or empty when there is no resource or no
        /// match.
        /// </summary>
        public static string driverVersion(Assembly assembly)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/driverVersion");

            Match m = Regex.Match(resource(assembly), SOLNOTECLicensePaths.cResourceRegex);
            if (!m.Success) return String.Empty;

            return m.Groups[1].Value;
        }

        /// <summary>
        /// Three states: null when the setting is absent, otherwise whether its value equals
        /// cResourceTrue, ignoring case.
        /// </summary>
        public static bool? licenseRequired(Assembly assembly)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/licenseRequired");

            Match m = Regex.Match(resource(assembly), SOLNOTECLicensePaths.cResourceLicenseRegex, RegexOptions.IgnoreCase);
            if (!m.Success) return null;

            return string.Equals(m.Groups[1].Value, SOLNOTECLicensePaths.cResourceTrue, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the first manifest resource whose name ends with the assembly name plus
        /// cResourceTail, ignoring case. It returns empty when none matches or on error.
        /// </summary>
        private static string resource(Assembly b)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/resource");

            try
            {
                string match = b.GetName().Name + SOLNOTECLicensePaths.cResourceTail;

                foreach (string name in b.GetManifestResourceNames())
                {
                    if (name.EndsWith(match, StringComparison.OrdinalIgnoreCase))
                    {
                        using (Stream stream = b.GetManifestResourceStream(name))
                        {
                            using (StreamReader sr = new StreamReader(stream))
                            {
                                return sr.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (onException != null) onException("SOLNOTECLicenseFiles/resource", e);
            }
            return String.Empty;
        }

        /// <summary>
        /// True only when the marker file exists; errors count as false.
        /// </summary>
        public static bool isDevelopment()
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/isDevelopment");

            try
            {
                return SOLNOTECFile.Exists(SOLNOTECLicensePaths.cMarkerParent, SOLNOTECLicensePaths.cMarkerFile);
            }
            catch (Exception e)
            {
                if (onException != null) onException("SOLNOTECLicenseFiles/isDevelopment", e);
            }
            return false;
        }

        /// <summary>
        /// The SKU's own flag and the clear-everything flag both count, so the global file makes
        /// this true for every SKU.
        /// </summary>
        public static bool flagExists(string folder, string sku)
        {
            if (onConsole != null) onConsole($"SOLNOTECLicenseFiles/flagExists {folder}/{sku}");

            try
            {
                if (SOLNOTECFile.Exists(folder, sku)) return true;
                if (SOLNOTECFile.Exists(folder, SOLNOTECLicensePaths.cClearEverything)) return true;
            }
            catch (Exception e)
            {
                if (onException != null) onException("SOLNOTECLicenseFiles/flagExists", e);
            }
            return false;
        }
    }
}
