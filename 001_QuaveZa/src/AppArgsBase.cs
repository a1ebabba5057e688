/*
 * Parses command-line arguments into a new T and throws ArgumentException on the first argument
 * that nothing accepts. OnParseCompleted runs once all arguments are taken. Arguments without a
 * leading dash go to ParsePathArg. Dashed ones go first to ParseOptionArg, then are applied as a
 * property path through BasicUtility.SetDeepProperty.
 */
using System;

namespace QuaveZa
{
	/// <summary>
	/// コマンドライン引数の解析を行う。Mainに直接定義ではなく、構造を使用する。
	/// </summary>
	public class AppArgsBase<T> where T : AppArgsBase<T>, new()
	{
		#region タグ引数処理

		/// <summary>
		/// コマンドライン引数を解析し、構造化する。
		/// </summary>
		/// <param name="args">コマンドライン引数。</param>
		/// <returns>解析済みの構造。</returns>
		public static T Parse(string[] args)
		{
			T data = new T();

			foreach (var arg in args)
			{
				if (!data.ParseArg(arg))
					throw new ArgumentException(string.Format("引数が不正です。\"{0}\"", arg));
			}
			data.OnParseCompleted();
			return data;
		}

		bool ParseArg(string arg)
		{
			if (!arg.StartsWith("-"))
				return ParsePathArg(arg);

			var nameAndValue = arg.Substring(1);
			var indexOfValue = nameAndValue.IndexOf('=');
			if (indexOfValue == -1)
			{
				if (ParseOptionArg(nameAndValue)) return true;
				// For a bare -name, the callback returns true when the target type is bool and
				// throws for any other type, so only boolean switches may omit a value.
				return BasicUtility.SetDeepProperty(
					this,
					nameAndValue,
					type =>
					{
						if (type == typeof(bool)) return true;
						throw new Exception(string.Format("オプション {0} は値を指定する必要があります。", nameAndValue));
					});
			}
			else
			{
				if (ParseOptionArg(nameAndValue)) return true;
			}
			return BasicUtility.SetDeepProperty(this, arg.Substring(1));
		}
		protected virtual bool ParseOptionArg(string value)
		{
			return false;
		}
		protected virtual bool ParsePathArg(string value)
		{
			return false;
		}
		protected virtual void OnParseCompleted()
		{
		}
		#endregion
	}
}
