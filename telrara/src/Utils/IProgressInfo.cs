/*
 * Progress state with a title, a message, an integer Procent and an integer Timeout.
 */
namespace telrara.Utils {
	public interface IProgressInfo
	{
		string Title { get; set; }
		string Message { get; set; }
		int Procent { get; set; }
		int Timeout { get; set; }
	}
}
