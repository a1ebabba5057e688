/*
 * Turns an object into a tree of named nodes and prints that tree as indented text. Create picks
 * the shape from the value: objects that build their own tree do so, arrays become List nodes with
 * one unnamed child per element, and types marked with ValueTreeFromMembersAttribute go through
 * BasicUtility.MemberToValueTree. Anything else, null included, becomes a Value leaf holding its
 * text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuaveZa.Collections;

namespace QuaveZa.Algorithm
{
	/// <summary>値の木構造の node を表します。</summary>
	[Serializable]
	public class ValueTreeNode : TreeNodeBase<ValueTreeNode>
	{
		// - その他の型...Others

		/// <summary><see cref="ValueTreeNode"/> 型の値の集合を表す列挙体です。</summary>
		public enum NodeKinds
		{
			Value,   // 値
			Members, // 要素一覧
			List,    // リスト
		}

		/// <summary>種類を表す値を取得または設定します。</summary>
		public NodeKinds Kind;

		/// <summary>名前を取得または設定します。</summary>
		public string Name;

		/// <summary>Kind が Value の時の値を取得または設定します。</summary>
		public string Value;

		/// <summary>指定した値から新しいネストを作成します。</summary>
		/// <param name="name">木構造における名前。</param>
		/// <param name="value">値</param>
		/// <returns>作成されたネスト。</returns>
		public static ValueTreeNode Create(string name, object value)
		{
			// IValueTreeSource の場合
			IValueTreeSource valueTreeSource = value as IValueTreeSource;
			if (valueTreeSource != null)
			{
				return valueTreeSource.ToValueTree(name);
			}

			// 配列の場合
			Array array = value as Array;
			if (array != null)
			{
				// Arrays of rank above one are first rebuilt as a one-dimensional array, so that
				// GetLength(0) and GetValue(i) below cover their elements.
				if (array.Rank != 1)
				{
					// 一次元配列に変換
					array = ListAlgorithm.ToArray<object>(ArrayAlgorithm.ToEnumerable(array));
				}
				ValueTreeNode tree = Create(NodeKinds.List, name, null);
				tree.Nodes = new ValueTreeNode[array.GetLength(0)];
				for (int i = 0; i < tree.Nodes.Length; ++i)
				{
					// Children have no name and go through the same dispatch, so nested arrays
					// become nested List nodes.
					tree.Nodes[i] = ValueTreeNode.Create(null, array.GetValue(i));
				}
				return tree;
			}

			// ValueTreeFromMembersAttribute がついている場合
			if (value != null && value.GetType().GetCustomAttributes(
				typeof(ValueTreeFromMembersAttribute), false).Length != 0)
			{
				return BasicUtility.MemberToValueTree(name, value);
			}

			// それ以外
			return Create(NodeKinds.Value, name, value);
		}

		/// <summary>指定した値から新しいネストを作成します。</summary>
		/// <param name="kind">種類を表す値。</param>
		/// <param name="name">木構造における名前。</param>
		/// <param name="value">値</param>
		/// <returns>作成されたネスト。</returns>
		public static ValueTreeNode Create(NodeKinds kind, string name, object value)
		{
			// A null value is stored as the text "null"; List nodes made by Create also carry this
			// text in Value.
			if (value == null)
			{
				return new ValueTreeNode(kind, name, "null");
			}
			else
			{
				return new ValueTreeNode(kind, name, value.ToString());
			}
		}

		/// <summary>初期設定で <see cref="ValueTreeNode"/> の値の集合表すオブジェクトを初期化します。</summary>
		public ValueTreeNode()
		{
			// do nothing
		}

		/// <summary>指定した値によって <see cref="ValueTreeNode"/> の値の集合表すオブジェクトを初期化します。</summary>
		/// <param name="kind">種類を表す値。</param>
		/// <param name="name">名前。</param>
		/// <param name="value">Kind が Value の時の値。</param>
		public ValueTreeNode(NodeKinds kind, string name, string value)
		{
			this.Kind = kind;
			this.Name = name;
			this.Value = value;
		}

		// - 補助

		/// <summary>木構造をテキスト化したものを返します。</summary>
		/// <returns>木構造をテキスト化したもの。</returns>
		public string ToText()
		{
			StringBuilder text = new StringBuilder();
			ToText(0, text);
			return text.ToString();
		}

		private void ToText(int depth, StringBuilder text)
		{
			// One space of indent per level. Example: an int array [1, 2] named xs prints "xs",
			// then " =1" and " =2", since an unnamed child appends nothing before the equals sign.
			text.Append(' ', depth);
			switch (this.Kind)
			{
				case NodeKinds.Value:
					text.Append(this.Name);
					text.Append("=");
					text.Append(this.Value);
					text.AppendLine();
					break;

				case NodeKinds.Members:
				case NodeKinds.List:
					text.AppendLine(this.Name);
					foreach (ValueTreeNode nest in this.Nodes)
					{
						nest.ToText(depth + 1, text);
					}
					break;
			}
		}
	}
}
