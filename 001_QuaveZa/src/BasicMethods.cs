using System;

namespace QuaveZa {
	/// <summary>
	/// 機能に独立性のある関数を提供します。
	/// </summary>
	public static class BasicMethods {
		/// <summary>
		/// 何もしないメソッドです。
		/// </summary>
		public static void EmptyMethod() { }
		/// <summary>
		/// 何もしないメソッドです。
		/// </summary>
		/// <param name="param">無視されるパラメータです。</param>
		public static void EmptyMethod<T>(T param) { }
		/// <summary>
		/// 何もしないメソッドです。
		/// </summary>
		/// <param name="p1">無視されるパラメータです。</param>
		/// <param name="p2">無視されるパラメータです。</param>
		public static void EmptyMethod<T1, T2>(T1 p1, T2 p2) { }

		/// <summary>
		/// <see cref="object.Equals(object,object)"/> のジェネリック版です。
		/// </summary>
		public static bool EqualsT<T1, T2>(T1 left, T2 right) {
			return object.Equals(left, right);
		}

		/// <summary>
		/// 値を基底の型に変換します。
		/// </summary>
		public static R UpCast<T, R>(T value) where T : R {
			// The constraint makes the implicit conversion a reference or boxing conversion only.
			return value;
		}

		/// <summary>
		/// 呼び出されたら例外を投げます。
		/// </summary>
		public static void InvalidMethod() {
			throw new InvalidOperationException();
		}
		/// <summary>
		/// 呼び出されたら例外を投げます。
		/// </summary>
		public static void InvalidMethod<T1>(T1 p1) {
			throw new InvalidOperationException();
		}
		/// <summary>
		/// 呼び出されたら例外を投げます。
		/// </summary>
		public static void InvalidMethod<T1, T2>(T1 p1, T2 p2) {
			throw new InvalidOperationException();
		}
		/// <summary>
		/// 呼び出されたら例外を投げます。
		/// </summary>
		public static R InvalidFunction<R>() {
			throw new InvalidOperationException();
		}
		/// <summary>
		/// 呼び出されたら例外を投げます。
		/// </summary>
		public static R InvalidFunction<T1, R>(T1 p1) {
			throw new InvalidOperationException();
		}
	}
}
