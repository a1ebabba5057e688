using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace QuaveZa.Forms
{
	/// <summary>
	///		Provides methods and properties to manage a control with scroll bars, margins and corners.
	///		This is an abstract class and must be derived.
	/// </summary>
	public abstract class ScrollablePanel : Control
	{
		#region Nested types

		private struct ScrollBarInfo
		{
			public ScrollBarInfo(int scrollableIndex, int scrollableLength, int viewIndex, int viewLength)
				: this(new IntRange(scrollableIndex, scrollableLength), new IntRange(viewIndex, viewLength))
			{
			}

			public ScrollBarInfo(IntRange scrollableRange, IntRange viewRange)
			{
				this.scrollableRange = scrollableRange;
				this.viewRange = viewRange;
			}

			public bool Scrollable
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get
				{
					// The view range lies fully inside the scrollable range only when their union
					// equals the view range; any part of the scrollable range outside the view
					// makes the bar scrollable.
					return IntRange.Union(scrollableRange, viewRange) != viewRange;
				}
			}

			public void Apply(ScrollBar scrollBar)
			{
				if (scrollBar == null)
					throw new ArgumentNullException("scrollBar");

				// The bar covers the union, so a view origin outside the scrollable range still
				// gets a valid Value. Example: scrollable 0..1000, view at 950 of width 100 gives
				// range 0..1050, Maximum 1049.
				IntRange range = IntRange.Union(scrollableRange, viewRange);

				// LargeChange is set before Minimum, Maximum and Value so the thumb size equals
				// the view length; Maximum is End - 1 because a ScrollBar reaches Maximum -
				// LargeChange + 1, which here is viewRange.Index at the far end.
				scrollBar.LargeChange = viewRange.Length;
				scrollBar.Minimum = range.Index;
				scrollBar.Maximum = range.End - 1;
				scrollBar.Value = viewRange.Index;
				// A bar whose whole range is already in view stays visible but disabled.
				scrollBar.Enabled = range != viewRange;
			}

			IntRange scrollableRange;
			IntRange viewRange;
		}
		/// <summary>
		/// One of the four side margins. Layout is computed as if the margin were horizontal-axis
		/// (X) and then transposed for Y margins, so the same code serves left, right, top and
		/// bottom.
		/// </summary>
		class MarginControl : IMarginControl
		{
			public MarginControl(ScrollablePanel owner, bool isLeftTop)
			{
				this.owner = owner;
				this.isLeftTop = isLeftTop;
			}

			public ScrollablePanelClient Control
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return control; }
				set
				{
					// Layout is suspended so that detaching the old client, attaching the new one
					// and relaying out happen as one layout pass.
					owner.SuspendLayout();

					if (control != null)
					{
						control.Visible = false;
						control.Parent = null;
					}

					control = value;

					if (control != null)
					{
						// New children must be reordered in the z-order at the next layout,
						// otherwise they could cover margins, corners or scroll bars.
						owner.isUpdateChild = true;
						// The new client stays hidden until UpdateLayout gives it bounds, so it
						// never flashes at its old position.
						control.Visible = false;
						control.Parent = Owner;
					}

					if (visible)
					{
						// A margin without a client is forced invisible, so setting a client later
						// does not show it again until Visible is set.
						if (value == null)
							visible = false;
						owner.PerformLayout(owner, null);
					}

					owner.ResumeLayout();
				}
			}

			public bool Visible
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return visible && control != null; }
				set
				{
					if (visible == value)
						return;

					visible = value;
					owner.PerformLayout(owner, null);
				}
			}

			public int Size
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return size; }
				set
				{
					// The check reads the current size rather than the incoming value.
					if (size < 0)
						throw new ArgumentOutOfRangeException();

					if (size == value)
						return;

					size = value; 
					owner.PerformLayout(owner, null);
				}
			}

			public bool IsLeftTop
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return isLeftTop; }
			}

			public bool IsX
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return leftTopCorner.IsXMargin(this); }
			}

			public CornerControl LeftTopCorner
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return leftTopCorner; }
				set { leftTopCorner = value; }
			}

			public CornerControl RightBottomCorner
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return rightBottomCorner; }
				set { rightBottomCorner = value; }
			}

			public ScrollablePanel Owner
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return owner; }
			}

			public void UpdateLayout(Size view)
			{
				if (control == null)
					return;

				// When hidden, bounds are left untouched and only Visible is cleared below.
				if (visible)
				{
					Size clientSize;
					// For a Y margin the view is swapped to width-for-height so the X-oriented
					// computation below can be reused, and the bounds are swapped back afterwards.
					if (IsX)
						clientSize = view;
					else
						clientSize = new Size(view.Height, view.Width);

					int x;
					if (IsLeftTop)
						x = 0;
					else
						x = clientSize.Width - Size;

					int y = 0;
					int height = clientSize.Height;

					// A corner that is visible and does not expand into this margin takes its
					// space, so this margin starts after the other margin's size. Example: top
					// margin 20 with a left-top corner in Control mode puts the left margin at y =
					// 20.
					if (leftTopCorner.Visible && !leftTopCorner.IsExpandMargin(this))
						y = leftTopCorner.GetOtherMargin(this).Size;
					// Likewise a non-expanding bottom or right corner shortens this margin by the
					// other margin's size.
					if (rightBottomCorner.Visible && !rightBottomCorner.IsExpandMargin(this))
						height -= rightBottomCorner.GetOtherMargin(this).Size;

					Rectangle bounds = new Rectangle(x, y, size, height - y);
					if (!IsX)
						bounds = new Rectangle(bounds.Y, bounds.X, bounds.Height, bounds.Width);

					control.Bounds = bounds;
				}

				control.Visible = visible;
			}

			public void UpdateViewOrigin(int viewOrigin)
			{
				if (control == null || !visible)
					return;

				// When this margin expands into the left-top corner its client area begins at 0
				// instead of after the corner, so the origin is shifted back by the corner's size
				// to keep the margin aligned with the contents.
				if (leftTopCorner.Visible && leftTopCorner.IsExpandMargin(this))
					viewOrigin -= leftTopCorner.GetOtherMargin(this).Size;

				// The scrolled coordinate is on the margin's long axis; the other axis stays 0 so
				// a header only scrolls along with the contents.
				Point pt = new Point(0, viewOrigin);
				if (!IsX)
					pt = new Point(pt.Y, pt.X);

				control.ViewOrigin = pt;
			}

			ScrollablePanel owner;
			ScrollablePanelClient control;
			bool visible;
			int size;
			bool isLeftTop;
			CornerControl leftTopCorner, rightBottomCorner;
		}
		/// <summary>
		/// The rectangle where an X margin meets a Y margin. Its constructor registers itself as
		/// the matching corner of both margins, so the margins must be created first.
		/// </summary>
		class CornerControl : ICornerControl
		{
			public CornerControl(MarginControl xMargin, MarginControl yMargin)
			{
				this.xMargin = xMargin;
				this.yMargin = yMargin;

				// The X margin's side (left or right) picks which end of the Y margin this corner
				// sits on, and the Y margin's side picks the end of the X margin.
				if (xMargin.IsLeftTop)
					yMargin.LeftTopCorner = this;
				else
					yMargin.RightBottomCorner = this;

				if (yMargin.IsLeftTop)
					xMargin.LeftTopCorner = this;
				else
					xMargin.RightBottomCorner = this;
			}

			public Control Control
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return control; }
				set
				{
					if (control == value)
						return;

					Owner.SuspendLayout();

					if (control != null)
					{
						control.Visible = false;
						control.Parent = null;
					}

					control = value;

					if (control != null)
					{
						Owner.isUpdateChild = true;
						control.Visible = false;
						control.Parent = Owner;
					}

					// Layout is only redone if the new control would actually be shown.
					if (ControlVisible)
						Owner.PerformLayout(Owner, null);

					Owner.ResumeLayout();
				}
			}

			public CornerMode Mode
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return mode; }
				set
				{
					if (mode == value)
						return;

					mode = value;
					// The mode only affects layout while both margins are visible.
					if (Visible)
						Owner.PerformLayout(Owner, null);
				}
			}

			public bool Visible
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return xMargin.Visible && yMargin.Visible; }
			}

			public bool ControlVisible
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return Visible && mode == CornerMode.Control; }
			}

			public ScrollablePanel Owner
			{
				[System.Diagnostics.DebuggerNonUserCode]
				get { return xMargin.Owner; }
			}

			public void UpdateLayout(Size view)
			{
				if (control == null)
					return;

				bool isVisible = ControlVisible;

				if (isVisible)
				{
					int x;
					if (xMargin.IsLeftTop)
						x = 0;
					else
						x = view.Width - xMargin.Size;

					int y;
					if (yMargin.IsLeftTop)
						y = 0;
					else
						y = view.Height - yMargin.Size;

					control.Bounds = new Rectangle(x, y, xMargin.Size, yMargin.Size);
				}

				control.Visible = isVisible;
			}

			public bool IsXMargin(MarginControl margin)
			{
				return xMargin == margin;
			}

			public MarginControl GetOtherMargin(MarginControl margin)
			{
				if (margin == xMargin)
					return yMargin;
				if (margin == yMargin)
					return xMargin;

				// Any margin not belonging to this corner is rejected.
				throw new ArgumentException();
			}

			public bool IsExpandMargin(MarginControl margin)
			{
				// In Control mode neither margin expands, and the corner keeps its own space.
				switch (mode)
				{
					case CornerMode.ExpandX:
						return margin == xMargin;
					case CornerMode.ExpandY:
						return margin == yMargin;
				}
				return false;
			}

			MarginControl xMargin, yMargin;
			Control control;
			CornerMode mode = CornerMode.Control;
		}

		/// <summary>
		///		Using <see cref="HScrollMode"/> and <see cref="VScrollMode"/>, specifies when scroll bars
		///		will be displayed.
		/// </summary>
		public enum ScrollMode
		{
			/// <summary>
			///		The specified scroll bar will not be displayed, even if the scrollable area is not
			///		enough for the visible area.
			/// </summary>
			NoScroll,
			/// <summary>
			///		The specified scroll bar will not be displayed.
			/// </summary>
			Hidden,
			/// <summary>
			///		The specified scroll bar will be displayed only if it is necessary.
			/// </summary>
			Auto,
			/// <summary>
			///		The specified scroll bar will always be displayed.
			/// </summary>
			ShowAlways,
		}
		/// <summary>
		///		Specifies the mode used to display scroll bar corner, which is the rectangle where
		///		margins and scroll bars cannot be.
		/// </summary>
		public enum CornerMode
		{
			/// <summary>
			///		The left or right margin will occupy the entire corner area. The control specified in
			///		<see cref="ICornerControl.Control"/> is not displayed.
			/// </summary>
			ExpandX,
			/// <summary>
			///		The top or bottom margin will occupy the entire corner area. The control specified in
			///		<see cref="ICornerControl.Control"/> is not displayed.
			/// </summary>
			ExpandY,
			/// <summary>
			///		The margins will not occupy the corner. The control written in <see cref="ICornerControl.Control"/>
			///		will occupy the corner only if both margins are visible.
			/// </summary>
			Control,
		}

		#endregion

		#region Protected

		#region Protected types

		/// <summary>
		///		Represent a scrollable content control.
		/// </summary>
		protected interface IMarginControl
		{
			/// <summary>
			///		Gets or sets a <see cref="ScrollablePanelClient"/> displayed in the scrollable client area.
			///		This control can be <b>null</b>.
			/// </summary>
			/// <remarks>
			///		This control will instantly be added to the <see cref="Controls"/> collection of this 
			///		<see cref="ScrollablePanel"/>.
			/// </remarks>
			ScrollablePanelClient Control { get; set; }
			/// <summary>
			///		Gets or sets whether this scrollable area is visible or not.
			/// </summary>
			/// <remarks>
			///		If <see cref="Control"/> is <b>null</b>, this margin control will never be visible.
			/// </remarks>
			bool Visible { get; set; }
			/// <summary>
			///		Gets or sets the space between the parent's client area and the client area of this margin
			///		control.
			/// </summary>
			int Size { get; set; }
		}
		/// <summary>
		///		Represent a corner between two <see cref="IMarginControl"/>. This corner is the space that
		///		can neither be used by a margin nor by a scroll bar.
		/// </summary>
		protected interface ICornerControl
		{
			/// <summary>
			///		Gets or sets a <see cref="Control"/> displayed inside the corner of two 
			///		<see cref="IMarginControl"/>.
			/// </summary>
			/// <remarks>
			///		This control will instantly be added to the <see cref="Controls"/> collection of this 
			///		<see cref="ScrollablePanel"/>.
			/// </remarks>
			Control Control { get; set; }
			/// <summary>
			///		Gets or sets the display mode of the corner. See <see cref="CornerMode"/>.
			/// </summary>
			CornerMode Mode { get; set; }
		}

		#endregion

		/// <summary>
		///		Determines whether or not the scroll bars are visible.
		/// </summary>
		protected ScrollMode HScrollMode
		{
			get { return hScrollMode; }
			set
			{
				if (hScrollMode == value)
					return;
				hScrollMode = value;
				PerformLayout(this, null);
			}
		}
		/// <summary>
		///		Determines whether or not the scroll bars are visible.
		/// </summary>
		protected ScrollMode VScrollMode
		{
			get { return vScrollMode; }
			set
			{
				if (vScrollMode == value)
					return;
				vScrollMode = value;
				PerformLayout(this, null);
			}
		}
		/// <summary>
		///		Gets or sets the origin of the client area when it is scrolled.
		/// </summary>
		/// <remarks>
		///		If <see cref="ContentsControl"/> is not <b>null</b>, its
		///		<see cref="ScrollablePanelClient.ViewOrigin"/> will whenever be set to a clone of this value.
		///		Contents client area should always have a local origin of (0, 0).
		/// </remarks>
		protected Point ViewOrigin
		{
			get { return viewOrigin; }
			set { SetViewOrigin(value, true); }
		}
		/// <summary>
		///		Gets ori sets the change to value when using <see cref="HScrollBar"/>.
		/// </summary>
		protected int HScrollSmallChange
		{
			get { return hScrollBar.SmallChange; }
			set { hScrollBar.SmallChange = value; }
		}
		/// <summary>
		///		Gets ori sets the change to value when using <see cref="VScrollBar"/>.
		/// </summary>
		protected int VScrollSmallChange
		{
			get { return vScrollBar.SmallChange; }
			set { vScrollBar.SmallChange = value; }
		}

		/// <summary>
		///		Updates the limits of scrolled areas and control contents.
		/// </summary>
		/// <remarks>
		///		All limits like <see cref="ScrollBar.Minimum"/> or <see cref="ScrollBar.Maximum"/> are
		///		frequently updated so there's no need to call this method unless you wand your changes 
		///		happen right now.
		/// </remarks>
		protected void UpdateLogicalArea()
		{
			PerformLayout(this, null);
		}
		/// <summary>
		///		Scroll the contents using a point of this <see cref="ContentsControl"/> to display in the
		///		client area of this <see cref="ScrollablePanel"/>.
		///		The way this point is interpreted depends on <see cref="ViewSizeToLogicalRect"/>.
		/// </summary>
		public void SetViewOriginInContents(Point pt)
		{
			// The allowed origins are widened so that a view larger than the logical area still
			// has at least one valid origin; then the point is clamped so the view stays inside.
			// Example: logical width 300, view width 500 gives X range 0..0 after clamping, so X
			// becomes 0. This method needs ContentsControl to be set.
			Rectangle rect = ViewSizeToLogicalRect(ContentsControl.Size);
			Size size = ContentsControl.Size;
			rect = Rectangle.FromLTRB(
				Math.Min(rect.Left, rect.Right - size.Width),
				Math.Min(rect.Top, rect.Bottom - size.Height),
				Math.Max(rect.Right, rect.Left + size.Width),
				Math.Max(rect.Bottom, rect.Top + size.Height));

			pt.X = Math.Max(pt.X, rect.Left);
			pt.X = Math.Min(pt.X, rect.Right - size.Width);
			pt.Y = Math.Max(pt.Y, rect.Top);
			pt.Y = Math.Min(pt.Y, rect.Bottom - size.Height);
			ViewOrigin = pt;
		}
		/// <summary>
		///		Get a rectangle defining all possible origin if a <see cref="ContentsControl"/> is displayed
		///		in the view defined by the specified <see cref="Size"/>.
		/// </summary>
		protected abstract Rectangle ViewSizeToLogicalRect(Size size);
		/// <summary>
		///		Gets the origin to use if the control is resized with <see cref="Size"/>.
		/// </summary>
		/// <remarks>
		///		This method is called before scroll bars are visible or not. It is the good way to keep the
		///		currenty visible point visible so the control will not be too much defaulted.
		/// </remarks>
		protected virtual Point ViewSizeToViewOrigin(Size size, Point viewOriginOld)
		{
			return viewOriginOld;
		}

		#endregion

		/// <summary>
		///		Creates a new <see cref="ScrollablePanel"/>.
		/// </summary>
		protected ScrollablePanel()
		{
			// Margins must exist before corners, because each corner registers itself with its two
			// margins.
			leftMargin = new MarginControl(this, true);
			rightMargin = new MarginControl(this, false);
			topMargin = new MarginControl(this, true);
			bottomMargin = new MarginControl(this, false);
			leftTopCorner = new CornerControl(leftMargin, topMargin);
			leftBottomCorner = new CornerControl(leftMargin, bottomMargin);
			rightTopCorner = new CornerControl(rightMargin, topMargin);
			rightBottomCorner = new CornerControl(rightMargin, bottomMargin);

			hScrollBar = new HScrollBar();
			// Scroll bars start hidden and become visible only through layout.
			hScrollBar.Visible = false;
			hScrollBar.Parent = this;

			vScrollBar = new VScrollBar();
			vScrollBar.Visible = false;
			vScrollBar.Parent = this;

			Layout += ScrollablePanel_Layout;
			MouseDown += ScrollablePanel_MouseDown;
			MouseWheel += ScrollablePanel_MouseWheel;
			hScrollBar.Scroll += hScrollBar_Scroll;
			vScrollBar.Scroll += vScrollBar_Scroll;
		}

		/// <summary>
		///		Gets the left margin. By default, margins are not visible so the contents's client area
		///		cover the entire client area of this <see cref="ScrollablePanel"/>.
		/// </summary>
		protected IMarginControl LeftMargin { get { return leftMargin; } }
		/// <summary>
		///		Gets the right margin. By default, margins are not visible so the contents's client area
		///		cover the entire client area of this <see cref="ScrollablePanel"/>.
		/// </summary>
		protected IMarginControl RightMargin { get { return rightMargin; } }
		/// <summary>
		///		Gets the top margin. By default, margins are not visible so the contents's client area
		///		cover the entire client area of this <see cref="ScrollablePanel"/>.
		/// </summary>
		protected IMarginControl TopMargin { get { return topMargin; } }
		/// <summary>
		///		Gets the bottom margin. By default, margins are not visible so the contents's client area
		///		cover the entire client area of this <see cref="ScrollablePanel"/>.
		/// </summary>
		protected IMarginControl BottomMargin { get { return bottomMargin; } }
		/// <summary>
		///		Gets the left corner on the top margin. By default, the corner is not visible because all
		///		margins are not visible (See <see cref="LeftMargin"/>).
		/// </summary>
		protected ICornerControl LeftTopCorner { get { return leftTopCorner; } }
		/// <summary>
		///		Gets the left corner on the bottom margin. By default, the corner is not visible because all
		///		margins are not visible (See <see cref="LeftMargin"/>).
		/// </summary>
		protected ICornerControl LeftBottomCorner { get { return leftBottomCorner; } }
		/// <summary>
		///		Gets the right corner on the top margin. By default, the corner is not visible because all
		///		margins are not visible (See <see cref="LeftMargin"/>).
		/// </summary>
		protected ICornerControl RightTopCorner { get { return rightTopCorner; } }
		/// <summary>
		///		Gets the right corner on the bottom margin. By default, the corner is not visible because all
		///		margins are not visible (See <see cref="LeftMargin"/>).
		/// </summary>
		protected ICornerControl RightBottomCorner { get { return rightBottomCorner; } }
		/// <summary>
		///		Gets or sets a <see cref="ScrollablePanelClient"/> displayed inside the margins and corners.
		///		This control can be <b>null</b>.
		///	</summary>
		/// <remarks>
		///		This control will instantly be added to the <see cref="Controls"/> collection of this 
		///		<see cref="ScrollablePanel"/>.
		/// </remarks>
		protected ScrollablePanelClient ContentsControl
		{
			get { return contentsControl; }
			set
			{
				SuspendLayout();

				if (contentsControl != null)
				{
					contentsControl.Visible = false;
					contentsControl.Parent = null;
				}

				contentsControl = value;

				if (contentsControl != null)
				{
					isUpdateChild = true;
					contentsControl.Visible = false;
					contentsControl.Parent = this;
				}

				PerformLayout(this, null);
				ResumeLayout();
			}
		}

		/// <summary>
		///		This event will be raised when the origin of the contents's client area changes.
		/// </summary>
		protected event EventHandler ViewOriginChanged;
		/// <summary>
		///		Occurs when the layout of the control or the content of a control occurs.
		///	</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="LayoutEventArgs"/> that contains the event data.</param> 
		private void ScrollablePanel_Layout(object sender, LayoutEventArgs e)
		{
			// Z-order is fixed on the first layout after any child changes, before the early
			// return so child-triggered layouts also apply it.
			if (isUpdateChild)
			{
				isUpdateChild = false;
				UpdateChildIndex();
			}

			// Layouts caused by a child change only reorder children; the full layout runs only
			// for this panel itself.
			if (e.AffectedControl != this && e.AffectedControl != null)
				return;

			bool hVisible, vVisible;
			GetScrollVisible(out hVisible, out vVisible);

			Size client = GetClientViewSize(hVisible, vVisible);
			Rectangle view = GetContentsViewBounds(client);
			Rectangle rect = ViewSizeToLogicalRect(view.Size);
			// The origin is adjusted to the final view size only after scroll bar visibility is
			// decided, since visibility changes the view size.
			viewOrigin = ViewSizeToViewOrigin(view.Size, viewOrigin);

			if (hVisible)
			{
				ScrollBarInfo info = new ScrollBarInfo(rect.X, rect.Width, viewOrigin.X, view.Width);		// Résolution
				info.Apply(hScrollBar);
				// The horizontal bar sits just below the client area and spans its width, leaving
				// the corner under the vertical bar empty.
				hScrollBar.Bounds = new Rectangle(0, client.Height, client.Width, hScrollBar.Height);	// Affichage
			}
			hScrollBar.Visible = hVisible;

			if (vVisible)
			{
				ScrollBarInfo info = new ScrollBarInfo(rect.Y, rect.Height, viewOrigin.Y, view.Height);		// Résolution
				info.Apply(vScrollBar);
				vScrollBar.Bounds = new Rectangle(client.Width, 0, vScrollBar.Width, client.Height);	// Affichage
			}
			vScrollBar.Visible = vVisible;

			// Corners are laid out before margins; margins depend on corner visibility and mode,
			// not on corner bounds.
			leftTopCorner.UpdateLayout(client);
			leftBottomCorner.UpdateLayout(client);
			rightTopCorner.UpdateLayout(client);
			rightBottomCorner.UpdateLayout(client);
			leftMargin.UpdateLayout(client);
			rightMargin.UpdateLayout(client);
			topMargin.UpdateLayout(client);
			bottomMargin.UpdateLayout(client);
			if (contentsControl != null)
			{
				contentsControl.Bounds = view;
				contentsControl.Visible = true;
			}

			// The origin is pushed to the children last, once their bounds are final.
			UpdateViewOrigin();
		}
		/// <summary>
		///		Occurs when a mouse button is pressed while the pointer is over a control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		private void ScrollablePanel_MouseDown(object sender, MouseEventArgs e)
		{
			QuerySetFocus();
		}
		/// <summary>
		///		Scrolls the client area.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		protected void ScrollablePanel_MouseWheel(object sender, MouseEventArgs e)
		{
			// The wheel only scrolls vertically, and only when there is something to scroll.
			if (!vScrollBar.Visible || !vScrollBar.Enabled)
				return;

			int y = vScrollBar.Value;
			// One wheel notch moves SmallChange times the user's lines-per-notch; Delta is
			// positive when rolling away from the user, so it scrolls up. Example: SmallChange 10,
			// 3 lines, Delta 120 of 120 gives -30.
			y += -vScrollBar.SmallChange * SystemInformation.MouseWheelScrollLines *
				e.Delta / SystemInformation.MouseWheelScrollDelta;

			if (e.Delta > 0)
				y = Math.Max(y, vScrollBar.Minimum);
			if (e.Delta < 0)
				y = Math.Min(y, vScrollBar.Maximum - vScrollBar.LargeChange + 1);

			SetViewOrigin(new Point(viewOrigin.X, y), true);
		}
		/// <summary>
		///		Scrolls the client area directly in relation to the contents of the scroll bar.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="ScrollEventArgs"/> that contains the event data.</param>
		private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			QuerySetFocus();
			// While dragging the thumb only the origin is pushed to children, avoiding a full
			// layout per move; the full layout runs on release.
			SetViewOrigin(new Point(e.NewValue, viewOrigin.Y), e.Type != ScrollEventType.ThumbTrack);
			if (e.Type == ScrollEventType.EndScroll)
				PerformLayout(this, null);
			// Repaints at once so the contents follow the thumb during a drag.
			Update();
		}
		/// <summary>
		///		Scrolls the client area directly in relation to the contents of the scroll bar.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="ScrollEventArgs"/> that contains the event data.</param>
		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			QuerySetFocus();
			SetViewOrigin(new Point(viewOrigin.X, e.NewValue), e.Type != ScrollEventType.ThumbTrack);
			if (e.Type == ScrollEventType.EndScroll)
				PerformLayout(this, null);
			Update();
		}
		/// <summary>
		///		Updates all properties of controls based on the current origin.
		/// </summary>
		private void UpdateViewOrigin()
		{
			leftMargin.UpdateViewOrigin(viewOrigin.Y);
			rightMargin.UpdateViewOrigin(viewOrigin.Y);
			topMargin.UpdateViewOrigin(viewOrigin.X);
			bottomMargin.UpdateViewOrigin(viewOrigin.X);
			if (contentsControl != null)
				contentsControl.ViewOrigin = viewOrigin;
			// Disabled bars are skipped because their range may not include the origin.
			if (hScrollBar.Visible && hScrollBar.Enabled)
				hScrollBar.Value = viewOrigin.X;
			if (vScrollBar.Visible && vScrollBar.Enabled)
				vScrollBar.Value = viewOrigin.Y;
		}
		/// <summary>
		///		Sets the value of <see cref="ViewOrigin"/> and calls <see cref="ViewOriginChanged"/> if
		///		a change occurs.
		/// </summary>
		/// <param name="value">The new value.</param>
		/// <param name="updateLayout">Determines whether a layout should or not be done.</param>
		private void SetViewOrigin(Point value, bool updateLayout)
		{
			if (viewOrigin == value)
				return;

			viewOrigin = value;


			// Without a layout, scroll bar ranges and visibility are not recomputed, only child
			// origins and bar values.
			if (updateLayout)
				PerformLayout(this, null);
			else
				UpdateViewOrigin();

			if (ViewOriginChanged != null)
				ViewOriginChanged(this, EventArgs.Empty);
		}
		/// <summary>
		///		Calculates the client area where a presenter control should be.
		/// </summary>
		/// <param name="client">The size of the client area of this <see cref="ScrollablePanel"/>.</param>
		/// <returns>The rectangle defining the presenter view.</returns>
		private Rectangle GetContentsViewBounds(Size client)
		{
			int x = 0, y = 0, right = client.Width, bottom = client.Height;
			if (leftMargin.Visible)
				x += leftMargin.Size;
			if (topMargin.Visible)
				y += topMargin.Size;
			if (rightMargin.Visible)
				right -= rightMargin.Size;
			if (bottomMargin.Visible)
				bottom -= bottomMargin.Size;
			return Rectangle.FromLTRB(x, y, right, bottom);
		}
		/// <summary>
		///		Calculates the client area where the presenter will be displayed, according to visible
		///		scroll bars.
		/// </summary>
		/// <param name="hScrollVisible">Determines whether the horizontal scroll bar is visible.</param>
		/// <param name="vScrollVisible">Determines whether the vertical scroll bar is visible.</param>
		/// <returns>The size of the presenter view.</returns>
		private Size GetClientViewSize(bool hScrollVisible, bool vScrollVisible)
		{
			Size clientSize = ClientSize;
			if (vScrollVisible)
				clientSize.Width -= vScrollBar.Width;
			if (hScrollVisible)
				clientSize.Height -= hScrollBar.Height;
			return clientSize;
		}
		/// <summary>
		///		Calculates if scroll bars are visible, regarding to the current <see cref="HScrollMode"/> and
		///		<see cref="VScrollMode"/>.
		/// </summary>
		/// <param name="hScrollVisible">
		///		When this method returns, this parameter is set to
		///		<see cref="HorizontalScroll.Visible">Visible</see> of horizontal scroll bar.
		/// </param>
		/// <param name="vScrollVisible">
		///		When this method returns, this parameter is set to
		///		<see cref="HorizontalScroll.Visible">Visible</see> of vertical scroll bar.
		/// </param>
		private void GetScrollVisible(out bool hScrollVisible, out bool vScrollVisible)
		{
			// Scroll bars are measured against the view without any bars. If the view cannot even
			// hold a bar's thickness, no bar is shown.
			Size size = GetContentsViewBounds(GetClientViewSize(false, false)).Size;
			if (size.Width < vScrollBar.Width ||
				size.Height < hScrollBar.Height)
			{
				hScrollVisible = false;
				vScrollVisible = false;
				return;
			}

			ScrollMode newHScrollMode, newVScrollMode;
			Point viewOriginConvert;
			ScrollBarInfo info;
			Rectangle logicalRect;

			newHScrollMode = hScrollMode;
			newVScrollMode = vScrollMode;

			// With both bars on Auto, each axis is first tested against the full view, so a bar
			// that is needed anyway is fixed before the other axis accounts for its space.
			if (newHScrollMode == ScrollMode.Auto &&
				newVScrollMode == ScrollMode.Auto)
			{
				logicalRect = ViewSizeToLogicalRect(size);
				viewOriginConvert = ViewSizeToViewOrigin(size, viewOrigin);
				info = new ScrollBarInfo(logicalRect.X, logicalRect.Width, viewOriginConvert.X, size.Width);
				if (info.Scrollable)
					newHScrollMode = ScrollMode.ShowAlways;
				info = new ScrollBarInfo(logicalRect.Y, logicalRect.Height, viewOriginConvert.Y, size.Height);
				if (info.Scrollable)
					newVScrollMode = ScrollMode.ShowAlways;
			}

			Size view = size;
			if (newHScrollMode == ScrollMode.Auto)
			{
				// A shown vertical bar narrows the view, which can make the horizontal bar needed
				// too.
				if (newVScrollMode == ScrollMode.ShowAlways)
					view.Width -= vScrollBar.Width;
				logicalRect = ViewSizeToLogicalRect(view);
				viewOriginConvert = ViewSizeToViewOrigin(view, viewOrigin);
				info = new ScrollBarInfo(logicalRect.X, logicalRect.Width, viewOriginConvert.X, view.Width);
				if (info.Scrollable)
					newHScrollMode = ScrollMode.ShowAlways;
			}
			if (newVScrollMode == ScrollMode.Auto)
			{
				// Checked after the horizontal bar so that a horizontal bar that became needed
				// shrinks the height used here.
				if (newHScrollMode == ScrollMode.ShowAlways)
					view.Height -= hScrollBar.Height;
				logicalRect = ViewSizeToLogicalRect(view);
				viewOriginConvert = ViewSizeToViewOrigin(view, viewOrigin);
				info = new ScrollBarInfo(logicalRect.Y, logicalRect.Height, viewOriginConvert.Y, view.Height);
				if (info.Scrollable)
					newVScrollMode = ScrollMode.ShowAlways;
			}

			hScrollVisible = (newHScrollMode == ScrollMode.ShowAlways);
			vScrollVisible = (newVScrollMode == ScrollMode.ShowAlways);
		}
		/// <summary>
		///		Updates index of controls.
		/// </summary>
		private void UpdateChildIndex()
		{
			// This order is the z-order front to back: corners and margins above the contents,
			// scroll bars at the back. Null entries are skipped so indices stay contiguous.
			List<Control> list = new List<Control>();
			list.Add(leftTopCorner.Control);
			list.Add(topMargin.Control);
			list.Add(rightTopCorner.Control);
			list.Add(leftMargin.Control);
			list.Add(contentsControl);
			list.Add(rightMargin.Control);
			list.Add(leftBottomCorner.Control);
			list.Add(bottomMargin.Control);
			list.Add(rightBottomCorner.Control);
			list.Add(hScrollBar);
			list.Add(vScrollBar);

			int index = 0;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null)
				{
					Controls.SetChildIndex(list[i], index);
					index++;
				}
			}
		}

		MarginControl leftMargin, rightMargin, topMargin, bottomMargin;
		CornerControl leftTopCorner, leftBottomCorner, rightTopCorner, rightBottomCorner;
		ScrollablePanelClient contentsControl;
		ScrollMode hScrollMode, vScrollMode;
		HScrollBar hScrollBar;
		VScrollBar vScrollBar;
		Point viewOrigin = new Point(0, 0);
		bool isUpdateChild;

		protected abstract void QuerySetFocus();
	}
}
