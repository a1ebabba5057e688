/*
 * Pairs two one-dimensional ControlViewPort instances, one for X and one for Y, and presents them
 * as a single 2D viewport. Every rectangle, size and point property splits its value into X and Y
 * parts on set and rebuilds it from the two axes on get, so the class keeps no coordinate state of
 * its own. The three events are relayed: each one subscribes to the matching events of both
 * viewports only while it has at least one listener, and forwards a change from either axis with
 * this object as sender.
 */
using System;
using System.Drawing;

namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// 2次元平面の描画領域を担当するクラスである ControlViewPort 2つを持つ便利な拡張
	/// </summary>
	public class ControlViewPort2D
	{
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ControlViewPort2D()
			: this( new ControlViewPort(), new ControlViewPort() )
		{ }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="xViewPort">4分面の X 領域</param>
		/// <param name="yViewPort">4分面の Y 領域</param>
		public ControlViewPort2D( ControlViewPort xViewPort, ControlViewPort yViewPort )
		{
			// Both viewports are required because every property and event accessor dereferences
			// them without further checks.
			if ( xViewPort == null ) throw new ArgumentNullException( "xViewPort" );
			if ( yViewPort == null ) throw new ArgumentNullException( "yViewPort" );
			this.xViewPort = xViewPort;
			this.yViewPort = yViewPort;
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// 2次元平面の X-View-Port を手渡します
		/// </summary>
		public ControlViewPort XViewPort { get { return xViewPort; } }

		/// <summary>
		/// 2次元平面の Y-View-Port を手渡します
		/// </summary>
		public ControlViewPort YViewPort { get { return yViewPort; } }

		/// <summary>
		/// 2軸のフル表示座標範囲の矩形情報
		/// </summary>
		public RectangleF FullBounds
		{
			// X range and Y range become the rectangle's location and size, e.g. X begin 10 length
			// 50 and Y begin -5 length 20 give RectangleF(10, -5, 50, 20).
			get { return ToRectange( xViewPort.FullRange, yViewPort.FullRange ); }
			set
			{
				// The rectangle is split back into one range per axis, with X and Width going to
				// X, and Y and Height going to Y.
				xViewPort.FullRange = ToXRange( value );
				yViewPort.FullRange = ToYRange( value );
			}
		}

		/// <summary>
		/// 2軸の表示座標範囲の矩形情報
		/// </summary>
		public RectangleF ViewBounds
		{
			// Same mapping as FullBounds, applied to the current view ranges instead of the full
			// ranges.
			get { return ToRectange( this.xViewPort.ViewRange, YViewPort.ViewRange ); }
			set
			{
				this.xViewPort.ViewRange = ToXRange( value );
				this.yViewPort.ViewRange = ToYRange( value );
			}
		}

		/// <summary>
		/// 2軸の表示座標範囲のサイズ
		/// </summary>
		public SizeF ViewSize
		{
			get { return new SizeF( this.xViewPort.ViewSize, this.yViewPort.ViewSize ); }
			set
			{
				// Width and Height are sent to their axes independently; nothing here keeps the
				// aspect ratio.
				xViewPort.ViewSize = value.Width;
				yViewPort.ViewSize = value.Height;
			}
		}

		/// <summary>
		/// 2軸の表示座標範囲の原点
		/// </summary>
		public PointF ViewOrigin
		{
			get { return new PointF( this.xViewPort.ViewOrigin, this.yViewPort.ViewOrigin ); }
			set
			{
				this.xViewPort.ViewOrigin = value.X;
				this.yViewPort.ViewOrigin = value.Y;
			}
		}

		/// <summary>
		/// 2軸のマッピングを担当する Mapping 構造体を手渡します
		/// </summary>
		public Mapping2D Mapping { get { return new Mapping2D( xViewPort.Mapping, yViewPort.Mapping ); } }

		/// <summary>
		/// 描画に使われるウィンドウの大きさ
		/// </summary>
		public Size ControlViewSize
		{
			get { return new Size( this.xViewPort.ControlViewSize, this.yViewPort.ControlViewSize ); }
			set
			{
				this.xViewPort.ControlViewSize = value.Width;
				this.yViewPort.ControlViewSize = value.Height;
			}
		}
		/// <summary>
		/// 描画に使われるウィンドウの表示原点
		/// </summary>
		public Point ControlViewOrigin
		{
			get { return new Point( this.xViewPort.ControlViewOrigin, this.yViewPort.ControlViewOrigin ); }
			set
			{
				this.xViewPort.ControlViewOrigin = value.X;
				this.yViewPort.ControlViewOrigin = value.Y;
			}
		}

		/// <summary>
		/// 描画に使われるウィンドウのスクロールが理論的に取り得るフル表示状態の大きさ
		/// </summary>
		public Size ControlFullSize
		{
			// Read-only: the full range is taken from the viewports and cannot be set through this
			// class.
			get { return new Size( this.xViewPort.ControlFullRange, this.yViewPort.ControlFullRange ); }
		}

		/// <summary>
		/// 描画領域の大きさを指定したときにスクロール可能な表示原点の最大値を取得します。
		/// </summary>
		/// <param name="controlSize">描画領域の大きさ。</param>
		/// <param name="viewOrigin">表示原点。</param>
		/// <returns>スクロール可能な表示原点の最大値。</returns>
		public Point GetControlViewOrigin( Size controlSize, Point viewOrigin )
		{
			// The width and X origin go to the X viewport and the height and Y origin to the Y
			// viewport, and the two results are combined into one Point.
			return new Point(
				this.xViewPort.GetControlViewOrigin( controlSize.Width, viewOrigin.X ),
				this.yViewPort.GetControlViewOrigin( controlSize.Height, viewOrigin.Y ) );
		}

		/// <summary>
		/// 与えられたサイズを表示するのに必要なフルサイズを取得します。
		/// </summary>
		/// <param name="controlSize">表示領域の大きさ。</param>
		/// <returns>与えられたサイズを表示するのに必要なフルサイズ。</returns>
		public Size GetControlFullSize( Size controlSize )
		{
			// Each axis works out its own full range for its part of the size, and the two are
			// combined.
			return new Size(
				this.xViewPort.GetControlFullRange( controlSize.Width ),
				this.yViewPort.GetControlFullRange( controlSize.Height ) );
		}
		#endregion

		#region イベント
		/// <summary>
		/// MappingChanged イベントは ViewPort 両方の座標変換が変更されたときに発生します。
		/// AddEventListener は内部で依存フィールドの更新を行うため、使用しないときは
		/// MappingChanged -= yourlistener で解除すると高速化できます。
		/// </summary>
		public event EventHandler MappingChanged
		{
			// The relay handler is attached to both viewports only when the first listener
			// arrives, so when nobody listens the viewports raise nothing into this object.
			add
			{
				// A null handler is ignored, so it can never count as the first or the last
				// listener.
				if ( value == null ) return;
				if ( mappingChanged == null )
				{
					xViewPort.MappingChanged += xyViewPort_MappingChanged;
					yViewPort.MappingChanged += xyViewPort_MappingChanged;
				}
				mappingChanged += value;
			}
			remove
			{
				if ( value == null ) return;
				// Once the last listener has been removed, the delegate field is null again and
				// the relay is detached from both viewports.
				mappingChanged -= value;
				if ( mappingChanged == null )
				{
					xViewPort.MappingChanged -= xyViewPort_MappingChanged;
					yViewPort.MappingChanged -= xyViewPort_MappingChanged;
				}
			}
		}

		/// <summary>
		/// ControlViewOriginChanged イベントは ViewPort 両方の View 原点が変更されたときに発生します
		/// AddEventListener は内部で依存フィールドの更新を行うため、使用しないときは
		/// ControlViewOriginChanged -= yourlistener で解除すると高速化できます。
		/// </summary>
		public event EventHandler ControlViewOriginChanged
		{
			add
			{
				if ( value == null ) return;
				if ( controlViewOriginChanged == null )
				{
					xViewPort.ControlViewOriginChanged += xyViewPort_ControlViewOriginChanged;
					yViewPort.ControlViewOriginChanged += xyViewPort_ControlViewOriginChanged;
				}
				controlViewOriginChanged += value;
			}
			remove
			{
				if ( value == null ) return;
				controlViewOriginChanged -= value;
				if ( controlViewOriginChanged == null )
				{
					xViewPort.ControlViewOriginChanged -= xyViewPort_ControlViewOriginChanged;
					yViewPort.ControlViewOriginChanged -= xyViewPort_ControlViewOriginChanged;
				}
			}
		}

		/// <summary>
		/// ControlFullRangeChanged イベントは ViewPort の ControlFullRange が変更されたときに発生します
		/// AddEventListener は内部で依存フィールドの更新を行うため、使用しないときは
		/// ControlFullRangeChanged -= yourlistener で解除すると高速化できます。
		/// </summary>
		public event EventHandler ControlFullSizeChanged
		{
			add
			{
				if ( value == null ) return;
				if ( controlFullSizeChanged == null )
				{
					xViewPort.ControlFullRangeChanged += xyViewPort_ControlFullRangeChanged;
					yViewPort.ControlFullRangeChanged += xyViewPort_ControlFullRangeChanged;
				}
				controlFullSizeChanged += value;
			}
			remove
			{
				if ( value == null ) return;
				controlFullSizeChanged -= value;
				if ( controlFullSizeChanged == null )
				{
					xViewPort.ControlFullRangeChanged -= xyViewPort_ControlFullRangeChanged;
					yViewPort.ControlFullRangeChanged -= xyViewPort_ControlFullRangeChanged;
				}
			}
		}

		/// <summary>
		/// Reached only while mappingChanged is non-null, since the relay is subscribed only during
		/// that time; each event from either axis is forwarded once, with this object as sender.
		/// </summary>
		void xyViewPort_MappingChanged( object sender, EventArgs e )
		{
			mappingChanged( this, EventArgs.Empty );
		}

		/// <summary>
		/// Same relay pattern as MappingChanged, for view origin changes on either axis.
		/// </summary>
		void xyViewPort_ControlViewOriginChanged( object sender, EventArgs e )
		{
			controlViewOriginChanged( this, EventArgs.Empty );
		}

		/// <summary>
		/// The per-axis ControlFullRangeChanged is surfaced as ControlFullSizeChanged on the 2D
		/// object.
		/// </summary>
		void xyViewPort_ControlFullRangeChanged( object sender, EventArgs e )
		{
			controlFullSizeChanged( this, EventArgs.Empty );
		}
		#endregion

		#region privateメソッド

		/// <summary>
		/// A range's Begin becomes the rectangle's location coordinate and its Length becomes the
		/// size, so a negative length gives a negative width or height.
		/// </summary>
		private static RectangleF ToRectange( FloatRange x, FloatRange y )
		{
			return new RectangleF( x.Begin, y.Begin, x.Length, y.Length );
		}

		/// <summary>
		/// Exact inverse of ToRectange for the X axis: X becomes Begin and Width becomes Length.
		/// </summary>
		private static FloatRange ToXRange( RectangleF value )
		{
			return new FloatRange( value.X, value.Width );
		}

		private static FloatRange ToYRange( RectangleF value )
		{
			return new FloatRange( value.Y, value.Height );
		}

		#endregion

		#region privateフィールド
		/// <summary>
		/// Set once in the constructor and never null; all properties forward to these two.
		/// </summary>
		private ControlViewPort xViewPort;
		private ControlViewPort yViewPort;

		/// <summary>
		/// Public subscriber lists for the custom event accessors; when one is null, the relay for
		/// that event is not attached to the viewports.
		/// </summary>
		private EventHandler mappingChanged;
		private EventHandler controlViewOriginChanged;
		private EventHandler controlFullSizeChanged;
		#endregion
	}
}
