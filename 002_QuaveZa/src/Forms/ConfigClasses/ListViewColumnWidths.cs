/*
 * Saves ListView column widths and restores them by matching on column Name rather than on
 * position, so a column with no saved entry keeps its current width.
 */
using System.Windows.Forms;

using QuaveZa;
using QuaveZa.Collections;
using QuaveZa.Xml;


namespace QuaveZa.Forms.ConfigClasses
{
	[XRoot( "lvclmwidths" )]
	public class ListViewColumnWidths
	{
		public ListViewColumnWidth[]	Columns	= EmptyArray<ListViewColumnWidth>.Instance;

		/// <summary>
		/// Replaces Columns entirely, with the entries in the view's current column order.
		/// </summary>
		public void Save( ListView view )
		{
			Columns	= new ListViewColumnWidth[view.Columns.Count];
			for ( int i = 0 ; i < Columns.Length ; i++ ) {
				Columns[i]	= new ListViewColumnWidth( view.Columns[i] );
			}
		}
		public void Restore( ListView view )
		{
			foreach ( ColumnHeader col in view.Columns ) {
				var width	= Find( col.Name );
				if ( width != null ) {
					col.Width	= width.Width;
				}
			}
		}
		/// <summary>
		/// A column with a null or empty Name never matches, so its width is saved but never
		/// restored. If two saved entries share a name, the first one wins.
		/// </summary>
		ListViewColumnWidth Find( string name )
		{
			if ( name == null || name.Length == 0 ) return null;
			foreach ( var col in Columns ) {
				if ( col.Name == name ) return col;
			}
			return null;
		}
	}

	public class ListViewColumnWidth
	{
		public string	Name;
		public int		Width;

		public ListViewColumnWidth() { }
		public ListViewColumnWidth( ColumnHeader column )
		{
			Name	= column.Name;
			Width	= column.Width;
		}
	}
}
