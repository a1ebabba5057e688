/*
 * Lets the user type an encoding name and checks it on every edit by asking
 * System.Text.Encoding.GetEncoding to resolve it. The read-only description box shows either a
 * confirmation or the exception's message. The OK button is enabled only while the current text
 * resolves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using RekisaLib.Utility;

namespace Rekisa.Forms {
	public class SelectEncodingForm : System.Windows.Forms.Form {
		
		/// <summary>
		/// Public so the caller can read the chosen name after the dialog closes.
		/// </summary>
		public TextBox textBox_Encoding;
	    private System.Windows.Forms.TextBox textBox_Description;
	    private System.Windows.Forms.Button button_OK;
	    private System.Windows.Forms.Button button_Cancel;
		
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		public SelectEncodingForm () {
			
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			
			// TextChanged does not fire for the text set during designer setup, so the check runs
			// once here to match the initial state.
			UpdateEncodingDescription ();
		}
		
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose ( bool disposing ) {
			
			if ( disposing ) {
				if ( components != null ) {
					components.Dispose ();
				}
			}
			base.Dispose ( disposing );
		}
		
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナサポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.textBox_Encoding = new System.Windows.Forms.TextBox();
			this.textBox_Description = new System.Windows.Forms.TextBox();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBox_Encoding
			// 
			this.textBox_Encoding.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.textBox_Encoding.Location = new System.Drawing.Point(8, 8);
			this.textBox_Encoding.Name = "textBox_Encoding";
			this.textBox_Encoding.Size = new System.Drawing.Size(440, 19);
			this.textBox_Encoding.TabIndex = 0;
			this.textBox_Encoding.Text = "";
			this.textBox_Encoding.TextChanged += new System.EventHandler(this.textBox_Encoding_TextChanged);
			// 
			// textBox_Description
			// 
			this.textBox_Description.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_Description.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox_Description.Location = new System.Drawing.Point(8, 32);
			this.textBox_Description.Multiline = true;
			this.textBox_Description.Name = "textBox_Description";
			this.textBox_Description.ReadOnly = true;
			this.textBox_Description.Size = new System.Drawing.Size(440, 48);
			this.textBox_Description.TabIndex = 1;
			this.textBox_Description.Text = "";
			// 
			// button_OK
			// 
			this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(280, 88);
			this.button_OK.Name = "button_OK";
			this.button_OK.TabIndex = 2;
			this.button_OK.Text = "OK";
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(368, 88);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.TabIndex = 3;
			this.button_Cancel.Text = "キャンセル";
			// 
			// SelectEncodingForm
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(456, 126);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.textBox_Description);
			this.Controls.Add(this.textBox_Encoding);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(10000, 160);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(0, 160);
			this.Name = "SelectEncodingForm";
			this.ShowInTaskbar = false;
			this.Text = "エンコード名を入力してください";
			this.ResumeLayout(false);

		}
		#endregion

		private void textBox_Encoding_TextChanged(object sender, System.EventArgs e) {
			UpdateEncodingDescription ();
		}
		
		private void UpdateEncodingDescription () {
			
			try {
				
				// The returned Encoding is discarded; only whether this call throws matters.
				System.Text.Encoding.GetEncoding ( textBox_Encoding.Text );
				
				textBox_Description.Text   = "\"" + textBox_Encoding.Text + "\" は有効なエンコード名です。";
				button_OK.Enabled = true;
				
			} catch ( Exception error ) {
				
				textBox_Description.Text = error.Message;
				// Any failure disables OK, so the button cannot be clicked for a name that did not
				// resolve.
				button_OK.Enabled        = false;
			}
		}
		
	}
	
}
