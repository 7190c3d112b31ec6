namespace telrara.Utils {
	/// <summary>
	/// Progress of a long operation, sent on the message bus (message 11).
	/// </summary>
	public class CProgressInfo : IProgressInfo
	{
		public string Title { get; set; }
		public string Message { get; set; }
		public int Procent { get; set; }
		public int Timeout { get; set; }
	}
}
