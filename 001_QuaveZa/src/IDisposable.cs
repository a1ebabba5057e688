/*
 * Disposable helpers: a shared do-nothing instance, a wrapper that runs a delegate only on its
 * first Dispose, and CounterScope, whose Begin raises a counter and returns a handle that lowers
 * it when disposed, so nested using blocks keep Value equal to their depth.
 */
namespace QuaveZa {
	using System;

	public class Disposable_Empty : IDisposable {
		public static IDisposable Instance = new Disposable_Empty();

		private Disposable_Empty() {
		}
		public void Dispose() {
		}
	}

	public class Disposable : IDisposable {
		private MethodT method;

		public Disposable(MethodT method) {
			if (method == null) {
				throw new ArgumentNullException("method");
			}
			this.method = method;
		}
		public void Dispose() {
			if (this.method == null) {
				return;
			}
			// The field is cleared before the call, so any later Dispose, even one from inside the
			// delegate, does nothing.
			MethodT temp = this.method;
			this.method = null;
			temp();
		}
	}

	public class CounterScope {
		private int value;
		public int Value {
			get { return this.value; }
		}

		public IDisposable Begin() {
			this.value++;
			return new Disposable(
				delegate() {
					this.value--;
				}
			);
		}
		public IDisposable Begin(bool use) {
			if (!use) {
				return Disposable_Empty.Instance;
			}
			return this.Begin();
		}
	}
}
