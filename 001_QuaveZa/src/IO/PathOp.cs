/*
 * Immutable wrapper around a path string that derives related paths through System.IO.Path and
 * lists directory contents through Directory. Navigation members return new PathOp values without
 * touching the file system. Files, GetFiles and Directories query the disk only when they are
 * enumerated. Equality and hashing both use PathUtility.Normalize of the stored text, so two
 * spellings that normalize alike compare equal and hash alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace QuaveZa.IO
{
	public struct PathOp : IEquatable<PathOp>
	{
		public static PathOp MainModule
		{
			get { return new PathOp(System.Reflection.Assembly.GetEntryAssembly().Location); }
		}
		public static PathOp ApplicationDirectory
		{
			get { return new PathOp(AppDomain.CurrentDomain.BaseDirectory); }
		}
		public static PathOp UserDirectory
		{
			get
			{
				PathOp p = ApplicationDirectory;
				// Builds the application directory plus "users" plus the current user name;
				// nothing is created on disk.
				return p["users"][Environment.UserName];
			}
		}

		/// <summary>
		/// A null value falls back to defaultValue, for example Create(null, "x") gives "x". The
		/// default is required even when value is given.
		/// </summary>
		public static PathOp Create(string value, string defaultValue)
		{
			if (defaultValue == null) { throw new ArgumentNullException("defaultValue"); }
			if (value == null) { value = defaultValue; }
			return new PathOp(value);
		}

		readonly string value;

		public PathOp(string value)
		{
			if (value == null) { throw new ArgumentNullException("value"); }
			this.value = value;
		}
		public PathOp(Environment.SpecialFolder folder)
		{
			this.value = Environment.GetFolderPath(folder);
		}

		public string Value
		{
			get { return this.value; }
		}
		public string NormalizedValue
		{
			get { return PathUtility.Normalize(this.value); }
		}
		public PathOp Parent
		{
			// Path.GetDirectoryName returns null for a root path, and the constructor turns that
			// into ArgumentNullException.
			get { return new PathOp(Path.GetDirectoryName(this.value)); }
		}
		/// <summary>
		/// Applies Parent depth times: Up(0) returns this unchanged, and Up(2) on "a/b/c" gives
		/// "a". Climbing past the root throws through Parent.
		/// </summary>
		public PathOp Up(int depth)
		{
			if (depth < 0) { throw new ArgumentOutOfRangeException("depth"); }
			PathOp p = this;
			for (int i = 0; i < depth; i++)
			{
				p = p.Parent;
			}
			return p;
		}
		public PathOp Root
		{
			get { return new PathOp(Path.GetPathRoot(this.value)); }
		}
		public string Name
		{
			get { return Path.GetFileName(this.value); }
		}
		public string NameWithoutExtension
		{
			// Strips the extension from Name, so "dir/file.txt" gives "file".
			get { return Path.GetFileNameWithoutExtension(this.Name); }
		}
		public string Extension
		{
			get { return Path.GetExtension(this.value); }
		}
		public PathOp this[string name]
		{
			// Path.Combine returns name alone when name is rooted, so an absolute name replaces
			// this path.
			get { return new PathOp(Path.Combine(this.value, name)); }
		}
		public PathOp this[DateTime time]
		{
			// The time becomes a child name through PathUtility.ToFileName.
			get { return this[PathUtility.ToFileName(time)]; }
		}
		public IEnumerable<PathOp> Files
		{
			get
			{
				// Directory.GetFiles runs on the first MoveNext, not at the property read, and
				// each new enumeration queries the disk again.
				foreach (string item in Directory.GetFiles(this.value))
				{
					yield return new PathOp(item);
				}
			}
		}
		public IEnumerable<PathOp> GetFiles(string searchPattern)
		{
			foreach (string item in Directory.GetFiles(this.value, searchPattern))
			{
				yield return new PathOp(item);
			}
		}
		public IEnumerable<PathOp> GetFiles(string searchPattern, SearchOption searchOption)
		{
			foreach (string item in Directory.GetFiles(this.value, searchPattern, searchOption))
			{
				yield return new PathOp(item);
			}
		}
		public IEnumerable<PathOp> Directories
		{
			get
			{
				foreach (string item in Directory.GetDirectories(this.value))
				{
					yield return new PathOp(item);
				}
			}
		}

		public static implicit operator string(PathOp value)
		{
			return value.value;
		}
		public static bool operator ==(PathOp l, PathOp r)
		{
			return l.Equals(r);
		}
		public static bool operator !=(PathOp l, PathOp r)
		{
			return !(l == r);
		}
		public bool Equals(PathOp value)
		{
			// Both sides are normalized on every call.
			return (this.NormalizedValue == value.NormalizedValue);
		}
		public override bool Equals(object other)
		{
			// "as PathOp?" yields null for null or for any other type, and unboxes a boxed PathOp.
			PathOp? p = other as PathOp?;
			if (p == null) { return false; }
			return this.Equals(p.Value);
		}
		public override int GetHashCode()
		{
			// The hash comes from the same normalized text as Equals, so equal values hash alike.
			return this.NormalizedValue.GetHashCode();
		}
		public override string ToString()
		{
			return this.value;
		}
	}
}
