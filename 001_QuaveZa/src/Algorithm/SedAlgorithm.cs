/*
 * Finds a shortest edit path through an edit graph by growing, round by round, the furthest point
 * reached on each diagonal until the diagonal of the far corner reaches its end. Run settles
 * trivial sizes through SedResult and turns the graph so width is never less than height. It then
 * reads the path back from the corner diagonal, swapping axes back if it turned the graph.
 * Run_Impl keeps the graph and the diagonal table in fields, so one instance serves one Run at a
 * time; the table is reused when it is already large enough.
 */
using System.Diagnostics;

namespace QuaveZa.Algorithm
{
    /// <summary>編集グラフから最短の編集経路を求める。</summary>
    public class SedAlgorithm
    {
        /// <summary>作成する。</summary>
        public SedAlgorithm()
        {
        }



        /// <summary>編集経路を求める。</summary>
        public SedResult[] Run(IEditGraph graph)
        {
            int width = graph.Width;
            int height = graph.Height;

            // A non-null result means the sizes alone settle the answer, and the search is
            // skipped.
            SedResult[] result = SedResult.FromWidthHeight(width, height);
            if (result != null)
            {
                return result;
            }

            if (width >= height)
            {
                this.Run_Impl(graph);
                return SedResult.FromPathNode<PathNode>(this.GetPosPath(width - height), 0, -1);
            }

            // Run_Impl needs width at least height, so a taller graph is searched reversed and
            // SwapXY maps the result back.
            this.Run_Impl(graph.GetReverse());
            result = SedResult.FromPathNode<PathNode>(this.GetPosPath(height - width), 0, -1);
            SedResult.SwapXY(result);
            return result;
        }



        void Run_Impl(IEditGraph graph)
        {
            this.graph = graph;

            int width = graph.Width;
            int height = graph.Height;
            this.InitPosItems(width, height);

            int delta = width - height;
            // Stored Y is y plus 2, so the loop ends when the corner diagonal delta has reached y
            // equal to height. Each round p fills diagonals -p up to delta-1 from below, then
            // delta+p down to delta+1 from above, and delta last, since each diagonal reads
            // neighbours filled before it.
            for (int p = 0; this.GetPosValue(delta) != height + 2; p++)
            {
                for (int k = -p; k < delta; k++)
                {
                    this.CalcNext(k, height);
                }

                for (int k = p; k > 0; k--)
                {
                    // On diagonals k+delta the width bound binds before the height bound, which
                    // leaves height-k as the limit on y.
                    this.CalcNext(k + delta, height - k);
                }

                this.CalcNext(delta, height);
            }
        }

        void CalcNext(int pos, int count)
        {
            this.CalcNext(
                ref this.posItems[pos + this.posBase - 1],
                ref this.posItems[pos + this.posBase],
                ref this.posItems[pos + this.posBase + 1],
                pos,
                count);
        }

        /// <summary>
        /// Takes the better of stepping down from diagonal pos+1 (right, y+1, one PathY step) or
        /// across from pos-1 (left, same y, one PathX step), then follows matching cells along the
        /// diagonal. With the initial table, diagonal 0 compares left.Y 0 against right.Y 1, takes
        /// right and lands at stored 2, that is y 0.
        /// </summary>
        void CalcNext(ref PosItem left, ref PosItem next, ref PosItem right, int pos, int count)
        {
            if (left.Y < right.Y + 1)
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

            int y = next.Y - 2;
            int common = 0;
            // count-y is how far y can still grow before this diagonal leaves the graph.
            for (; common < count - y; common++)
            {
                if (!this.graph.GetValue(common + pos + y, common + y))
                {
                    break;
                }
            }

            next.Y = y + common + 2;

            // A match run closes the pending PathX/PathY steps into a path node carrying the run
            // length; with no match the steps keep accumulating.
            if (common != 0)
            {
                next = next.UpdatePath(common);
            }
        }

        /// <summary>
        /// Slots cover diagonals -(h+1) to w+1, with posBase mapping diagonal 0 to index h+1. Every
        /// slot starts at stored 0 (unreached), and diagonal 1 gets 1 so that diagonal 0 begins at
        /// y 0.
        /// </summary>
        void InitPosItems(int w, int h)
        {
            Debug.Assert(w >= h);

            int size = w + h + 3;
            if (this.posItems == null || this.posItems.Length < size)
            {
                this.posItems = new PosItem[size];
            }

            PosItem initial = PosItem.Default;
            for (int i = 0; i < size; i++)
            {
                this.posItems[i] = initial;
            }

            this.posBase = h + 1;
            this.posItems[this.posBase + 1].Y = 1;
        }

        PosItem GetPosItem(int n)
        {
            return this.posItems[n + this.posBase];
        }

        int GetPosValue(int n)
        {
            return this.GetPosItem(n).Y;
        }

        /// <summary>
        /// item is a copy, so flushing the pending steps into a final node with no match leaves the
        /// table unchanged; the result is the newest node, linked backward through Prev.
        /// </summary>
        PathNode GetPosPath(int n)
        {
            PosItem item = this.GetPosItem(n);
            if (item.PathX != 0 || item.PathY != 0)
            {
                item = item.UpdatePath(0);
            }

            return item.PathPrev;
        }



        class PathNode
            : PathNodeT<PathNode>
        {
        }

        /// <summary>
        /// Furthest y on one diagonal plus the path reaching it: steps not yet closed in
        /// PathX/PathY and the last closed node in PathPrev. As a struct it is copied on
        /// assignment, so CalcNext writes through ref into the array.
        /// </summary>
        struct PosItem
        {
            public int Y;
            public int PathX;
            public int PathY;
            public PathNode PathPrev;

            /// <summary>
            /// Builds a node from the pending steps and the run length, resets the counters and
            /// returns the changed copy; called on a ref, it also changes that array slot.
            /// </summary>
            public PosItem UpdatePath(int common)
            {
                var node = new PathNode();
                node.X = this.PathX;
                node.Y = this.PathY;
                node.Common = common;
                node.Prev = this.PathPrev;

                this.PathX = 0;
                this.PathY = 0;
                this.PathPrev = node;
                return this;
            }

            public override string ToString()
            {
                return BasicUtility.MemberToString(this);
            }

            public static PosItem Default
            {
                get
                {
                    PosItem item;
                    item.Y = 0;
                    item.PathX = 0;
                    item.PathY = 0;
                    item.PathPrev = null;
                    return item;
                }
            }
        }



        // SourceField

        IEditGraph graph;
        PosItem[] posItems;
        int posBase;
    }
}
