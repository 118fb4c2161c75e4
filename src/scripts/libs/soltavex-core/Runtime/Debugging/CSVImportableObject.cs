using System.Collections.Generic;

namespace SoltaVex.Services.Debugging
{
	/// <summary>
	/// An object that can be filled from one row of a CSV file (see CSVUtility.ImportFromCSV).
	/// The row maps each header of the file to the row's value; returns false when the row is not usable.
	/// </summary>
	public interface CSVImportableObject
	{
		bool InitFromCSVEntry(Dictionary<string, string> entryDictionary);
	}
}
