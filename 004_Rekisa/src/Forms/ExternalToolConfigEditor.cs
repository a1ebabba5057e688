/*
 * Edits a list of external tool entries: a list box shows the entry names, and text boxes plus a
 * checkbox show the name, path, arguments and menu visibility of the selected entry. Setting
 * ToolList copies the array into a working list and refills the list box. Edits stay in the
 * controls until ToolItem_FormToVar writes them back at selectedIndex. That happens on selection
 * change and on removal, and also when ToolList is read.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Rekisa.Config;

namespace Rekisa.Forms
{
	/// <summary>
	/// OptionForm の外部ツールタブで使用されるカスタム コントロールです。
	/// </summary>
	public class ExternalToolConfigEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox textBox_ToolArgs;
		private System.Windows.Forms.TextBox textBox_ToolPath;
		private System.Windows.Forms.Label label_ToolArgs;
		private System.Windows.Forms.Button button_RemoveTool;
		private System.Windows.Forms.Button button_AddTool;
		private System.Windows.Forms.TextBox textBox_ToolName;
		private System.Windows.Forms.Label label_ToolName;
		private System.Windows.Forms.ListBox listBox_ToolList;
		private System.Windows.Forms.Label label_ToolPath;
		private System.Windows.Forms.CheckBox checkBox_Visible;

		/// <summary> 必要なデザイナ変数です。</summary>
		private System.ComponentModel.Container components = null;

		private List<ExternalToolConfig.ToolItem> toolList;
		/// <summary>
		/// Index of the entry whose values the controls currently hold, or -1 for none; it trails
		/// the list box selection until the old values are saved.
		/// </summary>
		private int selectedIndex;

		#region コンポーネント デザイナ生成コード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox_ToolArgs = new System.Windows.Forms.TextBox();
			this.textBox_ToolPath = new System.Windows.Forms.TextBox();
			this.label_ToolArgs = new System.Windows.Forms.Label();
			this.label_ToolPath = new System.Windows.Forms.Label();
			this.button_RemoveTool = new System.Windows.Forms.Button();
			this.button_AddTool = new System.Windows.Forms.Button();
			this.textBox_ToolName = new System.Windows.Forms.TextBox();
			this.label_ToolName = new System.Windows.Forms.Label();
			this.listBox_ToolList = new System.Windows.Forms.ListBox();
			this.checkBox_Visible = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// textBox_ToolArgs
			// 
			this.textBox_ToolArgs.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.textBox_ToolArgs.Location = new System.Drawing.Point(80, 120);
			this.textBox_ToolArgs.Name = "textBox_ToolArgs";
			this.textBox_ToolArgs.Size = new System.Drawing.Size(120, 19);
			this.textBox_ToolArgs.TabIndex = 21;
			this.textBox_ToolArgs.Text = "";
			// 
			// textBox_ToolPath
			// 
			this.textBox_ToolPath.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.textBox_ToolPath.Location = new System.Drawing.Point(80, 96);
			this.textBox_ToolPath.Name = "textBox_ToolPath";
			this.textBox_ToolPath.Size = new System.Drawing.Size(120, 19);
			this.textBox_ToolPath.TabIndex = 19;
			this.textBox_ToolPath.Text = "";
			// 
			// label_ToolArgs
			// 
			this.label_ToolArgs.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label_ToolArgs.AutoSize = true;
			this.label_ToolArgs.Location = new System.Drawing.Point(0, 122);
			this.label_ToolArgs.Name = "label_ToolArgs";
			this.label_ToolArgs.Size = new System.Drawing.Size(50, 15);
			this.label_ToolArgs.TabIndex = 20;
			this.label_ToolArgs.Text = "パラメータ";
			// 
			// label_ToolPath
			// 
			this.label_ToolPath.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label_ToolPath.AutoSize = true;
			this.label_ToolPath.Location = new System.Drawing.Point(0, 98);
			this.label_ToolPath.Name = "label_ToolPath";
			this.label_ToolPath.Size = new System.Drawing.Size(24, 15);
			this.label_ToolPath.TabIndex = 18;
			this.label_ToolPath.Text = "パス";
			// 
			// button_RemoveTool
			// 
			this.button_RemoveTool.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.button_RemoveTool.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_RemoveTool.Location = new System.Drawing.Point(144, 35);
			this.button_RemoveTool.Name = "button_RemoveTool";
			this.button_RemoveTool.Size = new System.Drawing.Size(56, 23);
			this.button_RemoveTool.TabIndex = 13;
			this.button_RemoveTool.Text = "削除(&D)";
			this.button_RemoveTool.Click += new System.EventHandler(this.button_RemoveTool_Click);
			// 
			// button_AddTool
			// 
			this.button_AddTool.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.button_AddTool.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_AddTool.Location = new System.Drawing.Point(144, 3);
			this.button_AddTool.Name = "button_AddTool";
			this.button_AddTool.Size = new System.Drawing.Size(56, 23);
			this.button_AddTool.TabIndex = 12;
			this.button_AddTool.Text = "追加(&A)";
			this.button_AddTool.Click += new System.EventHandler(this.button_AddTool_Click);
			// 
			// textBox_ToolName
			// 
			this.textBox_ToolName.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.textBox_ToolName.Location = new System.Drawing.Point(80, 72);
			this.textBox_ToolName.Name = "textBox_ToolName";
			this.textBox_ToolName.Size = new System.Drawing.Size(120, 19);
			this.textBox_ToolName.TabIndex = 15;
			this.textBox_ToolName.Text = "";
			// 
			// label_ToolName
			// 
			this.label_ToolName.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label_ToolName.AutoSize = true;
			this.label_ToolName.Location = new System.Drawing.Point(0, 74);
			this.label_ToolName.Name = "label_ToolName";
			this.label_ToolName.Size = new System.Drawing.Size(29, 15);
			this.label_ToolName.TabIndex = 14;
			this.label_ToolName.Text = "名前";
			// 
			// listBox_ToolList
			// 
			this.listBox_ToolList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.listBox_ToolList.IntegralHeight = false;
			this.listBox_ToolList.ItemHeight = 12;
			this.listBox_ToolList.Location = new System.Drawing.Point(0, 3);
			this.listBox_ToolList.Name = "listBox_ToolList";
			this.listBox_ToolList.Size = new System.Drawing.Size(136, 61);
			this.listBox_ToolList.TabIndex = 11;
			this.listBox_ToolList.SelectedIndexChanged += new System.EventHandler(this.listBox_ToolList_SelectedIndexChanged);
			// 
			// checkBox_Visible
			// 
			this.checkBox_Visible.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.checkBox_Visible.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox_Visible.Location = new System.Drawing.Point(80, 144);
			this.checkBox_Visible.Name = "checkBox_Visible";
			this.checkBox_Visible.Size = new System.Drawing.Size(120, 16);
			this.checkBox_Visible.TabIndex = 22;
			this.checkBox_Visible.Text = "メニューに表示する";
			// 
			// ExternalToolConfigEditor
			// 
			this.Controls.Add(this.checkBox_Visible);
			this.Controls.Add(this.textBox_ToolArgs);
			this.Controls.Add(this.textBox_ToolPath);
			this.Controls.Add(this.label_ToolArgs);
			this.Controls.Add(this.label_ToolPath);
			this.Controls.Add(this.button_RemoveTool);
			this.Controls.Add(this.button_AddTool);
			this.Controls.Add(this.textBox_ToolName);
			this.Controls.Add(this.label_ToolName);
			this.Controls.Add(this.listBox_ToolList);
			this.Name = "ExternalToolConfigEditor";
			this.Size = new System.Drawing.Size(200, 160);
			this.ResumeLayout(false);
		}
		#endregion

		public ExternalToolConfigEditor()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExternalToolConfig.ToolItem[] ToolList
		{
			get
			{
				// Saves pending edits first so the returned copy holds the latest values.
				ToolItem_FormToVar();
				return toolList.ToArray();
			}
			set
			{
				// Reset before replacing the list so the selection change below does not write old
				// control text into the new entries.
				selectedIndex = -1;
				SetCtrlEnable(false);

				this.toolList = new List<ExternalToolConfig.ToolItem>(value);
				
				listBox_ToolList.Items.Clear();
				for(int i=0; i<value.Length; i++)
					listBox_ToolList.Items.Add(value[i].Name);

				// Selecting the first entry raises SelectedIndexChanged, which loads it and
				// enables the controls; an empty array leaves them disabled.
				if(value.Length > 0)
					listBox_ToolList.SelectedIndex = 0;
			}
		}
		private void listBox_ToolList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Order matters: save into the old index, load the new selection, and only then move
			// selectedIndex.
			ToolItem_FormToVar();
			ToolItem_VarToForm();

			this.selectedIndex = this.listBox_ToolList.SelectedIndex;
		}

		private void button_AddTool_Click(object sender, System.EventArgs e)
		{
			// ToolItem is filled field by field, so it is a value type and is stored by copy.
			ExternalToolConfig.ToolItem toolItem;
			toolItem.Name = "新しいツール";
			toolItem.Path = "";
			toolItem.Args = "";
			toolItem.Visible = true;

			this.toolList.Add(toolItem);
			this.listBox_ToolList.Items.Add(toolItem.Name);
			// Selecting the new entry saves the previous one and loads this one through the change
			// handler.
			this.listBox_ToolList.SelectedIndex = this.listBox_ToolList.Items.Count-1;
		}

		private void button_RemoveTool_Click(object sender, System.EventArgs e)
		{
			if(selectedIndex == -1)
				return;

			int index = selectedIndex;
			selectedIndex = -1;	//ToolItem_FormToVarでの書き込みを防ぐ

			ToolItem_FormToVar();

			// The working list and the list box are removed at the same index to keep them
			// aligned.
			this.toolList.RemoveAt(index);
			this.listBox_ToolList.Items.RemoveAt(index);

			// Loads whatever the list box now selects, or clears and disables the controls if
			// nothing is.
			ToolItem_VarToForm();
		}

		private void ToolItem_FormToVar()
		{
			if(selectedIndex == -1)
				return;

			ExternalToolConfig.ToolItem toolItem;
			toolItem.Name	= this.textBox_ToolName.Text;
			toolItem.Path	= this.textBox_ToolPath.Text;
			toolItem.Args	= this.textBox_ToolArgs.Text;
			toolItem.Visible= this.checkBox_Visible.Checked;

			// The whole element is replaced, since a copied struct cannot be edited in place.
			toolList[selectedIndex] = toolItem;
		}
		private void ToolItem_VarToForm()
		{
			if(listBox_ToolList.SelectedIndex == -1)
			{
				SetCtrlEnable(false);
				textBox_ToolName.Text	= "";
				textBox_ToolPath.Text	= "";
				textBox_ToolArgs.Text	= "";
				checkBox_Visible.Checked= false;
				return;
			}

			SetCtrlEnable(true);
			ExternalToolConfig.ToolItem toolItem = toolList[listBox_ToolList.SelectedIndex];

			textBox_ToolName.Text	= toolItem.Name;
			textBox_ToolPath.Text	= toolItem.Path;
			textBox_ToolArgs.Text	= toolItem.Args;
			checkBox_Visible.Checked= toolItem.Visible;
		}
		/// <summary>
		/// The Add button is left out, so a new entry can be added even when nothing is selected.
		/// </summary>
		private void SetCtrlEnable(bool enable)
		{
			label_ToolName.Enabled		= enable;
			label_ToolPath.Enabled		= enable;
			label_ToolArgs.Enabled		= enable;
			textBox_ToolName.Enabled	= enable;
			textBox_ToolPath.Enabled	= enable;
			textBox_ToolArgs.Enabled	= enable;
			button_RemoveTool.Enabled	= enable;
			checkBox_Visible.Enabled	= enable;
		}
	}
}
