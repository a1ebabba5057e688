using System;
using QuaveZa.IO;

namespace QuaveZa.IO
{
	/// <summary>指定した長さの制限を越えた場合に発生します。</summary>
	public class LengthTooLongException : Exception
	{
		/// <summary>コンストラクタです。最大の長さと、実際の長さを指定します。</summary>
		public LengthTooLongException(long max, long actual)
		{
		}
		/// <summary>コンストラクタです。最大の長さを指定します。</summary>
		public LengthTooLongException(long max)
		{
		}
	}
}
