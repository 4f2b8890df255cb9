// Stands in for the Full Inspector plugin's namespace FullInspector, which a file imports but takes no type from.
namespace FullInspector
{
	internal static class NamespaceMarker
	{
	}
}
