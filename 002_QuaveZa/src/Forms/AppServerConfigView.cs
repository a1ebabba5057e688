/*
 * Offers a form control for editing an AppServerConfig. Value builds a new config from the combo
 * box and the number box each time it is read. Setting Value copies a config into the controls.
 * The delay box is enabled only while the delayed-exit choice is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuaveZa.Framework.AppServer;

namespace QuaveZa.Forms
{
	/// <summary>
	/// Edits an AppServerConfig: what the server does when its last window closes, and the delay
	/// for ExitDelay.
	/// </summary>
	public class AppServerConfigView : UserControl
	{
		readonly ComboBox comboBox_ExitMode = new ComboBox();
		readonly NumericUpDown numericUpDown_ExitDelay = new NumericUpDown();
		readonly Label label_ExitMode = new Label();
		readonly Label label_ExitDelay = new Label();

		public AppServerConfigView()
		{
			this.label_ExitMode.Text = "全てのウィンドウを閉じたとき";
			this.label_ExitMode.SetBounds( 0, 3, 200, 18 );
			this.comboBox_ExitMode.DropDownStyle = ComboBoxStyle.DropDownList;
			// The item order must follow the AppServer_ExitMode values, because SelectedIndex is
			// cast to and from the enum directly.
			this.comboBox_ExitMode.Items.AddRange( new object[] { "常駐する", "一定時間後に終了する", "すぐに終了する" } );
			this.comboBox_ExitMode.SetBounds( 200, 0, 200, 20 );
			this.comboBox_ExitMode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// The delay applies only to ExitDelay, so the box is greyed out for the other choices.
			this.comboBox_ExitMode.SelectedIndexChanged += delegate { this.numericUpDown_ExitDelay.Enabled = this.comboBox_ExitMode.SelectedIndex == (int)AppServer_ExitMode.ExitDelay; };
			this.label_ExitDelay.Text = "終了までの時間（秒）";
			this.label_ExitDelay.SetBounds( 0, 27, 200, 18 );
			// The delay is at most one day, 86400 seconds.
			this.numericUpDown_ExitDelay.Maximum = 86400;
			this.numericUpDown_ExitDelay.SetBounds( 200, 24, 100, 20 );
			this.Controls.AddRange( new Control[] { this.label_ExitMode, this.comboBox_ExitMode, this.label_ExitDelay, this.numericUpDown_ExitDelay } );
			this.Size = new Size( 410, 45 );
			// Loading a default config selects an item, which raises SelectedIndexChanged and sets
			// the initial enabled state of the delay box.
			this.Value = new AppServerConfig();
		}

		public AppServerConfig Value
		{
			get
			{
				var value = new AppServerConfig();
				value.ExitMode = (AppServer_ExitMode)this.comboBox_ExitMode.SelectedIndex;
				value.ExitDelay = TimeSpan.FromSeconds( (double)this.numericUpDown_ExitDelay.Value );
				return value;
			}
			set
			{
				if( value == null ) throw new ArgumentNullException( "value" );
				this.comboBox_ExitMode.SelectedIndex = (int)value.ExitMode;
				// Longer delays are clamped to the maximum. For example, two days (172800 s) shows
				// as 86400.
				this.numericUpDown_ExitDelay.Value = Math.Min( this.numericUpDown_ExitDelay.Maximum, (decimal)value.ExitDelay.TotalSeconds );
			}
		}
	}
}
