namespace QuaveZa.Windows.Com
{
	/// <summary>
	/// 指定 COM 調用的结果狀態。
	/// </summary>
	public static class SEVERITYs
	{
		/// <summary>
		/// 成功，或者至少沒有拋出例外。
		/// </summary>
		public const int SEVERITY_SUCCESS = default(int);
		/// <summary>
		/// 失敗，拋出了未處理的例外。
		/// </summary>
		public const int SEVERITY_ERROR = unchecked((int)0x80000000);
	}
}
