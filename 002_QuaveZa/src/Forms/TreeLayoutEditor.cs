/*
 * Edits a TreeLayout.LayoutData through three lists: a tree of split nodes, the controls of the
 * selected leaf, and the controls held as separate windows. SetLayoutData fills the tree and the
 * window list and keeps each node's or item's data in its Tag. The LayoutData getter writes
 * pending form edits back and then gathers those Tags again. currentTreeLayout marks the node
 * being edited: LayoutNode_FormToData flushes its edits before it changes, and
 * LayoutNode_DataToForm loads the new node afterwards. Switching a node between leaf and split
 * moves controls between the panel list and the window list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using QuaveZa.Collections;
using QuaveZa;



namespace QuaveZa.Forms
{
	public partial class TreeLayoutEditor : UserControl
	{
		public TreeLayoutEditor()
		{
			InitializeComponent();
		}



		/// <summary>
		/// SetLayoutData must have run first, because the root is read from Nodes[0]. The current
		/// node's pending edits are flushed first. Then the root's Tag and every window item's Tag
		/// are returned, in list order.
		/// </summary>
		public TreeLayout.LayoutData LayoutData
		{
			get
			{
				LayoutNode_FormToData();

				var ret = new TreeLayout.LayoutData();







				ret.RootNode = (TreeLayout.LayoutNodeData)treeView_LayoutNode.Nodes[0].Tag;

				ret.WindowNodes = new TreeLayout.WindowNodeData[listView_WindowNode.Items.Count];
				for ( int index = 0 ; index < ret.WindowNodes.Length ; index++ ) {
					ret.WindowNodes[index]	= (TreeLayout.WindowNodeData)listView_WindowNode.Items[index].Tag;
				}



				return ret;
			}
		}
		/// <summary>
		/// Rebuilds the tree and the window list from value. nameToTitle turns a control name into
		/// the text shown in both lists, and it is kept for later panel refreshes.
		/// </summary>
		public void SetLayoutData( TreeLayout.LayoutData value, FunctionT<string,string> nameToTitle )
		{
			this.nameToTitle	= nameToTitle;


			treeView_LayoutNode.SuspendLayout();
			// Reset before the old tree is cleared, so any flush that runs in the meantime has no
			// node to write into.
			currentTreeLayout	= null;
			treeView_LayoutNode.Nodes.Clear();
			// The root data comes from value.RootNode.DeepClone(), and CreateTreeViewNode adds the
			// child nodes recursively.
			var root	= CreateTreeViewNode( treeView_LayoutNode.Nodes, value.RootNode.DeepClone() );
			root.Text	= "分割コントロール";
			treeView_LayoutNode.ExpandAll();
			treeView_LayoutNode.ResumeLayout();

			listView_WindowNode.SuspendLayout();
			listView_WindowNode.Items.Clear();
			foreach ( var windowNode in value.WindowNodes ) {
				var item	= new ListViewItem( nameToTitle( windowNode.ControlNode.Name ) );
				item.Tag	= windowNode.DeepClone();
				listView_WindowNode.Items.Add( item );
			}
			listView_WindowNode.ResumeLayout();

			// currentTreeLayout was reset before the tree was cleared, so this call shows no
			// node until one is selected.
			LayoutNode_DataToForm();
		}






		/// <summary>
		/// The tree node whose data the right side shows, or null when nothing is selected. Its Tag
		/// is a LayoutNodeData.
		/// </summary>
		TreeNode		currentTreeLayout;

		/// <summary>
		/// Throws if currentTreeLayout is null, so every caller checks that first.
		/// </summary>
		TreeLayout.LayoutNodeData	CurrentTreeLayoutData { get { return (TreeLayout.LayoutNodeData)currentTreeLayout.Tag; } }



		/// <summary>
		/// For a split node, recurses into LayoutNodeLT and then LayoutNodeRB, so Nodes[0] is the
		/// LT side and Nodes[1] is the RB side, which SetChildNodeName relies on. A split node
		/// therefore needs both children to be non-null.
		/// </summary>
		TreeNode CreateTreeViewNode( TreeNodeCollection col, TreeLayout.LayoutNodeData data )
		{
			var node = new TreeNode();
			node.Tag = data;
			col.Add( node );

			if ( data.Mode != TreeLayout.SplitMode.None ) {
				CreateTreeViewNode( node.Nodes, data.LayoutNodeLT );
				CreateTreeViewNode( node.Nodes, data.LayoutNodeRB );
				SetChildNodeName( node );
			}

			return node;
		}
		/// <summary>
		/// All three radio buttons are cleared first, so with no current node none of them stays
		/// checked. Visibility is set last because LayoutNodeProeprty_SetVisible reads
		/// radioButton_SplitNone.Checked.
		/// </summary>
		void LayoutNode_DataToForm()
		{
			radioButton_SplitV.Checked = false;
			radioButton_SplitH.Checked = false;
			radioButton_SplitNone.Checked = false;

			if ( currentTreeLayout == null ) {
				SetSplitModeEnabled( false );

			} else {
				SetSplitModeEnabled( true );

				switch ( CurrentTreeLayoutData.Mode ) {
				// radioButton_SplitV stands for HSplit and radioButton_SplitH for VSplit.
				// GetSplitMode_ByForm uses the same mapping in the other direction.
				case TreeLayout.SplitMode.HSplit:	radioButton_SplitV.Checked = true;	break;
				case TreeLayout.SplitMode.VSplit:	radioButton_SplitH.Checked = true;	break;
				case TreeLayout.SplitMode.None:		radioButton_SplitNone.Checked = true;	break;
				}

				if ( CurrentTreeLayoutData.Mode == TreeLayout.SplitMode.None ) {
					ListView_Panel_SetItems( CurrentTreeLayoutData.ControlNodes );

				} else {
					listView_PanelNode.Items.Clear();
					switch ( CurrentTreeLayoutData.FixedPanel ) {
					// Combo indexes 0, 1 and 2 follow the order of its Items and match the reverse
					// mapping in LayoutNode_FormToData.
					case FixedPanel.None:	comboBox_FixedPanel.SelectedIndex	= 0;	break;
					case FixedPanel.Panel1:	comboBox_FixedPanel.SelectedIndex	= 1;	break;
					case FixedPanel.Panel2:	comboBox_FixedPanel.SelectedIndex	= 2;	break;
					}
				}
			}

			Button_ControlToPanel_UpdateEnabled();
			Button_ControlToWindow_UpdateEnabled();

			LayoutNodeProeprty_SetVisible();
		}
		/// <summary>
		/// A leaf gets its ControlNodes rebuilt from the panel list in display order, and a split
		/// node gets FixedPanel from the combo. A combo index outside 0 to 2, such as -1 when
		/// nothing is selected, leaves FixedPanel unchanged.
		/// </summary>
		void LayoutNode_FormToData()
		{
			if ( currentTreeLayout == null ) {
				return;
			}

			var data	= CurrentTreeLayoutData;

			if ( data.Mode == TreeLayout.SplitMode.None ) {
				data.ControlNodes	= new TreeLayout.ControlNodeData[listView_PanelNode.Items.Count];
				for ( int index = 0 ; index < data.ControlNodes.Length ; index++ ) {
					data.ControlNodes[index]	= GetControlData_Panel( listView_PanelNode.Items[index] );
				}
			} else {
				switch ( comboBox_FixedPanel.SelectedIndex ) {
				case 0:		data.FixedPanel = FixedPanel.None;		break;
				case 1:		data.FixedPanel = FixedPanel.Panel1;	break;
				case 2:		data.FixedPanel = FixedPanel.Panel2;	break;
				}
			}
		}

		/// <summary>
		/// Enabled only for a leaf with at least one control selected in the panel list. The panel
		/// button below depends on the window list's selection instead.
		/// </summary>
		void Button_ControlToWindow_UpdateEnabled()
		{
			button_ControlToWindow.Enabled	= currentTreeLayout != null
				&& CurrentTreeLayoutData.Mode == TreeLayout.SplitMode.None
				&& listView_PanelNode.SelectedIndices.Count != 0;
		}
		void Button_ControlToPanel_UpdateEnabled()
		{
			button_ControlToPanel.Enabled	= currentTreeLayout != null
				&& CurrentTreeLayoutData.Mode == TreeLayout.SplitMode.None
				&& listView_WindowNode.SelectedIndices.Count != 0;
		}
		void ListView_Panel_SetItems( TreeLayout.ControlNodeData[] list )
		{
			listView_PanelNode.SuspendLayout();

			listView_PanelNode.Items.Clear();
			foreach ( var controlNode in list ) {
				AddControlList_Panel( controlNode, nameToTitle( controlNode.Name ) );
			}
			if ( listView_PanelNode.Items.Count != 0 ) {
				listView_PanelNode.Items[0].Selected	= true;
			}

			listView_PanelNode.ResumeLayout();
		}

		/// <summary>
		/// The panel list is shown for a leaf and the fixed-panel combo for a split node. Both are
		/// hidden when there is no current node.
		/// </summary>
		void LayoutNodeProeprty_SetVisible()
		{
			if ( currentTreeLayout == null ) {
				listView_PanelNode.Visible		= false;
				comboBox_FixedPanel.Visible		= false;

			} else if ( radioButton_SplitNone.Checked ) {
				listView_PanelNode.Visible		= true;
				comboBox_FixedPanel.Visible		= false;

			} else {
				comboBox_FixedPanel.Visible		= true;
				listView_PanelNode.Visible		= false;
			}
		}
		void SetSplitModeEnabled( bool value )
		{
			groupBox_SplitMode.Enabled		= value;
			radioButton_SplitV.Enabled		= value;
			radioButton_SplitH.Enabled		= value;
			radioButton_SplitNone.Enabled	= value;
		}



		/// <summary>
		/// Labels the LT and RB child nodes of a split node, using the first pair of labels for
		/// VSplit and the second pair otherwise. A leaf has no children, so the method returns at
		/// once.
		/// </summary>
		void SetChildNodeName( TreeNode node )
		{
			var data	= (TreeLayout.LayoutNodeData)node.Tag;

			if ( data.Mode == TreeLayout.SplitMode.None ) {	return;	}

			var lt	= node.Nodes[0];
			var rb	= node.Nodes[1];

			if ( data.Mode == TreeLayout.SplitMode.VSplit ) {
				lt.Text	= "左";
				rb.Text	= "右";
			} else {
				lt.Text	= "上";
				rb.Text	= "下";
			}
		}

		TreeLayout.SplitMode GetSplitMode_ByForm()
		{
			if ( radioButton_SplitV.Checked ) { return TreeLayout.SplitMode.HSplit; }
			if ( radioButton_SplitH.Checked ) { return TreeLayout.SplitMode.VSplit; }
			return TreeLayout.SplitMode.None;
		}
		/// <summary>
		/// Turns the current split node into a leaf. LayoutNode_FormToData runs while Mode is still
		/// a split, so it saves FixedPanel. The leaf's earlier ControlNodes are reclaimed only when
		/// the window list still holds a control with the same name, and each matching window item
		/// is removed. LayoutNodeLT and LayoutNodeRB stay on data; only the tree nodes are cleared.
		/// </summary>
		void SplitMode_ToNone()
		{
			var controlList	= new List<TreeLayout.ControlNodeData>();
			var data	= CurrentTreeLayoutData;
			data.GetControlNodeDataList( controlList );

			LayoutNode_FormToData();
			data.Mode	= TreeLayout.SplitMode.None;

			if ( data.ControlNodes != null ) {
				foreach ( var cn in data.ControlNodes ) {
					ListViewItem r = null;
					foreach ( ListViewItem item in listView_WindowNode.Items ) {
						var cn2	= GetControlData_Window( item );
						if ( cn2.ControlNode.Name == cn.Name ) {
							r	= item;
							break;
						}
					}
					if ( r != null ) {
						controlList.Add( cn );
						listView_WindowNode.Items.Remove( r );
					}
				}
			}

			ListView_Panel_SetItems( controlList.ToArray() );

			currentTreeLayout.Nodes.Clear();
		}
		/// <summary>
		/// LayoutNode_FormToData runs while Mode is still None, so data.ControlNodes keeps the
		/// leaf's controls for a later return to None while every panel item moves to the window
		/// list. Children left over from an earlier split are reused; otherwise new ones are made.
		/// UnionControlNodes reconciles the children with the window list before their tree nodes
		/// are built.
		/// </summary>
		void SplitMode_ToSplit( TreeLayout.SplitMode mode )
		{
			LayoutNode_FormToData();
			var data	= CurrentTreeLayoutData;

			data.Mode				= mode;



			listView_WindowNode.SuspendLayout();
			foreach ( ListViewItem item in listView_PanelNode.Items ) {
				AddControlList_Window( GetControlData_Panel( item ), item.Text );
			}
			listView_WindowNode.ResumeLayout();



			listView_PanelNode.Items.Clear();
			if ( data.LayoutNodeLT == null )	{ data.LayoutNodeLT = new TreeLayout.LayoutNodeData();	}
			if ( data.LayoutNodeRB == null )	{ data.LayoutNodeRB = new TreeLayout.LayoutNodeData();	}

			UnionControlNodes( data );

			CreateTreeViewNode( currentTreeLayout.Nodes, data.LayoutNodeLT );
			CreateTreeViewNode( currentTreeLayout.Nodes, data.LayoutNodeRB );
		}

		/// <summary>
		/// Walks down to the leaves. For each leaf control, the predicate looks for a window item
		/// with the same name: if one is found, it removes that item and returns false; if not, it
		/// returns true. The list that RemovesAs leaves becomes the leaf's ControlNodes. Example:
		/// with leaf [A, B] and window list [A, C], A's window item is removed, C stays in the
		/// window list, and B gets true.
		/// </summary>
		void UnionControlNodes( TreeLayout.LayoutNodeData data )
		{
			if ( data.Mode == TreeLayout.SplitMode.None ) {
				var list	= new List<TreeLayout.ControlNodeData>( data.ControlNodes );
				ListAlgorithm.RemovesAs( list, controlNodeData => {
					ListViewItem r = null;
					foreach ( ListViewItem item in listView_WindowNode.Items ) {
						var cn2	= GetControlData_Window( item );
						if ( cn2.ControlNode.Name == controlNodeData.Name ) {
							r	= item;
							break;
						}
					}
					if ( r != null ) {
						listView_WindowNode.Items.Remove( r );
						return false;
					}
					return true;
				});
				data.ControlNodes	= list.ToArray();

			} else {
				UnionControlNodes( data.LayoutNodeLT );
				UnionControlNodes( data.LayoutNodeRB );
			}
		}


		/// <summary>
		/// Window items wrap the control in a new WindowNodeData, while panel items hold the
		/// ControlNodeData itself. The move buttons wrap or unwrap it on each transfer.
		/// </summary>
		void AddControlList_Window( TreeLayout.ControlNodeData data, string title )
		{
			var item = new ListViewItem( title );
			item.Tag = new TreeLayout.WindowNodeData( data );
			listView_WindowNode.Items.Add( item );
		}
		void AddControlList_Panel( TreeLayout.ControlNodeData data )
		{
			AddControlList_Panel( data, nameToTitle( data.Name ) );
		}
		void AddControlList_Panel( TreeLayout.ControlNodeData data, string title )
		{
			var item = new ListViewItem( title );
			item.Tag = data;
			listView_PanelNode.Items.Add( item );
		}
		TreeLayout.WindowNodeData GetControlData_Window( ListViewItem item )
		{
			return (TreeLayout.WindowNodeData)item.Tag;
		}
		TreeLayout.ControlNodeData GetControlData_Panel( ListViewItem item )
		{
			return (TreeLayout.ControlNodeData)item.Tag;
		}




		/// <summary>
		/// Set by SetLayoutData, and needed before any panel list refresh or
		/// AddControlList_Panel(data) call.
		/// </summary>
		FunctionT<string,string>	nameToTitle;
		#region Control Event Proc

		/// <summary>
		/// The old node's edits are flushed before currentTreeLayout changes, and only then is the
		/// new node loaded.
		/// </summary>
		void treeView_LayoutNode_AfterSelect( object sender, TreeViewEventArgs e )
		{
			LayoutNode_FormToData();
			currentTreeLayout	= treeView_LayoutNode.SelectedNode;
			LayoutNode_DataToForm();
		}




		void listView_PanelNode_SelectedIndexChanged( object sender, EventArgs e )
		{
			Button_ControlToWindow_UpdateEnabled();
			Button_ControlToPanel_UpdateEnabled();
		}

		void listView_WindowNode_SelectedIndexChanged( object sender, EventArgs e )
		{
			Button_ControlToPanel_UpdateEnabled();
		}


		/// <summary>
		/// A change between None and a split rebuilds the node's children. A change from HSplit to
		/// VSplit keeps the same children, sets the new mode and relabels them through SetChildNodeName.
		/// </summary>
		void radioButton_Split_Click( object sender, EventArgs e )
		{
			// Clicking the radio button that is already checked leaves mode1 equal to mode2, so
			// nothing happens.
			if ( currentTreeLayout == null ) return;

			var data		= CurrentTreeLayoutData;
			var mode1		= data.Mode;
			var mode2		= GetSplitMode_ByForm();

			if ( mode1 == mode2 ) return;

			if ( mode1 == TreeLayout.SplitMode.None && mode2 != TreeLayout.SplitMode.None ) {
				SplitMode_ToSplit( mode2 );

			} else if ( mode1 != TreeLayout.SplitMode.None && mode2 == TreeLayout.SplitMode.None ) {
				SplitMode_ToNone();
			} else {
				data.Mode	= mode2;
			}

			LayoutNodeProeprty_SetVisible();
			// For a leaf, SetChildNodeName returns at once.
			SetChildNodeName( currentTreeLayout );

			Button_ControlToPanel_UpdateEnabled();
			Button_ControlToWindow_UpdateEnabled();
		}



		/// <summary>
		/// Each selected window item's ControlNode is unwrapped into the panel list, keeping the
		/// item text as its title.
		/// </summary>
		void button_ControlToPanel_Click( object sender, EventArgs e )
		{
			listView_WindowNode.SuspendLayout();
			listView_PanelNode.SuspendLayout();

			foreach ( ListViewItem item in listView_WindowNode.SelectedItems ) {
				AddControlList_Panel( GetControlData_Window( item ).ControlNode, item.Text );
				listView_WindowNode.Items.Remove( item );
			}

			listView_PanelNode.ResumeLayout();
			listView_WindowNode.ResumeLayout();
		}
		void button_ControlToWindow_Click( object sender, EventArgs e )
		{
			listView_WindowNode.SuspendLayout();
			listView_PanelNode.SuspendLayout();

			foreach ( ListViewItem item in listView_PanelNode.SelectedItems ) {
				AddControlList_Window( GetControlData_Panel( item ), item.Text );
				listView_PanelNode.Items.Remove( item );
			}

			listView_PanelNode.ResumeLayout();
			listView_WindowNode.ResumeLayout();
		}

		#endregion

		/// <summary>
		/// The list has no header and only one column, so that column is stretched to the client
		/// width.
		/// </summary>
		private void listView_WindowNode_Resize( object sender, EventArgs e )
		{
			listView_WindowNode.Columns[0].Width	= listView_WindowNode.ClientSize.Width;
		}

		private void listView_PanelNode_Resize( object sender, EventArgs e )
		{
			listView_PanelNode.Columns[0].Width		= listView_PanelNode.ClientSize.Width;
		}


	}
}
