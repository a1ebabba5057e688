using System.Drawing;
using QuaveZa.Drawing;

namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// 軸（縦，横にそれぞれ２つ）の表示形式を規定するインターフェイスです。
	/// グラフ，数値の２種類の表示があります。
	/// </summary>
	public interface IAxisLayout
	{
		/// <summary>
		/// 軸（目盛り部分）を描画します。
		/// </summary>
		/// <param name="g">描画対象のGraphics</param>
		/// <param name="bounds">描画領域</param>
		void DrawAxis( Graphics g, Rectangle bounds );

		/// <summary>
		/// グラフの下限線などの描画を行います。
		/// </summary>
		/// <param name="g">描画対象のGraphics</param>
		/// <param name="bounds">グラフ描画領域</param>
		void DrawGraph( Graphics g, Rectangle bounds );
	}

	/// <summary>
	/// <see cref="IAxisLayout" />を生成するインターフェイスです。
	/// </summary>
	public interface IAxisLayoutFactory
	{
		/// <summary>
		/// X軸の<see cref="IAxisLayout"/>を作成して返します。
		/// 大きさを計算する際に使います。
		/// </summary>
		IAxisLayout GetXLayout( Graphics g, Font font, Mapping mapping );
		/// <summary>
		/// Y軸の<see cref="IAxisLayout"/>を作成して返します。
		/// 大きさを計算する際に使います。
		/// </summary>
		IAxisLayout GetYLayout( Graphics g, Font font, Mapping mapping );

		/// <summary>
		/// Y軸の最小横幅を返します。
		/// </summary>
		int GetYMinWidth( Graphics g, Font font );
		/// <summary>
		/// X軸の最小高さを返します。
		/// </summary>
		int GetXMinHeight( Graphics g, Font font );
	}
}
