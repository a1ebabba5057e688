/*
 * Maps a data range onto control pixels so that the visible ViewRange spans ControlViewSize
 * pixels, and keeps a linear Mapping from FullRange to control coordinates up to date. Changing
 * the view width, the full range, the Reverse flag or the control size rebuilds the mapping and
 * raises MappingChanged and ControlFullRangeChanged. Moving the view without changing its width
 * raises only ControlViewOriginChanged, since the scale is unchanged. With Reverse set the control
 * axis runs backwards: the view origin is the range end, and FixBegin and FixEnd swap roles.
 */
using System;
using System.Linq;
using QuaveZa.Drawing;
using QuaveZa.Threading;

namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// コントロールのビューポートを表します。
	/// </summary>
	public class ControlViewPort
	{
		public ControlViewPort() { UpdateMapping(); }
		/// <summary>
		/// Copies state but not event subscribers, so a copy can be changed freely without
		/// notifying anyone listening to the source. The mapping is taken as is rather than
		/// rebuilt.
		/// </summary>
		public ControlViewPort(ControlViewPort value)
		{
			if (value == null) throw new ArgumentNullException("value");
			this.expandMode = value.expandMode;
			this.fullRange = value.fullRange;
			this.viewRange = value.viewRange;
			this.controlViewSize = value.controlViewSize;
			this.mapping = value.mapping;
			this.reverse = value.reverse;
		}
		/// <summary>
		/// Chooses which edge of the view stays fixed when ViewSize or ControlViewSize changes;
		/// Free keeps the view width as the control resizes.
		/// </summary>
		ExpandMode expandMode = ExpandMode.FixBegin;
		public ExpandMode ExpandMode
		{
			get { return expandMode; }
			set { expandMode = value; }
		}
		bool reverse = false;
		public bool Reverse
		{
			get { return reverse; }
			set
			{
				if (reverse == value) return;
				reverse = value;
				UpdateMapping();
			}
		}
		FloatRange fullRange = new FloatRange(0, 1);
		public FloatRange FullRange
		{
			get { return fullRange; }
			set
			{
				if (value.Length <= 0) throw new ArgumentOutOfRangeException("value");
				if (fullRange == value) return;
				fullRange = value;
				UpdateMapping();
				UpdateControlFullRange();
			}
		}
		FloatRange viewRange = new FloatRange(0, 1);
		public FloatRange ViewRange
		{
			get { return viewRange; }
			set
			{
				if (value.Length <= 0) throw new ArgumentOutOfRangeException("value");
				float length = ViewSize;
				viewRange = value;
				// The mapping depends only on the view width, not its position, so a pure pan
				// keeps it and only reports the origin change.
				if (length == value.Length)
				{
					if (ControlViewOriginChanged != null) ControlViewOriginChanged(this, EventArgs.Empty);
				}
				else
				{
					UpdateMapping();
					UpdateControlFullRange();
				}
			}
		}
		public float ViewSize
		{
			get { return viewRange.Length; }
			set
			{
				if (value <= 0) throw new ArgumentOutOfRangeException("value");
				float viewBegin;

				// FixEnd keeps the end in place: a view 2..6 resized to width 2 becomes 4..6,
				// whereas FixBegin would give 2..4.
				if (ApplyReverse(expandMode, reverse) == ExpandMode.FixEnd) viewBegin = viewRange.End - value;
				else viewBegin = viewRange.Begin;
				ViewRange = new FloatRange(viewBegin, value);
			}
		}
		public float ViewOrigin
		{
			get
			{
				if (reverse) return viewRange.End;
				else return viewRange.Begin;
			}
			set
			{
				// In reverse mode the origin is the range end, so the width is subtracted to get
				// the Begin that FloatRange takes.
				if (reverse) value -= viewRange.Length;
				ViewRange = new FloatRange(value, viewRange.Length);
			}
		}
		Mapping mapping;
		public Mapping Mapping { get { return mapping; } }

		int controlViewSize = 1;
		public int ControlViewSize
		{
			get { return controlViewSize; }
			set
			{
				if (value <= 0) throw new ArgumentOutOfRangeException("value");
				int oldControlSize = controlViewSize;
				controlViewSize = value;
				// This keeps the units per pixel constant: if the control grows from 100 to 200
				// pixels, a view width of 4 becomes 8. In Free mode the width stays and the scale
				// changes instead.
				if (expandMode != ExpandMode.Free) ViewSize *= (float)value / oldControlSize;
				UpdateMapping();
				UpdateControlFullRange();

			}
		}
		public int ControlViewOrigin
		{
			get { return (int)Math.Round(mapping.ToDest(ViewOrigin)); }
			set
			{
				// Skipping an unchanged pixel value stops the exact origin from snapping to the
				// rounded pixel's source value.
				if (ControlViewOrigin == value) return;
				ViewOrigin = mapping.ToSrc(value);
			}
		}
		public int ControlFullRange
		{
			get
			{
				// In reverse mode the mapped range has a negative length, so it is flipped to a
				// positive span before it is widened to whole pixels.
				FloatRange r = mapping.ToDest(fullRange);
				if (reverse)
				{
					r.Begin = r.End;
					r.Length = -r.Length;
				}
				return FloatRange.InflateToInt(r).Length;
			}
		}
		/// <summary>
		/// 現在のビューの幅と原点を維持したまま、指定したサイズのコントロールに表示した時のコントロールの原点を返します。
		/// </summary>
		public int GetControlViewOrigin(int controlViewSize, int viewOrigin)
		{
			// Works on a copy so that this instance and its events stay untouched.
			ControlViewPort p = new ControlViewPort(this);
			p.ControlViewSize = Math.Max(controlViewSize, 1);
			p.ControlViewOrigin = viewOrigin;
			return p.ControlViewOrigin;
		}
		/// <summary>
		/// 現在のスケールを維持したまま、指定したサイズのコントロールに表示した時に、ビュー全体を表示するのに必要なコントロールのサイズを返します。
		/// </summary>
		public int GetControlFullRange(int controlViewSize)
		{
			ControlViewPort p = new ControlViewPort(this);
			p.ControlViewSize = Math.Max(controlViewSize, 1);
			return p.ControlFullRange;
		}

		public event EventHandler MappingChanged;
		public event EventHandler ControlViewOriginChanged;
		public event EventHandler ControlFullRangeChanged;

		void UpdateMapping()
		{
			// Pixel length of the whole range is fullRange.Length * controlViewSize /
			// viewRange.Length. For example, a full range of 10, a 100-pixel control and a view
			// width of 2 give 0..500.
			FloatRange controlRange = new FloatRange(0, fullRange.Length * controlViewSize / viewRange.Length);
			if (reverse)
			{
				// Reversed, the range runs from 500 with length -500, so fullRange.Begin maps to
				// the far pixel edge.
				controlRange.Begin = controlRange.End;
				controlRange.Length = -controlRange.Length;
			}
			this.mapping = new Mapping(fullRange, controlRange);
			if (MappingChanged != null) MappingChanged(this, EventArgs.Empty);
		}
		void UpdateControlFullRange()
		{
			if (ControlFullRangeChanged != null) ControlFullRangeChanged(this, EventArgs.Empty);
		}
		static ExpandMode ApplyReverse(ExpandMode mode, bool reverse)
		{
			if (!reverse) return mode;
			switch (mode)
			{
				case ExpandMode.FixBegin:
					return ExpandMode.FixEnd;
				case ExpandMode.FixEnd:
					return ExpandMode.FixBegin;
				default:
					return mode;
			}
		}
	}
}
