/*
 * IRefCount whose AddRef and ReleaseRef do nothing, shared through Instance.
 */
namespace QuaveZa {

	public class EmptyRefCount : IRefCount {
		public static IRefCount Instance = new EmptyRefCount();

		public void AddRef() {
		}
		public void ReleaseRef() {
		}
	}
}
