// Stand-in for the control processor's console, which exists only on the processor: lines go to
// standard output, and the "Version" command is answered from the CONSOLE_VERSION setting.
using System;

namespace Crestron.SimplSharp {
	public static class CrestronConsole {
		public const string versionSetting = "CONSOLE_VERSION";
		
		public static void PrintLine(string message) => Console.WriteLine(message);
		
		/// <summary>
		/// Answers "Version" with the text of CONSOLE_VERSION, such as "NVX - 2.8.3". Without that
		/// setting, and for any other command, the console can't be read: false and an empty response.
		/// </summary>
		public static bool SendControlSystemCommand(string command, ref string response) {
			var version = command == "Version" ? Environment.GetEnvironmentVariable(versionSetting) : null;
			response = version ?? string.Empty;
			return version != null;
		}
	}
}
