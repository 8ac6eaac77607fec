// Stand-in for a Braderix lighting controller, a device that can't be had here: a small HTTP
// server on loopback that keeps the last command sent to each zone.
//   dotnet run --project stubs/BraderixController -- <port> <zone name>...
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace SOLNOTEC.Stubs {
	public class BraderixController : IDisposable {
		private readonly HttpListener listener = new HttpListener();
		private readonly string[] names;
		/// <summary>
		/// The last command sent to each zone, from "Show_Type=" on; null before any.
		/// </summary>
		private readonly string[] commands;
		
		/// <summary>
		/// Zones are numbered from 1 in the order of their names.
		/// </summary>
		public BraderixController(int port, params string[] names) {
			this.names = names;
			commands = new string[names.Length];
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
		}
		
		public static void Main(string[] args) {
			using (var controller = new BraderixController(int.Parse(args[0]), args.Skip(1).ToArray())) {
				controller.Start();
				Console.WriteLine($"Braderix controller stand-in on http://127.0.0.1:{args[0]}/ with {args.Length - 1} zones");
				Thread.Sleep(Timeout.Infinite);
			}
		}
		
		public void Start() {
			listener.Start();
			new Thread(serve) { IsBackground = true }.Start();
		}
		
		public string Command(int zone) {
			lock (commands) return commands[zone - 1];
		}
		
		/// <summary>
		/// The Show_Type last sent to the zone, "off" before any.
		/// </summary>
		private string showType(int zone) {
			var command = Command(zone);
			return command == null ? "off" : command.Split('&')[0].Substring("Show_Type=".Length);
		}
		
		private void serve() {
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;
				}
				var response = context.Response;
				context.Request.InputStream.CopyTo(Stream.Null);
				var body = answer(context.Request);
				response.StatusCode = body == null ? 404 : 200;
				var bytes = Encoding.UTF8.GetBytes(body ?? "not found");
				// With the length known the answer goes out in one piece. Close keeps the connection
				// for the client's next request; Dispose would drop it unannounced, and that next
				// request would now and then fail.
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
				response.Close();
			}
		}
		
		/// <summary>
		/// The body for a request, or null for 404.
		/// </summary>
		private string answer(HttpListenerRequest request) {
			var path = request.Url.AbsolutePath;
			if (path == "/pattern/all") {
				return JsonSerializer.Serialize(names.Select((name, i) => new { zId = i + 1, firstValue = showType(i + 1), name }));
			}
			// The query is not encoded, so it reads "command1=Show_Type=...&Show_Zone=N&...".
			var query = request.RawUrl.Contains('?') ? request.RawUrl.Substring(request.RawUrl.IndexOf('?') + 1) : string.Empty;
			if (path != "/command/change" || !query.StartsWith("command1=Show_Type=")) return null;
			if (!int.TryParse(request.QueryString["Show_Zone"], out var zone) || zone < 1 || zone > names.Length) return null;
			var command = query.Substring("command1=".Length);
			lock (commands) commands[zone - 1] = command;
			Console.WriteLine($"zone {zone}: {command}");
			return "OK";
		}
		
		public void Dispose() => listener.Close();
	}
}
