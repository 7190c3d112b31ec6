namespace telrara.Report
{
	/// <summary>
	/// Table to add to a Word document (IWordDocument.addTable).
	/// </summary>
	public class CReportTable
	{
	}
}
