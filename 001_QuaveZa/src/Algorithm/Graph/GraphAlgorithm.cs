/*
 * Graph helpers over value sets. GroupByStrongComponent merges vertices that close cycles into
 * components and returns them as linked Vertex<T[]> nodes. TopologicalSort flattens such nodes
 * into one value sequence: a node's values are taken only after all its predecessors are spent,
 * and the values of ready nodes are interleaved by the comparer. SortInStrongComponent orders the
 * members of a set by relaxing weighted arcs into numeric positions. StrongComponent, TSortVertex
 * and SortInSCVertex are the private working nodes that each method builds and then discards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using QuaveZa.Collections;

namespace QuaveZa.Algorithm.Graph
{
	/// <summary>グラフ関係の汎用的な処理を集めたクラスです。</summary>
	public static class GraphAlgorithm
	{
		#region 強連結成分分解

		/// <summary>指定した値列から弧を使ってグラフを分解します。</summary>
		/// <typeparam name="T">値の型。</typeparam>
		/// <typeparam name="TArc">弧の型。</typeparam>
		/// <param name="vertices">値の集合。null であってはならず、値に重複がないことが前提です。</param>
		/// <param name="arcs">グラフの値と弧の集合。null であってはならず、値に重複があることも許可します。</param>
		/// <param name="equals">同値比較に使用する比較子。null を指定した場合は既定の比較子が使われます。</param>
		/// <returns>成分ごとに値を分割し、トポロジカル順に整列した配列。</returns>
		public static Vertex<T[]>[] GroupByStrongComponent<T, TArc>(
			IEnumerable<T> vertices, IEnumerable<TArc> arcs, IEqualityComparer<T> equals)
			where TArc : Arc<T>
		{
			if (vertices == null) throw new ArgumentNullException("vertices");
			if (arcs == null) throw new ArgumentNullException("arcs");
			// A null comparer falls back to the default one, so the dictionary below and the
			// self-loop test use the same equality.
			if (equals == null) equals = EqualityComparer<T>.Default;

			// 成分管理コンテナの構築
			Dictionary<T, StrongComponent<T>> components
				= new Dictionary<T, StrongComponent<T>>(equals);
			foreach (T value in vertices)
			{
				// Indexer assignment means a repeated vertex replaces the earlier component
				// instead of throwing; each component starts with only its own value.
				components[value] = new StrongComponent<T>(value);
			}

			// グラフを構成
			StrongComponent<T> prevComp, nextComp;
			foreach (Arc<T> arc in arcs)
			{
				// Self-loops and arcs touching a value not in vertices are dropped; a repeated arc
				// adds a repeated entry to both lists.
				if (!equals.Equals(arc.Prev, arc.Next) && components.TryGetValue(arc.Prev, out prevComp)
					&& components.TryGetValue(arc.Next, out nextComp))
				{
					prevComp.Nexts.Add(nextComp);
					nextComp.Prevs.Add(prevComp);
				}
			}

			// 強連結成分のまとめ
			List<StrongComponent<T>> compContainer = new List<StrongComponent<T>>(components.Values);
			List<Vertex<T[]>> sortedComponents = new List<Vertex<T[]>>();
			// Each pass starts at the first component still in the container; VisitAll follows
			// links in both directions, so one pass reaches every component connected to that
			// start.
			while (0 < compContainer.Count)
			{
				// 親から1個目の訪問
				compContainer[0].VisitAll();

				// 訪問済みのものを削除
				foreach (StrongComponent<T> comp in ListAlgorithm.GetRemovesAs<StrongComponent<T>>(compContainer,
					delegate(StrongComponent<T> i)
					{
						// After a pass, every component that was reached is either VisitedAll or
						// Removed (merged into another); anything still None was not reached and
						// stays for a later pass.
						Debug.Assert(i.Status != GraphAlgorithm.StrongComponentStatus.Visited
							&& i.Status != GraphAlgorithm.StrongComponentStatus.Visiting);
						return GraphAlgorithm.StrongComponentStatus.None < i.Status;
					}))
				{
					// Removed components were merged into another one, so only the survivors
					// become output vertices.
					if (comp.Status == GraphAlgorithm.StrongComponentStatus.VisitedAll)
					{
						// Links between members of a merged component now point from the component
						// to itself; these self-entries are stripped so the output vertex has no
						// self-links.
						List<StrongComponent<T>> prevsOfComp = comp.Prevs;
						ListAlgorithm.RemovesAs<StrongComponent<T>>(prevsOfComp, delegate(StrongComponent<T> i) { return comp == i; });
						List<StrongComponent<T>> nextsOfComp = comp.Nexts;
						ListAlgorithm.RemovesAs<StrongComponent<T>>(nextsOfComp, delegate(StrongComponent<T> i) { return comp == i; });

						// 順序付きリストに追加
						sortedComponents.Add(comp.ToVertex());
					}
				}
			}

			return sortedComponents.ToArray();
		}

		/// <summary>指定した値列から弧を使ってグラフを分解します。</summary>
		/// <typeparam name="T">値の型。</typeparam>
		/// <typeparam name="TArc">弧の型。</typeparam>
		/// <param name="vertices">値の集合。ただし、値に重複がないことが前提。 null であってはならない。</param>
		/// <param name="arcs">グラフの値と弧の集合。ただし、値の重複を許可する。 null であってはならない。</param>
		/// <returns>成分ごとに値を分割し、トポロジカル順に整列した配列。</returns>
		public static Vertex<T[]>[] GroupByStrongComponent<T, TArc>(
			IEnumerable<T> vertices, IEnumerable<TArc> arcs)
			where TArc : Arc<T>
		{
			return GroupByStrongComponent(vertices, arcs, null);
		}

		/// <summary>
		/// Declared in this order so that the container filter can test None &lt; Status to mean
		/// "touched by a visit".
		/// </summary>
		private enum StrongComponentStatus
		{
			None,    // 未訪問
			Removed, // 帰りがけで自身から合流した成分
			Visiting, // 訪問中
			Visited, // 訪問済み
			VisitedAll, // 全子孫も訪問済み
		}

		/// <summary>
		/// Working node: Values gathers the original vertices merged into it, and Nexts and Prevs
		/// hold links to other working nodes, which merges rewrite in place.
		/// </summary>
		private class StrongComponent<T>
		{
			public List<T> Values = new List<T>();
			public StrongComponentStatus Status;
			public List<StrongComponent<T>> Nexts = new List<StrongComponent<T>>();
			public List<StrongComponent<T>> Prevs = new List<StrongComponent<T>>();
			/// <summary>
			/// Created up front so that neighbours can link to this component's output vertex
			/// before its own ToVertex fills it in; the components can therefore be converted in
			/// any order.
			/// </summary>
			private Vertex<T[]> vertex = new Vertex<T[]>();

			public StrongComponent(T value)
			{
				this.Values.Add(value);
			}

			/// <summary>
			/// Copies the current values and links into the pre-made vertex; each linked entry is
			/// the other component's own pre-made vertex, not a new copy.
			/// </summary>
			public Vertex<T[]> ToVertex()
			{
				vertex.Value = this.Values.ToArray();

				// 次の頂点
				vertex.Nexts = new Vertex<T[]>[this.Nexts.Count];
				for (int iNext = 0; iNext < vertex.Nexts.Length; ++iNext)
				{
					vertex.Nexts[iNext] = this.Nexts[iNext].vertex;
				}

				// 前の頂点
				vertex.Prevs = new Vertex<T[]>[this.Prevs.Count];
				for (int iPrev = 0; iPrev < vertex.Prevs.Length; ++iPrev)
				{
					vertex.Prevs[iPrev] = this.Prevs[iPrev].vertex;
				}

				return vertex;
			}

			/// <summary>
			/// Runs the cycle search from this component if it is untouched, then marks it
			/// VisitedAll before walking both link lists, so the recursion stops when it comes back
			/// here.
			/// </summary>
			public void VisitAll()
			{
				// これは処理中も訪問中も想定しない

				// 訪問済み
				if (this.Status == GraphAlgorithm.StrongComponentStatus.VisitedAll)
				{
					return;
				}

				// 処理開始
				Debug.Assert(this.Status != GraphAlgorithm.StrongComponentStatus.Visiting);
				if (this.Status == GraphAlgorithm.StrongComponentStatus.None)
				{
					this.VisitNext();
				}

				// 子孫
				// Indexed loops: a visit may relink entries of these lists (LinkReplace).
				Status = GraphAlgorithm.StrongComponentStatus.VisitedAll;
				// Walking Prevs as well as Nexts makes one pass cover components that are only
				// reachable backwards.
				for (int iNext = 0; iNext < this.Nexts.Count; ++iNext) this.Nexts[iNext].VisitAll();
				for (int iPrev = 0; iPrev < this.Prevs.Count; ++iPrev) this.Prevs[iPrev].VisitAll();
			}

			/// <summary>
			/// Depth-first search along Nexts. It returns null when no cycle closed through this
			/// component, or else the component where a cycle closed; each component on the path
			/// back to that one merges into it and returns it, until the search gets back to it and
			/// the result equals this.
			/// </summary>
			private StrongComponent<T> VisitNext()
			{
				// 訪問中なら強連結と判定して終了
				if (this.Status == GraphAlgorithm.StrongComponentStatus.Visiting) return this;

				// 訪問済みなら強連結なしと仮定して終了
				if (this.Status != GraphAlgorithm.StrongComponentStatus.None) return null;

				// 訪問開始
				this.Status = GraphAlgorithm.StrongComponentStatus.Visiting;

				// 次に連結しているコンポーネントの中から強連結成分を見つける
				// ただし先にみつけたものを優先し、以降のものは選択しない
				for (int iNext = 0; iNext < this.Nexts.Count; ++iNext)
				{
					// Count is read again each round: when a cycle closes at this component, the
					// merged members' Nexts are appended to this list, and the loop goes on to
					// search them as well.
					StrongComponent<T> newSCComponent = this.Nexts[iNext].VisitNext();
					// A result equal to this means the cycle closed here, so this component stays
					// Visiting and keeps searching its remaining links.
					if (newSCComponent != null && newSCComponent != this)
					{
						// 結合確定
						// 自分は合流を示す Removed モードにして、
						// 前と次は相互のポインタを相手を統合したものに置き換え
						// 自分のリストを相手に合流させる。

						// 前後のリンクを付け替える
						// Indexed loops: a component linked to itself relinks these lists too.
						for (int iNextIncluded = 0; iNextIncluded < this.Nexts.Count; ++iNextIncluded)
						{
							this.Nexts[iNextIncluded].LinkReplace(this, newSCComponent);
						}
						for (int iPrevIncluded = 0; iPrevIncluded < this.Prevs.Count; ++iPrevIncluded)
						{
							this.Prevs[iPrevIncluded].LinkReplace(this, newSCComponent);
						}

						// This.Nexts holds the arc that closed the cycle, so newSCComponent can
						// gain an entry pointing to itself; such self-entries are the ones
						// stripped when results are collected.
						newSCComponent.Nexts.AddRange(this.Nexts);
						newSCComponent.Prevs.AddRange(this.Prevs);
						newSCComponent.Values.AddRange(this.Values);

						// Removed makes any later VisitNext on this node return null, since its
						// status is no longer None.
						this.Status = GraphAlgorithm.StrongComponentStatus.Removed;
						return newSCComponent;
					}
				}

				// 次が強連結でないことが判明
				// いずれにしても新しく派生したコンポーネントは無い
				this.Status = GraphAlgorithm.StrongComponentStatus.Visited; // 訪問済みにして終了
				// Leaving Visiting means later searches that reach this node get null and treat it
				// as outside any open cycle.
				return null;
			}

			/// <summary>
			/// Rewrites every entry equal to src in both lists, including the duplicates that come
			/// from repeated arcs.
			/// </summary>
			private void LinkReplace(StrongComponent<T> src, StrongComponent<T> dest)
			{
				// Next を付け替える
				for (int iNext = 0; iNext < this.Nexts.Count; ++iNext)
				{
					if (this.Nexts[iNext] == src) this.Nexts[iNext] = dest;
				}

				// Prev を付け替える
				for (int iPrev = 0; iPrev < this.Prevs.Count; ++iPrev)
				{
					if (this.Prevs[iPrev] == src) this.Prevs[iPrev] = dest;
				}
			}
		}

		#endregion

		#region トポロジカルソート

		/// <summary>弧を使ってトポロジカル順に整列します。</summary>
		/// <typeparam name="T">値の型。</typeparam>
		/// <param name="vertices">GroupByStrongComponent() によって取得した要素。</param>
		/// <param name="comp">値の比較アルゴリズム。</param>
		/// <returns>順序に整列された値列。</returns>
		public static T[] TopologicalSort<T>(IList<Vertex<T[]>> vertices, IComparer<T> comp)
		{
			// 整列された頂点の列
			// なお、「両立しない順序関係」は既にソート済みのものが優先される
			List<T> sorted = new List<T>();

			// 整列可能な頂点の処理
			SortedDictionary<T, TSortVertex<T>> sortable = new SortedDictionary<T, TSortVertex<T>>(comp);

			// 作業列を作成
			List<TSortVertex<T>> verticesWork = new List<TSortVertex<T>>(vertices.Count);
			// Each input vertex gets a working copy with its own predecessor set; a vertex whose
			// Value is null or empty throws ArgumentException.
			foreach (Vertex<T[]> vertex in vertices)
			{
				verticesWork.Add(new TSortVertex<T>(vertex));
			}

			// 次の頂点がない頂点から整列を開始していく
			while (true)
			{
				// 作業列から整列した頂点を削除し、整列可能な頂点を作成
				foreach (TSortVertex<T> vertex in ListAlgorithm.GetRemovesAs<TSortVertex<T>>(verticesWork,
					delegate(TSortVertex<T> i) { return i.Prevs.Count == 0; }))
				{
					// val の最小値をもって識別キーにする
					sortable.Add(vertex.First, vertex);
				}

				// 整列可能がなくなったら終了
				if (sortable.Count == 0) break;

				// 整列可能な頂点列を整列して追加
				// 複数追加する場合に同じ所を return/continue でループしないように
				// コードが多少冗長に見えるが、先にそのためのループを抜けて、
				// コンポーネント間のリンクを修正する。
				TSortVertex<T> nextVertex;
				// Pops the smallest current value among the ready vertices, emits it and reinserts
				// that vertex under its next value, until one vertex runs out. Example: with
				// A=[1,5] and B=[3] ready, it emits 1, then 3; B is then spent, so the loop ends
				// on B and B's successors are freed, and a freed C=[4] would come out before A's
				// 5. Keys must stay distinct under comp, because SortedDictionary.Add throws on a
				// duplicate.
				while (true)
				{
					// 最小値の列を取得
					nextVertex = ListAlgorithm.PopFirst<T, TSortVertex<T>>(sortable);
					sorted.Add(nextVertex.First);

					// 値を進め、同じ識別キーになった
					// ものを再設置するか抜けるか
					if (nextVertex.NextIndex())
					{
						sortable.Add(nextVertex.First, nextVertex);
					}
					else
					{
						break;
					}
				}

				// リンクを維持するための置き換え
				foreach (TSortVertex<T> k in verticesWork)
				{
					// Only the vertex that ran out is released. Prevs is a set, so one call
					// removes it. A vertex whose predecessor is not in the input is never
					// released, and the work left over then throws.
					k.Prevs.Remove(nextVertex.Vertex);
				}
			}

			// 順序付け不能なコンポーネントがある場合は例外
			if (verticesWork.Count != 0) throw new ArgumentException("vertices");

			return sorted.ToArray();
		}

		/// <summary>
		/// Cursor over one vertex's values: First is the value at index, and Prevs is the set of
		/// predecessor vertices not yet spent.
		/// </summary>
		private class TSortVertex<T>
		{
			private int index;
			public Vertex<T[]> Vertex;
			public Dictionary<Vertex<T[]>, EmptyType> Prevs;

			public TSortVertex(Vertex<T[]> vertex)
			{
				// 取り扱いやすくするために、空列は例外
				if (vertex.Value == null || vertex.Value.Length == 0)
					throw new ArgumentException("vertex");

				this.Vertex = vertex;
				this.Prevs = new Dictionary<Vertex<T[]>, EmptyType>(vertex.Prevs.Length);
				foreach (Vertex<T[]> prev in vertex.Prevs)
				{
					// Indexer assignment collapses repeated predecessors into a single key.
					this.Prevs[prev] = EmptyType.Instance;
				}
			}

			/// <summary>現在の値を取得します。</summary>
			public T First { get { return this.Vertex.Value[this.index]; } }

			/// <summary>次の値へ進めます。値が残っていない場合は false を返します。</summary>
			public bool NextIndex()
			{
				// Once this returns false, First would index past the end, so the caller drops the
				// vertex instead of reinserting it.
				++index; return index < this.Vertex.Value.Length;
			}
		}

		#endregion

		#region 弧の長さが一番小さい値を集まる順
		/// <summary>集合を弧の長さが小さい値で集まるように並べ変えます。</summary>
		/// <remarks>
		/// <paramref name="vertices"/> の同じ値の弧に２回ずつ訪問する為、同じ値の弧は同じ重さで無ければなりません。<br />
		/// (<paramref name="vertices"/>[x], <paramref name="vertices"/>[y], weight)
		/// が存在するならば (<paramref name="vertices"/>[y], <paramref name="vertices"/>[x], weight) も存在しなければなりません。<br />
		/// 矛盾した弧が存在する場合などの動作は不定です。
		/// </remarks>
		public static void SortInStrongComponent<T>(
			T[] vertices, IEnumerable<WeightedArc<T>> arcs, IEqualityComparer<T> equals)
		{
			// A null equals gives the dictionary the default comparer; a repeated vertex makes Add
			// throw.
			Dictionary<T, SortInSCVertex<T>> vcs =
				new Dictionary<T, SortInSCVertex<T>>(equals);
			foreach (T value in vertices)
			{
				vcs.Add(value, new SortInSCVertex<T>(value));
			}

			foreach (WeightedArc<T> arc in arcs)
			{
				// Weights must lie in [0, 1]; any other weight throws before any arc is stored.
				if (arc.Weight < 0 || 1 < arc.Weight)
				{
					throw new ArgumentOutOfRangeException("arc");
				}
				SortInSCVertex<T> prev, next;
				// Each arc is stored on both ends with opposite signs, so both ends pull towards
				// Next = Prev + Weight; arcs touching values not in vertices are ignored.
				if (vcs.TryGetValue(arc.Prev, out prev) && vcs.TryGetValue(arc.Next, out next))
				{
					prev.Arcs.Add(new SortInSCArc<T>(next, arc.Weight));
					next.Arcs.Add(new SortInSCArc<T>(prev, -arc.Weight));
				}
			}

			// Every working vertex starts at position 0, the default of ValueOld.
			SortInSCVertex<T>[] work = ListAlgorithm.ToArray<SortInSCVertex<T>>(vcs.Values);

			// Runs one relaxation round fewer than the vertex count; with zero or one vertex no
			// round runs and every position stays 0.
			int limit = vertices.Length - 1;
			for (int iorder = 0; iorder < limit; ++iorder)
			{
				// Two phases per round: all new values are computed from the old ones before any
				// is committed, so the result does not depend on the order of work.
				foreach (SortInSCVertex<T> v in work)
				{
					v.UpdateValue();
				}
				foreach (SortInSCVertex<T> v in work)
				{
					v.ValueOld = v.ValueNew;
				}
			}

			// Sorts by ValueOld. Array.Sort is not stable, so equal positions, such as those of
			// vertices with no arcs, can come out in any order.
			Array.Sort(work);

			int length = work.Length;
			for (int i = 0; i < length; ++i)
			{
				vertices[i] = work[i].Vertex;
			}
		}

		/// <summary>集合を弧の長さが小さい値で集まるように並べ変えます。</summary>
		/// <remarks>
		/// <paramref name="vertices"/> の同じ値の弧に２回ずつ訪問する為、同じ値の弧は同じ重さで無ければなりません。<br />
		/// (<paramref name="vertices"/>[x], <paramref name="vertices"/>[y], weight)
		/// が存在するならば (<paramref name="vertices"/>[y], <paramref name="vertices"/>[x], weight) も存在しなければなりません。<br />
		/// 矛盾した弧が存在する場合などの動作は不定です。
		/// </remarks>
		public static void SortInStrongComponent<T>(T[] vertices, IEnumerable<WeightedArc<T>> arcs)
		{
			SortInStrongComponent(vertices, arcs, null);
		}

		private class SortInSCVertex<T> : IComparable<SortInSCVertex<T>>
		{
			public T Vertex;

			public List<SortInSCArc<T>> Arcs = new List<SortInSCArc<T>>();
			public double ValueOld;
			public double ValueNew;

			public SortInSCVertex(T vertex)
			{
				this.Vertex = vertex;
			}

			/// <summary>
			/// Moves halfway towards the average of (target position − weight) over all arcs.
			/// Example with one arc A-&gt;B of weight 1, both starting at 0: A gets 0 + (0 − 1 −
			/// 0)/1/2 = −0.5 and B gets 0 + (0 + 1 − 0)/1/2 = 0.5, so A sorts before B. With no
			/// arcs the value stays unchanged.
			/// </summary>
			public void UpdateValue()
			{
				ValueNew = ValueOld;
				foreach (SortInSCArc<T> arc in Arcs)
				{
					ValueNew += ((arc.Target.ValueOld - arc.Weight) - ValueOld) / Arcs.Count / 2.0;
				}
			}

			public int CompareTo(SortInSCVertex<T> other)
			{
				return ValueOld.CompareTo(other.ValueOld);
			}
		}

		/// <summary>
		/// Weight is the signed offset as seen from the owning vertex: +w on the copy held by Prev,
		/// −w on the copy held by Next.
		/// </summary>
		private struct SortInSCArc<T>
		{
			public SortInSCVertex<T> Target;

			public double Weight;

			public SortInSCArc(SortInSCVertex<T> target, double weight)
			{
				this.Target = target;
				this.Weight = weight;
			}
		}

		#endregion

	}
}
