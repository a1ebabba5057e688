/*
 * Holds two path strings for one location, Relative and Abstract.
 */
using System;

namespace QuaveZa.IO
{
	public struct PathSetRA
	{
		public String Relative;
		public String Abstract;
	}
}
