/*
 * Maps menu commands, each named by the dotted path of normalized menu texts, to shortcut keys.
 * GetMenuShortcut collects the keys already set in a menu tree into ItemList, RemoveObsoleteItems
 * drops entries whose command is no longer in the tree, and SetMenuShortcut writes ItemList back
 * onto the menu items. ShortcutItem.Invoke walks the same dotted path to click a command.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using RekisaLib.Utility;
using Rekisa.Forms;
using System.Collections.Generic;

namespace Rekisa.Config
{
	/// <summary>
	/// メニューとショートカットキーの対応。
	/// </summary>
	public struct ShortcutItem
	{
		public class Comparer_ByCommand : IComparer<ShortcutItem>
		{
			public int Compare(ShortcutItem x, ShortcutItem y)
			{
				return x.Command.CompareTo(y.Command);
			}
		}

		// メニュー名をつないだ文字列
		// 全体メニューの場合、"File" というようにルートメニューで開始できる
		// サブメニューは、"File.Close" といった具合に、親の名前の後に「.」を
		// つないでいく。
		public string Command;
		public ShortcutKey Key;


		/// <summary>
		/// このコマンド名を呼び出す
		/// </summary>
		/// <param name="menu">コマンドを呼び出すメニュー</param>
		/// <returns>
		/// 呼び出しに成功したかどうか
		/// </returns>
		public bool Invoke(Menu menu)
		{
			return Invoke_Impl(menu, Command);
		}

		private bool Invoke_Impl(Menu menu, string cmd)
		{
			foreach(MenuItem m in menu.MenuItems)
			{
				string mname = AppUtility.NormalizeCommandName(m.Text);
				// A prefix match alone is not enough: with items "Fil" and "File", the command
				// "File.Close" starts with "Fil", but the next character is 'e', not '.', so the
				// loop moves on; after "File" comes '.', so the search recurses with "Close".
				if(cmd.StartsWith(mname))
				{
					if(cmd.Length == mname.Length)
					{
						m.PerformClick();
						return true;
					}
					else if(cmd[mname.Length] == '.')
					{
						return Invoke_Impl(m, cmd.Substring(mname.Length + 1));
					}
				}
			}
			return false;
		}
	}
	public class MenuShortcutConfig
	{
		public ShortcutItem[] ItemList;
		public MenuShortcutConfig()
		{
			ItemList = new ShortcutItem[0];
		}

		public MenuShortcutConfig Clone()
		{
			MenuShortcutConfig newObj = new MenuShortcutConfig();
			newObj.ItemList = (ShortcutItem[])ItemList.Clone();
			return newObj;
		}
		public void RemoveObsoleteItems(Menu menu)
		{
			// ItemList に含まれるが、現在の menu に含まれないコマンドを
			// リストから削除する
			ShortcutItem[] siarr = EnumMenuShortcut(menu);
			// Both lists are sorted by command, so a single merge pass finds the commands present
			// in both.
			Array.Sort(ItemList, new ShortcutItem.Comparer_ByCommand());
			Array.Sort(siarr, new ShortcutItem.Comparer_ByCommand());
			int olen = 0;
			int idx = 0;
			int oidx = 0;
			while(idx < ItemList.Length && oidx < siarr.Length)
			{
				ShortcutItem src = ItemList[idx];
				ShortcutItem menuItem = siarr[oidx];
				int cmp = src.Command.CompareTo(menuItem.Command);
				if(cmp < 0)
				{
					// 現在のメニューにはない項目なので、取り除く
					++idx;
					continue;
				}
				else if(cmp > 0)
				{
					++oidx;
					continue;
				}
				else
				{
					// Kept entries are compacted to the front of ItemList; oidx is not advanced
					// here, so several entries with the same command all survive.
					ItemList[olen] = src;
					++olen;
					++idx;
				}
			}
			// Entries left over once the menu list runs out are not copied, so they are dropped
			// along with the other unmatched ones.
			ShortcutItem[] newArr = new ShortcutItem[olen];
			Array.Copy(ItemList, 0, newArr, 0, olen);
			ItemList = newArr;

		}
		private static void EnumMenuShortcut(Menu menu, string baseName, List<ShortcutItem> list)
		{
			foreach(MenuItem m in menu.MenuItems)
			{
				// Every item, parent or leaf, is listed under its full path, depth first: "File"
				// and then "File.Close".
				string name = baseName + AppUtility.NormalizeCommandName(m.Text);
				ShortcutItem si;
				si.Key = new ShortcutKey(m.Shortcut);
				si.Command = name;
				list.Add(si);
				EnumMenuShortcut(m, name + ".", list);
			}
		}
		private static ShortcutItem[] EnumMenuShortcut(Menu menu)
		{
			List<ShortcutItem> list = new List<ShortcutItem>();
			EnumMenuShortcut(menu, "", list);
			return list.ToArray();
		}
		/// <summary>
		/// 現在の menu から ShortcutItem をとってきて、
		/// ItemList に足していく。
		/// ItemList は上書きされる形になる。
		/// </summary>
		public void GetMenuShortcut(Menu menu)
		{
			ShortcutItem[] siarr = EnumMenuShortcut(menu);

			int olen = 0; // 新しい Itemの要素数

			for(int i=0; i<siarr.Length; ++i)
			{
				ShortcutItem msi = siarr[i];
				// メニューにショートカットキーが設定されているかでのみ判定

				// 既に設定済みのものと重複しているかチェックする
				if(msi.Key.Shortcut != Shortcut.None)
				{
					bool addition = true;
					// An item is skipped when ItemList already holds its command or its key, so
					// existing bindings take precedence over the menu's own.
					for(int j=0; j<ItemList.Length; ++j)
					{
						ShortcutItem csi = ItemList[j];
						if(csi.Command.Equals(msi.Command) || csi.Key.Equals(msi.Key))
						{
							addition = false;
							break;
						}
					}
					if(addition)
					{
						// siarr is reused as scratch space, with the accepted items packed into
						// its first olen slots before they are appended.
						siarr[olen] = msi;
						++olen;
					}
				}
			}

			// ItemList に含まれないメニューのキーバインドを
			// ItemList に足していく。

			ShortcutItem[] newArr = new ShortcutItem[ItemList.Length + olen];
			Array.Copy(ItemList, 0, newArr, 0, ItemList.Length);
			Array.Copy(siarr, 0, newArr, ItemList.Length, olen);
			ItemList = newArr;
		}

		/// <summary>
		/// 現在の ItemList から menu に ShortcutItem をセットする。
		/// </summary>
		public void SetMenuShortcut(Menu menu)
		{
			SetMenuShortcut(menu, "");
		}
		private void SetMenuShortcut(Menu menu, string baseName)
		{
			foreach(MenuItem m in menu.MenuItems)
			{
				string name = baseName + AppUtility.NormalizeCommandName(m.Text);
				for(int i=0; i<ItemList.Length; ++i)
				{
					if(ItemList[i].Command.Equals(name))
					{
						Shortcut key = ItemList[i].Key.Shortcut;
						// An entry without a shortcut is applied only when its key is marked
						// IsNone; otherwise the search goes on to later entries with the same
						// command.
						if(key != Shortcut.None || ItemList[i].Key.IsNone)
						{
							m.Shortcut = key;
							break;
						}
					}
				}
				SetMenuShortcut(m, name + ".");
			}
		}

	}
}
