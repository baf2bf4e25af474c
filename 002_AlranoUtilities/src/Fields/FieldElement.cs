/*
 * Wraps one T and raises PropertyChanged for "Element" on every assignment, even an unchanged one.
 */
using System.Diagnostics;

namespace Alrano.Utilities.Fields
{
	[DebuggerDisplay("{Element}")]
	public class FieldElement<T> : NotifyingObject
	{
		T _element;
		public T Element
		{
			get { return _element; }
			set
			{
				_element = value;
				NotifyPropertyChanged("Element");
			}
		}
	}
}
