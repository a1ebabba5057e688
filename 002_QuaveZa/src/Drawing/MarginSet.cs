using System.Drawing;

namespace QuaveZa.Drawing
{
	/// <summary>
	/// 矩形の各辺がどれだけ余白があるかを表現する構造体です。
	/// 負数はあまり意味がありません。
	/// 1なら1ピクセル分外側を表し、-1なら内側を表します。
	/// </summary>
	public struct MarginSet
	{
		/// <summary>
		/// 左への広がりを表現します。
		/// </summary>
		public int Left;
		/// <summary>
		/// 上への広がりを表現します。
		/// </summary>
		public int Top;
		/// <summary>
		/// 右への広がりを表現します。
		/// </summary>
		public int Right;
		/// <summary>
		/// 下への広がりを表現します。
		/// </summary>
		public int Bottom;

		/// <summary>
		/// 対象の矩形に これで指定される広がりを適用します。
		/// </summary>
		public Rectangle Apply( Rectangle value )
		{
			// Positive values grow the rectangle outward. Example: (10,10)-(20,20) with all sides
			// 1 gives (9,9)-(21,21). Negative values shrink it, and the result is not checked for
			// inverted edges.
			return Rectangle.FromLTRB( value.Left - this.Left, value.Top - this.Top, value.Right + this.Right, value.Bottom + this.Bottom );
		}

		/// <summary>
		/// どの値も0未満でないかを返します。
		/// </summary>
		public bool IsValid { get { return 0 <= this.Left && 0 <= this.Top && 0 <= this.Right && 0 <= this.Bottom; } }

		/// <summary>
		/// 初期化を行うコンストラクタです。
		/// </summary>
		public MarginSet( int left, int top, int right, int bottom ) { this.Left = left; this.Top = top; this.Right = right; this.Bottom = bottom; }

		#region オペレータ
		/// <summary>
		/// 2つのMarginSet値を足し合わせる。
		/// 矩形に両方の結果を適用した時の合計となる。
		/// </summary>
		public static MarginSet operator +( MarginSet l, MarginSet r ) { return new MarginSet( l.Left + r.Left, l.Top + r.Top, l.Right + r.Right, l.Bottom + r.Bottom ); }
		/// <summary>
		/// 2つのMarginSet値を減らす。
		/// なので、マージン値が得られる。
		/// </summary>
		public static MarginSet operator -( MarginSet l, MarginSet r ) { return new MarginSet( l.Left - r.Left, l.Top - r.Top, l.Right - r.Right, l.Bottom - r.Bottom ); }
		/// <summary>
		/// 各値の 符号を反転させる。
		/// </summary>
		public static MarginSet operator -( MarginSet value ) { return new MarginSet( -value.Left, -value.Top, -value.Right, -value.Bottom ); }
		/// <summary>
		/// 各値の r 倍広げる。
		/// </summary>
		public static MarginSet operator *( MarginSet l, int r ) { return new MarginSet( l.Left * r, l.Top * r, l.Right * r, l.Bottom * r ); }
		/// <summary>
		/// X の r.X 倍、Yの r.Y 倍を広げる。
		/// </summary>
		public static MarginSet operator *( MarginSet l, Point r ) { return new MarginSet( l.Left * r.X, l.Top * r.Y, l.Right * r.X, l.Bottom * r.Y ); }
		/// <summary>
		/// 各値の 1/r 倍広げる。
		/// </summary>
		public static MarginSet operator /( MarginSet l, int r ) { return new MarginSet( l.Left / r, l.Top / r, l.Right / r, l.Bottom / r ); }
		/// <summary>
		/// X の 1/r.X 倍、Yの 1/r.Y 倍を広げる。
		/// </summary>
		public static MarginSet operator /( MarginSet l, Point r ) { return new MarginSet( l.Left / r.X, l.Top / r.Y, l.Right / r.X, l.Bottom / r.Y ); }
		#endregion
	}
}
