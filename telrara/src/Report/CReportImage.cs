namespace telrara.Report
{
	/// <summary>
	/// Image to add to a Word document (IWordDocument.addImage).
	/// </summary>
	public class CReportImage
	{
	}
}
