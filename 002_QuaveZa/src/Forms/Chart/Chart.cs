/*
 * Keeps a chart's graphs in a NotifyList and watches both the list and each graph. Any insert or
 * remove rehooks BoundsChanged on the current graphs, recomputes the union of their bounds, and
 * raises Invalidated. A graph's own bounds change does the same without rehooking. BoundsChanged
 * is raised only when the union actually differs. GetLayout snapshots the graphs together with one
 * mapping for drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using QuaveZa.Collections;

namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// The graphs of a chart. Invalidated is raised when the list changes, BoundsChanged when the
	/// union of the graphs' bounds changes.
	/// </summary>
	public class Chart
	{
		readonly NotifyList<IGraph> graphs = new NotifyList<IGraph>();
		/// <summary>
		/// The graphs currently subscribed to, kept apart from the list so that graphs already
		/// removed from it can still be unsubscribed.
		/// </summary>
		readonly List<IGraph> hooked = new List<IGraph>();
		RectangleF bounds = RectangleF.Empty;

		public event EventHandler Invalidated;
		public event EventHandler BoundsChanged;

		public Chart()
		{
			// Only the after-events are handled, so the list already holds its new contents. A set
			// raises both, so the handler runs twice.
			this.graphs.ItemsInserted += this.graphs_Changed;
			this.graphs.ItemsRemoved += this.graphs_Changed;
		}

		public IList<IGraph> Graphs
		{
			get { return this.graphs; }
		}

		public RectangleF Bounds
		{
			get { return this.bounds; }
		}

		public Layout GetLayout( Mapping2D mapping )
		{
			// The array is a snapshot, so later changes to Graphs do not affect a layout already
			// made.
			return new Layout( this.graphs.ToArray(), mapping );
		}

		void graphs_Changed( object sender, RangeEventArgs e )
		{
			// Every hook is dropped and rebuilt from the current list. This handles inserts and
			// removes alike, at a cost proportional to the number of graphs.
			foreach( IGraph graph in this.hooked ) graph.BoundsChanged -= this.graph_BoundsChanged;
			this.hooked.Clear();
			this.hooked.AddRange( this.graphs );
			foreach( IGraph graph in this.hooked ) graph.BoundsChanged += this.graph_BoundsChanged;
			this.UpdateBounds();
			if( this.Invalidated != null ) this.Invalidated( this, EventArgs.Empty );
		}

		void graph_BoundsChanged( object sender, EventArgs e )
		{
			this.UpdateBounds();
			if( this.Invalidated != null ) this.Invalidated( this, EventArgs.Empty );
		}

		void UpdateBounds()
		{
			// Graphs with empty bounds do not stretch the union.
			RectangleF union = RectangleF.Empty;
			foreach( IGraph graph in this.graphs ) {
				RectangleF r = graph.Bounds;
				// For example, bounds (0,0,10,10), Empty and (5,5,10,10) give the union
				// (0,0,15,15). If every graph is Empty, the union stays Empty.
				if( r == RectangleF.Empty ) continue;
				union = union == RectangleF.Empty ? r : RectangleF.Union( union, r );
			}
			// Invalidated is still raised by the callers even when this returns early.
			if( union == this.bounds ) return;
			this.bounds = union;
			if( this.BoundsChanged != null ) this.BoundsChanged( this, EventArgs.Empty );
		}

		/// <summary>
		/// The graphs with one mapping, ready to draw.
		/// </summary>
		public class Layout
		{
			readonly IGraph[] graphs;
			readonly Mapping2D mapping;

			internal Layout( IGraph[] graphs, Mapping2D mapping )
			{
				this.graphs = graphs;
				this.mapping = mapping;
			}

			public void Draw( Graphics g, Rectangle drawBounds )
			{
				// Graphs are drawn in list order, so later graphs paint over earlier ones.
				foreach( IGraph graph in this.graphs ) graph.Draw( g, drawBounds, this.mapping );
			}
		}
	}
}
