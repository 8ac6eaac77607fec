using System;

namespace SOLNOTEC.Support {
	/// <summary>
	/// Watches whether one file exists. onChanged is raised at each change, and at Start when the
	/// file is already there.
	/// </summary>
	public class SOLNOTECFileFlag : IDisposable {
		public const int pollSeconds = 2;
		
		public Action<bool> onChanged;
		public Action<string, Exception> onException;
		
		private readonly string folder;
		private readonly string name;
		private readonly SOLNOTECPolling polling = new SOLNOTECPolling();
		
		public bool isSet { get; private set; }
		
		public SOLNOTECFileFlag(string folder, string name) {
			this.folder = folder;
			this.name = name;
			polling.onTimedout = check;
			polling.onException = (source, e) => onException?.Invoke(source, e);
		}
		
		public void Start() {
			isSet = SOLNOTECFile.Exists(folder, name);
			if (isSet) onChanged?.Invoke(true);
			polling.Start(pollSeconds);
		}
		
		private void check() {
			var set = SOLNOTECFile.Exists(folder, name);
			if (set == isSet) return;
			isSet = set;
			onChanged?.Invoke(set);
		}
		
		public void Dispose() => polling.Dispose();
	}
}
