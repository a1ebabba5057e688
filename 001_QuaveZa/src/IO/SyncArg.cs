/*
 * Carries one Sync entry to the callbacks: its source path, its destination path, and whether the
 * name exists in the source, the destination, or both.
 */
using QuaveZa.IO;

namespace QuaveZa.IO
{
	/// <summary>Syncメソッドで利用される引数です。</summary>
	public struct SyncArg
	{
		/// <summary>コピーもとのファイル，フォルダーの絶対パスです。</summary>
		public readonly string Source;
		/// <summary>コピー先のファイル，フォルダーの絶対パスです。</summary>
		public readonly string Destination;
		/// <summary>コピーもと，コピー先どちらにあるか，両方にあるかをしめします。</summary>
		public readonly SyncArgModes Mode;
		/// <summary>コンストラクタです。</summary>
		public SyncArg(string source, string destination, SyncArgModes mode)
		{
			Source = source;
			Destination = destination;
			Mode = mode;
		}
	}
}
