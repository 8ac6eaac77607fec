/*
 * Talks HTTP to one controller. Link checks the address, opens the connection, reads the zones
 * once and starts the timer, and every later poll calls GetData. GetData reads /pattern/all under
 * needLock, creates or updates zones by zone number and, after the first good answer, builds one
 * pattern per catalogue show. Each device is announced once through onAdd, and afterwards through
 * onUpdate only when its ToString text changed during a call. Pressing a pattern sends the show to
 * the zones in order, and any failure forces an immediate poll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;

namespace SOLNOTEC.Devices {
	/// <summary>
	/// Polls the controller's zone list over HTTP. Keeps one BraderixZone per zone id and one
	/// BraderixPattern per catalogue show, and reports them to the host through onAdd and onUpdate.
	/// </summary>
	public class SOLNOTECBraderix : SOLNOTECBaseActions {
		public const int defaultPort = 80;

		// MARK: * connection properties
		private SOLNOTECHttp connection = null;
		private int portNumber = defaultPort;
		public int Port => portNumber;
		private void setPort(int port) => portNumber = port;
		
		
		// MARK: * zone and pattern properties
		internal readonly object needLock = new object();	// normal object for lock
		/// <summary>
		/// Guards the three lists only. needLock serialises connection use and the HTTP exchanges,
		/// and whenever both locks are held, needLock is taken first.
		/// </summary>
		private readonly object listsLock = new object();
		private readonly List<BraderixZone> zonesList = new List<BraderixZone>();
		public List<BraderixZone> Zones {
			get {
				// Returns a copy, so callers can iterate while a poll adds zones.
				lock (listsLock) return zonesList.ToList();
			}
		}
		private readonly List<BraderixPattern> patternsList = new List<BraderixPattern>();
		public List<BraderixPattern> Patterns {
			get {
				lock (listsLock) return patternsList.ToList();
			}
		}
		/// <summary>
		/// Holds the devices already passed to onAdd. NeedsUpdate reports only devices in this
		/// list, so a device that changes before its first announcement gets no onUpdate.
		/// </summary>
		private readonly List<SOLNOTECBaseDevice> devicesList = new List<SOLNOTECBaseDevice>();
		
		
		// MARK: * misc polling
		private readonly SOLNOTECPolling polling = new SOLNOTECPolling();
		
		
		// MARK: * stop polling
		private volatile bool stopping;
		
		
		// MARK: * init and dispose
		public SOLNOTECBraderix() {
			polling.onTimedout = pollingEvent;
			polling.onException = handleException;
		}
		public override void Dispose() {
			onConsole?.Invoke($"{GetType()}.DISPOSE");
			try {
				// Set before the timer is disposed, so a poll already under way returns at its
				// next stopping check.
				stopping = true;
				
				polling.Dispose();
				
				lock (needLock) {
					// connection
					connection?.Dispose();
					connection = null;
				}
			} catch (Exception e) {
				onException?.Invoke($"{GetType()}.DISPOSE", e);
			}
		}
		
		
		// MARK: * misc
		public void setConsole(Action<string> console) {
			onConsole = console;
			onConsole?.Invoke($"{GetType()}.this setConsole");
			
			polling.onConsole = console;
			
			BraderixShow.onConsole = console;
			
			// connection
			if (connection != null) connection.onConsole = console;
			
			// reusable objects
			foreach (var i in Zones) {
				i.onConsole = console;
			}
			
			foreach (var i in Patterns) {
				i.onConsole = console;
			}
		}
		public void setPolling(int seconds) {
			onConsole?.Invoke($"{GetType()}.setPolling = {seconds}");
			// The value is stored even before Link, which starts the timer with it; later calls
			// pass it to polling.Start only once linked.
			pollingSeconds = seconds;
			
			// already polling from link?
			if (!isLinked) return;
			if (stopping) return;
			
			polling.Start(pollingSeconds);
		}
		
		
		// MARK: * connection and get data
		public void Link(string address, int port = defaultPort) {
			onConsole?.Invoke($"{GetType()}.Link {address}:{port}");
			if (stopping) return;
			
			try {
				onBegin?.Invoke();

				address = (address ?? string.Empty).Trim();
				// Only a literal IP address passes; a host name triggers onInvalidIP, and no
				// connection is made.
				if (!IPAddress.TryParse(address, out var _)) {
					onConsole?.Invoke($"{GetType()}.Link mod bad IP {address}");
					onInvalidIP?.Invoke();
					return;
				}
				
				// new connection
				lock (needLock) {
					if (stopping) return;
					
					Address = address;
					// Out-of-range ports fall back to the default: 0 or 70000 gives 80, while 8080
					// is kept.
					setPort(port <= 0 || port >= 65536 ? defaultPort : port);
					
					connection?.Dispose();
					
					connection = new SOLNOTECHttp(useGet: false, requestChunked: true) {
						onConsole = onConsole,
						onException = onException
					};
					
					connection.Link($"http://{Address}:{Port}", requestTimeout: 5);
				}
				
				// get data
				GetData();
				
				// need to update userinterface
				NeedsUpdateLists();
				
				// Set only after the first read, so setPolling does not start the timer while the
				// link is still being set up.
				isLinked = true;
				if (!isOnline) onError?.Invoke($"{GetType()}.Link {Address} not online");
				
				// start polling
				polling.onConsole = onConsole;
				if (stopping) return;
				polling.Start(pollingSeconds);
				// An unreachable controller is reported to the timer as a failure at once, as each
				// later poll does through Succeeded or Failed.
				if (!isOnline) polling.Failed();
			} catch (Exception e) {
				onException?.Invoke($"{GetType()}.Link", e);
			} finally {
				onEnd?.Invoke();
			}
		}
		
		public void Refresh() {
			onConsole?.Invoke($"{GetType()}.Refresh");
			if (!stopping) polling.PollNow();
		}
		
		
		// MARK: * polling
		private void pollingEvent() {
			onConsole?.Invoke($"{GetType()}.pollingEvent gotEvent");
			
			try {
				if (stopping) return;
				
				GetData();
				
				if (isOnline) polling.Succeeded();
				else polling.Failed();
				
				NeedsUpdateLists();
			} catch (Exception e) {
				onException?.Invoke($"{GetType()}.pollingEvent gotEvent", e);
			}
		}
		
		
		// MARK: * get zones and patterns
		internal bool GetData() {
			onConsole?.Invoke($"{GetType()}.GetData {Address}");
			
			var old = new List<SOLNOTECBaseDevice>();
			var answered = false;
			try {
				lock (needLock) {
					// Records each device's ToString text before the read. Afterwards only devices
					// that existed before and whose text differs go into old, while devices
					// created by this read are left to NeedsUpdateLists.
					var oldById = allDevices().ToDictionary(x => x, x => x.ToString());

					answered = GetShow();

					old.AddRange(allDevices().Where(o => oldById.TryGetValue(o, out var text) && !text.Equals(o.ToString())));
				}
			} catch (Exception e) {
				onException?.Invoke($"{GetType()}.GetData {Address}", e);
			}
			
			// notify only devices in UI lists that actually changed
			foreach (var o in old) NeedsUpdate(o);
			return answered;
		}
		
		private bool GetShow() {
			onConsole?.Invoke($"{GetType()}.GetShow {Address}");
			
			var conn = connection;
			if (conn == null || stopping) return false;
			
			var response = conn.getString("/pattern/all", 1);
			if (!conn.Succeeded) {
				onConsole?.Invoke($"{GetType()}.GetShow {Address} NO answer {(conn.Answered ? $"statusCode={conn.Status}" : $"noAnswer={conn.NoAnswerReason}")}");
				setOnline(false);
				return false;
			}
			
			JArray json = null;
			try {
				var text = (response ?? string.Empty).Trim();
				// Any answer not starting with "[" leaves json null, so an object or an error page
				// marks the controller offline, just like a failed request.
				if (text.StartsWith("[")) { json = JArray.Parse(text); }
			} catch (Exception e) {
				onException?.Invoke($"{GetType()}.GetShow {Address}", e);
			}
			
			if (json == null) {
				onConsole?.Invoke($"{GetType()}.GetShow {Address} bad json {response}");
				setOnline(false);
				return false;
			}
			
			// update or create zones
			foreach (var jzone in json.OfType<JObject>()) {
				var ozone = jzone["zId"];
				if (ozone == null) continue;
				// zId may arrive as 3 or "3", and both give zone 3; a float, non-numeric text, 0
				// or a negative number is skipped.
				if (ozone.Type != JTokenType.Integer && ozone.Type != JTokenType.String) continue;
				
				if (!int.TryParse(ozone.ToString(), out var zone)) continue;
				if (zone < 1) continue;
				
				var firstValue = jzone["firstValue"] as JValue;
				var oid = firstValue?.ToString();
				
				var oname = jzone["name"] as JValue;
				var name = oname?.Value as string;
				
				BraderixZone czone;
				lock (listsLock) {
					// Zones are keyed by zone number, so a repeated zId updates the same zone. A
					// new zone is appended and the list is then re-sorted in ascending order.
					czone = zonesList.FirstOrDefault(o => o.Zone.Equals(zone));
					if (czone == null) {
						czone = new BraderixZone(this, zone, name?.Trim()) {
							onConsole = onConsole,
							onException = onException
						};
						zonesList.Add(czone);
						zonesList.Sort((x, y) => x.Zone.CompareTo(y.Zone));
					}
				}
				
				// Runs for new and existing zones alike, outside listsLock, with the answer's
				// firstValue text and the trimmed name.
				czone.updateDetails(oid, name?.Trim());
			}

			// Patterns are built once, on the first answer that parses; an empty zone array still
			// triggers this.
			lock (listsLock) if (patternsList.Count == 0) foreach (var i in BraderixPatterns.all) {
				var opattern = new BraderixPattern(this, i) {
					onConsole = onConsole,
					onException = onException
				};
				patternsList.Add(opattern);
			}

			setOnline(true);
			return true;
		}
		
		
		// MARK: * set online
		private void setOnline(bool online) {
			onConsole?.Invoke($"{GetType()}.setOnline {Address} = {online}");
			isOnline = online;
			// Every zone and pattern follows the controller's state, so one failed poll makes all
			// of them unavailable and the next good poll restores them.
			foreach (var device in allDevices()) {
				device.isAvailable = online;
				device.Address = Address;
			}
		}
		
		
		// MARK: * lists of zones and presets
		private List<SOLNOTECBaseDevice> allDevices() {
			onConsole?.Invoke($"{GetType()}.allDevices");
			lock (listsLock) return zonesList.Cast<SOLNOTECBaseDevice>().Concat(patternsList).ToList();
		}
		
		
		// MARK: * need to notify changes in userface lists
		private void NeedsUpdateLists () {
			onConsole?.Invoke($"{GetType()}.needsUpdateLists");
		
			List<SOLNOTECBaseDevice> add;
			lock (listsLock) {
				// Picks the devices not yet announced. Nothing removes entries from devicesList,
				// so onAdd fires at most once per device.
				add = allDevices().Where(o => !devicesList.Contains(o)).ToList();
				devicesList.AddRange(add);
			}
			
			foreach (var o in add) if (!stopping) onAdd?.Invoke(o);
		}
		
		// a device changed
		private void NeedsUpdate (SOLNOTECBaseDevice device) {
			onConsole?.Invoke($"{GetType()}.needsUpdate {device}");
			var inList = false;
			lock (listsLock) inList = devicesList.Contains(device);
			if (inList && !stopping) onUpdate?.Invoke(device);
		}
		
		
		// MARK: * act on Braderix TV
		internal bool SetShow(BraderixShow show, int zone, double level) {
			onConsole?.Invoke($"{GetType()}.SetShow {Address} zone={zone} level={level} show={show}");
			return SetShow(show, zone, level, out _);
		}
		internal bool SetShow(BraderixShow show, int zone, double level, out bool answered) {
			onConsole?.Invoke($"{GetType()}.SetShow {Address} zone={zone} level={level} show={show}");

			answered = false;
			var conn = connection;
			if (conn == null || stopping) return false;
			
			var url = show.query(zone, level);
			// The show's query text for this zone and level is appended unchanged after command1=.
			var response = conn.getString("/command/change?command1=" + url, 1);
			// Tells a reply with a bad status apart from no reply at all; SetPress uses this to
			// stop sending to further zones.
			answered = conn.Answered;
			onConsole?.Invoke($"{GetType()}.SetShow {Address} url={url} {(conn.Answered ? $"statusCode={conn.Status} response={response}" : $"noAnswer={conn.NoAnswerReason}")}");
			
			return conn.Succeeded;
		}
		
		internal void SetPress (BraderixPattern pattern) {
			onConsole?.Invoke($"{GetType()}.SetPress {pattern.Name}");
			var success = true;
			
			var add = new List<SOLNOTECBaseDevice>();
			try {
				lock (needLock) {
					foreach (var ozone in Zones) {
						var device = ozone.ToString();
						// success sits on the right of && so setOn still runs for each zone after
						// a failure. A zone with no answer stops the loop, and the remaining zones
						// keep their old show.
						success = ozone.setOn(pattern.Show, out var answered) && success;
						// A zone whose text changed after setOn is queued, and onUpdate is raised
						// only after needLock is released.
						if (ozone.ToString() != device) add.Add(ozone);
						if (!answered) break;
					}
				}
			} catch (Exception e) {
				onException?.Invoke($"{GetType()}.SetPress", e);
			}

			foreach (var o in add) NeedsUpdate(o);
			// A failed zone triggers an immediate poll, so the zone state is read again from the
			// controller.
			if (!success) NeedsClean();
		}
		
		
		// MARK: * need clean
		internal void NeedsClean() {
			onConsole?.Invoke($"{GetType()}.needsClean {Address}");
			Refresh();
		}
		
		
		// MARK: * exceptions
		private void handleException(string source, Exception e) {
			onException?.Invoke(source, e);
		}
	}
}
