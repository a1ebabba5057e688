using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Rekisa.Forms
{
	public class AboutDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox_AppInfo;
		private System.Windows.Forms.Button button_Close;
		private System.Windows.Forms.TextBox textBox_Copyright;
        
		private System.ComponentModel.Container components = null;

		public AboutDialog()
		{
			InitializeComponent();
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
			base.Dispose( disposing );
		}

		#region Windows Form デザイナにより生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox_AppInfo = new System.Windows.Forms.TextBox();
			this.button_Close = new System.Windows.Forms.Button();
			this.textBox_Copyright = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox_AppInfo
			// 
			this.textBox_AppInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox_AppInfo.Location = new System.Drawing.Point(16, 21);
			this.textBox_AppInfo.Name = "textBox_AppInfo";
			this.textBox_AppInfo.ReadOnly = true;
			this.textBox_AppInfo.Size = new System.Drawing.Size(288, 12);
			this.textBox_AppInfo.TabIndex = 0;
			this.textBox_AppInfo.TabStop = false;
			this.textBox_AppInfo.Text = "Rekisa version x.yy.zzz";
			// 
			// button_Close
			// 
			this.button_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Close.Location = new System.Drawing.Point(328, 56);
			this.button_Close.Name = "button_Close";
			this.button_Close.Size = new System.Drawing.Size(72, 24);
			this.button_Close.TabIndex = 1;
			this.button_Close.Text = "閉じる";
			// 
			// textBox_Copyright
			// 
			this.textBox_Copyright.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox_Copyright.Location = new System.Drawing.Point(16, 48);
			this.textBox_Copyright.Name = "textBox_Copyright";
			this.textBox_Copyright.ReadOnly = true;
			this.textBox_Copyright.Size = new System.Drawing.Size(288, 12);
			this.textBox_Copyright.TabIndex = 2;
			this.textBox_Copyright.TabStop = false;
			this.textBox_Copyright.Text = "";
			// 
			// AboutDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.button_Close;
			this.ClientSize = new System.Drawing.Size(416, 96);
			this.Controls.Add(this.textBox_Copyright);
			this.Controls.Add(this.button_Close);
			this.Controls.Add(this.textBox_AppInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Rekisa のバージョン情報";
			this.Load += new System.EventHandler(this.AboutDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void AboutDialog_Load(object sender, System.EventArgs e)
		{
			System.Reflection.Assembly asm = System.Reflection.Assembly.GetAssembly(typeof(AboutDialog));
			Version verObj = asm.GetName().Version;

			string appName = "";
			foreach( Attribute attr in asm.GetCustomAttributes(true) )
			{
				System.Reflection.AssemblyTitleAttribute titleAttr = attr as System.Reflection.AssemblyTitleAttribute;
				if( titleAttr != null )
				{
					appName = titleAttr.Title;
				}
				System.Reflection.AssemblyCopyrightAttribute copyAttr = attr as System.Reflection.AssemblyCopyrightAttribute;
				if( copyAttr != null )
				{
					textBox_Copyright.Text = copyAttr.Copyright;
				}
			}

			// Only Major, Minor and Build are shown, and Build is left-padded to three digits, so
			// version 1.2.5 reads 1.2.005 while build 1234 stays 1234.
			textBox_AppInfo.Text = appName + " version " + verObj.Major.ToString() + "." + verObj.Minor + "." + AppendFirstChars(verObj.Build.ToString(), 3, '0');
		}
		/// <summary>
		/// Pads str on the left with appendChar up to resultLength and returns it unchanged if it
		/// is already that long, so ("7", 3, '0') gives "007".
		/// </summary>
		private string AppendFirstChars(string str, int resultLength, char appendChar)
		{
			if( resultLength <= str.Length )
				return str;

			return new string(appendChar, resultLength - str.Length) + str;
		}
	}
}
