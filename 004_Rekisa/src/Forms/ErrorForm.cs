/*
 * Collects error messages from a DataManager and shows them in a read-only text box. The
 * constructor subscribes to the manager's ErrorOccured event and Dispose unsubscribes. Each event
 * is passed to the form's thread with BeginInvoke, and that call then shows the form and drains
 * every queued message. Clicking Close or a close by the user clears the text and hides the form
 * instead of destroying it.
 */
using RekisaLib;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Rekisa.Forms
{
	/// <summary>
	/// Error message were written at the end.
	/// </summary>
	public class ErrorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.Button button_Close;

		private System.ComponentModel.Container components = null;

		private DataManager manager;

		#region Windows Form デザイナ生成コード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			textBox = new TextBox();
			button_Close = new Button();
			this.SuspendLayout();
			// 
			// textBox
			// 
			textBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			textBox.Location = new System.Drawing.Point(8, 8);
			textBox.Multiline = true;
			textBox.Name = "textBox";
			textBox.ReadOnly = true;
			textBox.ScrollBars = ScrollBars.Both;
			textBox.Size = new System.Drawing.Size(426, 190);
			textBox.TabIndex = 0;
			textBox.Text = "";
			// 
			// button_Close
			// 
			button_Close.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			button_Close.DialogResult = DialogResult.Cancel;
			button_Close.Location = new System.Drawing.Point(354, 206);
			button_Close.Name = "button_Close";
			button_Close.TabIndex = 1;
			button_Close.Text = "閉じる";
			button_Close.Click += new System.EventHandler(this.button_Close_Click);
			// 
			// ErrorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = button_Close;
			this.ClientSize = new System.Drawing.Size(442, 236);
			this.Controls.Add(button_Close);
			this.Controls.Add(textBox);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ErrorForm";
			this.Text = "エラーが発生しました";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ErrorForm_Closing);
			this.ResumeLayout(false);
		}

		#endregion

		public ErrorForm(Form owner, DataManager manager)
		{
			InitializeComponent();
			this.manager = manager;

			Owner = owner;
			// Forcing the window handle to exist is needed because BeginInvoke requires a handle,
			// even before the form has ever been shown.
			CreateControl();
			IntPtr hWnd = Handle;

			manager.ErrorOccured += new NoParamMethod(OnErrorOccured);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			manager.ErrorOccured -= new NoParamMethod(OnErrorOccured);
			base.Dispose(disposing);
		}
		private void button_Close_Click(object sender, System.EventArgs e)
		{
			textBox.Text = "";
			Hide();
		}

		private void ErrorForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			FormClosingEventArgs fe = e as FormClosingEventArgs;
			// Closes not started by the user, such as the owner closing or application exit, go
			// ahead normally.
			if (fe != null && fe.CloseReason != CloseReason.UserClosing)
			{
				return;
			}
			// A close by the user is cancelled so the form is only hidden and stays subscribed to ErrorOccured
			// for later errors.
			e.Cancel = true;
			textBox.Text = "";
			Hide();
		}

		private void OnErrorOccured()
		{
			// BeginInvoke queues the work on the form's thread without waiting, so whoever raised
			// the event is not blocked.
			BeginInvoke( new NoParamMethod(OnErrorOccured_Impl) );
		}
		private void OnErrorOccured_Impl()
		{
			// Mono scales a form by its font when it is first shown (AutoScaleBaseSize), so the
			// size it was given is set again.
			Size size = Size;
			Show();
			Size = size;
			
			string errMsg;
			// Loops until PopErrorMessage returns null, appending each message with CRLF, so
			// messages queued between events all appear in one pass.
			while( (errMsg = manager.PopErrorMessage()) != null )
			{
				textBox.Text = textBox.Text + errMsg;
				textBox.Text = textBox.Text + "\r\n";
			}
		}
	}
}
