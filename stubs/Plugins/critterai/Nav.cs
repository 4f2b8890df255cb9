// Stands in for the critterai navigation library's namespace org.critterai.nav, which PedFlowView_2D imports but takes no type from.
namespace org.critterai.nav
{
	internal static class NamespaceMarker
	{
	}
}
