namespace bravobex.Adapters
{
	/// <summary>
	/// A flag that controls whether a property is shown.
	/// </summary>
	public struct PropertyVisibilityParameters
	{
		/// <summary>
		/// Функция должна быть доступна в экстендед-тревожной сигнализации.
		/// </summary>
		public bool IsInExtendedMode { get; set; }
	}
}
