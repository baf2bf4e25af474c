/*
 * A view model for a dialog with up to three buttons, raising PropertyChanged when the title,
 * header, text, image, alignment or button settings are set. Each button's caption is its explicit
 * text or, failing that, the description of its result value. A button counts as enabled only when
 * that caption is non-empty. The shared ButtonCommand receives the clicked Button and stores the
 * result that AttachedProperties reports for it in WindowResult.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Alrano.WPF.Properties;

namespace Alrano.WPF.Controls
{
    public class AlranoDialogWindowViewModel : INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// Null means the button has no result, which also leaves its caption empty unless text is
        /// set explicitly.
        /// </summary>
        private AlranoDialogWindowResult? _btnOneRslt, _btnTwoRslt, _btnThreeRslt;
        private Uri _imageSource;
        public string ButtonOneText
        {
            // Resolves in three steps: explicit text, then the result's description, then empty;
            // for example, empty text with ButtonOneResult set yields that result's description.
            get
            {
                //If we have text explicitly defined, return that
                if (!string.IsNullOrEmpty(_btnOneText))
                {
                    return _btnOneText;
                }

                //Else if we have a button result, get it's description
                if (this.ButtonOneResult.HasValue)
                {
                    return EnumHelper.GetDescription(this.ButtonOneResult);
                }

                //Else return an empty string
                return string.Empty;
            }
            set
            {
                _btnOneText = value;
                OnPropertyChanged("ButtonOneText");
            }
        }

        public string ButtonTwoText
        {
            // Same fallback order as ButtonOneText, applied to the second button's text and
            // result.
            get
            {
                //If we have text explicitly defined, return that
                if (!string.IsNullOrEmpty(_btnTwoText))
                {
                    return _btnTwoText;
                }

                //Else if we have a button result, get it's description
                if (this.ButtonTwoResult.HasValue)
                {
                    return EnumHelper.GetDescription(this.ButtonTwoResult);
                }

                //Else return an empty string
                return string.Empty;
            }
            set
            {
                _btnTwoText = value;
                OnPropertyChanged("ButtonTwoText");
            }
        }

        public string ButtonThreeText
        {
            // Same fallback order again, applied to the third button.
            get
            {
                //If we have text explicitly defined, return that
                if (!string.IsNullOrEmpty(_btnThreeText))
                {
                    return _btnThreeText;
                }

                //Else if we have a button result, get it's description
                if (this.ButtonThreeResult.HasValue)
                {
                    return EnumHelper.GetDescription(this.ButtonThreeResult);
                }

                //Else return an empty string
                return string.Empty;
            }
            set
            {
                _btnThreeText = value;
                OnPropertyChanged("ButtonThreeText");
            }
        }

        public AlranoDialogWindowResult? ButtonOneResult
        {
            get { return _btnOneRslt; }
            // Setting a result can change the caption the text getter returns when no explicit
            // text is set.
            set
            {
                _btnOneRslt = value;
                OnPropertyChanged("ButtonOneResult");
            }
        }

        public AlranoDialogWindowResult? ButtonTwoResult
        {
            get { return _btnTwoRslt; }
            set
            {
                _btnTwoRslt = value;
                OnPropertyChanged("ButtonTwoResult");
            }
        }

        public AlranoDialogWindowResult? ButtonThreeResult
        {
            get { return _btnThreeRslt; }
            set
            {
                _btnThreeRslt = value;
                OnPropertyChanged("ButtonThreeResult");
            }
        }

        /// <summary>
        /// Defaults are centered buttons, empty strings for every text, and button 1 as the default
        /// button.
        /// </summary>
        private HorizontalAlignment _btnAlignment = HorizontalAlignment.Center;
        private string _windowTitle = String.Empty;
        private string _windowHeader = String.Empty;
        private string _windowText = String.Empty;
        private string _btnOneText = String.Empty;
        private string _btnTwoText = String.Empty;
        private string _btnThreeText = String.Empty;
        private RelayCommand _btnCommand;
        private int _defaultBtn = 1;

        /// <summary>
        /// Computed on every read from the resolved caption, so either explicit text or a result
        /// alone is enough to enable a button.
        /// </summary>
        public virtual bool ButtonOneEnabled => !String.IsNullOrEmpty(ButtonOneText);
        public virtual bool ButtonTwoEnabled => !String.IsNullOrEmpty(ButtonTwoText);
        public virtual bool ButtonThreeEnabled => !String.IsNullOrEmpty(ButtonThreeText);

        public HorizontalAlignment ButtonAlignment
        {
            get { return _btnAlignment; }
            set
            {
                _btnAlignment = value;
                OnPropertyChanged("ButtonAlignment");
            }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        public string WindowHeader
        {
            get { return _windowHeader; }
            set
            {
                _windowHeader = value;
                OnPropertyChanged("WindowHeader");
            }
        }

        public string WindowText
        {
            get { return _windowText; }
            set
            {
                _windowText = value;
                OnPropertyChanged("WindowText");
            }
        }

        public Uri ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        public RelayCommand ButtonCommand
        {
            // Created on first read and reused afterwards, so every button bound to it shares one
            // command, which passes the command parameter through unchanged.
            get
            {
                if (_btnCommand == null)
                    _btnCommand = new RelayCommand(param => this.buttonCommandExecuted(param));

                return _btnCommand;
            }
        }

        /// <summary>
        /// Stays null until a button's command runs; the protected setter lets derived view models
        /// assign it as well.
        /// </summary>
        public AlranoDialogWindowResult? WindowResult { get; protected set; }

        public int DefaultButton
        {
            get { return _defaultBtn; }
            // Plain setter with no PropertyChanged, unlike the other settable properties.
            set { _defaultBtn = value; }
        }

        /// <summary>
        /// True as soon as ImageSource holds any Uri.
        /// </summary>
        public bool HasImage => ImageSource != null;
        #endregion

        #region CTOR
        /// <summary>
        /// default Ctor
        /// </summary>
        public AlranoDialogWindowViewModel()
        {
        }
        #endregion

        #region Protected Methods

        protected virtual bool ButtonUsed(Button button)
        {
            // A null button throws ArgumentNullException, with the parameter name and message
            // taken from resources.
            if (button == null)
                throw new ArgumentNullException(Resources.button, Resources.argNullExceptionMessage);

            // A null Content casts to null and counts as unused; Content that is a non-string
            // object, such as an image, throws InvalidCastException.
            if (String.IsNullOrEmpty((string)button.Content))
                return false;

            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Executes when the button command is executed <see cref="ButtonCommand"/>
        /// </summary>
        /// <param name="parameter">Button that was clicked</param>
        private void buttonCommandExecuted(object parameter)
        {
            // A parameter that is not a Button, null included, leaves WindowResult unchanged.
            Button btn = parameter as Button;

            if (btn != null)
                WindowResult = AttachedProperties.GetButtonResult(btn);
        }

        #endregion

        #region INotifyPropertyChange

        protected void OnPropertyChanged(string propName)
        {
            // Raises the event only when a handler is attached; the name passed in must match the
            // property name exactly for bindings to refresh.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this,
                    new PropertyChangedEventArgs(propName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
