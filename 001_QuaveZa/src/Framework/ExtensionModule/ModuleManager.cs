/*
 * Finds module classes, meaning classes that carry a given attribute type and have a public
 * parameterless constructor, in a single object, an assembly or a folder of assembly files, and
 * keeps a handle for each one. For a folder, ModuleFolderInfo lists the matching files. It then
 * takes each file's module list from an XML cache when the file's id still matches, loads only the
 * remaining files by reflection, and rewrites the cache. Cached entries carry no instance, so
 * their handles create the type on the first GetModule(true); entries loaded in the same call keep
 * their instance. Every added handle goes into the modules list and fires ModuleAdded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using QuaveZa.Collections;
using QuaveZa.IO;
using QuaveZa.Text;
using QuaveZa.Threading;

namespace QuaveZa.Framework.ExtensionModule
{
	public class ModuleManagerBase<TModule, TModuleInfo>
		where TModuleInfo : IEquatable<TModuleInfo>
    {
        #region *

        #region 基本クラス

        public class ExtensionModuleException : Exception
        {
            private IModuleHandle handle;

            public ExtensionModuleException(IModuleHandle handle)
            {
                this.handle = handle;
            }
            public ExtensionModuleException(IModuleHandle handle, string message)
                : base(message)
            {
                this.handle = handle;
            }
            public ExtensionModuleException(IModuleHandle handle, string message, Exception innerException)
                : base(message, innerException)
            {
                this.handle = handle;
            }
        }

        #endregion
        #region タイプ情報

        /// <summary>
        /// Module is XmlIgnore, so a cache round trip keeps only TypeName and Info; entries read
        /// back from the cache come with Module left at its default.
        /// </summary>
        public struct ModuleTypeInfo
        {
            public string TypeName;
            public TModuleInfo Info;
            [XmlIgnore]
            public TModule Module;
        }
        public class ModuleFileInfo
        {
            /// <summary>
            /// Path is not cached: it always comes from the current scan, while Id and ModuleList
            /// are what the cache stores.
            /// </summary>
            [XmlIgnore]
            public string Path;
            public ModuleFileId Id;
            public ModuleTypeInfo[] ModuleList;

            /// <summary>
            /// Parameterless constructor so XmlSerializer can create instances when the cache is
            /// read.
            /// </summary>
            public ModuleFileInfo() { }
            public ModuleFileInfo(string path, string relativePath)
            {
                Path = path;
                // The Id is built from the relative path and a FileInfo of the file, so a cache
                // entry only matches a file found at the same place under the scanned folder.
                Id = new ModuleFileId(relativePath, new FileInfo(path));
            }

            public void ApplyCache(ModuleFolderInfo cache)
            {
                // Gets null when no cached file has this name or its Id differs, which leaves this
                // file to be loaded in ReadyTypeInfo.
                ModuleList = cache.Find(Id);
            }

            public void ReadyTypeInfo(Type attributeType, FunctionT<TModule, TModuleInfo> toModuleInfo)
            {
                // A list already set by ApplyCache is kept, so files found in the cache are not
                // loaded at all.
                if (ModuleList != null) return;

                try
                {
                    // LoadFrom loads the file into the current application domain; load failures
                    // and failures of GetTypes both end in the catch below.
                    System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(Path);
                    ModuleList = GetModuleTypeInfo(asm, attributeType, toModuleInfo);
                }
                catch
                {
                    // On any failure the file contributes no modules, and this empty list is what
                    // gets written to the cache, so it is reused while the Id stays equal.
                    ModuleList = EmptyArray<ModuleTypeInfo>.Instance;
                }
            }
        }
        public class ModuleFolderInfo
        {
            private ModuleFileInfo[] files;

            public ModuleFolderInfo()
            {
                this.files = EmptyArray<ModuleFileInfo>.Instance;
            }
            public ModuleFolderInfo(ModuleFileInfo[] files)
            {
                this.files = files;
            }

            public void Init(string folderPath, string pattern, bool recursive)
            {
                // Both the pattern and the file name are lowercased, so matching ignores case:
                // "*.dll" accepts "Plugin.DLL" as "plugin.dll".
                WildCard wild = new WildCard(pattern.ToLower());

                List<ModuleFileInfo> list = new List<ModuleFileInfo>();
                // item.Abstract is the path that is later loaded; item.Relative goes into the
                // file's Id.
                foreach (PathSetRA item in IOUtility.GetFiles(folderPath, recursive))
                {
                    if (wild.IsMatch(Path.GetFileName(item.Abstract).ToLower()))
                        list.Add(new ModuleFileInfo(item.Abstract, item.Relative));
                }

                files = list.ToArray();
            }

            public ModuleFileInfo Find(string fileName)
            {
                // Linear search that returns the first file whose Id.FileName equals the name, or
                // null.
                for (int i = 0; i < Files.Length; ++i) if (Files[i].Id.FileName == fileName) return Files[i];
                return null;
            }
            public ModuleTypeInfo[] Find(ModuleFileId id)
            {
                ModuleFileInfo fi = Find(id.FileName);
                if (fi == null) return null;

                // A name match alone is not enough: the cached ModuleList is reused only when the
                // whole Id is equal.
                return fi.Id.Equals(id) ? fi.ModuleList : null;
            }

            public void ApplyCache(ModuleFolderInfo cache)
            {
                foreach (ModuleFileInfo item in files)
                {
                    item.ApplyCache(cache);
                }
            }
            public void ReadyTypeInfo(Type attributeType, FunctionT<TModule, TModuleInfo> toModuleInfo)
            {
                foreach (ModuleFileInfo item in files)
                {
                    item.ReadyTypeInfo(attributeType, toModuleInfo);
                }
            }

            public ModuleFileInfo[] Files { get { return this.files; } set { this.files = value; } }
        }

        /// <summary>
        /// Instantiates each type that carries attributeType directly (inherited attributes are
        /// ignored, since the flag is false) and has a public parameterless constructor, then
        /// records its full name and the info from toModuleInfo. A failure on one type goes to
        /// Trace.Fail and the loop moves on. GetTypes sits outside the try, so its exception
        /// reaches the caller.
        /// </summary>
        protected static ModuleTypeInfo[] GetModuleTypeInfo(System.Reflection.Assembly asm, Type attributeType, FunctionT<TModule, TModuleInfo> toModuleInfo)
        {
            List<ModuleTypeInfo> list = new List<ModuleTypeInfo>();
            foreach (Type type in asm.GetTypes())
            {
                try
                {
                    object[] attributes = type.GetCustomAttributes(attributeType, false);
                    if (attributes.Length == 0) continue;

                    System.Reflection.ConstructorInfo constructorInfo = type.GetConstructor(Type.EmptyTypes);
                    if (constructorInfo == null) continue;

				    ModuleTypeInfo mti = new ModuleTypeInfo();
				    // The cast throws if the created object is not a TModule; the catch below
				    // turns that into a Trace.Fail.
				    mti.Module = (TModule)constructorInfo.Invoke(null);
				    mti.TypeName = type.FullName;
				    mti.Info = toModuleInfo(mti.Module);
				    list.Add(mti);
                }
				catch (Exception ex)
				{
					System.Diagnostics.Trace.Fail(String.Format("モジュール情報の取得中にエラーが発生しました。\n{0}", ex.Message));
				}
            }
            return list.ToArray();
        }

        #endregion
        #region イベント引数

        public class ModuleEventArgs : EventArgs
        {
            public ModuleEventArgs(IModuleHandle handle)
            {
                this.handle = handle;
            }

            public IModuleHandle ModuleHandle { get { return handle; } }

            private IModuleHandle handle;
        }

        #endregion
        #region インタフェース

        /// <summary>
        /// GetModule(false) only returns an instance that already exists, which may be none;
        /// GetModule(true) creates it if needed. Tag is stored and returned unchanged.
        /// </summary>
        public interface IModuleHandle
        {
            TModule GetModule(bool create);
            TModuleInfo Info { get; }

            object Tag { get; set; }
        }
        #endregion

        #endregion
    }
	public class ModuleManager<TModule, TModuleInfo>
		: ModuleManagerBase<TModule, TModuleInfo>
		where TModuleInfo : IEquatable<TModuleInfo>
	{
		#region *
		#region 実装クラス

		private class ModuleHandle : IModuleHandle
		{
			#region 公開メソッド

			private ModuleHandle(ModuleManager<TModule, TModuleInfo> owner)
			{
				if (owner == null) throw new ArgumentNullException("owenr");

				this.owner = owner;
			}

			public ModuleHandle(ModuleManager<TModule, TModuleInfo> owner, TModule module)
				: this(owner)
			{
				if (module == null) throw new ArgumentNullException("module");

				this.module = module;
				// Info is computed from the instance; AddModule and AddModuleAssembly build their
				// handles this way.
				this.info = owner.ToModuleInfo(module);
			}
			public ModuleHandle(ModuleManager<TModule, TModuleInfo> owner, TModule module, TModuleInfo info)
				: this(owner)
			{
				if (module == null) throw new ArgumentNullException("module");

				this.module = module;
				this.info = info;
			}
			/// <summary>
			/// Lazy form: only the assembly path, the type name and the expected info are kept
			/// until GetModule(true) is called.
			/// </summary>
			public ModuleHandle(ModuleManager<TModule, TModuleInfo> owner, string assemblyName, string typeName, TModuleInfo info)
				: this(owner)
			{
				this.assemblyName = assemblyName;
				this.typeName = typeName;
				this.info = info;
			}

			public TModule GetModule(bool create)
			{
				// Fast path without the lock; the check is repeated inside the lock, so only one
				// thread creates the instance.
				if (module != null || !create) return module;

				lock (lockObject)
				{
					if (module == null)
					{
						try
						{
							TModule loadModule = (TModule)System.AppDomain.CurrentDomain.CreateInstanceFromAndUnwrap(assemblyName, typeName);
							TModuleInfo loadInfo = owner.ToModuleInfo(loadModule);
							// The new instance must report the same info that was cached.
							// Otherwise the load counts as failed, module stays unset, and the
							// next GetModule(true) tries again.
							if (!info.Equals(loadInfo))
								throw new Exception("モジュール情報が一致しません。");

							module = loadModule;
						}
						catch (Exception ex)
						{
							// Every failure, including an info mismatch, reaches the caller
							// wrapped together with this handle.
							throw new ExtensionModuleException(this, "モジュール読み込み中にエラーが発生しました。", ex);
						}
					}
					return module;
				}
			}
			public TModuleInfo Info
			{
				get { return info; }
			}
			public object Tag
			{
				get { return this.tag; }
				set { this.tag = value; }
			}
			#endregion

			#region 非公開

			private ModuleManager<TModule, TModuleInfo> owner;

			private TModule module;
			private TModuleInfo info;
			private object tag;
			private string assemblyName;
			private string typeName;

			private object lockObject = new object();

			#endregion
		}

		#endregion
        #endregion
        #region #公開

        /// <summary>
        /// attributeType marks module classes. toModuleInfo maps an instance to its info and is
        /// always called through ToModuleInfo.
        /// </summary>
        public ModuleManager(Type attributeType, FunctionT<TModule, TModuleInfo> toModuleInfo)
		{
			if (attributeType == null) throw new ArgumentNullException("attributeType");
			if (toModuleInfo == null) throw new ArgumentNullException("toModuleInfo");

			this.attributeType = attributeType;
			this.toModuleInfo = toModuleInfo;
		}

		public void AddModule(TModule module)
		{
			if (module == null) throw new ArgumentNullException("module");

			// There is no duplicate check: adding the same module twice gives two handles.
			AddModuleHandle(new ModuleHandle(this, module));
		}

		public void AddModuleAssembly(System.Reflection.Assembly assembly)
		{
			if (assembly == null) throw new ArgumentNullException("assembly");

			// Each type is instantiated here, and its info is computed twice: once in
			// GetModuleTypeInfo and once more when AddModule builds the handle.
			foreach (ModuleTypeInfo item in GetModuleTypeInfo(assembly, attributeType, ToModuleInfo))
			{
				AddModule(item.Module);
			}
		}
		public void AddModuleFolder(string folderPath, string pattern, bool recursive, ModuleFolderCacheMode cacheMode)
		{
			string cacheFileName = GetModuleCacheFileName();
			// The cache file lives in a ".module_cache" subfolder of the scanned folder, with a
			// name per attribute type, so different attribute types keep separate caches.
			string cacheFolderPath = (string)new PathOp(folderPath)[".module_cache"][cacheFileName];

			// タイプ情報取得
			ModuleFolderInfo nowInfo = new ModuleFolderInfo();
			// The folder scan runs before the lock; only the cache read, the loading and the cache
			// write are serialized.
			nowInfo.Init(folderPath, pattern, recursive);

			string mutexName = "QuaveZa_ModuleManager_{0}_{1}";
			// The lock name comes from the cache path's hash and the cache file name, so callers
			// on the same cache file wait for each other.
			mutexName = String.Format(mutexName, cacheFolderPath.GetHashCode(), cacheFileName);
			using (ThreadUtility.MutexLockScope(mutexName))
			{
				// ReadOnly and WriteOnly are tested as separate bits; a mode with both first reads
				// the cache and then writes it.
				if ((cacheMode & ModuleFolderCacheMode.ReadOnly) != 0)
				{
					ModuleFolderInfo cacheInfo = null;
					IOUtility.LoadFrom(cacheFolderPath, ref cacheInfo);
					// Without a cache object every file is loaded in ReadyTypeInfo.
					if (cacheInfo != null) nowInfo.ApplyCache(cacheInfo);
				}

				nowInfo.ReadyTypeInfo(attributeType, ToModuleInfo);

				if ((cacheMode & ModuleFolderCacheMode.WriteOnly) != 0)
				{
					IOUtility.SetExistDirectory(Path.GetDirectoryName(cacheFolderPath));
					// The saved cache holds only the current scan, so entries for files that are
					// gone drop out.
					IOUtility.SaveTo(nowInfo, cacheFolderPath);
				}
			}

			// Handles are added after the lock is released, in file order and then in type order
			// within each file.
			foreach (ModuleFileInfo fileInfo in nowInfo.Files)
			{
				foreach (ModuleTypeInfo moduleInfo in fileInfo.ModuleList)
				{
					ModuleHandle handle;
					// Cache entries have no instance and get a lazy handle keyed by the file path;
					// entries loaded in this call reuse the instance already created.
					if (moduleInfo.Module == null)
						handle = new ModuleHandle(this, fileInfo.Path, moduleInfo.TypeName, moduleInfo.Info);
					else
						handle = new ModuleHandle(this, moduleInfo.Module, moduleInfo.Info);

					AddModuleHandle(handle);
				}
			}
		}
		/// <summary>
		/// The user folder is added first, then the application's common folder. Both are searched
		/// recursively for "*.dll" with the cache read and written, and a missing folder is
		/// skipped.
		/// </summary>
		public void AddDefaultModules()
		{
			PathOp path;

			path = PathOp.UserDirectory["modules"];
			// ユーザーフォルダ
			if (Directory.Exists((string)path))
			{
				AddModuleFolder((string)path, "*.dll", true, ModuleFolderCacheMode.ReadWrite);
			}

			path = PathOp.ApplicationDirectory["common"]["modules"];
			// アセンブリフォルダ共通
			if (Directory.Exists((string)path))
			{
				AddModuleFolder((string)path, "*.dll", true, ModuleFolderCacheMode.ReadWrite);
			}
		}

		/// <summary>
		/// Callers get the list through ReadOnlyListFactory instead of the modules list itself.
		/// </summary>
		public IList<IModuleHandle> Modules { get { return ReadOnlyListFactory.Create(modules); } }

		public event ValueEventHandler<IModuleHandle> ModuleAdded
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { dj += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { dj -= value; }
		}

		#endregion

		#region 非公開

		/// <summary>
		/// The event fires on the calling thread after the handle is already in the list, so
		/// handlers can see it in Modules.
		/// </summary>
		private void AddModuleHandle(IModuleHandle handle)
		{
			modules.Add(handle);

			if (dj != null) dj(this, new ValueEventArgs<IModuleHandle>(handle));
		}

		/// <summary>
		/// Example: an attribute type named "PluginAttribute" gives "Plugin.&lt;n&gt;.xml", where
		/// &lt;n&gt; is the unsigned hash code of the string "ModuleFolderInfo". A name that does
		/// not end in "Attribute" is used whole.
		/// </summary>
		private string GetModuleCacheFileName()
		{
			string typeName = attributeType.Name;
			string endString = "Attribute";
			if (typeName.EndsWith(endString))
				typeName = typeName.Substring(0, typeName.Length - endString.Length);

			return String.Format("{0}.{1}.xml", typeName, (uint)typeof(ModuleFolderInfo).Name.GetHashCode());
		}

		#endregion

		/// <summary>
		/// A null info is rejected with an exception, so handles built through this method never
		/// hold a null info.
		/// </summary>
		public TModuleInfo ToModuleInfo(TModule module)
		{
			TModuleInfo rv = toModuleInfo(module);
			if (rv == null) throw new Exception();
			return rv;
		}

		private readonly Type attributeType;
		private readonly FunctionT<TModule, TModuleInfo> toModuleInfo;
		private readonly List<IModuleHandle> modules = new List<IModuleHandle>();
		private ValueEventHandler<IModuleHandle> dj;
	}
}
