// Stands in for the TouchScript plugin's namespaces TouchScript.Gestures and TouchScript.Hit, which files import but take no type from.
namespace TouchScript.Gestures
{
	internal static class NamespaceMarker
	{
	}
}

namespace TouchScript.Hit
{
	internal static class NamespaceMarker
	{
	}
}
