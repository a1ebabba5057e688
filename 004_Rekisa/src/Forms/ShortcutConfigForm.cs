/*
 * A WinForms control for editing keyboard shortcuts: Init groups the config's items by key into
 * keyTable and builds a command tree from a menu, and selecting a leaf lists that command's keys.
 * The Add button arms a capture mode, and the next accepted key-up registers a key; Delete or the
 * Delete key removes one. Each edit updates the node's NodeData, the list box and keyTable
 * together, and keyTable drives the conflict message. Apply walks the tree and writes a fresh item
 * array back to the config. Init must run before any other use, because config and keyTable start
 * out null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rekisa.Config;
using RekisaLib.Utility;

namespace Rekisa.Forms {

	public class ShortcutConfigForm : UserControl {
	
		private ListBox listBox_ShortcutList;
		private TextBox textBox_Message;
		private Button button_Add;
		private Button button_Delete;
		private Splitter splitter;
		private TreeView treeView_CommandList;
		private Panel panel_Right;
		private Panel panel_Left;
		private System.ComponentModel.Container components = null;
	
		private MenuShortcutConfig config;
	
		/// <summary>同一キーの複数登録を識別するために使用するテーブル</summary>
		private SortedList<ShortcutKey, List<string>> keyTable;
	
		/// <summary>長押し対応ショートカット登録用のフラグ</summary>
		private bool isInputPreview;
		
		private Menu commandMenu;
	
		public ShortcutConfigForm() {
			isInputPreview = false;
			InitializeComponent();
		}
	
		/// <summary> 使用されているリソースに後処理を実行します。 </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	
		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.panel_Right = new System.Windows.Forms.Panel();
			this.textBox_Message = new System.Windows.Forms.TextBox();
			this.button_Delete = new System.Windows.Forms.Button();
			this.button_Add = new System.Windows.Forms.Button();
			this.listBox_ShortcutList = new System.Windows.Forms.ListBox();
			this.splitter = new System.Windows.Forms.Splitter();
			this.panel_Left = new System.Windows.Forms.Panel();
			this.treeView_CommandList = new System.Windows.Forms.TreeView();
			this.panel_Right.SuspendLayout();
			this.panel_Left.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Right
			// 
			this.panel_Right.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.textBox_Message,
																					  this.button_Delete,
																					  this.button_Add,
																					  this.listBox_ShortcutList});
			this.panel_Right.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel_Right.Location = new System.Drawing.Point(176, 0);
			this.panel_Right.Name = "panel_Right";
			this.panel_Right.Size = new System.Drawing.Size(200, 150);
			this.panel_Right.TabIndex = 0;
			this.panel_Right.TabStop = true;
			// 
			// textBox_Message
			// 
			this.textBox_Message.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_Message.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox_Message.Location = new System.Drawing.Point(8, 112);
			this.textBox_Message.Multiline = true;
			this.textBox_Message.Name = "textBox_Message";
			this.textBox_Message.ReadOnly = true;
			this.textBox_Message.Size = new System.Drawing.Size(184, 32);
			this.textBox_Message.TabIndex = 4;
			this.textBox_Message.TabStop = false;
			this.textBox_Message.Text = "競合はありません";
			// 
			// button_Delete
			// 
			this.button_Delete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_Delete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_Delete.Location = new System.Drawing.Point(96, 80);
			this.button_Delete.Name = "button_Delete";
			this.button_Delete.TabIndex = 3;
			this.button_Delete.Text = "削除(&D)";
			this.button_Delete.Click += new System.EventHandler(this.button_Delete_Click);
			// 
			// button_Add
			// 
			this.button_Add.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_Add.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_Add.Location = new System.Drawing.Point(8, 80);
			this.button_Add.Name = "button_Add";
			this.button_Add.TabIndex = 2;
			this.button_Add.Text = "追加(&A)";
			this.button_Add.Click += new System.EventHandler(this.button_Add_Click);
			// 
			// listBox_ShortcutList
			// 
			this.listBox_ShortcutList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listBox_ShortcutList.ItemHeight = 12;
			this.listBox_ShortcutList.Location = new System.Drawing.Point(0, 0);
			this.listBox_ShortcutList.Name = "listBox_ShortcutList";
			this.listBox_ShortcutList.Size = new System.Drawing.Size(200, 76);
			this.listBox_ShortcutList.TabIndex = 1;
			this.listBox_ShortcutList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_ShortcutList_KeyDown);
			this.listBox_ShortcutList.SelectedIndexChanged += new System.EventHandler(this.listBox_ShortcutList_SelectedIndexChanged);
			// 
			// splitter
			// 
			this.splitter.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter.Location = new System.Drawing.Point(172, 0);
			this.splitter.MinExtra = 100;
			this.splitter.MinSize = 184;
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(4, 150);
			this.splitter.TabIndex = 0;
			this.splitter.TabStop = false;
			// 
			// panel_Left
			// 
			this.panel_Left.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.treeView_CommandList});
			this.panel_Left.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Left.Location = new System.Drawing.Point(0, 0);
			this.panel_Left.Name = "panel_Left";
			this.panel_Left.Size = new System.Drawing.Size(172, 150);
			this.panel_Left.TabIndex = 0;
			// 
			// treeView_CommandList
			// 
			this.treeView_CommandList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView_CommandList.HideSelection = false;
			this.treeView_CommandList.ImageIndex = -1;
			this.treeView_CommandList.Location = new System.Drawing.Point(0, 0);
			this.treeView_CommandList.Name = "treeView_CommandList";
			this.treeView_CommandList.SelectedImageIndex = -1;
			this.treeView_CommandList.Size = new System.Drawing.Size(172, 150);
			this.treeView_CommandList.TabIndex = 0;
			this.treeView_CommandList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_ShortcutList_KeyDown);
			this.treeView_CommandList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_CommandList_AfterSelect);
			// 
			// ShortcutConfigForm
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel_Left,
																		  this.splitter,
																		  this.panel_Right});
			this.Name = "ShortcutConfigForm";
			this.Size = new System.Drawing.Size(376, 150);
			this.panel_Right.ResumeLayout(false);
			this.panel_Left.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	
		// -----------------------------------------------------
	
		private void treeView_CommandList_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
			UpdateSelectedCommand();
		}
	
		private void listBox_ShortcutList_SelectedIndexChanged(object sender, System.EventArgs e) {
			UpdateSelectShortcut();
		}
	
		private void button_Add_Click(object sender, System.EventArgs e) {
			isInputPreview = true;
			textBox_Message.Text = "登録するキーを入力してください。";
		}
	
		private void button_Delete_Click(object sender, System.EventArgs e) {
			UnregisterShortcut();
		}
	
		/// <summary>UserControlは、KeyEventArgsが正しく設定されるため、入力プレビュー用のフックとして採用。</summary>
		public override bool PreProcessMessage(ref Message msg) {
			// While capturing, key messages report "not preprocessed", so dialog and mnemonic
			// handling does not consume them (for example, Alt+A would otherwise press Add) and
			// they reach ProcessKeyPreview.
			if (isInputPreview) {
				if (msg.Msg == 0x101 /*WM_KEYUP*/ || msg.Msg == 0x100 /*WM_KEYDOWN*/) {
					return false;
				}
			}
			return base.PreProcessMessage (ref msg);
		}
	
		/// <summary>キー入力用のハンドラ。キー入力プレビューはこちらで処理</summary>
		protected override bool ProcessKeyPreview(ref Message msg) {
			// 入力プレビューかつ、キー入力メッセージが飛んできた場合にはショートカット登録処理をしてから
			if (isInputPreview) {
				// Only key-up is acted on, and the modifiers come from ModifierKeys as held at
				// release time. A key whose combination yields Shortcut.None leaves capture mode
				// armed for another try. Returning true swallows the key-up that was used.
				if (msg.Msg == 0x101 /*WM_KEYUP*/) {
					Keys key = (Keys)((int)msg.WParam);
					if (key != Keys.Control && key != Keys.Alt && key != Keys.Shift) {
						ShortcutKey sKey = new ShortcutKey(key, ModifierKeys);
						if (sKey.Shortcut != Shortcut.None) {
							RegisterShortcut(sKey);
							isInputPreview = false;
							return true;
						}
					}
				}
			}
			return base.ProcessKeyPreview (ref msg);
		}

		
		/// <summary>
		/// コンフィグと、コマンドメニューを登録します。
		/// </summary>
		public void Init(MenuShortcutConfig config, Menu menu) {
			this.config = config;
			commandMenu = menu;
	
			TreeNodeCollection nodes = treeView_CommandList.Nodes;
	
			// Config内容からkeyTableを作る。
			keyTable = new SortedList<ShortcutKey, List<string>>();
	
			// Items with a None key are skipped and the rest are grouped by key. For example,
			// (Ctrl+S, "File.Save") and (Ctrl+S, "Edit.Select") give keyTable[Ctrl+S] =
			// [File.Save, Edit.Select], which UpdateSelectShortcut later reports as a conflict.
			foreach (ShortcutItem item in config.ItemList) {
				ShortcutKey key = item.Key;
				if (key.IsNone)
					continue;
				List<string> commandList;
				keyTable.TryGetValue(item.Key, out commandList);
				if (commandList == null) {
					commandList = new List<string>();
					keyTable[item.Key] = commandList;
				}
				commandList.Add(item.Command);
			}

			// メニュー展開
			nodes.Clear();
			// An empty prefix keeps top-level command names free of a leading dot.
			this.AddGroupNode(nodes, menu, "");
	
			UpdateSelectedCommand();
		}
	
		/// <summary>
		/// コンフィグにショートカット情報を戻す。
		/// - keyのないコマンドを見つけて追加。
		/// - キーのある項目で複数キー登録されているものについて、新規追加する。
		/// </summary>
		public void Apply() {
			// Every command node yields at least one item, with a None key when it has no
			// shortcuts. Nodes never opened load their keys from the old config through
			// ReadyKeyList, so their settings carry over unchanged.
			List<ShortcutItem> itemList = new List<ShortcutItem>();
			GetShortcutData(treeView_CommandList.Nodes, itemList);
			config.ItemList = itemList.ToArray();
		}
	
		/// <summary> コマンドメニューからメニューは再帰的にトレースし、グループノードを形成する。</summary>
		private void AddGroupNode(TreeNodeCollection col, Menu menu, string baseName) {
			// The command name is the dot-joined path of normalized menu texts, so "File" then
			// "Save" gives "File.Save". Recursing on the item works because MenuItem derives from
			// Menu, and leaves add no children.
			foreach (MenuItem item in menu.MenuItems) {
				string text = AppUtility.NormalizeCommandName(item.Text);
				TreeNode node = new TreeNode(AppUtility.NormalizeCommandName(text));
				node.Tag = new NodeData(baseName + text);
				col.Add(node);

				AddGroupNode(node.Nodes, item, baseName + text + ".");
			}
		}
	
		/// <summary> ツリーのノードをトレースし、コマンドを抽出して、MenuShortcutConfig.ShortcutItemのListにする。</summary>
		private void GetShortcutData(TreeNodeCollection nodes, List<ShortcutItem> list) {
			foreach (TreeNode node in nodes) {
				if (IsCommandNode(node)) {
					NodeData data = (NodeData)node.Tag;
					data.ReadyKeyList(config);
					ShortcutItem item;
					item.Command = data.CommandName;
					// ShortcutItem is declared without new and filled field by field, so it is a
					// struct. Each list.Add therefore stores a copy, and reusing item across the
					// loop is sound.
					if (data.KeyList.Count == 0) {
						item.Key = ShortcutKey.None;
						list.Add(item);
					} else {
						foreach (ShortcutKey key in data.KeyList) {
							item.Key = key;
							list.Add(item);
						}
					}
				} else {
					GetShortcutData(node.Nodes, list);
				}
			}
		}
		
		/// <summary>
		/// A command is a leaf whose text is not the "-" separator; any node with children counts
		/// as a group.
		/// </summary>
		private static bool IsCommandNode(TreeNode node) {
			return node != null && node.Text != "-" && node.Nodes.Count == 0;
		}

		/* ショートカットコンフィグフォームで、違うコマンドを選択すると、前の選択が保持されている。
		 * 前半の選択をクリアし、新選択を表示する。
		 */
		private void UpdateSelectedCommand() {
			// Changing the selection cancels a pending key capture, so a key can't be registered
			// to the wrong command.
			isInputPreview = false;

			listBox_ShortcutList.Items.Clear();
			textBox_Message.Text = "";

			TreeNode node = treeView_CommandList.SelectedNode;
			if (!IsCommandNode(node)) {
				listBox_ShortcutList.Enabled = false;
				button_Add.Enabled = false;
				button_Delete.Enabled = false;
				return;
			}
			
			listBox_ShortcutList.Enabled = true;
			button_Add.Enabled = true;
			
			NodeData data = (NodeData)node.Tag;
			data.ReadyKeyList(config);

			for (int i = 0; i < data.KeyList.Count; i++) {
				if (!data[i].IsNone) {
					listBox_ShortcutList.Items.Add((ShortcutKey)data[i]);
				}
			}
			// Selecting the first key raises SelectedIndexChanged, which runs UpdateSelectShortcut
			// to enable Delete and show the conflict text.
			if (listBox_ShortcutList.Items.Count != 0) {
				listBox_ShortcutList.SelectedIndex = 0;
			}
		}
		
		/// <summary> 選択されているショートカットを基に、削除ボタン、メッセージコントロールを制御する。</summary>
		private void UpdateSelectShortcut() {
			object wrap = listBox_ShortcutList.SelectedItem; 
			if (wrap == null) {
				button_Delete.Enabled = false;
				textBox_Message.Text = "";
				return;
			}
			
			ShortcutKey key = (ShortcutKey)wrap;
			button_Delete.Enabled = true;
			// Every listed key has an entry here, either from Init or from RegisterShortcut. A
			// count of one means only this command uses the key. Otherwise the first other command
			// is shown: with [File.Save, Edit.Select] and File.Save selected, the message names
			// Edit.Select.
			List<string> dupList = keyTable[key];
			if (dupList.Count == 1) {
				textBox_Message.Text = "競合はありません。";
				return;
			}
			string curCommand = CurrentCommand;
			string dupCommand = "";
			foreach (string command in dupList) {
				if (!command.Equals(curCommand)) {
					dupCommand = command;
					break;
				}
			}
			textBox_Message.Text = "\"" + dupCommand + "\"と競合しています。";
		}
		
		/// <summary> ショートカットツリーで選択されているノードのコマンド</summary>
		private string CurrentCommand {
			get {
				TreeNode node = treeView_CommandList.SelectedNode;
				if (node == null) {
					return null;
				}
				NodeData data = (NodeData)(node.Tag); 
				return data.CommandName;
			}
		}
	
		/// <summary> ショートカットを登録し、選択状態にする。 </summary>
		private void RegisterShortcut(ShortcutKey key) {
			// A key already listed for this command is only reselected, so no duplicate enters
			// NodeData or keyTable.
			for (int i = 0; i < listBox_ShortcutList.Items.Count; i++) {
				if (key.Equals(listBox_ShortcutList.Items[i])) {
					listBox_ShortcutList.SelectedIndex = i;
					return;
				}
			}

			((NodeData)treeView_CommandList.SelectedNode.Tag).KeyList.Add(key);
			listBox_ShortcutList.Items.Add(key);
	
			List<string> cmdList;
			if (!keyTable.TryGetValue(key, out cmdList)) {
				cmdList = new List<string>();
				keyTable.Add(key, cmdList);
			}
			cmdList.Add(CurrentCommand);

			// Selecting the new last entry refreshes the conflict message for it.
			listBox_ShortcutList.SelectedIndex = listBox_ShortcutList.Items.Count-1;
		}
		
		/// <summary> 選択されているショートカットを削除する。選択がないときはキャンセルする。</summary>
		private void UnregisterShortcut() {
			if (listBox_ShortcutList.SelectedItem == null) return;

			// keyTableから削除する。
			ShortcutKey sKey = (ShortcutKey)listBox_ShortcutList.SelectedItem;
			string cmd = CurrentCommand;
			List<string> cmdList = keyTable[sKey];
			// Removes one occurrence of this command. The key's entry stays in keyTable even if
			// its list becomes empty.
			cmdList.Remove(cmd);

			((NodeData)treeView_CommandList.SelectedNode.Tag).KeyList.Remove((ShortcutKey)listBox_ShortcutList.SelectedItem);
			int index = listBox_ShortcutList.SelectedIndex;
			listBox_ShortcutList.Items.RemoveAt(index);

			// 選択位置を調整する。
			index = Math.Min(listBox_ShortcutList.Items.Count - 1, index);
			if (index != -1) {
				listBox_ShortcutList.SelectedIndex = index;
			}
		}

		/// <summary>
		/// The tree's KeyDown is wired here too, so pressing Delete in the tree also removes the
		/// selected shortcut in the list.
		/// </summary>
		private void listBox_ShortcutList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode != Keys.Delete) return;
			UnregisterShortcut();
		}

		/// <summary>
		/// Per-node state. KeyList stays null until ReadyKeyList first fills it from the config;
		/// after that, edits live only here until Apply reads them.
		/// </summary>
		private class NodeData {

			public string CommandName;
			public List<ShortcutKey> KeyList;

			public NodeData(string cmdName) {
				CommandName  = cmdName;
				KeyList  = null;
			}
		
			/// <summary>
			/// The null check makes loading happen once, so later calls keep in-form edits rather
			/// than reloading the config.
			/// </summary>
			public void ReadyKeyList(MenuShortcutConfig config) {
				if (KeyList != null) {
					return;
				}
				KeyList = new List<ShortcutKey>();
				foreach (ShortcutItem item in config.ItemList) {
					if (item.Command.Equals(CommandName)) {
						if (!item.Key.IsNone) {
							KeyList.Add(item.Key);
						}
					}
				}
			}

			/// <summary>
			/// This indexes KeyList directly, so ReadyKeyList must have run first.
			/// </summary>
			public ShortcutKey this[int index] {
				get {
					return KeyList[index];
				}
				set {
					KeyList[index] = value;
				}
			}
		}
	}
}
