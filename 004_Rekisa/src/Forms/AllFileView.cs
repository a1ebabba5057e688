/*
 * Draws a strip with one slot per loaded data item and highlights the slots shown in views, using
 * the ViewManager passed to Init. Pressing or dragging with the left button makes the item under
 * the pointer the active view. Init must run before the control paints, because OnPaint reads the
 * manager without a null check; Dispose removes the handlers that Init added.
 */
using System;

using System.Windows.Forms;
using System.Drawing;

namespace Rekisa.Forms
{
	public class AllFileView : Control
	{
		RekisaLib.ViewManager	manager;

		public AllFileView()
		{
		}

		protected override void Dispose( bool disposing )
		{
			if( manager != null )
			{
				manager.WorkFinished -= OnUpdateData;
				manager.DataManager.AfterInsert -= OnUpdateData;
				manager.DataManager.BeforeRemove -= OnUpdateData;
				manager = null;
			}
			base.Dispose( disposing );
		}

		public void Init( RekisaLib.ViewManager mgr )
		{
			manager = mgr;
			manager.WorkFinished += OnUpdateData;
			manager.DataManager.AfterInsert += OnUpdateData;
			manager.DataManager.BeforeRemove += OnUpdateData;
			Invalidate();
		}

		/// <summary>
		/// The no-argument handler repaints at once through Update; the (index, length) overload
		/// only invalidates and waits for the next paint.
		/// </summary>
		private void OnUpdateData()
		{
			Invalidate();
			Update();
		}

		private void OnUpdateData( int index, int length )
		{
			Invalidate();
		}

		private void SetActiveView( int x )
		{
			int count = manager.DataManager.Count;
			if( count == 0 )
			{
				return;
			}

			// Maps pointer x to a slot: Width 200, 4 items and x 130 give 130*4/200 = 2. The
			// clamping covers drags outside the control.
			int index = x * count / Width;
			if( index < 0 )
			{
				index = 0;
			}
			if( index >= count )
			{
				index = count - 1;
			}
			manager.SetActiveView_ByDataIndex( index );
		}

	#region Event

		protected override void OnMouseDown( MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left )
			{
				SetActiveView( e.X );
			}
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left )
			{
				SetActiveView( e.X );
			}
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			int dataCount = manager.DataManager.Count;
			if( dataCount == 0 )
			{
				using( Brush br = new SolidBrush( SystemColors.ControlDark ) )
				{
					e.Graphics.FillRectangle( br, e.ClipRectangle );
				}
				return;
			}

			int xEnd = Width - 1;

			using( Pen pen = new Pen( SystemColors.GrayText, 1.0f ) )
			{
				e.Graphics.DrawLine( pen, e.ClipRectangle.Left, 0, e.ClipRectangle.Right, 0 );
				e.Graphics.DrawLine( pen, e.ClipRectangle.Left, Height - 1, e.ClipRectangle.Right, Height - 1 );
			}

			{
				using( Brush brush = new SolidBrush( SystemColors.Window ) )
				using( Brush irushb = new SolidBrush( SystemColors.Highlight ) )
				{
					Rectangle	draw;

					draw = new Rectangle( 0, 1, int.MaxValue, Height - 1 );
					draw.Intersect( e.ClipRectangle );
					e.Graphics.FillRectangle( brush, draw );

					// 細すぎるので太くする
					int		boldViewSize_Addval;
					if( Width / dataCount <= 5 )
					{
						boldViewSize_Addval = 1;
					}
					else
					{
						boldViewSize_Addval = 0;
					}

					// The highlight spans ViewFirst to ViewFirst+ViewCount scaled to xEnd.
					// Example: xEnd 100, 10 items, ViewFirst 2 and ViewCount 3 give x 20 and width
					// 30, widened by 1 px on each side when slots are 5 px or narrower.
					draw = new Rectangle(
						xEnd * manager.ViewFirst / dataCount - boldViewSize_Addval,
						1, 0, Height - 1 );
					draw.Width = ( manager.ViewFirst + manager.ViewCount ) * xEnd / dataCount + boldViewSize_Addval - draw.Left;
					draw.Intersect( e.ClipRectangle );
					e.Graphics.FillRectangle( irushb, draw );
				}

				// Separators are drawn only when slots are wider than 5 px, at count+1 positions
				// that include both edges. Above 30 px per slot the pen widens to Width/30/count,
				// capped at 4; for example, 600 px and 10 items give 2.
				if( Width / dataCount > 5 )
				{
					float	penSize;
					if( Width / dataCount > 30 )
					{
						penSize = (float)Math.Min( Width / 30.0 / dataCount, 4 );
					}
					else
					{
						penSize = 1.0f;
					}
					using( Pen pen = new Pen( SystemColors.GrayText, penSize ) )
					{
						Rectangle area = e.ClipRectangle;

						area.Y = Math.Max( 1, e.ClipRectangle.Top );
						area.Height = Math.Min( Height, e.ClipRectangle.Bottom ) - area.Top;
						for( int i = 0;i <= dataCount;++i )
						{
							int lineX = i * xEnd / dataCount;
							e.Graphics.DrawLine( pen, lineX, area.Y, lineX, area.Bottom );
						}
					}
				}
			}
		}

		/// <summary>
		/// Left empty, so the background is not erased and OnPaint does all the drawing.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs pevent )
		{
		}

		protected override void OnSizeChanged( EventArgs e )
		{
			Invalidate();
		}

	#endregion
	}
}
