/*
 * Decides whether debug logging for one module is on and starts the shared SOLNOTECLogger when it
 * turns on. It is on when constructed on, when alsoOn last returned true, or when either the
 * driver-named or the global file flag is set. Start must run after construction and after alsoOn
 * is assigned; it creates both flags and starts polling only if alsoOn is set then. Every source
 * ends in onFlagChanged, which recomputes the state under _lock, prints changes and notifies
 * onChanged. Turning off only updates isOn, and the logger runs until Dispose.
 */
using System;
using Crestron.SimplSharp;
using System.Net.Http;
using SOLNOTEC.Support;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.License
{
    public class SOLNOTECDebugSwitch : IDisposable
    {
        /// <summary>
        /// Called outside _lock with the new state, and only when the state changed.
        /// </summary>
        public Action<bool> onChanged;
        public Action<string,Exception> onException;
        public Action<string> onConsole;
        /// <summary>
        /// Extra on-condition, polled only if set before Start. An exception from it is reported
        /// and counts as false.
        /// </summary>
        public Func<bool> alsoOn;

        private SOLNOTECLogger _Logger = new SOLNOTECLogger();
        public SOLNOTECLogger Logger
        {
            get
            {
                return _Logger;
            }
            private set
            {
                _Logger = value;
            }
        }

        private bool _isOn;
        public bool isOn
        {
            get
            {
                return _isOn;
            }
            private set
            {
                _isOn = value;
            }
        }

        private Assembly _assembly;
        private string _module;
        /// <summary>
        /// Constructor value. onFlagChanged ORs it in, so a switch started on can never turn off.
        /// </summary>
        private bool _start;
        /// <summary>
        /// Null until Start; onFlagChanged treats a null flag as unset.
        /// </summary>
        private SOLNOTECFileFlag _driverClear;
        private SOLNOTECFileFlag _globalClear;

        /// <summary>
        /// Filled by Start from the assembly's embedded resource, or cUnknown when none is found.
        /// </summary>
        private string _driverVersion = SOLNOTECLicenseOrdertal.cUnknown;
        public string driverVersion
        {
            get
            {
                return _driverVersion;
            }
            private set
            {
                _driverVersion = value;
            }
        }


        private SOLNOTECPolling _alsoOnPolling;
        /// <summary>
        /// Last alsoOn result, kept so that only a change triggers onFlagChanged.
        /// </summary>
        private bool _alsoOnMaybe;
        /// <summary>
        /// Set by Dispose; the poll and flag callbacks return early once it is true.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Guards the compare-and-set of isOn in onFlagChanged.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// A switch created with atStart starts the logger immediately, before Start.
        /// </summary>
        public SOLNOTECDebugSwitch(Assembly assembly, string module, bool atStart)
        {
            _assembly = assembly;
            _module = module;
            _start = atStart;
            isOn = atStart;
            if (isOn) loggerStart();
        }

        /// <summary>
        /// The poll and flags may still be null if Start never ran, hence the null-conditional
        /// calls.
        /// </summary>
        public void Dispose()
        {
            if(onConsole != null) onConsole("SOLNOTECDebugSwitch/Dispose");

            _disposed = true;
            _alsoOnPolling?.Dispose();
            _driverClear?.Dispose();
            _globalClear?.Dispose();
            Logger?.Stop();
        }

        public void Start()
        {
            string driver = _assembly.GetName().Name;
            driverVersion = SOLNOTECLicenseFiles.driverVersion(_assembly);
            if (driverVersion == string.Empty) driverVersion = SOLNOTECLicenseOrdertal.cUnknown;

            if (onConsole != null) onConsole($"SOLNOTECDebugSwitch/Start for {driver}");

            // Printed only for switches that start on; later changes are printed by onFlagChanged.
            if (_start) CrestronConsole.PrintLine($"{_module}/{driverVersion}/logging");

            _driverClear = new SOLNOTECFileFlag(SOLNOTECLicensePaths.cClearOn, driver);
            _globalClear = new SOLNOTECFileFlag(SOLNOTECLicensePaths.cClearOn, SOLNOTECLicensePaths.cClearEverything);

            foreach (var flag in new SOLNOTECFileFlag[] { _driverClear, _globalClear })
            {
                flag.onException = onMaybeException;
                flag.onChanged = onFlagChanged;
                flag.Start();
            }

            if (alsoOn == null) return;

            _alsoOnPolling = new SOLNOTECPolling();
            _alsoOnPolling.lowPriority = false;
            _alsoOnPolling.onException = onPollingException;
            _alsoOnPolling.onTimedout = alsoOnPoll;
            _alsoOnPolling.Start(30);
            // Runs the first poll immediately rather than waiting for the first timeout.
            alsoOnPoll();
        }

        private  void alsoOnPoll()
        {
            if (_disposed) return;

            bool maybe = false;

            try
            {
                maybe = alsoOn?.Invoke() ?? false; 
            }
            catch (Exception e)
            {
                if(onException != null) onException("SOLNOTECDebugSwitch/Start", e);
            }

            // The file flags report their own changes, so a poll recomputes only when alsoOn
            // changed.
            if (maybe == _alsoOnMaybe) return;

            _alsoOnMaybe = maybe;
            onFlagChanged();
        }

        public void Log(string message)
        {
            Logger.Log(message);
        }

        private void onFlagChanged()
        {
            if (onConsole != null) onConsole("SOLNOTECDebugSwitch/onFlagChanged");
            if (_disposed) return;

            bool onNow;

            lock (_lock)
            {
                // Example: with _start and alsoOn false, setting the global flag turns logging on,
                // and deleting it turns logging off again.
                onNow = (_start || _alsoOnMaybe || (_driverClear?.isSet ?? false) || (_globalClear?.isSet ?? false));

                // Returning inside the lock skips onChanged, so listeners hear only real changes.
                if (onNow == isOn) return;

                CrestronConsole.PrintLine($"{_module}/{driverVersion}/logging/{(onNow ? SOLNOTECLicenseOrdertal.cON : SOLNOTECLicenseOrdertal.cOFF)}");
                isOn = onNow;
                if (onNow) loggerStart();
            }

            if (onChanged == null) return;

            onChanged(onNow);
        }

        /// <summary>
        /// An existing displayMessage is kept. Otherwise messages go to the console prefixed with
        /// the module name.
        /// </summary>
        private void loggerStart()
        {
            Logger.Start();

            if (Logger.displayMessage == null)
            {
                Logger.displayMessage = printMessage;
            }
        }

        private void onMaybeException(string where, Exception e)
        {
            if (onException == null) return;

            onException(where, e);
        }

        /// <summary>
        /// Adapter for the file flag callback. The flag's value is ignored because onFlagChanged
        /// re-reads every source.
        /// </summary>
        private void onFlagChanged(bool isSet)
        {
            onFlagChanged();
        }

        private void onPollingException(string where, Exception e)
        {
            if (onException == null) return;

            onException(where, e);
        }

        private void printMessage(string message)
        {
            CrestronConsole.PrintLine($"{_module}/{message}");
        }
    }
}
