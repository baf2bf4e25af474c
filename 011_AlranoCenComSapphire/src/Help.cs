/*
 * Provides context-sensitive help for a WPF user interface through two attached string properties,
 * FileName and Keyword, and a class-wide handler for ApplicationCommands.Help on every
 * FrameworkElement. When the command runs, the handler starts at the element that raised it and
 * walks up the element tree to the first one with a non-empty Keyword. It then opens that
 * keyword's topic in the help file, or a getting-started topic if no keyword is found. Two
 * overloads map device enum values to the same keyword strings, and LaunchContextSensitiveHelp
 * opens a topic for a keyword directly.
 */
namespace Alrano.CenCom.Sapphire
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows;
	using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Media;

    public static class Help
    {
        #region Public Static Properties

        /// <summary>
        /// Attached string property with no default metadata, so an element that never sets it
        /// reads null.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.RegisterAttached("FileName", typeof(string), typeof(Help));

        /// <summary>
        /// Read by SearchVisualTree; setting it on a container gives the same keyword to everything
        /// inside that has no keyword of its own.
        /// </summary>
        public static readonly DependencyProperty KeywordProperty = DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(Help));

        #endregion Public Static Properties

        #region Public Static Methods

        /// <summary>
        /// The accessors below exist so XAML can set and read the attached properties; each throws
        /// ArgumentNullException for a null target, using a resource string as the parameter name.
        /// </summary>
        public static string GetFileName(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Properties.Strings.ObjParameter);
            }

            return (string)obj.GetValue(FileNameProperty);
        }

        public static void SetFileName(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Properties.Strings.ObjParameter);
            }

            obj.SetValue(FileNameProperty, value);
        }

        public static string GetKeyword(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Properties.Strings.ObjParameter);
            }

            return (string)obj.GetValue(KeywordProperty);
        }

        public static void SetKeyword(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Properties.Strings.ObjParameter);
            }

            obj.SetValue(KeywordProperty, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Help class.
        /// </summary>
        static Help()
        {
            // A static constructor runs on the first use of any Help member, such as setting the
            // attached Keyword in XAML, so the binding takes effect only from then on. Because it
            // is registered on FrameworkElement, every framework element in the process handles
            // the Help command through this class.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
        }

        #endregion Constructors

        #region Private Static Methods

        /// <summary>
        /// The command is always enabled, so the Help command never falls through to another
        /// handler as disabled.
        /// </summary>
        private static void CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // The directory of the assembly file is used only on the getting-started branch; the
            // keyword branch passes the bare help file name.
            string currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //check for the properties of the originating object
            DependencyObject visualObject = args.OriginalSource as DependencyObject;
            // OriginalSource is the innermost element, for example a text run inside a button, so
            // the search starts there rather than at the handler's sender.
            string keyword = SearchVisualTree(visualObject);

            if (string.IsNullOrEmpty(keyword) == false)
            {
                // The topic name is the keyword plus the resource suffix, for example "Wail"
                // becomes "Wail" followed by that suffix.
                System.Windows.Forms.Help.ShowHelp(null, Properties.Strings.HelpFileName, keyword + Properties.Strings.HtmlSuffix);                
            }
            else
            {
                // Used when no element up to the root has a keyword, including when OriginalSource
                // is not a DependencyObject and the search starts from null.
                System.Windows.Forms.Help.ShowHelp(null, Path.Combine(currentDirectory, Properties.Strings.HelpFileName), Properties.Strings.GettingStartedHelpLink);
            }
        }

        #endregion Private Static Methods

        #region Public Members

   	    /// <summary>
   	    /// Gives the help keyword for a macro; the four Gunlock values share one topic, and any
   	    /// value not listed returns an empty string.
   	    /// </summary>
   	    public static string GetContextSensitiveHelpKeyword(Alrano.IO.Enums.Macro macro)
	    {				
            switch (macro)
		    {
			    case Alrano.IO.Enums.Macro.AH:
			    {
				    return "Air Horn";
			    }
			    case Alrano.IO.Enums.Macro.AUX1:
			    {
				    return "Aux 1";
			    }		
			    case Alrano.IO.Enums.Macro.AUX2:
			    {
				    return "Aux 2";
			    }			
			    case Alrano.IO.Enums.Macro.DS:
			    {
				    return "Delayed Shutdown";
			    }	
			    case Alrano.IO.Enums.Macro.Gunlock0:
			    case Alrano.IO.Enums.Macro.Gunlock1:
			    case Alrano.IO.Enums.Macro.Gunlock2:
			    case Alrano.IO.Enums.Macro.Gunlock3:			
			    {
				    return "Gunlock";
			    }	
			    case Alrano.IO.Enums.Macro.HF:
			    {
				    return "Hands Free";
			    }	
			    case Alrano.IO.Enums.Macro.HR:
			    {
				    return "Horn Ring";
			    }															
			    case Alrano.IO.Enums.Macro.IN1:
			    {
				    return "Input 1";
			    }	
			    case Alrano.IO.Enums.Macro.IN2:
			    {
				    return "Input 2";
			    }		
			    case Alrano.IO.Enums.Macro.LP:
			    {
				    return "Low Power";
			    }		
			    case Alrano.IO.Enums.Macro.ManualSiren:
			    {
				    return "Manual";
			    }
			    case Alrano.IO.Enums.Macro.MANUALMODE:
			    {
				    return "Manual Mode";
			    }	
			    case Alrano.IO.Enums.Macro.PAMODE:
			    {
				    return "PA Mode";
			    }				
			    case Alrano.IO.Enums.Macro.RADIO:
			    {
				    return "Radio";
			    }	
			    case Alrano.IO.Enums.Macro.PkKill:
			    {
				    return "Park Kill";
			    }
			    case Alrano.IO.Enums.Macro.SS1:
			    {
				    return "Slide Switch 1";
			    }	
			    case Alrano.IO.Enums.Macro.SS2:
			    {
				    return "Slide Switch 2";
			    }	
			    case Alrano.IO.Enums.Macro.SS3:
			    {
				    return "Slide Switch 3";
			    }
			    case Alrano.IO.Enums.Macro.SSOff:
			    {
				    return "Slide Switch Off";
			    }
			    case Alrano.IO.Enums.Macro.STBY:
			    {
				    return "Standby";
			    }	
			    case Alrano.IO.Enums.Macro.TN1:
			    {
				    return "Tone 1";
			    }		
			    case Alrano.IO.Enums.Macro.TN2:
			    {
				    return "Tone 2";
			    }
			    case Alrano.IO.Enums.Macro.TN3:
			    {
				    return "Tone 3";
			    }
			    case Alrano.IO.Enums.Macro.TA:
			    {
				    return "TA Direction";
			    }			
			    case Alrano.IO.Enums.Macro.TADL:
			    {
				    return "TA Direction Left";
			    }	
			    case Alrano.IO.Enums.Macro.TADR:
			    {
				    return "TA Direction Right";
			    }		
			    case Alrano.IO.Enums.Macro.TAFlash:
			    {
				    return "TA Flash";
			    }	
			    case Alrano.IO.Enums.Macro.WL:
			    {
				    return "Wail";
			    }		
			    case Alrano.IO.Enums.Macro.YLP:
			    {
				    return "Yelp";
			    }						
			    default:				
			    {
				    return string.Empty;
			    }
		    }    	   
	    }

        /// <summary>
        /// The thirteen cases from N to PRK share a single topic, while SW1 to SW5 map in order to
        /// switches 14 to 18; SW3, for example, gives "Switch 16".
        /// </summary>
        public static string GetContextSensitiveHelpKeyword(Alrano.IO.Enums.Abbreviation abbreviation)
	    {
            switch (abbreviation)
            {
                case Alrano.IO.Enums.Abbreviation.N:
				case Alrano.IO.Enums.Abbreviation.NN:
				case Alrano.IO.Enums.Abbreviation.NE:
				case Alrano.IO.Enums.Abbreviation.E:
				case Alrano.IO.Enums.Abbreviation.SE:
				case Alrano.IO.Enums.Abbreviation.SS:			
				case Alrano.IO.Enums.Abbreviation.S:
				case Alrano.IO.Enums.Abbreviation.SSW:
				case Alrano.IO.Enums.Abbreviation.SW:
				case Alrano.IO.Enums.Abbreviation.W:
				case Alrano.IO.Enums.Abbreviation.NW:
				case Alrano.IO.Enums.Abbreviation.NNW:
				case Alrano.IO.Enums.Abbreviation.PRK:
				{
					return "Empty Default (Switch 1-13)";
				}
				case Alrano.IO.Enums.Abbreviation.SW1:
				{
					return "Switch 14";
				}
				case Alrano.IO.Enums.Abbreviation.SW2:
				{
					return "Switch 15";
				}
				case Alrano.IO.Enums.Abbreviation.SW3:
				{
					return "Switch 16";
				}
				case Alrano.IO.Enums.Abbreviation.SW4:
				{
					return "Switch 17";
				}
				case Alrano.IO.Enums.Abbreviation.SW5:
				{
					return "Switch 18";
				}
                default:
				{
					// An empty string lets the caller tell that the value has no topic.
					return string.Empty;
				}
            }
	    }

        /// <summary>
        /// Opens a topic the same way as the keyword branch of Executed, with the bare help file
        /// name and the keyword plus the suffix. An empty keyword still opens the file, with only
        /// the suffix as the topic.
        /// </summary>
        public static void LaunchContextSensitiveHelp(string keyword)
        {
            System.Windows.Forms.Help.ShowHelp(null, Properties.Strings.HelpFileName, keyword + Properties.Strings.HtmlSuffix);      
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Returns the first non-empty Keyword found from the start object up through its
        /// ancestors, or an empty string if there is none.
        /// </summary>
        private static string SearchVisualTree(DependencyObject visualObject)
        {
            string keyword = string.Empty;

            //walk up the visual tree until we find something that has a keyword
            while (visualObject != null)
            {
                // GetKeyword is never given null here, because the loop condition stops at the
                // root first.
                keyword = GetKeyword(visualObject);
                if (string.IsNullOrEmpty(keyword) == false)
                    break;

                // VisualTreeHelper.GetParent accepts only Visual or Visual3D, so a content element
                // such as a Run is walked through its logical parent instead.
                visualObject = (visualObject is Visual || visualObject is System.Windows.Media.Media3D.Visual3D)
                    ? VisualTreeHelper.GetParent(visualObject)
                    : LogicalTreeHelper.GetParent(visualObject);
            }

            // Turns a null keyword from the last object checked into an empty string, so callers
            // only need to test for empty.
            return string.IsNullOrEmpty(keyword) ? string.Empty : keyword;
        }

        #endregion
    }    
}
