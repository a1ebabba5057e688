/*
 * COM HRESULT codes as signed ints, with helpers that test and build them; a negative value means
 * failure.
 */
namespace QuaveZa.Windows.Com
{
	public class HRESULTs
	{
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		public const int E_UNEXPECTED = -2147418113;
		public const int E_NOTIMPL = -2147467263;
		public const int E_OUTOFMEMORY = -2147024882;
		public const int E_INVALIDARG = -2147024809;
		public const int E_NOINTERFACE = -2147467262;
		public const int E_POINTER = -2147467261;
		public const int E_HANDLE = -2147024890;
		public const int E_ABORT = -2147467260;
		public const int E_FAIL = -2147467259;
		public const int E_ACCESSDENIED = -2147024891;
		/// <summary>
		/// CONNECT_E_FIRST equals CONNECT_E_NOCONNECTION, and the SELFREG_E values reuse the first
		/// two CONNECT_E values, so a code cannot be mapped back to a single name.
		/// </summary>
		public const int CONNECT_E_FIRST = -2147220992;
		public const int CONNECT_E_NOCONNECTION = -2147220992;
		public const int CONNECT_E_ADVISELIMIT = -2147220991;
		public const int CONNECT_E_CANNOTCONNECT = -2147220990;
		public const int CONNECT_E_OVERRIDDEN = -2147220989;
		public const int SELFREG_E_TYPELIB = -2147220992;
		public const int SELFREG_E_CLASS = -2147220991;
		public const int INET_E_INVALID_URL = -2146697214;
		public const int INET_E_NO_SESSION = -2146697213;
		public const int INET_E_CANNOT_CONNECT = -2146697212;
		public const int INET_E_RESOURCE_NOT_FOUND = -2146697211;
		public const int INET_E_OBJECT_NOT_FOUND = -2146697210;
		public const int INET_E_DATA_NOT_AVAILABLE = -2146697209;
		public const int INET_E_DOWNLOAD_FAILURE = -2146697208;
		public const int INET_E_AUTHENTICATION_REQUIRED = -2146697207;
		public const int INET_E_NO_VALID_MEDIA = -2146697206;
		public const int INET_E_CONNECTION_TIMEOUT = -2146697205;
		public const int INET_E_INVALID_REQUEST = -2146697204;
		public const int INET_E_UNKNOWN_PROTOCOL = -2146697203;
		public const int INET_E_SECURITY_PROBLEM = -2146697202;
		public const int INET_E_CANNOT_LOAD_DATA = -2146697201;
		public const int INET_E_CANNOT_INSTANTIATE_OBJECT = -2146697200;
		public const int INET_E_USE_DEFAULT_PROTOCOLHANDLER = -2146697199;
		/// <summary>
		/// Same value as INET_E_USE_DEFAULT_PROTOCOLHANDLER.
		/// </summary>
		public const int INET_E_DEFAULT_ACTION = -2146697199;
		public const int INET_E_USE_DEFAULT_SETTING = -2146697198;
		public const int INET_E_QUERYOPTION_UNKNOWN = -2146697197;
		public const int INET_E_REDIRECT_FAILED = -2146697196;
		public const int INET_E_REDIRECT_TO_DIR = -2146697195;
		public const int INET_E_CANNOT_LOCK_REQUEST = -2146697194;
		public const int INET_E_USE_EXTEND_BINDING = -2146697193;
		/// <summary>
		/// ERROR_FIRST and ERROR_LAST bound INET_E_INVALID_URL through INET_E_USE_EXTEND_BINDING,
		/// so a range test is FIRST &lt;= hr &lt;= LAST.
		/// </summary>
		public const int INET_E_ERROR_FIRST = -2146697214;
		public const int INET_E_ERROR_LAST = -2146697193;
		/// <summary>
		/// The codes from here on lie outside the INET_E_ERROR_FIRST..LAST range.
		/// </summary>
		public const int INET_E_CODE_DOWNLOAD_DECLINED = -2146696960;
		public const int INET_E_RESULT_DISPATCHED = -2146696704;
		public const int INET_E_CANNOT_REPLACE_SFP_FILE = -2146696448;

		public static bool SUCCEEDED(int value)
		{
			// Only the sign bit is tested, so S_FALSE (1) counts as success.
			return value >= 0;
		}

		public static bool FAILED(int value)
		{
			return value < 0;
		}

		/// <summary>
		/// Example: MAKE_HRESULT(1, 0, 5) is int.MinValue | 5 = -2147483643. Only the lowest bit of
		/// severity survives the shift.
		/// </summary>
		public static int MAKE_HRESULT(int severity, int facility, int code)
		{
			// Severity 1 shifted by 31 sets the sign bit and gives a negative result. facility is a
			// FACILITYs constant, already shifted into place; facility and code are not masked, so
			// out-of-range parts overlap.
			return severity << 31 | facility | code;
		}
	}
}
