using System;
using System.IO;
using System.Net.Http;

namespace SOLNOTEC.Support {
	/// <summary>
	/// One HTTP connection to a base URL. getString leaves the outcome of its last request in
	/// Succeeded, Answered, Status and NoAnswerReason, so callers use it one request at a time.
	/// </summary>
	public class SOLNOTECHttp : IDisposable {
		public Action<string> onConsole;
		public Action<string, Exception> onException;
		
		private readonly bool useGet;
		private readonly bool requestChunked;
		private HttpClient client;
		
		/// <summary>
		/// A 2xx status came back.
		/// </summary>
		public bool Succeeded { get; private set; }
		/// <summary>
		/// Any HTTP status came back.
		/// </summary>
		public bool Answered { get; private set; }
		public int Status { get; private set; }
		public string NoAnswerReason { get; private set; } = string.Empty;
		
		public SOLNOTECHttp(bool useGet, bool requestChunked) {
			this.useGet = useGet;
			this.requestChunked = requestChunked;
		}
		
		public void Link(string baseUrl, int requestTimeout) {
			onConsole?.Invoke($"{GetType()}.Link {baseUrl} timeout={requestTimeout}");
			client?.Dispose();
			client = new HttpClient { BaseAddress = new Uri(baseUrl), Timeout = TimeSpan.FromSeconds(requestTimeout) };
		}
		
		/// <summary>
		/// Sends GET, or POST with an empty body, up to tries times until a 2xx comes back, and
		/// returns the last body, or null when no answer came.
		/// </summary>
		public string getString(string path, int tries) {
			string body = null;
			Succeeded = false;
			NoAnswerReason = "not linked";
			for (var i = 0; i < tries && !Succeeded && client != null; i++) {
				body = null;
				Answered = false;
				Status = 0;
				try {
					using (var request = new HttpRequestMessage(useGet ? HttpMethod.Get : HttpMethod.Post, path)) {
						if (!useGet) {
							request.Content = new StringContent(string.Empty);
							request.Headers.TransferEncodingChunked = requestChunked;
						}
						using (var response = client.Send(request)) {
							Answered = true;
							Status = (int)response.StatusCode;
							using (var reader = new StreamReader(response.Content.ReadAsStream())) body = reader.ReadToEnd();
							Succeeded = response.IsSuccessStatusCode;
						}
					}
				} catch (Exception e) {
					NoAnswerReason = e.Message;
					onConsole?.Invoke($"{GetType()}.getString {path} try {i + 1}: {e.Message}");
				}
			}
			return body;
		}
		
		public void Dispose() {
			client?.Dispose();
			client = null;
		}
	}
}
