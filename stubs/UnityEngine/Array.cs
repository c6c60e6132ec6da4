// Stand-in for Unity's UnityScript runtime: the growable UnityScript.Lang.Array the converted scripts use.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly List<object> items = new List<object>();

		public int length => items.Count;

		public object this[int index]
		{
			get => items[index];
			set
			{
				while (items.Count <= index)
					items.Add(null);
				items[index] = value;
			}
		}

		public void Add(object value) => items.Add(value);

		public IEnumerator GetEnumerator() => items.GetEnumerator();

		public static explicit operator Array(System.Array source)
		{
			var array = new Array();
			foreach (var item in source)
				array.Add(item);
			return array;
		}
	}
}
