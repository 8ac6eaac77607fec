using System;
using System.Globalization;
using System.Linq;
using SOLNOTEC.Devices;
using SOLNOTEC.License;

namespace SOLNOTEC.Example {
	/// <summary>
	/// The host's part: creates the driver, links it and hands a person's commands to its devices.
	///   dotnet run --project example -- &lt;ip&gt; [port] [--debug]
	/// </summary>
	public static class Program {
		/// <summary>
		/// Must list exactly the commands zoneCommand handles. A name listed here but missing from
		/// its switch is accepted and silently does nothing.
		/// </summary>
		private static readonly string[] zoneCommands = { "on", "off", "toggle", "level", "hsv", "rgb" };
		
		public static void Main(string[] args) {
			// "--debug" is removed first so it may stand anywhere. The first remaining word is the
			// IP and the second the optional port.
			var positional = args.Where(a => a != "--debug").ToArray();
			if (positional.Length == 0) {
				Console.WriteLine("usage: <ip> [port] [--debug]");
				return;
			}
			
			using var debug = new SOLNOTECDebugSwitch(typeof(SOLNOTECBraderix).Assembly, "BRADERIX", args.Contains("--debug"));
			debug.Start();
			Console.WriteLine($"driver version {debug.driverVersion}, firmware version '{SOLNOTECHomeVersion.version()}'");
			
			var driver = new SOLNOTECBraderix {
				onAdd = device => Console.WriteLine($"add {device}"),
				onUpdate = device => Console.WriteLine($"update {device}"),
				onInvalidIP = () => Console.WriteLine($"invalid IP {positional[0]}"),
				onError = error => Console.WriteLine($"error {error}")
			};
			// Driver messages reach the log only while the debug switch is on. They are dropped
			// otherwise.
			driver.setConsole(message => {
				if (debug.isOn) debug.Log(message);
			});
			// Without a second positional argument the driver's default port is used.
			driver.Link(positional[0], positional.Length > 1 ? int.Parse(positional[1]) : SOLNOTECBraderix.defaultPort);
			
			string line;
			// Ends on end of input (ReadLine returns null) or on "quit", with surrounding spaces
			// ignored.
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
				var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				// A command without a second word looks up an empty id.
				var id = words.Length > 1 ? words[1] : string.Empty;
				try {
					if (words[0] == "refresh") {
						driver.Refresh();
					} else if (words[0] == "press") {
						var pattern = driver.Patterns.FirstOrDefault(p => p.ID == id);
						if (pattern == null) Console.WriteLine($"unknown pattern '{id}'");
						else pattern.setPress();
					} else if (!zoneCommands.Contains(words[0])) {
						Console.WriteLine($"unknown command '{words[0]}'");
					} else {
						var zone = driver.Zones.FirstOrDefault(z => z.ID == id);
						if (zone == null) Console.WriteLine($"unknown zone '{id}'");
						else zoneCommand(zone, words);
					}
				} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
					Console.WriteLine($"bad arguments: {line}");
				}
			}
			driver.Dispose();
		}
		
		private static void zoneCommand(BraderixZone zone, string[] words) {
			// InvariantCulture makes "0.5" parse with a dot whatever the machine's locale.
			double number(int i) => double.Parse(words[i], CultureInfo.InvariantCulture);
			switch (words[0]) {
				case "on": zone.setOn(); break;
				case "off": zone.setOff(); break;
				case "toggle": zone.setToggle(); break;
				case "level":
					zone.I = number(2);
					zone.setI();
					break;
				case "hsv":
					zone.H = number(2);
					zone.S = number(3);
					zone.I = number(4);
					zone.setHSV();
					break;
				case "rgb":
					// Unlike the other commands, rgb takes whole numbers.
					zone.R = short.Parse(words[2]);
					zone.G = short.Parse(words[3]);
					zone.B = short.Parse(words[4]);
					zone.setRGB();
					break;
			}
		}
	}
}
