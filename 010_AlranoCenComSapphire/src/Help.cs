/*
 * Provides context-sensitive help for the WPF screens and maps controller macros and abbreviations
 * to help topic names. Elements are tagged with the attached Keyword property. The static
 * constructor hooks the standard Help command on every FrameworkElement, so the help key runs
 * Executed. Executed walks up from the element that raised the command to the nearest tagged
 * ancestor and opens that topic, or the getting-started page when none is tagged. The two
 * GetContextSensitiveHelpKeyword overloads turn enum values into topic names that
 * LaunchContextSensitiveHelp opens directly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.IO.Enums;
using Forms = System.Windows.Forms;

namespace Alrano.CenCom.Sapphire
{
    public static class Help
    {
        /// <summary>
        /// Registered as attached properties with no metadata, so an untagged element reads back
        /// null. The FileName value is stored but not read by the command handler below.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty =
                DependencyProperty.RegisterAttached("FileName", typeof(string), typeof(Help));
        
        /// <summary>
        /// Read by SearchVisualTree on each element of the ancestor chain, and the first non-empty
        /// value wins.
        /// </summary>
        public static readonly DependencyProperty KeywordProperty =
                    DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(Help));

        public static string GetFileName(DependencyObject obj)
        {
            // Each of the four accessors rejects a null target with ArgumentNullException before
            // touching the property store.
            if (obj == null)
                throw new ArgumentNullException(Strings.ObjParameter);
            return (string)obj.GetValue(FileNameProperty);
        }

        public static void SetFileName(DependencyObject obj, string value)
        {
            if (obj == null)
                throw new ArgumentNullException(Strings.ObjParameter);
            obj.SetValue(FileNameProperty, value);
        }

        public static string GetKeyword(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(Strings.ObjParameter);
            return (string)obj.GetValue(KeywordProperty);
        }

        public static void SetKeyword(DependencyObject obj, string value)
        {
            if (obj == null)
                throw new ArgumentNullException(Strings.ObjParameter);
            obj.SetValue(KeywordProperty, value);
        }

        static Help()
        {
            // Class-level registration covers every FrameworkElement in the process. It is made
            // once, when the type initializer runs before the first use of any Help member.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
        }

        private static void CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Help is reported as available for every element, so the command is never disabled.
            args.CanExecute = true;
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // Directory of the running assembly, used only to build the path for the fallback
            // page.
            string startupPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // When OriginalSource is not a DependencyObject the cast yields null, the search
            // returns an empty string and the default page is shown.
            var dependencyObject = args.OriginalSource as DependencyObject;
            string helpKeyword = SearchVisualTree(dependencyObject);
            if (!String.IsNullOrEmpty(helpKeyword))
            {
                // The topic is the keyword with the HTML suffix appended. For example, a keyword
                // of Gunlock opens Gunlock followed by Strings.HtmlSuffix inside the help file.
                Forms.Help.ShowHelp(null, Strings.HelpFileName, helpKeyword + Strings.HtmlSuffix);
            }
            else // Load the default page
            {
                Forms.Help.ShowHelp(null,Path.Combine(startupPath,Strings.HelpFileName),Strings.GettingStartedHelpLink);
            }
        }

        /// <summary>
        /// Several macros share a topic, such as the four Gunlock values. Any macro not listed
        /// gives an empty string.
        /// </summary>
        public static string GetContextSensitiveHelpKeyword(Macro macro)
        {
            switch (macro)
            {
                case Macro.AirHorn:
                    return "Air Horn";

                case Macro.AuxIn1:
                    return "Aux Input 1";

                case Macro.AuxIn2:
                    return "Aux Input 2";

                case Macro.Gunlock1:
                case Macro.Gunlock2:
                case Macro.Gunlock3:
                case Macro.Gunlock4:
                    return "Gunlock";

                case Macro.HandsFree:
                    return "Hands Free";

                case Macro.HornRing:
                    return "Horn Ring";

                case Macro.In1:
                    return "Input 1";

                case Macro.In2:
                    return "Input 2";

                case Macro.LowPower:
                    return "Low Power";

                case Macro.Manual:
                    return "Manual";

                case Macro.Radio:
                    return "Radio";

                case Macro.ParkKill:
                    return "Park Kill";

                case Macro.Slide1:
                    return "Slide Switch 1";

                case Macro.Slide2:
                    return "Slide Switch 2";

                case Macro.Slide3:
                    return "Slide Switch 3";

                case Macro.SlideOff:
                    return "Slide Switch Off";

                case Macro.Standby:
                    return "Standby";

                case Macro.Tone3:
                    return "Tone 3";

                case Macro.Traffic:
                    return "TA Direction";

                case Macro.TrafficFlash:
                    return "TA Flash";

                case Macro.Wail:
                    return "Wail";

                case Macro.Yelp:
                    return "Yelp";

                default:
                    return String.Empty;

            }
        }

        public static string GetContextSensitiveHelpKeyword(Abbreviation abbreviation)
        {
            switch (abbreviation)
            {
                // All thirteen blank entries, Blank5 through Blank17, share one topic.
                case Abbreviation.Blank5:
                case Abbreviation.Blank6:
                case Abbreviation.Blank7:
                case Abbreviation.Blank8:
                case Abbreviation.Blank9:
                case Abbreviation.Blank10:
                case Abbreviation.Blank11:
                case Abbreviation.Blank12:
                case Abbreviation.Blank13:
                case Abbreviation.Blank14:
                case Abbreviation.Blank15:
                case Abbreviation.Blank16:
                case Abbreviation.Blank17:
                    return "Empty Default (Switch 1-13)";

                case Abbreviation.JoyClick:
                    return "Switch 14";

                case Abbreviation.ParkKill:
                    return "Switch 15";

                case Abbreviation.ParkKill1:
                    return "Switch 16";

                case Abbreviation.ParkKill2:
                    return "Switch 17";

                case Abbreviation.ParkKill3:
                    return "Switch 18";

                default:
                    return String.Empty;

            }
        }

        /// <summary>
        /// Opens a topic directly without searching any element tree. The keyword is used as given,
        /// so an empty string still gets the suffix appended.
        /// </summary>
        public static void LaunchContextSensitiveHelp(string keyword)
        {
            Forms.Help.ShowHelp(null, Strings.HelpFileName,keyword+Strings.HtmlSuffix);
        }

        /// <summary>
        /// Climbs from the given element toward the root and returns the Keyword of the nearest
        /// element that has one set. It returns an empty string when the chain ends, including when
        /// the start is null.
        /// </summary>
        private static string SearchVisualTree(DependencyObject visualObject)
        {
            string helpKeyword = String.Empty;
            while (visualObject != null)
            {
                helpKeyword = GetKeyword(visualObject);
                if (!String.IsNullOrEmpty(helpKeyword))
                {
                    return helpKeyword;
                }
                // VisualTreeHelper.GetParent accepts only Visual or Visual3D, so a content element
                // such as a Hyperlink is walked through its logical parent instead.
                visualObject = (visualObject is Visual || visualObject is System.Windows.Media.Media3D.Visual3D)
                    ? VisualTreeHelper.GetParent(visualObject)
                    : LogicalTreeHelper.GetParent(visualObject);
            }
            return String.Empty;
        }
    }
}
