/*
 * Builds a tree from a series of root-to-node paths. Each MoveTo call closes the open nodes that
 * leave the path and opens new ones where the path differs. Open nodes live on a stack whose
 * bottom entry is a permanent unnamed sentinel. Finished children of every open node sit at the
 * end of one shared flat list, and closing a node replaces it and its trailing children with a
 * single entry. Derived classes supply values, name comparison and node assembly, either keyed by
 * name or, for depth-only trees, by level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaveZa.Collections;

namespace QuaveZa.Algorithm
{
	public abstract class TreeNodeBuilderBase<TName, TNode, TValue>
	{
		/// <summary>
		/// Immutable stack entry. NodeCount is how many finished children of this entry sit at the
		/// end of the flat node list.
		/// </summary>
		struct ItemType
		{
			public readonly TName Name;
			public readonly TValue Value;
			public readonly int NodeCount;

			public ItemType(TName name, TValue value)
				: this(name, value, 0) { }
			ItemType(TName name, TValue value, int nodeCount)
			{
				this.Name = name;
				this.Value = value;
				this.NodeCount = nodeCount;
			}

			public ItemType SetValue(TValue value)
			{
				return new ItemType(Name, value, NodeCount);
			}
			public ItemType AddNodeCount(int delta)
			{
				return new ItemType(Name, Value, NodeCount + delta);
			}
		}

		readonly Deque<ItemType> stack = new Deque<ItemType>();
		readonly List<TNode> nodes = new List<TNode>();
		readonly SubsetList<TNode> subNodes;

		protected TreeNodeBuilderBase()
		{
			this.subNodes = new SubsetList<TNode>(this.nodes);
			// Sentinel that collects the roots. It is never popped, because every call to UpTo
			// passes a depth of at least one.
			stack.Add(new ItemType(default(TName), default(TValue)));
		}

		protected abstract TValue ToValue(TName name);
		protected abstract TNode ToNode(TName name, TValue value, IList<TNode> nodes);

		protected void MoveTo(IEnumerable<TName> names, TreeNodeBuilderMode mode)
		{
			if (stack.Count == 0)
				throw new InvalidOperationException();

			var canPush = false;
			var isSetLast = false;

			// DO-NOTHINGの時、最後の名前を覚えておいて戻す。
			var lastName = default(TName);
			var nameCount = 0;

			foreach (var name in names)
			{
				nameCount++;
				lastName = name;
				isSetLast = true;

				// スタック全体を上書き。
				if (nameCount < stack.Count)
				{
					// stack[nameCount] is the open node at this depth, because index 0 is the
					// sentinel. A match keeps it open; a mismatch closes it and everything below
					// it before the new name is pushed. For example, with a and b open, [a, c]
					// keeps a, closes b into a's children and opens c.
					if (NameEquals(stack[nameCount].Name, name))
					{
						continue;
					}

					UpTo(nameCount);
				}

				stack.PushLast(new ItemType(name, ToValue(name)));
				canPush = true;
			}
			// Closes whatever is deeper than the given path; an empty path closes everything back
			// to the sentinel.
			UpTo(nameCount + 1);

			// In DoNothing mode, a path that is already fully open is closed at its last level and
			// reopened with a fresh value, so repeating [a, b] yields a new sibling b. The other
			// modes return the same open node.
			if (mode == TreeNodeBuilderMode.DoNothing)
			{
				if (!canPush && isSetLast)
				{
					UpTo(nameCount);
					stack.PushLast(new ItemType(lastName, ToValue(lastName)));
				}
			}
		}

		/// <summary>
		/// Closes all open nodes and copies out the sentinel's children, which are the finished
		/// roots.
		/// </summary>
		public TNode[] ReadRoots()
		{
			UpTo(1);
			return ListAlgorithm.ToArray((ICollection<TNode>)GetSubNodes());
		}
		/// <summary>
		/// Closes entries until only depth of them remain. Each closed entry becomes one node built
		/// from its last NodeCount children. Those children are replaced in the flat list by that
		/// node, and the parent's count grows by one.
		/// </summary>
		void UpTo(int depth)
		{
			while (depth < stack.Count)
			{
				var item = stack.Last;
				// ToNode runs before the pop, so GetSubNodes still sees this entry's count.
				var node = ToNode(item.Name, item.Value, GetSubNodes());
				stack.PopLast();
				nodes.RemoveRange(nodes.Count - item.NodeCount, item.NodeCount);
				nodes.Add(node);
				stack.PushLast(stack.PopLast().AddNodeCount(1));
			}
		}
		/// <summary>
		/// Returns the same SubsetList object on every call, re-pointed at the trailing NodeCount
		/// nodes of the current top entry.
		/// </summary>
		IList<TNode> GetSubNodes()
		{
			var sn = stack.Last.NodeCount;
			subNodes.SourceRange = new IntRange(nodes.Count - sn, sn);
			return subNodes;
		}

		protected TName CurrentName { get { return stack.Last.Name; } }
		protected TValue CurrentValue
		{
			get { return stack.Last.Value; }
			// Entries are immutable, so the top entry is replaced by a copy carrying the new
			// value.
			set { stack.PushLast(stack.PopLast().SetValue(value)); }
		}

		protected int CurrentDepth
		{
			// Includes the sentinel, so it is one more than the number of open nodes.
			get { return stack.Count; }
		}

		protected abstract bool NameEquals(TName l, TName r);
	}

	public abstract class TreeNodeBuilderBase<TName, TNode>
		: TreeNodeBuilderBase<TName, TNode, TNode>
	{
		readonly TreeNodeBuilderMode mode;

		protected TreeNodeBuilderBase(TreeNodeBuilderMode mode)
		{
			this.mode = mode;
		}

		public TNode MoveTo(IEnumerable<TName> names)
		{
			base.MoveTo(names, this.mode);
			// Returns the value of the node at the end of the path, which is still open, or the
			// sentinel's default value after an empty path.
			return this.CurrentValue;
		}
		public TNode MoveTo(IEnumerable<TName> names, TreeNodeBuilderMode mode)
		{
			base.MoveTo(names, mode);
			return this.CurrentValue;
		}
	}

	public class TreeNodeBuilder<TName, TNode>
		: TreeNodeBuilderBase<TName, TNode>
		where TNode : ITreeNodeInit<TNode>
	{
		readonly IEqualityComparer<TName> nameEquals;
		readonly FunctionT<TName, TNode> create;

		public TreeNodeBuilder(TreeNodeBuilderMode mode, FunctionT<TName, TNode> create)
			: this(mode, create, EqualityComparer<TName>.Default) { }
		public TreeNodeBuilder(TreeNodeBuilderMode mode, FunctionT<TName, TNode> create, IEqualityComparer<TName> nameEquals)
			: base(mode)
		{
			if (create == null)
				throw new ArgumentNullException("create");
			if (nameEquals == null)
				throw new ArgumentNullException("nameEquals");
			this.create = create;
			this.nameEquals = nameEquals;
		}

		protected sealed override bool NameEquals(TName l, TName r)
		{
			return nameEquals.Equals(l, r);
		}
		protected sealed override TNode ToNode(TName name, TNode value, IList<TNode> nodes)
		{
			// Hands the children to the value that was created when the name was pushed, and
			// returns that same value as the finished node.
			value.SetNodes(nodes);
			return value;
		}
		protected sealed override TNode ToValue(TName name)
		{
			return create(name);
		}
	}

	public abstract class TreeNodeBuilderBase<TNode>
		: TreeNodeBuilderBase<EmptyType, TNode, TNode>
	{
		readonly TreeNodeBuilderMode mode;

		protected TreeNodeBuilderBase(TreeNodeBuilderMode mode)
		{
			this.mode = mode;
		}

		public TNode MoveTo(int depth)
		{
			return this.MoveTo(depth, this.mode);
		}
		public TNode MoveTo(int depth, TreeNodeBuilderMode mode)
		{
			base.MoveTo(ToNames(depth), mode);
			return this.CurrentValue;
		}
		/// <summary>
		/// Yields depth + 1 placeholders, so depth 0 opens one level below the sentinel.
		/// </summary>
		static IEnumerable<EmptyType> ToNames(int depth)
		{
			for (var n = 0; n <= depth; n++)
			{
				yield return EmptyType.Instance;
			}
		}

		/// <summary>
		/// Because all names are equal, every already open level matches. MoveTo(d) therefore opens
		/// any missing levels up to d and closes deeper ones; in DoNothing mode it also closes and
		/// reopens level d.
		/// </summary>
		protected override bool NameEquals(EmptyType l, EmptyType r)
		{
			return true;
		}
	}

	public class TreeNodeBuilder<TNode>
		: TreeNodeBuilderBase<TNode>
		where TNode : ITreeNodeInit<TNode>
	{
		readonly FunctionT<TNode> create;

		public TreeNodeBuilder(TreeNodeBuilderMode mode, FunctionT<TNode> create)
			: base(mode)
		{
			if (create == null)
				throw new ArgumentNullException("create");
			this.create = create;
		}

		protected override TNode ToValue(EmptyType name)
		{
			return create();
		}
		protected override TNode ToNode(EmptyType name, TNode value, IList<TNode> nodes)
		{
			value.SetNodes(nodes);
			return value;
		}
	}
}
