using System.Windows.Forms;

namespace QuaveZa.Forms
{
	/// <summary>
	/// The floating window of a TreeLayout node. Closing it or pressing Esc hides the node;
	/// CloseEx closes the window for good.
	/// </summary>
	public class TreeLayoutWindow : Form
	{
		readonly TreeLayout.ControlNode node;
		bool closeEx;

		public TreeLayoutWindow( TreeLayout owner, TreeLayout.ControlNode node )
		{
			this.node = node;
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.ShowInTaskbar = false;
			// The owner places the window at its saved bounds.
			this.StartPosition = FormStartPosition.Manual;
			this.KeyPreview = true;
			this.Text = node.Control.Text;
			this.Owner = owner.FindForm();
			node.Control.Parent = this;
			node.Control.Dock = DockStyle.Fill;
		}

		public void CloseEx()
		{
			this.closeEx = true;
			this.Close();
			this.Dispose();
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			if( e.KeyCode == Keys.Escape ) {
				this.node.Visible = false;
				e.Handled = true;
			}
			base.OnKeyDown( e );
		}

		protected override void OnFormClosing( FormClosingEventArgs e )
		{
			if( !this.closeEx && e.CloseReason == CloseReason.UserClosing ) {
				e.Cancel = true;
				this.node.Visible = false;
			}
			base.OnFormClosing( e );
		}
	}
}
