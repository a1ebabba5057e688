/*
 * Lets the user edit an ordered list of input filters taken from an InputFilterConfig, where each
 * filter is a title plus an ordered list of search and replace pairs. The left list view holds one
 * item per InputFilter in its Tag, and the right list view holds the ReplaceRegex items of the
 * selected filter, with text boxes for the selected pair. Toolbar clicks and key presses on either
 * list go to the same add, delete, copy, paste and move methods. Text box edits reach the Tag
 * objects only when the selection changes or the form closes, and on close the config's filter
 * array is rebuilt in list order.
 */
namespace Rekisa.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using RekisaLib.Text;
	
	public class InputFilterEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelLeft;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.Panel panelRight;
		private System.Windows.Forms.ListView listViewFilterSet;
		private System.Windows.Forms.TextBox textBoxFilterName;
		private System.Windows.Forms.ListView listViewRegexList;
		private System.Windows.Forms.TextBox textBoxRegexPattern;
		private System.Windows.Forms.TextBox textBoxReplacePattern;
		private System.Windows.Forms.ToolBar toolBar_filterSet;
		private System.Windows.Forms.ToolBar toolBar_regexList;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBarButton toolBarButton_Filter_Add;
		private System.Windows.Forms.ToolBarButton toolBarButton_Filter_Delete;
		private System.Windows.Forms.ToolBarButton toolBarButton_Filter_Copy;
		private System.Windows.Forms.ToolBarButton toolBarButton_Filter_Paste;
		private System.Windows.Forms.ToolBarButton toolBarButton_Filter_Up;
		private System.Windows.Forms.ToolBarButton toolBarButton_Filter_Down;
		private System.Windows.Forms.ToolBarButton toolBarButton_Filter_Sep1;
		private System.Windows.Forms.ToolBarButton toolBarButton_Filter_Sep2;
		private System.Windows.Forms.ToolBarButton toolBarButton_Regex_Add;
		private System.Windows.Forms.ToolBarButton toolBarButton_Regex_Delete;
		private System.Windows.Forms.ToolBarButton toolBarButton_Regex_Sep1;
		private System.Windows.Forms.ToolBarButton toolBarButton_Regex_Copy;
		private System.Windows.Forms.ToolBarButton toolBarButton_Regex_Paste;
		private System.Windows.Forms.ToolBarButton toolBarButton_Sep;
		private System.Windows.Forms.ToolBarButton toolBarButton_Regex_Up;
		private System.Windows.Forms.ToolBarButton toolBarButton_Regex_Down;
		private System.Windows.Forms.Label labelFilterName;
		private System.Windows.Forms.Label labelRegexPattern;
		private System.Windows.Forms.Label labelReplacePattern;
		private System.Windows.Forms.Label labelRegexList;
		private System.Windows.Forms.Label labelFilterList;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Index of the filter whose data is shown on the right, or -1 for none; the selection
		/// handler saves through this index before moving it, so it must still point at the old
		/// item when UpdateFilterData runs.
		/// </summary>
		private int selectedFilter;
		/// <summary>
		/// Index of the pair whose pattern and replacement are in the text boxes, or -1; it follows
		/// the same save-then-move rule as selectedFilter.
		/// </summary>
		private int selectedRegex;
		/// <summary>
		/// Only read when the form closes, when its FilterList is replaced.
		/// </summary>
		private Rekisa.Config.InputFilterConfig filterConfig;

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components owns the ImageList created with it, so disposing it frees the toolbar
				// images.
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each filter item keeps the config's own InputFilter object in its Tag, so later edits
		/// change those objects in place.
		/// </summary>
		public InputFilterEditor(Rekisa.Config.InputFilterConfig config)
		{
			InitializeComponent();

			this.selectedFilter = -1;
			this.selectedRegex = -1;

			for( int i=0; i<config.FilterList.Length; i++ ) {
				ListViewItem item = new ListViewItem( config.FilterList[i].Title );
				item.Tag = config.FilterList[i];
				this.listViewFilterSet.Items.Add( item );
			}

			// This item is dropped as soon as a filter gets selected, because UpdateFilterCtrls
			// clears the list before loading that filter's pairs.
			this.listViewRegexList.Items.Add("はてな").Tag = new RekisaLib.Text.ReplaceRegex("", "");

			if( config.FilterList.Length != 0 ) {
				// Selecting here raises SelectedIndexChanged, which loads the first filter into
				// the right panel; UpdateFilterData does nothing then because selectedFilter is
				// still -1.
				this.listViewFilterSet.Items[0].Selected = true;
			}
			this.filterConfig = config;
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(InputFilterEditor));
			this.panelLeft = new System.Windows.Forms.Panel();
			this.labelFilterList = new System.Windows.Forms.Label();
			this.toolBar_filterSet = new System.Windows.Forms.ToolBar();
			this.toolBarButton_Filter_Add = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Filter_Delete = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Filter_Sep1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Filter_Copy = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Filter_Paste = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Filter_Sep2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Filter_Up = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Filter_Down = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.listViewFilterSet = new System.Windows.Forms.ListView();
			this.splitter = new System.Windows.Forms.Splitter();
			this.panelRight = new System.Windows.Forms.Panel();
			this.labelRegexList = new System.Windows.Forms.Label();
			this.labelReplacePattern = new System.Windows.Forms.Label();
			this.labelRegexPattern = new System.Windows.Forms.Label();
			this.labelFilterName = new System.Windows.Forms.Label();
			this.toolBar_regexList = new System.Windows.Forms.ToolBar();
			this.toolBarButton_Regex_Add = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Regex_Delete = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Regex_Sep1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Regex_Copy = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Regex_Paste = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Sep = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Regex_Up = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Regex_Down = new System.Windows.Forms.ToolBarButton();
			this.textBoxReplacePattern = new System.Windows.Forms.TextBox();
			this.textBoxRegexPattern = new System.Windows.Forms.TextBox();
			this.listViewRegexList = new System.Windows.Forms.ListView();
			this.textBoxFilterName = new System.Windows.Forms.TextBox();
			this.panelLeft.SuspendLayout();
			this.panelRight.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelLeft
			// 
			this.panelLeft.Controls.Add(this.labelFilterList);
			this.panelLeft.Controls.Add(this.toolBar_filterSet);
			this.panelLeft.Controls.Add(this.listViewFilterSet);
			this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelLeft.Location = new System.Drawing.Point(0, 0);
			this.panelLeft.Name = "panelLeft";
			this.panelLeft.Size = new System.Drawing.Size(240, 278);
			this.panelLeft.TabIndex = 0;
			// 
			// labelFilterList
			// 
			this.labelFilterList.Location = new System.Drawing.Point(8, 16);
			this.labelFilterList.Name = "labelFilterList";
			this.labelFilterList.Size = new System.Drawing.Size(72, 16);
			this.labelFilterList.TabIndex = 11;
			this.labelFilterList.Text = "フィルタ一覧";
			// 
			// toolBar_filterSet
			// 
			this.toolBar_filterSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.toolBar_filterSet.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																								 this.toolBarButton_Filter_Add,
																								 this.toolBarButton_Filter_Delete,
																								 this.toolBarButton_Filter_Sep1,
																								 this.toolBarButton_Filter_Copy,
																								 this.toolBarButton_Filter_Paste,
																								 this.toolBarButton_Filter_Sep2,
																								 this.toolBarButton_Filter_Up,
																								 this.toolBarButton_Filter_Down});
			this.toolBar_filterSet.Divider = false;
			this.toolBar_filterSet.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar_filterSet.DropDownArrows = true;
			this.toolBar_filterSet.ImageList = this.imageList;
			this.toolBar_filterSet.Location = new System.Drawing.Point(80, 8);
			this.toolBar_filterSet.Name = "toolBar_filterSet";
			this.toolBar_filterSet.ShowToolTips = true;
			this.toolBar_filterSet.Size = new System.Drawing.Size(152, 26);
			this.toolBar_filterSet.TabIndex = 1;
			this.toolBar_filterSet.Wrappable = false;
			this.toolBar_filterSet.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_filterSet_ButtonClick);
			// 
			// toolBarButton_Filter_Add
			// 
			this.toolBarButton_Filter_Add.ImageIndex = 0;
			this.toolBarButton_Filter_Add.ToolTipText = "フィルタの追加(Insert)";
			// 
			// toolBarButton_Filter_Delete
			// 
			this.toolBarButton_Filter_Delete.ImageIndex = 1;
			this.toolBarButton_Filter_Delete.ToolTipText = "フィルタの削除(Delete)";
			// 
			// toolBarButton_Filter_Sep1
			// 
			this.toolBarButton_Filter_Sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_Filter_Copy
			// 
			this.toolBarButton_Filter_Copy.ImageIndex = 2;
			this.toolBarButton_Filter_Copy.ToolTipText = "フィルタのコピー(Ctrl+C)";
			// 
			// toolBarButton_Filter_Paste
			// 
			this.toolBarButton_Filter_Paste.ImageIndex = 3;
			this.toolBarButton_Filter_Paste.ToolTipText = "フィルタの貼り付け(Ctrl+V)";
			// 
			// toolBarButton_Filter_Sep2
			// 
			this.toolBarButton_Filter_Sep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_Filter_Up
			// 
			this.toolBarButton_Filter_Up.ImageIndex = 4;
			this.toolBarButton_Filter_Up.ToolTipText = "一つ上に移動(Ctrl+R)";
			// 
			// toolBarButton_Filter_Down
			// 
			this.toolBarButton_Filter_Down.ImageIndex = 5;
			this.toolBarButton_Filter_Down.ToolTipText = "一つ下に移動(Ctrl+F)";
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// listViewFilterSet
			// 
			this.listViewFilterSet.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewFilterSet.FullRowSelect = true;
			this.listViewFilterSet.HideSelection = false;
			this.listViewFilterSet.Location = new System.Drawing.Point(8, 40);
			this.listViewFilterSet.MultiSelect = false;
			this.listViewFilterSet.Name = "listViewFilterSet";
			this.listViewFilterSet.Size = new System.Drawing.Size(224, 228);
			this.listViewFilterSet.TabIndex = 0;
			this.listViewFilterSet.View = System.Windows.Forms.View.List;
			this.listViewFilterSet.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewFilterSet_KeyDown);
			this.listViewFilterSet.SelectedIndexChanged += new System.EventHandler(this.listViewFilterSet_SelectedIndexChanged);
			// 
			// splitter
			// 
			this.splitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitter.Location = new System.Drawing.Point(240, 0);
			this.splitter.MinExtra = 259;
			this.splitter.MinSize = 240;
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(5, 278);
			this.splitter.TabIndex = 1;
			this.splitter.TabStop = false;
			// 
			// panelRight
			// 
			this.panelRight.Controls.Add(this.labelRegexList);
			this.panelRight.Controls.Add(this.labelReplacePattern);
			this.panelRight.Controls.Add(this.labelRegexPattern);
			this.panelRight.Controls.Add(this.labelFilterName);
			this.panelRight.Controls.Add(this.toolBar_regexList);
			this.panelRight.Controls.Add(this.textBoxReplacePattern);
			this.panelRight.Controls.Add(this.textBoxRegexPattern);
			this.panelRight.Controls.Add(this.listViewRegexList);
			this.panelRight.Controls.Add(this.textBoxFilterName);
			this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelRight.Location = new System.Drawing.Point(245, 0);
			this.panelRight.Name = "panelRight";
			this.panelRight.Size = new System.Drawing.Size(259, 278);
			this.panelRight.TabIndex = 1;
			// 
			// labelRegexList
			// 
			this.labelRegexList.Location = new System.Drawing.Point(8, 40);
			this.labelRegexList.Name = "labelRegexList";
			this.labelRegexList.Size = new System.Drawing.Size(80, 16);
			this.labelRegexList.TabIndex = 10;
			this.labelRegexList.Text = "正規表現一覧";
			// 
			// labelReplacePattern
			// 
			this.labelReplacePattern.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelReplacePattern.Location = new System.Drawing.Point(8, 256);
			this.labelReplacePattern.Name = "labelReplacePattern";
			this.labelReplacePattern.Size = new System.Drawing.Size(72, 16);
			this.labelReplacePattern.TabIndex = 9;
			this.labelReplacePattern.Text = "置換文字列";
			// 
			// labelRegexPattern
			// 
			this.labelRegexPattern.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelRegexPattern.Location = new System.Drawing.Point(8, 232);
			this.labelRegexPattern.Name = "labelRegexPattern";
			this.labelRegexPattern.Size = new System.Drawing.Size(72, 16);
			this.labelRegexPattern.TabIndex = 8;
			this.labelRegexPattern.Text = "検索文字列";
			// 
			// labelFilterName
			// 
			this.labelFilterName.Location = new System.Drawing.Point(8, 12);
			this.labelFilterName.Name = "labelFilterName";
			this.labelFilterName.Size = new System.Drawing.Size(64, 16);
			this.labelFilterName.TabIndex = 7;
			this.labelFilterName.Text = "フィルタ名";
			// 
			// toolBar_regexList
			// 
			this.toolBar_regexList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.toolBar_regexList.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																								  this.toolBarButton_Regex_Add,
																								  this.toolBarButton_Regex_Delete,
																								  this.toolBarButton_Regex_Sep1,
																								  this.toolBarButton_Regex_Copy,
																								  this.toolBarButton_Regex_Paste,
																								  this.toolBarButton_Sep,
																								  this.toolBarButton_Regex_Up,
																								  this.toolBarButton_Regex_Down});
			this.toolBar_regexList.Divider = false;
			this.toolBar_regexList.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar_regexList.DropDownArrows = true;
			this.toolBar_regexList.ImageList = this.imageList;
			this.toolBar_regexList.Location = new System.Drawing.Point(96, 32);
			this.toolBar_regexList.Name = "toolBar_regexList";
			this.toolBar_regexList.ShowToolTips = true;
			this.toolBar_regexList.Size = new System.Drawing.Size(152, 26);
			this.toolBar_regexList.TabIndex = 6;
			this.toolBar_regexList.Wrappable = false;
			this.toolBar_regexList.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_regexList_ButtonClick);
			// 
			// toolBarButton_Regex_Add
			// 
			this.toolBarButton_Regex_Add.ImageIndex = 0;
			this.toolBarButton_Regex_Add.ToolTipText = "正規表現の追加(Insert)";
			// 
			// toolBarButton_Regex_Delete
			// 
			this.toolBarButton_Regex_Delete.ImageIndex = 1;
			this.toolBarButton_Regex_Delete.ToolTipText = "正規表現の削除(Delete)";
			// 
			// toolBarButton_Regex_Sep1
			// 
			this.toolBarButton_Regex_Sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_Regex_Copy
			// 
			this.toolBarButton_Regex_Copy.ImageIndex = 2;
			this.toolBarButton_Regex_Copy.ToolTipText = "正規表現のコピー(Ctrl+C)";
			// 
			// toolBarButton_Regex_Paste
			// 
			this.toolBarButton_Regex_Paste.ImageIndex = 3;
			this.toolBarButton_Regex_Paste.ToolTipText = "正規表現の貼り付け(Ctrl+V)";
			// 
			// toolBarButton_Sep
			// 
			this.toolBarButton_Sep.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_Regex_Up
			// 
			this.toolBarButton_Regex_Up.ImageIndex = 4;
			this.toolBarButton_Regex_Up.ToolTipText = "一つ上へ移動(Ctrl+R)";
			// 
			// toolBarButton_Regex_Down
			// 
			this.toolBarButton_Regex_Down.ImageIndex = 5;
			this.toolBarButton_Regex_Down.ToolTipText = "一つ下へ移動(Ctrl+F)";
			// 
			// textBoxReplacePattern
			// 
			this.textBoxReplacePattern.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxReplacePattern.Location = new System.Drawing.Point(80, 252);
			this.textBoxReplacePattern.Name = "textBoxReplacePattern";
			this.textBoxReplacePattern.Size = new System.Drawing.Size(168, 19);
			this.textBoxReplacePattern.TabIndex = 5;
			this.textBoxReplacePattern.Text = "";
			// 
			// textBoxRegexPattern
			// 
			this.textBoxRegexPattern.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxRegexPattern.Location = new System.Drawing.Point(80, 228);
			this.textBoxRegexPattern.Name = "textBoxRegexPattern";
			this.textBoxRegexPattern.Size = new System.Drawing.Size(168, 19);
			this.textBoxRegexPattern.TabIndex = 4;
			this.textBoxRegexPattern.Text = "";
			// 
			// listViewRegexList
			// 
			this.listViewRegexList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewRegexList.FullRowSelect = true;
			this.listViewRegexList.HideSelection = false;
			this.listViewRegexList.Location = new System.Drawing.Point(8, 64);
			this.listViewRegexList.MultiSelect = false;
			this.listViewRegexList.Name = "listViewRegexList";
			this.listViewRegexList.Size = new System.Drawing.Size(240, 152);
			this.listViewRegexList.TabIndex = 3;
			this.listViewRegexList.View = System.Windows.Forms.View.List;
			this.listViewRegexList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewRegexList_KeyDown);
			this.listViewRegexList.SelectedIndexChanged += new System.EventHandler(this.listViewRegexList_SelectedIndexChanged);
			// 
			// textBoxFilterName
			// 
			this.textBoxFilterName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxFilterName.Location = new System.Drawing.Point(80, 8);
			this.textBoxFilterName.Name = "textBoxFilterName";
			this.textBoxFilterName.Size = new System.Drawing.Size(168, 19);
			this.textBoxFilterName.TabIndex = 0;
			this.textBoxFilterName.Text = "";
			// 
			// InputFilterEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(504, 278);
			this.Controls.Add(this.panelRight);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.panelLeft);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(512, 200);
			this.Name = "InputFilterEditor";
			this.ShowInTaskbar = false;
			this.Text = "フィルタの編集";
			this.Closed += new System.EventHandler(this.InputFilterEditor_Closed);
			this.panelLeft.ResumeLayout(false);
			this.panelRight.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void toolBar_filterSet_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Buttons are matched by reference, so clicks on separators match no branch and do
			// nothing.
			if( e.Button == this.toolBarButton_Filter_Add ) {
				Filter_Add();
			} else if( e.Button == this.toolBarButton_Filter_Delete ) {
				Filter_Delete();
			} else if( e.Button == this.toolBarButton_Filter_Copy ) {
				Filter_Copy();
			} else if( e.Button == this.toolBarButton_Filter_Paste ) {
				Filter_Paste();
			} else if( e.Button == this.toolBarButton_Filter_Up ) {
				Filter_Up();
			} else if( e.Button == this.toolBarButton_Filter_Down ) {
				Filter_Down();
			}

		}

		private void toolBar_regexList_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if( e.Button == this.toolBarButton_Regex_Add ) {
				Regex_Add();
			} else if( e.Button == this.toolBarButton_Regex_Delete ) {
				Regex_Delete();
			} else if( e.Button == this.toolBarButton_Regex_Copy ) {
				Regex_Copy();
			} else if( e.Button == this.toolBarButton_Regex_Paste ) {
				Regex_Paste();
			} else if( e.Button == this.toolBarButton_Regex_Up ) {
				Regex_Up();
			} else if( e.Button == this.toolBarButton_Regex_Down ) {
				Regex_Down();
			}
		}

		private void listViewFilterSet_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Must run before selectedFilter changes so the text box contents are saved into the
			// filter being left, not the one being entered.
			UpdateFilterData();

			// 選択されているフィルタを取得
			if( this.listViewFilterSet.SelectedItems.Count == 0 ) {
				this.selectedFilter = -1;
			} else {
				this.selectedFilter = this.listViewFilterSet.SelectedIndices[0];
			}

			UpdateFilterCtrls();
			UpdateRegexCtrls();
		}

		private void listViewRegexList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// UpdateFilterCtrls disables the list while it clears and refills it, so selection
			// changes during that reload are ignored here instead of writing text box contents
			// into the wrong pair.
			if( !this.listViewRegexList.Enabled ) {
				return;
			}
			UpdateRegexData();

			// 選択されている正規表現を取得
			if( this.listViewRegexList.SelectedItems.Count == 0 ) {
				this.selectedRegex = -1;
			} else {
				this.selectedRegex = this.listViewRegexList.SelectedIndices[0];
			}
			UpdateRegexCtrls();
		}

		private void InputFilterEditor_Closed(object sender, System.EventArgs e)
		{
			// Saves pending edits of the shown filter first; without it the last changes made
			// before closing would be lost.
			UpdateFilterData();

			// A new array of the current item count replaces the old one, so added, deleted and
			// moved filters all show up in order, and an empty list gives a zero-length array.
			this.filterConfig.FilterList=new InputFilter[this.listViewFilterSet.Items.Count];
			for( int i=0 ; i<this.filterConfig.FilterList.Length ; i++ ) {
				this.filterConfig.FilterList[i]=(InputFilter)this.listViewFilterSet.Items[i].Tag;
			}
		}
		/// <summary>
		/// Insert and Delete act whatever modifiers are held; the Ctrl commands need Ctrl alone, so
		/// Ctrl+Shift+C does nothing.
		/// </summary>
		private void listViewFilterSet_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// complete non-modified key
			switch( e.KeyCode ) {
				// Insert
				case Keys.Insert:
					Filter_Add();
					break;
				// Delete
				case Keys.Delete:
					Filter_Delete();
					break;
			}

			if( e.Modifiers == Keys.Control ) {
				// Ctrl+ key commands
				switch( e.KeyCode ) {
					// Ctrl + c
					case Keys.C:
						Filter_Copy();
						break;
					// Ctrl + v
					case Keys.V:
						Filter_Paste();
						break;
					// Ctr + r
					case Keys.R:
						Filter_Up();
						break;
					// Ctr + f
					case Keys.F:
						Filter_Down();
						break;
				}
				return;
			}
		}

		private void listViewRegexList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// complete non-modified key
			switch( e.KeyCode ) {
				// Insert
				case Keys.Insert:
					Regex_Add();
					break;
					// Delete
				case Keys.Delete:
					Regex_Delete();
					break;
			}

			if( e.Modifiers == Keys.Control ) {
				// Ctrl+ key commands
				switch( e.KeyCode ) {
					// Ctrl + c
					case Keys.C:
						Regex_Copy();
						break;
						// Ctrl + v
					case Keys.V:
						Regex_Paste();
						break;
						// Ctr + r
					case Keys.R:
						Regex_Up();
						break;
						// Ctr + f
					case Keys.F:
						Regex_Down();
						break;
				}
				return;
			}
		}

		#region フィルタ一覧アイテム操作

		private void Filter_Add()
		{
			InputFilter filter=new InputFilter();
			filter.Title="新規フィルタ";
			Filter_Add( filter );
		}

		/// <summary>
		/// Selecting the new item raises the selection handler, which saves the previous filter and
		/// loads this one.
		/// </summary>
		private void Filter_Add(InputFilter filter)
        {
			ListViewItem item = new ListViewItem( filter.Title );
			item = this.listViewFilterSet.Items.Add(item);
			item.Tag = filter;
			item.Selected = true;
			item.Focused = true;
		}

		private void Filter_Delete()
		{
			int delIndex = this.selectedFilter;
			if( delIndex == -1 ) {
				return;
			}
			// Deselecting before RemoveAt lets the handler save and reset selectedFilter to -1
			// while the indices are still unshifted.
			this.listViewFilterSet.SelectedItems[0].Selected = false;
			this.listViewFilterSet.Items.RemoveAt(delIndex);

			// When the last item was removed the previous one is selected instead; with 3 items,
			// deleting index 2 leaves a count of 2 and selects index 1, and deleting the only item
			// gives -1 and selects nothing.
			if( delIndex == this.listViewFilterSet.Items.Count ) {
				delIndex--;
			}
			if( delIndex != -1 ) {
				ListViewItem item = this.listViewFilterSet.Items[delIndex];
				item.Selected = true;
				item.Focused = true;
			}
		}

		private void Filter_Copy()
        {
			if( this.selectedFilter == -1 ) {
				return;
			}
			// The Tag holds what UpdateFilterData last saved, so edits still only in the text
			// boxes are not part of what is placed on the clipboard.
			Clipboard.SetDataObject( (InputFilter)this.listViewFilterSet.SelectedItems[0].Tag );
		}

		private void Filter_Paste()
		{
			IDataObject clip = Clipboard.GetDataObject();
			if( clip == null ) {
				return;
			}
			// The data is looked up by the InputFilter type, so clipboard contents of any other
			// kind are ignored.
			object obj = clip.GetData( typeof(InputFilter) );
			if( obj == null || !(obj is InputFilter) ) {
				return;
			}
			Filter_Add( (InputFilter)obj );
		}

		private void Filter_Up()
		{
			int index = this.selectedFilter;
			if( index == -1 || index == 0 ) {
				return;
			}

			// Deselecting first lets the handler save this filter before it moves (Mono raises
			// the event only after RemoveAt). Selecting it again reloads it. For example, index 2
			// is reinserted at 1.
			ListViewItem item = this.listViewFilterSet.Items[index];
			item.Selected = false;
			this.listViewFilterSet.Items.RemoveAt(index);
			item = this.listViewFilterSet.Items.Insert(index-1, item);
			item.Selected = true;
			item.Focused = true;
		}

		/// <summary>
		/// Works like Filter_Up in the other direction; with 3 items, index 1 is reinserted at 2,
		/// and the last item cannot move.
		/// </summary>
		private void Filter_Down()
		{
			int index = this.selectedFilter;
			if( index == -1 || index == (this.listViewFilterSet.Items.Count-1) ) {
				return;
			}
			ListViewItem item = this.listViewFilterSet.Items[index];
			item.Selected = false;
			this.listViewFilterSet.Items.RemoveAt(index);
			item = this.listViewFilterSet.Items.Insert(index+1, item);
			item.Selected = true;
			item.Focused = true;
		}

		#endregion

		#region 正規表現一覧アイテム操

		private void Regex_Add()
        {
			// A new pair starts with empty pattern and replacement and is added at the end of the
			// list.
			Regex_Add( new ReplaceRegex("", "") );
		}

		private void Regex_Add(ReplaceRegex regex)
        {
			// Selecting raises the regex selection handler, which saves the pair being left and
			// shows the new one.
			ListViewItem item = this.listViewRegexList.Items.Add( regex.Title );
			item.Tag = regex;
			item.Selected = true;
			item.Focused = true;
		}
		
		private void Regex_Delete()
        {
			if( this.selectedRegex == -1 ) {
				return;
			}
			// The index is read from the list view, and deselecting before removal lets the
			// handler save and set selectedRegex to -1 first; the choice of the next item follows
			// Filter_Delete.
			int index = this.listViewRegexList.SelectedIndices[0];
			this.listViewRegexList.SelectedItems[0].Selected = false;
			this.listViewRegexList.Items.RemoveAt(index);

			if( index == this.listViewRegexList.Items.Count ) {
				index--;
			}
			if( index != -1 ) {
				ListViewItem item = this.listViewRegexList.Items[index];
				item.Selected = true;
				item.Focused = true;
			}
		}

		private void Regex_Copy()
        {
			if( this.selectedRegex == -1 ) {
				return;
			}
			Clipboard.SetDataObject( (ReplaceRegex)this.listViewRegexList.SelectedItems[0].Tag );
		}
		
		private void Regex_Paste()
        {
			IDataObject clip = Clipboard.GetDataObject();
			if( clip == null ) {
				return;
			}
			// Only a ReplaceRegex on the clipboard is accepted; the pasted pair is appended to the
			// shown filter.
			object obj = clip.GetData( typeof(ReplaceRegex) );
			if( obj == null || !(obj is ReplaceRegex) ) {
				return;
			}
			Regex_Add( (ReplaceRegex)obj );
		}

		private void Regex_Up()
		{
			// Same remove-and-reinsert pattern as Filter_Up, with the handler saving on deselect
			// and reloading on select.
			int index = this.selectedRegex;
			if( index == -1 || index == 0 ) {
				return;
			}
			ListViewItem item = this.listViewRegexList.Items[index];
			item.Selected = false;
			this.listViewRegexList.Items.RemoveAt(index);
			item = this.listViewRegexList.Items.Insert(index-1, item);
			item.Selected = true;
			item.Focused = true;
		}

		private void Regex_Down()
		{
			int index = this.selectedRegex;
			// The last pair cannot move down; with 4 pairs, index 3 returns at once.
			if( index == -1 || index == (this.listViewRegexList.Items.Count-1) ) {
				return;
			}
			ListViewItem item = this.listViewRegexList.Items[index];
			item.Selected = false;
			this.listViewRegexList.Items.RemoveAt(index);
			item = this.listViewRegexList.Items.Insert(index+1, item);
			item.Selected = true;
			item.Focused = true;
		}
		#endregion

		#region 正規表現を表示するコントロールの制御

		/// <summary>
		/// Turns on or off every control that needs a selected filter; the pattern text boxes and
		/// the pair delete and copy buttons are left to RegexCtrls_SetEnable, which depends on a
		/// selected pair.
		/// </summary>
		private void FilterCtrls_SetEnable(bool enable)
		{
			this.textBoxFilterName.Enabled = enable;
			this.labelFilterName.Enabled = enable;
			this.labelRegexList.Enabled = enable;
			this.labelRegexPattern.Enabled = enable;
			this.labelReplacePattern.Enabled = enable;
			this.listViewRegexList.Enabled = enable;
			this.toolBarButton_Filter_Delete.Enabled = enable;
			this.toolBarButton_Filter_Copy.Enabled = enable;
			this.toolBarButton_Regex_Add.Enabled = enable;
			this.toolBarButton_Regex_Paste.Enabled = enable;
		}

		private void UpdateFilterCtrls()
		{
			// filterSetの種類が変更された。

			FilterCtrls_SetEnable(false);
			// Reset before Clear so no later save writes the text boxes into a pair of the newly
			// loaded filter.
			this.selectedRegex = -1;
			this.listViewRegexList.Clear();

			if( this.selectedFilter == -1 ) {
				this.toolBarButton_Filter_Up.Enabled = false;
				this.toolBarButton_Filter_Down.Enabled = false;
				this.textBoxFilterName.Text = "";
				return;
			}

			// With 3 filters, index 0 turns off Up only and index 2 turns off Down only.
			this.toolBarButton_Filter_Up.Enabled = (this.selectedFilter != 0);
			this.toolBarButton_Filter_Down.Enabled = (this.selectedFilter != (this.listViewFilterSet.Items.Count-1));

			InputFilter inputFilter = (InputFilter)this.listViewFilterSet.Items[this.selectedFilter].Tag;

			this.textBoxFilterName.Text = inputFilter.Title;
			for( int i=0; i<inputFilter.RegexList.Length; i++ ) {
				ListViewItem slaveItem = new ListViewItem( inputFilter.RegexList[i].Title );
				slaveItem.Tag = inputFilter.RegexList[i];
				this.listViewRegexList.Items.Add( slaveItem );
			}

			// Re-enabled before selecting the first pair so the regex selection handler runs and
			// fills the text boxes; with no pairs, selectedRegex stays -1 and the caller's
			// UpdateRegexCtrls clears them.
			FilterCtrls_SetEnable(true);
			if( this.listViewRegexList.Items.Count != 0 ) {
				this.listViewRegexList.Items[0].Selected = true;
			}
		}

		/// <summary>
		/// Writes the right panel back into the selected InputFilter: the current pair first, then
		/// the title and the pair array rebuilt from the regex items' Tags in list order, then the
		/// left item's text.
		/// </summary>
		private void UpdateFilterData()
		{
			if( this.selectedFilter == -1 ) {
				return;
			}
			// datalist をひとまず取得。
			InputFilter inputFilter = (InputFilter)this.listViewFilterSet.Items[this.selectedFilter].Tag;

			// 現在選択されている正規表現を取得する
			UpdateRegexData();


			// 取得してパラメータをコピー
			inputFilter.Title = this.textBoxFilterName.Text;
			inputFilter.RegexList = new ReplaceRegex[this.listViewRegexList.Items.Count];
			for( int i=0; i<inputFilter.RegexList.Length; i++ ) {
				inputFilter.RegexList[i] = (ReplaceRegex)this.listViewRegexList.Items[i].Tag;
			}

			this.listViewFilterSet.Items[this.selectedFilter].Text = inputFilter.Title;
		}
		#endregion

		#region 制御・データ取得系

		/// <summary>
		/// The Up and Down buttons are not set here because UpdateRegexCtrls sets them from the
		/// position.
		/// </summary>
		private void RegexCtrls_SetEnable( bool enable ) {
			this.textBoxRegexPattern.Enabled = enable;
			this.textBoxReplacePattern.Enabled = enable;
			this.toolBarButton_Regex_Delete.Enabled = enable;
			this.toolBarButton_Regex_Copy.Enabled = enable;
		}

		/// <summary>
		/// Shows the selected pair in the text boxes, or empties and disables them when
		/// selectedRegex is -1.
		/// </summary>
		private void UpdateRegexCtrls()
		{
			// regexが変更された。

			if( this.selectedRegex == -1 ) {
				RegexCtrls_SetEnable(false);
				this.toolBarButton_Regex_Copy.Enabled = false;
				this.toolBarButton_Regex_Up.Enabled = false;
				this.toolBarButton_Regex_Down.Enabled = false;
				this.textBoxRegexPattern.Text = "";
				this.textBoxReplacePattern.Text = "";
				return;
			}

			this.toolBarButton_Regex_Copy.Enabled = true;
			// With 4 pairs, index 0 turns off Up and index 3 turns off Down.
			this.toolBarButton_Regex_Up.Enabled = (this.selectedRegex != 0);
			this.toolBarButton_Regex_Down.Enabled = (this.selectedRegex != (this.listViewRegexList.Items.Count-1));
			RegexCtrls_SetEnable(true);

			ReplaceRegex regex = (ReplaceRegex)this.listViewRegexList.Items[this.selectedRegex].Tag;
			this.textBoxRegexPattern.Text = regex.Pattern;
			this.textBoxReplacePattern.Text = regex.Replacement;
		}

		/// <summary>
		/// Stores the text boxes into the selected pair's item and refreshes its title.
		/// </summary>
		private void UpdateRegexData()
		{
			if( this.selectedRegex == -1 ) {
				return;
			}

			// 検索セットの検索パターンと置き換えパターンを作る
			// パターンが正常ならレジストする。
			try {
				// If the ReplaceRegex constructor throws, the catch leaves the item's Tag and text
				// unchanged and the text box contents are dropped without notice.
				ReplaceRegex regex = new ReplaceRegex( this.textBoxRegexPattern.Text, this.textBoxReplacePattern.Text );

				ListViewItem item = this.listViewRegexList.Items[this.selectedRegex];
				// The Tag is replaced by a new object instead of changing the old one, and
				// UpdateFilterData later copies these Tags into the filter's pair array.
				item.Tag = new ReplaceRegex( this.textBoxRegexPattern.Text, this.textBoxReplacePattern.Text );
				item.Text = regex.Title;
			} catch{}
		}

		#endregion
	}
}
