/*
 * Draws and measures one text pane of a diff view. Paint fills the per-line diff backgrounds, then
 * the optional line numbers, then the text split by selection, then the per-character diff
 * underlines. Measuring and drawing are delegated to the NonReturnLayout from
 * NonReturnLayoutInstance and to LongStringUtility, fed with view-line text from the Layout that
 * this object casts itself to. The instance keeps two per-line caches. One holds text block
 * positions, built the first time a line is used. The other holds underline data, built once from
 * LeftDiff and RightDiff and turned from character to pixel positions line by line as lines are
 * painted.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Text;

using QuaveZa;
using QuaveZa.Text;

using RekisaLib.Text;
using RekisaLib.Diff;

namespace RekisaLib.TextLayout
{
	/// <summary>
	/// Subclasses supply LineHeight, NonReturnLayoutInstance and PaintLineNumber. The shared
	/// painting and measuring code here works in view lines and maps to logical lines through the
	/// Layout when diff data is read.
	/// </summary>
	public abstract class LayoutBase
	{
		/// <summary>
		/// テキストの行の高さを取得します。
		/// </summary>
		public abstract int LineHeight { get; }

		/// <summary>
		/// 行数表記の幅を取得します。
		/// </summary>
		public int LineNumberWidth
		{
			get { return NonReturnLayoutInstance.LineNumberWidth; }
		}

		/// <summary>
		/// このインスタンスが使用しているLayoutDrawResourceを取得します。
		/// </summary>
		public LayoutDrawResource Resource
		{
			get { return NonReturnLayoutInstance.Resource; }
		}

		/// <summary>
		/// 文字列を表示するときの書式を取得します。
		/// </summary>
		public StringFormat Format
		{
			get { return NonReturnLayoutInstance.Format; }
		}

		/// <summary>
		/// このインスタンスが継承している、Layoutインスタンスを取得します。
		/// </summary>
		public Layout LayoutInterface
		{
			// The cast throws InvalidCastException when the runtime type is not also a Layout, and
			// nearly every method here goes through it.
			get { return (Layout)this; }
		}

		/// <summary>
		/// Resource, Format and LineNumberWidth are read through this on every access rather than
		/// stored in this class.
		/// </summary>
		public abstract NonReturnLayout NonReturnLayoutInstance { get; }

		/// <summary>
		/// 指定された行のピクセル数を取得します。
		/// </summary>
		/// <param name="line">取得する行番号</param>
		/// <param name="pos">取得する範囲</param>
		/// <returns>指定された行のピクセル数</returns>
		public IntRange ViewToPixel( int line, IntRange pos, Graphics g )
		{
			// Measures the pixel span of a column range on a view line by passing the
			// NonReturnLayout the line's text, its cached block positions from GetTextBlockPosList
			// and its text width.
			return NonReturnLayoutInstance.MeasureCharacterRange( LayoutInterface.GetText( line ), GetTextBlockPosList( g, line ), LayoutInterface.GetTextWidth( line ), pos, g );
		}

		/// <summary>
		/// 指定された行のピクセル数を一括で取得します。
		/// </summary>
		/// <param name="line">取得する行番号</param>
		/// <param name="xList">ピクセル数を取得するインデックスの配列</param>
		public void ViewToPixel( int line, int[] xList, Graphics g )
		{
			// Converts each character index in xList to a pixel position inside the array.
			// UnderLineData_CharToPixel relies on this to convert a whole line of underline
			// positions in one call.
			NonReturnLayoutInstance.MeasureCharacterPosList( LayoutInterface.GetText( line ), GetTextBlockPosList( g, line ), LayoutInterface.GetTextWidth( line ), xList, g );
		}

		/// <summary>
		/// 指定された行のピクセル数を取得します。
		/// </summary>
		/// <param name="pos">取得する行付きの文字位置</param>
		/// <returns>指定された行のピクセル数</returns>
		public int ViewToPixel( TextPos pos, Graphics g )
		{
			// Single-position form: pos.Line selects the text and pos.Column is the character
			// index measured.
			return NonReturnLayoutInstance.MeasureCharacterPos( LayoutInterface.GetText( pos.Line ), GetTextBlockPosList( g, pos.Line ), LayoutInterface.GetTextWidth( pos.Line ), pos.Column, g );
		}

		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="args">描画するテキストの情報を格納しているインスタンス</param>
		public void Paint( LayoutPaintArgs args )
		{
			// An empty line range paints nothing, not even the background.
			if ( args.LineRange.Index == args.LineRange.End ) return;

			// Backgrounds are filled first, over the whole paint rectangle including the line
			// number area, so the text and underlines drawn later sit on top.
			PaintBackground( args );

			if ( Resource.LineNumber_Visible )
			{
				PaintLineNumber( args );
			}

			Rectangle rect = args.Rect;
			// Limits drawing to the area right of the line number column. The width int.MaxValue -
			// LineNumberWidth keeps X + Width from overflowing int.
			rect.Intersect( new Rectangle( LineNumberWidth, 0, int.MaxValue - LineNumberWidth, int.MaxValue ) );

			// The caller's clip is saved here and put back at the end.
			Region clip = args.Graphics.Clip;
			args.Graphics.SetClip( rect );

			// After this shift, the text painters draw with x = 0 at the first character, past the
			// line number column and offset by TextXOrigin.
			args.Graphics.TranslateTransform( LineNumberWidth + args.TextXOrigin, 0 );
			// Resets the origin used for dithering and hatch brushes.
			args.Graphics.RenderingOrigin = new Point( 0, 0 );

			// テキスト本文
			PaintText( args );

			//_下線
			PaintUnderLine( args );

			args.Graphics.Clip = clip;
		}

		/// <summary>
		/// 行の背景を描画するために使用するパラメータを格納するクラス。
		/// </summary>
		public class PaintBackgroundArgs
		{
			public Graphics	Graphics;

			/// <summary>
			/// One brush per DiffType bucket, paired by PaintBackground in the order Same,
			/// DiffLeft, DiffRight, DiffBoth.
			/// </summary>
			public Brush	Brush_Same;
			public Brush	Brush_DiffLeft;
			public Brush	Brush_DiffRight;
			public Brush	Brush_DiffBoth;

			/// <summary>
			/// View lines being painted; line LineRange.Index has its top at Top.
			/// </summary>
			public IntRange LineRange;

			/// <summary>
			/// 一行の高さ。
			/// </summary>
			public double LineHeight;

			public double Top;

			/// <summary>
			/// Left and Right give the horizontal span of every background rectangle.
			/// </summary>
			public int Left;

			public int Right;
			public int GetLineTop( int line )
			{
				return (int) ( ( line - LineRange.Index ) * LineHeight + Top );
			}
		}

		/// <summary>
		/// Groups the diff runs of the visible lines by DiffType and fills each group with a single
		/// FillRectangles call.
		/// </summary>
		public void PaintBackground( PaintBackgroundArgs args )
		{
			IntRange[][] rangeList = new IntRange[4][];
			// Positions are view lines. Run i covers data[i].pos up to data[i + 1].pos, so data
			// holds one end item past Count.
			DiffData_Double data = GetLineDiffData( args.LineRange );

			int[] counts = new int[4];
			int i, j;

			for ( i = 0; i < 4; i++ ) counts[i] = 0;
			// The first pass counts runs per type so each array is sized exactly. The counts are
			// then reset and reused as write cursors in the second pass.
			for ( i = 0; i < data.Count; i++ ) counts[(int) data[i].type]++;
			for ( i = 0; i < 4; i++ )
			{
				rangeList[i] = new IntRange[counts[i]];
				counts[i] = 0;
			}
			for ( i = 0; i < data.Count; i++ )
			{
				j = (int) data[i].type;
				rangeList[j][counts[j]] = IntRange.FromBeginEnd( data[i].pos, data[i + 1].pos );
				counts[j]++;
			}

			// Index i here is the same (int)DiffType used for rangeList, so this order pairs each
			// type with its brush.
			Brush[] brushList = new Brush[4]
			{
				args.Brush_Same,
				args.Brush_DiffLeft,
				args.Brush_DiffRight,
				args.Brush_DiffBoth,
			};

			for ( i = 0; i < 4; i++ )
			{
				// Types with no runs are skipped.
				if ( rangeList[i] == null || rangeList[i].Length == 0 ) continue;
				
				Rectangle[] rectList = new Rectangle[rangeList[i].Length];
				for ( j = 0; j < rectList.Length; j++ )
				{
					rectList[j].X = args.Left;
					rectList[j].Width = args.Right - args.Left;
					rectList[j].Y = args.GetLineTop( rangeList[i][j].Index ) - 1;
					rectList[j].Height = (int) ( rangeList[i][j].Length * args.LineHeight ) + 1;
				}

				args.Graphics.FillRectangles( brushList[i], rectList );
			}

		}

		/// <summary>
		/// 指定された行のテキストの差分を描画します。
		/// </summary>
		public void PaintLineComp_Text( Graphics g, int line )
		{
			// Builds the underline cache if needed and converts only this line to pixels, so the
			// positions below are pixel x values.
			ReadyUnderLineData( g, IntRange.FromBeginEnd( line, line + 1 ) );

			// With neither a left nor a right diff there is nothing to draw.
			if ( underLineData == null ) return;

			DiffData_Double underData = underLineData[line];

			// Lines without differences have no entry.
			if ( underData == null ) return;


			Brush brush = null;
			// Each changed run is filled from y 0 to LineHeight, not at the line's row top.
			int height = LineHeight;
			for ( int i = 0; i < underData.Count; i++ )
			{
				switch ( underData[i].type )
				{
					case DiffType.None:
						// None runs are unchanged text and get no fill.
						continue;
					case DiffType.AddLeft:
						brush = Resource.DiffLeft_Background;
						break;
					case DiffType.AddRight:
						brush = Resource.DiffRight_Background;
						break;
					case DiffType.AddBoth:
						brush = Resource.DiffBoth_Background;
						break;
				}

				int left = underData[i].pos;
				int right = underData[i + 1].pos;

				// A zero-width run is widened to one pixel so it stays visible.
				if ( left == right ) right++;

				g.FillRectangle( brush, left, 0, right - left, height );
			}
		}

		/// <summary>
		/// 昇順で並んでいる行の差分を取得します。
		/// </summary>
		/// <param name="line">差分の範囲</param>
		/// <returns>差分</returns>
		protected virtual DiffData_Double GetLineDiffData( IntRange line )
		{
			// The view range is mapped to logical lines for lookup, and each returned position is
			// mapped back to view lines with LogicalToView.
			DiffData_Double dd = NonReturnLayoutInstance.GetLineDiffData(
				LayoutInterface.ViewToLogical( line )
			);
			for ( int i = 0; i < dd.items.Length; i++ )
			{
				dd.items[i].pos = LayoutInterface.LogicalToView( dd.items[i].pos );
			}
			return dd;
		}

		/// <summary>
		/// 背景を描画します。
		/// </summary>
		void PaintBackground( LayoutPaintArgs args )
		{
			// Copies the paint arguments and the resource's four background brushes into
			// PaintBackgroundArgs. Left and Right come from the unclipped paint rectangle.
			PaintBackgroundArgs argsEx = new PaintBackgroundArgs();
			argsEx.Graphics			= args.Graphics;
			argsEx.Brush_Same		= Resource.Same_Background;
			argsEx.Brush_DiffLeft	= Resource.DiffLeft_Background;
			argsEx.Brush_DiffRight	= Resource.DiffRight_Background;
			argsEx.Brush_DiffBoth	= Resource.DiffBoth_Background;
			argsEx.LineRange		= args.LineRange;
			argsEx.Top				= args.Top;
			argsEx.Left				= args.Rect.Left;
			argsEx.Right			= args.Rect.Right;
			argsEx.LineHeight		= LineHeight;

			PaintBackground( argsEx );
		}

		protected abstract void PaintLineNumber( LayoutPaintArgs args );

		void PaintText( LayoutPaintArgs args )
		{
			IntRange lineRange2 = new IntRange();

			// ノンセレクト部分
			if ( args.LineRange.Index < args.SelectRange.Begin.Line )
			{
				lineRange2.Index = args.LineRange.Index;

				// When the visible range ends before the selection starts, everything is plain and
				// painting stops.
				if ( args.LineRange.End < args.SelectRange.Begin.Line )
				{
					lineRange2.Length = args.LineRange.End - lineRange2.Index;
					PaintText_NonSelect( args, lineRange2 );
					return;
				}
				else
				{
					lineRange2.Length = args.SelectRange.Begin.Line - lineRange2.Index;
					PaintText_NonSelect( args, lineRange2 );
				}
			}

			// 混合部分
			if ( args.SelectRange.Begin.Line == args.SelectRange.End.Line )
			{
				if ( args.LineRange.Index <= args.SelectRange.Begin.Line )
				{
					IntRange selectRange = IntRange.FromBeginEnd( args.SelectRange.Begin.Column, args.SelectRange.End.Column );
					PaintText_Mix( args, args.SelectRange.Begin.Line, selectRange );
				}
			}
			else
			{
				if ( args.LineRange.Index <= args.SelectRange.Begin.Line )
				{
					IntRange selectRange = IntRange.FromBeginEnd( args.SelectRange.Begin.Column, LayoutInterface.GetTextLength( args.SelectRange.Begin.Line ) );
					PaintText_Mix( args, args.SelectRange.Begin.Line, selectRange );
				}

				// セレクト部分
				if ( args.LineRange.Index < args.SelectRange.End.Line )
				{
					// Fully selected lines start after the start line, or at the first visible
					// line when the start line is scrolled above it.
					lineRange2.Index = Math.Max( args.LineRange.Index, args.SelectRange.Begin.Line + 1 );

					// When the visible range ends before the selection's end line, neither that
					// line nor anything after it is visible, so painting stops.
					if ( args.LineRange.End < args.SelectRange.End.Line )
					{
						lineRange2.Length = args.LineRange.End - lineRange2.Index;
						PaintText_Select( args, lineRange2 );
						return;
					}
					else
					{
						lineRange2.Length = args.SelectRange.End.Line - lineRange2.Index;
						PaintText_Select( args, lineRange2 );
					}
				}

				if ( args.LineRange.Index <= args.SelectRange.End.Line )
				{
					IntRange selectRange = IntRange.FromBeginEnd( 0, args.SelectRange.End.Column );
					PaintText_Mix( args, args.SelectRange.End.Line, selectRange );
				}
			}

			// ノンセレクト部分2
			lineRange2 = IntRange.FromBeginEnd( Math.Max( args.LineRange.Index, args.SelectRange.End.Line + 1 ), args.LineRange.End );
			PaintText_NonSelect( args, lineRange2 );
		}

		/// <summary>
		/// Draws each line in the unselected colour into a rectangle as wide as the layout, moving
		/// down LineHeight per line from the top of lineRange.Index.
		/// </summary>
		void PaintText_NonSelect( LayoutPaintArgs args, IntRange lineRange )
		{
			RectangleF rect = new RectangleF();
			rect.X = 0;
			rect.Y = args.GetLineTop( lineRange.Index, LineHeight );
			rect.Width = LayoutInterface.Width;
			rect.Height = LineHeight;

			for ( int i = lineRange.Index; i < lineRange.End; i++ )
			{
				DrawString( args.Graphics, i, Resource.TextNonSelected_Text, rect );
				rect.Y += LineHeight;
			}
		}

		/// <summary>
		/// The selected background covers only the line's text width, while the text itself is
		/// drawn into the full layout width.
		/// </summary>
		void PaintText_Select( LayoutPaintArgs args, IntRange lineRange )
		{
			RectangleF rect = new RectangleF();
			rect.X = 0;
			rect.Y = args.GetLineTop( lineRange.Index, LineHeight );
			rect.Height = LineHeight;

			for ( int i = lineRange.Index; i < lineRange.End; i++ )
			{
				rect.Width = LayoutInterface.GetTextWidth( i );
				args.Graphics.FillRectangle( Resource.TextSelected_Background, rect );

				rect.Width = LayoutInterface.Width;
				DrawString( args.Graphics, i, Resource.TextSelected_Text, rect );
				rect.Y += LineHeight;
			}
		}

		void PaintText_Mix( LayoutPaintArgs args, int line, IntRange selectRange )
		{
			// Converts the selected columns on this line to a pixel range in text coordinates.
			IntRange pixelSelectRange = ViewToPixel( line, selectRange, args.Graphics );

			// An empty selection is either the caret, drawn as a selection CaretWidth pixels wide,
			// or nothing, in which case the line is painted plain.
			if ( pixelSelectRange.Length == 0 )
			{
				if ( args.IsDrawCaret )
				{
					pixelSelectRange.Length += Resource.CaretWidth;
				}
				else
				{
					PaintText_NonSelect( args, IntRange.FromBeginEnd( line, line + 1 ) );
					return;
				}
			}

			RectangleF entireRect = new RectangleF();
			entireRect.X = 0;
			entireRect.Y = args.GetLineTop( line, LineHeight );
			entireRect.Width = LayoutInterface.Width;
			entireRect.Height = LineHeight;

			RectangleF selectRect = new RectangleF();
			selectRect.Location = new PointF( pixelSelectRange.Index, entireRect.Y );
			selectRect.Size = new SizeF( pixelSelectRange.Length, LineHeight );


			// The line is drawn twice with different clips. clip3 is the old clip without the
			// selection rectangle, and clip2 is the selection inside the old clip, so each colour
			// shows only in its own part.
			Region clip1 = args.Graphics.Clip;
			Region clip2 = new Region( selectRect );
			Region clip3 = clip1.Clone();
			clip3.Exclude( clip2 );
			clip2.Intersect( clip1 );


			// 非選択
			args.Graphics.Clip = clip3;
			DrawString( args.Graphics, line, Resource.TextNonSelected_Text, entireRect );

			// 選択
			args.Graphics.Clip = clip2;
			args.Graphics.FillRectangle( Resource.TextSelected_Background, selectRect );
			DrawString( args.Graphics, line, Resource.TextSelected_Text, entireRect );

			// Restores the clip saved on entry, which is the one Paint set.
			args.Graphics.Clip = clip1;
		}

		/// <summary>
		/// Draws a diff underline under each changed run of every visible line, using the pixel x
		/// positions prepared by ReadyUnderLineData.
		/// </summary>
		void PaintUnderLine( LayoutPaintArgs args )
		{
			ReadyUnderLineData( args.Graphics, args.LineRange );
			if ( underLineData == null ) return;

			// The underline sits at the bottom of the first row, raised by the DiffBoth pen width
			// so it stays inside the row. The same offset is used for all three pens.
			int y = args.GetLineTop( args.LineRange.Index + 1, LineHeight ) - (int) Resource.DiffBoth_UnderLine.Width;
			Pen pen = null;

			for ( int i = args.LineRange.Index; i < args.LineRange.End; i++ )
			{
				if ( underLineData[i] != null )
				{
					for ( int j = 0; j < underLineData[i].Count; j++ )
					{
						switch ( underLineData[i][j].type )
						{
							case DiffType.None:
								continue;
							case DiffType.AddLeft:
								pen = Resource.DiffLeft_UnderLine;
								break;
							case DiffType.AddRight:
								pen = Resource.DiffRight_UnderLine;
								break;
							case DiffType.AddBoth:
								pen = Resource.DiffBoth_UnderLine;
								break;
						}

						int left = underLineData[i][j].pos;
						int right = underLineData[i][j + 1].pos;

						// Zero-width runs become one-pixel marks, as in PaintLineComp_Text.
						if ( left == right ) right++;

						args.Graphics.DrawLine( pen, left, y, right, y );
					}
				}

				// Advances for every line, including lines without underline data, so y stays
				// aligned with the rows.
				y += LineHeight;
			}
		}

		/// <summary>
		/// Draws a line's text with its cached block positions, the resource font and Format.
		/// </summary>
		public void DrawString( Graphics g, int line, Brush brush, RectangleF rect )
		{
			LongStringUtility.DrawString( g, LayoutInterface.GetText( line ), GetTextBlockPosList( g, line ), Resource.Font, Format, brush, rect );
		}

		/// <summary>
		/// Underline runs per view line, null for lines without differences. The array is built
		/// once, and each line's positions switch from characters to pixels, marked by isPixel, the
		/// first time the line is converted.
		/// </summary>
		protected DiffData_Double[] underLineData;
		/// <summary>
		/// Block position cache per view line, allocated for LineCount lines on first use.
		/// </summary>
		protected float[][] textBlockPosListList;

		/// <summary>
		/// アンダーラインを描画するデータを作成します。
		/// </summary>
		void ReadyUnderLineData( Graphics g, IntRange line )
		{
			NonReturnLayout instance = NonReturnLayoutInstance;

			// The data is built only once. Later calls go straight to the pixel conversion for the
			// requested lines.
			if ( underLineData == null )
			{
				if ( instance.LeftDiff != null )
				{
					if ( instance.RightDiff != null )
					{
						// With both diffs, the left and right runs are merged into one set per
						// line.
						underLineData = MakerUnderLineData_Both();
					}
					else
					{
						underLineData = MakeUnderLineData_Left();
					}
				}
				else if ( instance.RightDiff != null )
				{
					underLineData = MakeUnderLineData_Right();
				}
				else
				{
					// With neither diff, underLineData stays null, which callers test to skip
					// underlines.
					return;
				}
			}

			UnderLineData_CharToPixel( g, line );
		}


		/// <summary>
		/// 左側に存在している下線を描画するデータを作成します。
		/// </summary>
		/// <returns>下線を描画するデータ</returns>
		DiffData_Double[] MakeUnderLineData_Left()
		{
			// Character runs built from LeftDiff, converted with the type AddLeft.
			return DiffData_Double.Convert( MakeUnderLineData_Left_Impl(), DiffType.AddLeft );
		}

		/// <summary>
		/// 右側に存在している下線を描画するデータを作成します。
		/// </summary>
		/// <returns>下線を描画するデータ</returns>
		DiffData_Double[] MakeUnderLineData_Right()
		{
			return DiffData_Double.Convert( MakeUnderLineData_Right_Impl(), DiffType.AddRight );
		}

		/// <summary>
		/// 両側に存在している下線を描画するデータを作成します。
		/// </summary>
		/// <returns>下線を描画するデータ</returns>
		DiffData_Double[] MakerUnderLineData_Both()
		{
			return DiffData_Double.Merge(
				MakeUnderLineData_Left_Impl() ,
				MakeUnderLineData_Right_Impl()
			);
		}
		
		/// <summary>
		/// Each line is converted once. Its Count + 1 positions (the run starts plus the end) are
		/// measured in one ViewToPixel call and written back, and isPixel then stops a second
		/// conversion.
		/// </summary>
		void UnderLineData_CharToPixel( Graphics g, IntRange range )
		{
			for ( int i = range.Index; i < range.End; i++ )
			{
				if ( underLineData[i] != null && !underLineData[i].IsPixel )
				{
					int[] tempList = new int[underLineData[i].Count + 1];
					for ( int j = 0; j <= underLineData[i].Count; j++ )
						tempList[j] = underLineData[i][j].pos;

					ViewToPixel( i, tempList, g );

					for ( int j = 0; j <= underLineData[i].Count; j++ )
						underLineData[i].items[j].pos = tempList[j];

					underLineData[i].isPixel = true;
				}
			}
		}

		/// <summary>
		/// アンダーラインのデータを作成するために用いる一時的なデータ。
		/// </summary>
		protected struct DiffDetailMaker
		{
			/// <summary>
			/// Builds per-line DiffData_Single runs from character ranges given as offsets counted
			/// from the line passed to SetLine. baseLine is the line MoveLine has reached and
			/// baseOffset is where that line starts. MoveLine only moves forward, so ranges are
			/// expected in ascending order.
			/// </summary>
			int baseLine;
			int baseOffset;
			/// <summary>
			/// Result array with one slot per view line; lines never written stay null.
			/// </summary>
			DiffData_Single[] items;

			Layout layout;
			/// <summary>
			/// tempItems buffers the ranges found on tempLine until another line is reached or
			/// GetResult is called.
			/// </summary>
			List<TempItem> tempItems;
			int tempLine;

			struct TempItem
			{
				public int begin;
				public int end;

				public TempItem( int begin, int end )
				{
					this.begin	= begin;
					this.end	= end;
				}
			}

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			public DiffDetailMaker( Layout layout )
			{
				items			= new DiffData_Single[layout.LineCount];
				this.layout		= layout;
				tempItems		= new List<TempItem>();

				baseLine		= 0;
				baseOffset		= 0;
				tempLine		= 0;
			}

			/// <summary>
			/// 現在の行を指定された位置へ移動させます。
			/// </summary>
			/// <param name="line">移動する行の位置</param>
			public void SetLine( int line )
			{
				// Offsets passed to AddItem after this are counted from the start of this line.
				baseLine	= line;
				baseOffset	= 0;
			}

			/// <summary>
			/// アンダーライン用データに情報を格納します。
			/// </summary>
			/// <param name="begin">開始位置</param>
			/// <param name="end">終了位置</param>
			public void AddItem( int begin, int end )
			{
				MoveLine( begin );
				int beginLine = baseLine;
				int beginOffset = begin - baseOffset;

				MoveLine( end );
				int endLine = baseLine;
				int endOffset = end - baseOffset;

				// 行が同じならすぐに終わる
				SetTempLine( beginLine );
				if ( beginLine == endLine )
				{
					tempItems.Add( new TempItem( beginOffset, endOffset ) );
					return;
				}

				// 開始行
				tempItems.Add( new TempItem( beginOffset, layout.GetTextLength( beginLine ) ) );

				// 中間行
				for ( int i = beginLine + 1; i < endLine; i++ )
				{

					// Lines wholly inside the range get one run from 0 to the line length with no
					// leading same text. They are written directly rather than buffered.
					items[i] = new DiffData_Single( 1 );
					items[i].items[0].pos = 0;
					items[i].items[0].sameCount = 0;
					items[i].items[1].pos = layout.GetTextLength( i );
					items[i].items[1].sameCount = 0;
				}

				// 終了行
				SetTempLine( endLine );
				// The end line's part starts at column 0 and opens a new buffer after SetTempLine
				// has flushed the start line.
				tempItems.Add( new TempItem( 0, endOffset ) );

			}

			/// <summary>
			/// 現在作成しているアンダーラインデータを取得します。
			/// </summary>
			/// <returns>アンダーラインデータ</returns>
			public DiffData_Single[] GetResult()
			{
				// Writes out the last buffered line before returning.
				FlushTempItems();
				return items;
			}

			// 引数以上になるまで行を加算する
			void MoveLine( int offset )
			{
				// Moves on while the offset lies past the current line's text. An offset equal to
				// the line length stays on that line, so a range ending at a line end does not
				// spill into the next one.
				while ( offset != baseOffset && offset - baseOffset > layout.GetTextLength( baseLine ) )
				{
					baseOffset += layout.GetTextLengthEx( baseLine );
					baseLine++;
				}
			}

			// tempLine!=lineなら、
			// キャッシュをクリアしつつ、tempLineにlineを代入する
			void SetTempLine( int line )
			{
				// Switching lines writes out the previous line's buffered ranges first.
				if ( tempLine != line )
				{
					FlushTempItems();
					tempLine = line;
				}
			}

			void FlushTempItems()
			{
				// Nothing is written when tempLine equals items.Length or the buffer is empty.
				if ( items.Length == tempLine ) return;
				if ( tempItems.Count == 0 ) return;

				items[tempLine] = new DiffData_Single( tempItems.Count );

				// Entry i starts at the previous range's end, keeps sameCount unchanged
				// characters, and then differs up to the next pos. For example, ranges (2,5) and
				// (7,9) give (pos 0, same 2), (pos 5, same 2) and a final pos 9.
				int countBase = 0;

				int i;
				for ( i = 0; i < tempItems.Count; i++ )
				{
					items[tempLine].items[i].pos = countBase;
					items[tempLine].items[i].sameCount = tempItems[i].begin - countBase;

					countBase = tempItems[i].end;
				}

				items[tempLine].items[i].pos = countBase;

				tempItems.Clear();
			}
		}

		/// <summary>
		/// Reads this text's positions from the rightPos side of LeftDiff. For each block whose
		/// right side has lines, it starts the maker at that block's first view line and adds every
		/// differing character range inside it.
		/// </summary>
		protected virtual DiffData_Single[] MakeUnderLineData_Left_Impl()
		{
			DiffDetailMaker dd = new DiffDetailMaker( LayoutInterface );
			TextDiff line = NonReturnLayoutInstance.LeftDiff;

			for ( int i = 0; i < line.detail.Length; i++ )
			{
				int nextRightPos = line.line[i].rightPos + line.line[i].sameCount;
				// A block with no lines on the right side has nothing to underline here.
				if ( nextRightPos == line.line[i + 1].rightPos ) continue;

				dd.SetLine( LayoutInterface.LogicalToView( nextRightPos ) );
				int j;
				for ( j = 0; j < line.detail[i].DiffRange.Count - 1; j++ ) dd.AddItem(
					line.detail[i].DiffRange[j].rightPos + line.detail[i].DiffRange[j].sameCount,
					line.detail[i].DiffRange[j + 1].rightPos
				);
				// The last range is added only when DiffRange does not mark it as a non-diff
				// group.
				if( line.detail[i].DiffRange.Count > 0 && !line.detail[i].DiffRange.IsNonDiffGroup(j) ) dd.AddItem(
					line.detail[i].DiffRange[j].rightPos + line.detail[i].DiffRange[j].sameCount,
					line.detail[i].DiffRange[j + 1].rightPos
				);
			}

			return dd.GetResult();
		}
		
		/// <summary>
		/// Same steps as the left version, reading leftPos from RightDiff.
		/// </summary>
		protected virtual DiffData_Single[] MakeUnderLineData_Right_Impl()
		{
			DiffDetailMaker dd = new DiffDetailMaker( LayoutInterface );
			TextDiff line = NonReturnLayoutInstance.RightDiff;

			for ( int i = 0; i < line.detail.Length; i++ )
			{
				int nextLeftPos = line.line[i].leftPos + line.line[i].sameCount;
				if ( nextLeftPos == line.line[i + 1].leftPos ) continue;

				dd.SetLine( LayoutInterface.LogicalToView( nextLeftPos ) );
				int j;
				for ( j = 0; j < line.detail[i].DiffRange.Count - 1; j++ ) dd.AddItem(
					line.detail[i].DiffRange[j].leftPos + line.detail[i].DiffRange[j].sameCount,
					line.detail[i].DiffRange[j + 1].leftPos
				);
				if( line.detail[i].DiffRange.Count > 0 && !line.detail[i].DiffRange.IsNonDiffGroup(j) ) dd.AddItem(
					line.detail[i].DiffRange[j].leftPos + line.detail[i].DiffRange[j].sameCount,
					line.detail[i].DiffRange[j + 1].leftPos
				);
			}

			return dd.GetResult();
		}
		
		/// <summary>
		/// Returns the line's text block positions, computed with the given Graphics, the resource
		/// font and Format on first request and reused after that.
		/// </summary>
		protected float[] GetTextBlockPosList( Graphics g, int line )
		{
			if ( textBlockPosListList == null ) textBlockPosListList = new float[LayoutInterface.LineCount][];

			float[] textBlockPosList = textBlockPosListList[line];
			if ( textBlockPosList == null )
			{
				textBlockPosList = LongStringUtility.CreateTextBlockPosList( g, LayoutInterface.GetText( line ), Resource.Font, Format );
				textBlockPosListList[line] = textBlockPosList;
			}
			return textBlockPosList;
		}

		/// <summary>
		/// Assertを記入ための関数です。
		/// </summary>
		[Conditional( "DEBUG" )]
		protected void Assert_IsValidLogical( int line ) { }

		/// <summary>
		/// Assertを記入ための関数です。
		/// </summary>
		[Conditional( "DEBUG" )]
		protected void Assert_IsValidLogical( IntRange line ) { }
		
		/// <summary>
		/// Assertを記入ための関数です。
		/// </summary>
		[Conditional( "DEBUG" )]
		protected void Assert_IsValidLogical( TextPosEx pos )
		{
			// Reading the line length is the whole check, and the value is discarded. Because
			// these methods are Conditional on DEBUG, calls to them and their arguments are left
			// out of other builds.
			NonReturnLayoutInstance.GetTextLength( pos.Line );
		}
		
		/// <summary>
		/// Assertを記入ための関数です。
		/// </summary>
		[Conditional( "DEBUG" )]
		protected void Assert_IsValidViewLine( int line ) { }

		/// <summary>
		/// Assertを記入ための関数です。
		/// </summary>
		[Conditional( "DEBUG" )]
		protected void Assert_IsValidView( int line ) { }

		/// <summary>
		/// Assertを記入ための関数です。
		/// </summary>
		[Conditional( "DEBUG" )]
		protected void Assert_IsValidView( IntRange line ) { }

		/// <summary>
		/// Assertを記入ための関数です。
		/// </summary>
		[Conditional( "DEBUG" )]
		protected void Assert_IsValidView( TextPos pos )
		{
			// Same check against view lines through the Layout.
			LayoutInterface.GetTextLength( pos.Line );
		}

		/// <summary>
		/// Assertを記入ための関数です。
		/// </summary>
		[Conditional( "DEBUG" )]
		protected void Assert_IsValidView( int line, IntRange pos )
		{
			LayoutInterface.GetTextLength( line );
		}
	}
}
