/*
 * Pull-queue contract with count requests, an end request, a three-state Pop and a PopEnabled
 * readiness event.
 */
using System;

namespace QuaveZa.Threading.WorkFlowComponents
{
	public interface IAsyncQueue
	{
		void Query(int count);
		void QueryEnd();
	}

	public interface IAsyncQueue<T> : IAsyncQueue
	{
		bool? Pop(out T value);

		event EventHandler PopEnabled;
	}
}
