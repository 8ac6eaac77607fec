using System;

namespace SOLNOTEC.BaseClass {
	/// <summary>
	/// The base of a driver: the host sets the callbacks, links the driver and disposes it.
	/// </summary>
	public abstract class SOLNOTECBaseActions : IDisposable {
		public Action onBegin;
		public Action onEnd;
		public Action onInvalidIP;
		public Action<string> onError;
		public Action<SOLNOTECBaseDevice> onAdd;
		public Action<SOLNOTECBaseDevice> onUpdate;
		public Action<string> onConsole;
		public Action<string, Exception> onException;
		
		public string Address { get; set; } = string.Empty;
		public bool isLinked { get; set; }
		public bool isOnline { get; set; }
		/// <summary>
		/// A linked driver polls at this interval until setPolling changes it.
		/// </summary>
		public int pollingSeconds { get; set; } = 30;
		
		public virtual void Dispose() {
			onConsole?.Invoke($"{GetType()}.Dispose");
		}
	}
}
