// Stand-in for the UnityScript and Boo runtimes that scripts converted from UnityScript call:
// UnityScript.Lang.Array (a list of any objects) and Boo.Lang.Runtime.RuntimeServices (the `in` operator).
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
		/// <summary>
		/// Read-only here. UnityScript's Array also lets an element be set by index.
		/// </summary>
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
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static bool op_Member(object lhs, IList rhs) => rhs.Contains(lhs);
	}
}
