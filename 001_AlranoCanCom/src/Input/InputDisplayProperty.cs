using System.ComponentModel;
using System.Windows.Media;

namespace Alrano.CanCom.Input
{
	/// <summary>
	/// Class used to store display properties
	/// </summary>
	public class InputDisplayProperty : System.ICloneable, INotifyPropertyChanged
	{
		#region Private Members
		private string _abbreviation;
		/// <summary>
		/// A default of 255 (Byte.MaxValue) is kept until an id is assigned.
		/// </summary>
		private byte _guiButtonId = 255;
		private bool _canHaveLabel;
		private bool _isTextOnly;
		private bool _isVectorImage;
		private string _labelText = string.Empty;
		private bool _labelChosen;
		private bool _showOnUI;
		private string _text;
		private Brush _vectorBrush;
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="InputDisplayProperty"/> class.
		/// </summary>
		public InputDisplayProperty ()
		{
		}
		#endregion
		#region Properties
		/// <summary>
		/// Gets or sets the abbreviation.
		/// </summary>
		/// <value>The abbreviation.</value>
		public string Abbreviation {
			get { return _abbreviation; }
			set { _abbreviation = value; OnPropertyChanged ("Abbreviation"); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance can have label.
		/// </summary>
		/// <value><c>true</c> if this instance can have label; otherwise, <c>false</c>.</value>
		public bool CanHaveLabel {
			get { return _canHaveLabel; }
			set { _canHaveLabel = value; OnPropertyChanged ("CanHaveLabel"); }
		}

		/// <summary>
		/// Gets or sets the gui button id.
		/// </summary>
		/// <value>The gui button id.</value>
		public byte GuiButtonId {
			get { return _guiButtonId; }
			set { _guiButtonId = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is text only.
		/// </summary>
		/// <value><c>true</c> if this instance is text only; otherwise, <c>false</c>.</value>
		public bool IsTextOnly {
			// LabelChosen is recomputed from both flags on every set, so any LabelChosen value set
			// directly is overwritten by the next change to either flag.
			get { return _isTextOnly; }
			set {
				_isTextOnly = value;
				UpdateLabelChosenStatus ();
				OnPropertyChanged ("IsTextOnly");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is vector image.
		/// </summary>
		/// <value><c>true</c> if this instance is vector image; otherwise, <c>false</c>.</value>
		public bool IsVectorImage {
			get { return _isVectorImage; }
			set {
				_isVectorImage = value;
				UpdateLabelChosenStatus ();
				OnPropertyChanged ("IsVectorImage");
			}
		}

		/// <summary>
		/// Gets a value indicating whether [label chosen].
		/// </summary>
		/// <value><c>true</c> if [label chosen]; otherwise, <c>false</c>.</value>
		public bool LabelChosen {
			get { return _labelChosen; }
			set { _labelChosen = value; OnPropertyChanged ("LabelChosen"); }
		}

		/// <summary>
		/// Gets or sets the selected label text.
		/// </summary>
		/// <value>The selected label text.</value>
		public string SelectedLabelText {
			get { return _labelText; }
			set { _labelText = value; OnPropertyChanged ("SelectedLabelText"); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [show on UI].
		/// </summary>
		/// <value><c>true</c> if [show on UI]; otherwise, <c>false</c>.</value>
		public bool ShowOnUI {
			get { return _showOnUI; }
			set { _showOnUI = value; OnPropertyChanged ("ShowOnUI"); }
		}

		/// <summary>
		/// Gets or sets the start image.
		/// </summary>
		/// <value>The start image.</value>
		public System.Drawing.Image StartImage { get; set; }

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text {
			get { return _text; }
			set { _text = value; OnPropertyChanged ("Text"); }
		}

		/// <summary>
		/// Gets or sets the vector brush.
		/// </summary>
		/// <value>The vector brush.</value>
		public Brush VectorBrush {
			get { return _vectorBrush; }
			set { _vectorBrush = value; OnPropertyChanged ("VectorBrush"); }
		}
		#region EnableAnalogRadioButton
		/// <summary>
		/// Gets or sets the EnableAnalogRadioButton.
		/// </summary>
		/// <value> The EnableAnalogRadioButton.</value>
		public bool EnableAnalogRadioButton { get; set; }
		#region EnableConnectionType
		/// <summary>
		/// Gets or sets the EnableConnectionType.
		/// </summary>
		/// <value> The EnableConnectionType.</value>
		public bool EnableConnectionType { get; set; }
		#endregion
		#endregion

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged (string propName)
		{
			if(PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (propName));
			}
		}

		/// <summary>
		/// LabelChosen is true when either IsTextOnly or IsVectorImage is set, and false when
		/// neither is.
		/// </summary>
		private void UpdateLabelChosenStatus ()
		{
			if(IsTextOnly || IsVectorImage) {
				LabelChosen = true;
			} else {
				LabelChosen = false;
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String" /> that represents this instance.</returns>
		public override string ToString ()
		{
			// Null Text or Abbreviation shows as empty text around the ", ".
			return Text + ", " + Abbreviation;
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>A new input display property object that is a clone of this instance</returns>
		public object Clone ()
		{
			// IsTextOnly and IsVectorImage recompute LabelChosen, then the explicit LabelChosen
			// assignment that follows restores the source value. StartImage and VectorBrush are
			// shared with the source object, not copied.
			return new InputDisplayProperty {
				Abbreviation = Abbreviation,
				CanHaveLabel = CanHaveLabel,
				EnableAnalogRadioButton = EnableAnalogRadioButton,
				EnableConnectionType = EnableConnectionType,
				GuiButtonId = GuiButtonId,
				IsTextOnly = IsTextOnly,
				IsVectorImage = IsVectorImage,
				LabelChosen = LabelChosen,
				SelectedLabelText = SelectedLabelText,
				ShowOnUI = ShowOnUI,
				StartImage = StartImage,
				Text = Text,
				VectorBrush = VectorBrush,
			};
		}
		#endregion
	}
}
