/*
 * Wraps the exception raised while creating a Font from FontInfo, keeping it as the inner
 * exception.
 */
using System;

namespace RekisaLib.Utility {
	/// <summary>
	/// FontInfoの作成に失敗した場合にスローされる例外。
	/// </summary>
	public class CreateFontFailedException : Exception {
		public CreateFontFailedException(Exception innerException)
			: base("フォントの生成に失敗しました。", innerException) {
		}
	}
}
