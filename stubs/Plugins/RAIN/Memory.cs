// Stand-in for RAIN's working memory (RAIN.Memory): named values an AI's actions share.
using System.Collections.Generic;

namespace RAIN.Memory
{
	public abstract class RAINMemory
	{
		public abstract T GetItem<T>(string name);
		public abstract object GetItem(string name);
		public abstract void SetItem<T>(string name, T value);
		public abstract void RemoveItem(string name);
		public abstract bool ItemExists(string name);
		public abstract void Clear();
		public abstract List<string> GetItems();
		internal abstract RAINMemory Copy();
	}

	public class BasicMemory : RAINMemory
	{
		private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

		public override T GetItem<T>(string name)
		{
			object value;
			if (name != null && _items.TryGetValue(name, out value) && value is T)
				return (T)value;
			return default(T);
		}

		public override object GetItem(string name)
		{
			object value;
			return name != null && _items.TryGetValue(name, out value) ? value : null;
		}

		public override void SetItem<T>(string name, T value)
		{
			_items[name] = value;
		}

		public override void RemoveItem(string name)
		{
			_items.Remove(name);
		}

		public override bool ItemExists(string name)
		{
			return _items.ContainsKey(name);
		}

		public override void Clear()
		{
			_items.Clear();
		}

		public override List<string> GetItems()
		{
			return new List<string>(_items.Keys);
		}

		internal override RAINMemory Copy()
		{
			BasicMemory copy = new BasicMemory();
			foreach (KeyValuePair<string, object> item in _items)
				copy._items[item.Key] = item.Value;
			return copy;
		}
	}
}
