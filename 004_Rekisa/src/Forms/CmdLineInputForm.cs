/*
 * A modal dialog for editing a multi-line command line. The OK and Cancel buttons close it through
 * their DialogResult, and CmdLine reads or fills the text box one line per array element.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Rekisa.Forms
{
	public class CmdLineInputForm : Form
	{
		private System.Windows.Forms.Button button_Ok;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.TextBox textBox_CmdLine;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CmdLineInputForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
            base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.textBox_CmdLine = new System.Windows.Forms.TextBox();
            this.button_Ok = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // textBox_CmdLine
            //
            this.textBox_CmdLine.AcceptsReturn = true;
            this.textBox_CmdLine.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_CmdLine.Location = new System.Drawing.Point(8, 8);
            this.textBox_CmdLine.Multiline = true;
            this.textBox_CmdLine.Name = "textBox_CmdLine";
            this.textBox_CmdLine.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox_CmdLine.Size = new System.Drawing.Size(512, 108);
            this.textBox_CmdLine.TabIndex = 0;
            this.textBox_CmdLine.Text = "";
            //
            // button_Ok
            //
            this.button_Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_Ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_Ok.Location = new System.Drawing.Point(352, 124);
            this.button_Ok.Name = "button_Ok";
            this.button_Ok.TabIndex = 1;
            this.button_Ok.Text = "&OK";
            //
            // button_Cancel
            //
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_Cancel.Location = new System.Drawing.Point(440, 124);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "キャンセル";
            //
            // CmdLineInputForm
            //
            this.AcceptButton = this.button_Ok;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(528, 158);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_Ok);
            this.Controls.Add(this.textBox_CmdLine);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(200, 104);
            this.Name = "CmdLineInputForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "コマンドラインを入力してください";
            this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Both accessors go straight to TextBox.Lines. Setting it before ShowDialog pre-fills the
		/// box, and reading it afterwards returns the edited lines.
		/// </summary>
		public string[] CmdLine {
			get {
				return textBox_CmdLine.Lines;
			}
			set {
				textBox_CmdLine.Lines = value;
			}
		}
	
	}
}
