namespace SoltaVex.Services.Debugging
{
	/// <summary>
	/// An object that can write itself as one line of a CSV file (see CSVUtility.ExportToCSVFile).
	/// </summary>
	public interface CSVExportableObject
	{
		string GetCSVOutput();
	}
}
