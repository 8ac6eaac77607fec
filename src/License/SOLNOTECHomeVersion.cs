/*
 * Finds the control system's version by sending the console Version command and matching the
 * output against two type names from SOLNOTECLicensePaths. It caches the first successful result
 * for the whole process. version and atLeast answer from that cache, and both sniff under __lock
 * first. A failed sniff is retried on the next call, but after three attempts no more than once
 * per 60000 ms of Environment.TickCount.
 */
using System;
using Crestron.SimplSharp;
using SOLNOTEC.Support;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace SOLNOTEC.License
{
    public static class SOLNOTECHomeVersion
    {
        public static Action<string> onConsole;
        public static Action<string, Exception> onException;

        private static readonly object __lock = new object();

        /// <summary>
        /// Empty until a sniff succeeds; it also serves as the found flag.
        /// </summary>
        private static string _Version = string.Empty;
        private static int _Major;
        private static int _Minor;
        /// <summary>
        /// Attempt counter and TickCount of the last attempt, used by the retry throttle.
        /// </summary>
        private static int _Sniff;
        private static int _LastSniff;

        public static string version()
        {
            if(onConsole != null) onConsole("SOLNOTECHomeVersion/version");

            lock (__lock)
            {
                sniff();
                return _Version;
            }
        }

        /// <summary>
        /// Returns unknown while no version was found. Example: with 2.5.x found, (2,4) and (1,9)
        /// give true, and (2,6) and (3,0) give false.
        /// </summary>
        public static bool atLeast(int major, int minor, bool unknown = false)
        {
            if (onConsole != null) onConsole($"SOLNOTECHomeVersion/atLeast(major={major}, minor={minor})");

            lock (__lock)
            {
                sniff();
                if (_Version == string.Empty) return unknown;
                return (_Major > major) ? true : (_Major == major && _Minor >= minor);
            }
        }

        private static void sniff()
        {
            if (_Version != string.Empty) return;

            // Integer subtraction also wraps, so the elapsed time stays correct when TickCount
            // rolls over.
            if (_Sniff >= 3 && (Environment.TickCount - _LastSniff) < 60000) return;

            _Sniff++;
            _LastSniff = Environment.TickCount;

            if (onConsole != null) onConsole($"SOLNOTECHomeVersion/Sniffed({_Sniff})");

            try
            {
                string list = string.Empty;

                bool ok = CrestronConsole.SendControlSystemCommand("Version", ref list);

                Match m = systemVersion(list);

                if (onConsole != null) onConsole($"SOLNOTECHomeVersion/Sniff ok={ok}, match.OK=''{m.Success}");

                // A miss still counts toward the three-attempt limit.
                if (!m.Success) return;

                // Groups 2 and 3 are major and minor, and group 1 is the whole x.y.z text, so "-
                // 2.8.12" gives 2, 8 and "2.8.12". _Version is set last, so a parse failure leaves
                // the version unknown.
                _Major = Int32.Parse(m.Groups[2].Value);
                _Minor = Int32.Parse(m.Groups[3].Value);

                _Version = m.Groups[1].Value;
            }
            catch (Exception e)
            {
                if (onException != null) onException("SOLNOTECHomeVersion/sniff", e);
            }
        }

        /// <summary>
        /// Tries each type name in order, requiring whitespace, a dash and whitespace before a
        /// three-part number. It returns the first success, or the last failed match.
        /// </summary>
        private static Match systemVersion(string list)
        {
            if (onConsole != null) onConsole($"SOLNOTECHomeVersion/systemVersion");

            Match m = Match.Empty;

            foreach (string type in new string[] { SOLNOTECLicensePaths.cTypeNVX, SOLNOTECLicensePaths.cTypeNVXS })
            {
                m = Regex.Match(list ?? string.Empty, Regex.Escape(type) + @"\s+-\s+(([0-9]+)\.([0-9]+)\.[0-9]+)");
                if (m.Success) break;
            }

            return m;
        }
    }
}
