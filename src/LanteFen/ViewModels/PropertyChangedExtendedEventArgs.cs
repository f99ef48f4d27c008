using System.ComponentModel;

namespace LanteFen.ViewModels
{
	/// <summary>
	/// A property change that also carries the value before and after, so a listener can tell a
	/// gain from a loss.
	/// </summary>
	public class PropertyChangedExtendedEventArgs<T> : PropertyChangedEventArgs
	{
		public PropertyChangedExtendedEventArgs(string propertyName, T oldValue, T newValue)
			: base(propertyName)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public T OldValue { get; private set; }

		public T NewValue { get; private set; }
	}
}
