/*
 * Plain graph data holders: Vertex links to its neighbours in both directions through arrays, Arc
 * holds an ordered pair of endpoints, and WeightedArc adds a double weight.
 */
namespace QuaveZa.Algorithm.Graph
{
	public class Vertex<T>
	{
		public T Value;
		public Vertex<T>[] Prevs;
		public Vertex<T>[] Nexts;
	}

	public class Arc<T>
	{
		public T Prev;
		public T Next;

		public Arc()
		{
		}

		public Arc(T prev, T next)
		{
			this.Prev = prev;
			this.Next = next;
		}

		public override string ToString()
		{
			return string.Format("{0} → {1}", this.Prev, this.Next);
		}
	}

	public class WeightedArc<T> : Arc<T>
	{
		public double Weight;

		public WeightedArc()
		{
		}

		public WeightedArc(T prev, T next, double weight)
			: base(prev, next)
		{
			this.Weight = weight;
		}
	}

}
