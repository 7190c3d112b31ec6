/*
 * Report element with a string ReplaceKey and a string Header.
 */
using telrara.Utils;
namespace telrara.Report {
	public interface IReportObject
	{
		string ReplaceKey { get; set; }
		string Header { get; set; }

	}
}
