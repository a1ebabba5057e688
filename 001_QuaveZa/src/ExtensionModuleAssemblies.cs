/*
 * Holds the process-wide set of assemblies that the extension mechanism loads modules from. Set
 * may succeed only once, and only before the first Get. Get stores an empty array when nothing was
 * set, after which Set throws. LoadDefaultModules gives each assembly to a ModuleManager in order,
 * then asks it to add its default modules.
 */
using System;
using System.Reflection;

namespace QuaveZa
{
	namespace Framework.ExtensionModule
	{
		/// <summary>
		/// 拡張機構で使用するアセンブリたち。
		/// </summary>
		public static class ExtensionModuleAssemblies
		{
			/// <summary>
			/// 使用するアセンブリを設定する。
			/// </summary>
			public static void Set(params Assembly[] value)
			{
				if(value == null) throw new ArgumentNullException("value");
				// Also throws when Get ran first, because Get fills the field with an empty array.
				if(assemblies != null) throw new InvalidOperationException();
				assemblies=value;
			}

			/// <summary>
			/// ロード対象となるアセンブリを取得する。
			/// </summary>
			public static Assembly[] Get()
			{
				if(assemblies == null)
				{
					// The empty array is stored, not just returned, which locks out any later Set.
					assemblies = new Assembly[]{};
				}
				return assemblies;
			}

			/// <summary>
			/// <see cref="ModuleManager"/>に規定の方法で、モジュールのアセンブリを登録し、
			/// 適当なタイミングで、登録されたアセンブリが保有するモジュールをロードする。
			/// </summary>
			/// <typeparam name="TModule"></typeparam>
			/// <typeparam name="TModuleInfo"></typeparam>
			/// <param name="modules"></param>
			public static void LoadDefaultModules<TModule, TModuleInfo>(ModuleManager<TModule, TModuleInfo> modules)
				where TModuleInfo : IEquatable<TModuleInfo>
			{
				// Every assembly is registered before AddDefaultModules runs.
				foreach(var asmbly in ExtensionModuleAssemblies.Get())
				{
					modules.AddModuleAssembly(asmbly);
				}
				modules.AddDefaultModules();
			}

			static Assembly[] assemblies;
		}
	}
}
