using System.Drawing;

using QuaveZa.Drawing;

namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// 拡大・縮小可能なグラフ部にデータをどのように描くかを指定するインターフェイスです。
	/// </summary>
	public interface IGraph : IViewSource
	{
		/// <summary>
		/// グラフを描画します。
		/// </summary>
		/// <param name="g">実際に描画を行うGraphics。</param>
		/// <param name="drawBounds">描画対象領域。</param>
		/// <param name="coordinate">論理座標と物理座標のマッピングオブジェクト。</param>
		void Draw( Graphics g, Rectangle drawBounds, Mapping2D coordinate );
	}
}
