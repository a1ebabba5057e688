/*
 * Computes an edit script between two lists level by level. Run takes the highest level either
 * list reports and builds data sets at that level. When the data sets hand back the input lists,
 * the plain SedAlgorithm runs directly; otherwise SedAlgorithm_Custom is driven through
 * PathNodeManager, which extends candidate paths in GetNext and ranks them in Compare. Stretches
 * outside enabled ranges are handed to a lazily made sub-manager at a lower level. The resulting
 * PathNode chain, linked backward through Prev and tagged with levels, becomes SedResult values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using QuaveZa.Collections;

namespace QuaveZa.Algorithm
{
    /// <summary>
    /// DeltaAlgorithm_Quality による差分比較を行います。
    /// </summary>
    public class DeltaAlgorithm_Quality<T>: DeltaAlgorithm_Base<T>, IDeltaAlgorithm<T>
    {
        /// <summary>
        /// Reused across Run calls; each manager Run overwrites its level and data sets.
        /// </summary>
        private PathNodeManager manager;
        private IEqualityComparer<T> comparer;
        public DeltaAlgorithm_Quality()
        {
            manager = new PathNodeManager(this);
        }

        public SedResult[] Run(IList<T> xList, IList<T> yList, IEqualityComparer<T> comparer, LevelProvider<T> levelOf)
        {
            // Both are stored on the instance before the manager starts, because the manager reads
            // owner.comparer.
            LevelOf = levelOf;
            this.comparer = comparer;
            PathNode path = manager.Run(PathNode.Root, xList, yList);
            return SedResult.FromPathNode(path);
        }

        private class PathNode : PathNodeT<PathNode>
        {
            public int Level;
            /// <summary>
            /// Chain start for Run; its level int.MaxValue sits above any real level, so the assert
            /// in the second Run holds on the first call, and lists reporting int.MaxValue are
            /// rejected.
            /// </summary>
            public static PathNode root = new PathNode(null, 0, 0, 0, int.MaxValue);
            public static PathNode Root
            {
                get { return root; }
            }
            private PathNode(PathNode prev, int x, int y, int common, int level)
            {
                Prev = prev;
                X = x;
                Y = y;
                Common = common;
                Level = level;
            }
            public static PathNode Create(PathNode prev, int x, int y, int common, int level)
            {
                return new PathNode(prev, x, y, common, level);
            }
        }
        private class PathNodeManager : IPathNodeManager<EndNode>
        {
            private DeltaAlgorithm_Quality<T> owner;
            private SedAlgorithm_Custom<EndNode> algorithm_custom = new SedAlgorithm_Custom<EndNode>();
            private SedAlgorithm algorithm_light = new SedAlgorithm();
            private DataSet xData, yData;
            private int level;
            private EndNode root;
            private PathNodeManager subManager;
            
            public PathNodeManager(DeltaAlgorithm_Quality<T> owner)
            {
                this.owner = owner;
            }
            public PathNode Run(PathNode prev, IList<T> xList, IList<T> yList)
            {
                int level = Math.Max(owner.GetMaxLevel(xList), owner.GetMaxLevel(yList));
                if (level == int.MaxValue)
                {
                    throw new Exception("レベル int.MaxValue は内部処理用に予約されています。");
                }
                return Run(prev, xList, yList, level);
            }
            public PathNode Run(PathNode prev, IList<T> xList, IList<T> yList, int level)
            {
                Debug.Assert(prev.Level > level);
                // int.MinValue means no level is left to split on, so the whole stretch becomes
                // one node with X = xList.Count, Y = yList.Count and Common 0, reported as
                // unmatched without comparing items.
                if (level == int.MinValue)
                {
                    return PathNode.Create(prev, xList.Count, yList.Count, 0, level);
                }
                // These fields are replaced on every call, so nested stretches go to subManager
                // instead of re-entering this instance.
                this.level = level;
                xData = owner.CreateDataSet(xList, level);
                yData = owner.CreateDataSet(yList, level);
                root.Path = prev;
                root.X = DataPosition.GetFirst(xData.RangeList);
                root.Y = DataPosition.GetFirst(yData.RangeList);

                // Reference equality: the data sets left both lists as they are, so the plain
                // algorithm can work on them directly.
                if (xData.CurrentList == xList && yData.CurrentList == yList)
                {
                    var result = algorithm_light.Run(EditGraphFactory.Create(xList, yList, owner.comparer));
                    if (result.Length == 0) return prev;
                    // Each result's X/Y goes on the node after its common run, e.g. results
                    // (Common 2, X 1, Y 0) and (Common 3, X 0, Y 2) give nodes (0,0,2), (1,0,3),
                    // (0,2,0).
                    prev = PathNode.Create(prev, 0, 0, result[0].Common, level);
                    for (int i = 1; i < result.Length; i++)
                    {
                        prev = PathNode.Create(prev, result[i - 1].X, result[i - 1].Y, result[i].Common, level);
                    }
                    return PathNode.Create(prev, result[result.Length - 1].X, result[result.Length - 1].Y, 0, level);
                    
                }
                else
                {
                    root.Path = prev;
                    root.X = DataPosition.GetFirst(xData.RangeList);
                    root.Y = DataPosition.GetFirst(yData.RangeList);
                    // The custom algorithm calls back into GetNext and Compare; the Path of the
                    // end node it returns is the chain.
                    return algorithm_custom.Run(EditGraphFactory.Create(xData.CurrentList, yData.CurrentList, owner.comparer), this).Path;
                }
            }
            #region IPathNodeManager<EndNode> メンバ

            public EndNode Root
            {
                get { return root; }
            }

            /// <summary>
            /// prev is a struct copy, so the moved positions and longer Path live only in the
            /// returned value.
            /// </summary>
            public EndNode GetNext(EndNode prev, int x, int y, int common)
            {
                // The step reaches past the enabled part of a range. Instead of a node at this
                // level, the stretch is diffed at the lower level that MoveToDeltaEnd reports
                // through subLevel.
                if(prev.X.Range.EnableLength <= x || prev.Y.Range.EnableLength <= y)
                {
                    int subLevel = int.MinValue;
                    prev.X.MoveToDeltaEnd(xData, ref x, ref subLevel);
                    prev.Y.MoveToDeltaEnd(yData, ref y, ref subLevel);
                    if (subManager == null)
                    {
                        subManager = new PathNodeManager(owner);
                    }
                    // The sub-manager is made once and reused, because a Run on this instance
                    // would overwrite xData, yData and level.
                    prev.Path = subManager.Run(prev.Path, xData.OriginalList.Subset(prev.X.NBase - x, x), yData.OriginalList.Subset(prev.Y.NBase - y, y), subLevel);
                }
                else
                {
                    prev.Path = PathNode.Create(prev.Path, x, y, 0, level);
                    prev.X.MoveInEnable(x);
                    prev.Y.MoveInEnable(y);
                }
                // Spends common across range borders. E.g. enabled X 3, Y 5, common 7: a common 3
                // node, then X's disabled part becomes a deletion node and X moves to its next
                // enabled range, leaving 4 to spend.
                while(true)
                {
                    int min = Math.Min(prev.X.Range.EnableLength, prev.Y.Range.EnableLength);
                    if (min > common) break;
                    prev.Path = PathNode.Create(prev.Path, 0, 0, min, level);
                    prev.X.MoveInEnable(min);
                    prev.Y.MoveInEnable(min);
                    common -= min;
                    // Both enabled parts ended together, so their disabled parts are diffed
                    // against each other at the lower of the two disable levels.
                    if(prev.X.Range.EnableLength == prev.Y.Range.EnableLength)
                    {
                        if (subManager == null)
                        {
                            subManager = new PathNodeManager(owner);
                        }
                        prev.Path = subManager.Run(prev.Path, xData.OriginalList.Subset(prev.X.NBase, prev.X.Range.DisableLength), yData.OriginalList.Subset(prev.Y.NBase, prev.Y.Range.DisableLength), Math.Min(prev.X.Range.DisableLevelMax, prev.Y.Range.DisableLevelMax));
                        prev.X.MoveToEnable(xData.RangeList);
                        prev.Y.MoveToEnable(yData.RangeList);
                    }
                    else if(prev.X.Range.EnableLength < prev.Y.Range.EnableLength)
                    {
                        // Only X ran out, so its disabled items are recorded as unmatched on the X
                        // side.
                        prev.Path = PathNode.Create(prev.Path, prev.X.Range.DisableLength, 0, 0, level);
                        prev.X.MoveToEnable(xData.RangeList);
                    }
                    else
                    {
                        prev.Path = PathNode.Create(prev.Path, 0, prev.Y.Range.DisableLength, 0, level);
                        prev.Y.MoveToEnable(yData.RangeList);
                    }
                }
                // Whatever common is left fits inside both enabled ranges; it may be 0.
                prev.Path = PathNode.Create(prev.Path, 0, 0, common, level);
                prev.X.MoveInEnable(common);
                prev.Y.MoveInEnable(common);
                return prev;
            }
            /// <summary>
            /// 第2引数が比較して大きければ負数を返します。
            /// </summary>
            public int Compare(EndNode left, EndNode right)
            {
                Debug.Assert(this.level != int.MinValue);
                // Compares below this manager's level. Left and right each report the highest
                // level under the limit where their tails have common runs, and the limit is
                // lowered until both agree. Their values are then compared, and on a tie the
                // search moves one level lower. It returns 0 once no level is left.
                int level = this.level;
                do
                {
                    level--;
                    double leftValue, rightValue;
                    int lastLevel = level;
                    rightValue = GetPriorityValue(right.Path, ref level);
                    do
                    {
                        if (level == int.MinValue)
                        {
                            return 0;
                        }
                        leftValue = GetPriorityValue(left.Path, ref level);
                        if (lastLevel == level) break;
                        if (level == int.MinValue)
                        {
                            return 0;
                        }
                        lastLevel = level;
                        rightValue = GetPriorityValue(right.Path, ref level);
                    } while (lastLevel != level);
                    // A larger share of common items ranks higher.
                    int temp = leftValue.CompareTo(rightValue);
                    if (temp != 0) return temp;
                } while (this.level != int.MinValue);
                return 0;
            }
            /// <summary>
            /// Walks back from node while Levels stay below this manager's level. Among nodes with
            /// nonzero Common, it keeps the highest level not above maxLevel and sums Common and X
            /// + Y over nodes at that level. E.g. Common 6 with X + Y 2 gives 6 / 8 = 0.75.
            /// maxLevel is set to the chosen level, or int.MinValue if none.
            /// </summary>
            public double GetPriorityValue(PathNode node, ref int maxLevel)
            {
                int common = 0;
                int disparity = 0;
                int lastLevel = int.MinValue;
                for (; node.Level < level; node = node.Prev)
                {
                    if (node.Common != 0)
                    {
                        if (lastLevel == node.Level)
                        {
                            common += node.Common;
                            disparity += node.X + node.Y;
                        }
                        else if (lastLevel <= node.Level && node.Level <= maxLevel)
                        {
                            lastLevel = node.Level;
                            common = node.Common;
                            disparity = node.X + node.Y;
                        }
                    }
                }
                Debug.Assert(maxLevel >= lastLevel);
                maxLevel = lastLevel;
                // No qualifying node gives the neutral 0.5.
                if (disparity == 0 && common == 0) return 0.5;
                return (double)common / (disparity + common);
            }
            public IPathNodeManager<EndNode> GetReverse()
            {
                return null;
            }

            #endregion

        }
        /// <summary>
        /// A candidate path end: the chain so far and the current position in each data set.
        /// </summary>
        private struct EndNode
        {
            public PathNode Path;
            public DataPosition X;
            public DataPosition Y;
        }
    }
    /// <summary>
    /// Base for backward-linked chain nodes: X and Y count unmatched items and Common counts
    /// matched items.
    /// </summary>
    public class PathNodeT<T> where T: PathNodeT<T>
    {
        public int X;
        public int Y;
        public int Common;
        [ValueMember(false)]
        public T Prev;

        public override string ToString()
        {
            return BasicUtility.MemberToString(this);
        }
    }
    /// <summary>
    /// <see cref="DeltaAlgorithm_Quality{T}"/> のファクトリクラスです。
    /// </summary>
    public class DeltaAlgorithmFactory_Quality : IDeltaAlgorithmFactory
    {
        #region IDeltaAlgorithmFactory メンバ

        /// <summary>
        /// Each call returns a new algorithm instance with its own manager state.
        /// </summary>
        public IDeltaAlgorithm<T> Create<T>()
        {
            return new DeltaAlgorithm_Quality<T>();
        }

        #endregion
    }
}
