/*
 * Exposes an event whose arguments are typed by T and a string.
 */
using System;
using System.ComponentModel;
using Alrano.Utilities.EventArguments;

namespace Alrano.Utilities.Interfaces {
	public interface IPropertyChanged<T> {
		event EventHandler<PropertyChangedEventArgs<T, string>> PropertyChangedEvent;
	}
}
