namespace QuaveZa.Forms
{
    partial class TreeLayoutEditor
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer_Left = new System.Windows.Forms.SplitContainer();
            this.label_LayoutNode = new System.Windows.Forms.Label();
            this.treeView_LayoutNode = new System.Windows.Forms.TreeView();
            this.splitContainer_Right = new System.Windows.Forms.SplitContainer();
            this.comboBox_FixedPanel = new System.Windows.Forms.ComboBox();
            this.button_ControlToPanel = new System.Windows.Forms.Button();
            this.button_ControlToWindow = new System.Windows.Forms.Button();
            this.listView_PanelNode = new System.Windows.Forms.ListView();
            this.columnHeader_PanelNode = new System.Windows.Forms.ColumnHeader();
            this.groupBox_SplitMode = new System.Windows.Forms.GroupBox();
            this.radioButton_SplitNone = new System.Windows.Forms.RadioButton();
            this.radioButton_SplitH = new System.Windows.Forms.RadioButton();
            this.radioButton_SplitV = new System.Windows.Forms.RadioButton();
            this.listView_WindowNode = new System.Windows.Forms.ListView();
            this.columnHeader_WindowNode = new System.Windows.Forms.ColumnHeader();
            this.label_WindowNode = new System.Windows.Forms.Label();
            this.splitContainer_Left.Panel1.SuspendLayout();
            this.splitContainer_Left.Panel2.SuspendLayout();
            this.splitContainer_Left.SuspendLayout();
            this.splitContainer_Right.Panel1.SuspendLayout();
            this.splitContainer_Right.Panel2.SuspendLayout();
            this.splitContainer_Right.SuspendLayout();
            this.groupBox_SplitMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer_Left
            // 
            this.splitContainer_Left.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_Left.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer_Left.Location = new System.Drawing.Point( 0, 0 );
            this.splitContainer_Left.Name = "splitContainer_Left";
            // 
            // splitContainer_Left.Panel1
            // 
            this.splitContainer_Left.Panel1.Controls.Add( this.label_LayoutNode );
            this.splitContainer_Left.Panel1.Controls.Add( this.treeView_LayoutNode );
            // 
            // splitContainer_Left.Panel2
            // 
            this.splitContainer_Left.Panel2.Controls.Add( this.splitContainer_Right );
            this.splitContainer_Left.Size = new System.Drawing.Size( 398, 274 );
            this.splitContainer_Left.SplitterDistance = 134;
            this.splitContainer_Left.TabIndex = 0;
            this.splitContainer_Left.Text = "splitContainer1";
            // 
            // label_LayoutNode
            // 
            this.label_LayoutNode.AutoSize = true;
            this.label_LayoutNode.Location = new System.Drawing.Point( 3, 0 );
            this.label_LayoutNode.Name = "label_LayoutNode";
            this.label_LayoutNode.Size = new System.Drawing.Size( 33, 12 );
            this.label_LayoutNode.TabIndex = 0;
            this.label_LayoutNode.Text = "構成：";
            // 
            // treeView_LayoutNode
            // 
            this.treeView_LayoutNode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.treeView_LayoutNode.HideSelection = false;
            this.treeView_LayoutNode.Location = new System.Drawing.Point( 4, 16 );
            this.treeView_LayoutNode.Name = "treeView_LayoutNode";
            this.treeView_LayoutNode.Size = new System.Drawing.Size( 127, 255 );
            this.treeView_LayoutNode.TabIndex = 1;
            this.treeView_LayoutNode.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.treeView_LayoutNode_AfterSelect );
            // 
            // splitContainer_Right
            // 
            this.splitContainer_Right.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_Right.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer_Right.Location = new System.Drawing.Point( 0, 0 );
            this.splitContainer_Right.Name = "splitContainer_Right";
            // 
            // splitContainer_Right.Panel1
            // 
            this.splitContainer_Right.Panel1.Controls.Add( this.comboBox_FixedPanel );
            this.splitContainer_Right.Panel1.Controls.Add( this.button_ControlToPanel );
            this.splitContainer_Right.Panel1.Controls.Add( this.button_ControlToWindow );
            this.splitContainer_Right.Panel1.Controls.Add( this.listView_PanelNode );
            this.splitContainer_Right.Panel1.Controls.Add( this.groupBox_SplitMode );
            // 
            // splitContainer_Right.Panel2
            // 
            this.splitContainer_Right.Panel2.Controls.Add( this.listView_WindowNode );
            this.splitContainer_Right.Panel2.Controls.Add( this.label_WindowNode );
            this.splitContainer_Right.Size = new System.Drawing.Size( 260, 274 );
            this.splitContainer_Right.SplitterDistance = 115;
            this.splitContainer_Right.TabIndex = 0;
            this.splitContainer_Right.Text = "splitContainer1";
            // 
            // comboBox_FixedPanel
            // 
            this.comboBox_FixedPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_FixedPanel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_FixedPanel.FormattingEnabled = true;
            this.comboBox_FixedPanel.Items.AddRange( new object[] {
            "なし",
            "左・上を固定",
            "右・下を固定"} );
            this.comboBox_FixedPanel.Location = new System.Drawing.Point( 0, 108 );
            this.comboBox_FixedPanel.Name = "comboBox_FixedPanel";
            this.comboBox_FixedPanel.Size = new System.Drawing.Size( 113, 20 );
            this.comboBox_FixedPanel.TabIndex = 1;
            // 
            // button_ControlToPanel
            // 
            this.button_ControlToPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_ControlToPanel.Enabled = false;
            this.button_ControlToPanel.Location = new System.Drawing.Point( 18, 248 );
            this.button_ControlToPanel.Name = "button_ControlToPanel";
            this.button_ControlToPanel.Size = new System.Drawing.Size( 44, 23 );
            this.button_ControlToPanel.TabIndex = 3;
            this.button_ControlToPanel.Text = "<<";
            this.button_ControlToPanel.Click += new System.EventHandler( this.button_ControlToPanel_Click );
            // 
            // button_ControlToWindow
            // 
            this.button_ControlToWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_ControlToWindow.Enabled = false;
            this.button_ControlToWindow.Location = new System.Drawing.Point( 68, 248 );
            this.button_ControlToWindow.Name = "button_ControlToWindow";
            this.button_ControlToWindow.Size = new System.Drawing.Size( 44, 23 );
            this.button_ControlToWindow.TabIndex = 4;
            this.button_ControlToWindow.Text = ">>";
            this.button_ControlToWindow.Click += new System.EventHandler( this.button_ControlToWindow_Click );
            // 
            // listView_PanelNode
            // 
            this.listView_PanelNode.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listView_PanelNode.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_PanelNode} );
            this.listView_PanelNode.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView_PanelNode.HideSelection = false;
            this.listView_PanelNode.Location = new System.Drawing.Point( 0, 134 );
            this.listView_PanelNode.Name = "listView_PanelNode";
            this.listView_PanelNode.Size = new System.Drawing.Size( 113, 108 );
            this.listView_PanelNode.TabIndex = 2;
            this.listView_PanelNode.View = System.Windows.Forms.View.Details;
            this.listView_PanelNode.Resize += new System.EventHandler( this.listView_PanelNode_Resize );
            this.listView_PanelNode.SelectedIndexChanged += new System.EventHandler( this.listView_PanelNode_SelectedIndexChanged );
            // 
            // groupBox_SplitMode
            // 
            this.groupBox_SplitMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_SplitMode.Controls.Add( this.radioButton_SplitNone );
            this.groupBox_SplitMode.Controls.Add( this.radioButton_SplitH );
            this.groupBox_SplitMode.Controls.Add( this.radioButton_SplitV );
            this.groupBox_SplitMode.Location = new System.Drawing.Point( 3, 16 );
            this.groupBox_SplitMode.Name = "groupBox_SplitMode";
            this.groupBox_SplitMode.Size = new System.Drawing.Size( 109, 85 );
            this.groupBox_SplitMode.TabIndex = 0;
            this.groupBox_SplitMode.TabStop = false;
            this.groupBox_SplitMode.Text = "分割タイプ";
            // 
            // radioButton_SplitNone
            // 
            this.radioButton_SplitNone.AutoSize = true;
            this.radioButton_SplitNone.Location = new System.Drawing.Point( 6, 62 );
            this.radioButton_SplitNone.Name = "radioButton_SplitNone";
            this.radioButton_SplitNone.Size = new System.Drawing.Size( 66, 16 );
            this.radioButton_SplitNone.TabIndex = 2;
            this.radioButton_SplitNone.Text = "分割無し";
            this.radioButton_SplitNone.Click += new System.EventHandler( this.radioButton_Split_Click );
            // 
            // radioButton_SplitH
            // 
            this.radioButton_SplitH.AutoSize = true;
            this.radioButton_SplitH.Location = new System.Drawing.Point( 6, 40 );
            this.radioButton_SplitH.Name = "radioButton_SplitH";
            this.radioButton_SplitH.Size = new System.Drawing.Size( 57, 16 );
            this.radioButton_SplitH.TabIndex = 1;
            this.radioButton_SplitH.Text = "縦分割";
            this.radioButton_SplitH.Click += new System.EventHandler( this.radioButton_Split_Click );
            // 
            // radioButton_SplitV
            // 
            this.radioButton_SplitV.AutoSize = true;
            this.radioButton_SplitV.Location = new System.Drawing.Point( 6, 18 );
            this.radioButton_SplitV.Name = "radioButton_SplitV";
            this.radioButton_SplitV.Size = new System.Drawing.Size( 57, 16 );
            this.radioButton_SplitV.TabIndex = 0;
            this.radioButton_SplitV.Text = "横分割";
            this.radioButton_SplitV.Click += new System.EventHandler( this.radioButton_Split_Click );
            // 
            // listView_WindowNode
            // 
            this.listView_WindowNode.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listView_WindowNode.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_WindowNode} );
            this.listView_WindowNode.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView_WindowNode.HideSelection = false;
            this.listView_WindowNode.Location = new System.Drawing.Point( 3, 16 );
            this.listView_WindowNode.Name = "listView_WindowNode";
            this.listView_WindowNode.Size = new System.Drawing.Size( 135, 255 );
            this.listView_WindowNode.TabIndex = 1;
            this.listView_WindowNode.View = System.Windows.Forms.View.Details;
            this.listView_WindowNode.SelectedIndexChanged += new System.EventHandler( this.listView_WindowNode_SelectedIndexChanged );
            this.listView_WindowNode.Resize += new System.EventHandler( this.listView_WindowNode_Resize );
            // 
            // label_WindowNode
            // 
            this.label_WindowNode.AutoSize = true;
            this.label_WindowNode.Location = new System.Drawing.Point( 2, 0 );
            this.label_WindowNode.Name = "label_WindowNode";
            this.label_WindowNode.Size = new System.Drawing.Size( 76, 12 );
            this.label_WindowNode.TabIndex = 0;
            this.label_WindowNode.Text = "単独ウィンドウ：";
            // 
            // TreeLayoutEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.splitContainer_Left );
            this.Name = "TreeLayoutEditor";
            this.Size = new System.Drawing.Size( 398, 274 );
            this.splitContainer_Left.Panel1.ResumeLayout( false );
            this.splitContainer_Left.Panel1.PerformLayout();
            this.splitContainer_Left.Panel2.ResumeLayout( false );
            this.splitContainer_Left.ResumeLayout( false );
            this.splitContainer_Right.Panel1.ResumeLayout( false );
            this.splitContainer_Right.Panel2.ResumeLayout( false );
            this.splitContainer_Right.Panel2.PerformLayout();
            this.splitContainer_Right.ResumeLayout( false );
            this.groupBox_SplitMode.ResumeLayout( false );
            this.groupBox_SplitMode.PerformLayout();
            this.ResumeLayout( false );

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer_Left;
        private System.Windows.Forms.SplitContainer splitContainer_Right;
        private System.Windows.Forms.Label label_LayoutNode;
        private System.Windows.Forms.TreeView treeView_LayoutNode;
        private System.Windows.Forms.Button button_ControlToWindow;
        private System.Windows.Forms.ListView listView_PanelNode;
        private System.Windows.Forms.GroupBox groupBox_SplitMode;
        private System.Windows.Forms.RadioButton radioButton_SplitNone;
        private System.Windows.Forms.RadioButton radioButton_SplitH;
        private System.Windows.Forms.RadioButton radioButton_SplitV;
        private System.Windows.Forms.ListView listView_WindowNode;
        private System.Windows.Forms.Label label_WindowNode;
        private System.Windows.Forms.Button button_ControlToPanel;
        private System.Windows.Forms.ColumnHeader columnHeader_PanelNode;
        private System.Windows.Forms.ComboBox comboBox_FixedPanel;
        private System.Windows.Forms.ColumnHeader columnHeader_WindowNode;
    }
}
