// Stand-in for the UnityScript and Boo runtimes that scripts converted from UnityScript call:
// UnityScript.Lang.Array (a list of any objects), UnityRuntimeServices and Boo.Lang.Runtime.RuntimeServices.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : CollectionBase
	{
		public Array() { }

		public Array(params object[] items) : this((IEnumerable)items) { }

		public Array(IEnumerable items)
		{
			foreach (object item in items) {
				InnerList.Add(item);
			}
		}

		public static implicit operator Array(System.Array items) => new Array((IEnumerable)items);

		public int length => Count;
		public object this[int index] => InnerList[index];
		public void Add(object item) => InnerList.Add(item);
		public void Push(object item) => InnerList.Add(item);
		public void Sort() => InnerList.Sort();

		public System.Array ToBuiltin(Type type)
		{
			System.Array builtin = System.Array.CreateInstance(type, Count);
			InnerList.CopyTo(builtin, 0);
			return builtin;
		}
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj) => ((IEnumerable)obj).GetEnumerator();

		// Writes a changed value-type loop variable back into its collection; the scripts only loop over
		// references, so there is nothing to write.
		public static void Update(IEnumerator enumerator, object newValue) { }
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type toType) =>
			value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);

		public static bool EqualityOperator(object lhs, object rhs) => Equals(lhs, rhs);
		public static string op_Addition(object lhs, string rhs) => lhs + rhs;
		public static string op_Addition(string lhs, object rhs) => lhs + rhs;
		public static string op_Addition(string lhs, string rhs) => lhs + rhs;
		public static bool op_Member(object lhs, IList rhs) => rhs.Contains(lhs);
	}
}
