/*
 * Hosts the lightbar editing page: it imports a lightbar layout from an XML file, shows its
 * outputs in a LightbarControl, and lets the user assign, copy and paste flash patterns on the
 * selected outputs. A working UserPattern holds the combo box, phase and delay choices. Handlers
 * copy clones of it onto every selected CoreOutput whenever a setting changes, and selecting
 * lightheads loads the last selected output's pattern back into those controls. Lightbar length
 * and lock state come either from the file import here or from static CoreController events, and
 * the page reports additions and removals through its own static events. Dispose must be called to
 * detach from the CoreController events.
 */
#region References

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Alrano.CanCom.AmplifierIOModule;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.CanCom.Input;
using Alrano.CanCom.Output;
using Alrano.CanCom.Properties;
using Alrano.CanCom.State;
using Alrano.Infrastructure;
using Alrano.Utilities.Converters.Binding;
using Alrano.Utilities.Enums;
using Alrano.Utilities.ExtensionMethods;

#endregion

namespace Alrano.CanCom.Lightbar
{
    /// <summary>
    /// Interaction logic for LightbarPage.xaml
    /// </summary>
    public partial class LightbarPage : System.Windows.Controls.UserControl, IDisposable, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Fired whenever the lightbar is removed from the CommunicationTree
        /// So subscribers can dealwith notifying the user
        /// </summary>
        public static event EventHandler LightbarRemovedEvent;
        /// <summary>
        /// Fired whenever the lightbar is added to the CommunicationTree
        /// So subscribers can deal with notifying the user etc.
        /// </summary>
        public static event EventHandler<LightbarEventArgs> LightbarAddedEvent;
        
        /// <summary>
        /// OnPropertyChanged -- part of implementation of INotifyPropertyChanged interface.
        /// </summary>
        private void OnPropertyChanged(string propName)
        {
            // Raises PropertyChanged only when something has subscribed, so a page with no
            // listeners does nothing here.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        
        #endregion

        #region Commands

        /// <summary>
        /// Static commands shared by every page instance. Their CanExecute handlers below always
        /// report true, so this class never disables them.
        /// </summary>
        public static RoutedCommand CopyCommand = new RoutedCommand();
        public static RoutedCommand DeselectAllCommand = new RoutedCommand();
        public static RoutedCommand PasteCommand = new RoutedCommand();
        public static RoutedCommand SimulateCommand = new RoutedCommand();

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Registered in the static constructor. Only LightbarFileName gets explicit default
        /// metadata (an empty string); the others start at their type's default: null, false or an
        /// empty Thickness.
        /// </summary>
        public static readonly DependencyProperty ActiveConstrainedItemProperty;
        public static readonly DependencyProperty ActiveInputProperty;
        public static readonly DependencyProperty LightbarFileNameProperty;
        public static readonly DependencyProperty LightbarIsNonEditableProperty;
        public static readonly DependencyProperty LightbarMarginProperty;
        public static readonly DependencyProperty LightbarProperty;
        public static readonly DependencyProperty UserPatternProperty;
        public static readonly DependencyProperty SimulatorRunningProperty;

        #endregion

        #region Properties

        /// <summary>
        /// One dialog instance is kept for the page's lifetime so the FileOk handler attached in
        /// the constructor stays attached across imports.
        /// </summary>
        private OpenFileDialog openFileDialog = new OpenFileDialog();

        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained)GetValue(LightbarPage.ActiveConstrainedItemProperty); }
            set { SetValue(LightbarPage.ActiveConstrainedItemProperty, value); }
        }

        public string LightbarFileName
        {
            get { return (string)GetValue(LightbarFileNameProperty); }
            set { SetValue(LightbarFileNameProperty, value); }
        }

        public bool LightbarIsNonEditable
        {
            get { return (bool)GetValue(LightbarIsNonEditableProperty); }
            set { SetValue(LightbarIsNonEditableProperty, value); }
        }

        public LightbarControl Lightbar
        {
            get { return (LightbarControl)GetValue(LightbarProperty); }
            set { SetValue(LightbarProperty, value); }
        }

        public Thickness LightbarMargin
        {
            get { return (Thickness)GetValue(LightbarMarginProperty); }
            set { SetValue(LightbarMarginProperty, value); }
        }


        /// <summary>
        /// Set by CopyCommandExecute and read by PasteCommandExecute. It is null when nothing has
        /// been copied or the last copy attempt failed.
        /// </summary>
        public CoreFlashPattern PatternToCopy { get; set; }

        /// <summary>
        /// Static and shared by all pages. It is filled once from PatternReader.FlashPatterns and
        /// used both as the combo box source and for the lookup by DisplayName.
        /// </summary>
        static ObservableCollection<CoreFlashPattern> FlashPatterns { get; set; }

        /// <summary>
        /// Working pattern edited by the combo box, sliders and radio buttons. Its clones, not the
        /// object itself, are written onto the selected outputs.
        /// </summary>
        public CoreFlashPattern UserPattern
        {
            get { return (CoreFlashPattern)GetValue(UserPatternProperty); }
            set { SetValue(UserPatternProperty, value); }
        }

        public bool SimulatorRunning
        {
            get { return (bool)GetValue(SimulatorRunningProperty); }
            set { SetValue(SimulatorRunningProperty, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Registers the dependency properties once per type, before any instance can call GetValue
        /// or SetValue on them.
        /// </summary>
        static LightbarPage()
        {
            ActiveConstrainedItemProperty = DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(LightbarPage));
            ActiveInputProperty           = DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(LightbarPage));
            LightbarFileNameProperty      = DependencyProperty.Register("LightbarFileName", typeof(string), typeof(LightbarPage), new UIPropertyMetadata(string.Empty));
            LightbarIsNonEditableProperty = DependencyProperty.Register("LightbarIsNonEditable", typeof(bool), typeof(LightbarPage));
            LightbarMarginProperty        = DependencyProperty.Register("LightbarMargin", typeof(Thickness), typeof(LightbarPage));
            LightbarProperty              = DependencyProperty.Register("Lightbar", typeof(LightbarControl), typeof(LightbarPage));
            UserPatternProperty           = DependencyProperty.Register("UserPattern", typeof(CoreFlashPattern), typeof(LightbarPage));
            SimulatorRunningProperty      = DependencyProperty.Register("SimulatorRunning", typeof(bool), typeof(LightbarPage));

            FlashPatterns = PatternReader.FlashPatterns;
        }

        /// <summary>
        /// UserPattern is created first because handlers such as sliderDelay_ValueChanged and
        /// cbFlashPatterns_SelectionChanged write into it without a null check.
        /// </summary>
        public LightbarPage()
        {
            UserPattern = new CoreFlashPattern();
            InitializeComponent();

            //subscribe to the static core controller LightbarAddedFromFileOpenEvent
            CoreController.LightbarAddedFromFileOpenEvent += CoreController_LightbarAddedFromFileOpenEvent;
            CoreController.UpdateLightbarNonEditablePropertyEvent += CoreController_UpdateLightbarNonEditablePropertyEvent;

            // The combo box shows the static pattern list, so every page shows the same pattern
            // objects.
            this.cbFlashPatterns.ItemsSource = FlashPatterns;

            this.openFileDialog.FileOk += OpenFileDialog_FileOk;

            // Starts with phase 0 (asynchronous) and delay 0, the same state
            // RestoreDefaultOutputSettings returns to.
            this.rbAsyncronous.IsChecked = true;
            this.rb0MilliSec.IsChecked   = true;
            
            this.Lightbar = new LightbarControl();
            this.Lightbar.HorizontalAlignment = HorizontalAlignment.Left;

            // A width of 650 is the top of the length range that UpdateLightbarMargin handles.
            this.Lightbar.Width = 650;

            Binding b = new Binding()
            {
                Source = this,
                Path = new PropertyPath(ActiveInputProperty)
            };
            // Ties the control's ActiveInput to this page's ActiveInput, so assigning the page
            // property also reaches the lightbar control.
            Lightbar.SetBinding(LightbarControl.ActiveInputProperty, b);

            this.gridImportedLightbarContent.Children.Add(this.Lightbar);
        }

        /// <summary>
        /// Applies a lightbar opened from a project file. It takes length and auto high/low from
        /// the event args, recomputes the margin, syncs the lock state, then re-raises the page's
        /// own LightbarAddedEvent with the control as sender.
        /// </summary>
        private void CoreController_LightbarAddedFromFileOpenEvent(object sender, LightbarEventArgs e)
        {
            this.Lightbar.Length = e.LightbarLength;
            this.Lightbar.AutoHighLow = e.AutoHighLow;

            //update the lightbar margin
            this.LightbarMargin = UpdateLightbarMargin(this.Lightbar.Length);

            //update the non editable property
            this.LightbarIsNonEditable = CoreState.LightbarLocked;

            //We also need to notify parent
            if (LightbarPage.LightbarAddedEvent != null)
            {
                LightbarPage.LightbarAddedEvent(this.Lightbar, new LightbarEventArgs { AutoHighLow = this.Lightbar.AutoHighLow, LightbarLength = this.Lightbar.Length });
            }
        }

        /// <summary>
        /// Keeps the non-editable flag in step with CoreState.LightbarLocked whenever the
        /// controller reports a change.
        /// </summary>
        private void CoreController_UpdateLightbarNonEditablePropertyEvent(object sender, EventArgs e)
        {
            this.LightbarIsNonEditable = CoreState.LightbarLocked;
        }

        #endregion

        #region CommandExecuted
        private void CopyCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Copying needs exactly one selected output. Two or more shows CopyError1 and none shows
        /// CopyError2. PatternToCopy is cleared first, so after a failed copy a paste reports that
        /// nothing was copied.
        /// </summary>
        private void CopyCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.PatternToCopy = null;

            if (this.Lightbar.SelectedItems.Count > 1)
            {
                CopyError1 copyError1 = new CopyError1();
                copyError1.ShowDialog();
            }
            else if (this.Lightbar.SelectedItems.Count < 1)
            {
                CopyError2 copyError2 = new CopyError2();
                copyError2.ShowDialog();
            }
            else
            {
                // Clearing the combo box selection raises SelectionChanged with no selected item,
                // which that handler ignores, so the selected output is not rewritten here.
                this.cbFlashPatterns.SelectedIndex = -1;
                // Stores a reference to the output's pattern. Paste clones it, so later pastes get
                // the pattern as it is at paste time.
                this.PatternToCopy = ((CoreOutput)Lightbar.SelectedItems[0]).OutputPattern;
            }
        }

        private void DeselectAllCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Drops the selection and puts the pattern controls back to their defaults. UserPattern
        /// itself is left unchanged.
        /// </summary>
        private void DeselectAllCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.Lightbar.ClearSelectedItems();
            this.RestoreDefaultOutputSettings();
        }

        private void PasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Paste needs a copied pattern (otherwise CopyError2) and at least one selected output
        /// (otherwise PasteError). Unlike other pattern updates, it overwrites each output's
        /// constraint with the copied one.
        /// </summary>
        private void PasteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.PatternToCopy != null)
            {
                if (this.Lightbar.SelectedItems.Count < 1)
                {
                    PasteError pasteError = new PasteError();
                    pasteError.ShowDialog();
                }
                else
                {
                    UpdateSelectedPatternsWithConstraint(this.PatternToCopy);
                }
            }
            else
            {
                CopyError2 copyError2 = new CopyError2();
                copyError2.ShowDialog();
            }
        }

        private void SimulateCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Acts only when the command comes from a ToggleButton. Its checked state starts the
        /// lightbar simulation and its unchecked state stops it.
        /// </summary>
        private void SimulateCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleButton tb = e.OriginalSource as ToggleButton;
            if (tb != null)
            {
                if ((bool)tb.IsChecked)
                {
                    this.Lightbar.Simulate(PatternTimerState.Start);
                }
                else
                {
                    this.Lightbar.Simulate(PatternTimerState.Stop);
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Clears the selection only when there is one, so an empty or null selection list is left
        /// untouched.
        /// </summary>
        public void ClearSelectedLightheads()
        {
            if (this.Lightbar.SelectedItems != null && this.Lightbar.SelectedItems.Count > 0)
            {
                this.Lightbar.ClearSelectedItems();
            }
        }

        /// <summary>
        /// Resets the controls to no pattern, phase 0 and delay 0. Setting the radio buttons and
        /// sliders can in turn run their Checked and ValueChanged handlers, which write into
        /// UserPattern and the selected outputs.
        /// </summary>
        private void RestoreDefaultOutputSettings()
        {
            this.cbFlashPatterns.SelectedIndex = -1;
            this.rbAsyncronous.IsChecked       = true;
            this.rb0MilliSec.IsChecked         = true;
            this.sliderPhase.Value             = 0;
            this.sliderDelay.Value             = 0;
        }
        
        /// <summary>
        /// The dialog is modal. The import itself happens in OpenFileDialog_FileOk, which runs only
        /// when the user accepts a file.
        /// </summary>
        private void ShowImportLightbarDialog()
        {
            this.openFileDialog.Filter = Properties.Resources.canComBarImportExtension + Properties.Resources.allFilesDialogString;
            this.openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            this.openFileDialog.RestoreDirectory = true;

            this.openFileDialog.ShowDialog();
        }

        /// <summary>
        /// Given the LightbarLength parameter determin the appropriate
        /// Lightbar margin
        /// </summary>
        public Thickness UpdateLightbarMargin(int length)
        {
            // Shorter bars get a larger left margin. For example, length 620 gives 20, 580 gives
            // 70 and 520 gives 130. Any length of 500 or less, or above 650, falls to the last
            // branch and gives 185. The top margin is always 75.
            if (length <= 650 && length > 600)
            {
                return new Thickness(20, 75, 0, 0);
            }

           else if (length <= 600 && length > 550)
            {
                return  new Thickness(70, 75, 0, 0);
            }

            else if (length <= 550 && length > 500)
            {
                return new Thickness(130, 75, 0, 0);
                
            }

            else
            {
                return new Thickness(185, 75, 0, 0);
            }            
        }

        /// <summary>
        /// Loads a pattern into the controls. UserPattern becomes a clone before the combo box
        /// index is set, because that index change can raise cbFlashPatterns_SelectionChanged,
        /// which copies fields into UserPattern and pushes it to the selected outputs.
        /// </summary>
        private void UpdatePatternSettingsWithSelectedPattern(CoreFlashPattern pattern)
        {
            ValueToPatternPhaseConverter converter = new ValueToPatternPhaseConverter();

            UserPattern = pattern.Clone() as CoreFlashPattern;

            //Find the index of the pattern object matching the DisplayName of the current pattern
            this.cbFlashPatterns.SelectedIndex = FlashPatterns.IndexOf(FlashPatterns.Find(p => p.DisplayName == pattern.DisplayName));

            // The index is -1 when no pattern in FlashPatterns has the same DisplayName. In that
            // case the controls and UserPattern go back to a blank state instead.
            if (this.cbFlashPatterns.SelectedIndex != -1)
            {
                // A fresh clone replaces whatever the SelectionChanged handler wrote into
                // UserPattern, so it again matches the loaded pattern's phase and delay.
                UserPattern = pattern.Clone() as CoreFlashPattern;

                // Phase0 maps to the asynchronous button and Phase180 to the synchronous one. Any
                // other phase selects the custom phase button.
                if (pattern.Phase == PatternPhase.Phase0)
                {
                    this.rbAsyncronous.IsChecked = true;
                }
                else if (pattern.Phase == PatternPhase.Phase180)
                {
                    this.rbSyncronous.IsChecked = true;
                }
                else
                {
                    this.rbCustomPhase.IsChecked = true;
                }

                // A delay of 0 or 10 selects its fixed button; any other value, for example 25,
                // selects the custom delay button.
                if (pattern.Delay == 0)
                {
                    this.rb0MilliSec.IsChecked = true;
                }
                else if (pattern.Delay == 10)
                {
                    this.rb10MilliSec.IsChecked = true;
                }
                else
                {
                    this.rbCustomDelay.IsChecked = true;
                }
            }
            else
            {
                UserPattern = new CoreFlashPattern();
                RestoreDefaultOutputSettings();
            }
        }
        
        /// <summary>
        /// Writes a clone of the pattern to every selected output while keeping each output's
        /// existing constraint. The constraint is kept only when the new pattern's id is not None;
        /// a None pattern keeps the constraint carried by the clone.
        /// </summary>
        private void UpdateSelectedPatterns(CoreFlashPattern updatedPattern)
        {
            foreach (CoreOutput output in this.Lightbar.SelectedItems)
            {
                var constraint = output.OutputPattern.Constraint;
                output.OutputPattern = updatedPattern.Clone() as CoreFlashPattern;

                //if the pattern is not a don't care pattern restore the constraint of the original pattern the user pattern contains a helper constraint
                if (output.OutputPattern.FlashPatternId != FlashPatternTellarelId.None)
                {
                    output.OutputPattern.Constraint = constraint;
                }
            }
        }

        /// <summary>
        /// Replaces each selected output's pattern with a clone, including the constraint of the
        /// source pattern. Paste uses this path.
        /// </summary>
        private void UpdateSelectedPatternsWithConstraint(CoreFlashPattern updatedPattern)
        {
            foreach (CoreOutput output in this.Lightbar.SelectedItems)
            {
                output.OutputPattern = updatedPattern.Clone() as CoreFlashPattern;
            }
        }

        #endregion        

        #region EventHandlers
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            this.ShowImportLightbarDialog();
        }

        /// <summary>
        /// Tears down the current lightbar: it clears the file name, tooltip, selection, the active
        /// state's lightbar patterns and the shared CoreState outputs. It also runs with null
        /// arguments from the import handler before a new file's outputs are installed.
        /// </summary>
        private void btnRemoveLightbar_Click(object sender, RoutedEventArgs e)
        {
            UserPattern = new CoreFlashPattern();
            LightbarFileName = string.Empty;
            this.lblImportedLightbarDesc.ToolTip = string.Empty;
            this.Lightbar.ClearSelectedItems();
            ActiveInput.ActiveState.LightbarPatterns.Clear();
            CoreState.LightbarOutputs.Clear();

            //clear the subscribers
            if (LightbarRemovedEvent != null)
            {
                // The lightbar control is passed as sender so subscribers can tell which control
                // was cleared.
                LightbarRemovedEvent(this.Lightbar, new EventArgs());
            }

            ActiveConstrainedItem = null;
            // Takes the lock state from CoreState. An import that follows overwrites it from the
            // file's output colors.
            this.LightbarIsNonEditable = CoreState.LightbarLocked;
        }

        /// <summary>
        /// Clears the pattern on the selected outputs by pushing a blank UserPattern, with controls
        /// reset to their defaults.
        /// </summary>
        private void btnRemovePattern_Click(object sender, RoutedEventArgs e)
        {
            UserPattern = new CoreFlashPattern();
            this.RestoreDefaultOutputSettings();
            this.UpdateSelectedPatterns(UserPattern);
            this.ActiveConstrainedItem = null;
        }

        /// <summary>
        /// Copies only the identity fields (name, icon, firmware name, id, definitions) into
        /// UserPattern, so the phase and delay the user already chose are kept. The pattern is then
        /// pushed to all selected outputs.
        /// </summary>
        private void cbFlashPatterns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CoreFlashPattern pattern = this.cbFlashPatterns.SelectedItem as CoreFlashPattern;
            if (pattern != null)
            {
                UserPattern.DisplayName = pattern.DisplayName;
                UserPattern.Icon = pattern.Icon;
                UserPattern.FirmwareName = pattern.FirmwareName;
                UserPattern.FlashPatternId = pattern.FlashPatternId;
                UserPattern.PatternDefinitions = pattern.PatternDefinitions;

                this.UpdateSelectedPatterns(UserPattern);
                // The constrained item is refreshed only when one was already active. It becomes
                // the pattern of the last selected output, or null if nothing is selected.
                if (ActiveConstrainedItem != null)
                {
                    ActiveConstrainedItem = this.Lightbar.SelectedItems.Count == 0 ? null : ((CoreOutput)this.Lightbar.SelectedItems[this.Lightbar.SelectedItems.Count - 1]).OutputPattern;
                }
            }
        }

        /// <summary>
        /// Reacts to a lighthead toggle. With nothing selected it resets everything and returns
        /// early.
        /// </summary>
        private void LightHead_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ToggleButton toggleButton = e.OriginalSource as ToggleButton;
            ImportLightbarOutput impLightbarOutput = toggleButton.DataContext as ImportLightbarOutput;

            if (impLightbarOutput != null)
            {
                if (this.Lightbar.SelectedItems.Count == 0)
                {
                    this.RestoreDefaultOutputSettings();
                    UserPattern = new CoreFlashPattern();
                    ActiveConstrainedItem = null;
                    return;
                }

                // Groups the selected outputs by LinqExpressionHelper. One group means they all
                // share equal pattern settings, so those settings can be shown. Several groups
                // clear the combo box instead. For example, two outputs with the same pattern but
                // different delays give two groups if the helper includes the delay.
                var patternGroups = (from output in this.Lightbar.SelectedItems.Cast<ImportLightbarOutput>() group output by output.OutputPattern.LinqExpressionHelper into outputGroup select outputGroup);
                if (patternGroups.Count() == 1)
                {
                    this.UpdatePatternSettingsWithSelectedPattern(((CoreOutput)this.Lightbar.SelectedItems[this.Lightbar.SelectedItems.Count - 1]).OutputPattern);
                }
                else
                {
                    this.cbFlashPatterns.SelectedIndex = -1;
                }

                // The last selected output's pattern becomes the active constrained item whether
                // or not the selection shares one pattern.
                ActiveConstrainedItem = ((CoreOutput)this.Lightbar.SelectedItems[this.Lightbar.SelectedItems.Count - 1]).OutputPattern;
            }
        }

        /// <summary>
        /// Clean up the lightbarpage -- critical to be able unsubscribe
        /// to subcribed events etc.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing matters because the CoreController events are static: while
            // subscribed, they keep this page reachable and keep calling its handlers.
            this.Dispose(true);
            //tell the GC not to call it's finalize method when it cleans this up
            //because we've already done the clean up work in in first time Dispose
            //was called
            GC.SuppressFinalize(this); 
        }

        /// <summary>
        /// dispose method
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            //disposing && call dispose
            if (disposing)
            {
                CoreController.LightbarAddedFromFileOpenEvent -= CoreController_LightbarAddedFromFileOpenEvent;
                CoreController.UpdateLightbarNonEditablePropertyEvent -= CoreController_UpdateLightbarNonEditablePropertyEvent;
            }
        }

        /// <summary>
        /// Imports a lightbar file. A file name that does not contain the lightbar extension is
        /// rejected with the NonBXR dialog. Otherwise the file must parse as XML with a root whose
        /// name matches the expected root name, ignoring case.
        /// </summary>
        private void OpenFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            OpenFileDialog openFileDialog = sender as OpenFileDialog;
            if (!Path.GetFileName(openFileDialog.FileName).Contains(Properties.Resources.canComLightbarExtension))
            {
                NonBXR nonBXR = new NonBXR();
                nonBXR.ShowDialog();
            }
            else
            {
                XmlDocument reader = new XmlDocument();
                // Without a resolver, XmlDocument does not fetch external DTDs or entities
                // referenced by the file.
                reader.XmlResolver = null;
                try
                {
                    reader.Load(openFileDialog.FileName);
                }
                catch (Exception)
                {
                    InvalidLightbarFile invalidLightbarFile = new InvalidLightbarFile();
                    invalidLightbarFile.ShowDialog();
                    return;
                }

                //if the root element in the XML is not BXR
                if (String.Compare(reader.DocumentElement.Name, Properties.Resources.bxrRootElementName, true) != 0)
                {
                    InvalidLightbarFile invalidLightbarFile = new InvalidLightbarFile();
                    invalidLightbarFile.ShowDialog();
                }
                else
                {
                    // Outputs are built into a local list first, so a file that fails part way
                    // leaves the current CoreState outputs in place. Length and AutoHighLow may
                    // already have been applied by then.
                    ObservableCollection<ImportLightbarOutput> loadlightbar = new ObservableCollection<ImportLightbarOutput>();
                    XmlAttributeCollection attributes = reader.DocumentElement.Attributes;

                    try
                    {
                    foreach (XmlAttribute attr in attributes)
                    {
                        if (attr.Name == "Length")
                        {
                            this.Lightbar.Length = int.Parse(reader.DocumentElement.Attributes["Length"].Value);
                        }
                        else if (attr.Name == "AutoHighLow")
                        {
                            // Any nonzero AutoHighLow value counts as true; "0" gives false.
                            this.Lightbar.AutoHighLow = int.Parse(reader.DocumentElement.Attributes["AutoHighLow"].Value) != 0;
                        }
                    }
                    
                    //update the lightbar margin
                    this.LightbarMargin = UpdateLightbarMargin(this.Lightbar.Length);

                    XmlNodeList xmlNodeList = reader.GetElementsByTagName("Output");
                    foreach (XmlNode node in xmlNodeList)
                    {
                        // A missing Rectangle, Angle, Color, LampMapping or duty-cycle attribute,
                        // or a non-numeric value, throws from here and the file is rejected below.
                        string rectString = node.Attributes["Rectangle"].Value;
                        // Keeps only digits and commas before splitting. For example,
                        // "{X=10,Y=20,Width=30,Height=40}" becomes "10,20,30,40", read as X, Y,
                        // width and height.
                        rectString = Regex.Replace(rectString, @"[^\d\,]", "");
                        string[] splitRecString = rectString.Split(",".ToCharArray());

                        int angle = int.Parse(node.Attributes["Angle"].Value);
                        Rectangle rect = new Rectangle(int.Parse(splitRecString[0]), int.Parse(splitRecString[1]), int.Parse(splitRecString[2]), int.Parse(splitRecString[3]));

                        ImportLightbarOutput importLightbarOutput = new ImportLightbarOutput()
                        {
                            Color                      = new AlranoColor((AlranoColor.Colors)int.Parse(node.Attributes["Color"].Value)),
                            BitmapIndex                = (byte)int.Parse(node.Attributes["LampMapping"].Value),
                            FlashingMaximumDutyCycle   = byte.Parse(node.Attributes["FlashingMaximumDutyCycle"].Value),
                            SteadyMaximumDutyCycle     = byte.Parse(node.Attributes["SteadyMaximumDutyCycle"].Value),
                            LowPowerDutyCycle          = byte.Parse(node.Attributes["LowPowerDutyCycle"].Value),
                            EceLowPowerDutyCycle       = byte.Parse(node.Attributes["EceLowPowerDutyCycle"].Value)
                        };

                        // Each output is placed relative to the previously read output. The first
                        // one, having no predecessor, is passed itself.
                        importLightbarOutput.RefactorOutput(angle, rect, loadlightbar.Count > 0 ? loadlightbar[loadlightbar.Count - 1] : importLightbarOutput);

                        loadlightbar.Add(importLightbarOutput);
                    }
                    }
                    catch (Exception)
                    {
                        InvalidLightbarFile invalidLightbarFile = new InvalidLightbarFile();
                        invalidLightbarFile.ShowDialog();
                        return;
                    }

                    // Only after the whole file has parsed is the old lightbar cleared and the new
                    // one installed.
                    btnRemoveLightbar_Click(null, null);

                    LightbarFileName = Path.GetFileName(openFileDialog.FileName);
                    this.lblImportedLightbarDesc.ToolTip = openFileDialog.FileName;

                    // The bar counts as non-editable unless at least one output has a color other
                    // than None. The loop stops at the first such output.
                    this.LightbarIsNonEditable = true;
                    foreach (ImportLightbarOutput output in loadlightbar)
                    {
                        if (output.Color.Color != AlranoColor.Colors.None)
                        {
                            this.LightbarIsNonEditable = false;
                            break;
                        }
                    }

                    // Replaces the shared output list with the imported outputs, in file order.
                    CoreState.LightbarOutputs.Clear();
                    CoreState.LightbarOutputs.AddRange(loadlightbar);

                    //We also need to notify parent
                    if (LightbarAddedEvent != null)
                    {
                        // Notifies subscribers with the control as sender, the same way the
                        // project-file path does.
                        LightbarAddedEvent(this.Lightbar, new LightbarEventArgs { AutoHighLow = this.Lightbar.AutoHighLow, LightbarLength = this.Lightbar.Length });
                    }
                }
            }
        }

        /// <summary>
        /// Turns the fixed delay buttons into slider values (0 or 10). The custom button leaves the
        /// slider where it is.
        /// </summary>
        private void rbDelay_Checked(object sender, RoutedEventArgs e)
        {
            if (rb0MilliSec.IsChecked == true)
            {
                sliderDelay.Value = 0;
            }

            if (rb10MilliSec.IsChecked == true)
            {
                sliderDelay.Value = 10;
            }
        }

        /// <summary>
        /// Turns the fixed phase buttons into slider values: asynchronous gives 0 and synchronous
        /// gives 180. The custom button leaves the slider as is.
        /// </summary>
        private void rbPhase_Checked(object sender, RoutedEventArgs e)
        {
            if (rbAsyncronous.IsChecked == true)
            {
                sliderPhase.Value = 0;
            }

            if (rbSyncronous.IsChecked == true)
            {
                sliderPhase.Value = 180;
            }
        }

        private void sliderDelay_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Rounds the slider to a whole number before storing it as a byte delay. For example,
            // 9.6 becomes 10, which is then shown in DelayNumber and pushed to the selected
            // outputs.
            var val = Math.Round(e.NewValue);
            DelayNumber.Text = val.ToString();
            UserPattern.Delay = (byte)val;
            this.UpdateSelectedPatterns(UserPattern);
        }

        private void sliderPhase_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only re-pushes UserPattern to the selected outputs; this handler does not write the
            // phase value into UserPattern.
            this.UpdateSelectedPatterns(UserPattern);
        }
        #endregion        
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
