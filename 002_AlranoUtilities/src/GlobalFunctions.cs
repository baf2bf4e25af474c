using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Configuration;
using System.Linq;
using Alrano.Utilities;
using Alrano.Utilities.EventArguments;
using Alrano.Utilities.Attributes;
using Alrano.Utilities.Properties;
using Alrano.Utilities.Enums;
using Alrano.Utilities.Decompiler;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.Utilities
{
    /// <summary>
    /// Class for global methods and properties
    /// </summary>
    public static class GlobalFunctions
    {
        #region Events
        /// <summary>
        /// Occurs when an output message is sent.
        /// </summary>
        public static event EventHandler<MessageEventArgs> MessageEvent;

        /// <summary>
        /// Occurs when the undo and redo buttons need refreshing.
        /// </summary>
        public static event EventHandler RefreshUndoRedoEvent;

        /// <summary>
        /// Occurs when the toolbar should be disabled.
        /// </summary>
        public static event EventHandler DisableToolBarEvent;

        /// <summary>
        /// Occurs when the toolbar should be enabled.
        /// </summary>
        public static event EventHandler EnableToolBarEvent;

        /// <summary>
        /// Occurs when the toolbox panels should be cleared.
        /// </summary>
        public static event EventHandler ClearToolboxEvent;

        /// <summary>
        /// Occurs when tools should be loaded into the toolbox.
        /// </summary>
        public static event EventHandler<LoadToolsEventArgs> LoadToolsEvent;

        /// <summary>
        /// Occurs when the toolbox panels should be reset.
        /// </summary>
        public static event EventHandler ResetToolboxEvent;

        /// <summary>
        /// Occurs when the global mouse cursor should be set.
        /// </summary>
        public static event EventHandler SetGlobalMouseCursorEvent;

        /// <summary>
        /// Occurs when a light head mapping is requested.
        /// </summary>
        public static event EventHandler<RequestMappingEventArgs> RequestMapping;
        #endregion Events

        #region Global Events
        /// <summary>
        /// Gets a value indicating whether to force the application to display in customer mode, regardless of what the WimPlot configuration file says.
        /// </summary>
        /// <value><see langword="true" /> if force customer mode; otherwise, <see langword="false" />.</value>
        public static bool ForceCustomerMode
        {
            get
            {
                // This always returns true and never reads the configuration file.
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the WimPlot directory exists.
        /// </summary>
        /// <value>
        /// <c>true</c> if [WimPlot directory exists]; otherwise, <c>false</c>.
        /// </value>
        public static bool WimDirectoryExists
        {
            get
            {
                // Both the directory and the file must be present. IsAlranoUser depends on this
                // check.
                if (Directory.Exists(Resources.WimPlotDirectoryPath) && File.Exists(Resources.WimPlotFilePath))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public static string UserName
        {
            get
            {
                try
                {
                    // If the file cannot be read, an error box is shown on every access of this
                    // property before falling back to the Windows user name.
                    if (WimDirectoryExists)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(Resources.WimPlotFilePath);
                        XmlNode node = doc.SelectSingleNode(Resources.WimPlotUserNameNode);

                        if (node != null)
                        {
                            XmlNodeReader reader = new XmlNodeReader(node);

                            // The first text node under the selected element is returned. An
                            // element with no text falls through to the Windows user name.
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    return reader.Value;
                                }
                            }
                        }
                    }
                }
                catch (IOException ex)
                {
                    DisplayError(Resources.messageIOEx + Environment.NewLine + ex.Message, Resources.captionIOEx);
                }
                catch (XmlException ex)
                {
                    DisplayError(Resources.messageXmlEx + Environment.NewLine + ex.Message, Resources.captionXmlEx);
                }

                return SystemInformation.UserName;
            }
        }

        /// <summary>
        /// Determines if this running user is a alrano user.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is alrano user; otherwise, <c>false</c>.
        /// </value>
        public static bool IsAlranoUser
        {
            get
            {
                return WimDirectoryExists;
            }
        }

        /// <summary>
        /// Display a Stop, Abort or Retry message
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <param name="owner">Window to display message box over</param>
        /// <returns>DialogResult to determine what user selected</returns>
        public static DialogResult DisplayStopAbortRetryIgnore(IWin32Window owner, string message, string caption)
        {
            // DefaultDesktopOnly is replaced, not combined, when the culture reads right to left,
            // so right-to-left boxes lose it. The same pattern repeats in every Display method
            // below.
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }

            // MessageBox.Show does not accept DefaultDesktopOnly together with an owner window, so
            // it is used only when no owner is given.
            return MessageBox.Show(owner, message, caption, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display an Error message
        /// </summary>
        /// <param name="owner">Window to display message box over</param>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        public static void DisplayError(IWin32Window owner, string message, string caption)
        {
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }

            MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display a Warning Message
        /// </summary>
        /// <param name="owner">Window to display message box over</param>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        public static void DisplayWarning(IWin32Window owner, string message, string caption)
        {
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }
            MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display an informaiton message and ok/cancel buttons
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <param name="owner">Window to display message box over</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayInfoOkCancel(IWin32Window owner, string message, string caption)
        {
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }

            return MessageBox.Show(owner, message, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display an information message and ok button
        /// </summary>
        /// <param name="owner">Window to display message box over</param>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        public static void DisplayInfoOk(IWin32Window owner, string message, string caption)
        {
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }

            MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display an Error message with yes and no options
        /// </summary>
        /// <param name="owner">Window to display message box over</param>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayErrorQuestion(IWin32Window owner, string message, string caption)
        {
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }
            return MessageBox.Show(owner, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display a Warning Message with Yesno options
        /// </summary>
        /// <param name="owner">Window to display message box over</param>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayWarningQuestion(IWin32Window owner, string message, string caption)
        {
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }
            return MessageBox.Show(owner, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display an information message with yes and no options
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <param name="owner">Window to display message box over</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayInfoYesNoQuestion(IWin32Window owner, string message, string caption)
        {
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }

            return MessageBox.Show(owner, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display a question message with yes and no options
        /// </summary>
        /// <param name="owner">Window to display message box over</param>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayQuestionYesNoQuestion(IWin32Window owner, string message, string caption)
        {
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }

            return MessageBox.Show(owner, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display an information message with yes and no options and a cancel button
        /// </summary>
        /// <param name="owner">Window to display message box over</param>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayInfoQuestionWithYesNoCancel(IWin32Window owner, string message, string caption)
        {
            MessageBoxOptions options = owner == null ? MessageBoxOptions.DefaultDesktopOnly : 0;
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == true)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }
            return MessageBox.Show(owner, message, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Display a Stop, Abort, Retry message
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine what user selected</returns>
        public static DialogResult DisplayStopAbortRetryIgnore(string message, string caption)
        {
            // A null owner lets MessageBox.Show choose the active window.
            return DisplayStopAbortRetryIgnore(null, message, caption);
        }

        /// <summary>
        /// Display an Error message
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        public static void DisplayError(string message, string caption)
        {
            DisplayError(null, message, caption);
        }

        /// <summary>
        /// Display a Warning Message
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        public static void DisplayWarning(string message, string caption)
        {
            DisplayWarning(null, message, caption);
        }

        /// <summary>
        /// Display an information message and ok/cancel buttons
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayInfoOkCancel(string message, string caption)
        {
            return DisplayInfoOkCancel(null, message, caption);
        }

        /// <summary>
        /// Display an information message and ok/cancel buttons
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        public static void DisplayInfoOk(string message, string caption)
        {
            DisplayInfoOk(null, message, caption);
        }

        /// <summary>
        /// Display an Error message with yes and no options
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayErrorQuestion(string message, string caption)
        {
            return DisplayErrorQuestion(null, message, caption);
        }

        /// <summary>
        /// Display a Warning Message with Yesno options
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayWarningQuestion(string message, string caption)
        {
            return DisplayWarningQuestion(null, message, caption);
        }

        /// <summary>
        /// Display an information message with yes and no options
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayInfoYesNoQuestion(string message, string caption)
        {
            return DisplayInfoYesNoQuestion(null, message, caption);
        }

        /// <summary>
        /// Display a question message with yes and no options
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayQuestionYesNoQuestion(string message, string caption)
        {
            return DisplayQuestionYesNoQuestion(null, message, caption);
        }

        /// <summary>
        /// Display an information message with yes and no options and a cancel button
        /// </summary>
        /// <param name="message">String that is message to display</param>
        /// <param name="caption">String that is caption for message</param>
        /// <returns>DialogResult to determine if user selected yes or no</returns>
        public static DialogResult DisplayInfoQuestionWithYesNoCancel(string message, string caption)
        {
            return DisplayInfoQuestionWithYesNoCancel(null, message, caption);
        }
        #endregion Global Events

        /// <summary>
        /// Changes the color name between WimPlot and the Alrano Applications
        /// </summary>
        /// <param name="color">The color to translate</param>
        /// <param name="changeWhite">if set to <c>true</c> [change white].</param>
        /// <returns></returns>
        public static string ChangeColorName(Color color, bool changeWhite)
        {
            #region Yellow to Amber
            // Color equality also compares the name state, so a colour built from the same ARGB
            // value as Yellow does not match here and falls through to its own Name.
            if (color == Color.Yellow)
            {
                return "Amber";
            }
            #endregion

            #region White to Clear, if global set
            if (color == Color.White && changeWhite)
            {
                return "Clear";
            }
            #endregion

            // Colours are compared by ARGB value, so any colour equal in value to Color.Empty also
            // reads "no color".
            if (color.ToArgb() == Color.Empty.ToArgb())
            {
                return "no color";
            }

            return color.Name;
        }

        /// <summary>
        /// Changes the color name back between the Alrano apps and WimPlot.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="changeWhite">if set to <c>true</c> [change white].</param>
        /// <returns></returns>
        public static Color ChangeColorName(string color, bool changeWhite)
        {
            #region Amber to Yellow
            if (color == "Amber")
            {
                return Color.Yellow;
            }
            #endregion

            #region Clear to White, if global is set
            if (color == "Clear" && changeWhite)
            {
                return Color.White;
            }
            #endregion

            // Color.FromName gives a colour with zero ARGB for an unknown name rather than
            // throwing.
            return Color.FromName(color);
        }

        /// <summary>
        /// Create a one char string of the color for use in model numbers.
        /// </summary>
        /// <param name="color1">Color used for defining the character</param>
        /// <param name="changeWhite">if set to <c>true</c> white is written as clear.</param>
        /// <returns>the color character</returns>
        public static string GetModelColorLetter(Color color1, bool changeWhite)
        {
            // This switch matches Color.Name, so a colour made from ARGB values returns its hex
            // name and gets "x".
            switch (color1.Name)
            {
                case "Yellow":
                    return "A";
                    
                case "Blue":
                    return "B";

                case "Red":
                    return "R";
                    
                case "White":
                    // When writing carparts we need to change white modules to clear
                    if (changeWhite)
                    {
                        return "C";
                    }
                    else
                    {
                        return "W";
                    }

                case "Green":
                    return "G";
                    
                case "Purple":
                    return "P";
                    
                case "Black":
                    return "K";

                default:
                    return "x";
            }
        }

        /// <summary>
        /// Create a one char string of the color for use in model numbers.
        /// </summary>
        /// <param name="color1">Color used for defining the character</param>
        /// <param name="color2">Second color used for defining the character</param>
        /// <returns>the color character</returns>
        public static string GetModelColorLetter(Color color1, Color color2)
        {
            // The table is built lazily and without a lock, so two threads calling this for the
            // first time could both build it.
            if (twoColorModelDictionary == null)
            {
                InitializeTwoColorModelLetterDictionary();
            }

            string color;
            // The key is the two names joined in order. Both orders are listed for each mixed
            // pair, so the order does not matter.
            if (twoColorModelDictionary.TryGetValue(color1.Name + color2.Name, out color))
            {
                return color;
            }

            return "x";
        }

        /// <summary>
        /// Dictionary for 2 color lightbar models.
        /// </summary>
        private static Dictionary<string, string> twoColorModelDictionary;

        /// <summary>
        /// Initializes the two color model letter dictionary.
        /// </summary>
        private static void InitializeTwoColorModelLetterDictionary()
        {
            // Add throws on a duplicate key, so each ordered pair may appear only once.
            twoColorModelDictionary = new Dictionary<string, string>();

            // Yellows
            twoColorModelDictionary.Add(Color.Yellow.Name + Color.Yellow.Name, "A");
            twoColorModelDictionary.Add(Color.Yellow.Name + Color.Blue.Name, "M");
            twoColorModelDictionary.Add(Color.Blue.Name + Color.Yellow.Name, "M");
            twoColorModelDictionary.Add(Color.Yellow.Name + Color.Red.Name, "K");
            twoColorModelDictionary.Add(Color.Red.Name + Color.Yellow.Name, "K");
            twoColorModelDictionary.Add(Color.Yellow.Name + Color.White.Name, "F");
            twoColorModelDictionary.Add(Color.White.Name + Color.Yellow.Name, "F");
            twoColorModelDictionary.Add(Color.Yellow.Name + Color.Green.Name, "P");
            twoColorModelDictionary.Add(Color.Green.Name + Color.Yellow.Name, "P");

            // Blues
            twoColorModelDictionary.Add(Color.Blue.Name + Color.Blue.Name, "B");
            twoColorModelDictionary.Add(Color.Blue.Name + Color.Red.Name, "J");
            twoColorModelDictionary.Add(Color.Red.Name + Color.Blue.Name, "J");
            twoColorModelDictionary.Add(Color.Blue.Name + Color.White.Name, "E");
            twoColorModelDictionary.Add(Color.White.Name + Color.Blue.Name, "E");
            twoColorModelDictionary.Add(Color.Blue.Name + Color.Green.Name, "#");
            twoColorModelDictionary.Add(Color.Green.Name + Color.Blue.Name, "#");

            // Reds
            twoColorModelDictionary.Add(Color.Red.Name + Color.Red.Name, "R");
            twoColorModelDictionary.Add(Color.Red.Name + Color.White.Name, "D");
            twoColorModelDictionary.Add(Color.White.Name + Color.Red.Name, "D");
            twoColorModelDictionary.Add(Color.Red.Name + Color.Green.Name, "L");
            twoColorModelDictionary.Add(Color.Green.Name + Color.Red.Name, "L");

            // Whites (Clears)
            twoColorModelDictionary.Add(Color.White.Name + Color.White.Name, "C");
            twoColorModelDictionary.Add(Color.White.Name + Color.Green.Name, "H");
            twoColorModelDictionary.Add(Color.Green.Name + Color.White.Name, "H");

            // Greens
            twoColorModelDictionary.Add(Color.Green.Name + Color.Green.Name, "G");   
        }
        
        /// <summary>
        /// Gets the name of the new bar file.
        /// </summary>
        /// <param name="forms">The forms.</param>
        /// <param name="defaultName">Default name to search, remove hypen if exist, and to use.</param>
        /// <param name="defaultExt">The default extension.</param>
        /// <returns></returns>
        public static string GetNewBarFileName(Form[] forms, string defaultName, string defaultExt)
        {
            // Any null argument gives an empty string instead of a name.
            if (forms == null)
            {
                return string.Empty;
            }

            if (defaultName == null)
            {
                return string.Empty;
            }

            if (defaultExt == null)
            {
                return string.Empty;
            }

            int intToUse = 1;
            foreach (Form frm in forms)
            {
                string[] fileName = frm.Text.Split(".".ToCharArray());
                fileName[0] = RemoveHyphenFromFileName(fileName[0]);
                fileName[0] = RemoveAsteriskFromFileName(fileName[0]);
                // The extension is taken as the text after the last period and compared exactly.
                // The number is the text left after the default name, with hyphens and asterisks
                // removed.
                if (fileName[fileName.Length - 1] == defaultExt && fileName[0].StartsWith(
                    defaultName, System.StringComparison.CurrentCulture))
                {
                    string tmp = fileName[0].Remove(0, defaultName.Length);
                    
                    Regex notInt = new Regex("[^0-9]");
                    // The suffix must be all digits. The limit of nine digits keeps int.Parse from
                    // overflowing, so the FormatException handler covers the only remaining
                    // failure.
                    if (!notInt.IsMatch(tmp) && tmp.Length <= 9)
                    {
                        if (string.IsNullOrEmpty(tmp))
                        {
                            // A title equal to the default name alone counts as number 1 in use,
                            // so the counter moves past it.
                            intToUse++;
                        }
                        else
                        {
                            // get the file name and add 1
                            try
                            {
                                int temp = int.Parse(tmp, System.Globalization.CultureInfo.InvariantCulture);

                                if (temp >= intToUse)
                                {
                                    // The next number becomes one higher than the largest found.
                                    // For example, titles Bar-1 and Bar-3 give Bar-4. A gap below
                                    // the largest number is never filled again.
                                    intToUse = temp += 1;
                                }
                            }
                            catch (FormatException)
                            {
                                DisplayError(Resources.messageIntFormat, Resources.captionFormatException);
                            }
                        }
                    }
                }
            }

            // The returned name carries an asterisk before the extension, the same marker that is
            // removed when titles are scanned.
            return defaultName
                + Resources.hyphen
                + intToUse.ToString(System.Globalization.CultureInfo.CurrentCulture)
                + Resources.asterisk
                + Resources.period
                + defaultExt;
        }

        /// <summary>
        /// Removes the asterisk from file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public static string RemoveAsteriskFromFileName(string fileName)
        {
            if (fileName == null)
            {
                return string.Empty;
            }

            return fileName.Replace(Resources.asterisk, string.Empty);
        }

        /// <summary>
        /// Shows the save dialog and returns file name.
        /// </summary>
        /// <param name="fileFilter">The file filter.</param>
        /// <param name="configurationFolder">The configuration folder.</param>
        /// <param name="defaultFileName">Default name of the file.</param>
        /// <param name="defaultExtension">The default extension.</param>
        /// <returns></returns>
        public static string ShowUserSaveDialog(string fileFilter, string configurationFolder, string defaultFileName, string defaultExtension)
        {
            // Create the Save file dialog
            SaveFileDialog saveFileDialog = SetUpSaveFileDialog(fileFilter, configurationFolder, defaultFileName, defaultExtension);

            // Did the user cancel?
            if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
            {
                return string.Empty;
            }

            // Return the saved file name.
            return saveFileDialog.FileName;
        }

        /// <summary>
        /// Shows the open dialog and returns file name.
        /// </summary>
        /// <param name="fileFilter">The file filter.</param>
        /// <param name="configurationFolder">The configuration folder.</param>
        /// <param name="defaultFileName">Default name of the file.</param>
        /// <param name="defaultExtension">The default extension.</param>
        /// <returns></returns>
        public static string ShowUserOpenDialog(string fileFilter, string configurationFolder, string defaultFileName, string defaultExtension)
        {
            // Create the open file dialog
            OpenFileDialog openFileDialog = SetUpOpenFileDialog(fileFilter, configurationFolder, defaultFileName, defaultExtension);

            // Did the user cancel?
            if (openFileDialog.ShowDialog() == DialogResult.Cancel)
            {
                return string.Empty;
            }

            // Return the opened file name.
            return openFileDialog.FileName;
        }

        /// <summary>
        /// Removes the full path.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The string minus the path</returns>
        public static string RemoveFullPath(string fileName)
        {
            if (fileName == null)
            {
                return string.Empty;
            }

            // Only the platform separator is looked for. On Windows a path that uses '/' is
            // returned whole.
            int pos1 = fileName.LastIndexOf(Path.DirectorySeparatorChar.ToString(), System.StringComparison.CurrentCulture);

            if (pos1 >= 0)
            {
                return fileName.Substring(pos1 + 1, fileName.Length - (pos1 + 1));
            }

            return fileName;
        }

        /// <summary>
        /// Removes a trailing period.
        /// </summary>
        /// <param name="value">The string to clean.</param>
        /// <returns></returns>
        public static string RemoveTrailingPeriod(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // we need a period
            if (value.Length > 1)
            {
                // if the last character is a period, remove it
                if (value[value.Length - 1] == '.')
                {
                    return value.Substring(0, value.Length - 1);
                }
            }
            
            return value;
        }

        /// <summary>
        /// Writes a file to hard disk.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="dataSource">The data source.</param>
        /// <returns></returns>
        public static bool WriteToHardDisk(string fileName, object dataSource)
        {
            bool ret = false;
            // The stream is opened with FileMode.Create, so an existing file is overwritten, and a
            // failed serialize can leave a partial file. The object graph must be serializable.
            IFormatter formatter = new BinaryFormatter();
            Stream stream = null;
            try
            {
                stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                formatter.Serialize(stream, dataSource);
                ret = true;
            }
            catch (System.IO.IOException ex)
            {
                DisplayError(ex.Message, Resources.fileSaveErrorCaption);
            }
            catch (SerializationException ex)
            {
                DisplayError(ex.Message, Resources.fileSaveErrorCaption);
            }
            catch (UnauthorizedAccessException ex)
            {
                DisplayError(ex.Message, Resources.fileSaveErrorCaption);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Gets the serializable stream.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <returns></returns>
        public static Stream GetSerializationStream(object dataSource)
        {
            BinaryFormatter bFormatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            bFormatter.Serialize(stream, dataSource);
            // The stream is rewound so the caller reads from the start, and the caller owns the
            // stream and must dispose it.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Invoke Delegate for dummy toolbox panels clear
        /// </summary>
        public static void ClearDummyToolboxPanels()
        {
            // The null check and the invoke read the event twice, so a handler removed between the
            // two could make the call fail on another thread. The same applies to the raisers
            // below.
            if (ClearToolboxEvent != null)
            {
                ClearToolboxEvent.Invoke(null, new EventArgs());
            }
        }

        /// <summary>
        /// Invoke delegate for output message
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="color">The color.</param>
        /// <param name="message">The message.</param>
        public static void DisplayOutputMessage(Icon icon, Color color, string message)
        {
            if (MessageEvent != null)
            {
                MessageEvent.Invoke(null, new MessageEventArgs(icon, color, message));
            }
        }

        /// <summary>
        /// Displays the output message.
        /// </summary>
        /// <param name="alertType">Type of the alert.</param>
        /// <param name="message">The message.</param>
        public static void DisplayOutputMessage(AlertType alertType, string message)
        {
            if (MessageEvent != null)
            {
                MessageEvent.Invoke(null, new MessageEventArgs(alertType, message));
            }
        }

        /// <summary>
        /// Clears the output message.
        /// </summary>
        public static void ClearOutputMessage()
        {
            if (MessageEvent != null)
            {
                MessageEvent.Invoke(null, new MessageEventArgs(AlertType.Clear, string.Empty));
            }
        }

        // Have the main WimPlot toolbar disabled
        public static void DisableToolBar()
        {
            if (DisableToolBarEvent != null)
            {
                DisableToolBarEvent.Invoke(null, new EventArgs());
            }
        }

        //  Have the main WimPlot toolbar enabled
        public static void EnableToolBar()
        {
            if (EnableToolBarEvent != null)
            {
                EnableToolBarEvent.Invoke(null, new EventArgs());
            }
        }

        // Refreshes the toolbar buttons undo and redo
        public static void RefreshUndoRedoToolButtons()
        {
            if (RefreshUndoRedoEvent != null)
            {
                RefreshUndoRedoEvent.Invoke(null, new EventArgs());
            }
        }

        /// <summary>
        /// Clears the toolbox color program.
        /// </summary>
        public static void ResetLightbarToolboxPanels()
        {
            if (ResetToolboxEvent != null)
            {
                ResetToolboxEvent.Invoke(null, new EventArgs());
            }
        }

        /// <summary>
        /// Setups the tellarel panel.
        /// </summary>
        /// <param name="list">The list.</param>
        public static void SetupToolboxInputConfigPanel(ArrayList list, ToolPanelType toolType)
        {
            if (LoadToolsEvent != null)
            {
                LoadToolsEventArgs e = new LoadToolsEventArgs(list, toolType);

                // Tool types not listed here keep the caption that LoadToolsEventArgs sets.
                switch (toolType)
                {
                    case ToolPanelType.BarPatterns:
                        e.ToolCaption = Resources.BarPatterns;
                        break;
                    case ToolPanelType.DelayNinety:
                        e.ToolCaption = Resources.delayNinety;
                        break;
                    case ToolPanelType.DelayOneHundredEighty:
                        e.ToolCaption = Resources.delayOneHundredEighty;
                        break;
                    case ToolPanelType.DelayTwoHundredSeventy:
                        e.ToolCaption = Resources.delayTwoHundredSeventy;
                        break;
                    case ToolPanelType.DelayZero:
                        e.ToolCaption = Resources.delayZero;
                        break;
                    case ToolPanelType.PhaseDelay:
                        e.ToolCaption = Resources.PhaseDelay;
                        break;
                    case ToolPanelType.TellarelCommands:
                        e.ToolCaption = Resources.TellaRelCommands;
                        break;
                    case ToolPanelType.TAPatterns:
                        e.ToolCaption = Resources.TAPatterns;
                        break;
                }

                LoadToolsEvent.Invoke(null, e);
            }
        }

        /// <summary>
        /// Sets the global mouse cursor.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        public static void SetGlobalMouseCursor(Cursor cursor)
        {
            if (SetGlobalMouseCursorEvent != null)
            {
                // The cursor is passed as the sender, and the event args are null.
                SetGlobalMouseCursorEvent.Invoke(cursor, null);
            }
        }

        /// <summary>
        /// Setups the character panels.
        /// </summary>
        /// <param name="list">The list.</param>
        public static void SetupToolboxInputConfigPanels(ArrayList list)
        {
            if (LoadToolsEvent != null)
            {
                LoadToolsEvent.Invoke(null, new LoadToolsEventArgs(list));
            }
        }

        /// <summary>
        /// This will convert a List of bytes to a hex string
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        public static string ByteListToHexString(List<byte> Bytes)
        {
            StringBuilder Result = new StringBuilder();
            string HexAlphabet = "0123456789ABCDEF";

            foreach (byte B in Bytes)
            {
                // The high nibble is written first with upper-case letters and no separator, so
                // 0x3C becomes "3C". A null list throws.
                Result.Append(HexAlphabet[(int)(B >> 4)]);
                Result.Append(HexAlphabet[(int)(B & 0xF)]);
            }

            return Result.ToString();
        }

        /// <summary>
        /// Converts to hex.
        /// </summary>
        /// <param name="convert">The convert.</param>
        /// <returns></returns>
        public static string ConvertToHex(string convert)
        {
            if (convert == null)
            {
                return string.Empty;
            }

            string utf2DecInfo = string.Empty;
            int i;
            int TwoToPower = 1;
            int TotalVal = 0;
            int temp;

            char[] convertArray = convert.ToCharArray();

            // This loop only looks for the last character that is not 0 or 1. It has no effect,
            // because the loop below converts every character whatever it finds here.
            for (i = convertArray.GetUpperBound(0); i >= 0; i--)
            {
                temp = Convert.ToInt32(convertArray[i]) - 48;
                if (!(temp == 0) & !(temp == 1))
                {
                    break;
                }
            }

            for (i = convertArray.GetUpperBound(0); i >= 0; i--)
            {
                temp = Convert.ToInt32(convertArray[i]) - 48;
                // Each character counts as its code minus 48, weighted by a power of two from the
                // right. For example, "101" gives 4 + 0 + 1 = 5, and the result is "5". More than
                // 31 characters overflow the int.
                TotalVal = TotalVal + (temp * TwoToPower);
                TwoToPower = TwoToPower * 2;
            }

            // The hex result uses lower-case letters and no padding, so "1111" gives "f".
            utf2DecInfo = Convert.ToString(TotalVal, 16);

            return utf2DecInfo;
        }

        /// <summary>
        /// This method is useful if you need to send hexadecimal data to the serial port and detail is displayed in the event log. 
        /// It will convert a byte array to a human-readable hexstring representation
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string HexString(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            StringBuilder result = new StringBuilder();
            foreach (byte b in data)
            {
                // Each byte is followed by a separator, so the result ends with a trailing one,
                // and an empty array gives an empty string.
                result.Append(b.ToString("X2", CultureInfo.CurrentCulture));
                result.Append(Resources.space);
            }

            return result.ToString();
        }

        /// <summary>
        /// Hex the string new line.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static string HexStringNewLine(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(Resources.messageNullRefEx,
                     new ArgumentNullException(Resources.messageByteArrayRequired));
            }

            StringBuilder result = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                // Every 16 bytes a new line starts with the four-digit hex offset, so the output
                // begins with a line break and byte 16 appears on the line "0010".
                if (i % 16 == 0)
                {
                    result.Append(Environment.NewLine);
                    result.Append(String.Format(CultureInfo.CurrentCulture, "{0:X4}", i));
                }

                result.Append(Resources.space);
                result.Append(String.Format(CultureInfo.CurrentCulture, "{0:X2}", data[i]));
            }

            result.Append(Environment.NewLine);

            return result.ToString();
        }

        /// <summary>
        /// This method can be used to convert a hex string (for example 22 E4 96 57 96 34 0A 6D F2 19 00 01 1B 30 05 FF F2 17 2A 86 96 09 4A 0C 4E 5D 1F)
        /// to a Byte array which is then appropriate to send to a serial device.
        /// </summary>
        /// <param name="Hex"></param>
        /// <returns></returns>
        public static byte[] HexStringToByteArray(String Hex)
        {
            // An odd-length string still runs the loop on its last character and reads one past
            // the end, so input must have even length with no spaces. Characters outside 0-9 and
            // A-F (upper or lower case) fall outside the table.
            byte[] Bytes = new byte[Hex.Length / 2];
            // This table is indexed by character minus '0'. Index 0 to 9 are the digits, 10 to 16
            // cover the characters from ':' to '@' and map to zero, and 17 to 22 cover 'A' to 'F'.
            int[] HexValue = new int[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
            0x00, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };

            int x = 0, i = 0;
            for (i = 0; i < Hex.Length; i += 2)
            {
                // The first character of each pair is the high nibble. For example, "3F" gives 0x3
                // << 4 | 0xF = 0x3F.
                Bytes[x] = (byte)(HexValue[Char.ToUpper(Hex[i + 0]) - '0'] << 4
                                | HexValue[Char.ToUpper(Hex[i + 1]) - '0']);
                ++x;
            }

            return Bytes;
        }

        /// <summary>
        /// Converts a 1 byte hex string buffer to a human readable decimal number
        /// </summary>
        /// <param name="hexValue"></param>
        /// <returns></returns>
        public static int HexStringToHexCharToWholeNumber(string hexValue)
        {
            bool firstTime = true;                                                                       
            int intValue = 0;                                                                         
                                                                                                      
            for (int i = 0; i < hexValue.Length; i++)
            {
                if (!firstTime)
                {
                    intValue <<= 4;                                                                   
                }
                else                                                                                  
                {
                    firstTime = false;
                }
                
                // An invalid character returns -1, and ORing -1 sets every bit, so the result
                // becomes -1 from then on. More than 8 hex digits shift the early digits out of
                // the int.
                intValue |= GlobalFunctions.HexCharToWholeNumber(hexValue.ToUpper(System.Globalization.CultureInfo.CurrentCulture)[i]);
            }

            return intValue;
        }

        /// <summary>
        /// This method takes a decimal number and converts it to a human-readable 
        /// </summary>
        /// <param name="hexDigit"></param>
        /// <returns></returns>
        public static int HexCharToWholeNumber(char hexDigit)                                                                                    
        {
            switch (hexDigit)
            {
                case (char)0x30:    // '0':
                    return 0;

                case (char)0x31:    // '1':
                    return 1;

                case (char)0x32:    // '2':
                    return 2;

                case (char)0x33:    // '3':
                    return 3;

                case (char)0x34:    // '4':
                    return 4;

                case (char)0x35:    // '5':
                    return 5;

                case (char)0x36:    // '6':
                    return 6;

                case (char)0x37:    // '7':
                    return 7;

                case (char)0x38:    // '8':
                    return 8;

                case (char)0x39:    // '9':
                    return 9;

                case (char)0x41:    // 'A':
                    return(10);

                case (char)0x42:    // 'B':
                    return(11);

                case (char)0x43:    // 'C':
                    return(12);

                case (char)0x44:    // 'D':
                    return(13);

                case (char)0x45:    // 'E':
                    return(14);

                case (char)0x46:    // 'F':
                    return(15);

                default:
                    return(-1);
            }
        }

        /// <summary>
        /// Builds to S19.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static bool BuildToS19(Collection<byte> data, int maxAddress, int startingAddress)
        {
            try
            {
                int x;
                StringBuilder s19File = new StringBuilder();

                // divide out address by 32 to find hop
                int max = maxAddress >> 5;

                for (x = 0; x < max; x++)
                {
                    // The start address is combined with OR rather than added. This gives the
                    // expected address only when the low bits of startingAddress are zero over the
                    // range of x << 5.
                    s19File.AppendLine(GlobalFunctions.BufferToS19String(data, ((x << 5)) | startingAddress, x << 5, 32));
                }

                // create the left over line.
                if ((maxAddress & 0x1F) != 0)
                {
                    // x is left equal to max after the loop, so the final partial record starts
                    // right after the last full one. For example, maxAddress 0x45 gives two
                    // 32-byte records and one of 5 bytes.
                    s19File.AppendLine(GlobalFunctions.BufferToS19String(data, ((x << 5)) | startingAddress, x << 5, (maxAddress & 0x1F)));
                }

                // This terminator record is fixed and is always appended, even when no data
                // records were written.
                s19File.AppendLine("S903FFFFFE");

                // The caller's collection is replaced in place: the raw bytes are gone and it now
                // holds the UTF-16 encoding of the S19 text. Each character therefore takes two
                // bytes.
                data.Clear();
                data.AddRange(Encoding.Unicode.GetBytes(s19File.ToString()));

                return true;
            }
            catch (EncoderFallbackException)
            {
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }


        /// <summary>
        /// Builds to S19.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static bool BuildToS19(Collection<byte> data, int maxAddress)
        {
            return BuildToS19(data, maxAddress, 0);
        }

        /// <summary>
        /// Builds the S19 line.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="address">The address.</param>
        /// <param name="offset">The index in data of the record's first byte.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public static string BufferToS19String(Collection<byte> data, int address, int offset, int count)
        {
            int checksum = 0;

            StringBuilder road = new StringBuilder();

            //Line type S1, two byte address 
            if (address <= 0xFFFF)
            {
                road.Append("S1" + (count + 3).ToString("X2", System.Globalization.CultureInfo.CurrentCulture) + address.ToString("X4", System.Globalization.CultureInfo.CurrentCulture));
                // The S-record checksum covers the byte count, every address byte and every data
                // byte. The byte count here is count + 3: two address bytes plus one checksum
                // byte.
                checksum = ((address >> 8) & 0xFF) + (address & 0xFF) + count + 3;
            }
            // Line type S2, three byte address
            else if (address <= 0xFFFFFF)
            {
                road.Append("S2" + (count + 4).ToString("X2", System.Globalization.CultureInfo.CurrentCulture) + address.ToString("X6", System.Globalization.CultureInfo.CurrentCulture));
                // A three-byte address adds one to the byte count, giving count + 4.
                checksum = ((address >> 16) & 0xFF) + ((address >> 8) & 0xFF) + (address & 0xFF) + count + 4;
            }
            // Line type S3, four byte address
            else
            {
                road.Append("S3" + (count + 5).ToString("X2", System.Globalization.CultureInfo.CurrentCulture) + address.ToString("X8", System.Globalization.CultureInfo.CurrentCulture));
                // A four-byte address gives a byte count of count + 5.
                checksum = ((address >> 24) & 0xFF) + ((address >> 16) & 0xFF) + ((address >> 8) & 0xFF) + (address & 0xFF) + count + 5;
            }

            for (int i = 0; i < count; i++)
            {
                road.Append(data[offset + i].ToString("X2", System.Globalization.CultureInfo.CurrentCulture));
                checksum += data[offset + i];
            }

            // This is the ones' complement of the low byte of the sum. For example, a sum of 0x1A3
            // keeps 0xA3, and 0xFF - 0xA3 gives 0x5C.
            road.Append((0xFF - (checksum & 0xFF)).ToString("X2", System.Globalization.CultureInfo.CurrentCulture));

            return road.ToString();
        }

        /// <summary>
        /// Gets the light head map.
        /// </summary>
        /// <param name="mapping">The mapping number.</param>
        /// <returns></returns>
        public static object GetLightHeadMap(byte mapping)
        {
            RequestMappingEventArgs requestMap = new RequestMappingEventArgs(mapping);
            // With no subscriber, Mapping2 is whatever RequestMappingEventArgs sets by default.
            if (RequestMapping != null)
            {
                RequestMapping.Invoke(null, requestMap);
            }
            
            return requestMap.Mapping2;
        }

        /// <summary>
        /// This method will return a config value from byte array.
        /// </summary>
        /// <param name="byteArray"></param>
        /// <param name="startPos"></param>
        /// <param name="length"></param>
        /// <param name="isLittleEndian"></param>
        /// <returns></returns>
        public static ConfigValue ByteArrayToConfigValue(byte[] byteArray, int startPos, int length, bool isLittleEndian)
        {
            Collection<byte> data = new Collection<byte>();
            // startPos plus length must lie within the array, or the copy throws partway through.
            for (int i = startPos; i < (startPos + length); i++)
            {
                data.Add(byteArray[i]);
            }

            return new ConfigValue(string.Empty, data, isLittleEndian, length);
        }

        /// <summary>
        /// Gets the byte array from the data class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static ObservableCollection<byte> GetPropertyHeaderFromClass(object data)
        {
            return GetPropertyHeaderFromClass(data, 0);
        }

        /// <summary>
        /// Gets the byte array from the data class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static ObservableCollection<byte> GetFieldHeaderFromClass(object data)
        {
            return GetFieldHeaderFromClass(data, 0);
        }

        /// <summary>
        /// Gets the configuration bit array from class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static ObservableCollection<byte> GetPropertyHeaderFromClass(object data, int startIndex)
        {
            // get the length of the header
            int length = GetSingleAttribute<DebugTableRecordAttribute>(data).Length - startIndex;
            byte[] result = new byte[length];

            // run through each attribute, and get the length. 
            foreach (PropertyInfo pi in data.GetType().GetProperties())
            {
                // Only settable properties are written. Properties that are null or not
                // ConfigValue are skipped, and those bytes stay zero.
                if (pi.CanWrite)
                {
                    ConfigValue castConfigValue = pi.GetValue(data, null) as ConfigValue;

                    if (castConfigValue != null)
                    {
                        foreach (DebugTableFieldAttribute fieldAttribute in pi.GetCustomAttributes(typeof(DebugTableFieldAttribute), false))
                        {
                            UpdateHeaderArray(startIndex, result, castConfigValue, fieldAttribute);
                        }
                    }
                }
            }

            return new ObservableCollection<byte>(result);
        }

        /// <summary>
        /// Gets the configuration bit array from class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static ObservableCollection<byte> GetFieldHeaderFromClass(object data, int startIndex)
        {
            // get the length of the header
            int length = GetSingleAttribute<DebugTableRecordAttribute>(data).Length - startIndex;
            byte[] result = new byte[length];

            // run through each attribute, and get the length. 
            foreach (FieldInfo fi in data.GetType().GetFields())
            {
                // GetFields with no flags returns public instance and static fields only, so
                // private ConfigValue fields are not included in the header.
                ConfigValue castConfigValue = fi.GetValue(data) as ConfigValue;

                if (castConfigValue != null)
                {
                    foreach (DebugTableFieldAttribute fieldAttribute in fi.GetCustomAttributes(typeof(DebugTableFieldAttribute), false))
                    {
                        UpdateHeaderArray(startIndex, result, castConfigValue, fieldAttribute);
                    }
                }
            }

            return new ObservableCollection<byte>(result);
        }

        /// <summary>
        /// Parses the bit array.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static ObservableCollection<byte> ParseBitArray(object data, int startIndex)
        {
            List<byte> configData = data as List<byte>;
            List<byte> result = new List<byte>();

            // Elements are copied from startIndex to the end. A startIndex past Count gives an
            // empty result, and data that is not a List of bytes throws.
            for (int i = 0; i < configData.Count - startIndex; i++)
            {
                result.Add(configData[startIndex + i]);
            }

            return new ObservableCollection<byte>(result);
        }

        /// <summary>
        /// This method will parse out a byte array from position to length+
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIndex"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] ParseBitArray(object data, int startIndex, int length)
        {
            byte[] configData = data as byte[];
            List<byte> result = new List<byte>();

            // A startIndex equal to Length passes this check, so the copy then throws unless
            // length is zero. startIndex + length past the end also throws.
            if (startIndex > configData.Length)
            {
                return new List<byte>().ToArray();
            }

            for (int i = 0; i < length; i++)
            {
                result.Add(configData[startIndex + i]);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Updates the debug table.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="result">The result.</param>
        /// <param name="castConfigValue">The cast configuration value.</param>
        /// <param name="fieldAttribute">The field attribute.</param>
        public static void UpdateHeaderArray(int startIndex, byte[] result, ConfigValue castConfigValue, DebugTableFieldAttribute fieldAttribute)
        {
            // get latest location
            for (int i = fieldAttribute.Offset; i < fieldAttribute.Offset + fieldAttribute.Length; i++)
            {
                // If a field ends past the record Length, writing it goes beyond the result array.
                if (i >= startIndex)
                {
                    // ToByteArray is called again for every byte. Bytes before startIndex are
                    // dropped, and every other byte is shifted down by startIndex so it matches
                    // the shortened header array.
                    result[i - startIndex] = castConfigValue.ToByteArray(true)[i - fieldAttribute.Offset];
                }
            }
        }

        /// <summary>
        /// Gets the custom attribute.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectType">Type of the object.</param>
        /// <returns></returns>
        public static T GetSingleAttribute<T>(MemberInfo objectType) where T : Attribute
        {
            // Only the first matching attribute is returned. If there is none, the result is null.
            foreach (T attribute in objectType.GetCustomAttributes(typeof(T), false))
            {
                return attribute;
            }

            return default(T);
        }

        /// <summary>
        /// Gets the custom attribute.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">The object.</param>
        /// <returns></returns>
        public static T GetSingleAttribute<T>(object data) where T : Attribute
        {
            return GetSingleAttribute<T>(data.GetType());
        }

        /// <summary>
        /// Gets the custom attribute.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="memberInfo">The object type.</param>
        /// <returns></returns>
        public static T GetSingleMemberInfoAttribute<T>(MemberInfo memberInfo) where T : Attribute
        {
            foreach (T attribute in memberInfo.GetCustomAttributes(typeof(T), false))
            {
                return attribute;
            }

            return default(T);
        }

        /// <summary>
        /// Sets the field configuration value.
        /// </summary>
        /// <param name="operand">The config.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="value">The value.</param>
        /// <param name="switchEndian">if set to <c>true</c> [switch endian].</param>
        public static void SetFieldConfigValue(object operand, string fieldName, int value, bool switchEndian)
        {
            // GetField and GetProperty by name return null when there is no public match, and the
            // overload then does nothing.
            SetFieldConfigValue(operand, operand.GetType().GetField(fieldName), value, switchEndian);            
        }

        /// <summary>
        /// Sets the property configuration value.
        /// </summary>
        /// <param name="operand">The config.</param>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="switchEndian">if set to <c>true</c> [switch endian].</param>
        public static void SetFieldConfigValue(object operand, FieldInfo field, int value, bool switchEndian)
        {
            // The member is changed only when it exists and is declared exactly as ConfigValue. An
            // unknown name or a different type leaves the object untouched.
            if (field != null && field.FieldType == typeof(ConfigValue))
            {
                DebugTableFieldAttribute tableAttribute = GetSingleMemberInfoAttribute<DebugTableFieldAttribute>(field);
                field.SetValue(operand, MakeConfigValue(value, tableAttribute, switchEndian));
            }
        }

        /// <summary>
        /// Sets the property configuration value.
        /// </summary>
        /// <param name="operand">The config.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        /// <param name="switchEndian">if set to <c>true</c> [switch endian].</param>
        public static void SetPropertyConfigValue(object operand, string propertyName, int value, bool switchEndian)
        {
            SetPropertyConfigValue(operand, operand.GetType().GetProperty(propertyName), value, switchEndian);
        }

        /// <summary>
        /// Sets the property configuration value.
        /// </summary>
        /// <param name="operand">The config.</param>
        /// <param name="pi">The pi.</param>
        /// <param name="value">The value.</param>
        /// <param name="switchEndian">if set to <c>true</c> [switch endian].</param>
        public static void SetPropertyConfigValue(object operand, PropertyInfo pi, int value, bool switchEndian)
        {
            if (pi != null && pi.PropertyType == typeof(ConfigValue))
            {
                DebugTableFieldAttribute tableAttribute = GetSingleMemberInfoAttribute<DebugTableFieldAttribute>(pi);
                pi.SetValue(operand, MakeConfigValue(value, tableAttribute, switchEndian), null);
            }
        }

        /// <summary>
        /// Makes the configuration value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="fieldAttribute">The field attribute.</param>
        /// <param name="switchEndian">if set to <c>true</c> [switch endian].</param>
        /// <returns></returns>
        public static ConfigValue MakeConfigValue(int value, DebugTableFieldAttribute fieldAttribute, bool switchEndian)
        {
            if (fieldAttribute != null)
            {
                int length = fieldAttribute.Length;

                // check if the attribute tells us if we need to switch our endian
                int newValue = value;
                if (switchEndian)
                {
                    // The endian swap happens before formatting, so the hex string holds the
                    // swapped value.
                    newValue = DecompilerFunctions.Int32SwitchEndian(value);
                }

                // create the new config value and insert it back into property
                string tmp = newValue.ToString("X" + length.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);

                return new ConfigValue(tmp, fieldAttribute.IsLittleEndian, length);
            }

            // A member without a DebugTableFieldAttribute gets null, which the setters then
            // assign.
            return null;
        }

        /// <summary>
        /// Clears the event handlers.
        /// </summary>
        /// <param name="eventToClear">The event to clear.</param>
        public static void ClearEventHandlers(object eventToClear)
        {
            // for each event defined, set the value to null.
            foreach (FieldInfo eventField in GetAllEventFields(eventToClear.GetType()))
            {
                // Setting the backing field to null removes every subscriber at once.
                eventField.SetValue(eventToClear, null);
            }
        }

        /// <summary>
        /// Gets all event fields.
        /// </summary>
        /// <param name="retrievalField">The retrieval field.</param>
        /// <returns></returns>
        public static ObservableCollection<FieldInfo> GetAllEventFields(Type retrievalField)
        {
            Collection<FieldInfo> result = GetEventFields(retrievalField);

            // recurse until base type becomes null
            if (retrievalField.BaseType != null)
            {
                // Base types are walked up to object, so events declared on base classes are
                // cleared as well.
                result.AddRange(GetAllEventFields(retrievalField.BaseType));
            }

            return new ObservableCollection<FieldInfo>(result);
        }

        /// <summary>
        /// Gets the event fields.
        /// </summary>
        /// <param name="retrievalField">The retrieval field.</param>
        /// <returns></returns>
        public static ObservableCollection<FieldInfo> GetEventFields(Type retrievalField)
        {
            List<FieldInfo> fields = new List<FieldInfo>();

            foreach (EventInfo eventField in retrievalField.GetEvents())
            {
                // This finds only the compiler backing field with the same name, declared on this
                // exact type. Events with custom add and remove accessors have no such field and
                // are skipped.
                FieldInfo foundField = retrievalField.GetField(eventField.Name, BindingFlags.NonPublic | BindingFlags.Instance);

                if (foundField != null)
                {
                    fields.Add(foundField);
                }
            }

            return new ObservableCollection<FieldInfo>(fields);
        }

        /// <summary>
        /// Writes a byte array to desktop.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="fileName">Name of the file.</param>
        public static void WriteByteArrayToDesktop(byte[] data, string fileName)
        {
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            string path = desktopPath
                + Path.DirectorySeparatorChar.ToString(CultureInfo.CurrentCulture)
                + fileName;

            // delete the file if it already exists. 
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // create the file.
            FileStream fs = File.Create(path);

            try
            {
                fs.Write(data, 0, data.Length);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// Determines whether [is not alphanumeric] [the specified value].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if [is not alphanumeric] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNotAlphanumeric(char value)
        {
            return !char.IsLetterOrDigit(value);
        }

        /// <summary>
        /// Parameters the array to string.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public static string ParameterArrayToString(params object[] parameters)
        {
            string result = string.Empty;
            foreach (object obj in parameters)
            {
                result += "[" + obj.ToString() + "], ";
            }

            // An empty parameter list makes Substring fail with a negative length. A null element
            // throws on ToString.
            return result.Substring(0, result.Length - ", ".Length);
        }

        /// <summary>
        /// Removes the parameter array string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string RemoveParameterArrayString(string value)
        {
            // Everything from the first '[' onward is dropped, which undoes the format
            // ParameterArrayToString produces.
            int location = value.IndexOf('[');

            if (location >= 0)
            {
                return value.Substring(0, location);
            }

            return value;
        }

        /// <summary>
        /// Builds the linked file.
        /// </summary>
        /// <param name="data">The data.</param>
        public static void BuildLinkedFile(byte[] data)
        {
            // Create the Open file dialog and set properties
            string fileName = OpenFileDialogHelper("txt", "linkedfile.txt");

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            using (StreamWriter streamWriter = File.CreateText(fileName))
            {
                streamWriter.Write(".BYTE ");
                for (int i = 0; i < data.Length; i++)
                {
                    byte b = data[i];
                    // Every byte is written as "0XXh" so that a value starting with a letter still
                    // begins with a digit. For example, 0xA5 becomes 0A5h.
                    streamWriter.Write("0{0}h", b.ToString("X2", CultureInfo.CurrentCulture));
                    if (i == data.Length - 1)
                    {
                        break;
                    }
                    else if (((i + 1) % 32) == 0)
                    {
                        streamWriter.Write(Environment.NewLine + ".BYTE ");
                    }
                    else
                    {
                        streamWriter.Write(",");
                    }
                }
            }
        }

        /// <summary>
        /// Opens the file dialog helper.
        /// </summary>
        /// <param name="fileFilter">The file filter.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public static string OpenFileDialogHelper(string fileFilter, string fileName)
        {
            // Create the Open file dialog and set properties
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = fileFilter + " files (*." + fileFilter + ")|*." + fileFilter + "|All files (*.*)|*.*";
            saveFileDialog.FileName = fileName;
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;

            // Did the user canel saving a file? If so return empty.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // get the file path
                return saveFileDialog.FileName;
            }

            return string.Empty;
        }

        /// <summary>
        /// WPFs the control collection to typed list.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="controlCollection">The control collection.</param>
        /// <returns></returns>
        public static ObservableCollection<T> WpfControlCollectionToTypedList<T>(Collection<T> controlCollection) where T : System.Windows.Controls.Control
        {
            List<T> result = new List<T>();
            System.Windows.Controls.Control foundControl;

            foreach (T control in controlCollection)
            {
                foundControl = control as System.Windows.Controls.Control;

                // Every item is already a T, so this copies the collection except for null
                // entries.
                if (foundControl is T)
                {
                    result.Add((T)foundControl);
                }
            }

            return new ObservableCollection<T>(result);
        }

        /// <summary>
        /// Controls the collection to typed list.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="controlCollection">The control collection.</param>
        /// <returns></returns>
        public static ObservableCollection<T> ControlCollectionToTypedList<T>(Collection<T> controlCollection) where T : System.Windows.Forms.Control
        {
            List<T> result = new List<T>();
            System.Windows.Forms.Control foundControl;

            foreach (T control in controlCollection)
            {
                foundControl = control as System.Windows.Forms.Control;

                if (foundControl is T)
                {
                    result.Add((T)foundControl);
                }
            }

            return new ObservableCollection<T>(result);
        }

        /// <summary>
        /// Controlses the collection to typed list.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="controlCollection">The control collection.</param>
        /// <param name="tag">The tag.</param>
        /// <returns></returns>
        public static ObservableCollection<T> ControlCollectionToTypedListFromChildren<T>(Collection<T> controlCollection, object tag) where T : System.Windows.Forms.Control
        {
            List<T> result = new List<T>();
            System.Windows.Forms.Control foundControl;

            foreach (T control in controlCollection)
            {
                foundControl = control as System.Windows.Forms.Control;
                foreach (Control child in foundControl.Controls)
                {
                    if (child is T)
                    {
                        // A null tag matches only children with no tag. Otherwise Equals decides,
                        // so a boxed number matches only a tag of the same type. Only direct
                        // children are searched.
                        if ((child.Tag == null && tag == null) ||
                            (child.Tag != null && child.Tag.Equals(tag)))
                        {
                            result.Add((T)child);
                        }
                    }
                }
            }

            return new ObservableCollection<T>(result);
        }

        /// <summary>
        /// Gets the value of a setting for which you know the string of the setting starts with.
        /// </summary>
        /// <param name="appName">Name of the app.</param>
        /// <param name="searchName">Name of the search.</param>
        /// <returns></returns>
        public static string GetSettingValueFromAppConfigForDLL(string appName, string searchName)
        {
            string sectionName = "userSettings/" + appName + ".Properties.Settings";
            // The cast fails if the section is not a ClientSettingsSection. A missing section
            // returns null, and reading Settings then throws.
            ClientSettingsSection section = (ClientSettingsSection)ConfigurationManager.GetSection(sectionName);

            string newEguipmentID;
            string name;

            foreach (SettingElement setting in section.Settings)
            {
                newEguipmentID = setting.Value.ValueXml.InnerText;
                name = setting.Name;
                // Matching is a case-insensitive prefix test using the current culture, and the
                // first setting that matches wins.
                if (name.ToLower().StartsWith(searchName.ToLower()))
                {
                    return newEguipmentID;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Initializes the <see cref="GlobalFunctions"/> class.
        /// </summary>
        static GlobalFunctions()
        {
            States = InitializeStatesCollection();
        }

        /// <summary>
        /// Access to the default states in reflash.
        /// </summary>
        public static ObservableCollection<string> States
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes the states collection.
        /// </summary>
        /// <returns>Collection with all states in it.</returns>
        private static ObservableCollection<string> InitializeStatesCollection()
        {
            //The following is a list of valid state abbreviations as established by the United States Postal Service.
            //AK, AL, AR, AS, AZ, CA, CO, CT, DE, FL, GA, HI, IA, ID, IL, IN, KS, KY, LA, MA, MD, ME, MI, MN, MO, MS, MT, NC, ND, NE, NH, NJ, NM, NV, NY, OH, OK, OR, PA, RI, SC, SD, TN, TX, UT, VA, VT, WA, WI, WV, WY
            string[] states = { "", "AK", "AL", "AR", "AS", "AZ", "CA", "CO", "CT", "DE", "FL", "GA", "HI", "IA", "ID", 
            "IL", "IN", "KS", "KY", "LA", "MA", "MD", "ME", "MI", "MN", "MO", "MS", "MT", "ND", "NE", "NH", "NJ", "NM", "NV", 
            "NY", "OK", "OH", "OR", "PA", "RI", "SD", "SC", "TN", "TX", "UT", "VA", "VT", "WA", "WI", "WV", "WY" };

            return new ObservableCollection<string>(states);
        }

        /// <summary>
        /// Removes the hyphen from file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        private static string RemoveHyphenFromFileName(string fileName)
        {
            return fileName.Replace(Resources.hyphen, string.Empty);
        }

        /// <summary>
        /// Setups the save file dialog.
        /// </summary>
        /// <param name="fileFilter">The file filter.</param>
        /// <param name="configurationFolder">The configuration folder.</param>
        /// <param name="defaultFileName">Default name of the file.</param>
        /// <param name="defaultExtension">The default extension.</param>
        /// <returns></returns>
        private static SaveFileDialog SetUpSaveFileDialog(string fileFilter, string configurationFolder, string defaultFileName, string defaultExtension)
        {
            return new SaveFileDialog
            {
                Filter = fileFilter,
                Title = Resources.fileDialogSaveCaption,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + configurationFolder,
                FileName = defaultFileName,
                CheckFileExists = false,
                AddExtension = true,
                OverwritePrompt = true,
                DefaultExt = defaultExtension
            };
        }

        /// <summary>
        /// Setups the open file dialog.
        /// </summary>
        /// <param name="fileFilter">The file filter.</param>
        /// <param name="configurationFolder">The configuration folder.</param>
        /// <param name="defaultFileName">Default name of the file.</param>
        /// <param name="defaultExtension">The default extension.</param>
        /// <returns></returns>
        private static OpenFileDialog SetUpOpenFileDialog(string fileFilter, string configurationFolder, string defaultFileName, string defaultExtension)
        {
            return new OpenFileDialog
            {
                Filter = fileFilter,
                Title = Resources.fileDialogOpenCaption,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + configurationFolder,
                FileName = defaultFileName,
                CheckFileExists = false,
                AddExtension = true,
                DefaultExt = defaultExtension
            };
        }
    }
}
