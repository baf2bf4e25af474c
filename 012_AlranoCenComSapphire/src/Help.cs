/*
 * Adds context-sensitive help to WPF elements. The static constructor registers two attached
 * string properties, FileName and Keyword, and binds ApplicationCommands.Help for every
 * FrameworkElement, with the command always enabled. When the command runs, the handler walks up
 * the visual tree from the element where it started to the nearest Keyword. It opens the help file
 * at that keyword's HTML topic, or at the getting-started topic when no keyword is found. Two
 * overloads map Macro and Abbreviation values to keyword strings, which callers can pass to
 * LaunchContextSensitiveHelp to open the same kind of topic directly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

using Alrano.IO.Enums;

using Alrano.CenCom.Sapphire.Properties;

namespace Alrano.CenCom.Sapphire
{
    public static class Help
    {
        #region Fields

        /// <summary>
        /// Dependency property definition
        /// </summary>
        public static readonly DependencyProperty FileNameProperty;
        /// <summary>
        /// Dependency property definition
        /// </summary>
        public static readonly DependencyProperty KeywordProperty;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Static constructor registers FileName, Keyword, and the command bindings
        /// </summary>
        static Help()
        {
            // Registered without metadata, so an element that never sets these reads null from
            // them.
            FileNameProperty = DependencyProperty.RegisterAttached("FileName", typeof(String), typeof(Help));
            KeywordProperty = DependencyProperty.RegisterAttached("Keyword", typeof(String), typeof(Help));

            // The class binding applies to every FrameworkElement, but it exists only after the
            // static constructor has run, which happens the first time any static member of Help
            // is touched, such as an element setting Help.Keyword in XAML.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
        }

        #endregion // Constructor

        #region Event Handlers

        private static void CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Always true, so this binding never disables the help command.
            args.CanExecute = true;
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // CodeBase is a URI string, so it is converted to a local path first; the directory
            // derived from it is only used for the fallback path.
            string launchDirectory = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

            // When the source is not a DependencyObject, the cast gives null, the search returns
            // empty, and the getting-started fallback below is used.
            var source = args.OriginalSource as DependencyObject;
            var keyword = SearchVisualTree(source);

            if (!string.IsNullOrEmpty(keyword))
            {
                System.Windows.Forms.Help.ShowHelp(null, Strings.HelpFileName, keyword + Strings.HtmlSuffix);
            }
            else
            {
                // Fallback when no element up the tree carries a keyword: opens the help file in
                // the assembly's directory at the getting-started topic.
                System.Windows.Forms.Help.ShowHelp(null, Path.Combine(launchDirectory, Strings.HelpFileName), Strings.GettingStartedHelpLink);
            }
        }

        /// <summary>
        /// Gets the string that contains the information of the source of the current dependency object
        /// </summary>
        /// <param name="obj">DependencyObject</param>
        /// <returns>string</returns>
        public static string GetFileName(DependencyObject obj)
        {
            // The Get/Set pairs follow the attached-property naming that XAML uses to find them; a
            // null element throws ArgumentNullException with Strings.ObjParameter as the parameter
            // name.
            if (obj == null)
            {
                throw new ArgumentNullException(Strings.ObjParameter);
            }
            // Returns null when FileName was never set on obj.
            return (string)obj.GetValue(FileNameProperty);
        }

        /// <summary>
        /// Sets the string that contains the information of the source of the current dependency object
        /// </summary>
        /// <param name="obj">DependencyObject</param>
        /// <param name="value">string</param>
        public static void SetFileName(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Strings.ObjParameter);
            }
            // Stores the file name on obj; the help handler above never reads it.
            obj.SetValue(FileNameProperty, value);
        }

        /// <summary>
        /// Gets the string that contains the keyword of the current dependency object
        /// </summary>
        /// <param name="obj">DependencyObject</param>
        /// <returns>string</returns>
        public static string GetKeyword(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Strings.ObjParameter);
            }
            // Returns null when no Keyword is set; SearchVisualTree treats null and empty alike
            // and moves on to the parent.
            return (string)obj.GetValue(KeywordProperty);
        }

        /// <summary>
        /// Sets the string that contains the keyword of the current dependency object
        /// </summary>
        /// <param name="obj">DependencyObject</param>
        /// <param name="value">string</param>
        public static void SetKeyword(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Strings.ObjParameter);
            }
            // Any element whose descendants raise the help command can set this, since the search
            // starts at the source and climbs upward.
            obj.SetValue(KeywordProperty, value);
        }

        /// <summary>
        /// Gets the context sensitive help keyword associated to the macro
        /// </summary>
        public static string GetContextSensitiveHelpKeyword(Macro macro)
        {
            // Each listed macro maps to the fixed keyword of its help topic; for example,
            // Macro.TrafficAdvisorDirectionLeft returns "TA Direction Left".
            string contextSensitiveKeyword;
            switch (macro)
            {
                case Macro.AirHorn:
                    contextSensitiveKeyword = "Air Horn";
                    break;
                case Macro.Aux1:
                    contextSensitiveKeyword = "Aux 1";
                    break;
                case Macro.Aux2:
                    contextSensitiveKeyword = "Aux 2";
                    break;
                case Macro.BacklightSwitch:
                    contextSensitiveKeyword = "Backlight Switch";
                    break;
                case Macro.DelayedShutdown:
                    contextSensitiveKeyword = "Delayed Shutdown";
                    break;
                // All four gunlock variants fall through to the single "Gunlock" topic.
                case Macro.Gunlock:
                case Macro.GunlockLeft10:
                case Macro.GunlockLeft20:
                case Macro.GunlockRight20:                    
                    contextSensitiveKeyword = "Gunlock";
                    break;
                case Macro.HandsFree:
                    contextSensitiveKeyword = "Hands Free";
                    break;
                case Macro.HornRingPulse:
                    contextSensitiveKeyword = "Horn Ring";
                    break;
                case Macro.Input1:
                    contextSensitiveKeyword = "Input 1";
                    break;
                case Macro.Input2:
                    contextSensitiveKeyword = "Input 2";
                    break;
                case Macro.LowPower:
                    contextSensitiveKeyword = "Low Power";
                    break;
                case Macro.Manual:
                    contextSensitiveKeyword = "Manual";
                    break;
                case Macro.ManualMode:
                    contextSensitiveKeyword = "Manual Mode";
                    break;
                case Macro.PaMode:
                    contextSensitiveKeyword = "PA Mode";
                    break;
                case Macro.Radio:
                    contextSensitiveKeyword = "Radio";
                    break;
                case Macro.ParkKill:
                    contextSensitiveKeyword = "Park Kill";
                    break;
                case Macro.SlideSwitch1:
                    contextSensitiveKeyword = "Slide Switch 1";
                    break;
                case Macro.SlideSwitch2:
                    contextSensitiveKeyword = "Slide Switch 2";
                    break;
                case Macro.SlideSwitch3:
                    contextSensitiveKeyword = "Slide Switch 3";
                    break;
                case Macro.SlideSwitch0:
                    contextSensitiveKeyword = "Slide Switch Off";
                    break;
                case Macro.Standby:
                    contextSensitiveKeyword = "Standby";
                    break;
                case Macro.Tone1:
                    contextSensitiveKeyword = "Tone 1";
                    break;
                case Macro.Tone2:
                    contextSensitiveKeyword = "Tone 2";
                    break;
                case Macro.Tone3:
                    contextSensitiveKeyword = "Tone 3";
                    break;                
                case Macro.TrafficAdvisorDirection:
                    contextSensitiveKeyword = "TA Direction";
                    break;
                case Macro.TrafficAdvisorDirectionLeft:
                    contextSensitiveKeyword = "TA Direction Left";
                    break;
                case Macro.TrafficAdvisorDirectionRight:
                    contextSensitiveKeyword = "TA Direction Right";
                    break;
                case Macro.TrafficAdvisorFlash:
                    contextSensitiveKeyword = "TA Flash";
                    break;                
                case Macro.Wail:
                    contextSensitiveKeyword = "Wail";
                    break;
                case Macro.Yelp:
                    contextSensitiveKeyword = "Yelp";
                    break;
                // Macros without a topic, including undefined numeric values, return an empty
                // keyword.
                default:
                    contextSensitiveKeyword = string.Empty;
                    break;
            }

            return contextSensitiveKeyword;
        }

        /// <summary>
        /// Gets the context sensitive help keyword associated to the abbreviation
        /// </summary>
        public static string GetContextSensitiveHelpKeyword(Abbreviation abbreviation)
        {
            // Switch01 through Switch13 share one topic, while Switch14 through Switch18 each have
            // their own.
            string contextSensitiveKeyword;
            switch (abbreviation)
            {
                case Abbreviation.Switch01:
                case Abbreviation.Switch02:
                case Abbreviation.Switch03:
                case Abbreviation.Switch04:
                case Abbreviation.Switch05:
                case Abbreviation.Switch06:
                case Abbreviation.Switch07:
                case Abbreviation.Switch08:
                case Abbreviation.Switch09:
                case Abbreviation.Switch10:
                case Abbreviation.Switch11:
                case Abbreviation.Switch12:
                case Abbreviation.Switch13:
                    contextSensitiveKeyword = "Empty Default (Switch 1-13)";
                    break;
                case Abbreviation.Switch14:
                    contextSensitiveKeyword = "Switch 14";
                    break;
                case Abbreviation.Switch15:
                    contextSensitiveKeyword = "Switch 15";
                    break;
                case Abbreviation.Switch16:
                    contextSensitiveKeyword = "Switch 16";
                    break;
                case Abbreviation.Switch17:
                    contextSensitiveKeyword = "Switch 17";
                    break;
                case Abbreviation.Switch18:
                    contextSensitiveKeyword = "Switch 18";
                    break;
                default:
                    // Any other abbreviation returns an empty keyword.
                    contextSensitiveKeyword = string.Empty;
                    break;
            }

            return contextSensitiveKeyword;
        }

        /// <summary>
        /// Shows the context sensitive help for the keyword
        /// </summary>
        public static void LaunchContextSensitiveHelp(string keyword)
        {
            // No check is made on keyword: a null or empty one yields a topic made of
            // Strings.HtmlSuffix alone, because string concatenation treats null as empty.
            System.Windows.Forms.Help.ShowHelp(null, Strings.HelpFileName, keyword + Strings.HtmlSuffix);
        }

        /// <summary>
        /// Checks the element itself first, then each visual parent, stopping at the first
        /// non-empty keyword or when GetParent returns null past the root.
        /// </summary>
        private static string SearchVisualTree(DependencyObject visualObject)
        {
            string contextSensitiveKeyword = string.Empty;

            while (visualObject != null)
            {
                contextSensitiveKeyword = GetKeyword(visualObject);
                if (!string.IsNullOrEmpty(contextSensitiveKeyword))
                {
                    break;
                }
                // Climbs the visual tree only, not the logical tree.
                visualObject = System.Windows.Media.VisualTreeHelper.GetParent(visualObject);
            }

            // Turns a null left by the last element checked into an empty string, so callers test
            // a single case.
            return String.IsNullOrEmpty(contextSensitiveKeyword) ? string.Empty : contextSensitiveKeyword;
        }

        #endregion // Event Handlers
    }
}
