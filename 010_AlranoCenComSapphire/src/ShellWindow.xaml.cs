/*
 * Hosts the main window of a configuration editor. It wires routed commands and keyboard shortcuts
 * to handlers that create, open, save, print and transfer a controller configuration held in a
 * ShellWindowViewModel, and it applies and saves the visual theme. Every file or device operation
 * goes through viewModel, and ClearOldConfiguration can swap that view model for a new one and
 * rebind DataContext, so handlers read this.viewModel afresh each time. Actions that would discard
 * work first call PromptUserToSaveChanges, which compares the controller's checksum with
 * CurrentCrc and may run Save As, then reads lastSaveAsSucceeded for the outcome. Closing the
 * window disposes it, which saves settings and disposes the view model.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Alrano.Infrastructure;
using Alrano.CenCom.Sapphire.ViewModel;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Alrano.IO.Input;
using Alrano.Infrastructure.Controls.AlranoWindow;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Infrastructure.Controls;
using System.Globalization;
using System.IO;
#endregion
namespace Alrano.CenCom.Sapphire
{
    /// <summary>
    /// Interaction logic for ShellWindow.xaml
    /// </summary>
    public partial class ShellWindow : Window, IDisposable
    {
        #region Fields
        /// <summary>
        /// Guards Dispose(bool) so the cleanup inside it runs at most once; settings are still
        /// saved on each call.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Starts empty, so the first ChangeTheme call with any non-empty name differs from it and
        /// applies the theme.
        /// </summary>
        private string currentThemeName = string.Empty;
        /// <summary>
        /// Set by SaveFileAsCommandExecuted and read by PromptUserToSaveChanges right after calling
        /// it, because the command handler returns nothing; it is cleared at the start of every
        /// Save As, so a cancelled dialog or a failed write reads as false.
        /// </summary>
        private bool lastSaveAsSucceeded;
        /// <summary>
        /// Replaced by ClearOldConfiguration when a controller already exists, so code must read
        /// this field each time instead of holding an earlier instance.
        /// </summary>
        private ShellWindowViewModel viewModel = new ShellWindowViewModel();
        //-----------------------------------------------------------------------------
        #endregion
        #region Constructor
        //-----------------------------------------------------------------------------
        public ShellWindow(string directOpenPath)
        {
            // Must run before the handlers and bindings below, so that the members declared in
            // XAML exist before anything touches them.
            this.InitializeComponent();
            // Closed leads to Dispose, and Dispose removes these three handlers again.
            this.Closed += this.ShellWindow_Closed;
            this.Loaded += this.ShellWindow_Loaded;
            this.SourceInitialized += this.ShellWindow_SourceInitialized;
            this.InitializeCommandBindings();
            // Applies the saved theme; a null or empty saved name makes ChangeTheme throw
            // ArgumentException, which escapes the constructor.
            this.ChangeTheme(Settings.Default.CurrentThemeName);
            this.DataContext = this.viewModel;
            // A non-empty start-up path is loaded only after DataContext is set, so the bindings
            // show the loaded state; an empty one leaves the blank configuration.
            if (!string.IsNullOrEmpty(directOpenPath))
                this.OpenFile(directOpenPath);
        }
        //-----------------------------------------------------------------------------
        private void InitializeCommandBindings()
        {
            // Command bindings go onto Application.Current.MainWindow rather than this window, so
            // that property must be non-null when the constructor runs; keyboard gestures, by
            // contrast, go on this window's InputBindings.
            CommandBinding aboutBinding = new CommandBinding(GlobalCommands.AboutCommand, this.AboutCommand_Executed);
            Application.Current.MainWindow.CommandBindings.Add(aboutBinding);
            CommandBinding changeThemeCheckBoxBinding = new CommandBinding(GlobalCommands.ChangeThemeCheckBoxCommand, this.ChangeThemeCheckboxCommandExecuted);
            Application.Current.MainWindow.CommandBindings.Add(changeThemeCheckBoxBinding);
            CommandBinding changeThemeBinding = new CommandBinding(GlobalCommands.ChangeThemeCommand, this.ChangeThemeCommand_Executed);
            Application.Current.MainWindow.CommandBindings.Add(changeThemeBinding);
            // Close is paired with Alt+F4 below, so that key also goes through
            // CloseApplicationCommandExecuted and its save prompt.
            CommandBinding closeBinding = new CommandBinding(ApplicationCommands.Close, this.CloseApplicationCommandExecuted, this.CloseApplicationCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(closeBinding);
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Close, new KeyGesture(Key.F4, ModifierKeys.Alt)));
            CommandBinding extractBinding = new CommandBinding(GlobalCommands.ExtractConfigurationCommand, this.ExtractConfigurationCommandExecuted, this.ExtractConfigurationCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(extractBinding);
            // Only New, Open, Save and Close get keyboard gestures here (Ctrl+N, Ctrl+O, Ctrl+S,
            // Alt+F4); the remaining commands have bindings but no shortcut.
            CommandBinding newBinding = new CommandBinding(ApplicationCommands.New, this.NewFileCommandExecuted, this.NewFileCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(newBinding);
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.New, new KeyGesture(Key.N, ModifierKeys.Control)));
            CommandBinding openBinding = new CommandBinding(ApplicationCommands.Open, this.OpenFileCommandExecuted, this.OpenFileCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(openBinding);
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Open, new KeyGesture(Key.O, ModifierKeys.Control)));
            CommandBinding printBinding = new CommandBinding(ApplicationCommands.Print, this.PrintCommand_Exectued, this.PrintCommand_CanExecute);
            Application.Current.MainWindow.CommandBindings.Add(printBinding);
            CommandBinding printPreviewBinding = new CommandBinding(ApplicationCommands.PrintPreview, this.PrintPreviewCommand_Executed, this.PrintPreviewCommand_CanExecute);
            Application.Current.MainWindow.CommandBindings.Add(printPreviewBinding);
            CommandBinding saveBinding = new CommandBinding(ApplicationCommands.Save, this.SaveFileCommandExecuted, this.SaveFileCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(saveBinding);
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Save, new KeyGesture(Key.S, ModifierKeys.Control)));
            CommandBinding saveAsBinding = new CommandBinding(ApplicationCommands.SaveAs, this.SaveFileAsCommandExecuted, this.SaveFileAsCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(saveAsBinding);
            CommandBinding transferBinding = new CommandBinding(GlobalCommands.TransferConfigurationCommand, this.TransferConfigurationCommandExecuted, this.TransferConfigurationCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(transferBinding);
        } // InitializeCommandBindings()
        //-----------------------------------------------------------------------------
        #endregion
        #region Events
        //-----------------------------------------------------------------------------
        private void AboutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Shows the about box modally, centred on this window; the handler waits until it
            // closes.
            new AboutWindow() { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        } // AboutCommand_Executed(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void ChangeThemeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A null argument is rejected; otherwise e.Parameter is cast straight to string, so a
            // non-string parameter throws InvalidCastException and a null one reaches ChangeTheme,
            // which throws ArgumentException.
            if (e == null)
                throw new ArgumentNullException(Strings.EParameter, Strings.ThemeNameNotSpecifiedMessage);
            this.ChangeTheme((string)e.Parameter);
        } // ChangeThemeCommand_Executed(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void ChangeThemeCheckboxCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Given a MenuItem as parameter, ticks it when its CommandParameter equals the current
            // theme name ignoring case (a saved "blue" ticks an item carrying "Blue") and unticks
            // it otherwise; any other parameter is ignored.
            if (e != null &&
                e.Parameter != null &&
                e.Parameter is MenuItem)
            {
                MenuItem menuItem = e.Parameter as MenuItem;
                // The cast throws InvalidCastException if the item's CommandParameter is a
                // non-string object; a null parameter leaves IsChecked unchanged.
                string themeName = (string)menuItem.CommandParameter;
                if (themeName != null)
                    menuItem.IsChecked = string.Compare(themeName, Settings.Default.CurrentThemeName, true, CultureInfo.CurrentCulture) == 0;
            }
        } // ChangeThemeCheckboxCommandExecuted(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void CloseApplicationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The default is enabled; closing is blocked only when a configuration and a
            // communication object both exist and the latter reports IsBusy. Extract, New and Open
            // use the same test.
            if (e == null)
                return;
            e.CanExecute = true;
            if (this.viewModel == null)
                return;
            if (this.viewModel.Configuration == null)
                return;
            if (viewModel.AsynchronousCommunication == null)
                return;
            if (viewModel.AsynchronousCommunication.IsBusy == false)
                return;
            e.CanExecute = false;
        } // CloseApplicationCommandCanExecute(object, CanExecuteRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void CloseApplicationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // False means the user cancelled or Save As did not write the file, so nothing is
            // closed.
            if (!this.PromptUserToSaveChanges())
                return;
            this.mainWindow.Close();
        } // CloseApplicationCommandExecuted(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private bool CreateCommandCanExecute()
        {
            // Unlike the routed-command checks, this has no default-enabled path: the command is
            // usable only with a configuration and an idle communication object.
            if (this.viewModel == null)
                return false;
            if (this.viewModel.Configuration == null)
                return false;
            if (viewModel.AsynchronousCommunication == null)
                return false;
            if (viewModel.AsynchronousCommunication.IsBusy == true)
                return false;
            return true;
        } // CreateCommandCanExecute()
        //-----------------------------------------------------------------------------
        private void CreateCommandExecuted()
        {
            // Fixes the control head to Series4 before handing over, so
            // HardwareSelectedCommandExecuted assembles for that head; the welcome text is posted
            // only after that finishes.
            this.viewModel.Configuration.ControlHeadIdentifier = Alrano.IO.Enums.ControlHeadIdentifier.Series4;
            this.HardwareSelectedCommandExecuted();
            this.viewModel.StatusBarViewModel.UpdateStatusBar(Strings.WelcomeMessage);
        } // CreateCommandExecuted()
        //-----------------------------------------------------------------------------
        public void ExtractConfigurationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
                return;
            e.CanExecute = true;
            if (this.viewModel == null)
                return;
            if (this.viewModel.Configuration == null)
                return;
            if (viewModel.AsynchronousCommunication == null)
                return;
            if (viewModel.AsynchronousCommunication.IsBusy == false)
                return;
            e.CanExecute = false;
        } // ExtractConfigurationCommandCanExecute(object, CanExecuteRoutedEventArgs)
        //-----------------------------------------------------------------------------
        public void ExtractConfigurationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With no communication object this throws to the command system instead of reporting
            // on the status bar.
            if (this.viewModel.AsynchronousCommunication == null)
                throw new ArgumentNullException(Strings.AsynchronousCommunicationParameter);
            if (!this.PromptUserToSaveChanges())
                return;
            // The wait cursor set here is not cleared anywhere in this method.
            Mouse.OverrideCursor = Cursors.Wait;
            // Clearing comes before ProductId is set, because ClearOldConfiguration may replace
            // the view model, and the value has to land on the communication object that then
            // performs the read.
            this.ClearOldConfiguration();
            viewModel.AsynchronousCommunication.ProductId = 19;
            this.viewModel.AsynchronousCommunication.ReadConfiguration();
            FocusManager.SetFocusedElement(this.mainWindow, this.mainWindow);
        } // ExtractConfigurationCommandExecuted(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private bool HardwareSelectedCommandCanExecute()
        {
            // Enabled only once a configuration exists and its ControlHeadIdentifier is anything
            // other than Unknown.
            if (this.viewModel == null)
                return false;
            if (this.viewModel.Configuration == null)
                return false;
            if (viewModel.Configuration.ControlHeadIdentifier == Alrano.IO.Enums.ControlHeadIdentifier.Unknown)
                return false;
            return true;
        } // HardwareSelectedCommandCanExecute()
        //-----------------------------------------------------------------------------
        public void HardwareSelectedCommandExecuted()
        {
            if (this.viewModel.Configuration == null)
                throw new ArgumentNullException(Strings.ConfigurationParameter);
            Mouse.OverrideCursor = Cursors.Wait;
            // With the default-lightbar option, the built-in resource is loaded through OpenFile,
            // which also builds, navigates and resets the cursor. Otherwise an empty system is
            // assembled for the chosen head, built once and the Program page is shown.
            if (this.viewModel.WelcomeViewModel.IncludeDefaultLightbar == true)
            {
                this.OpenFile(Properties.Resources.FullDefaultWithLightbar);
            }
            else
            {
                this.viewModel.Configuration.AssembleSystem();
                // The returned bytes are discarded here; OpenFile makes the same call after
                // assembling.
                this.viewModel.Configuration.Controller.Build(Alrano.IO.Enums.ByteOrder.LittleEndian, true);
                this.viewModel.NavigateCommand.Execute(Enums.MainNavigationPage.Program);
            }
            // Cleared after either branch; OpenFile also clears it, including on failure.
            Mouse.OverrideCursor = null;
            FocusManager.SetFocusedElement(this.mainWindow, this.mainWindow);
        } // HardwareSelectedCommandExecuted()
        //-----------------------------------------------------------------------------
        public void NewFileCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
                return;
            e.CanExecute = true;
            if (this.viewModel == null)
                return;
            if (this.viewModel.Configuration == null)
                return;
            if (viewModel.AsynchronousCommunication == null)
                return;
            if (viewModel.AsynchronousCommunication.IsBusy == false)
                return;
            e.CanExecute = false;
        } // NewFileCommandCanExecute(object, CanExecuteRoutedEventArgs)
        //-----------------------------------------------------------------------------
        public void NewFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A null configuration throws here, before the prompt and before ClearOldConfiguration
            // is reached.
            if (this.viewModel.Configuration == null)
                throw new ArgumentNullException(Strings.ConfigurationParameter);
            if (this.PromptUserToSaveChanges() == false)
                return;
            Mouse.OverrideCursor = Cursors.Wait;
            // If no controller exists yet, ClearOldConfiguration does nothing, so New on a fresh
            // window keeps the same view model.
            this.ClearOldConfiguration();
            Mouse.OverrideCursor = null;
            FocusManager.SetFocusedElement(this.mainWindow, this.mainWindow);
        } // NewFileCommandExecuted(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        public void OpenFileCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
                return;
            e.CanExecute = true;
            if (this.viewModel == null)
                return;
            if (this.viewModel.Configuration == null)
                return;
            if (viewModel.AsynchronousCommunication == null)
                return;
            if (viewModel.AsynchronousCommunication.IsBusy == false)
                return;
            e.CanExecute = false;
        } // OpenFileCommandCanExecute(object, CanExecuteRoutedEventArgs)
        //-----------------------------------------------------------------------------
        public void OpenFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The prompt comes before the file dialog, so cancelling it never shows the picker.
            if (!this.PromptUserToSaveChanges())
                return;
            OpenFileDialog dlg = GlobalMethods.GetOpenFileDialog(true, true, true, Strings.FileDialogCenComFilter);
            dlg.ShowDialog();
            // The dialog result is not checked; OpenFile(string) returns at once when FileName is
            // null or empty, leaving the current configuration as it was.
            this.OpenFile(dlg.FileName);
            FocusManager.SetFocusedElement(this.mainWindow, this.mainWindow);
        } // OpenFileCommandExecuted(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void PrintCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
                return;
            // The default is disabled; printing needs a configuration with a controller and an
            // idle communication object. Preview, Save, Save As and Transfer use the same test.
            e.CanExecute = false;
            if (this.viewModel == null)
                return;
            if (this.viewModel.Configuration == null)
                return;
            if (this.viewModel.Configuration.Controller == null)
                return;
            if (viewModel.AsynchronousCommunication == null)
                return;
            if (viewModel.AsynchronousCommunication.IsBusy == true)
                return;
            e.CanExecute = true;
        } // PrintCommand_CanExecute(object, CanExecuteRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void PrintCommand_Exectued(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Controls.PrintDialog printDlg = new System.Windows.Controls.PrintDialog();
            bool? dialogResult = printDlg.ShowDialog();
            // Only a confirmed dialog prints; a cancelled or closed dialog gives false or null and
            // nothing is done.
            if (dialogResult == true && dialogResult.HasValue == true)
            {
                try
                {
                    // The summary is laid out to the printer's printable width so page and column
                    // widths fit the chosen paper; any layout or printing exception is shown on
                    // the status bar instead of propagating.
                    FlowDocument fd = this.CreateFlowDocument(printDlg.PrintableAreaWidth);
                    IDocumentPaginatorSource idpSource = fd;
                    printDlg.PrintDocument(idpSource.DocumentPaginator, "CenCom Sapphire Configuration Summary");
                    this.viewModel.StatusBarViewModel.UpdateStatusBar(Strings.PrintSuccessful);
                }
                catch (Exception ex)
                {
                    this.viewModel.StatusBarViewModel.UpdateStatusBar(ex);
                }
            }
        } // PrintCommand_Exectued(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void PrintPreviewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
                return;
            e.CanExecute = false;
            if (this.viewModel == null)
                return;
            if (this.viewModel.Configuration == null)
                return;
            if (this.viewModel.Configuration.Controller == null)
                return;
            if (viewModel.AsynchronousCommunication == null)
                return;
            if (viewModel.AsynchronousCommunication.IsBusy == true)
                return;
            e.CanExecute = true;
        } // PrintPreviewCommand_CanExecute(object, CanExecuteRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void PrintPreviewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Preview uses a fixed width of 800 device-independent units instead of a printer
            // width, so its line breaks can differ from the printed copy.
            FlowDocument fd = this.CreateFlowDocument(800);
            // The document is placed into the preview window's flowDocumentPageViewer through a
            // nested object initializer, then shown modally.
            new PrintSummary() { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner, flowDocumentPageViewer = { Document = fd } }.ShowDialog();
        } // PrintPreviewCommand_Executed(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private FlowDocument CreateFlowDocument(double printWidth)
        {
            // Builds one bordered block per input that is visible for the current control head.
            // Each block is a Floater holding a two-column table (100 and 600 wide) with a bold
            // title row and six label/value rows, and all blocks go into one Section. With no
            // visible inputs, the document holds only an empty section.
            BrushConverter bc = new BrushConverter();
            // Setting ColumnWidth equal to PageWidth keeps the text in a single column across the
            // page.
            FlowDocument document = new FlowDocument()
            {
                ColumnWidth = printWidth,
                PageWidth = printWidth,
                FontSize = 12,
                FontFamily = new System.Windows.Media.FontFamily("Tahoma"),
                IsOptimalParagraphEnabled = true,
                IsHyphenationEnabled = true
            };
            Section section = new Section() { FontSize = 12, Padding = new Thickness(0) };
            foreach (CoreInput input in this.viewModel.Configuration.Controller.Inputs)
            {
                // Inputs hidden for this head are skipped, and the same head is passed to the
                // abbreviation lookups below, so both use the same view of the inputs.
                if (input.IsVisibleInput(this.viewModel.Configuration.ControlHeadIdentifier) == false)
                    continue;
                Paragraph par = new Paragraph()
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                };
                // The Floater takes the full width so each input block spans the page; a Floater
                // has to sit among a Paragraph's inlines, which is why par wraps it.
                Floater f = new Floater()
                {
                    Background = Brushes.White,
                    Width = printWidth,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    BorderThickness = new Thickness(2),
                    BorderBrush = Brushes.Gray,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                };

                Table table = new Table()
                {
                    CellSpacing = 5
                };
                table.Columns.Add(new TableColumn() { Width = new GridLength(100) });
                table.Columns.Add(new TableColumn() { Width = new GridLength(600) });
                TableRowGroup group = new TableRowGroup();
                TableRow inputName = new TableRow();
                // The name cell spans more than one column, so the title runs across the whole
                // block; an input named Park with abbreviation PK shows "Park, PK".
                TableCell nameCell = new TableCell() { ColumnSpan = 3 };
                Paragraph _li1 = new Paragraph() { FontWeight = FontWeights.Bold, FontStyle = FontStyles.Italic, FontSize = 18 };
                _li1.Inlines.Add(input.Name + ", " + input.Abbreviation);
                nameCell.Blocks.Add(_li1);
                inputName.Cells.Add(nameCell);

                // Rows are shaded in pairs: the two input rows share one background, the two
                // output rows another and the two Affects rows a third.
                TableRow turnOnInput = new TableRow() { Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFE5F0FB"), FontSize = 12 };
                TableCell turnOnInputLabel = new TableCell();
                Paragraph _toi = new Paragraph() { FontWeight = FontWeights.Bold };
                _toi.Inlines.Add("Turn On Input");
                turnOnInputLabel.Blocks.Add(_toi);
                TableCell turnOnInputAbbrevs = new TableCell();
                Paragraph _to = new Paragraph();
                // The input rows are computed from the full input list and the control head; the
                // output rows below use the controller's output list instead.
                _to.Inlines.Add(input.GetInputOnAbbreviations(this.viewModel.Configuration.Controller.Inputs, this.viewModel.Configuration.ControlHeadIdentifier));
                turnOnInputAbbrevs.Blocks.Add(_to);

                turnOnInput.Cells.Add(turnOnInputLabel);
                turnOnInput.Cells.Add(turnOnInputAbbrevs);

                TableRow turnOffInput = new TableRow() { Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFE5F0FB"), FontSize = 12 };
                TableCell turnOffInputLabel = new TableCell();
                Paragraph _lol = new Paragraph() { FontWeight = FontWeights.Bold };
                _lol.Inlines.Add("Turn Off Input");
                turnOffInputLabel.Blocks.Add(_lol);
                TableCell turnOffInputAbbrev = new TableCell();
                Paragraph _lo = new Paragraph();
                _lo.Inlines.Add(input.GetInputOffAbbreviations(this.viewModel.Configuration.Controller.Inputs, this.viewModel.Configuration.ControlHeadIdentifier));
                turnOffInputAbbrev.Blocks.Add(_lo);
                turnOffInput.Cells.Add(turnOffInputLabel);
                turnOffInput.Cells.Add(turnOffInputAbbrev);

                TableRow turnOnOuput = new TableRow() { Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFFBEAE5"), FontSize = 12 };
                TableCell turnOnOutputLabel = new TableCell();
                Paragraph _too = new Paragraph() { FontWeight = FontWeights.Bold };
                _too.Inlines.Add("Turn On Output");
                turnOnOutputLabel.Blocks.Add(_too);
                TableCell turnOnOutputDescription = new TableCell();
                Paragraph _tour = new Paragraph();
                _tour.Inlines.Add(input.GetOutputOnDescriptions(this.viewModel.Configuration.Controller.Outputs));
                turnOnOutputDescription.Blocks.Add(_tour);
                turnOnOuput.Cells.Add(turnOnOutputLabel);
                turnOnOuput.Cells.Add(turnOnOutputDescription);

                TableRow turnOffOutput = new TableRow() { Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFFBEAE5"), FontSize = 12 };
                TableCell turnOffOutputLabel = new TableCell();
                Paragraph _tooa = new Paragraph() { FontWeight = FontWeights.Bold };
                _tooa.Inlines.Add("Turn Off Output");
                turnOffOutputLabel.Blocks.Add(_tooa);
                TableCell turnOffOutputDescription = new TableCell();
                Paragraph _toff = new Paragraph();
                _toff.Inlines.Add(input.GetOutputOffDescriptions(this.viewModel.Configuration.Controller.Outputs));
                turnOffOutputDescription.Blocks.Add(_toff);
                turnOffOutput.Cells.Add(turnOffOutputLabel);
                turnOffOutput.Cells.Add(turnOffOutputDescription);

                TableRow doesAffectLightbar = new TableRow() { Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFF7F9D7"), FontSize = 12 };
                TableCell affectsLightbarLabel = new TableCell();
                Paragraph _al = new Paragraph() { FontWeight = FontWeights.Bold };
                _al.Inlines.Add("Affects Lightbar");
                affectsLightbarLabel.Blocks.Add(_al);
                TableCell affectsLightbarBool = new TableCell();
                Paragraph _alb = new Paragraph();
                // Boolean results are printed as the words Yes or No.
                _alb.Inlines.Add(input.AffectsLightbar() == true ? "Yes" : "No");
                affectsLightbarBool.Blocks.Add(_alb);
                doesAffectLightbar.Cells.Add(affectsLightbarLabel);
                doesAffectLightbar.Cells.Add(affectsLightbarBool);

                TableRow doesAffectTa = new TableRow() { Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFF7F9D7"), FontSize = 12 };
                TableCell affectsTaLabel = new TableCell();
                Paragraph _at = new Paragraph() { FontWeight = FontWeights.Bold };
                _at.Inlines.Add("Affects TA");
                affectsTaLabel.Blocks.Add(_at);
                TableCell affectsTaBool = new TableCell();
                Paragraph _tab = new Paragraph();
                _tab.Inlines.Add(input.AffectsTrafficAdvisor() == true ? "Yes" : "No");
                affectsTaBool.Blocks.Add(_tab);
                doesAffectTa.Cells.Add(affectsTaLabel);
                doesAffectTa.Cells.Add(affectsTaBool);

                // The order of these adds sets the printed order: title, input on, input off,
                // output on, output off, lightbar, TA.
                group.Rows.Add(inputName);
                group.Rows.Add(turnOnInput);
                group.Rows.Add(turnOffInput);
                group.Rows.Add(turnOnOuput);
                group.Rows.Add(turnOffOutput);
                group.Rows.Add(doesAffectLightbar);
                group.Rows.Add(doesAffectTa);

                table.RowGroups.Add(group);

                f.Blocks.Add(table);
                par.Inlines.Add(f);
                section.Blocks.Add(par);
            }
            document.Blocks.Add(section);
            return document;
        } // CreateFlowDocument(double)
        //-----------------------------------------------------------------------------
        public void SaveFileCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
                return;
            e.CanExecute = false;
            if (this.viewModel == null)
                return;
            if (this.viewModel.Configuration == null)
                return;
            if (viewModel.Configuration.Controller == null)
                return;
            if (viewModel.AsynchronousCommunication == null)
                return;
            if (viewModel.AsynchronousCommunication.IsBusy == true)
                return;
            e.CanExecute = true;
        } // SaveFileCommandCanExecute(object, CanExecuteRoutedEventArgs)
        //-----------------------------------------------------------------------------
        public void SaveFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Without a known path, Save behaves as Save As; sender and e are passed as null and
            // that handler never reads them.
            if (string.IsNullOrEmpty(this.viewModel.ActiveFilePath))
            {
                this.SaveFileAsCommandExecuted(null, null);
                return;
            }
            try
            {
                // Builds with the same arguments as the load paths and writes the whole result;
                // failures in building or writing go to the status bar.
                IList<byte> bytes = this.viewModel.Configuration.Controller.Build(Alrano.IO.Enums.ByteOrder.LittleEndian, true);
                GlobalMethods.WriteDataToFile(this.viewModel.ActiveFilePath, new List<byte>(bytes).ToArray());
                this.viewModel.StatusBarViewModel.UpdateStatusBar(Strings.FileSaveSuccessful);
            }
            catch (Exception ex)
            {
                this.viewModel.StatusBarViewModel.UpdateStatusBar(ex);
            }
        } // SaveFileCommandExecuted(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        public void SaveFileAsCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
                return;
            e.CanExecute = false;
            if (this.viewModel == null)
                return;
            if (this.viewModel.Configuration == null)
                return;
            if (this.viewModel.Configuration.Controller == null)
                return;
            if (viewModel.AsynchronousCommunication == null)
                return;
            if (viewModel.AsynchronousCommunication.IsBusy == true)
                return;
            e.CanExecute = true;
        } // SaveFileAsCommandCanExecute(object, CanExecuteRoutedEventArgs)
        //-----------------------------------------------------------------------------
        public void SaveFileAsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Reset first, so PromptUserToSaveChanges sees false unless the write below completes.
            this.lastSaveAsSucceeded = false;
            // The bytes are built before the dialog is shown and outside the try, so an exception
            // from Build reaches the caller even if the user would have cancelled.
            IList<byte> bytes = this.viewModel.Configuration.Controller.Build(Alrano.IO.Enums.ByteOrder.LittleEndian, true);
            SaveFileDialog saveFileDialog1 = new SaveFileDialog()
            {
                Filter = Strings.FileDialogCenComFilter,
                RestoreDirectory = true,
                FileName = Strings.DefaultSaveFileName,
            };
            // ShowDialog returns false or null on cancel; only true goes on to write.
            if (saveFileDialog1.ShowDialog() == true)
            {
                try
                {
                    GlobalMethods.WriteDataToFile(saveFileDialog1.FileName, new List<byte>(bytes).ToArray());
                    // Success is flagged right after the write, before the path and name are
                    // updated on the view model.
                    this.lastSaveAsSucceeded = true;
                    // From here on, a plain Save writes to this path without asking.
                    this.viewModel.ActiveFilePath = saveFileDialog1.FileName;
                    this.viewModel.ActiveFileName = Path.GetFileName(saveFileDialog1.FileName);
                    this.viewModel.StatusBarViewModel.UpdateStatusBar(Strings.FileSaveSuccessful);
                }
                catch (Exception ex)
                {
                    this.viewModel.StatusBarViewModel.UpdateStatusBar(ex);
                }
            }
        } // SaveFileAsCommandExecuted(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        public void TransferConfigurationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
                return;
            e.CanExecute = false;
            if (this.viewModel == null)
                return;
            if (this.viewModel.Configuration == null)
                return;
            if (this.viewModel.Configuration.Controller == null)
                return;
            if (viewModel.AsynchronousCommunication == null)
                return;
            if (viewModel.AsynchronousCommunication.IsBusy == true)
                return;
            e.CanExecute = true;
        } // TransferConfigurationCommandCanExecute(object, CanExecuteRoutedEventArgs)
        //-----------------------------------------------------------------------------
        public void TransferConfigurationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same null check as extract; the wait cursor set next is not cleared in this method.
            if (this.viewModel.AsynchronousCommunication == null)
                throw new ArgumentNullException(Strings.AsynchronousCommunicationParameter);
            Mouse.OverrideCursor = Cursors.Wait;
            // Passes false as the second Build argument, where the file save and load paths pass
            // true; the list is copied to an array for WriteConfiguration.
            IList<byte> bytes = this.viewModel.Configuration.Controller.Build(Alrano.IO.Enums.ByteOrder.LittleEndian, false);
            this.viewModel.AsynchronousCommunication.WriteConfiguration(new List<byte>(bytes).ToArray());
        } // TransferConfigurationCommandExecuted(object, ExecutedRoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void ShellWindow_Closed(object sender, EventArgs e)
        {
            // Disposing on Closed releases the title bar and the view model once the window is
            // gone.
            this.Dispose();
        } // ShellWindow_Closed(object, EventArgs)
        //-----------------------------------------------------------------------------
        private void ShellWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Maximizes once the window has loaded, overriding its initial size.
            this.WindowState = WindowState.Maximized;
        } // ShellWindow_Loaded(object, RoutedEventArgs)
        //-----------------------------------------------------------------------------
        private void ShellWindow_SourceInitialized(object sender, EventArgs e)
        {
            // SourceInitialized fires once the native window handle exists, which is the earliest
            // point that handle-based sizing code can run.
            WindowSizing.WindowInitialized(this);
        } // ShellWindow_SourceInitialized(object, EventArgs)
        //-----------------------------------------------------------------------------
        #endregion
        #region Properties
        //-----------------------------------------------------------------------------
        private System.Windows.Input.ICommand _createCommand;
        public System.Windows.Input.ICommand CreateCommand
        {
            get
            {
                // Created lazily on first read and then reused; both delegates ignore the command
                // parameter.
                if (_createCommand == null)
                    _createCommand = new RelayCommand((param) => this.CreateCommandExecuted(), (param) => this.CreateCommandCanExecute());
                return _createCommand;
            }
        } // CreateCommand
        //-----------------------------------------------------------------------------
        private System.Windows.Input.ICommand _hardwareSelectedCommand;
        public System.Windows.Input.ICommand HardwareSelectedCommand
        {
            get
            {
                // As with CreateCommand, built once on first read and the parameter is ignored.
                if (_hardwareSelectedCommand == null)
                    _hardwareSelectedCommand = new RelayCommand((param) => this.HardwareSelectedCommandExecuted(), (param) => this.HardwareSelectedCommandCanExecute());
                return _hardwareSelectedCommand;
            }
        } // HardwareSelectedCommand
        //-----------------------------------------------------------------------------
        #endregion
        #region Methods
        //-----------------------------------------------------------------------------
        private void ChangeTheme(string themeName)
        {
            // A null or empty name throws ArgumentException, so start-up needs a saved theme name.
            if (string.IsNullOrEmpty(themeName))
                throw new ArgumentException(Strings.ThemeNameNotSpecifiedMessage, Strings.ThemeNameParameter);
            // The same name, ignoring case, does nothing, so reselecting the active theme neither
            // reloads resources nor rewrites settings.
            if (string.Compare(themeName, this.currentThemeName, true, CultureInfo.CurrentCulture) != 0)
            {
                // Slot 0 of the application's merged dictionaries is treated as the theme slot and
                // replaced in place; at least one merged dictionary must already exist or the
                // indexer throws.
                Application.Current.Resources.MergedDictionaries[0] = ThemeFactory.GetResourceDictionary(themeName);
                this.currentThemeName = themeName;
                // Saved at once, so the next start-up, which passes
                // Settings.Default.CurrentThemeName to this method, restores the theme.
                Settings.Default.CurrentThemeName = themeName;
                Settings.Default.Save();
            }
        } // ChangeTheme(string)
        //-----------------------------------------------------------------------------
        private void ClearOldConfiguration()
        {
            // With no controller nothing is loaded, so the existing view model is kept; otherwise
            // it is disposed and a fresh one is bound, and none of the old one's state, such as
            // ActiveFilePath, carries over.
            if (this.viewModel.Configuration.Controller == null)
                return;
            this.viewModel.Dispose();
            this.viewModel = new ShellWindowViewModel();
            // DataContext must be reset, or the bindings would keep pointing at the disposed
            // instance.
            this.DataContext = this.viewModel;
        } // ClearOldConfiguration()
        //-----------------------------------------------------------------------------
        private void OpenFile(byte[] bytes)
        {
            // A null array throws before the try, so it is not reported on the status bar.
            if (bytes == null)
                throw new ArgumentNullException(Strings.BytesParameter);
            try
            {
                // Inside the try, this ArgumentNullException is caught below and shown on the
                // status bar instead of escaping.
                if (this.viewModel.Configuration == null)
                    throw new ArgumentNullException(Strings.ConfigurationParameter);
                Mouse.OverrideCursor = Cursors.Wait;
                // Cleared before assembling, so if assembling fails after a controller had
                // existed, the window is left with the fresh empty view model.
                this.ClearOldConfiguration();
                this.viewModel.Configuration.AssembleSystem(bytes);
                this.viewModel.Configuration.Controller.Build(Alrano.IO.Enums.ByteOrder.LittleEndian, true);
                this.viewModel.NavigateCommand.Execute(Enums.MainNavigationPage.Program);
                // ActiveFilePath and ActiveFileName are not set here, unlike OpenFile(string).
                this.viewModel.StatusBarViewModel.UpdateStatusBar(Strings.DefaultFileLoadedSuccessfully);
                // The cursor is reset on both the success path and the failure path.
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                this.viewModel.StatusBarViewModel.UpdateStatusBar(ex);
            }
        } // OpenFile(byte[])
        //-----------------------------------------------------------------------------
        private void OpenFile(string path)
        {
            // Null or empty paths are ignored without any message.
            if (string.IsNullOrEmpty(path))
                return;
            try
            {
                if (this.viewModel.Configuration == null)
                    throw new ArgumentNullException(Strings.ConfigurationParameter);
                Mouse.OverrideCursor = Cursors.Wait;
                this.ClearOldConfiguration();
                // The file is read only after ClearOldConfiguration, so an unreadable file still
                // replaces a loaded configuration with a fresh view model before the error is
                // shown.
                byte[] bytes = GlobalMethods.ReadDataFromFile(path);
                this.viewModel.Configuration.AssembleSystem(bytes);
                this.viewModel.Configuration.Controller.Build(Alrano.IO.Enums.ByteOrder.LittleEndian, true);
                this.viewModel.NavigateCommand.Execute(Enums.MainNavigationPage.Program);
                this.viewModel.StatusBarViewModel.UpdateStatusBar(Strings.FileOpenSuccessful);
                // The path and file name are recorded only after assembling, building and
                // navigating succeed, so a later plain Save writes back to this file.
                this.viewModel.ActiveFilePath = path;
                this.viewModel.ActiveFileName = Path.GetFileName(path);
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                this.viewModel.StatusBarViewModel.UpdateStatusBar(ex);
            }
        } // OpenFile(string)
        //-----------------------------------------------------------------------------
        private bool PromptUserToSaveChanges()
        {
            // With no controller there is nothing to lose, so the caller proceeds.
            if (this.viewModel.Configuration.Controller == null)
                return true;
            // Changes are detected by comparing GetChecksum in little-endian order with
            // CurrentCrc; equal values mean nothing changed and no dialog is shown.
            int expectedCrc = this.viewModel.Configuration.Controller.GetChecksum(Alrano.IO.Enums.ByteOrder.LittleEndian);
            int currentCrc = this.viewModel.Configuration.Controller.CurrentCrc;
            if (expectedCrc.Equals(currentCrc) == true)
                return true;
            AlranoDialogWindowViewModel vm = new AlranoDialogWindowViewModel();
            AlranoDialogWindowView wnd = new AlranoDialogWindowView(vm, this);
            // Button one is the default; buttons one to three map to Yes, No and Cancel.
            vm.DefaultButton = 1;
            vm.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            vm.ButtonOneResult = AlranoDialogWindowResult.Yes;
            vm.ButtonTwoResult = AlranoDialogWindowResult.No;
            vm.ButtonThreeResult = AlranoDialogWindowResult.Cancel;
            vm.WindowTitle = Model.StatusBarData.ApplicationName;
            vm.WindowHeader = Strings.UnsavedChanges;
            vm.WindowText = Strings.WouldYouLikeToSaveMessage;
            wnd.ShowDialog();
            // Yes runs Save As and lets the caller go on only if the file was written, No goes on
            // without saving, and Cancel stops the caller. Any other result reaches the final
            // return false and is treated like Cancel.
            switch (vm.WindowResult)
            {
                case AlranoDialogWindowResult.Yes:
                    this.SaveFileAsCommandExecuted(null, null);
                    return this.lastSaveAsSucceeded;
                case AlranoDialogWindowResult.No:
                    return true;
                case AlranoDialogWindowResult.Cancel:
                    return false;
            }
            return false;
        } // PromptUserToSaveChanges()
        //-----------------------------------------------------------------------------
        #endregion
        #region IDisposable Members
        //-----------------------------------------------------------------------------
        public void Dispose()
        {
            // The bool overload does the work, and finalization is suppressed after it.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        } // Dispose()
        //-----------------------------------------------------------------------------
        protected virtual void Dispose(bool disposing)
        {
            // Settings are saved on every call, before the disposed check, so repeated Dispose
            // calls save again.
            Settings.Default.Save();
            if (!this.disposed)
            {
                if (disposing)
                {
                    // The title bar is looked up by name in the window's template and is disposed
                    // only if found.
                    TitleBar titleBar = (TitleBar)this.Template.FindName("TitleBar", this);
                    if (titleBar != null)
                        titleBar.Dispose();
                    // Removes the handlers attached in the constructor, so this instance stops
                    // responding to further window events.
                    this.Closed -= this.ShellWindow_Closed;
                    this.Loaded -= this.ShellWindow_Loaded;
                    this.SourceInitialized -= this.ShellWindow_SourceInitialized;
                    // Disposes whatever view model is current, which may be a replacement created
                    // by ClearOldConfiguration.
                    this.viewModel.Dispose();
                    string.Format(CultureInfo.InvariantCulture, "{0} ({1}) Disposed", this.GetType().Name, this.GetHashCode());
                }
                // Set even when disposing is false, so a later Dispose(true) skips the managed
                // cleanup.
                this.disposed = true;
            }
        } // Dispose(bool)
        //-----------------------------------------------------------------------------
        #endregion
    }
}
