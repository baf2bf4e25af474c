/*
 * Lists, as a tree, the states and items that refer to one object, grouped under core entries, and
 * lets the user unlink one item or all of them, or print the list. References holds the tree data.
 * Deleting walks References and hands each matched item to RemoveObjectReference, which resets
 * that item on its state before the list entry is dropped. Items tied to an output are reached
 * through FindOutput, which uses ReferenceObject to pick the matching output. The TonesPage given
 * to the constructor goes into a static field, so the most recently built window sets it for every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Alrano.CanCom.AmplifierIOModule;
using System.Collections.ObjectModel;
using Alrano.CanCom.Siren;
using Alrano.CanCom.State;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for FindAllReferences.xaml
    /// </summary>
    public partial class FindAllReferences : Window
    {
        #region Fields

        /// <summary>
        /// The default value is one PrintDialog instance, so every window that never sets its own
        /// shares it, and with it the printer choices made in an earlier print.
        /// </summary>
        public static readonly DependencyProperty PrintDialogProperty = DependencyProperty.RegisterAttached("PrintDialog", typeof(PrintDialog), typeof(FindAllReferences), new UIPropertyMetadata(new PrintDialog()));
        /// <summary>
        /// The object whose references are listed; FindOutput reads its type and BitmapIndex to
        /// find the output to reset on each state.
        /// </summary>
        public static readonly DependencyProperty ReferenceObjectProperty = DependencyProperty.RegisterAttached("ReferenceObject", typeof(Object), typeof(FindAllReferences));
        /// <summary>
        /// Three levels: cores, their States, and each state's InputReferenceObjects, which become
        /// the tree's leaves.
        /// </summary>
        public static readonly DependencyProperty ReferencesProperty = DependencyProperty.RegisterAttached("References", typeof(ObservableCollection<CoreFindReference>), typeof(FindAllReferences));

        /// <summary>
        /// Static, so it is shared by all windows; removing a siren tone calls into it, so windows
        /// that remove tones must be built with a TonesPage.
        /// </summary>
        private static TonesPage _tonePage;
        #endregion Fields 

        #region Properties

        public PrintDialog PrintDialog
        {
            get { return (PrintDialog)this.GetValue(PrintDialogProperty); }
            set { this.SetValue(PrintDialogProperty, value); }
        }

        public Object ReferenceObject
        {
            get { return this.GetValue(ReferenceObjectProperty); }
            set { this.SetValue(ReferenceObjectProperty, value); }
        }

        public ObservableCollection<CoreFindReference> References
        {
            get { return (ObservableCollection<CoreFindReference>)this.GetValue(ReferencesProperty); }
            set { this.SetValue(ReferencesProperty, value); }
        }

        public TreeView TreeViewControl
        {
            get { return this.treeViewItems; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Leaves the tone page unset.
        /// </summary>
        public FindAllReferences() : this(null) { }
        public FindAllReferences(TonesPage tonePage)
        {
            this.InitializeComponent();

            _tonePage = tonePage;

            // An empty collection is made only when none is set yet, so a value assigned during
            // InitializeComponent is kept.
            if (this.References == null)
                this.References = new ObservableCollection<CoreFindReference>();
        }

        /// <summary>
        /// Close the Search window.
        /// </summary>
        /// <param name="sender">The source of the event. In this case it's the <see cref="Button"/> object that was clicked.</param>
        /// <param name="e">Contains the state information and event data associated with a routed event.</param>
        private void btnCloseFindAllReferences_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden rather than closed, so this instance and its References stay
            // usable and it can be shown again.
            Visibility = System.Windows.Visibility.Collapsed;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
			CoreFindReference core = null;
			CoreState state = null;
			Object referenceObject = null;
				
            // Searches every reference of every state of every core for the selected tree node; on
            // several matches the last one found is the entry removed afterwards.
            foreach (CoreFindReference findReference in this.References)
            {
                foreach (CoreState cs in findReference.States)
                {
                    foreach (Object referenceObj in cs.InputReferenceObjects)
                    {
                        if (referenceObj.Equals(this.treeViewItems.SelectedItem))
                        {
							core = findReference;
							state = cs;
							referenceObject = referenceObj;

                            // The state is reset here, but the list entry is removed only after
                            // the loops, because changing a collection while it is being
                            // enumerated throws.
                            RemoveObjectReference(referenceObj, cs);
						}
						else
                        {
                            // A reference that is not itself selected is read as a constrained
                            // item, and its constraint children are searched for the selected
                            // node.
                            ObservableCollection<Constraint.IConstraint> observableCollection = (referenceObj as Constraint.IConstrained).Constraint.Children;
                            System.Collections.Generic.IEnumerable<Alrano.CanCom.Constraint.IConstraint> constraintIe = observableCollection.Where(constraint => constraint.Equals(this.treeViewItems.SelectedItem));

                            // Only a single matching child is reset; zero or several matches leave
                            // the state unchanged, and no list entry is removed for a child match.
                            if (constraintIe.Count() == 1)
                                RemoveObjectReference(constraintIe.ElementAt(0), cs);
                        }
					}
				}
			}

			// All three are set together only on a direct match, so this block runs just when a
			// leaf, not a constraint child, was selected.
			if (core != null && referenceObject != null && state != null)
			{
				// The indices are looked up again because the entry is removed through the
				// References collection itself, so the tree bound to it updates.
				int coreIndex = this.References.IndexOf(core);
				int stateIndex = this.References[coreIndex].States.IndexOf(state);

				this.References[coreIndex].States[stateIndex].InputReferenceObjects.Remove(referenceObject);

				// If the tree is completely empty, remove the core item at the top so the window resizes. 
				if (this.References[coreIndex].States.All(s => s.InputReferenceObjects.Count == 0))
					this.References.RemoveAt(coreIndex);
			}
        }

        /// <summary>
        /// Delete all references.
        /// </summary>
        /// <param name="sender">The source of the event. In this case it's the <see cref="Button"/> object that was clicked.</param>
        /// <param name="e">Contains the state information and event data associated with a routed event.</param>
        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Each state is reset while enumerating; the list is cleared only afterwards, since
            // clearing it inside the loops would break the enumeration.
            foreach (CoreFindReference findReference in this.treeViewItems.ItemsSource)
                foreach (CoreState state in findReference.States)
                    foreach (Object referenceObj in state.InputReferenceObjects)
                        RemoveObjectReference(referenceObj, state);

            this.References.Clear();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns a nullable bool; GetValueOrDefault turns a null result into
            // false, so only a confirmed dialog prints.
            if (this.PrintDialog.ShowDialog().GetValueOrDefault())
            {
                FlowDocument flowDocument = new FlowDocument();
                // Each core and state pair becomes a bold header, the core's Input and the state
                // joined by the colonSpace resource, followed by a list holding one item per
                // reference, built from its ToString text.
                foreach (CoreFindReference coreFind in this.treeViewItems.Items)
                {
                    foreach (Alrano.CanCom.State.CoreState stateRef in coreFind.States)
                    {
                        Paragraph paraHeader = new Paragraph();
                        paraHeader.Inlines.Add(new Bold(new Run(coreFind.Input + Properties.Resources.colonSpace + stateRef)));
                        List list = new List();
                        foreach (object referenceObj in stateRef.InputReferenceObjects)
                        {
                            list.ListItems.Add(new ListItem(new Paragraph(new Run(referenceObj.ToString()))));
                        }
                        flowDocument.Blocks.Add(paraHeader);
                        flowDocument.Blocks.Add(list);
                    }
                }
                // 100 device-independent units of margin on every side of each page.
                flowDocument.PagePadding = new Thickness(100);
                // The second argument is the print job's description shown in the print queue.
                PrintDialog.PrintDocument(((IDocumentPaginatorSource)flowDocument).DocumentPaginator, "CanCom; CustomerInfo");
            }
        }

        private Alrano.CanCom.Output.CoreOutput FindOutput(Alrano.CanCom.State.CoreState state)
        {
            Alrano.CanCom.Output.CoreOutput output = this.ReferenceObject as Alrano.CanCom.Output.CoreOutput;
            Alrano.CanCom.Output.ImportLightbarOutput lightbar = this.ReferenceObject as Alrano.CanCom.Output.ImportLightbarOutput;

            // A lightbar reference resolves to the state's bar output, any other CoreOutput to its
            // arm output, both by BitmapIndex; anything else gives null, and the callers then skip
            // the reset.
            if (lightbar != null)
                return state.FindBarOutput(output.BitmapIndex);
            else if (output != null)
                return state.FindArmOutput(output.BitmapIndex);

            return null;
        }

        /// <summary>
        /// Tests the reference against each known type in turn, and only the first match is reset;
        /// a reference of any other type is left alone. Resetting means the unset value (Unknown or
        /// false) plus clearing its constraint children.
        /// </summary>
        private void RemoveObjectReference(object referenceObject, Alrano.CanCom.State.CoreState state)
        {
            Alrano.CanCom.Input.InputInteraction input = referenceObject as Alrano.CanCom.Input.InputInteraction;
            Alrano.CanCom.Constraint.CoreConstraint constraint = referenceObject as Alrano.CanCom.Constraint.CoreConstraint;
            Alrano.CanCom.Siren.SirenSequence toneSequence = referenceObject as Alrano.CanCom.Siren.SirenSequence;
            Alrano.CanCom.FlashPattern.CoreFlashPattern flashPattern = referenceObject as Alrano.CanCom.FlashPattern.CoreFlashPattern;
            Alrano.CanCom.Constraint.ConstrainedPrimitiveType<Alrano.CanCom.Output.Enums.CruiseMode> cruise = referenceObject as Alrano.CanCom.Constraint.ConstrainedPrimitiveType<Alrano.CanCom.Output.Enums.CruiseMode>;
            Alrano.CanCom.Constraint.ConstrainedPrimitiveType<Alrano.CanCom.Output.Enums.PowerMode> power = referenceObject as Alrano.CanCom.Constraint.ConstrainedPrimitiveType<Alrano.CanCom.Output.Enums.PowerMode>;
            Alrano.CanCom.Constraint.ConstrainedPrimitiveType<Boolean> property = referenceObject as Alrano.CanCom.Constraint.ConstrainedPrimitiveType<Boolean>;

            if (input != null)
            {
                input.InputAction = Alrano.Inputs.Enums.InputAction.Unknown;
                input.Constraint.Children.Clear();
            }
            else if (constraint != null)
            {
                constraint.Remove();
            }
            else if (toneSequence != null)
            {
                // The tone leaves the master list only if no other use remains, and the state's
                // tone link is cleared in every case.
                _tonePage.RemoveToneFromMasterListIfUnique(toneSequence);
                state.SirenToneToActivate = null;
            }
            else if (flashPattern != null)
            {
                Alrano.CanCom.Output.CoreOutput outputX = FindOutput(state);
                if (outputX != null)
                    outputX.OutputPattern = new Alrano.CanCom.FlashPattern.CoreFlashPattern();
            }
            else if (cruise != null)
            {
                Alrano.CanCom.Output.CoreOutput outputX = FindOutput(state);
                if (outputX != null)
                {
                    outputX.CruiseMode.Property = Alrano.CanCom.Output.Enums.CruiseMode.Unknown;
                    outputX.CruiseMode.Constraint.Children.Clear();
                }
            }
            else if (power != null)
            {
                Alrano.CanCom.Output.CoreOutput outputX = FindOutput(state);
                if (outputX != null)
                {
                    outputX.PowerMode.Property = Alrano.CanCom.Output.Enums.PowerMode.Unknown;
                    outputX.PowerMode.Constraint.Children.Clear();
                }
            }
            else if (property != null)
            {
                // Matched by exact display name; a name not listed here leaves the state
                // unchanged.
                switch (property.PropertyName)
                {
                    case "Enable Activity Tone":
                        state.EnableActivityTone.Property = false;
                        state.EnableActivityTone.Constraint.Children.Clear();
                        break;
                    case "Enable Control Head Backlight Intensity":
                        state.EnableControlHeadBacklightIntensity.Property = false;
                        state.EnableControlHeadBacklightIntensity.Constraint.Children.Clear();
                        break;
                    case "Enable Control Head Indicator Intensity":
                        state.EnableControlHeadIndicatorIntensity.Property = false;
                        state.EnableControlHeadIndicatorIntensity.Constraint.Children.Clear();
                        break;
                    case "Enable Cruise Light Intensity":
                        state.EnableCruiseLightIntensity.Property = false;
                        state.EnableCruiseLightIntensity.Constraint.Children.Clear();
                        break;
                }
            }
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so the check keeps it from running on
            // other buttons.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        #endregion Methods 
    }
}
