using System;

namespace SOLNOTEC.BaseClass {
	/// <summary>
	/// What every device that a driver announces through onAdd and onUpdate has in common.
	/// </summary>
	public abstract class SOLNOTECBaseDevice {
		public Action<string> onConsole;
		public Action<string, Exception> onException;
		
		public string ID { get; set; } = string.Empty;
		public string Name { get; set; } = string.Empty;
		public string Address { get; set; } = string.Empty;
		public string Manufacturer { get; set; } = string.Empty;
		public string Model { get; set; } = string.Empty;
		public bool isAvailable { get; set; }
		public bool isInitialized { get; set; }
	}
}
