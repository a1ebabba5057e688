using System.Drawing;

namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// グラフの点の形状を表示するためのインターフェイスです。
	/// この点では、変換後の座標を指します。
	/// <para>一度だけ<see cref="Draw"/>関数を、同じサイズで複数回によばれる<see cref="UISize"/>関数を複数回呼ばれます。</para>
	/// <para>この機能を使わない場合は、<see cref="UISize"/>は0を返し、<see cref="Draw"/>は何もしないように動作させてください。</para>
	/// </summary>
	public interface IGraphPointShape
	{
		/// <summary>
		/// グラフの点の描画を生成して渡します。
		/// </summary>
		/// <param name="position"><see cref="GraphView.PointShapePosition"/> で指定した点の座標。</param>
		void Draw( PointF position );

		/// <summary>
		/// グラフの点の中心から左右・上下どちらかの一番離れている点までの距離を返します。
		/// </summary>
		float UISize { get; }
	}
}
