using System;

namespace SOLNOTEC.Support {
	/// <summary>
	/// Hands messages to displayMessage while started. Before Start and after Stop they are dropped.
	/// </summary>
	public class SOLNOTECLogger {
		public Action<string> displayMessage;
		
		private volatile bool started;
		
		public void Start() => started = true;
		
		public void Stop() => started = false;
		
		public void Log(string message) {
			if (started) displayMessage?.Invoke(message);
		}
	}
}
