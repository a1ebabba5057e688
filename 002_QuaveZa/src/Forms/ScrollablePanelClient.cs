/*
 * Translates painting into logical coordinates. Handlers attached to LogicalPaint draw as if
 * content started at (0, 0), while the control shows the part that starts at ViewOrigin. The Paint
 * subscription exists only while at least one LogicalPaint handler is attached. Each paint
 * temporarily replaces the Graphics transform with a translation by minus ViewOrigin and passes on
 * a clip rectangle shifted by plus ViewOrigin.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QuaveZa.Forms
{
    /// <summary>
    /// ScrollablePanel のクライアント領域に置かれるコントロールです。
    /// 表示するデータに対しての座標を ViewOrigin に設定し、
    /// 座標を使用するには、論理座標による描画をするためのイベントハンドラ LogicalPaint
    /// を追加する必要があり、OnPaint をオーバーライドする等で描画する必要はありません。
    /// </summary>
    public class ScrollablePanelClient : Control
    {
        PaintEventHandler logical_Paint;
        Point viewOrigin = new Point(0, 0);

        /// <summary>
        /// 表示オブジェクトの座標と、コントロール領域の座標を対応付ける ViewOriginを取得/設定します。
        /// </summary>
        /// <value>
        /// 表示オブジェクトの原点座標で、そのまま ScrollablePanel の AutoScrollPosition に設定すると表示座標が取得できます。
        /// 初期値は (0, 0) です。
        /// </value>
        public Point ViewOrigin
        {
            get { return viewOrigin; }
            set
            {
                // An unchanged value returns early, so setting the same origin again does not
                // repaint.
                if (viewOrigin == value) {
                    return;
                }

                viewOrigin = value;

                Invalidate();
            }
        }

        /// <summary>
        /// コントロールのクライアント領域を描画するイベントです。
        /// ViewOrigin で指定される座標を原点とした論理座標による描画が可能です。
        /// 論理座標による描画ではクリッピングは補正されています。
        /// </summary>
        public event PaintEventHandler LogicalPaint
        {
            add
            {
                if (value == null) {
                    return;
                }

                // The Paint handler is attached only when the first logical handler arrives.
                if (logical_Paint == null) {
                    Paint += new PaintEventHandler(ScrollablePanelClient_Paint);
                }

                logical_Paint += value;
            }
            remove
            {
                if (value == null) {
                    return;
                }

                logical_Paint -= value;

                // Removing a newly created delegate for the same method and target detaches the
                // one added earlier. This happens once the last logical handler leaves.
                if (logical_Paint == null) {
                    Paint -= new PaintEventHandler(ScrollablePanelClient_Paint);
                }
            }
        }

        void ScrollablePanelClient_Paint(object sender, PaintEventArgs e)
        {
            // 描画領域をなおして、LogicalPaint で描く
            Matrix origTransform = e.Graphics.Transform;

            // Pure translation by minus ViewOrigin. With ViewOrigin (100, 50), a handler drawing
            // at logical (100, 50) lands on control pixel (0, 0), and a clip at (0, 0) is passed
            // on as (100, 50).
            Matrix transform = new Matrix(
                1f, 0f,
                0f, 1f,
                -viewOrigin.X, -viewOrigin.Y);

            Point location = e.ClipRectangle.Location;
            location.Offset(viewOrigin);

            PaintEventArgs adaptedE = new PaintEventArgs(e.Graphics, new Rectangle(location, e.ClipRectangle.Size));
            // The transform is replaced rather than combined with the existing one, and the saved
            // original is put back after the handlers run.
            e.Graphics.Transform = transform;

            logical_Paint(sender, adaptedE);

            e.Graphics.Transform = origTransform;
        }
    }
}
