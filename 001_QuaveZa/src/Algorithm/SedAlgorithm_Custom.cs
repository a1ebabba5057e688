/*
 * Finds a shortest edit path through an edit graph by advancing the furthest point reached on each
 * diagonal, one step at a time. A graph taller than it is wide is transposed first, and a wrapper
 * swaps coordinates so the caller's path node manager still sees its own axes. Each per-diagonal
 * end node counts the horizontal and vertical moves made since its last matching run. UpdatePath
 * hands those counts to the path node manager whenever a run ends, which chains the path.
 * GetEndPath then reads the end node on the diagonal that reaches the bottom-right corner.
 */
using System.Diagnostics;

namespace QuaveZa.Algorithm
{
	public static class ReversePathNodeManagerFactory
	{
		/// <summary>
		/// Uses the manager's own reverse when it supplies one; otherwise it wraps the manager.
		/// </summary>
		public static IPathNodeManager<PathNode> Create<PathNode>(IPathNodeManager<PathNode> mgr)
		{
			var r = mgr.GetReverse();
			if (r == null)
				r = new ReversePathNodeManager<PathNode>(mgr);
			return r;
		}
	}

	class ReversePathNodeManager<PathNode>
		: IPathNodeManager<PathNode>
	{
		IPathNodeManager<PathNode> mgr;

		public ReversePathNodeManager(IPathNodeManager<PathNode> mgr)
		{
			this.mgr = mgr;
		}

		#region IPathNodeManager<PathNode> メンバ

		public PathNode Root
		{
			get { return mgr.Root; }
		}

		public PathNode GetNext(PathNode prev, int x, int y, int common)
		{
			// Swaps x and y, so a manager written for the original orientation receives its counts
			// in its own axes while the algorithm runs on the transposed graph.
			return mgr.GetNext(prev, y, x, common);
		}

		public int Compare(PathNode left, PathNode right)
		{
			return mgr.Compare(left, right);
		}

		public IPathNodeManager<PathNode> GetReverse()
		{
			// Reversing the wrapper returns the wrapped manager, so two reversals give back the
			// original.
			return mgr;
		}

		#endregion
	}

	public class SedAlgorithm_Custom<PathNode>
	{
		struct EndNode
		{
			/// <summary>
			/// Holds the furthest row reached on this diagonal plus two. The seeded 1 on diagonal 1
			/// makes the first step on diagonal 0 start at row 0.
			/// </summary>
			public int Y;

			/// <summary>
			/// Counts the horizontal and vertical moves taken since the last matching run that have
			/// not yet been handed to the path node manager.
			/// </summary>
			public int PathX;
			public int PathY;
			public PathNode PathPrev;
			public bool PathIsRoot;

			public override string ToString()
			{
				return BasicUtility.MemberToString(this);
			}

			public static EndNode GetDefault(PathNode root)
			{
				EndNode r;
				r.Y = 0;
				r.PathX = 0;
				r.PathY = 0;
				r.PathPrev = root;
				r.PathIsRoot = true;
				return r;
			}
		}

		IEditGraph graph;
		IPathNodeManager<PathNode> pathNodeManager;
		EndNode[] endNodes;
		int posBase;
		PathNode root;

		public SedAlgorithm_Custom()
		{
		}

		public PathNode Run(IEditGraph graph, IPathNodeManager<PathNode> pathNodeManager)
		{
			var w = graph.Width;
			var h = graph.Height;
			this.root = pathNodeManager.Root;

			// With an empty side, the whole edit is one run of insertions or deletions with no
			// common part.
			if (w == 0 || h == 0)
				return pathNodeManager.GetNext(root, w, h, 0);

			if (w >= h)
			{
				this.pathNodeManager = pathNodeManager;
				this.graph = graph;
				this.Run_Impl();
				return this.GetEndPath(w - h);
			}
			else
			{
				// InitEndNodes asserts width >= height, so a taller graph is run through reversed
				// views and the counts are swapped back by the wrapper.
				this.pathNodeManager = ReversePathNodeManagerFactory.Create(pathNodeManager);
				this.graph = graph.GetReverse();
				this.Run_Impl();
				return this.GetEndPath(h - w);
			}
		}
		void Run_Impl()
		{
			int w = graph.Width;
			int h = graph.Height;
			this.InitEndNodes(w, h);

			int step;
			int indexMax = w - h;

			// Step p runs the diagonals below the target from -p upward, then those above it from
			// target + p downward, then the target itself. The loop ends when the target diagonal
			// reaches row h, which is stored as h + 2.
			for (step = 0; GetEndY(indexMax) != h + 2; step++)
			{
				for (int i = -step; i < indexMax; i++)
				{
					CalcNext(i, h);
				}
				for (int i = step; i > 0; i--)
				{
					// count bounds the row so that x = y + pos stays below the width; for pos =
					// indexMax + i that bound is h - i.
					CalcNext(i + indexMax, h - i);
				}
				CalcNext(indexMax, h);
			}
		}
		void CalcNext(int pos, int count)
		{
			CalcNext(ref endNodes[pos + posBase - 1], ref endNodes[pos + posBase], ref endNodes[pos + posBase + 1], pos, count);
		}
		/// <summary>
		/// Takes whichever neighbour yields the further row. Coming from the right diagonal moves
		/// down one row (Y + 1, PathY + 1); coming from the left moves right one column (same Y,
		/// PathX + 1). On a tie, Compare decides, and a result of zero or less picks the right
		/// neighbour. For example, at the start left.Y is 0 and right.Y + 1 is 2, so diagonal 0
		/// takes the seed and lands on Y 2.
		/// </summary>
		void CalcNext(ref EndNode left, ref EndNode next, ref EndNode right, int pos, int count)
		{
			// 斜めに来るのは分かれた後にまた合流する時。
			if (left.Y < right.Y + 1 || (left.Y == right.Y + 1 && pathNodeManager.Compare(left.PathPrev, right.PathPrev) <= 0))
			{
				next = right;
				next.Y++;
				next.PathY++;
			}
			else
			{
				next = left;
				next.PathX++;
			}

			// Follows matching cells along the diagonal (x = y + pos) from row i0 until a mismatch
			// or the row bound count. i1 ends as the length of that common run.
			var i0 = next.Y - 2;
			var i1 = 0;
			for (; i1 < count - i0; i1++)
			{
				if (!graph.GetValue(i1 + pos + i0, i1 + i0))
					break;
			}
			next.Y = i0 + i1 + 2;

			if (i1 != 0)
			{
				next = UpdatePath(next, i1);
			}
		}

		// pathを同じXの先頭まで戻す。
		EndNode UpdatePath(EndNode item, int common)
		{
			// While the path still starts at the root, PathY includes one step that came from the
			// seeded start rather than from an edit, so that step is taken back.
			if (item.PathIsRoot)
				item.PathY--;
			item.PathPrev = pathNodeManager.GetNext(item.PathPrev, item.PathX, item.PathY, common);
			item.PathX = 0;
			item.PathY = 0;
			item.PathIsRoot = false;
			return item;
		}

		void InitEndNodes(int w, int h)
		{
			Debug.Assert(w >= h);

			var n = w + h + 3; // 左右と((w - h) * 2)で3をプラス。
			// The array is reused when it is large enough, but every entry is reset below.
			if (endNodes == null || endNodes.Length < n)
				endNodes = new EndNode[n];

			var v = EndNode.GetDefault(root);

			for (var i = 0; i < n; i++)
			{
				endNodes[i] = v;
			}

			// A posBase of h + 1 maps diagonal -(h + 1) to index 0, so the n entries cover
			// diagonals -(h + 1) through w + 1.
			posBase = h + 1;
			endNodes[posBase + 1].Y = 1;
		}
		EndNode GetEndNode(int n)
		{
			return endNodes[n + posBase];
		}
		int GetEndY(int n)
		{
			return GetEndNode(n).Y;
		}
		PathNode GetEndPath(int n)
		{
			var r = GetEndNode(n);
			// The pending move, even an empty one, is flushed as one last step with no common run;
			// the path node manager emits there what follows the last match.
			r = UpdatePath(r, 0); // Pathを修正。
			return r.PathPrev;
		}
	}
}
