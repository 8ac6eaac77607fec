using System.IO;
using System.Linq;

namespace SOLNOTEC.Support {
	/// <summary>
	/// Files by folder and name. Errors are thrown to the caller.
	/// </summary>
	public static class SOLNOTECFile {
		public static void EnsureDirectory(string path) => Directory.CreateDirectory(path);
		
		public static string[] List(string folder) => Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
		
		public static bool Exists(string folder, string name) => File.Exists(Path.Combine(folder, name));
		
		/// <summary>
		/// Writes a temporary file in the same folder and moves it into place, so readers see
		/// either no file or the whole text.
		/// </summary>
		public static void WriteAtomic(string folder, string name, string text) {
			var temporary = Path.Combine(folder, $".{name}.{Path.GetRandomFileName()}.tmp");
			File.WriteAllText(temporary, text);
			File.Move(temporary, Path.Combine(folder, name), true);
		}
		
		public static void Delete(string folder, string name) => File.Delete(Path.Combine(folder, name));
	}
}
