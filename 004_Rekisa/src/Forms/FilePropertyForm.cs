/*
 * Builds a small read-only dialog that lists a text item's title, path, encoding, line count and
 * modified time. It also shows how many line groups differ from the left and right neighbours. The
 * text is built once when the form is constructed and does not update afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RekisaLib.Diff;
using RekisaLib.Text;

namespace Rekisa.Forms.FormUtility
{
	/// <summary>
	/// ファイル情報: what the active text item and its neighbouring diffs hold.
	/// </summary>
	public class FilePropertyForm : Form
	{
		public FilePropertyForm( TextItem item, TextDiff left, TextDiff right )
		{
			this.Text = "ファイル情報";
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ShowInTaskbar = false;
			this.ClientSize = new Size( 420, 220 );

			var textBox = new TextBox();
			textBox.Multiline = true;
			textBox.ReadOnly = true;
			textBox.ScrollBars = ScrollBars.Both;
			textBox.WordWrap = false;
			textBox.Dock = DockStyle.Fill;
			textBox.Text = MakeText( item, left, right );

			var ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Dock = DockStyle.Bottom;

			this.Controls.Add( textBox );
			this.Controls.Add( ok );
			// The one button serves as both accept and cancel, so Enter and Esc both close the
			// dialog with OK.
			this.AcceptButton = ok;
			this.CancelButton = ok;
		}

		static string MakeText( TextItem item, TextDiff left, TextDiff right )
		{
			// One "label:<tab>value" line per field, joined with CRLF so the multiline TextBox
			// shows separate lines.
			return string.Join( "\r\n", new string[] {
				"タイトル:\t" + item.Title,
				"パス:\t" + item.LocalFilePath,
				"エンコーディング:\t" + item.EncodingName,
				"行数:\t" + ( item.IsReady ? item.LineCount.ToString() : "-" ),
				"更新日時:\t" + item.ModifyTime.ToString(),
				"左との相違:\t" + DiffCount( left ),
				"右との相違:\t" + DiffCount( right ),
			} );
		}

		/// <summary>The number of differing line groups, "-" with no neighbour or before the diff is ready.</summary>
		static string DiffCount( TextDiff diff )
		{
			if( diff == null || !diff.IsReady ) return "-";
			int count = 0;
			// Counts the groups that IsNonDiffGroup rejects, meaning the groups that differ.
			for( int i = 0; i < diff.line.Count; i++ ) {
				if( !diff.line.IsNonDiffGroup( i ) ) count++;
			}
			return count.ToString();
		}
	}
}
