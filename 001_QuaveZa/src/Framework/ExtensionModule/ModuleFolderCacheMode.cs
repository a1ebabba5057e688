/*
 * Flag set for cache access, where ReadWrite combines ReadOnly (1) and WriteOnly (2) into 3.
 */
using System;

namespace QuaveZa.Framework.ExtensionModule
{
	[Flags]
	public enum ModuleFolderCacheMode
	{
		None,
		ReadOnly,
		WriteOnly,
		ReadWrite = ReadOnly | WriteOnly,
	}
}
