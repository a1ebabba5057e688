/*
 * Keeps the list of input filters, each a titled sequence of regex replacements, and records which
 * one is active for input and which for comparison. SetMenu fills two menus with one radio item
 * per filter and must run before any click arrives, because the handlers re-check items through
 * the collections it stores. Choosing an item stores its normalized text as the active id, and the
 * InputFilter and CompareFilter properties resolve that id back to a filter object. Changing the
 * compare filter, or closing the editor dialog, is announced through events.
 */
using System;
using System.Windows.Forms;
using RekisaLib.Text;
using RekisaLib.Utility;
using Rekisa.Forms;

namespace Rekisa.Config
{
	/// <summary>
	/// 入力時に文字列を加工するためのフィルタ。
	/// </summary>
	public class InputFilterConfig
	{
		public InputFilterConfig()
		{
			// The first entry has no replacements at all; each other entry applies its regexes in
			// the listed order.
			FilterList = new InputFilter[]
			{
				new InputFilter("なし", new ReplaceRegex[]{}),
				new InputFilter("行末の空白を削除",
							new ReplaceRegex[]{
								new ReplaceRegex("[ \\t]$", "")}),
				new InputFilter("タブと空白を削除", 
							new ReplaceRegex[]{new ReplaceRegex("[ \\t]*", "")}),
				new InputFilter("C++コメントを削除", new ReplaceRegex[]{
							new ReplaceRegex("//.*$", ""),
							new ReplaceRegex("[ \\t]$", ""),
				}),
				new InputFilter("XML", new ReplaceRegex[]{
							new ReplaceRegex("^[\\t ]+", ""),
							new ReplaceRegex("\\r", ""),
							new ReplaceRegex("\\n", ""),
							new ReplaceRegex("(<[^/][^>]*>)(<[^/][^>]*>)", "\\1\\n\\2"),
							new ReplaceRegex("(<[^/][^>]*>)(<[^/][^>]*>)", "\\1\\n\\2"),
							new ReplaceRegex("(</[^>]*>)(</[^>]*>)", "\\1\\n\\2"),
							new ReplaceRegex("(</[^>]*>)(</[^>]*>)", "\\1\\n\\2"),
							new ReplaceRegex("(</[^>]*>)(<[^/][^>]*>)", "\\1\\n\\2"),
							new ReplaceRegex("(<[^/][^>]*>)[^<\\n]*(</[^>]*>)", "\\t\\0"),
				})
			};
			// With both ids null, both properties return InputFilter.Empty until a menu choice is
			// made.
			InputFilterId = null;
			CompareFilterId = null;
		}
		public InputFilter	InputFilter
		{
			get
			{
				// An id that matches no filter's Id also falls back to InputFilter.Empty.
				if(InputFilterId != null)
				{
					foreach(InputFilter f in FilterList)
					{
						if(f.Id.Equals(InputFilterId)) return f;
					}
				}
				return InputFilter.Empty;
			}
		}
		public InputFilter CompareFilter
		{
			get
			{
				if(CompareFilterId != null)
				{
					foreach(InputFilter f in FilterList)
					{
						if(f.Id.Equals(CompareFilterId)) return f;
					}
				}
				return InputFilter.Empty;
			}
		}

		public string	InputFilterId;
		public string	CompareFilterId;
		public InputFilter[]	FilterList;

		/// <summary>
		/// フィルタリストに変更があった場合に呼ばれるもの
		/// </summary>
		public event EventHandler FilterListModified;
		/// <summary>
		/// 比較フィルタに変更があった場合に呼ばれるもの
		/// </summary>
		public event EventHandler CompareFilterModified;

		private System.Windows.Forms.Menu.MenuItemCollection inputFilterMenus;
		private System.Windows.Forms.Menu.MenuItemCollection compareFilterMenus;

		/// <summary>
		/// メニューに反映する
		/// 現在の設定値にも反映する
		/// </summary>
		public void SetMenu(
				System.Windows.Forms.Menu.MenuItemCollection inputFilterMenus,
				System.Windows.Forms.Menu.MenuItemCollection compareFilterMenus)
		{
			SetMenuItems(inputFilterMenus, 
						new EventHandler(this.SetInputFilter_OnClick));
			this.inputFilterMenus = inputFilterMenus;
			SetMenuCheck(inputFilterMenus, this.InputFilterId);

			SetMenuItems(compareFilterMenus, 
						new EventHandler(this.SetCompareFilter_OnClick));
			this.compareFilterMenus = compareFilterMenus;
			SetMenuCheck(compareFilterMenus, this.CompareFilterId);
		}

		public void SetMenuItems(System.Windows.Forms.Menu.MenuItemCollection menus,
								EventHandler eventHandler)
		{
			// The menu is rebuilt from scratch, so calling this again after FilterList changes
			// leaves no old items behind; every item shares the one handler.
			menus.Clear();
			for(int i=0; i<FilterList.Length; ++i)
			{
				MenuItem mi = new MenuItem(FilterList[i].Title, eventHandler);
				mi.RadioCheck = true;
				menus.Add(mi);
			}
		}
		public void SetMenuCheck(System.Windows.Forms.Menu.MenuItemCollection menus,
									string activeFilterId)
		{
			foreach(MenuItem m in menus)
			{
				// The active id is compared with the normalized menu text, the same form the click
				// handlers store, so the chosen item ends up checked and, when the id is null, no
				// item is.
				m.Checked = AppUtility.NormalizeCommandName(m.Text).Equals(
							activeFilterId);
			}
		}

		private void SetInputFilter_OnClick(object sender, EventArgs e)
		{
			MenuItem m = (MenuItem)sender;
			InputFilterId = AppUtility.NormalizeCommandName(m.Text);
			SetMenuCheck(this.inputFilterMenus, InputFilterId);
		}
		private void SetCompareFilter_OnClick(object sender, EventArgs e)
		{
			MenuItem m = (MenuItem)sender;
			CompareFilterId = AppUtility.NormalizeCommandName(m.Text);
			SetMenuCheck(this.compareFilterMenus, CompareFilterId);
			// Only the compare selection raises an event; a new input filter choice is just
			// stored.
			if(this.CompareFilterModified != null)
				this.CompareFilterModified(this, EventArgs.Empty);
		}
		public void ShowConfig_OnClick(object sender, EventArgs e)
		{
			InputFilterEditor ife = new InputFilterEditor(this);
			ife.ShowDialog();
			// Both events fire once the modal dialog has closed, whether or not anything was
			// edited, so listeners see a notification on every close.
			if(this.FilterListModified != null)
				this.FilterListModified(this, EventArgs.Empty);
			if(this.CompareFilterModified != null)
				this.CompareFilterModified(this, EventArgs.Empty);
		}
	}
}
