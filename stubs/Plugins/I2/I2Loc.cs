// Stands in for the I2 Localization plugin's namespace I2.Loc, which files import but take no type from.
namespace I2.Loc
{
	internal static class NamespaceMarker
	{
	}
}
