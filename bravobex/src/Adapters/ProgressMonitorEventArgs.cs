using System;

namespace bravobex.Adapters
{
	/// <summary>
	/// Параметры, передаваемые при считывании/записи архива.
	/// Предназначено для анимации progressbar.
	/// </summary>
	public class ProgressMonitorEventArgs : EventArgs
	{
		double _progressInPct;
		string _friendly;

		/// <param name="progressInPct">Значение в процентах от 0 до 1.</param>
		/// <param name="friendly">Строка, описывающая что сейчас происходит.</param>
		public ProgressMonitorEventArgs(double progressInPct, string friendly)
		{
			_progressInPct = progressInPct; _friendly = friendly;
		}

		public double ProgressInPct
		{
			get
			{
				return _progressInPct;
			}
		}

		public string FriendlyMessage
		{
			get
			{
				return _friendly;
			}
		}
	}
}
