// Small working replacement of the Boo and UnityScript runtime helpers that the decompiled scripts call.
using System;
using System.Collections;
using System.Linq;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type type)
		{
			return value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
		}
		public static string op_Addition(string a, string b) { return a + b; }
		// Boo's "in": is the item one of the container's elements
		public static bool op_Member(object item, object container)
		{
			return container is IEnumerable e && e.Cast<object>().Any(x => Equals(x, item));
		}
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object o) { return ((IEnumerable)o).GetEnumerator(); }
		// UnityScript writes a changed loop variable back into value-type collections; nothing to do for references
		public static void Update(IEnumerator e, object value) { }
	}

	public static class Extensions
	{
		public static int get_length(System.Array a) { return a.Length; }
	}

	public class Array
	{
		object[] items;
		public Array(IEnumerable items) { this.items = items.Cast<object>().ToArray(); }
		public string join(string separator) { return string.Join(separator, items); }
	}
}
