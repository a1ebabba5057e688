/*
 * A modal dialog that wraps a TreeLayoutEditor with OK and Cancel buttons. ShowDialogEx loads
 * layout data into the editor, shows the form, and returns the edited data only when the dialog
 * closes with OK.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuaveZa;

namespace QuaveZa.Forms
{
	public class TreeLayoutEditorForm : System.Windows.Forms.Form
	{ 
		IContainer components;
		Button button_Cancel;
		Button button_OK;
		TreeLayoutEditor treeLayoutEditor;

		public TreeLayoutEditorForm()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Returns null for any result other than OK, including closing the window.
		/// </summary>
		public TreeLayout.LayoutData ShowDialogEx(TreeLayout.LayoutData data, FunctionT<string, string> nameToTitle)
		{
			treeLayoutEditor.SetLayoutData(data, nameToTitle);

			if (ShowDialog() != DialogResult.OK) return null;
			return treeLayoutEditor.LayoutData;
		}
		/// <summary>
		/// Writes the edited layout back to the control only on OK; on cancel the control keeps its
		/// old layout.
		/// </summary>
		public void ShowDialogEx(TreeLayout control)
		{
			TreeLayout.LayoutData data = ShowDialogEx(control.TreeLayoutData, control.GetControlTitle);
			if (data == null) return;
			control.TreeLayoutData = data;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.treeLayoutEditor = new QuaveZa.Forms.TreeLayoutEditor();
			this.SuspendLayout();
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(382, 231);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 2;
			this.button_Cancel.Text = "キャンセル";
			// 
			// button_OK
			// 
			this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(301, 231);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 1;
			this.button_OK.Text = "OK";
			// 
			// treeLayoutEditor
			// 
			this.treeLayoutEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.treeLayoutEditor.Location = new System.Drawing.Point(12, 12);
			this.treeLayoutEditor.Name = "treeLayoutEditor";
			this.treeLayoutEditor.Size = new System.Drawing.Size(445, 213);
			this.treeLayoutEditor.TabIndex = 0;
			// 
			// TreeLayoutEditorForm
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(469, 266);
			this.Controls.Add(this.treeLayoutEditor);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TreeLayoutEditorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TreeLayoutEditorForm";
			this.ResumeLayout(false);

		}
	}
}
