/*
 * Contracts for a pluggable algorithm over two lists. A factory makes a typed algorithm whose Run
 * takes two lists, an equality comparer and a LevelProvider, and returns SedResult entries.
 * Edit-graph and path-node managers can each produce a reversed counterpart through GetReverse,
 * and tree and value-tree interfaces cover node wiring.
 */
using System.Collections.Generic;

namespace QuaveZa.Algorithm
{
	public delegate int LevelProvider<T>(T item);

	public interface IDeltaAlgorithmFactory
	{
		IDeltaAlgorithm<T> Create<T>();
	}

	public interface IDeltaAlgorithm<T>
	{
		SedResult[] Run(IList<T> xList, IList<T> yList, IEqualityComparer<T> comparer, LevelProvider<T> levelOf);
	}

	public interface IEditGraph
	{
		int Width { get; }
		int Height { get; }

		bool GetValue(int x, int y);
		IEditGraph GetReverse();
	}

	public interface IPathNodeManager<PathNode>
	{
		PathNode Root { get; }

		PathNode GetNext(PathNode prev, int x, int y, int common);
		int Compare(PathNode left, PathNode right);
		IPathNodeManager<PathNode> GetReverse();
	}

	public interface ITreeNodeInit<T>
	{
		void SetNodes(IEnumerable<T> nodes);
	}

	public interface ITreeNode<T>
	{
		T[] Nodes { get; }
	}

	public interface IValueTreeSource
	{
		ValueTreeNode ToValueTree(string name);
	}

	public struct NearListFinderResult
	{
		public int Left;
		public int Right;
		public int Delta;
	}

	public enum TreeNodeBuilderMode
	{
		Add,
		Reuse,
		DoNothing,
	}
}
