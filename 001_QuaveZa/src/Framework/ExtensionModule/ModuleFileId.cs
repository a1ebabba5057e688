using System;
using System.IO;

namespace QuaveZa.Framework.ExtensionModule {
	/// <summary>
	/// 拡張モジュールが備えるべき基本的な情報を表現した型です。
	/// </summary>
	public struct ModuleFileId : IEquatable<ModuleFileId> {
		/// <summary>
		/// ファイル名。
		/// </summary>
		public string FileName;
		/// <summary>
		/// ファイル サイズ (バイト単位)。
		/// </summary>
		public long Length;
		/// <summary>
		/// グローバル時刻で日時単位で最後に書き込んだ日時。
		/// </summary>
		public DateTime LastWriteTimeUtc;
		/// <summary>
		/// グローバル時刻で日時単位で作成した日時。
		/// </summary>
		public DateTime CreationTimeUtc;

		/// <summary>
		/// <see cref = "ModuleFileId" /> 構造体の新しいインスタンスを初期化します。
		/// </summary>
		/// <param name = "fileName">値。</param>
		/// <param name = "info">値。</param>
		public ModuleFileId(string fileName, FileInfo info) {
			// Identity is the given name plus size and both UTC timestamps read from the file
			// info, so a rewrite of the same file that changes its size or write time yields a
			// different id.
			FileName = fileName;
			Length = info.Length;
			LastWriteTimeUtc = info.LastWriteTimeUtc;
			CreationTimeUtc = info.CreationTimeUtc;
		}

		#region IEquatable<ModuleFileId> メンバ
		/// <override></override>
		public bool Equals(ModuleFileId other) {
			// Equality, hashing and text all go through member-wise helpers, so a new field joins
			// all four at once.
			return BasicUtility.MemberEquals(this, other);
		}
		#endregion
		/// <override></override>
		public override bool Equals(object obj) {
			return BasicUtility.EqualsImpl(this, obj);
		}
		/// <override></override>
		public override int GetHashCode() {
			return BasicUtility.MemberToHash(this);
		}
		/// <override></override>
		public override string ToString() {
			return BasicUtility.MemberToString(this);
		}
	}
}
