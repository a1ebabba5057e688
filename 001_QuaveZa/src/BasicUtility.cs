/*
 * Static helpers for sign tests, swapping, null-tolerant hash codes, bit rotation,
 * reflection-driven deep cloning, disposing fields, parsing strings to types, dotted member paths,
 * and member-wise equality, hashing and text. The member-wise helpers share one walk:
 * GetValueMemberFields and GetValueMemberProperties climb from a type through its base types, and
 * OnlyValueMembers keeps each level's own members. ValueMemberAttribute filters which members take
 * part; fields are in by default and properties are out.
 */
namespace QuaveZa {
	// HashCodeとかEqualsだと、引数がobjectなのでコードが煩雑になるための基本側。

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using QuaveZa.Algorithm;
	using QuaveZa.Collections;

	public static class BasicUtility {
		////////////////////////////////////////////////////////////////
		// 冗長回避系
		// nullの場合はnull参照例外を投げる。

		// 文字列
		static public string MakeEndKey(string key) {
			// Increments the last character, so "abc" becomes "abd", and every string starting
			// with "abc" sorts below it ordinally; null throws and an empty key returns empty.
			if (key == null) {
				throw new ArgumentNullException("key");
			}
			if (key.Length == 0) {
				return "";
			}
			char[] chars = key.ToCharArray();
			chars[chars.Length - 1]++;
			return new string(chars);
		}

		// intの符号をboolで判定
		static public bool AreEqualSign(int left, int right) {
			// Zero is its own sign class: (0,0) gives true, (0,5) false, (-3,-7) true and (4,-1)
			// false.
			if (left == 0) {
				return right == 0;
			}
			if (left < 0) {
				return right < 0;
			}
			return right > 0;
		}

		static public int ReverseSign(int value) {
			// Returns only -1, 0 or 1, the negated sign rather than the negated value: -42 gives
			// 1.
			if (value < 0) {
				return 1;
			}
			if (value > 0) {
				return -1;
			}
			return 0;
		}

		static public void Swap<T>(ref T l, ref T r) {
			T t = l;
			l = r;
			r = t;
		}

		static public int ToHashCodeAs<T>(T value) {
			// Null maps to -1 instead of throwing; for a non-nullable value type T this test never
			// passes.
			if (value == null) {
				return -1;
			} else {
				return value.GetHashCode();
			}
		}

		static public int ToHashCode(object value) {
			return BasicUtility.ToHashCodeAs(value);
		}

		#region RotateShift

		static public uint RotateShift(uint value, int count) {
			// The count is reduced modulo 32 first, so 33 acts as 1, and 0x80000001 rotated by 1
			// gives 0x00000003. With count 0, C# masks the right shift of 32 to 0, so value comes
			// back unchanged.
			count %= 32;
			return (value << count) | (value >> (32 - count));
		}

		static public int RotateShift(int value, int count) {
			// The bits rotate as a uint, so a negative int's sign bit moves like any other bit.
			return (int) RotateShift((uint) value, count);
		}

		#endregion

		////////////////////////////////////////////////////////////////
		// Deep系

		static public T DeepCloneAs<T>(T src) {
			return (T) DeepClone(src);
		}

		// とにかくdeep clone
		//	- 参照型は枝分かれするごとにクローンを作ります。
		//  - nullが含まれるとnullを返します。
		//  - 今のところ配列にのみ対応しています。
		//  - hashet等もDeepCloneableを実装していれば、ちゃんと処理します。
		static private object DeepClone(object src) {
			if (src == null) {
				return null;
			}
			{
				// IDeepCloneable is asked first, so a value type or array that implements it uses
				// its own clone.
				IDeepCloneable deepCloneAble = src as IDeepCloneable;
				if (deepCloneAble != null) {
					return deepCloneAble.DeepClone();
				}
			}
			Type type = src.GetType();
			// Value types and strings come back as they are, since they cannot be changed through
			// a shared reference.
			if (type.IsValueType || src is string) {
				return src;
			}
			// Arrays get a new array of the same element type with each element cloned
			// recursively; an empty array is returned as it is.
			if (type.IsArray) {
				Array src_array = (Array) src;
				if (src_array.Length == 0) {
					return src_array;
				}
				Array dest_array = Array.CreateInstance(type.GetElementType(), src_array.Length);
				for (int index = 0; index < src_array.Length; index++) {
					dest_array.SetValue(DeepClone(src_array.GetValue(index)), index);
				}
				return dest_array;
			}
			// Any other reference type ends here with an exception, which DeepCloneAs and
			// MemberDeepClone pass on.
			throw new Exception("DeepCloneできません。");
		}

		static public void DisposeFields(object value) {
			Type objectType = value.GetType();
			Type disposableType = typeof(IDisposable);
			// GetFields() without flags sees only public instance and static fields; each
			// non-static one whose declared type is IDisposable is disposed if not null, and the
			// field keeps the disposed object.
			foreach (FieldInfo field in objectType.GetFields()) {
				if (!field.IsStatic) {
					if (disposableType.IsAssignableFrom(field.FieldType)) {
						IDisposable dispose = (IDisposable) field.GetValue(value);
						if (dispose != null) {
							dispose.Dispose();
						}
					}
				}
			}
		}

		////////////////////////////////////////////////////////////////
		// 反射系

		static public T ParseEnum<T>(string value) where T : struct {
			return (T) Enum.Parse(typeof(T), value);
		}

		/// <summary>
		/// 型typeのobjから、ドット区切りのnameで示したメンバを取得する。
		/// 失敗した場合はfalseが返り、resultはnull
		/// 成功すると、resultに取得した値を返す。
		/// </summary>
		static public bool GetDeepProperty(object obj, Type type, string name, out object result) {
			const BindingFlags bindingFlag = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			result = null;
			string[] names = name.Split('.');
			// Each segment is tried as a field and then as a property, public or not. The first
			// segment uses the given type, so a static member works with a null obj; later
			// segments use the runtime type of the value reached so far, and a null on the way
			// returns false.
			for (int nameIndex = 0; nameIndex < names.Length; nameIndex++) {
				if (nameIndex != 0) {
					if (obj == null) {
						return false;
					}
					type = obj.GetType();
				}
				name = names[nameIndex];
				FieldInfo field = type.GetField(name, bindingFlag);
				if (field != null) {
					obj = field.GetValue(obj);
				} else {
					PropertyInfo property = type.GetProperty(name, bindingFlag);
					if (property != null) {
						obj = property.GetValue(obj, null);
					} else {
						return false;
					}
				}
			}
			result = obj;
			return true;
		}

		/// <summary>
		/// objに"name=value"の形式で値を代入する。
		/// 失敗した場合はfalseが返る。
		/// </summary>
		static public bool SetDeepProperty<T>(T obj, string nameAndValue) where T : class {
			// Splits at the first '=', so "A.B=x=y" sets path "A.B" to "x=y"; the text is
			// converted through ParseAs once the target member's type is known.
			int index = nameAndValue.IndexOf('=');
			if (index == -1) {
				return false;
			}
			string name = nameAndValue.Substring(0, index);
			string value = nameAndValue.Substring(index + 1);
			return SetDeepProperty(
				obj,
				name,
				delegate(Type type) {
					return ParseAs(value, type);
				}
			);
		}

		// 型がわからない場合は処理できません
		static public object ParseAs(string value, Type type) {
			// Strings pass through and enums use Enum.Parse; other types need a static
			// Parse(string) found by reflection, so "42" for int calls int.Parse. Anything else
			// throws.
			if (type == typeof(string)) {
				return value;
			} else if (type.IsEnum) {
				return Enum.Parse(type, value);
			} else {
				MethodInfo parse = type.GetMethod("Parse", new Type[] { typeof(string) });
				if (parse != null && parse.IsStatic) {
					return parse.Invoke(null, new object[] { value });
				}
			}
			throw new Exception(string.Format("文字列を{0}に変換できません。", type));
		}

		static public bool CanParseAs(Type type) {
			// Covers the same three cases as ParseAs, but here a Parse(string) method counts
			// whether or not it is static.
			if (type == typeof(string)) {
				return true;
			} else if (type.IsEnum) {
				return true;
			} else {
				MethodInfo parse = type.GetMethod("Parse", new Type[] { typeof(string) });
				if (parse != null) {
					return true;
				}
			}
			return false;
		}

		// 型がわからない場合は処理できません
		/// <summary>
		/// objのドット区切りのnameで示したメンバに、valueProviderで作った値を代入する。
		/// 失敗した場合はfalseが返る。
		/// </summary>
		static public bool SetDeepProperty<T>(T obj, string name, FunctionT<Type, object> valueProvider) where T : class {
			// Only public instance members are found here. A null obj, including a null member
			// reached on the way down, gives false.
			if (obj == null) {
				return false;
			}
			Type objectType = obj.GetType();
			const BindingFlags bindingFlag = BindingFlags.Instance | BindingFlags.Public;
			// Splits at the first dot: the head member is assigned when it is the last segment;
			// otherwise it is read and the rest is applied to it recursively.
			int dotIndex = name.IndexOf('.');
			string name1;
			string name2;
			if (dotIndex == -1) {
				name1 = name;
				name2 = null;
			} else {
				name1 = name.Substring(0, dotIndex);
				name2 = name.Substring(dotIndex + 1);
			}
			FieldInfo field = objectType.GetField(name1, bindingFlag);
			if (field != null) {
				if (name2 == null) {
					field.SetValue(obj, valueProvider(field.FieldType));
					return true;
				} else {
					object part = field.GetValue(obj);
					if (!SetDeepProperty(part, name2, valueProvider)) {
						return false;
					}
					// A value-type member was read out as a boxed copy, so the changed copy is
					// written back into obj; a reference-type member was changed in place.
					if (field.FieldType.IsValueType) {
						field.SetValue(obj, part);
					}
					return true;
				}
			} else {
				PropertyInfo property = objectType.GetProperty(name1, bindingFlag);
				if (property != null) {
					if (name2 == null) {
						if (!property.CanWrite) {
							return false;
						}
						property.SetValue(obj, valueProvider(property.PropertyType), null);
						return true;
					} else {
						if (!property.CanRead) {
							return false;
						}
						object part = property.GetValue(obj, null);
						if (!SetDeepProperty(part, name2, valueProvider)) {
							return false;
						}
						// As with fields, a boxed struct copy must be stored back, which needs a
						// setter.
						if (property.PropertyType.IsValueType) {
							if (!property.CanWrite) {
								return false;
							}
							property.SetValue(obj, part, null);
						}
						return true;
					}
				}
			}
			return false;
		}

		////////////////////////////////////////////////////////////////
		// 大小比較系

		static public T Max<T>(this T left, T right) where T : IComparable<T> {
			// On a tie, left is returned, both here and in Min.
			if (Comparer<T>.Default.Compare(left, right) >= 0) {
				return left;
			}
			return right;
		}

		static public T Min<T>(this T left, T right) where T : IComparable<T> {
			if (Comparer<T>.Default.Compare(left, right) <= 0) {
				return left;
			}
			return right;
		}

		////////////////////////////////////////////////////////////////
		// 汎用実装

		static public bool EqualsImpl<T>(T thisValue, object other) where T : IEquatable<T> {
			// False when other is null or not a T; otherwise other's IEquatable<T>.Equals decides.
			if (!(other is T)) {
				return false;
			}
			return ((T) other).Equals(thisValue);
		}

		static public bool? NullEquals(object left, object right) {
			// Decides only when a null is involved: both null is true and one null is false. A
			// null result means neither is null and the caller must compare further.
			if (left == null) {
				if (right == null) {
					return true;
				} else {
					return false;
				}
			}
			if (right == null) {
				return false;
			}
			return null;
		}

		/// <summary>メンバによるEquals</summary>
		static public bool MemberEquals(object left, object right) {
			bool? result = NullEquals(left, right);
			if (result != null) {
				return (bool) result;
			}
			Type leftType = left.GetType();
			Type rightType = right.GetType();
			// Objects of different runtime types are never equal, even when their members match.
			if (leftType != rightType) {
				return false;
			}
			return MemberEquals(left, right, leftType);
		}

		/// <summary>メンバによるEquals</summary>
		static public bool MemberEquals(object left, object right, Type type) {
			bool? result = NullEquals(left, right);
			if (result != null) {
				return (bool) result;
			}
			// Each value member of type and its base types is compared with the deep equality that
			// ArrayAlgorithm.GetDeepEquals picks for its declared type; the first mismatch returns
			// false.
			foreach (FieldInfo field in GetValueMemberFields(type)) {
				FunctionT<object, object, bool> comp = ArrayAlgorithm.GetDeepEquals(field.FieldType);
				object left_member = field.GetValue(left);
				object right_member = field.GetValue(right);
				if (!comp(field.GetValue(left), field.GetValue(right))) {
					return false;
				}
			}
			foreach (PropertyInfo property in GetValueMemberProperties(type)) {
				FunctionT<object, object, bool> comp = ArrayAlgorithm.GetDeepEquals(property.PropertyType);
				if (!comp(property.GetValue(left, null), property.GetValue(right, null))) {
					return false;
				}
			}
			return true;
		}


		// 引数のMemberをクローンします。これを使う場合、メンバをprivateにしなければ意味がないので注意してください。
		// 無論クローン不可能な引数があったらおもいっきり死にます。
		static public void MemberDeepClone(object src, object dest, Type type) {
			if (src == null) {
				throw new ArgumentNullException("src");
			}
			if (dest == null) {
				throw new ArgumentNullException("dest");
			}
			// Each member is written into dest as it is cloned, so a member DeepClone cannot
			// handle throws partway and leaves dest partly written.
			foreach (FieldInfo field in GetValueMemberFields(type)) {
				field.SetValue(dest, DeepClone(field.GetValue(src)));
			}
			foreach (PropertyInfo property in GetValueMemberProperties(type)) {
				property.SetValue(dest, DeepClone(property.GetValue(src, null)), null);
			}
		}

		// 配列とかも、中身をキレイに表示してくれます。
		static public string MemberToString(object value) {
			if (value == null) {
				return "null";
			}
			bool isFirstMember = false; // メンバは一つ以上の場合のみ、見やすいように位置を調整する。
			StringBuilder builder = new StringBuilder();
			builder.Append("{ ");
			foreach (ValuePair<MemberInfo, object> vm in BasicUtility.ToValueMembers(value)) {
				// isFirstMember turns true once a member is written, so the separator goes only
				// between members; it stays false when the value has no members.
				if (isFirstMember) {
					builder.Append(" , ");
				}
				isFirstMember = true;
				builder.Append(vm.First.Name);
				builder.Append("=");
				builder.Append(ListAlgorithm.ValueToString(vm.Second));
			}
			builder.Append(" }");
			if (isFirstMember) {
				return builder.ToString();
			}
			return value.GetType().Name; // メンバがないなら型名だけ返す。
		}

		// GetHashCodeで使える
		static public int MemberToHash(object value) {
			if (value == null) {
				return 0;
			}
			// XORs the deep hash codes of all value members; a value with no members hashes to 0,
			// the same as null.
			int stock = 0;
			Type type = value.GetType();
			foreach (FieldInfo field in BasicUtility.GetValueMemberFields(type)) {
				stock ^= ArrayAlgorithm.GetDeepHashCode(field.FieldType).Invoke(field.GetValue(value));
			}
			foreach (PropertyInfo property in BasicUtility.GetValueMemberProperties(type)) {
				stock ^= ArrayAlgorithm.GetDeepHashCode(property.PropertyType).Invoke(property.GetValue(value, null));
			}
			return stock;
		}

		static public ValueTreeNode MemberToValueTree(string name, object value) {
			List<ValueTreeNode> list = new List<ValueTreeNode>();
			foreach (ValuePair<MemberInfo, object> vm in BasicUtility.ToValueMembers(value)) {
				list.Add(ValueTreeNode.Create(vm.First.Name, vm.Second));
			}
			// The Members node is named name and has one child per value member, fields first and
			// then properties.
			ValueTreeNode result = ValueTreeNode.Create(ValueTreeNode.NodeKinds.Members, name, value);
			result.Nodes = list.ToArray();
			return result;
		}

		/// <summary>
		/// Runs lazily, so each member value is read only as the sequence is walked.
		/// </summary>
		static private IEnumerable<ValuePair<MemberInfo, object>> ToValueMembers(object value) {
			Type type = value.GetType();
			foreach (var item in BasicUtility.GetValueMemberFields(type)) {
				yield return new ValuePair<MemberInfo, object>(item, item.GetValue(value));
			}
			foreach (var item in BasicUtility.GetValueMemberProperties(type)) {
				yield return new ValuePair<MemberInfo, object>(item, item.GetValue(value, null));
			}
		}

		static private IEnumerable<FieldInfo> GetValueMemberFields(Type type) {
			// OnlyValueMembers keeps only the members declared at each level, so inherited members
			// are not yielded again for every base type.
			while (type != null) {
				foreach (FieldInfo item in OnlyValueMembers(type, type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance), true)) {
					yield return item;
				}
				type = type.BaseType;
			}
		}

		static private IEnumerable<FieldInfo> GetValueMemberFieldsRW(Type type) {
			while (type != null) {
				foreach (FieldInfo item in BasicUtility.GetValueMemberFields(type)) {
					// Leaves out readonly fields.
					if (!item.IsInitOnly) {
						yield return item;
					}
				}
				type = type.BaseType;
			}
		}

		static private IEnumerable<PropertyInfo> GetValueMemberProperties(Type type) {
			while (type != null) {
				foreach (PropertyInfo item in OnlyValueMembers(type, type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance), false)) {
					yield return item;
				}
				type = type.BaseType;
			}
		}

		static private IEnumerable<PropertyInfo> GetValueMemberPropertiesRW(Type type) {
			while (type != null) {
				foreach (PropertyInfo item in BasicUtility.GetValueMemberProperties(type)) {
					// Keeps only properties with both a getter and a setter.
					if (item.CanRead && item.CanWrite) {
						yield return item;
					}
				}
				type = type.BaseType;
			}
		}

		static private IEnumerable<T> OnlyValueMembers<T>(Type declaringType, IEnumerable<T> items, bool isUsedDefault) where T : MemberInfo {
			foreach (T item in items) {
				if (item.DeclaringType != declaringType) {
					continue;
				}
				// Members without ValueMemberAttribute take isUsedDefault, which is true for
				// fields and false for properties: a property takes part only when marked
				// [ValueMember], and a field is left out only by [ValueMember(false)].
				bool isUsed = isUsedDefault;
				{
					object[] attrs = item.GetCustomAttributes(typeof(ValueMemberAttribute), false);
					if (attrs.Length != 0) {
						ValueMemberAttribute attr = (ValueMemberAttribute) attrs[0];
						isUsed = attr.IsUsed;
					}
				}
				if (!isUsed) {
					continue;
				}
				yield return item;
			}
		}

		// 1番目の値で比較し、等しければ2番目の値で比較する。
		static public int Compare<T1, T2>(T1 l1, T2 l2, T1 r1, T2 r2) where T1 : IComparable<T1> where T2 : IComparable<T2> {
			// For example, (1,"b") against (1,"a") ties on the first pair, so the second pair
			// gives a positive result.
			int result = Comparer<T1>.Default.Compare(l1, r1);
			if (result != 0) {
				return result;
			}
			return Comparer<T2>.Default.Compare(l2, r2);
		}
	}

	/// <summary>
	/// Includes or excludes a field or property for the member-wise helpers in BasicUtility; the
	/// parameterless form includes it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class ValueMemberAttribute : Attribute {
		private bool isUsed;

		public ValueMemberAttribute() : this(true) { }
		public ValueMemberAttribute(bool isUsed) {
			this.isUsed = isUsed;
		}

		public bool IsUsed {
			get { return this.isUsed; }
		}
	}
}
