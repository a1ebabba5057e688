/*
 * Settings dialog that edits a working AppConfig and a deep clone of the program's RekisaConfig
 * across seven tab pages. The constructor snapshots the incoming AppConfig into oldConfig, keeps
 * the caller's AppConfig object itself as the working copy, and fills the controls from it. Color
 * pickers and the validated text boxes write straight into that working copy and push it to the
 * main view or the outline view at once, so the user sees a live preview. The check boxes, tool
 * list, title mode, shortcuts and server settings are read back only when OK is clicked, which
 * also replaces program.Config with the edited clone. Cancel only puts the two views back from the
 * snapshot.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Rekisa.Config;
using RekisaLib.Utility;

namespace Rekisa.Forms
{
	/// <summary>
	/// ConfigForm の概要の説明です。
	/// </summary>
	public class ConfigForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabPage tabPage_Color;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Button colorButton_Bk_Same;
		private System.Windows.Forms.Label label_Bk_Same;
		private System.Windows.Forms.Button colorButton_LineNumber;
		private System.Windows.Forms.Label label_LineNumber;
		private System.Windows.Forms.Button colorButton_Bk_Out;
		private System.Windows.Forms.Label label_Bk_Out;
		private System.Windows.Forms.Label label_Bk_HalfDiff2;
		private System.Windows.Forms.Label label_Bk_HalfDiff1;
		private System.Windows.Forms.Label label_Ul_BothDiff;
		private System.Windows.Forms.Label label_Bk_BothDiff;
		private System.Windows.Forms.Label label_Ul_HalfDiff2;
		private System.Windows.Forms.Label label_Ul_HalfDiff1;
		/// <summary>
		/// Shared by ShowColorDialog and SetOutlineViewColor; because it is reused, each call seeds
		/// its Color from the value being edited before opening it.
		/// </summary>
		private System.Windows.Forms.ColorDialog colorDialog;
		private System.Windows.Forms.Button colorButton_Ul_BothDiff;
		private System.Windows.Forms.Button colorButton_Bk_BothDiff;
		private System.Windows.Forms.Button colorButton_Ul_HalfDiff2;
		private System.Windows.Forms.Button colorButton_Bk_HalfDiff2;
		private System.Windows.Forms.Button colorButton_Ul_HalfDiff1;
		private System.Windows.Forms.Button colorButton_Bk_HalfDiff1;
		private System.Windows.Forms.TabPage tabPage_View;
		private System.Windows.Forms.Label label_DiffViewRate;
		private System.Windows.Forms.Label label_DiffViewPixel;
		private System.Windows.Forms.TextBox textBox_DiffViewRate;
		private System.Windows.Forms.TextBox textBox_DiffViewPixel;
		/// <summary>
		/// Ctrl+PageDown and Ctrl+PageUp in ProcessCmdKey step through this control's pages.
		/// </summary>
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPage_DataManger;
		private System.Windows.Forms.Label label_DefaultViewCount;
		private System.Windows.Forms.TextBox textBox_DefaultViewCount;
		private System.Windows.Forms.Label label_ReadyRange;
		private System.Windows.Forms.Label label_CacheRange;
		private System.Windows.Forms.TextBox textBox_ReadyRange;
		private System.Windows.Forms.TextBox textBox_CacheRange;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox_UnderLine;
		/// <summary>
		/// Its Checked state is the inverse of ViewDrawConfig.UseCustomFont, because the box is
		/// worded as using the system default font.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBox_UseCustomFont;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button button_Font;
		private System.Windows.Forms.TextBox textBox_Font;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBox_TabSize;
		private System.Windows.Forms.Button colorButton_Text;
		private System.Windows.Forms.Label label_Text;
		private System.Windows.Forms.TabPage tabPage_OutlineColor;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button colorButton_Outline_Background;
		private System.Windows.Forms.Button colorButton_Outline_View;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button colorButton_Outline_DiffHalf2;
		private System.Windows.Forms.Button colorButton_Outline_DiffHalf1;
		private System.Windows.Forms.Button colorButton_Outline_DiffBoth;
		private System.Windows.Forms.Button colorButton_Outline_DiffRelation2;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Button colorButton_Outline_DiffRelation1;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Button colorButton_Outline_TextViewBound;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Button colorButton_Outline_TextBound;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TabPage tabPage_Key;
		/// <summary>
		/// Initialized in the constructor with the shortcut part of AppConfig and the menu; its
		/// Apply is called only from the OK handler.
		/// </summary>
		private ShortcutConfigForm shortcutConfigForm;
		private CheckBox checkBox_AutoUpdate;
		private TabPage tabPage_AnotherTool;
		/// <summary>
		/// Its ToolList is loaded in the constructor and read back into AppConfig only when OK is
		/// clicked.
		/// </summary>
		private ExternalToolConfigEditor externalToolConfigEditor;
		private TabPage tabPage_System;
		private CheckBox checkBox_RestoreWindowPosition;
		/// <summary>
		/// Edits the AppServer value of the cloned RekisaConfig, not AppConfig; its Value is read
		/// back on OK.
		/// </summary>
		private QuaveZa.Forms.AppServerConfigView appServerConfigView;
		/// <summary>
		/// Bound in the constructor to an array of ShowTitleModeItem, so SelectedValue is a
		/// MainView.ShowTitleModes value.
		/// </summary>
		private ComboBox comboBox_ShowTitleMode;
		private Label label2;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		// Rekisaのプログラム
		Program program;
		// メインビュー
		MainView mainView;
		// 概要ビュー
		OutlineView outlineView;
		// 作業用設定（一時的な設定機構でもある）
		AppConfig appConfig;
		// 変更前の作業用設定
		AppConfig oldConfig;
		// 本体への設定
		RekisaConfig config;

		/// <summary>
		/// Builds the seven tab pages and their controls, and wires each color button's Click, each
		/// numeric text box's Validating, and the OK and Cancel buttons to the handlers below.
		/// Layout is suspended while controls are added and resumed at the end. OK and Cancel carry
		/// DialogResult values and are also AcceptButton and CancelButton, so Enter and Esc close
		/// the dialog through the same Click handlers.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// ウィンドウの情報
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPage_Color = new System.Windows.Forms.TabPage();
			this.colorButton_Text = new System.Windows.Forms.Button();
			this.label_Text = new System.Windows.Forms.Label();
			this.colorButton_Bk_Same = new System.Windows.Forms.Button();
			this.label_Bk_Same = new System.Windows.Forms.Label();
			this.colorButton_LineNumber = new System.Windows.Forms.Button();
			this.label_LineNumber = new System.Windows.Forms.Label();
			this.colorButton_Bk_Out = new System.Windows.Forms.Button();
			this.colorButton_Ul_BothDiff = new System.Windows.Forms.Button();
			this.colorButton_Bk_BothDiff = new System.Windows.Forms.Button();
			this.label_Ul_BothDiff = new System.Windows.Forms.Label();
			this.label_Bk_BothDiff = new System.Windows.Forms.Label();
			this.colorButton_Ul_HalfDiff2 = new System.Windows.Forms.Button();
			this.colorButton_Bk_HalfDiff2 = new System.Windows.Forms.Button();
			this.label_Ul_HalfDiff2 = new System.Windows.Forms.Label();
			this.label_Bk_HalfDiff2 = new System.Windows.Forms.Label();
			this.colorButton_Ul_HalfDiff1 = new System.Windows.Forms.Button();
			this.colorButton_Bk_HalfDiff1 = new System.Windows.Forms.Button();
			this.label_Ul_HalfDiff1 = new System.Windows.Forms.Label();
			this.label_Bk_HalfDiff1 = new System.Windows.Forms.Label();
			this.label_Bk_Out = new System.Windows.Forms.Label();
			this.tabPage_OutlineColor = new System.Windows.Forms.TabPage();
			this.colorButton_Outline_TextViewBound = new System.Windows.Forms.Button();
			this.label11 = new System.Windows.Forms.Label();
			this.colorButton_Outline_TextBound = new System.Windows.Forms.Button();
			this.label14 = new System.Windows.Forms.Label();
			this.colorButton_Outline_DiffRelation2 = new System.Windows.Forms.Button();
			this.label12 = new System.Windows.Forms.Label();
			this.colorButton_Outline_DiffRelation1 = new System.Windows.Forms.Button();
			this.label13 = new System.Windows.Forms.Label();
			this.colorButton_Outline_DiffBoth = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.colorButton_Outline_DiffHalf2 = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.colorButton_Outline_DiffHalf1 = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.colorButton_Outline_View = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.colorButton_Outline_Background = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.tabPage_View = new System.Windows.Forms.TabPage();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBox_ShowTitleMode = new System.Windows.Forms.ComboBox();
			this.textBox_TabSize = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.textBox_Font = new System.Windows.Forms.TextBox();
			this.button_Font = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.checkBox_UseCustomFont = new System.Windows.Forms.CheckBox();
			this.textBox_UnderLine = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox_DefaultViewCount = new System.Windows.Forms.TextBox();
			this.label_DefaultViewCount = new System.Windows.Forms.Label();
			this.textBox_DiffViewPixel = new System.Windows.Forms.TextBox();
			this.textBox_DiffViewRate = new System.Windows.Forms.TextBox();
			this.label_DiffViewPixel = new System.Windows.Forms.Label();
			this.label_DiffViewRate = new System.Windows.Forms.Label();
			this.tabPage_Key = new System.Windows.Forms.TabPage();
			this.shortcutConfigForm = new Rekisa.Forms.ShortcutConfigForm();
			this.tabPage_DataManger = new System.Windows.Forms.TabPage();
			this.checkBox_AutoUpdate = new System.Windows.Forms.CheckBox();
			this.textBox_CacheRange = new System.Windows.Forms.TextBox();
			this.textBox_ReadyRange = new System.Windows.Forms.TextBox();
			this.label_CacheRange = new System.Windows.Forms.Label();
			this.label_ReadyRange = new System.Windows.Forms.Label();
			this.tabPage_AnotherTool = new System.Windows.Forms.TabPage();
			this.externalToolConfigEditor = new Rekisa.Forms.ExternalToolConfigEditor();
			this.tabPage_System = new System.Windows.Forms.TabPage();
			this.appServerConfigView = new QuaveZa.Forms.AppServerConfigView();
			this.checkBox_RestoreWindowPosition = new System.Windows.Forms.CheckBox();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.tabControl.SuspendLayout();
			this.tabPage_Color.SuspendLayout();
			this.tabPage_OutlineColor.SuspendLayout();
			this.tabPage_View.SuspendLayout();
			this.tabPage_Key.SuspendLayout();
			this.tabPage_DataManger.SuspendLayout();
			this.tabPage_AnotherTool.SuspendLayout();
			this.tabPage_System.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl.Controls.Add(this.tabPage_Color);
			this.tabControl.Controls.Add(this.tabPage_OutlineColor);
			this.tabControl.Controls.Add(this.tabPage_View);
			this.tabControl.Controls.Add(this.tabPage_Key);
			this.tabControl.Controls.Add(this.tabPage_DataManger);
			this.tabControl.Controls.Add(this.tabPage_AnotherTool);
			this.tabControl.Controls.Add(this.tabPage_System);
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Multiline = true;
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(424, 235);
			this.tabControl.TabIndex = 0;
			// 
			// tabPage_Color
			// 
			this.tabPage_Color.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage_Color.Controls.Add(this.colorButton_Text);
			this.tabPage_Color.Controls.Add(this.label_Text);
			this.tabPage_Color.Controls.Add(this.colorButton_Bk_Same);
			this.tabPage_Color.Controls.Add(this.label_Bk_Same);
			this.tabPage_Color.Controls.Add(this.colorButton_LineNumber);
			this.tabPage_Color.Controls.Add(this.label_LineNumber);
			this.tabPage_Color.Controls.Add(this.colorButton_Bk_Out);
			this.tabPage_Color.Controls.Add(this.colorButton_Ul_BothDiff);
			this.tabPage_Color.Controls.Add(this.colorButton_Bk_BothDiff);
			this.tabPage_Color.Controls.Add(this.label_Ul_BothDiff);
			this.tabPage_Color.Controls.Add(this.label_Bk_BothDiff);
			this.tabPage_Color.Controls.Add(this.colorButton_Ul_HalfDiff2);
			this.tabPage_Color.Controls.Add(this.colorButton_Bk_HalfDiff2);
			this.tabPage_Color.Controls.Add(this.label_Ul_HalfDiff2);
			this.tabPage_Color.Controls.Add(this.label_Bk_HalfDiff2);
			this.tabPage_Color.Controls.Add(this.colorButton_Ul_HalfDiff1);
			this.tabPage_Color.Controls.Add(this.colorButton_Bk_HalfDiff1);
			this.tabPage_Color.Controls.Add(this.label_Ul_HalfDiff1);
			this.tabPage_Color.Controls.Add(this.label_Bk_HalfDiff1);
			this.tabPage_Color.Controls.Add(this.label_Bk_Out);
			this.tabPage_Color.Location = new System.Drawing.Point(4, 21);
			this.tabPage_Color.Name = "tabPage_Color";
			this.tabPage_Color.Size = new System.Drawing.Size(416, 210);
			this.tabPage_Color.TabIndex = 0;
			this.tabPage_Color.Text = "色";
			// 
			// colorButton_Text
			// 
			this.colorButton_Text.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Text.Location = new System.Drawing.Point(16, 8);
			this.colorButton_Text.Name = "colorButton_Text";
			this.colorButton_Text.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Text.TabIndex = 0;
			this.colorButton_Text.Click += new System.EventHandler(this.colorButton_Text_Click);
			// 
			// label_Text
			// 
			this.label_Text.Location = new System.Drawing.Point(48, 16);
			this.label_Text.Name = "label_Text";
			this.label_Text.Size = new System.Drawing.Size(88, 16);
			this.label_Text.TabIndex = 1;
			this.label_Text.Text = "テキスト";
			// 
			// colorButton_Bk_Same
			// 
			this.colorButton_Bk_Same.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Bk_Same.Location = new System.Drawing.Point(152, 8);
			this.colorButton_Bk_Same.Name = "colorButton_Bk_Same";
			this.colorButton_Bk_Same.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Bk_Same.TabIndex = 2;
			this.colorButton_Bk_Same.Click += new System.EventHandler(this.colorButton_Bk_Same_Click);
			// 
			// label_Bk_Same
			// 
			this.label_Bk_Same.Location = new System.Drawing.Point(184, 16);
			this.label_Bk_Same.Name = "label_Bk_Same";
			this.label_Bk_Same.Size = new System.Drawing.Size(80, 16);
			this.label_Bk_Same.TabIndex = 3;
			this.label_Bk_Same.Text = "テキスト背景色";
			// 
			// colorButton_LineNumber
			// 
			this.colorButton_LineNumber.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_LineNumber.Location = new System.Drawing.Point(280, 8);
			this.colorButton_LineNumber.Name = "colorButton_LineNumber";
			this.colorButton_LineNumber.Size = new System.Drawing.Size(24, 23);
			this.colorButton_LineNumber.TabIndex = 4;
			this.colorButton_LineNumber.Click += new System.EventHandler(this.colorButton_LineNumber_Click);
			// 
			// label_LineNumber
			// 
			this.label_LineNumber.Location = new System.Drawing.Point(312, 16);
			this.label_LineNumber.Name = "label_LineNumber";
			this.label_LineNumber.Size = new System.Drawing.Size(88, 16);
			this.label_LineNumber.TabIndex = 5;
			this.label_LineNumber.Text = "行番号";
			// 
			// colorButton_Bk_Out
			// 
			this.colorButton_Bk_Out.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Bk_Out.Location = new System.Drawing.Point(16, 96);
			this.colorButton_Bk_Out.Name = "colorButton_Bk_Out";
			this.colorButton_Bk_Out.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Bk_Out.TabIndex = 18;
			this.colorButton_Bk_Out.Click += new System.EventHandler(this.colorButton_Bk_Out_Click);
			// 
			// colorButton_Ul_BothDiff
			// 
			this.colorButton_Ul_BothDiff.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Ul_BothDiff.Location = new System.Drawing.Point(280, 64);
			this.colorButton_Ul_BothDiff.Name = "colorButton_Ul_BothDiff";
			this.colorButton_Ul_BothDiff.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Ul_BothDiff.TabIndex = 16;
			this.colorButton_Ul_BothDiff.Click += new System.EventHandler(this.colorButton_Ul_BothDiff_Click);
			// 
			// colorButton_Bk_BothDiff
			// 
			this.colorButton_Bk_BothDiff.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Bk_BothDiff.Location = new System.Drawing.Point(280, 40);
			this.colorButton_Bk_BothDiff.Name = "colorButton_Bk_BothDiff";
			this.colorButton_Bk_BothDiff.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Bk_BothDiff.TabIndex = 10;
			this.colorButton_Bk_BothDiff.Click += new System.EventHandler(this.colorButton_Bk_BothDiff_Click);
			// 
			// label_Ul_BothDiff
			// 
			this.label_Ul_BothDiff.Location = new System.Drawing.Point(312, 72);
			this.label_Ul_BothDiff.Name = "label_Ul_BothDiff";
			this.label_Ul_BothDiff.Size = new System.Drawing.Size(88, 16);
			this.label_Ul_BothDiff.TabIndex = 17;
			this.label_Ul_BothDiff.Text = "両方差分下線";
			// 
			// label_Bk_BothDiff
			// 
			this.label_Bk_BothDiff.Location = new System.Drawing.Point(312, 48);
			this.label_Bk_BothDiff.Name = "label_Bk_BothDiff";
			this.label_Bk_BothDiff.Size = new System.Drawing.Size(88, 16);
			this.label_Bk_BothDiff.TabIndex = 11;
			this.label_Bk_BothDiff.Text = "両方差分背景";
			// 
			// colorButton_Ul_HalfDiff2
			// 
			this.colorButton_Ul_HalfDiff2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Ul_HalfDiff2.Location = new System.Drawing.Point(152, 64);
			this.colorButton_Ul_HalfDiff2.Name = "colorButton_Ul_HalfDiff2";
			this.colorButton_Ul_HalfDiff2.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Ul_HalfDiff2.TabIndex = 14;
			this.colorButton_Ul_HalfDiff2.Click += new System.EventHandler(this.colorButton_Ul_HalfDiff2_Click);
			// 
			// colorButton_Bk_HalfDiff2
			// 
			this.colorButton_Bk_HalfDiff2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Bk_HalfDiff2.Location = new System.Drawing.Point(152, 40);
			this.colorButton_Bk_HalfDiff2.Name = "colorButton_Bk_HalfDiff2";
			this.colorButton_Bk_HalfDiff2.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Bk_HalfDiff2.TabIndex = 8;
			this.colorButton_Bk_HalfDiff2.Click += new System.EventHandler(this.colorButton_Bk_HalfDiff2_Click);
			// 
			// label_Ul_HalfDiff2
			// 
			this.label_Ul_HalfDiff2.Location = new System.Drawing.Point(184, 72);
			this.label_Ul_HalfDiff2.Name = "label_Ul_HalfDiff2";
			this.label_Ul_HalfDiff2.Size = new System.Drawing.Size(88, 16);
			this.label_Ul_HalfDiff2.TabIndex = 15;
			this.label_Ul_HalfDiff2.Text = "片方差分下線2";
			// 
			// label_Bk_HalfDiff2
			// 
			this.label_Bk_HalfDiff2.Location = new System.Drawing.Point(184, 48);
			this.label_Bk_HalfDiff2.Name = "label_Bk_HalfDiff2";
			this.label_Bk_HalfDiff2.Size = new System.Drawing.Size(88, 16);
			this.label_Bk_HalfDiff2.TabIndex = 9;
			this.label_Bk_HalfDiff2.Text = "片方差分背景2";
			// 
			// colorButton_Ul_HalfDiff1
			// 
			this.colorButton_Ul_HalfDiff1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Ul_HalfDiff1.Location = new System.Drawing.Point(16, 64);
			this.colorButton_Ul_HalfDiff1.Name = "colorButton_Ul_HalfDiff1";
			this.colorButton_Ul_HalfDiff1.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Ul_HalfDiff1.TabIndex = 12;
			this.colorButton_Ul_HalfDiff1.Click += new System.EventHandler(this.colorButton_Ul_HalfDiff1_Click);
			// 
			// colorButton_Bk_HalfDiff1
			// 
			this.colorButton_Bk_HalfDiff1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Bk_HalfDiff1.Location = new System.Drawing.Point(16, 40);
			this.colorButton_Bk_HalfDiff1.Name = "colorButton_Bk_HalfDiff1";
			this.colorButton_Bk_HalfDiff1.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Bk_HalfDiff1.TabIndex = 6;
			this.colorButton_Bk_HalfDiff1.Click += new System.EventHandler(this.colorButton_Bk_HalfDiff1_Click);
			// 
			// label_Ul_HalfDiff1
			// 
			this.label_Ul_HalfDiff1.Location = new System.Drawing.Point(48, 72);
			this.label_Ul_HalfDiff1.Name = "label_Ul_HalfDiff1";
			this.label_Ul_HalfDiff1.Size = new System.Drawing.Size(88, 16);
			this.label_Ul_HalfDiff1.TabIndex = 13;
			this.label_Ul_HalfDiff1.Text = "片方差分下線1";
			// 
			// label_Bk_HalfDiff1
			// 
			this.label_Bk_HalfDiff1.Location = new System.Drawing.Point(48, 48);
			this.label_Bk_HalfDiff1.Name = "label_Bk_HalfDiff1";
			this.label_Bk_HalfDiff1.Size = new System.Drawing.Size(88, 16);
			this.label_Bk_HalfDiff1.TabIndex = 7;
			this.label_Bk_HalfDiff1.Text = "片方差分背景1";
			// 
			// label_Bk_Out
			// 
			this.label_Bk_Out.Location = new System.Drawing.Point(48, 104);
			this.label_Bk_Out.Name = "label_Bk_Out";
			this.label_Bk_Out.Size = new System.Drawing.Size(88, 16);
			this.label_Bk_Out.TabIndex = 19;
			this.label_Bk_Out.Text = "準備中・範囲外";
			// 
			// tabPage_OutlineColor
			// 
			this.tabPage_OutlineColor.Controls.Add(this.colorButton_Outline_TextViewBound);
			this.tabPage_OutlineColor.Controls.Add(this.label11);
			this.tabPage_OutlineColor.Controls.Add(this.colorButton_Outline_TextBound);
			this.tabPage_OutlineColor.Controls.Add(this.label14);
			this.tabPage_OutlineColor.Controls.Add(this.colorButton_Outline_DiffRelation2);
			this.tabPage_OutlineColor.Controls.Add(this.label12);
			this.tabPage_OutlineColor.Controls.Add(this.colorButton_Outline_DiffRelation1);
			this.tabPage_OutlineColor.Controls.Add(this.label13);
			this.tabPage_OutlineColor.Controls.Add(this.colorButton_Outline_DiffBoth);
			this.tabPage_OutlineColor.Controls.Add(this.label10);
			this.tabPage_OutlineColor.Controls.Add(this.colorButton_Outline_DiffHalf2);
			this.tabPage_OutlineColor.Controls.Add(this.label8);
			this.tabPage_OutlineColor.Controls.Add(this.colorButton_Outline_DiffHalf1);
			this.tabPage_OutlineColor.Controls.Add(this.label9);
			this.tabPage_OutlineColor.Controls.Add(this.colorButton_Outline_View);
			this.tabPage_OutlineColor.Controls.Add(this.label7);
			this.tabPage_OutlineColor.Controls.Add(this.colorButton_Outline_Background);
			this.tabPage_OutlineColor.Controls.Add(this.label6);
			this.tabPage_OutlineColor.Location = new System.Drawing.Point(4, 21);
			this.tabPage_OutlineColor.Name = "tabPage_OutlineColor";
			this.tabPage_OutlineColor.Size = new System.Drawing.Size(416, 210);
			this.tabPage_OutlineColor.TabIndex = 4;
			this.tabPage_OutlineColor.Text = "概要表示";
			// 
			// colorButton_Outline_TextViewBound
			// 
			this.colorButton_Outline_TextViewBound.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Outline_TextViewBound.Location = new System.Drawing.Point(152, 32);
			this.colorButton_Outline_TextViewBound.Name = "colorButton_Outline_TextViewBound";
			this.colorButton_Outline_TextViewBound.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Outline_TextViewBound.TabIndex = 6;
			this.colorButton_Outline_TextViewBound.Click += new System.EventHandler(this.colorButton_Outline_TextViewBound_Click);
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(184, 40);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(88, 16);
			this.label11.TabIndex = 7;
			this.label11.Text = "表示領域枠線";
			// 
			// colorButton_Outline_TextBound
			// 
			this.colorButton_Outline_TextBound.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Outline_TextBound.Location = new System.Drawing.Point(16, 32);
			this.colorButton_Outline_TextBound.Name = "colorButton_Outline_TextBound";
			this.colorButton_Outline_TextBound.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Outline_TextBound.TabIndex = 4;
			this.colorButton_Outline_TextBound.Click += new System.EventHandler(this.colorButton_Outline_TextBound_Click);
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(48, 40);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(88, 16);
			this.label14.TabIndex = 5;
			this.label14.Text = "枠線";
			// 
			// colorButton_Outline_DiffRelation2
			// 
			this.colorButton_Outline_DiffRelation2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Outline_DiffRelation2.Location = new System.Drawing.Point(152, 88);
			this.colorButton_Outline_DiffRelation2.Name = "colorButton_Outline_DiffRelation2";
			this.colorButton_Outline_DiffRelation2.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Outline_DiffRelation2.TabIndex = 16;
			this.colorButton_Outline_DiffRelation2.Click += new System.EventHandler(this.colorButton_Outline_DiffRelation2_Click);
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(184, 96);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(88, 16);
			this.label12.TabIndex = 17;
			this.label12.Text = "差分対応2";
			// 
			// colorButton_Outline_DiffRelation1
			// 
			this.colorButton_Outline_DiffRelation1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Outline_DiffRelation1.Location = new System.Drawing.Point(16, 88);
			this.colorButton_Outline_DiffRelation1.Name = "colorButton_Outline_DiffRelation1";
			this.colorButton_Outline_DiffRelation1.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Outline_DiffRelation1.TabIndex = 14;
			this.colorButton_Outline_DiffRelation1.Click += new System.EventHandler(this.colorButton_Outline_DiffRelation1_Click);
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(48, 96);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(88, 16);
			this.label13.TabIndex = 15;
			this.label13.Text = "差分対応1";
			// 
			// colorButton_Outline_DiffBoth
			// 
			this.colorButton_Outline_DiffBoth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Outline_DiffBoth.Location = new System.Drawing.Point(280, 64);
			this.colorButton_Outline_DiffBoth.Name = "colorButton_Outline_DiffBoth";
			this.colorButton_Outline_DiffBoth.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Outline_DiffBoth.TabIndex = 12;
			this.colorButton_Outline_DiffBoth.Click += new System.EventHandler(this.colorButton_Outline_DiffBoth_Click);
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(312, 72);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(88, 16);
			this.label10.TabIndex = 13;
			this.label10.Text = "両方差分";
			// 
			// colorButton_Outline_DiffHalf2
			// 
			this.colorButton_Outline_DiffHalf2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Outline_DiffHalf2.Location = new System.Drawing.Point(152, 64);
			this.colorButton_Outline_DiffHalf2.Name = "colorButton_Outline_DiffHalf2";
			this.colorButton_Outline_DiffHalf2.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Outline_DiffHalf2.TabIndex = 10;
			this.colorButton_Outline_DiffHalf2.Click += new System.EventHandler(this.colorButton_Outline_DiffHalf2_Click);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(184, 72);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(88, 16);
			this.label8.TabIndex = 11;
			this.label8.Text = "片方差分2";
			// 
			// colorButton_Outline_DiffHalf1
			// 
			this.colorButton_Outline_DiffHalf1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Outline_DiffHalf1.Location = new System.Drawing.Point(16, 64);
			this.colorButton_Outline_DiffHalf1.Name = "colorButton_Outline_DiffHalf1";
			this.colorButton_Outline_DiffHalf1.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Outline_DiffHalf1.TabIndex = 8;
			this.colorButton_Outline_DiffHalf1.Click += new System.EventHandler(this.colorButton_Outline_DiffHalf1_Click);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(48, 72);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(88, 16);
			this.label9.TabIndex = 9;
			this.label9.Text = "片方差分1";
			// 
			// colorButton_Outline_View
			// 
			this.colorButton_Outline_View.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Outline_View.Location = new System.Drawing.Point(152, 8);
			this.colorButton_Outline_View.Name = "colorButton_Outline_View";
			this.colorButton_Outline_View.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Outline_View.TabIndex = 2;
			this.colorButton_Outline_View.Click += new System.EventHandler(this.colorButton_Outline_View_Click);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(184, 16);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(88, 16);
			this.label7.TabIndex = 3;
			this.label7.Text = "表示領域";
			// 
			// colorButton_Outline_Background
			// 
			this.colorButton_Outline_Background.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton_Outline_Background.Location = new System.Drawing.Point(16, 8);
			this.colorButton_Outline_Background.Name = "colorButton_Outline_Background";
			this.colorButton_Outline_Background.Size = new System.Drawing.Size(24, 23);
			this.colorButton_Outline_Background.TabIndex = 0;
			this.colorButton_Outline_Background.Click += new System.EventHandler(this.colorButton_Outline_Background_Click);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(48, 16);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 16);
			this.label6.TabIndex = 1;
			this.label6.Text = "背景";
			// 
			// tabPage_View
			// 
			this.tabPage_View.Controls.Add(this.label2);
			this.tabPage_View.Controls.Add(this.comboBox_ShowTitleMode);
			this.tabPage_View.Controls.Add(this.textBox_TabSize);
			this.tabPage_View.Controls.Add(this.label5);
			this.tabPage_View.Controls.Add(this.textBox_Font);
			this.tabPage_View.Controls.Add(this.button_Font);
			this.tabPage_View.Controls.Add(this.label4);
			this.tabPage_View.Controls.Add(this.checkBox_UseCustomFont);
			this.tabPage_View.Controls.Add(this.textBox_UnderLine);
			this.tabPage_View.Controls.Add(this.label1);
			this.tabPage_View.Controls.Add(this.textBox_DefaultViewCount);
			this.tabPage_View.Controls.Add(this.label_DefaultViewCount);
			this.tabPage_View.Controls.Add(this.textBox_DiffViewPixel);
			this.tabPage_View.Controls.Add(this.textBox_DiffViewRate);
			this.tabPage_View.Controls.Add(this.label_DiffViewPixel);
			this.tabPage_View.Controls.Add(this.label_DiffViewRate);
			this.tabPage_View.Location = new System.Drawing.Point(4, 21);
			this.tabPage_View.Name = "tabPage_View";
			this.tabPage_View.Size = new System.Drawing.Size(416, 210);
			this.tabPage_View.TabIndex = 1;
			this.tabPage_View.Text = "表示";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(8, 84);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(98, 12);
			this.label2.TabIndex = 6;
			this.label2.Text = "タイトルの表示形式";
			// 
			// comboBox_ShowTitleMode
			// 
			this.comboBox_ShowTitleMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_ShowTitleMode.FormattingEnabled = true;
			this.comboBox_ShowTitleMode.Location = new System.Drawing.Point(136, 81);
			this.comboBox_ShowTitleMode.Name = "comboBox_ShowTitleMode";
			this.comboBox_ShowTitleMode.Size = new System.Drawing.Size(127, 20);
			this.comboBox_ShowTitleMode.TabIndex = 7;
			// 
			// textBox_TabSize
			// 
			this.textBox_TabSize.Location = new System.Drawing.Point(136, 179);
			this.textBox_TabSize.Name = "textBox_TabSize";
			this.textBox_TabSize.Size = new System.Drawing.Size(127, 19);
			this.textBox_TabSize.TabIndex = 15;
			this.textBox_TabSize.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_TabSize_Validating);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(8, 182);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(51, 12);
			this.label5.TabIndex = 14;
			this.label5.Text = "タブサイズ";
			// 
			// textBox_Font
			// 
			this.textBox_Font.Location = new System.Drawing.Point(136, 131);
			this.textBox_Font.Name = "textBox_Font";
			this.textBox_Font.ReadOnly = true;
			this.textBox_Font.Size = new System.Drawing.Size(160, 19);
			this.textBox_Font.TabIndex = 11;
			// 
			// button_Font
			// 
			this.button_Font.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_Font.Location = new System.Drawing.Point(304, 131);
			this.button_Font.Name = "button_Font";
			this.button_Font.Size = new System.Drawing.Size(75, 23);
			this.button_Font.TabIndex = 12;
			this.button_Font.Text = "変更";
			this.button_Font.Click += new System.EventHandler(this.button_Font_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(8, 134);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(38, 12);
			this.label4.TabIndex = 10;
			this.label4.Text = "フォント";
			// 
			// checkBox_UseCustomFont
			// 
			this.checkBox_UseCustomFont.Location = new System.Drawing.Point(136, 155);
			this.checkBox_UseCustomFont.Name = "checkBox_UseCustomFont";
			this.checkBox_UseCustomFont.Size = new System.Drawing.Size(240, 24);
			this.checkBox_UseCustomFont.TabIndex = 13;
			this.checkBox_UseCustomFont.Text = "システム標準のフォントを使用する。";
			this.checkBox_UseCustomFont.CheckedChanged += new System.EventHandler(this.checkBox_UseCustomFont_CheckedChanged);
			// 
			// textBox_UnderLine
			// 
			this.textBox_UnderLine.Location = new System.Drawing.Point(136, 107);
			this.textBox_UnderLine.Name = "textBox_UnderLine";
			this.textBox_UnderLine.Size = new System.Drawing.Size(127, 19);
			this.textBox_UnderLine.TabIndex = 9;
			this.textBox_UnderLine.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_UnderLine_Validating);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 110);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(83, 12);
			this.label1.TabIndex = 8;
			this.label1.Text = "差分下線の太さ";
			// 
			// textBox_DefaultViewCount
			// 
			this.textBox_DefaultViewCount.Location = new System.Drawing.Point(136, 56);
			this.textBox_DefaultViewCount.Name = "textBox_DefaultViewCount";
			this.textBox_DefaultViewCount.Size = new System.Drawing.Size(127, 19);
			this.textBox_DefaultViewCount.TabIndex = 5;
			this.textBox_DefaultViewCount.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_DefaultViewCount_Validating);
			// 
			// label_DefaultViewCount
			// 
			this.label_DefaultViewCount.AutoSize = true;
			this.label_DefaultViewCount.Location = new System.Drawing.Point(8, 59);
			this.label_DefaultViewCount.Name = "label_DefaultViewCount";
			this.label_DefaultViewCount.Size = new System.Drawing.Size(99, 12);
			this.label_DefaultViewCount.TabIndex = 4;
			this.label_DefaultViewCount.Text = "初期表示ファイル数";
			// 
			// textBox_DiffViewPixel
			// 
			this.textBox_DiffViewPixel.Location = new System.Drawing.Point(136, 32);
			this.textBox_DiffViewPixel.Name = "textBox_DiffViewPixel";
			this.textBox_DiffViewPixel.Size = new System.Drawing.Size(127, 19);
			this.textBox_DiffViewPixel.TabIndex = 3;
			this.textBox_DiffViewPixel.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_DiffViewPixel_Validating);
			// 
			// textBox_DiffViewRate
			// 
			this.textBox_DiffViewRate.Location = new System.Drawing.Point(136, 8);
			this.textBox_DiffViewRate.Name = "textBox_DiffViewRate";
			this.textBox_DiffViewRate.Size = new System.Drawing.Size(127, 19);
			this.textBox_DiffViewRate.TabIndex = 1;
			this.textBox_DiffViewRate.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_DiffViewRate_Validating);
			// 
			// label_DiffViewPixel
			// 
			this.label_DiffViewPixel.AutoSize = true;
			this.label_DiffViewPixel.Location = new System.Drawing.Point(8, 35);
			this.label_DiffViewPixel.Name = "label_DiffViewPixel";
			this.label_DiffViewPixel.Size = new System.Drawing.Size(118, 12);
			this.label_DiffViewPixel.TabIndex = 2;
			this.label_DiffViewPixel.Text = "差分ビューの最大サイズ";
			// 
			// label_DiffViewRate
			// 
			this.label_DiffViewRate.AutoSize = true;
			this.label_DiffViewRate.Location = new System.Drawing.Point(8, 11);
			this.label_DiffViewRate.Name = "label_DiffViewRate";
			this.label_DiffViewRate.Size = new System.Drawing.Size(113, 12);
			this.label_DiffViewRate.TabIndex = 0;
			this.label_DiffViewRate.Text = "差分ビューの最大割合";
			// 
			// tabPage_Key
			// 
			this.tabPage_Key.Controls.Add(this.shortcutConfigForm);
			this.tabPage_Key.Padding = new System.Windows.Forms.Padding(8);
			this.tabPage_Key.Location = new System.Drawing.Point(4, 21);
			this.tabPage_Key.Name = "tabPage_Key";
			this.tabPage_Key.Size = new System.Drawing.Size(416, 210);
			this.tabPage_Key.TabIndex = 5;
			this.tabPage_Key.Text = "キー設定";
			// 
			// shortcutConfigForm
			// 
			// Docked: Mono scales the user control a second time, past the page it is anchored in.
			this.shortcutConfigForm.Dock = System.Windows.Forms.DockStyle.Fill;
			this.shortcutConfigForm.Location = new System.Drawing.Point(8, 8);
			this.shortcutConfigForm.Name = "shortcutConfigForm";
			this.shortcutConfigForm.Size = new System.Drawing.Size(400, 195);
			this.shortcutConfigForm.TabIndex = 0;
			// 
			// tabPage_DataManger
			// 
			this.tabPage_DataManger.Controls.Add(this.checkBox_AutoUpdate);
			this.tabPage_DataManger.Controls.Add(this.textBox_CacheRange);
			this.tabPage_DataManger.Controls.Add(this.textBox_ReadyRange);
			this.tabPage_DataManger.Controls.Add(this.label_CacheRange);
			this.tabPage_DataManger.Controls.Add(this.label_ReadyRange);
			this.tabPage_DataManger.Location = new System.Drawing.Point(4, 21);
			this.tabPage_DataManger.Name = "tabPage_DataManger";
			this.tabPage_DataManger.Size = new System.Drawing.Size(416, 210);
			this.tabPage_DataManger.TabIndex = 2;
			this.tabPage_DataManger.Text = "データ管理";
			// 
			// checkBox_AutoUpdate
			// 
			this.checkBox_AutoUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox_AutoUpdate.Location = new System.Drawing.Point(8, 64);
			this.checkBox_AutoUpdate.Name = "checkBox_AutoUpdate";
			this.checkBox_AutoUpdate.Size = new System.Drawing.Size(392, 16);
			this.checkBox_AutoUpdate.TabIndex = 5;
			this.checkBox_AutoUpdate.Text = "ファイル更新時の自動再読込";
			// 
			// textBox_CacheRange
			// 
			this.textBox_CacheRange.Location = new System.Drawing.Point(128, 32);
			this.textBox_CacheRange.Name = "textBox_CacheRange";
			this.textBox_CacheRange.Size = new System.Drawing.Size(100, 19);
			this.textBox_CacheRange.TabIndex = 4;
			this.textBox_CacheRange.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_CacheRange_Validating);
			// 
			// textBox_ReadyRange
			// 
			this.textBox_ReadyRange.Location = new System.Drawing.Point(128, 8);
			this.textBox_ReadyRange.Name = "textBox_ReadyRange";
			this.textBox_ReadyRange.Size = new System.Drawing.Size(100, 19);
			this.textBox_ReadyRange.TabIndex = 3;
			this.textBox_ReadyRange.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_ReadyRange_Validating);
			// 
			// label_CacheRange
			// 
			this.label_CacheRange.Location = new System.Drawing.Point(8, 32);
			this.label_CacheRange.Name = "label_CacheRange";
			this.label_CacheRange.Size = new System.Drawing.Size(112, 16);
			this.label_CacheRange.TabIndex = 2;
			this.label_CacheRange.Text = "キャッシュデータ数";
			// 
			// label_ReadyRange
			// 
			this.label_ReadyRange.Location = new System.Drawing.Point(8, 8);
			this.label_ReadyRange.Name = "label_ReadyRange";
			this.label_ReadyRange.Size = new System.Drawing.Size(112, 16);
			this.label_ReadyRange.TabIndex = 1;
			this.label_ReadyRange.Text = "先読みデータ数";
			// 
			// tabPage_AnotherTool
			// 
			this.tabPage_AnotherTool.Controls.Add(this.externalToolConfigEditor);
			this.tabPage_AnotherTool.Padding = new System.Windows.Forms.Padding(8);
			this.tabPage_AnotherTool.Location = new System.Drawing.Point(4, 21);
			this.tabPage_AnotherTool.Name = "tabPage_AnotherTool";
			this.tabPage_AnotherTool.Size = new System.Drawing.Size(416, 210);
			this.tabPage_AnotherTool.TabIndex = 3;
			this.tabPage_AnotherTool.Text = "外部ツール";
			// 
			// externalToolConfigEditor
			// 
			// Docked: Mono scales the user control a second time, past the page it is anchored in.
			this.externalToolConfigEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.externalToolConfigEditor.Location = new System.Drawing.Point(8, 8);
			this.externalToolConfigEditor.Name = "externalToolConfigEditor";
			this.externalToolConfigEditor.Size = new System.Drawing.Size(400, 195);
			this.externalToolConfigEditor.TabIndex = 0;
			// 
			// tabPage_System
			// 
			this.tabPage_System.Controls.Add(this.appServerConfigView);
			this.tabPage_System.Controls.Add(this.checkBox_RestoreWindowPosition);
			this.tabPage_System.Location = new System.Drawing.Point(4, 21);
			this.tabPage_System.Name = "tabPage_System";
			this.tabPage_System.Size = new System.Drawing.Size(416, 210);
			this.tabPage_System.TabIndex = 6;
			this.tabPage_System.Text = "システム";
			// 
			// appServerConfigView
			// 
			this.appServerConfigView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.appServerConfigView.Location = new System.Drawing.Point(3, 3);
			this.appServerConfigView.MaximumSize = new System.Drawing.Size(60000, 45);
			this.appServerConfigView.MinimumSize = new System.Drawing.Size(83, 45);
			this.appServerConfigView.Name = "appServerConfigView";
			this.appServerConfigView.Size = new System.Drawing.Size(410, 45);
			this.appServerConfigView.TabIndex = 2;
			// 
			// checkBox_RestoreWindowPosition
			// 
			this.checkBox_RestoreWindowPosition.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox_RestoreWindowPosition.Location = new System.Drawing.Point(3, 54);
			this.checkBox_RestoreWindowPosition.Name = "checkBox_RestoreWindowPosition";
			this.checkBox_RestoreWindowPosition.Size = new System.Drawing.Size(176, 24);
			this.checkBox_RestoreWindowPosition.TabIndex = 1;
			this.checkBox_RestoreWindowPosition.Text = "ウィンドウ位置の復元";
			// 
			// button_OK
			// 
			this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.BackColor = System.Drawing.SystemColors.Control;
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_OK.Location = new System.Drawing.Point(264, 251);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 1;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = false;
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_Cancel.Location = new System.Drawing.Point(352, 251);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 2;
			this.button_Cancel.Text = "キャンセル";
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// colorDialog
			// 
			this.colorDialog.FullOpen = true;
			this.colorDialog.ShowHelp = true;
			// 
			// ConfigForm
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(440, 281);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.tabControl);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(448, 288);
			this.Name = "ConfigForm";
			this.ShowInTaskbar = false;
			this.Text = "設定";
			this.tabControl.ResumeLayout(false);
			this.tabPage_Color.ResumeLayout(false);
			this.tabPage_OutlineColor.ResumeLayout(false);
			this.tabPage_View.ResumeLayout(false);
			this.tabPage_View.PerformLayout();
			this.tabPage_Key.ResumeLayout(false);
			this.tabPage_DataManger.ResumeLayout(false);
			this.tabPage_DataManger.PerformLayout();
			this.tabPage_AnotherTool.ResumeLayout(false);
			this.tabPage_System.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="program">program</param>
		/// <param name="mainView">main_view</param>
		/// <param name="outlineView">outline_view</param>
		/// <param name="appConfig">appConfig</param>
		/// <param name="commandMenu">commandMenu</param>
		public ConfigForm(Program program, MainView mainView, OutlineView outlineView, AppConfig appConfig, MainMenu commandMenu)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// 必要なパラメータの受け取り
			this.program = program;
			// Kept so color, font and numeric edits can be previewed on the main view as they are
			// made, and restored by Cancel.
			this.mainView = mainView;
			// Kept so outline color edits can be previewed on the outline view and restored by
			// Cancel.
			this.outlineView = outlineView;
			// Copies the view's current settings into the working config first, so the snapshot
			// below starts from what the view shows now.
			appConfig.MainViewConfig = mainView.ViewConfig.DeepClone();
			{
				// Snapshot taken before any edit; button_Cancel_Click hands its parts back to the
				// views.
				oldConfig = appConfig.Clone();
				// The caller's object is kept, not a copy, so each accepted edit lands in the
				// caller's AppConfig, which the AppConfig property also returns.
				this.appConfig = appConfig;
				// Program settings are edited on a deep clone and replace program.Config only in
				// the OK handler, so a cancelled dialog leaves them untouched.
				config = program.Config.DeepClone();
			}

			// 設定の反映
			this.Update_Colors();
			// The text boxes are filled from the working config; their Validating handlers parse
			// the text back into the same fields.
			textBox_DiffViewPixel.Text = appConfig.MainViewConfig.MaxDiffViewPixel.ToString();
			textBox_DiffViewRate.Text = appConfig.MainViewConfig.MaxDiffViewRate.ToString();
			textBox_DefaultViewCount.Text = appConfig.ViewManagerConfig.ViewCountMax_Default.ToString();
			textBox_CacheRange.Text = appConfig.DataManagerConfig.CacheRange.ToString();
			textBox_ReadyRange.Text = appConfig.DataManagerConfig.ReadyRange.ToString();
			// One text box stands for all three underline widths; the value shown is the both-diff
			// width, and the validator writes one width to all three.
			textBox_UnderLine.Text = appConfig.ViewDrawConfig.UnderLine_DiffBoth.width.ToString();
			externalToolConfigEditor.ToolList = appConfig.ExternalToolConfig.ToolList;
			textBox_TabSize.Text = appConfig.ViewDrawConfig.TabSize.ToString();
			// Setting Checked here raises CheckedChanged when the value changes, which writes the
			// same flag back and refreshes the main view.
			checkBox_UseCustomFont.Checked = !appConfig.ViewDrawConfig.UseCustomFont;
			checkBox_AutoUpdate.Checked = appConfig.DataManagerConfig.AutoUpdate;
			// Shows either the custom font family or the default font's name, and enables the
			// Change button only for a custom font.
			this.UpdateFontName();
			this.shortcutConfigForm.Init(appConfig.MenuShortcutConfig, commandMenu);
			this.checkBox_RestoreWindowPosition.Checked = appConfig.MainWindowState.RestorePosition;
			// The server settings come from the cloned RekisaConfig, not from AppConfig.
			appServerConfigView.Value = config.AppServer;
			// Each item pairs a display label with a ShowTitleModes value; DisplayMember and
			// ValueMember name its properties through nameof, so a rename stays in step.
			this.comboBox_ShowTitleMode.DataSource = new ShowTitleModeItem[]{
				new ShowTitleModeItem("ファイル名のみ", MainView.ShowTitleModes.ShortTitle),
				new ShowTitleModeItem("フルパス",  MainView.ShowTitleModes.Title)
			};
			this.comboBox_ShowTitleMode.DisplayMember = nameof(ShowTitleModeItem.Name);
			this.comboBox_ShowTitleMode.ValueMember = nameof(ShowTitleModeItem.Value);
			// Set after DataSource and ValueMember so the binding can match the stored mode to an
			// item; the OK handler casts SelectedValue back to ShowTitleModes.
			this.comboBox_ShowTitleMode.SelectedValue = appConfig.MainViewConfig.ShowTitleMode;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the designer components container is released here, and only on an explicit
			// Dispose; the base class is called in both cases.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// 作業用に保持してある設定。
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public AppConfig AppConfig
		{
			// Returns the working object passed to the constructor. After Cancel it still holds
			// the previewed edits, because Cancel only restores the views.
			get
			{
				return appConfig;
			}
		}

		/// <summary>
		/// 色設定のUIを現在の設定に更新します。
		/// </summary>
		void Update_Colors()
		{
			// 表示色の設定
			colorButton_Text.BackColor = appConfig.ViewDrawConfig.TextColor.ToColor();
			colorButton_Bk_Same.BackColor = appConfig.ViewDrawConfig.Background_Same.ToColor();
			colorButton_Bk_Out.BackColor = appConfig.ViewDrawConfig.Background_Out.ToColor();
			colorButton_LineNumber.BackColor = appConfig.ViewDrawConfig.LineNumber.ToColor();
			colorButton_Bk_HalfDiff1.BackColor = appConfig.ViewDrawConfig.Background_DiffHalf1.ToColor();
			colorButton_Bk_HalfDiff2.BackColor = appConfig.ViewDrawConfig.Background_DiffHalf2.ToColor();
			colorButton_Bk_BothDiff.BackColor = appConfig.ViewDrawConfig.Background_DiffBoth.ToColor();
			// Underline entries keep their color in a color member beside the width, so only that
			// member is shown on the button.
			colorButton_Ul_HalfDiff1.BackColor = appConfig.ViewDrawConfig.UnderLine_DiffHalf1.color.ToColor();
			colorButton_Ul_HalfDiff2.BackColor = appConfig.ViewDrawConfig.UnderLine_DiffHalf2.color.ToColor();
			colorButton_Ul_BothDiff.BackColor = appConfig.ViewDrawConfig.UnderLine_DiffBoth.color.ToColor();

			// The outline view's colors follow; the two bound entries are pens, so their color
			// member is read.
			colorButton_Outline_Background.BackColor = appConfig.OutlineViewConfig.Color_Background.ToColor();
			colorButton_Outline_View.BackColor = appConfig.OutlineViewConfig.Color_View.ToColor();
			colorButton_Outline_TextBound.BackColor = appConfig.OutlineViewConfig.Pen_TextBound.color.ToColor();
			colorButton_Outline_TextViewBound.BackColor = appConfig.OutlineViewConfig.Pen_TextViewBound.color.ToColor();
			colorButton_Outline_DiffHalf1.BackColor = appConfig.OutlineViewConfig.Color_DiffHalf1.ToColor();
			colorButton_Outline_DiffHalf2.BackColor = appConfig.OutlineViewConfig.Color_DiffHalf2.ToColor();
			colorButton_Outline_DiffBoth.BackColor = appConfig.OutlineViewConfig.Color_DiffBoth.ToColor();
			colorButton_Outline_DiffRelation1.BackColor = appConfig.OutlineViewConfig.Color_DiffRelation1.ToColor();
			colorButton_Outline_DiffRelation2.BackColor = appConfig.OutlineViewConfig.Color_DiffRelation2.ToColor();
		}

		/// <summary>
		/// Opens the shared color dialog on the given color. On OK the new color goes through the
		/// ref parameter into the config field the caller named, all color buttons are repainted,
		/// and the whole ViewDrawConfig is pushed to the main view as a preview. If the dialog is
		/// dismissed nothing changes.
		/// </summary>
		void ShowColorDialog(ref ColorInfo color)
		{
			colorDialog.Color = color.ToColor();
			if (colorDialog.ShowDialog(this) == DialogResult.OK)
			{
				// Assigning to the ref parameter is what stores the picked color in appConfig.
				color = new ColorInfo(colorDialog.Color);
				this.Update_Colors();
				mainView.DrawConfig = appConfig.ViewDrawConfig;
			}
		}

		/// <summary>
		/// Same as ShowColorDialog, but the preview goes to the outline view. The Cancel button
		/// restores the main view and the outline view.
		/// </summary>
		void SetOutlineViewColor(ref ColorInfo color)
		{
			colorDialog.Color = color.ToColor();
			if (colorDialog.ShowDialog(this) == DialogResult.OK)
			{
				color = new ColorInfo(colorDialog.Color);
				this.Update_Colors();
				// The whole outline config, not only the changed color, is handed to the outline
				// view.
				outlineView.Config = appConfig.OutlineViewConfig;
			}
		}

		/// <summary>
		/// フォント名の表示を更新する。
		/// </summary>
		void UpdateFontName()
		{
			// When UseCustomFont is false the default font's family is shown and the Change button
			// is disabled, since there is no custom font to edit.
			if (appConfig.ViewDrawConfig.UseCustomFont == true)
			{
				textBox_Font.Text = appConfig.ViewDrawConfig.Font.FamilyName;
				button_Font.Enabled = true;
			}
			else
			{
				textBox_Font.Text = ViewDrawResource.DefaultFont.FontFamily.Name;
				button_Font.Enabled = false;
			}
		}

		#region プロパティ
		#endregion
		#region イベント

		#region [Color]
		/// <summary>
		/// 「準備中」の背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Bk_Out_Click(object sender, System.EventArgs e)
		{
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.Background_Out);
		}

		/// <summary>
		/// 「一致」の背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Bk_Same_Click(object sender, System.EventArgs e)
		{
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.Background_Same);
		}

		/// <summary>
		/// 「行番号」の色の変更ボタンが押された。
		/// </summary>
		private void colorButton_LineNumber_Click(object sender, System.EventArgs e)
		{
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.LineNumber);
		}

		/// <summary>
		/// 「１方差分」背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Bk_HalfDiff1_Click(object sender, System.EventArgs e)
		{
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.Background_DiffHalf1);
		}

		/// <summary>
		/// 「２方差分」背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Bk_HalfDiff2_Click(object sender, System.EventArgs e)
		{
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.Background_DiffHalf2);
		}

		/// <summary>
		/// 「両方差分」背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Bk_BothDiff_Click(object sender, System.EventArgs e)
		{
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.Background_DiffBoth);
		}

		/// <summary>
		/// 「１方差分」下線色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Ul_HalfDiff1_Click(object sender, System.EventArgs e)
		{
			// The ref targets the color member inside the underline entry, leaving its width as
			// set by the width box.
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.UnderLine_DiffHalf1.color);
		}

		/// <summary>
		/// 「２方差分」下線色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Ul_HalfDiff2_Click(object sender, System.EventArgs e)
		{
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.UnderLine_DiffHalf2.color);
		}

		/// <summary>
		/// 「両方差分」下線色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Ul_BothDiff_Click(object sender, System.EventArgs e)
		{
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.UnderLine_DiffBoth.color);
		}

		/// <summary>
		/// テキスト色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Text_Click(object sender, System.EventArgs e)
		{
			this.ShowColorDialog(ref appConfig.ViewDrawConfig.TextColor);
		}

		/// <summary>
		/// 下線の太さを検証。
		/// </summary>
		private void textBox_UnderLine_Validating(object sender, CancelEventArgs e)
		{
			// Accepts 0.1 to 5.0 inclusive, parsed with the current culture; text that does not
			// parse, such as an empty box, throws and is handled like an out-of-range value. For
			// example 2.5 is stored, while 0.05 or 6 cancels validation, which keeps focus in the
			// box, and shows the warning.
			try
			{
				var val = System.Convert.ToSingle(textBox_UnderLine.Text);
				if (val < 0.1 || 5.0 < val)
				{
					e.Cancel = true;
				}
				else
				{
					// The three widths are kept equal, which is why the constructor can show only
					// the both-diff width.
					appConfig.ViewDrawConfig.UnderLine_DiffBoth.width = val;
					appConfig.ViewDrawConfig.UnderLine_DiffHalf1.width = val;
					appConfig.ViewDrawConfig.UnderLine_DiffHalf2.width = val;
					mainView.DrawConfig = appConfig.ViewDrawConfig;
				}
			}
			catch (System.Exception)
			{
				e.Cancel = true;
			}

			// Checked after the try so a parse failure and an out-of-range value raise the same
			// warning.
			if (e.Cancel == true)
			{
				MessageBox.Show(this, "値が不正です。0.1以上、5.0以下の値を入力してください。", "警告");
			}
		}
		#endregion
		#region [View]
		/// <summary>
		/// Accepts a number from 0 to 100 inclusive, decimals allowed, and applies it to the main
		/// view at once; anything else, including empty text, cancels leaving the box and warns.
		/// </summary>
		private void textBox_DiffViewRate_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				var val = System.Convert.ToSingle(textBox_DiffViewRate.Text);
				if (val < 0 || 100 < val)
				{
					e.Cancel = true;
				}
				else
				{
					appConfig.MainViewConfig.MaxDiffViewRate = val;
					// The whole MainViewConfig is handed to the view for preview; Cancel later
					// gives the view the one from oldConfig.
					mainView.ViewConfig = appConfig.MainViewConfig;
				}
			}
			catch (System.Exception)
			{
				e.Cancel = true;
			}

			if (e.Cancel == true)
			{
				MessageBox.Show(this, "値が不正です。\n0～100の間の数値を入力してください。", "警告");
			}
		}

		/// <summary>
		/// Only a negative or unparsable value is refused; there is no upper limit. A fraction such
		/// as 1.5 does not parse as an integer and is refused.
		/// </summary>
		private void textBox_DiffViewPixel_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				var val = System.Convert.ToInt32(textBox_DiffViewPixel.Text);
				if (val < 0)
				{
					e.Cancel = true;
				}
				else
				{
					appConfig.MainViewConfig.MaxDiffViewPixel = val;
					mainView.ViewConfig = appConfig.MainViewConfig;
				}
			}
			catch (System.Exception)
			{
				e.Cancel = true;
			}

			if (e.Cancel == true)
			{
				MessageBox.Show(this, "値が不正です。\n0以上の整数を入力してください。", "警告");
			}
		}

		/// <summary>
		/// Tab size from 0 to 64 inclusive; for example 4 is stored and previewed, while 65 or -1
		/// is refused with the warning.
		/// </summary>
		private void textBox_TabSize_Validating(object sender, CancelEventArgs e)
		{
			try
			{
				var val = System.Convert.ToInt32(textBox_TabSize.Text);
				if (val < 0 || 64 < val)
				{
					e.Cancel = true;
				}
				else
				{
					appConfig.ViewDrawConfig.TabSize = val;
					mainView.DrawConfig = appConfig.ViewDrawConfig;
				}
			}
			catch (System.Exception)
			{
				e.Cancel = true;
			}

			if (e.Cancel == true)
			{
				MessageBox.Show(this, "値が不正です。\n0以上、64以下の整数を入力してください。", "警告");
			}
		}

		/// <summary>
		/// Runs on user clicks and when the constructor sets the initial state. The flag is stored
		/// inverted and previewed on the main view, and the font box and Change button follow it.
		/// </summary>
		private void checkBox_UseCustomFont_CheckedChanged(object sender, System.EventArgs e)
		{
			appConfig.ViewDrawConfig.UseCustomFont = !(checkBox_UseCustomFont.Checked);
			mainView.DrawConfig = appConfig.ViewDrawConfig;
			this.UpdateFontName();
		}

		/// <summary>
		/// Opens a font dialog seeded from the configured font. If that font cannot be created the
		/// user is warned and the dialog opens without that seed, but a font chosen there is still
		/// stored.
		/// </summary>
		private void button_Font_Click(object sender, EventArgs e)
		{
			var fontDialog = new FontDialog();
			try
			{
				fontDialog.Font = appConfig.ViewDrawConfig.Font.CreateFont(null);
			}
			catch (RekisaLib.Utility.CreateFontFailedException)
			{
				System.Windows.Forms.MessageBox.Show("フォントの生成に失敗しました。\nフォントの変更は反映されない可能性があります。");
			}
			if (fontDialog.ShowDialog() == DialogResult.OK)
			{
				// The chosen Font is converted by FontInfo.Font_to_FontInfo before being stored
				// and previewed.
				appConfig.ViewDrawConfig.Font = FontInfo.Font_to_FontInfo(fontDialog.Font);
				mainView.DrawConfig = appConfig.ViewDrawConfig;
				this.UpdateFontName();
			}
		}
		#endregion
		#region [Color]
		/// <summary>
		/// 概要ビューの背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Outline_Background_Click(object sender, EventArgs e)
		{
			// Outline colors go through SetOutlineViewColor, so the preview lands on the outline
			// view instead of the main view.
			this.SetOutlineViewColor(ref appConfig.OutlineViewConfig.Color_Background);
		}

		/// <summary>
		/// 概要ビューの表示領域の色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Outline_View_Click(object sender, EventArgs e)
		{
			this.SetOutlineViewColor(ref appConfig.OutlineViewConfig.Color_View);
		}

		/// <summary>
		/// 概要ビューの枠線の色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Outline_TextBound_Click(object sender, EventArgs e)
		{
			this.SetOutlineViewColor(ref appConfig.OutlineViewConfig.Pen_TextBound.color);
		}

		/// <summary>
		/// 概要ビューの表示領域枠線の色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Outline_TextViewBound_Click(object sender, EventArgs e)
		{
			this.SetOutlineViewColor(ref appConfig.OutlineViewConfig.Pen_TextViewBound.color);
		}

		/// <summary>
		/// 概要ビューの「１方差分」背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Outline_DiffHalf1_Click(object sender, EventArgs e)
		{
			this.SetOutlineViewColor(ref appConfig.OutlineViewConfig.Color_DiffHalf1);
		}
		

		/// <summary>
		/// 概要ビューの「２方差分」背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Outline_DiffHalf2_Click(object sender, EventArgs e)
		{
			this.SetOutlineViewColor(ref appConfig.OutlineViewConfig.Color_DiffHalf2);
		}
		
		/// <summary>
		/// 概要ビューの「両方差分」背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Outline_DiffBoth_Click(object sender, EventArgs e)
		{
			this.SetOutlineViewColor(ref appConfig.OutlineViewConfig.Color_DiffBoth);
		}

		/// <summary>
		/// 概要ビューの「差分対応１」背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Outline_DiffRelation1_Click(object sender, EventArgs e)
		{
			this.SetOutlineViewColor(ref appConfig.OutlineViewConfig.Color_DiffRelation1);
		}
		/// <summary>
		/// 概要ビューの「差分対応２」背景色の変更ボタンが押された。
		/// </summary>
		private void colorButton_Outline_DiffRelation2_Click(object sender, EventArgs e)
		{
			this.SetOutlineViewColor(ref appConfig.OutlineViewConfig.Color_DiffRelation2);
		}
		#endregion
		#region [DataManager]
		/// <summary>
		/// 初期表示ファイル数を検証。
		/// </summary>
		private void textBox_DefaultViewCount_Validating(object sender, CancelEventArgs e)
		{
			// Accepts 0 to 100 inclusive. Unlike the view settings this value is not previewed; it
			// only sits in the working config.
			try
			{
				int count = System.Convert.ToInt32(textBox_DefaultViewCount.Text);
				if (count < 0 || 100 < count)
				{
					e.Cancel = true;
				}
				else
				{
					appConfig.ViewManagerConfig.ViewCountMax_Default = count;
				}
			}
			catch (System.Exception)
			{
				e.Cancel = true;
			}

			if (e.Cancel == true)
			{
				MessageBox.Show(this, "値が不正です。\n0～100の間の整数を入力してください。", "警告");
			}
		}

		/// <summary>
		/// 先読みデータ数を検証。
		/// </summary>
		private void textBox_ReadyRange_Validating(object sender, CancelEventArgs e)
		{
			// Any integer of 0 or more is stored; negative or unparsable text is refused. Nothing
			// is previewed.
			try
			{
				var val = System.Convert.ToInt32(textBox_ReadyRange.Text);
				if (val < 0)
				{
					e.Cancel = true;
				}
				else
				{
					appConfig.DataManagerConfig.ReadyRange = val;
				}
			}
			catch (System.Exception)
			{
				e.Cancel = true;
			}

			if (e.Cancel == true)
			{
				MessageBox.Show(this, "値が不正です。\n0以上の整数を入力してください。", "警告");
			}
		}

		/// <summary>
		/// キャッシュデータ数を検証。
		/// </summary>
		private void textBox_CacheRange_Validating(object sender, CancelEventArgs e)
		{
			try
			{
				// Same rule as the read-ahead count: 0 or more is stored, with no preview.
				var val = System.Convert.ToInt32(textBox_CacheRange.Text);
				if (val < 0)
				{
					e.Cancel = true;
				}
				else
				{
					appConfig.DataManagerConfig.CacheRange = val;
				}
			}
			catch (System.Exception)
			{
				e.Cancel = true;
			}

			if (e.Cancel == true)
			{
				MessageBox.Show(this, "値が不正です。\n0以上の整数を入力してください。", "警告");
			}
		}
		#endregion
		#region [コントロール]
		/// <summary>
		/// OK が押された。
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e)
		{
			// 外部ツールの設定
			appConfig.ExternalToolConfig.ToolList = this.externalToolConfigEditor.ToolList;
			// データ管理
			appConfig.DataManagerConfig.AutoUpdate = this.checkBox_AutoUpdate.Checked;
			// ウィンドウ関連
			appConfig.MainWindowState.RestorePosition = this.checkBox_RestoreWindowPosition.Checked;
			// The combo box holds ShowTitleModeItem objects, so SelectedValue is the chosen item's
			// Value, and the cast back to the enum holds.
			appConfig.MainViewConfig.ShowTitleMode = (MainView.ShowTitleModes)this.comboBox_ShowTitleMode.SelectedValue;
			// Pushed to the view because the title mode, like the rate and pixel limits, lives in
			// MainViewConfig.
			mainView.ViewConfig = appConfig.MainViewConfig;
			// 作業用設定をプログラムに反映する。
			this.shortcutConfigForm.Apply();

			// 作業用設定を適用
			config.AppServer = appServerConfigView.Value;
			// The edited clone replaces the program's config as a whole, so its other settings are
			// those copied when the dialog opened.
			program.Config = config;

		}

		/// <summary>
		/// キャンセル が押された。
		/// </summary>
		private void button_Cancel_Click(object sender, EventArgs e)
		{
			// The main view's draw and view settings and the outline view's settings are put back.
			// Edits already written into appConfig stay there.
			mainView.DrawConfig = oldConfig.ViewDrawConfig;
			// Program config and shortcuts need no undo here because only the OK handler applies
			// them.
			mainView.ViewConfig = oldConfig.MainViewConfig;
			outlineView.Config = oldConfig.OutlineViewConfig;
		}
		#endregion

		/// <summary>
		/// コントロールキーを押しているときのタブページの切り替え動作を実装
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Ctrl+PageDown moves to the next page and stops on the last one, so with 7 pages
			// index 6 stays at 6. Returning true even at the end consumes the key so no child
			// control also handles it.
			if (keyData == (Keys.PageDown | Keys.Control))
			{
				if (tabControl.SelectedIndex + 1 < tabControl.TabCount)
				{
					tabControl.SelectedIndex++;
				}
				return true;
			}
			// Ctrl+PageUp mirrors it and stops at page 0, again consuming the key.
			if (keyData == (Keys.PageUp | Keys.Control))
			{
				if (tabControl.SelectedIndex != 0)
				{
					tabControl.SelectedIndex--;
				}
				return true;
			}
			// All other keys take the normal path.
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

		/// <summary>
		/// Item type for the title-mode combo box: Name is the shown label and Value is the mode
		/// stored in MainViewConfig, and data binding looks up both properties by name.
		/// </summary>
		class ShowTitleModeItem
		{
			public ShowTitleModeItem(string name, MainView.ShowTitleModes value)
			{
				this.Name = name;
				this.Value = value;
			}

			public string Name { get; set; }
			public MainView.ShowTitleModes Value { get; set; }
		}
	}
}
