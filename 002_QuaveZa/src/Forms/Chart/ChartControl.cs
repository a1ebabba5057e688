/*
 * A scrollable chart. A graph control in the content area draws the chart's graphs, and X and Y
 * axis strips in the bottom and left margins draw scale marks through an IAxisLayoutFactory. Each
 * axis has an AxisSetting wrapping a one-dimensional ControlViewPort. The two are combined into a
 * ControlViewPort2D, whose mapping drives both the cached chart layout and the axis strips. Events
 * keep the parts in step. Chart bounds feed each axis' full range unless it is fixed, and
 * graph-area resizes set the view size. Viewport changes move the scroll origin and repaint, and
 * scrolling writes the origin back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using QuaveZa.Drawing;

namespace QuaveZa.Forms.Chart
{
    /// <summary>
    /// 折れ線グラフ等を表示することができるコントロールです。
    /// </summary>
    /// <remarks>
    /// 座標情報を表示する X 軸、Y 軸を持ちます。
    /// ControlViewPort2D の Region プロパティからグラフの表示座標を取得できます。
    /// </remarks>
    public class ChartControl : ScrollablePanel
    {
        #region メンバ変数

        private GraphControl mainControl;
        /// <summary>
        /// Holds the graphs. Its Invalidated and BoundsChanged events are wired in the constructor.
        /// </summary>
        private Chart chart = new Chart();
        /// <summary>
        /// Cached chart layout for the current mapping. viewPort_MappingChanged clears it, and
        /// GetChartLayout rebuilds it on the next paint.
        /// </summary>
        private Chart.Layout layout;
        private AxisSetting xAxisSetting;
        private AxisSetting yAxisSetting;
        /// <summary>
        /// Combines the X and Y axis viewports. Its mapping is used for the chart layout, and its
        /// control size and origin drive scrolling.
        /// </summary>
        private ControlViewPort2D viewPort;

        #endregion

        #region 封入クラス GraphControl

        /// <summary>
        /// Content area of the panel. It draws the chart through LogicalPaint, so drawing happens
        /// in scrolled, logical coordinates.
        /// </summary>
        private class GraphControl : ScrollablePanelClient
        {
            ChartControl owner;

            public GraphControl(ChartControl owner)
            {
                this.owner = owner;

                this.LogicalPaint += new PaintEventHandler(MainViewControl_LogicalPaint);
            }

            protected override void OnCreateControl()
            {
                // Double-buffered user painting is switched on once the control is created.
                this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                    | ControlStyles.UserPaint, true);

                base.OnCreateControl();
            }

            void MainViewControl_LogicalPaint(object sender, PaintEventArgs e)
            {
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                FillBackground(e, this.BackColor);
                // The clip rectangle arrives already shifted into logical coordinates by
                // ScrollablePanelClient.
                owner.GetChartLayout().Draw(e.Graphics, e.ClipRectangle);
            }
        }

        #endregion

        #region 封入クラス AxisSetting

        /// <summary>
        /// ExpandableObjectConverter lets the designer's property grid expand XAxis and YAxis into
        /// their members.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public interface IAxisSetting
        {
            bool Visible { get; set; }

            FloatRange? FullRange { get; set; }

            FloatRange ViewRange { get; set; }

            float ViewSize { get; set; }

            bool Reverse { get; set; }

            ExpandMode ExpandMode { get; set; }

            Color BackColor { get; set; }

            Font Font { get; set; }

            IAxisLayoutFactory AxisLayoutFactory { get; set; }
        }

        /// <summary>
        /// レイアウトされるグラフの X 軸/Y 軸の詳細を設定できるクラスです。
        /// 設定できるのは、表示位置の計算方法です、
        /// 例えば、軸の方向を反転して表示するかどうか、最大表示幅などです。
        /// マウスで軸を移動する場合に軸の最大位置/最小位置なども設定できます。
        /// </summary>
        private class AxisSetting : IAxisSetting
        {
            ScrollablePanel.IMarginControl margin;
            AxisViewControl view;
            /// <summary>
            /// One-dimensional viewport for this axis. The constructor passes the X and Y instances
            /// into the ControlViewPort2D.
            /// </summary>
            ControlViewPort viewPort = new ControlViewPort();
            Font font = SystemFonts.DefaultFont;
            Color backColor = SystemColors.ControlLight;
            /// <summary>
            /// グラフの X 軸/Y 軸の範囲から fullRange の値を自動設定する場合は true です。
            /// </summary>
            bool autoFullRange = true;
            /// <summary>
            /// Latest range taken from the chart's bounds. It is kept so that FullRange can fall
            /// back to it when set back to null.
            /// </summary>
            FloatRange graphRange;
            /// <summary>
            /// X 軸の場合は true です。Y 軸の場合は false です。
            /// </summary>
            bool isX;

            /// <summary>
            /// The view starts with the viewport's mapping and is kept in step through
            /// MappingChanged.
            /// </summary>
            public AxisSetting(ScrollablePanel.IMarginControl margin, AxisViewControl view, bool isX)
            {
                this.margin = margin;
                this.view = view;
                this.isX = isX;

                view.BackColor = backColor;
                view.Mapping = viewPort.Mapping;
                viewPort.MappingChanged += new EventHandler(viewPort_MappingChanged);

                // Y starts reversed and X does not. ShouldSerializeReverse treats exactly this as
                // the default.
                this.Reverse = !isX;
            }

            /// <summary>
            /// true の場合、レイアウトを表示します。false の場合非表示にします。
            /// </summary>
            /// <value>
            /// true の場合、レイアウトを表示します。false の場合非表示にします。
            /// 既定値は true です。
            /// </value>
            [DefaultValue(true)]
            public bool Visible
            {
                get { return margin.Visible; }
                set { margin.Visible = value; }
            }

            /// <summary>
            /// 全表示の場合の表示範囲を設定/取得します。
            /// </summary>
            /// <value>
            /// 全表示（コントロールのクライアント領域全体に表示）する場合の表示範囲。
            /// ただし null が設定された場合、X 軸/Y 軸の全範囲が設定された値と見なされます。
            /// （自動的に設定されます。）<br/>
            /// この既定値は null です。
            /// </value>
            public FloatRange? FullRange
            {
                get {
                    // Returns null while the range is automatic, even though the viewport then
                    // holds graphRange.
                    return this.autoFullRange ? null : (FloatRange?)viewPort.FullRange;
                }
                set {
                    // Null switches back to automatic and restores the latest graph range. A value
                    // fixes the range, and SetGraphRange stops overwriting it.
                    this.autoFullRange = !value.HasValue;

                    if (this.autoFullRange) {
                        viewPort.FullRange = this.graphRange;
                    }
                    else {
                        viewPort.FullRange = value.Value;
                    }
                }
            }

            /// <summary>
            /// コントロール領域に表示される X 軸/Y 軸の表示範囲を設定/取得します。
            /// </summary>
            /// <value>
            /// コントロール領域に表示される X 軸/Y 軸の表示範囲。
            /// </value>
            [Browsable(false)]
            public FloatRange ViewRange
            {
                get { return viewPort.ViewRange; }
                set { viewPort.ViewRange = value; }
            }

            /// <summary>
            /// 表示範囲のサイズを指定します。
            /// </summary>
            /// <value>
            /// 現在の FullRange に対したサイズ指定。
            /// </value>
            [Browsable(false)]
            public float ViewSize
            {
                get { return viewPort.ViewSize; }
                set { viewPort.ViewSize = value; }
            }

            /// <summary>
            /// X 軸/Y 軸の表示を反転するかを設定/取得します。
            /// </summary>
            /// <value>
            /// X 軸/Y 軸の表示を反転するかを設定/取得します。
            /// </value>
            public bool Reverse
            {
                get { return viewPort.Reverse; }
                set { viewPort.Reverse = value; }
            }

            /// <summary>
            /// X 軸/Y 軸を表示する時に表示範囲以上に広げて表示するモードを設定/取得します。
            /// </summary>
            /// <value>
            /// 膨張モードです。
            /// </value>
            [DefaultValue(ExpandMode.FixBegin)]
            public ExpandMode ExpandMode
            {
                get { return viewPort.ExpandMode; }
                set { viewPort.ExpandMode = value; }
            }

            /// <summary>
            /// X 軸/Y 軸を表示する時のバックグラウンド色。
            /// </summary>
            /// <value>
            /// X 軸/Y 軸を表示する時のバックグラウンド色です。
            /// 既定値は SystemColors.ControlLight です。
            /// </value>
            public Color BackColor
            {
                get { return this.backColor; }
                set 
                { 
                    this.backColor = value;
                    this.view.BackColor = value;
                    view.Invalidate();
                }
            }

            /// <summary>
            /// X 軸/Y 軸を表示する時のフォントを取得/設定します。
            /// </summary>
            /// <value>
            /// X 軸/Y 軸を表示する時のフォントを取得/設定します。
            /// 既定値は SystemFonts.DefaultFont です。
            /// </value>
            public Font Font
            {
                get { return this.font; }
                set 
                {
                    // Setting the view's font also drops its cached layout through OnFontChanged.
                    // The margin is resized because the label sizes depend on the font.
                    this.font = value;
                    view.Font = value;
                    this.UpdateMarginSize();
                }
            }

            /// <summary>
            /// X 軸/Y 軸の状態を計算する IAxisLayoutFactory を取得/設定します。
            /// </summary>
            /// <value>
            /// X 軸/Y 軸の状態を計算する IAxisLayoutFactory を取得/設定します。
            /// 既定値は null です。
            /// </value>
            [Browsable(false)]
            public IAxisLayoutFactory AxisLayoutFactory
            {
                get { return view.AxisLayoutFactory; }
                set
                {
                    view.AxisLayoutFactory = value;
                    // The minimum margin size depends on the factory's text and overrun sizes.
                    // GetMaringControlSize calls into the factory, so the size is only updated
                    // while one is set.
                    this.UpdateMarginSize();
                }
            }

            /// <summary>
            /// X 軸/Y 軸の表示範囲を計算するのに使う ControlViewPort を取得します。
            /// </summary>
            /// <value>
            /// X 軸/Y 軸の表示範囲を計算するのに使う ControlViewPort です。
            /// </value>
            [Browsable(false)]
            public ControlViewPort ViewPort
            {
                get { return viewPort; }
            }

            /// <summary>
            /// Called when the chart's bounds change. The viewport follows only while FullRange is
            /// automatic.
            /// </summary>
            public void SetGraphRange(FloatRange value)
            {
                this.graphRange = value;

                if (this.autoFullRange) {
                    viewPort.FullRange = value;
                }
            }

            void UpdateMarginSize()
            {
                // Sets margin.Size to the X strip's minimum height or the Y strip's minimum width,
                // depending on the view subclass. Nothing changes while no factory is set.
                if (view.AxisLayoutFactory != null) {
                    margin.Size = view.GetMaringControlSize();
                }
            }

            void viewPort_MappingChanged(object sender, EventArgs e)
            {
                // Reassigning drops the view's cached layout, which holds the mapping it was built
                // with, and repaints the strip.
                view.Mapping = viewPort.Mapping;
            }

            /// <summary>
            /// Designer serialization hook. It returns true only when Reverse differs from its
            /// default, which is !isX.
            /// </summary>
            bool ShouldSerializeReverse()
            {
                return !(this.Reverse == !this.isX);
            }

            bool ShouldSerializeBackColor()
            {
                return (this.backColor != SystemColors.ControlLight);
            }

            bool ShouldSerializeFont()
            {
                return (!this.font.Equals(SystemFonts.DefaultFont));
            }
        }

        #endregion

        #region 封入クラス AxisViewControl

        /// <summary>
        /// Base for the axis strips. It builds an IAxisLayout from the factory on first use and
        /// drops it whenever the factory, mapping or font changes, since the layout captures all
        /// three.
        /// </summary>
        private abstract class AxisViewControl : ScrollablePanelClient
        {
            Mapping mapping;
            IAxisLayoutFactory axisLayoutFactory;
            IAxisLayout axisLayout;

            protected abstract int GetMaringControlSizeAs(Graphics g);

            protected abstract IAxisLayout CreateAxisLayout(Graphics g);

            public IAxisLayoutFactory AxisLayoutFactory
            {
                get { return this.axisLayoutFactory; }
                set { this.axisLayoutFactory = value; this.axisLayout = null; this.Invalidate(); }
            }

            public IAxisLayout AxisLayout
            {
                get
                {
                    // Returns null while no factory is set. The paint handlers skip drawing the
                    // axis in that case.
                    if (this.axisLayout == null && this.axisLayoutFactory != null) {
                        // A temporary Graphics is needed because building a layout measures text.
                        // It is disposed once the layout exists.
                        using (var g = CreateGraphics()) {
                            this.axisLayout = CreateAxisLayout(g);
                        }
                    }

                    return this.axisLayout;
                }
            }

            public Mapping Mapping
            {
                get { return this.mapping; }
                set { this.mapping = value; this.axisLayout = null; this.Invalidate(); }
            }

            public int GetMaringControlSize()
            {
                // Needs a factory. UpdateMarginSize checks for one before calling this.
                using (var g = CreateGraphics()) {
                    return GetMaringControlSizeAs(g);
                }
            }

            protected override void OnCreateControl()
            {
                this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                    | ControlStyles.UserPaint, true);

                base.OnCreateControl();
            }

            protected override void OnFontChanged(EventArgs e)
            {
                // The cached layout was measured with the old font, so it is rebuilt on the next paint.
                this.axisLayout = null;
                base.OnFontChanged(e);
            }
        }

        #endregion

        #region 封入クラス XAxisViewControl

        private class XAxisViewControl : AxisViewControl
        {
            ChartControl owner;

            public XAxisViewControl(ChartControl owner)
            {
                this.owner = owner;

                this.LogicalPaint += new PaintEventHandler(XScaleViewControl_LogicalPaint);
            }

            void XScaleViewControl_LogicalPaint(object sender, PaintEventArgs e)
            {
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                FillBackground(e, this.BackColor);

                // Only the horizontal part of the clip is kept. The vertical part spans the whole
                // strip, so ticks and labels are placed from its top even when only a slice is
                // repainted.
                var bounds = e.ClipRectangle;
                bounds.Y = 0;
                bounds.Height = this.ClientSize.Height;

                if (AxisLayout != null) {
                    AxisLayout.DrawAxis(e.Graphics, bounds);
                }
            }

            protected override int GetMaringControlSizeAs(Graphics g)
            {
                return this.AxisLayoutFactory.GetXMinHeight(g, this.Font);
            }

            protected override IAxisLayout CreateAxisLayout(Graphics g)
            {
                return this.AxisLayoutFactory.GetXLayout(g, this.Font, this.Mapping);
            }
        }

        #endregion

        #region 封入クラス YAxisViewControl

        private class YAxisViewControl : AxisViewControl
        {
            ChartControl owner;

            public YAxisViewControl(ChartControl owner)
            {
                this.owner = owner;

                this.LogicalPaint += new PaintEventHandler(YScaleViewControl_LogicalPaint);
            }

            void YScaleViewControl_LogicalPaint(object sender, PaintEventArgs e)
            {
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                FillBackground(e, this.BackColor);

                // The horizontal part spans the whole strip, so labels are right-aligned against
                // its right edge whatever part is repainted.
                var bounds = e.ClipRectangle;
                bounds.X = 0;
                bounds.Width = this.ClientSize.Width;

                if (AxisLayout != null) {
                    AxisLayout.DrawAxis(e.Graphics, bounds);
                }
            }

            protected override int GetMaringControlSizeAs(Graphics g)
            {
                return this.AxisLayoutFactory.GetYMinWidth(g, this.Font);
            }

            protected override IAxisLayout CreateAxisLayout(Graphics g)
            {
                return this.AxisLayoutFactory.GetYLayout(g, this.Font, this.Mapping);
            }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 新しいインスタンスを構築します。
        /// </summary>
        public ChartControl()
        {
            // The Y strip goes into the left margin and the X strip into the bottom margin, each
            // wrapped by an AxisSetting.
            mainControl = new GraphControl(this);
            var xAxisViewControl = new XAxisViewControl(this);
            var yAxisViewControl = new YAxisViewControl(this);

            xAxisSetting = new AxisSetting(this.BottomMargin, xAxisViewControl, true);
            yAxisSetting = new AxisSetting(this.LeftMargin, yAxisViewControl, false);

            // Receives the same ControlViewPort objects that the axis settings read and write.
            viewPort = new ControlViewPort2D(this.xAxisSetting.ViewPort, this.yAxisSetting.ViewPort);

            this.ContentsControl = mainControl;

            this.LeftMargin.Control = yAxisViewControl;
            this.LeftMargin.Visible = true;

            this.BottomMargin.Control = xAxisViewControl;
            this.BottomMargin.Visible = true;

            this.HScrollMode = ScrollMode.Auto;
            this.VScrollMode = ScrollMode.Auto;
            this.ViewOrigin = viewPort.ControlViewOrigin;

            // Viewport events update the scroll origin, the logical area and the repaint. Chart
            // events update the axis ranges or repaint. Scrolling and graph-area resizes feed back
            // into the viewport.
            viewPort.MappingChanged += new EventHandler(viewPort_MappingChanged);
            viewPort.ControlFullSizeChanged += new EventHandler(viewPort_ControlFullSizeChanged);
            viewPort.ControlViewOriginChanged += new EventHandler(viewPort_ControlViewOriginChanged);
            this.chart.Invalidated += new EventHandler(chart_Invalidated);
            this.chart.BoundsChanged += new EventHandler(chart_BoundsChanged);
            this.ViewOriginChanged += new EventHandler(ChartControl_ViewOriginChanged);
            mainControl.Resize += new EventHandler(mainControl_Resize);

            // Set through the property, so the graph area is also invalidated with the initial
            // colour.
            this.GraphBackColor = SystemColors.Window;
        }

        #endregion

        #region GraphBackColor プロパティ

        /// <summary>
        /// グラフ領域（X 軸/Y 軸を除く全体の領域）のバックグラウンド色を設定/取得します。
        /// </summary>
        /// <value>
        /// グラフ領域（X 軸/Y 軸を除く全体の領域）のバックグラウンド色。
        /// 既定値は SystemColors.Window です。
        /// </value>
        public Color GraphBackColor
        {
            get { return this.mainControl.BackColor; }
            set
            {
                this.mainControl.BackColor = value;
                // Invalidate(true) also repaints the child controls of the graph area.
                this.mainControl.Invalidate(true);
            }
        }

        bool ShouldSerializeGraphBackColor()
        {
            return (this.mainControl.BackColor != SystemColors.Window);
        }

        #endregion

        #region XAxis プロパティ

        /// <summary>
        /// グラフの X 軸の詳細を設定できる IAxisSetting を取得します。
        /// </summary>
        /// <value>
        /// グラフの X 軸の詳細を設定できる IAxisSetting です。
        /// </value>
        public IAxisSetting XAxis
        {
            // Exposed as IAxisSetting, so callers cannot reach the axis viewport or SetGraphRange.
            get { return this.xAxisSetting; }
        }
        #endregion

        #region YAxis プロパティ

        /// <summary>
        /// グラフの Y 軸の詳細を設定できる IAxisSetting を取得します。
        /// </summary>
        /// <value>
        /// グラフの Y 軸の詳細を設定できる IAxisSetting です。
        /// </value>
        public IAxisSetting YAxis
        {
            get { return this.yAxisSetting; }
        }

        #endregion

        #region Graphs プロパティ

        /// <summary>
        /// グラフに表示するオブジェクトの配列を設定/取得します。
        /// </summary>
        /// <value>
        /// グラフに表示するオブジェクトの配列。
        /// </value>
        [Browsable(false)]
        public IList<IGraph> Graphs
        {
            get { return this.chart.Graphs; }
        }

        #endregion

        #region オーバーライドメソッド

        /// <summary>
        /// コントロールが子コントロールに関係なくフォーカスを受け取れる必要がある場合に true に設定します。
        /// この場合は、mainControl を入力フォーカスをに設定します。
        /// </summary>
        protected override void QuerySetFocus()
        {
            // Focus is redirected from the panel to the graph area.
            mainControl.Focus();
        }

        /// <summary>
        /// 指定したサイズのクライアント領域に対しての論理領域 (viewPort.ControlFullSizeによる論理領域) を計算します。
        /// </summary>
        /// <param name="size">
        /// クライアント領域のサイズです。
        /// </param>
        /// <returns>
        /// 指定したサイズのクライアント領域に対しての論理領域 (viewPort.ControlFullSizeによる論理領域) です。
        /// </returns>
        protected override Rectangle ViewSizeToLogicalRect(Size size)
        {
            // The scrollable logical area starts at (0, 0) and has the viewport's full control
            // size for the given client size.
            return new Rectangle(new Point(0, 0), viewPort.GetControlFullSize(size));
        }

        /// <summary>
        /// 指定したサイズの変化に対しての viewOriginOld を変更した viewOriginNew を計算します。
        /// </summary>
        /// <param name="size">
        /// クライアント領域のサイズです。
        /// </param>
        /// <param name="viewOriginOld">
        /// 変更前の ViewOriginプロパティです。
        /// </param>
        /// <returns>
        /// viewOriginOld を変更した viewOriginNew を計算します。
        /// </returns>
        protected override Point ViewSizeToViewOrigin(Size size, Point viewOriginOld)
        {
            return viewPort.GetControlViewOrigin(size, viewOriginOld);
        }
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// コントロールの表示原点 ViewOrigin の値が変更されると発生します。
        /// </summary>
        void ChartControl_ViewOriginChanged(object sender, EventArgs e)
        {
            // This handler and viewPort_ControlViewOriginChanged copy the origin in opposite
            // directions, keeping the panel's scroll origin and the viewport's origin equal.
            viewPort.ControlViewOrigin = this.ViewOrigin;
        }

        /// <summary>
        /// コントロールのクライアント領域に対するグラフの表示範囲 (ViewPort.Mapping) が変更されると発生します。
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:ローカライズ可能なパラメーターをリテラルとして渡さないでください", MessageId = "System.Windows.Forms.ScrollableControl.set_AutoScrollPosition(System.Drawing.Point)")]
        void viewPort_MappingChanged(object sender, EventArgs e)
        {
            // The cached layout was built with the old mapping, so it is dropped before the graph
            // area repaints.
            this.layout = null;

            this.ViewOrigin = viewPort.ControlViewOrigin;
            mainControl.Invalidate();
        }

        /// <summary>
        /// コントロールのクライアント領域に表示されるグラフの全領域 (ViewPort.ControlFullSize) が変更されると発生します。
        /// </summary>
        void viewPort_ControlFullSizeChanged(object sender, EventArgs e)
        {
            // A new full size changes the scrollable area, which is recomputed through
            // ViewSizeToLogicalRect.
            this.UpdateLogicalArea();
        }

        /// <summary>
        /// コントロールクライアント領域の左上からグラフの全領域 (ViewPort.ControlFullSize) への表示位置 (ViewPort.ControlViewOrigin) が変更されると発生します。
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:ローカライズ可能なパラメーターをリテラルとして渡さないでください", MessageId = "System.Windows.Forms.ScrollableControl.set_AutoScrollPosition(System.Drawing.Point)")]
        void viewPort_ControlViewOriginChanged(object sender, EventArgs e)
        {
            this.ViewOrigin = this.viewPort.ControlViewOrigin;
        }

        /// <summary>
        /// graphs変数の値が変更されると発生します。
        /// </summary>
        void chart_Invalidated(object sender, EventArgs e)
        {
            // Invalidate(true) repaints the graph area and the axis strips together.
            Invalidate(true);
        }

        void chart_BoundsChanged(object sender, EventArgs e)
        {
            // Each axis takes its own coordinate and extent from the chart bounds. An axis with a
            // fixed FullRange keeps that range.
            RectangleF bounds = chart.Bounds;

            this.xAxisSetting.SetGraphRange(new FloatRange(bounds.X, bounds.Width));
            this.yAxisSetting.SetGraphRange(new FloatRange(bounds.Y, bounds.Height));
        }

        /// <summary>
        /// コントロールのクライアントサイズ (Control.ClientSize) が変更されると発生します。
        /// </summary>
        void mainControl_Resize(object sender, EventArgs e)
        {
            // The view size is the graph area's client size, which excludes the axis margins.
            var size = mainControl.ClientSize;

            //空の時に最大値にならないよう、サイズが無効な場合は処理しない。
            if(GeometryAlgorithm.IsEmpty(size))
            {
                return;
            }

            viewPort.ControlViewSize = size;
        }
        #endregion

        #region private メソッド

        private Chart.Layout GetChartLayout()
        {
            // Built on the first paint after each mapping change and reused until the next one.
            if (layout == null) {
                layout = chart.GetLayout(viewPort.Mapping);
            }
            return layout;
        }

        private static void FillBackground(PaintEventArgs e, Color color)
        {
            // The brush is disposed after each fill, and only the clip rectangle is filled.
            using (var brush = new SolidBrush(color)) {
                e.Graphics.FillRectangle(brush, e.ClipRectangle);
            }
        }
        #endregion
    }
}
