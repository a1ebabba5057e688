/*
 * Hosts a fixed set of child controls in a binary tree of SplitContainers (LayoutNode). The leaves
 * are panels (PanelNode) that each show one of their controls at a time, and every control not
 * placed in the tree gets its own floating window (WindowNode). The layout is saved and restored
 * through plain data classes, and controls are matched by their Name. Visibility flows upward:
 * setting ControlNode.Visible calls its container's SetVisible, a panel tells its parent
 * LayoutNode when it gains or loses its last visible control, and each LayoutNode collapses its
 * split to the single visible child, passing the change further up only while its own state
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using QuaveZa;
using QuaveZa.Collections;
using QuaveZa.Drawing;

namespace QuaveZa.Forms
{
	/// <summary>
	/// 複数のコントロールを木構造のレイアウトで管理します
	/// </summary>
	public class TreeLayout : Control
	{
		#region 外部クラス
		/// <summary>
		/// レイアウトを設定するためのクラス
		/// </summary>
		public class LayoutData : DeepCloneable<LayoutData>
		{
			/// <summary>
			/// レイアウトツリーのルート
			/// </summary>
			public LayoutNodeData RootNode;

			/// <summary>
			/// ウィンドウの配列
			/// </summary>
			public WindowNodeData[] WindowNodes;
		}

		/// <summary>
		/// レイアウトノードの種類
		/// </summary>
		public enum SplitMode
		{
			/// <summary>分割境界線を使用しない</summary>
			None,
			/// <summary>水平分割</summary>
			HSplit,
			/// <summary>垂直分割</summary>
			VSplit
		};

		/// <summary>
		/// レイアウトノードの基本構造
		/// </summary>
		public class LayoutNodeData : DeepCloneable<LayoutNodeData>
		{
			/// <summary>
			/// ノードの種類
			/// </summary>
			public SplitMode Mode;

			/// <summary>
			/// コントロールノードの配列
			/// </summary>
			public ControlNodeData[] ControlNodes;

			/// <summary>
			/// 左または上の子ノード
			/// </summary>
			public LayoutNodeData LayoutNodeLT;

			/// <summary>
			/// 右または下の子ノード
			/// </summary>
			public LayoutNodeData LayoutNodeRB;

			/// <summary>
			/// コントロール固定ペイン
			/// </summary>
			public FixedPanel FixedPanel;
			
			/// <summary>
			/// サイズ
			/// </summary>
			public int Size;

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			public LayoutNodeData()
			{
				Mode = SplitMode.None;
				// An empty array rather than null, so PanelNode construction and
				// GetControlNodeDataList can enumerate a default leaf.
				ControlNodes = EmptyArray<ControlNodeData>.Instance;
				LayoutNodeLT = null;
				LayoutNodeRB = null;
				FixedPanel = System.Windows.Forms.FixedPanel.None;
				// Size is used by the parent LayoutNode as the splitter distance for a left/top
				// child and as part of its initial size, so 100 is the default pixel extent.
				Size = 100;
			}

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			/// <param name="controlList">設定するコントロールの配列</param>
			public LayoutNodeData( Control[] controlList )
			{
				Mode = SplitMode.None;

				// Each control becomes a ControlNodeData that carries only its Name; EscClose
				// stays false and Visible stays true.
				ControlNodes = new ControlNodeData[controlList.Length];
				for( int i = 0; i < controlList.Length; i++ )
				{
					ControlNodes[i] = new ControlNodeData( controlList[i] );
				}

				LayoutNodeLT = null;
				LayoutNodeRB = null;
				FixedPanel = System.Windows.Forms.FixedPanel.None;
				Size = 100;
			}

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			/// <param name="mode">ノードの種類</param>
			/// <param name="lt">左または上の子ノード</param>
			/// <param name="rb">右または下の子ノード</param>
			public LayoutNodeData( SplitMode mode, LayoutNodeData lt, LayoutNodeData rb )
			{
				Mode = mode;
				// Split nodes hold no controls directly; code that reads ControlNodes checks Mode
				// first (CreateNode, GetControlNodeDataList).
				ControlNodes = null;
				LayoutNodeLT = lt;
				LayoutNodeRB = rb;
				FixedPanel = System.Windows.Forms.FixedPanel.None;
				Size = 100;
			}

			/// <summary>
			/// Collects leaf control data depth-first, left/top before right/bottom; a split node
			/// must have both children set or the recursion dereferences null.
			/// </summary>
			internal void GetControlNodeDataList( List<ControlNodeData> list )
			{
				if( Mode == SplitMode.None ) list.AddRange( this.ControlNodes );
				else
				{
					LayoutNodeLT.GetControlNodeDataList( list );
					LayoutNodeRB.GetControlNodeDataList( list );
				}
			}
		}

		/// <summary>
		/// ウィンドウノードの基本構造
		/// </summary>
		public class WindowNodeData : DeepCloneable<WindowNodeData>
		{
			/// <summary>
			/// 子ノード
			/// </summary>
			public ControlNodeData ControlNode;
			
			/// <summary>
			/// ウィンドウの座標
			/// </summary>
			public Rectangle Bounds = Rectangle.Empty;

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			/// <param name="control">最背面のコントロール</param>
			/// <param name="bounds">ウィンドウの座標</param>
			public WindowNodeData( ControlNodeData control, Rectangle bounds )
			{
				this.ControlNode = control;
				// Bounds are stored relative to the layout's screen position, as produced by
				// WindowNode.Data.
				this.Bounds = bounds;
			}

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			/// <param name="control">最背面のコントロール</param>
			public WindowNodeData( ControlNodeData control )
			{
				this.ControlNode = control;
			}

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			public WindowNodeData()
			{
			}
		}

		/// <summary>
		/// コントロールノードの構造体
		/// </summary>
		public class ControlNodeData : DeepCloneable<ControlNodeData>
		{
			/// <summary>
			/// コントロールの名前
			/// </summary>
			public string Name;
			/// <summary>
			/// Esc キーで閉じるかどうか
			/// </summary>
			public bool EscClose;
			/// <summary>
			/// 表示状態
			/// </summary>
			public bool Visible = true;

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			public ControlNodeData()
			{
			}

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			/// <param name="control">コントロールノードの基準となるコントロール</param>
			public ControlNodeData( Control control )
			{
				// Only the Name is kept; on restore it is matched back to a live control through
				// GetControlByName.
				this.Name = control.Name;
			}
		}

		/// <summary>
		/// Implemented by PanelNode and WindowNode; ControlNode calls SetVisible on its owning
		/// container and places its control inside ContainerControl.
		/// </summary>
		internal interface IControlContainer
		{
			void SetVisible( ControlNode node, bool visible );
			Control ContainerControl { get; }
		}

		/// <summary>
		/// コントロールに関するデータをまとめたクラス
		/// </summary>
		public class ControlNode
		{
			IControlContainer parent;
			Control control;
			bool escClose;
			
			bool visibleState;

			internal ControlNode( IControlContainer parent, Control control, bool escClose )
			{
				this.parent = parent;
				this.control = control;
				this.escClose = escClose;
				visibleState = false;
				// The control is reparented into the container and fills it; visibleState starts
				// false and is not sent to the container here, so callers set Visible afterwards.
				control.Parent = parent.ContainerControl;
				control.Dock = DockStyle.Fill;
			}

			/// <summary>
			/// 表示状態
			/// </summary>
			public bool Visible
			{
				get { return visibleState; }
				set
				{
					// Stored before notifying, because PanelNode.SetVisible rereads the Visible
					// flags of all its nodes and must already see this one's new value.
					visibleState = value;
					parent.SetVisible( this, value );
				}
			}

			/// <summary>
			/// コントロール
			/// </summary>
			public Control Control
			{
				get { return control; }
			}

			/// <summary>
			/// 外部データ
			/// </summary>
			public ControlNodeData Data
			{
				get
				{
					// Builds a snapshot on each read; Name comes from the control at call time,
					// not from the time of construction.
					return new ControlNodeData
					{
						EscClose = escClose,
						Name = control.Name,
						Visible = Visible,
					};
				}
			}
		}
		#endregion
		#region 内部クラス
		#region WindowNode
		/// <summary>
		/// Floating-window host for a control outside the layout tree; its ControlNode always
		/// closes with Esc.
		/// </summary>
		class WindowNode : IControlContainer
		{
			ControlNode controlNode;
			TreeLayoutWindow window;
			TreeLayout owner;

			public WindowNode( Control control, TreeLayout owner )
			{
				controlNode = new ControlNode( this, control, true );
				window = new TreeLayoutWindow( owner, controlNode );
				this.owner = owner;
				// Visible is set last, once window and owner exist, because SetVisible shows the
				// window.
				this.controlNode.Visible = true;
			}

			public WindowNode( WindowNodeData data, TreeLayout owner )
			{
				// The control is looked up by the saved Name; the data's Visible and EscClose are
				// not used, and the window is always shown.
				controlNode = new ControlNode( this, owner.GetControlByName( data.ControlNode.Name ), true );
				window = new TreeLayoutWindow( owner, controlNode );
				this.owner = owner;

				// Empty saved bounds leave the window at its default placement; saved bounds are
				// relative to the layout's screen position (see Data).
				if( !data.Bounds.IsEmpty )
				{
					Rectangle bounds = data.Bounds;
					// Converts saved relative bounds back to screen coordinates, e.g. saved
					// (20,30) with the layout at screen (100,200) places the window at (120,230).
					bounds.Offset( (Point)owner.Location_InScreen );
					window.Bounds = bounds;
				}
				this.controlNode.Visible = true;
			}

			public ControlNode ControlNode
			{
				get
				{
					return controlNode;
				}
			}

			public Control ContainerControl
			{
				get { return window; }
			}

			public WindowNodeData Data
			{
				get
				{
					Rectangle bounds = window.Bounds;
					// Inverse of the restore offset: a window at (120,230) with the layout at
					// (100,200) is saved as (20,30).
					bounds.Offset( (Point)( -owner.Location_InScreen ) );
					return new WindowNodeData( controlNode.Data, bounds );
				}
			}

			public void Dispose()
			{
				// Closes the window without first returning the control to the owner, unlike
				// DetachControl.
				window.CloseEx();
			}

			public void SetVisible( ControlNode node, bool visible )
			{
				// The control may come hidden from a panel, where only one control is shown.
				node.Control.Visible = visible;
				// The window is shown or hidden together with its control.
				window.Visible = visible;
			}

			public void DetachControl()
			{
				// The control is moved back to the TreeLayout before the window closes, so it
				// stays available when the layout is rebuilt.
				controlNode.Control.Parent = owner;
				window.CloseEx();
			}
		}
		#endregion

		#region NodeBase
		/// <summary>
		/// Common shape of tree nodes: PanelNode is a leaf and LayoutNode a split. Control is what
		/// the parent places into its split panel, and VisibleState says whether anything below is
		/// shown.
		/// </summary>
		abstract class NodeBase
		{
			protected NodeBase( TreeLayout owner )
			{
				this.owner = owner;
			}

			protected TreeLayout Owner
			{
				get { return owner; }
			}

			public abstract LayoutNodeData Data { get; }
			public abstract Control Control { get; }
			public abstract bool VisibleState { get; }

			public abstract ControlNode GetControlNode( Control control );
			public abstract void DetachControl();
			/// <summary>
			/// Removes from the list every control held in this subtree, leaving the ones that
			/// still need a window.
			/// </summary>
			public abstract void RemoveControlByList( List<Control> list );

			TreeLayout owner;
		}
		#endregion

		#region PanelNode
		class PanelNode : NodeBase, IControlContainer
		{
			ControlNode[] controlNodes;
			System.Windows.Forms.Panel panel;

			PanelNode( LayoutNode parent, TreeLayout owner )
				: base( owner )
			{
				this.parent = parent;
				this.panel = new System.Windows.Forms.Panel();
				// The panel starts hidden; the parent LayoutNode's UpdateLayout or the TreeLayout
				// constructor makes it visible.
				this.panel.Visible = false;
				this.panel.Dock = DockStyle.Fill;

				this.panel.SizeChanged += new EventHandler( panel_SizeChanged );
			}

			public PanelNode( Control[] controlList, LayoutNode parent, TreeLayout owner )
				: this( parent, owner )
			{
				controlNodes = new ControlNode[controlList.Length];
				for( int i = 0; i < controlNodes.Length; i++ )
				{
					// Visibility is set directly, before any ControlNode exists, so construction
					// raises no SetVisible calls: only the first control is shown.
					controlList[i].Visible = i == 0;
					controlNodes[i] = new ControlNode( this, controlList[i], false );
				}
				// The first node records its shown state too, so saved data and VisibleState match.
				if( controlNodes.Length != 0 ) controlNodes[0].Visible = true;
			}

			/// <summary>
			/// Restores a leaf from data; names that match none of the owner's controls are
			/// dropped.
			/// </summary>
			public PanelNode( ControlNodeData[] controlList, LayoutNode parent, TreeLayout owner )
				: this( parent, owner )
			{
				List<ControlNode> nodes = new List<ControlNode>();
				foreach( ControlNodeData data in controlList )
				{
					Control control = owner.GetControlByName( data.Name );
					if( control != null )
					{
						ControlNode node = new ControlNode( this, control, data.EscClose );
						nodes.Add( node );
						// While this runs, the controlNodes field is still null (it is assigned
						// below), so SetVisible takes its first branch: it only sets the control's
						// visibility, hides no siblings and does not notify the parent.
						node.Visible = data.Visible;
					}
				}
				controlNodes = nodes.ToArray();

				// visibleState is computed once after all nodes exist, and the panel's visibility
				// is matched to it.
				visibleState = VisibleState;
				panel.Visible = visibleState;
			}


			public override LayoutNodeData Data
			{
				get
				{
					// Size stays at its default here; a parent LayoutNode overwrites it with the
					// real panel extent.
					LayoutNodeData data = new LayoutNodeData();
					data.ControlNodes = new ControlNodeData[controlNodes.Length];
					for( int i = 0; i < controlNodes.Length; i++ )
					{
						data.ControlNodes[i] = controlNodes[i].Data;
					}
					data.Mode = SplitMode.None;
					return data;
				}
			}

			public Control ContainerControl
			{
				get { return panel; }
			}

			public override Control Control
			{
				get { return panel; }
			}

			public override bool VisibleState
			{
				get
				{
					// True if any control node is visible; a panel with no nodes reports false.
					foreach( ControlNode controlNode in controlNodes )
					{
						if( controlNode.Visible ) return true;
					}
					return false;
				}
			}

			public override ControlNode GetControlNode( Control control )
			{
				foreach( ControlNode controlNode in controlNodes )
				{
					if( controlNode.Control == control ) return controlNode;
				}
				return null;
			}

			public override void DetachControl()
			{
				// Controls go back to the owner before the panel is disposed, because disposing a
				// WinForms control also disposes its children.
				foreach( ControlNode controlNode in controlNodes )
				{
					controlNode.Control.Parent = Owner;
				}
				panel.Dispose();
				// With controlNodes null, any later SetVisible only toggles the control itself.
				this.controlNodes = null;
			}

			public override void RemoveControlByList( List<Control> list )
			{
				foreach( ControlNode node in controlNodes ) list.Remove( node.Control );
			}

			public void SetVisible( ControlNode node, bool visible )
			{
				if( controlNodes == null )
				{
					node.Control.Visible = visible;
					return;
				}

				// Takes the state last told to the parent (the node already holds its new state), so
				// the parent is told only when the panel switches between having and lacking a
				// visible control.
				bool oldState = visibleState;

				node.Control.Visible = visible;
				if( visible )
				{
					// Showing a node hides every sibling through its Visible setter, which
					// re-enters SetVisible with false for each one.
					foreach( ControlNode t in controlNodes )
					{
						if( t != node ) t.Visible = false;
					}
				}

				visibleState = VisibleState;
				if( oldState != visibleState && this.parent != null )
				{
					this.parent.Notify_NodeStateChanged();
				}
			}

			void panel_SizeChanged( object sender, EventArgs e )
			{
				foreach( ControlNode node in controlNodes )
				{
					// Every hosted control is resized to the panel's client area, whether it is
					// visible or not.
					if( node != null ) node.Control.Size = this.panel.ClientSize;
				}
			}

			LayoutNode parent;
			bool visibleState;
		}
		#endregion

		#region LayoutNode
		/// <summary>
		/// Split node: mainPanel hosts a SplitContainer, and when only one child is visible the
		/// split is hidden and that child fills mainPanel directly.
		/// </summary>
		class LayoutNode : NodeBase
		{
			NodeBase nodeLT;
			NodeBase nodeRB;

			System.Windows.Forms.Panel mainPanel;
			System.Windows.Forms.SplitContainer splitConainer;

			bool visibleState;

			public LayoutNode( LayoutNodeData data, LayoutNode parent, TreeLayout owner )
				: base( owner )
			{
				splitConainer = new System.Windows.Forms.SplitContainer();
				// The initial square size is the two child sizes plus the splitter width, so the
				// splitter distance fits before docking resizes, e.g. 100 + 100 + 4 gives 204x204
				// with the splitter at 100.
				int size = data.LayoutNodeLT.Size + data.LayoutNodeRB.Size + splitConainer.SplitterWidth;
				Size initSize = new Size( size, size );
				this.parent = parent;
				this.mainPanel = new System.Windows.Forms.Panel();
				this.mainPanel.Visible = false;
				this.mainPanel.Dock = DockStyle.Fill;
				this.mainPanel.Size = initSize;
				this.mainPanel.SizeChanged += new EventHandler( mainPanel_SizeChanged );

				// HSplit gives Horizontal orientation (panels above and below); any other mode,
				// including None, gives Vertical.
				if( data.Mode == SplitMode.HSplit ) this.splitConainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
				else this.splitConainer.Orientation = System.Windows.Forms.Orientation.Vertical;
				this.splitConainer.Parent = mainPanel;
				this.splitConainer.Dock = DockStyle.Fill;
				this.splitConainer.FixedPanel = data.FixedPanel;

				this.splitConainer.Size = initSize;
				// Minimum sizes of 0 keep the saved splitter distance from being limited by the
				// default minimum panel sizes.
				this.splitConainer.Panel1MinSize = 0;
				this.splitConainer.Panel2MinSize = 0;
				this.splitConainer.SplitterDistance = data.LayoutNodeLT.Size;

				// Children are built after the split is configured and receive this node as
				// parent, so their state changes reach Notify_NodeStateChanged.
				this.nodeLT = owner.CreateNode( data.LayoutNodeLT, this );
				this.nodeRB = owner.CreateNode( data.LayoutNodeRB, this );

				UpdateLayout();
			}

			public override Control Control
			{
				get { return mainPanel; }
			}

			public override bool VisibleState
			{
				get { return this.visibleState; }
			}

			public override LayoutNodeData Data
			{
				get
				{
					LayoutNodeData data = new LayoutNodeData();
					data.LayoutNodeLT = nodeLT.Data;
					data.LayoutNodeRB = nodeRB.Data;
					data.FixedPanel = this.splitConainer.FixedPanel;
					if( this.splitConainer.Orientation == System.Windows.Forms.Orientation.Horizontal )
					{
						data.Mode = TreeLayout.SplitMode.HSplit;
						// Sizes are read from the actual panel extents along the split direction,
						// replacing the children's default values.
						data.LayoutNodeLT.Size = this.splitConainer.Panel1.Height;
						data.LayoutNodeRB.Size = this.splitConainer.Panel2.Height;
					}
					else
					{
						data.Mode = TreeLayout.SplitMode.VSplit;
						data.LayoutNodeLT.Size = this.splitConainer.Panel1.Width;
						data.LayoutNodeRB.Size = this.splitConainer.Panel2.Width;
					}
					return data;
				}
			}

			public override ControlNode GetControlNode( Control control )
			{
				// The left/top subtree is searched first; null means neither subtree holds the
				// control.
				ControlNode node = nodeLT.GetControlNode( control );
				if( node != null ) return node;
				return nodeRB.GetControlNode( control );
			}

			public override void DetachControl()
			{
				// Children detach first, returning their controls to the owner before mainPanel,
				// which contains the child panels, is disposed.
				nodeLT.DetachControl();
				nodeRB.DetachControl();
				nodeLT = null;
				nodeRB = null;
				mainPanel.Dispose();
			}

			public override void RemoveControlByList( List<Control> list )
			{
				nodeLT.RemoveControlByList( list );
				nodeRB.RemoveControlByList( list );
			}

			/// <summary>
			/// Recomputes the layout and passes the change upward only if this node's own
			/// visibility flipped, so propagation stops at the first ancestor whose state stays the
			/// same.
			/// </summary>
			public void Notify_NodeStateChanged()
			{
				bool oldState = visibleState;
				this.UpdateLayout();

				if( visibleState != oldState && parent != null )
				{
					parent.Notify_NodeStateChanged();
				}
			}

			/// <summary>
			/// Three cases: both children visible puts them into the split panels; neither visible
			/// parks them in mainPanel and marks this node hidden; exactly one visible hides the
			/// split and shows that child alone in mainPanel.
			/// </summary>
			void UpdateLayout()
			{
				bool visible0 = nodeLT.VisibleState;
				bool visible1 = nodeRB.VisibleState;
				this.visibleState = true;
				if( visible0 == visible1 )
				{
					this.splitConainer.Visible = true;
					if( visible0 == true )
					{
						nodeLT.Control.Parent = this.splitConainer.Panel1;
						nodeRB.Control.Parent = this.splitConainer.Panel2;
						nodeLT.Control.Visible = true;
						nodeRB.Control.Visible = true;
						splitConainer.Visible = true;
					}
					else
					{
						// The children's own Visible flags are left unchanged here; visibleState
						// false leads the parent to hide this node's mainPanel.
						nodeLT.Control.Parent = this.mainPanel;
						nodeRB.Control.Parent = this.mainPanel;
						visibleState = false;
					}
				}
				else
				{
					splitConainer.Visible = false;
					Control window;
					Control notWindow;
					if( visible0 ) { window = nodeLT.Control; notWindow = nodeRB.Control; }
					else { window = nodeRB.Control; notWindow = nodeLT.Control; }
					window.Parent = this.mainPanel;
					window.Visible = true;
					notWindow.Visible = false;
					notWindow.Parent = this.mainPanel;
				}
			}

			/// <summary>
			/// Runs on every mainPanel resize: the split follows the panel, and the children are
			/// sized to the split halves or to the whole panel, depending on the arrangement.
			/// </summary>
			void UpdateSize()
			{
				bool visible0 = nodeLT.VisibleState;
				bool visible1 = nodeRB.VisibleState;
				this.visibleState = true;
				splitConainer.Size = mainPanel.ClientSize;

				if( visible0 == visible1 )
				{
					nodeLT.Control.Size = splitConainer.Panel1.ClientSize;
					nodeRB.Control.Size = splitConainer.Panel2.ClientSize;
				}
				else
				{
					nodeLT.Control.Size = mainPanel.ClientSize;
					nodeRB.Control.Size = mainPanel.ClientSize;
				}
			}

			void mainPanel_SizeChanged( object sender, EventArgs e )
			{
				UpdateSize();
			}

			LayoutNode parent;
		}
		#endregion
		#endregion
		#region メソッド
		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="form">アクティブ化が可能なフォームを指定します</param>
		/// <param name="controls">レイアウトコントロールで使用する子コントロールの配列</param>
		/// <remarks>このクラスはコントロールへフォームを紐付けるため、一つのフォームに複数インスタンス化した場合は
		/// 挙動がおかしくなります。</remarks>
		public TreeLayout( Form form, Control[] controls )
		{
			// Starts with every control in a single root panel, only the first shown, and no
			// floating windows.
			this.controls = controls;
			this.windowNodes = EmptyArray<WindowNode>.Instance;

			this.rootNode = new PanelNode( controls, null, this );
			rootNode.Control.Parent = this;
			rootNode.Control.Visible = true;
			this.form = form;
		}

		/// <summary>
		/// レイアウトツリーとウィンドウノードを対象にアプリケーション終了時の保存と再起動時の復元を行います
		/// </summary>
		public LayoutData TreeLayoutData
		{
			get
			{
				LayoutData data = new LayoutData();
				data.RootNode = rootNode.Data;
				data.WindowNodes = new WindowNodeData[windowNodes.Length];
				for( int i = 0; i < windowNodes.Length; i++ )
				{
					data.WindowNodes[i] = windowNodes[i].Data;
				}
				return data;
			}
			set
			{
				// The old tree and all windows are detached first, so every control is back on the
				// TreeLayout before the new tree reparents them.
				rootNode.DetachControl();
				foreach( WindowNode windowNode in this.windowNodes )
				{
					windowNode.DetachControl();
				}

				this.rootNode = CreateNode( value.RootNode, null );
				rootNode.Control.Parent = this;
				rootNode.Control.Visible = true;

				// Controls not placed by the restored tree each get a window, e.g. controls A, B,
				// C with A and C in the tree leave one window, for B.
				List<Control> remainControlList = new List<Control>( controls );
				rootNode.RemoveControlByList( remainControlList );

				this.windowNodes = new WindowNode[remainControlList.Count];
				for( int i = 0; i < remainControlList.Count; i++ )
				{
					Control control = remainControlList[i];
					// Matches saved window data by control name; -1 means none was saved, and a
					// fresh window is created.
					int index = ListAlgorithm.FindIndex( value.WindowNodes, data => data.ControlNode.Name == control.Name );

					if( index == -1 )
					{
						this.windowNodes[i] = new WindowNode( control, this );
					}
					else
					{
						this.windowNodes[i] = new WindowNode( value.WindowNodes[index], this );
					}
				}
			}
		}
		#endregion
		#region プロパティ

		/// <summary>
		/// アクティブ化が可能なフォームを取得します
		/// </summary>
		public Form Form
		{
			get { return form; }
		}


		/// <summary>
		/// Control から ControlNode を取得します
		/// </summary>
		/// <param name="control">検索するコントロール</param>
		/// <returns>指定のコントロールを含む ControlNode</returns>
		public ControlNode GetControlNode( Control control )
		{
			// The tree is searched first, then the floating windows; null if neither holds the
			// control.
			ControlNode node = rootNode.GetControlNode( control );
			if( node != null ) return node;
			foreach( WindowNode windowNode in this.windowNodes )
			{
				if( windowNode.ControlNode.Control == control ) return windowNode.ControlNode;
			}
			return null;
		}

		/// <summary>
		/// コントロールの名前からタイトルを取得します
		/// </summary>
		/// <param name="name">対象のコントロール名</param>
		/// <returns>Tag の文字列、なければ Text。見つからない場合は null</returns>
		public string GetControlTitle( string name )
		{
			foreach( Control control in controls )
			{
				// The first control with that Name wins; Tag is used only when it is a string,
				// otherwise Text.
				if( control.Name == name ) return ( control.Tag as string ) ?? control.Text;
			}

			return null;
		}

		/// <summary>
		/// 引数の ControlNode をアクティブ化します。フォーカスも合わせて変更します。
		/// </summary>
		/// <param name="control">アクティブ化するコントロール</param>
		public void ActivateControl( Control control )
		{
			ControlNode node = GetControlNode( control );
			// The control must be managed by this layout, or node is null. Showing it hides its
			// panel siblings and can reopen collapsed splits through the upward notifications.
			node.Visible = true;
			InitFocus( node.Control );
		}

		PointI Location_InScreen
		{
			get
			{
				// Location is relative to the parent, so it is converted to screen coordinates;
				// with no parent it is used unchanged.
				Point p = Location;
				if( this.Parent != null )
				{
					p = this.Parent.PointToScreen( p );
				}
				return (PointI)p;
			}
		}

		#endregion
		#region privateメソッド

		/// <summary>
		/// First match by Name, or null; the PanelNode data constructor skips names that return
		/// null.
		/// </summary>
		Control GetControlByName( string name )
		{
			foreach( Control control in this.controls )
			{
				if( control.Name == name ) return control;
			}
			return null;
		}

		NodeBase CreateNode( LayoutNodeData nodeData, LayoutNode parent )
		{
			// Mode None builds a leaf; a split mode builds a LayoutNode, which calls back here for
			// both of its children.
			if( nodeData.Mode == SplitMode.None )
			{
				return new PanelNode( nodeData.ControlNodes, parent, this );
			}
			else
			{
				return new LayoutNode( nodeData, parent, this );
			}
		}


		protected override void OnLayout( LayoutEventArgs levent )
		{
			// Only the root node is sized, to the client area; the nested nodes are resized by
			// their own SizeChanged handlers.
			rootNode.Control.Size = ClientSize;
		}
		#region outerMethod
		void InitFocus( Control control )
		{
			// A control implementing IFocusClient chooses its own focus target; otherwise the
			// control itself is focused.
			IFocusClient obj = control as IFocusClient;
			if( obj != null ) obj.InitFocus();
			else control.Focus();
		}
		#endregion

		#endregion
		#region フィールド
		Form form;
		NodeBase rootNode;
		WindowNode[] windowNodes;
		/// <summary>
		/// The full control set fixed at construction; every restore splits it between the tree and
		/// the floating windows.
		/// </summary>
		Control[] controls;
		#endregion

	}
}
