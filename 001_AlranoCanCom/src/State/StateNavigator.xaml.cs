/*
 * Lets the user browse, add and remove the states of one CoreInput exposed through the ActiveInput
 * dependency property. The constructor binds the owned AnalogSlider and StateOptions to
 * ActiveInput, so whichever one the more-options button shows already tracks the current input.
 * Adding clones the active state and selects the copy; removing optionally asks for confirmation,
 * moves the selection to a neighbour, raises the bubbling StateRemoved event and then deletes the
 * state. Selection changes are broadcast through the static StateChangedEvent, and Dispose closes
 * both owned controls.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Alrano.CanCom.Input;
using Alrano.CanCom.Properties;
using Alrano.Infrastructure;
using Alrano.Utilities;


namespace Alrano.CanCom.State
{
/// <summary>
/// Interaction logic for StateNavigator.xaml
/// </summary>
public partial class StateNavigator : UserControl, IDisposable
{
    public StateNavigator()
    {
        InitializeComponent();

        // The slider receives ActiveInput through CoreInputAnalogInputConverter, whereas the state
        // options below receive the CoreInput itself.
        var analogConverterBinding = new Binding
        {
            Source = this,
            Path = new PropertyPath(ActiveInputProperty),
            Converter = new CoreInputAnalogInputConverter()
        };

        _analogSlider.SetBinding(AnalogSlider.ActiveInputProperty, analogConverterBinding);

        var stateOptionsBinding = new Binding
        {
            Source = this,
            Path = new PropertyPath(ActiveInputProperty)
        };

        _stateOptions.SetBinding(StateOptions.ActiveInputProperty, stateOptionsBinding);
    }

    #region Private Fields

    /// <summary>
    /// Backing value for DisplayWarningMessages; the remove button reads the saved
    /// HideNotifications setting rather than this field.
    /// </summary>
    private bool _displayWarningMessages;
    private readonly StateOptions _stateOptions = new StateOptions();
    private readonly AnalogSlider _analogSlider = new AnalogSlider();

    #endregion
    #region Public Member Fields

    public static readonly DependencyProperty ActiveInputProperty =
        DependencyProperty.Register(
           "ActiveInput", typeof(CoreInput), typeof(StateNavigator));

    #endregion
    #region Public Member Properties
    public CoreInput ActiveInput
    {
        get { return (CoreInput)GetValue(ActiveInputProperty); }
        set { SetValue(ActiveInputProperty, value); }
    }

    public bool DisplayWarningMessages
    {
        get { return _displayWarningMessages; }
        set
        {
            _displayWarningMessages = value;
            // Stored inverted in the application settings: showing warnings means
            // HideNotifications is false.
            Settings.Default.HideNotifications = value == false;
        }
    }

    #endregion
    #region Event Handlers

    #region Buttons

    private void btnAddNew_Click(object sender, RoutedEventArgs e)
    {
        // The new state is a clone of the active one appended at the end, and the last index then
        // selects that copy.
        ActiveInput.States.Add(ActiveInput.ActiveState.Clone() as CoreState);
        ActiveInput.ActiveState = ActiveInput.States[ActiveInput.States.Count - 1];
    }

    private void btnMoreOptions_Click(object sender, RoutedEventArgs e)
    {
        // Analog inputs get the slider and all others the state options; the early return keeps
        // only one of them shown.
        if (ActiveInput.DisplayProperty.EnableAnalogRadioButton)
        {
            _analogSlider.Visibility = Visibility.Visible;
            _analogSlider.Activate();
            return;
        }

        _stateOptions.Visibility = Visibility.Visible;
        _stateOptions.Activate();
    }

    private void btnRemove_Click(object sender, RoutedEventArgs e)
    {
        if (ActiveInput.ActiveState != null)
        {
            bool deleteConfirmed = true;
            // With notifications hidden the deletion goes ahead without asking; otherwise only a
            // DialogResult of true confirms it.
            if (!Settings.Default.HideNotifications)
            {
                var deleteConfirmation = new StateDelete();
                deleteConfirmation.ShowDialog();
                deleteConfirmed = deleteConfirmation.DialogResult == true;
            }

            if (deleteConfirmed)
            {
                int removedIndex = ActiveInput.ActiveState.OrdinalIndex;
                // OrdinalIndex is used as the position in States. The selection moves to the
                // previous state, or to index 1 when the first is removed: removing index 3
                // selects index 2, and removing index 0 selects the state that becomes index 0
                // after the removal.
                ActiveInput.ActiveState = ActiveInput.States[removedIndex > 0 ? removedIndex - 1 : 1];
                // Raised before RemoveAt so handlers still find the removed state in the
                // collection at removedIndex.
                RaiseEvent(new RoutedEventArgs(StateRemovedEvent, removedIndex));
                ActiveInput.States.RemoveAt(removedIndex);
            }
        }
    }

    #endregion

    public static event EventHandler StateChangedEvent;

    public event RoutedEventHandler StateRemoved
    {
        add { AddHandler(StateRemovedEvent, value); }
        remove { RemoveHandler(StateRemovedEvent, value); }
    }
    public static readonly RoutedEvent StateRemovedEvent = EventManager.RegisterRoutedEvent(
     "StateRemoved", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StateNavigator));

    /// <summary>If the selected state changes trigger the event so other elements will know they should update.</summary>
    private void cbState_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Static event with a null sender, so every listener hears of a selection change in any
        // navigator.
        if (StateChangedEvent != null)
            StateChangedEvent(null, new EventArgs());
    }

    #endregion
    #region Public member functions
    /// <summary>
    /// Hides the expandable advanced options controls.
    /// </summary>
    public void HideAdvancedOptions()
    {
        _analogSlider.Visibility = Visibility.Collapsed;
        _stateOptions.Visibility = Visibility.Collapsed;
    }
    #endregion

    #region Implementation of IDisposable

    ///<summary>
    ///Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    ///</summary>
    ///<filterpriority>2</filterpriority>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ///<summary>
    ///Nested disposal pattern. 
    ///</summary>
    protected virtual void Dispose(bool disposing) {
        // The owned controls are closed only on explicit disposal, not when called with disposing
        // false.
        if(disposing) {
            _stateOptions.Close();
            _analogSlider.Close();
        }
    }
    #endregion
}
}
