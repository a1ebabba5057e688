namespace QuaveZa.Threading
{
	/// <summary>
	/// 非同期処理の優先度を指定します。
	/// </summary>
	public enum WorkLevels
	{
		/// <summary>
		/// 通常処理。
		/// </summary>
		Normal = 0,
		/// <summary>
		/// アイドル中に処理されます。
		/// </summary>
		Idle = 1
	}
}
