using System;
using System.Threading;

namespace SOLNOTEC.Support {
	/// <summary>
	/// Calls onTimedout on its own thread, one poll at a time: every interval, soon after PollNow,
	/// and after a short retry delay while the last poll Failed.
	/// </summary>
	public class SOLNOTECPolling : IDisposable {
		public const int retrySeconds = 5;
		
		public Action onTimedout;
		public Action<string, Exception> onException;
		public Action<string> onConsole;
		public bool lowPriority = true;
		
		private readonly object _lock = new object();
		private Thread thread;
		private TimeSpan interval;
		private DateTime due;
		private bool now, failed, busy, stopped;
		
		private TimeSpan retry => interval < TimeSpan.FromSeconds(retrySeconds) ? interval : TimeSpan.FromSeconds(retrySeconds);
		
		/// <summary>
		/// (Re)starts polling, the next poll one interval from now.
		/// </summary>
		public void Start(int seconds) {
			onConsole?.Invoke($"{GetType()}.Start {seconds}");
			lock (_lock) {
				if (stopped) return;
				interval = TimeSpan.FromSeconds(Math.Max(1, seconds));
				failed = false;
				due = DateTime.UtcNow + interval;
				if (thread == null) {
					thread = new Thread(run) { IsBackground = true, Priority = lowPriority ? ThreadPriority.BelowNormal : ThreadPriority.Normal };
					thread.Start();
				}
				Monitor.PulseAll(_lock);
			}
		}
		
		public void PollNow() {
			lock (_lock) {
				now = true;
				Monitor.PulseAll(_lock);
			}
		}
		
		public void Failed() {
			lock (_lock) {
				failed = true;
				// During a poll the next one is scheduled when it ends.
				if (!busy && due > DateTime.UtcNow + retry) due = DateTime.UtcNow + retry;
				Monitor.PulseAll(_lock);
			}
		}
		
		public void Succeeded() {
			lock (_lock) failed = false;
		}
		
		/// <summary>
		/// Waits for a running poll, unless called from it, so no poll comes after this returns.
		/// </summary>
		public void Dispose() {
			lock (_lock) {
				stopped = true;
				Monitor.PulseAll(_lock);
				while (busy && Thread.CurrentThread != thread) Monitor.Wait(_lock);
			}
		}
		
		private void run() {
			while (true) {
				lock (_lock) {
					while (!stopped && !now) {
						var wait = due - DateTime.UtcNow;
						if (wait <= TimeSpan.Zero) break;
						Monitor.Wait(_lock, wait);
					}
					if (stopped) return;
					now = false;
					busy = true;
				}
				try {
					onTimedout?.Invoke();
				} catch (Exception e) {
					onException?.Invoke($"{GetType()}.run", e);
				}
				lock (_lock) {
					busy = false;
					due = DateTime.UtcNow + (failed ? retry : interval);
					Monitor.PulseAll(_lock);
				}
			}
		}
	}
}
