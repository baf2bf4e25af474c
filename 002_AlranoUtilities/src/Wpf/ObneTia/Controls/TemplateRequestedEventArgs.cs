using System.Windows;


namespace Wpf.ObneTia.Controls
{
	/// <summary>
	/// Carries information that a ControlTemplateItemsControl should create
	/// a visual control for the specified data object.
	/// </summary>
	public class TemplateRequestedEventArgs : RoutedEventArgs
	{
		#region Constructor

		/// <summary>
		/// Constructs an instance of this class.
		/// </summary>
		public TemplateRequestedEventArgs(
			RoutedEvent routedEvent,
			UIElement templatedElement,
			object data )
			: base( routedEvent, templatedElement )
		{
			this.dataObject = data;
		}

		#endregion // Constructor

		#region Public Interface

		public object DataObject
		{
			get { return this.dataObject; }
		}

		/// <summary>
		/// A handler sets this to answer the request; null means no template was chosen.
		/// </summary>
		public DataTemplate TemplateToUse
		{
			get { return this.templateToUse; }
			set { this.templateToUse = value; }
		}

		public UIElement TemplatedElement
		{
			// The base constructor sets OriginalSource to templatedElement, so this returns that
			// element.
			get { return this.OriginalSource as UIElement; }
		}

		#endregion // Public Interface

		#region Data

		// The data object for which the template will be used.
		private readonly object dataObject;

		// Used to send a template back to the handler of this
		// event in a loosly coupled manner.
		private DataTemplate templateToUse;

		#endregion // Data
	}
}
