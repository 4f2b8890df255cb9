namespace RALREVAN
{
	/// <summary>
	/// Sheet and column names of the balance sheets read through CSV.ParseCSV.
	/// </summary>
	public static class BO_ColumnName
	{
		// Rows before any "///" group row land in this sheet.
		public const string SHEET_DEFAULT = "Default";

		public const string RESOURCE_CODE = "Resource Code";
		public const string RESOURCE_REQUIRED = "Resource Required";
	}
}
