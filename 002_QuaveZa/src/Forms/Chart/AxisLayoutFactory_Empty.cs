using System.Drawing;

namespace QuaveZa.Forms.Chart
{
	/// <summary>なにも表示しない AxisLayoutFactory です。</summary>
	public class AxisLayoutFactory_Empty : IAxisLayoutFactory
	{
		/// <summary>
		/// Private so that the shared Instance is the only one.
		/// </summary>
		private AxisLayoutFactory_Empty() { }

		/// <summary>インスタンスを取得します。</summary>
		public static readonly IAxisLayoutFactory Instance = new AxisLayoutFactory_Empty();

		/// <summary>与えられた条件に対応するX軸表示領域の表示クラスを取得します。</summary>
		/// <param name="g">表示処理を表す Graphics インスタンス</param>
		/// <param name="font">目盛りや軸の名前に使用する Font</param>
		/// <param name="mapping">X軸の表示原点と表示単位</param>
		/// <returns>目盛りや軸の名前を表示する処理を表す IAxisLayout インスタンス</returns>
		public IAxisLayout GetXLayout( Graphics g, Font font, Mapping mapping )
		{ return ScaleAreaLayout_Empty.Instance; }

		/// <summary>与えられた条件に対応するY軸表示領域の表示クラスを取得します。</summary>
		/// <param name="g">表示処理を表す Graphics インスタンス</param>
		/// <param name="font">目盛りや軸の名前に使用する Font</param>
		/// <param name="mapping">Y軸の表示原点と表示単位</param>
		/// <returns>目盛りや軸の名前を表示する処理を表す IAxisLayout インスタンス</returns>
		public IAxisLayout GetYLayout( Graphics g, Font font, Mapping mapping )
		{ return ScaleAreaLayout_Empty.Instance; }

		/// <summary>指定した条件でこのクラスの Y 軸領域が必要とする右側の最小幅を取得します。</summary>
		/// <param name="g">表示処理を表す Graphics インスタンス</param>
		/// <param name="font">目盛りや軸の名前に使用する Font</param>
		/// <returns>必要な最小幅(ピクセル)</returns>
		public int GetYMinWidth( Graphics g, Font font )
		{
			// Zero reserves no space for the axis, since nothing is drawn.
			return 0;
		}

		/// <summary>指定した条件でこのクラスの X 軸領域が必要とする下側の最小高さを取得します。</summary>
		/// <param name="g">表示処理を表す Graphics インスタンス</param>
		/// <param name="font">目盛りや軸の名前に使用する Font</param>
		/// <returns>必要な最小高さ(ピクセル)</returns>
		public int GetXMinHeight( Graphics g, Font font )
		{
			return 0;
		}

	}
}
