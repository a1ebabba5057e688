/*
 * Builds patches by running one reused SedAlgorithm over the edit graph of a source and a
 * destination. The factory passes the source length and the destination list to the patch, which
 * copies the inserted elements it needs. A string overload turns both strings into character lists
 * and returns a StringPatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveZa
{
	namespace Algorithm
	{
		/// <summary>
		/// パッチを作成する実装型。
		/// </summary>
		public class PatchFactory
		{
			/// <summary>
			/// パッチ生成オブジェクトを初期化する。
			/// </summary>
			public PatchFactory()
			{
				this.sed = new SedAlgorithm();
			}

			/// <summary>
			/// src to destの差分からパッチを生成する。
			/// </summary>
			public Patch<T> Create<T>(IList<T> src, IList<T> dest)
			{
				if(src == null) throw new ArgumentNullException("src");
				if(dest == null) throw new ArgumentNullException("dest");
				// The patch copies its inserted elements during construction, so later changes to
				// dest do not affect it.
				return new Patch<T>(sed.Run(EditGraphFactory.Create(src, dest)), src.Count, dest);
			}

			/// <summary>
			/// src to destの差分からパッチを生成する。
			/// </summary>
			public StringPatch Create(string src, string dest)
			{
				if(src == null) throw new ArgumentNullException("src");
				if(dest == null) throw new ArgumentNullException("dest");
				IList<char> srcList = Collections.ListFactory.CreateByString(src);
				IList<char> destList = Collections.ListFactory.CreateByString(dest);
				// src.Length is the count that ApplyString will require from the string it
				// patches.
				return new StringPatch(sed.Run(EditGraphFactory.Create(srcList, destList)), src.Length, destList);
			}

			readonly SedAlgorithm sed;
		}
	}
}
