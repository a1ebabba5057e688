/*
 * Find dialog that edits a shared FindConfig and asks the ViewManager to search. The constructor
 * copies the config into the controls. Each find button copies the controls back, calls Find with
 * true for next or false for previous, then reactivates the dialog. Closing only hides the form,
 * so the same instance and its entries stay available for reuse.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Rekisa.Forms
{
	using Config;

	public class FindForm : Form
	{
		private Label label1;
		private TextBox textBox_keyword;
		private CheckBox checkBox_noIgnoreCase;
		private CheckBox checkBox_overFile;
		private Button button_findNext;
		private Button button_findPrev;
		private CheckBox checkBox_inDiffRange;
		private CheckBox checkBox_useRegex;
		private Button button_close;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components = null;
		private FindConfig findConfig;
		private RekisaLib.ViewManager viewManager;

		public FindForm( FindConfig config, RekisaLib.ViewManager manager )
		{
			InitializeComponent();

			findConfig = config;
			viewManager = manager;

			LoadFormItem();
		}

	#region Free

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
			
	#endregion

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタを使用して変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof(FindForm) );
			this.label1 = new System.Windows.Forms.Label();
			this.textBox_keyword = new System.Windows.Forms.TextBox();
			this.checkBox_noIgnoreCase = new System.Windows.Forms.CheckBox();
			this.checkBox_inDiffRange = new System.Windows.Forms.CheckBox();
			this.checkBox_overFile = new System.Windows.Forms.CheckBox();
			this.checkBox_useRegex = new System.Windows.Forms.CheckBox();
			this.button_findNext = new System.Windows.Forms.Button();
			this.button_findPrev = new System.Windows.Forms.Button();
			this.button_close = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// label1
			//
			this.label1.Location = new System.Drawing.Point( 8, 10 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 112, 16 );
			this.label1.TabIndex = 0;
			this.label1.Text = "検索する文字列(&N):";
			//
			// textBox_keyword
			//
			this.textBox_keyword.Anchor =
				( (System.Windows.Forms.AnchorStyles)
				( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				  | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.textBox_keyword.Location = new System.Drawing.Point( 120, 8 );
			this.textBox_keyword.Name = "textBox_keyword";
			this.textBox_keyword.Size = new System.Drawing.Size( 328, 19 );
			this.textBox_keyword.TabIndex = 1;
			this.textBox_keyword.Text = "";
			//
			// checkBox_noIgnoreCase
			//
			this.checkBox_noIgnoreCase.Location = new System.Drawing.Point( 8, 48 );
			this.checkBox_noIgnoreCase.Name = "checkBox_noIgnoreCase";
			this.checkBox_noIgnoreCase.Size = new System.Drawing.Size( 200, 16 );
			this.checkBox_noIgnoreCase.TabIndex = 2;
			this.checkBox_noIgnoreCase.Text = "大文字と小文字を区別する(&C)";
			//
			// checkBox_inDiffRange
			//
			this.checkBox_inDiffRange.Location = new System.Drawing.Point( 8, 64 );
			this.checkBox_inDiffRange.Name = "checkBox_inDiffRange";
			this.checkBox_inDiffRange.Size = new System.Drawing.Size( 200, 16 );
			this.checkBox_inDiffRange.TabIndex = 3;
			this.checkBox_inDiffRange.Text = "差分領域のみを検索対象とする(&D)";
			//
			// checkBox_overFile
			//
			this.checkBox_overFile.Location = new System.Drawing.Point( 8, 80 );
			this.checkBox_overFile.Name = "checkBox_overFile";
			this.checkBox_overFile.Size = new System.Drawing.Size( 200, 16 );
			this.checkBox_overFile.TabIndex = 4;
			this.checkBox_overFile.Text = "ファイルを超えて検索(&O)";
			//
			// checkBox_useRegex
			//
			this.checkBox_useRegex.Location = new System.Drawing.Point( 8, 96 );
			this.checkBox_useRegex.Name = "checkBox_useRegex";
			this.checkBox_useRegex.Size = new System.Drawing.Size( 200, 16 );
			this.checkBox_useRegex.TabIndex = 5;
			this.checkBox_useRegex.Text = "正規表現を使用する(&R)";
			//
			// button_findNext
			//
			this.button_findNext.Anchor =
				( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			this.button_findNext.Location = new System.Drawing.Point( 352, 32 );
			this.button_findNext.Name = "button_findNext";
			this.button_findNext.Size = new System.Drawing.Size( 96, 23 );
			this.button_findNext.TabIndex = 6;
			this.button_findNext.Text = "次を検索(&F)";
			this.button_findNext.Click += new System.EventHandler( this.button_findNext_Click );
			//
			// button_findPrev
			//
			this.button_findPrev.Anchor =
				( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			this.button_findPrev.Location = new System.Drawing.Point( 352, 56 );
			this.button_findPrev.Name = "button_findPrev";
			this.button_findPrev.Size = new System.Drawing.Size( 96, 23 );
			this.button_findPrev.TabIndex = 7;
			this.button_findPrev.Text = "前を検索(&P)";
			this.button_findPrev.Click += new System.EventHandler( this.button_findPrev_Click );
			//
			// button_close
			//
			this.button_close.Anchor =
				( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			this.button_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_close.Location = new System.Drawing.Point( 352, 88 );
			this.button_close.Name = "button_close";
			this.button_close.Size = new System.Drawing.Size( 96, 23 );
			this.button_close.TabIndex = 8;
			this.button_close.TabStop = false;
			this.button_close.Text = "閉じる(&C)";
			this.button_close.Click += new System.EventHandler( this.button_close_Click );
			//
			// FindForm
			//
			this.AcceptButton = this.button_findNext;
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 12 );
			this.CancelButton = this.button_close;
			this.ClientSize = new System.Drawing.Size( 456, 118 );
			this.Controls.Add( this.button_close );
			this.Controls.Add( this.button_findPrev );
			this.Controls.Add( this.button_findNext );
			this.Controls.Add( this.checkBox_useRegex );
			this.Controls.Add( this.checkBox_overFile );
			this.Controls.Add( this.checkBox_inDiffRange );
			this.Controls.Add( this.checkBox_noIgnoreCase );
			this.Controls.Add( this.textBox_keyword );
			this.Controls.Add( this.label1 );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size( 100000, 144 );
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size( 336, 144 );
			this.Name = "FindForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "検索";
			this.Closing += new System.ComponentModel.CancelEventHandler( this.FindForm_Closing );
			this.ResumeLayout( false );
		}
		#endregion
			
	#region FormEvent

		/// <summary>
		/// Cancelling the close keeps the form alive; the close button and Esc, as CancelButton,
		/// also only hide it.
		/// </summary>
		private void FindForm_Closing( object sender, CancelEventArgs e )
		{
			Hide();
			e.Cancel = true;
		}

		private void button_close_Click( object sender, System.EventArgs e )
		{
			Hide();
		}

		/// <summary>
		/// SaveFormItem runs first so findConfig holds the current entries when it is passed to
		/// Find; Activate then brings the dialog back to the front.
		/// </summary>
		private void button_findNext_Click( object sender, System.EventArgs e )
		{
			SaveFormItem();
			viewManager.Find( findConfig, true );
			Activate();
		}

		private void button_findPrev_Click( object sender, System.EventArgs e )
		{
			SaveFormItem();
			viewManager.Find( findConfig, false );
			Activate();
		}
			
	#endregion

		private void LoadFormItem()
		{
			textBox_keyword.Text = findConfig.Text;
			checkBox_noIgnoreCase.Checked = findConfig.NoIgnoreCase;
			checkBox_inDiffRange.Checked = findConfig.InDiffRange;
			checkBox_overFile.Checked = findConfig.OverFile;
			checkBox_useRegex.Checked = findConfig.UseRegex;
		}

		public void SaveFormItem()
		{
			findConfig.Text = textBox_keyword.Text;
			findConfig.NoIgnoreCase = checkBox_noIgnoreCase.Checked;
			findConfig.InDiffRange = checkBox_inDiffRange.Checked;
			findConfig.OverFile = checkBox_overFile.Checked;
			findConfig.UseRegex = checkBox_useRegex.Checked;
		}
	}
}
