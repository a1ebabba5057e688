/*
 * Windows constants: MAX_PATH, the usual 260-character path limit, and HRESULT facility codes.
 * Each facility code is already shifted to bit 16 and up, so it can be ORed directly into an
 * HRESULT.
 */
namespace QuaveZa.Windows.Com
{
	public static class Constants
	{
		public const int MAX_PATH = 260;
	}

	#region Const

	public static class FACILITYs
	{
		public const int FACILITY_NULL = 0;
		public const int FACILITY_RPC = 1 << 16;
		public const int FACILITY_DISPATCH = 2 << 16;
		public const int FACILITY_STORAGE = 3 << 16;
		public const int FACILITY_ITF = 4 << 16;
		/// <summary>
		/// Example: 7 &lt;&lt; 16 is 0x70000; ORed with code 5 and the severity bit 0x80000000, it
		/// gives 0x80070005.
		/// </summary>
		public const int FACILITY_WIN32 = 7 << 16;
		public const int FACILITY_WINDOWS = 8 << 16;
		public const int FACILITY_SECURITY = 9 << 16;
		/// <summary>
		/// Shares the value 9 &lt;&lt; 16 with FACILITY_SECURITY, so the two cannot be told apart.
		/// </summary>
		public const int FACILITY_SSPI = 9 << 16;
		public const int FACILITY_CONTROL = 10 << 16;
		public const int FACILITY_CERT = 11 << 16;
		public const int FACILITY_INTERNET = 12 << 16;
		public const int FACILITY_MEDIASERVER = 13 << 16;
		public const int FACILITY_MSMQ = 14 << 16;
		public const int FACILITY_SETUPAPI = 15 << 16;
		public const int FACILITY_SCARD = 16 << 16;
		public const int FACILITY_COMPLUS = 17 << 16;
		public const int FACILITY_AAF = 18 << 16;
		public const int FACILITY_URT = 19 << 16;
		public const int FACILITY_ACS = 20 << 16;
		public const int FACILITY_DPLAY = 21 << 16;
		public const int FACILITY_UMI = 22 << 16;
		public const int FACILITY_SXS = 23 << 16;
		public const int FACILITY_WINDOWS_CE = 24 << 16;
		public const int FACILITY_HTTP = 25 << 16;
		public const int FACILITY_BACKGROUNDCOPY = 32 << 16;
		public const int FACILITY_CONFIGURATION = 33 << 16;
		/// <summary>
		/// ステート管理
		/// </summary>
		public const int FACILITY_STATE_MANAGEMENT = 34 << 16;

		public const int FACILITY_METADIRECTORY = 35 << 16;
		public const int FACILITY_DIRECTORYSERVICE = 37 << 16;
		/// <summary>
		/// Its value 36 sits below the 37 listed before it; the order of declarations does not
		/// affect the values.
		/// </summary>
		public const int FACILITY_WINDOWSUPDATE = 36 << 16;
	}
	
	#endregion
}
