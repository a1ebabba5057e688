using System;
using System.Runtime.Remoting.Lifetime;

namespace QuaveZa.Remoting
{
	/// <summary>.net remoting に関する汎用的な処理を集めたクラスです。</summary>
	public static class RemotingUtility
	{
		/// <summary>obj を使うのに sponsor を登録します。obj が <see cref="MarshalByRefObject"/> 型でない場合は何もしません。</summary>
		/// <param name="obj">リモート オブジェクトを参照するオブジェクト。</param>
		/// <param name="sponsor">Sponsor オブジェクト。</param>
		public static void RegisterSponsor(object obj, ISponsor sponsor)
		{
			// Returns null for objects that are not MarshalByRefObject, so both methods are no-ops
			// for them.
			ILease lease = GetLease(obj);
			if (lease == null)
			{
				return;
			}
			lease.Register(sponsor);
		}

		/// <summary>obj を使うのに sponsor を登録解除します。obj が <see cref="MarshalByRefObject"/> 型でない場合は何もしません。</summary>
		/// <param name="obj">リモート オブジェクトを参照するオブジェクト。</param>
		/// <param name="sponsor">Sponsor オブジェクト。</param>
		public static void UnregisterSponsor(object obj, ISponsor sponsor)
		{
			ILease lease = GetLease(obj);
			if (lease == null)
			{
				return;
			}
			lease.Unregister(sponsor);
		}

		public static ILease GetLease(object obj)
		{
			MarshalByRefObject marshalByRefObj = obj as MarshalByRefObject;
			if (marshalByRefObj == null)
			{
				return null;
			}
			// The as cast gives null when the lifetime service is not an ILease, for example when
			// no lease is set up.
			return marshalByRefObj.GetLifetimeService() as ILease;
		}
	}
}
