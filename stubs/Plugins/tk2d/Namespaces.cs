// Stands in for 2D Toolkit's namespaces tk2dRuntime, tk2dRuntime.TileMap and tk2dUI, which files import but take no type from.
namespace tk2dRuntime
{
	internal static class NamespaceMarker
	{
	}
}

namespace tk2dRuntime.TileMap
{
	internal static class NamespaceMarker
	{
	}
}

namespace tk2dUI
{
	internal static class NamespaceMarker
	{
	}
}
