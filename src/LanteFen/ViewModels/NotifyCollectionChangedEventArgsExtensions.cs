using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace LanteFen.ViewModels
{
	public static class NotifyCollectionChangedEventArgsExtensions
	{
		/// <summary>
		/// Hands each added item to onAdd and each removed item to onRemove; a replace removes the
		/// old items and adds the new ones. Other changes are left to the caller.
		/// </summary>
		public static void OnNotifyCollectionChangedAction<T>(this NotifyCollectionChangedEventArgs e, Action<T> onAdd, Action<T> onRemove)
		{
			if (e.OldItems != null && (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace))
			{
				foreach (var item in e.OldItems.Cast<T>())
				{
					onRemove(item);
				}
			}

			if (e.NewItems != null && (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace))
			{
				foreach (var item in e.NewItems.Cast<T>())
				{
					onAdd(item);
				}
			}
		}
	}

	public static class ObservableCollectionExtensions
	{
		/// <summary>
		/// Adds the items one by one, so each raises its own change.
		/// </summary>
		public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
		{
			foreach (var item in items)
			{
				collection.Add(item);
			}
		}
	}
}
