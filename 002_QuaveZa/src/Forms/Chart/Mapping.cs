using System;
using QuaveZa.Forms;
using QuaveZa;
using QuaveZa.Drawing;

namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// 1次線形写像を定義します
	/// <code>
	/// 座標マッピングの定義式は以下です
	/// f(x) = scale * x + offset
	/// </code>
	/// </summary>
	/// <remarks>ゼロベクトルは定義できません、コンストラクタで軸の長さが0の場合、ArgumentOutOfRangeException発生させます</remarks>
	public struct Mapping
	{
		/// <summary>
		/// 座標範囲から座標マッピングを初期化します
		/// </summary>
		/// <param name="src">マッピング前の座標軸の範囲(AxisDataContainer.Mappingであることに注意)</param>
		/// <param name="dest">マッピング後の座標軸の範囲(主にDrawingControl.ViewPortのAxisDataContainer.Mapping)</param>
		/// <exception cref="System.ArgumentOutOfRangeException">src か dest つまりはどちらかの座標の長さが0</exception>
		public Mapping( FloatRange src, FloatRange dest )
		{
			// A zero-length range would give a zero or infinite scale, so both are rejected.
			if( src.Length == 0 ) throw new ArgumentOutOfRangeException( "src" );
			if( dest.Length == 0 ) throw new ArgumentOutOfRangeException( "dest" );
			// Maps src.Begin to dest.Begin; for src [0,10] and dest [100,300] scale is 20 and
			// offset 100, so 5 maps to 200.
			scale = dest.Length / src.Length;
			offset = dest.Begin - src.Begin * scale;
		}

		/// <summary>
		/// Scale と Offset が独立して設定される座標マッピングを初期化、軸の長さが0の場合でも処理
		/// が可能です。
		/// このコンストラクタを使用する場合は自分でマッピングと単位スケールの値を管理してください
		/// </summary>
		/// <param name="scale">スケール、</param>
		/// <param name="offset">オフセット</param>
		public Mapping( double scale, double offset )
		{
			// No check here, so a scale of 0 makes ToSrc divide by zero.
			this.scale = scale;
			this.offset = offset;
		}

		/// <summary>
		/// マッピングを行います
		/// </summary>
		/// <param name="value">マッピング前の値</param>
		/// <returns>マッピングされた値</returns>
		public double ToDest( double value ) { return value * scale + offset; }
		/// <summary>
		/// 逆行列を用いてマッピングを行います
		/// </summary>
		/// <param name="value">マッピングされた値</param>
		/// <returns>マッピング前の値</returns>
		public double ToSrc( double value ) { return ( value - offset ) / scale; }

		/// <summary>
		/// マッピングを行います
		/// </summary>
		/// <param name="value">マッピング前の値</param>
		/// <returns>マッピングされた値</returns>
		public float ToDest( float value ) { return (float)( value * scale + offset ); }
		/// <summary>
		/// 逆行列を用いてマッピングを行います
		/// </summary>
		/// <param name="value">マッピングされた値</param>
		/// <returns>マッピング前の値</returns>
		public float ToSrc( float value ) { return (float)( ( value - offset ) / scale ); }

		/// <summary>
		/// マッピングを行います
		/// </summary>
		/// <param name="value">マッピング前の値</param>
		/// <returns>マッピングされた値</returns>
		public DoubleRange ToDest( DoubleRange value ) { return new DoubleRange( ToDest( value.Begin ), value.Length * scale ); }
		/// <summary>
		/// 逆行列を用いてマッピングを行います
		/// </summary>
		/// <param name="value">マッピングされた値</param>
		/// <returns>マッピング前の値</returns>
		public DoubleRange ToSrc( DoubleRange value ) { return new DoubleRange( ToSrc( value.Begin ), value.Length / scale ); }

		/// <summary>
		/// マッピングを行います
		/// </summary>
		/// <param name="value">マッピング前の値</param>
		/// <returns>マッピングされた値</returns>
		public FloatRange ToDest( FloatRange value ) { return new FloatRange( ToDest( value.Begin ), (float)( value.Length * scale ) ); }
		/// <summary>
		/// 逆行列を用いてマッピングを行います
		/// </summary>
		/// <param name="value">マッピングされた値</param>
		/// <returns>マッピング前の値</returns>
		public FloatRange ToSrc( FloatRange value ) { return new FloatRange( ToSrc( value.Begin ), (float)( value.Length / scale ) ); }

		/// <summary>
		/// 座標マッピングのスケール
		/// </summary>
		public double Scale { get { return scale; } }
		/// <summary>
		/// 座標マッピングのオフセット
		/// </summary>
		public double Offset { get { return offset; } }

		private readonly double scale;
		private readonly double offset;
	}
}
