// Stand-in for the namespace of the processor's own copy of Json.NET. Nothing of it is used; a
// namespace reaches another assembly only through a type in it.
namespace SimplSharpNewtonsoft.Json.Linq {
	internal static class Placeholder {
	}
}
