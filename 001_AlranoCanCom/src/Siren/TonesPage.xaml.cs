using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.Siren
{
    /// <summary>
    /// Interaction logic for TonesPage.xaml
    /// </summary>
    public partial class TonesPage : UserControl
    {
        /// <summary>
        /// From the active input's state, sets the siren tone that should be played
        /// </summary>
        public IConstrained ActiveConstrainedItem
        {
            // Holds the SirenSequence of the active input's state so the constraint editor edits
            // the same object that the state plays, not the library entry.
            get { return (IConstrained)GetValue(ActiveConstrainedItemProperty); }
            set { SetValue(ActiveConstrainedItemProperty, value); }
        }
        public static readonly DependencyProperty ActiveConstrainedItemProperty =
            DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(TonesPage));
        public static readonly DependencyProperty ActiveInputProperty =
            DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(TonesPage));

        /// <summary>
        /// Current selected input from the configuration panel.
        /// </summary>
        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        public ObservableCollection<CoreInput> MasterInputs { get; set; }
        private ObservableCollection<SirenSequence> SirenSequences { get; set; }
        public static SoundPlayer SoundPlayer
        {
            get;
            internal set;
        }

        const int MAX_UNIQUE_USER_TONES = 15;

        internal static SirenSequenceCollection _defaultSirenSequences = new SirenSequenceCollection();

        /// <summary>
        /// Constuctor that sets up static controls for this page.
        /// </summary>
        public TonesPage()
        {
            // Replaces the static player on every construction, so a tone still looping from an
            // earlier page instance stays on the old player and is not stopped from here.
            SoundPlayer = new SoundPlayer();
            InitializeComponent();

            // Setup sirens sequence collection for global bindings
            if (SirenToneCollection.YourMasterTonesList == null)
                SirenToneCollection.YourMasterTonesList = new ObservableCollection<SirenSequence>();

            // Need one name spaced object to fill the lists, so that none of the binding infrastructure gets lost, or that the
            // we lose any reference to it
            _defaultSirenSequences = SirenToneCollection.DefaultSirenSequences;
            // Filter combo boxes are filled before the list is bound, so their first item "Any"
            // already exists when FilterTones first reads SelectedItem.
            BindTonesControls(_defaultSirenSequences);
        }

        private void BindTonesControls(SirenSequenceCollection _defaultSirenSequences)
        {
            // Setup comboboxes for type filtering
            PopulateToneTypesComboBox(_defaultSirenSequences);
            PopulateToneCompliancesComboBox(_defaultSirenSequences);
            PopulateToneZoneComboBox(_defaultSirenSequences);

            // Sort the available tones by name
            _defaultSirenSequences.Sort((s1, s2) => string.Compare(s1.Name, s2.Name, System.StringComparison.CurrentCulture));
            // The list box binds to a copy of the sorted library, so the view filter applied later
            // never touches the shared default collection.
            SirenSequences = new ObservableCollection<SirenSequence>(_defaultSirenSequences.ToList());

            // Bind selector to sequences
            lbAvailableTones.ItemsSource = SirenSequences;
        }


        /// <summary>
        /// Filter list by compliance and country.
        /// </summary>
        public bool FilterTones(object sequence)
        {
            // Index 0 of each combo box is the "Any" entry, so a filter passes either on a match
            // or when "Any" is selected; a tone with null Categories, Compliances or Countries
            // passes that filter only under "Any".
            SirenSequence siren = sequence as SirenSequence;
            if ((siren.Categories != null && siren.Categories.Contains(cbToneType.SelectedItem.ToString()))
                || (cbToneType.SelectedIndex == 0))
                if ((siren.Compliances != null && siren.Compliances.Contains(cbToneCompliance.SelectedItem.ToString()))
                    || (cbToneCompliance.SelectedIndex == 0))
                    if ((siren.Countries != null && siren.Countries.Contains(cbToneZone.SelectedItem.ToString()))
                        || (cbToneZone.SelectedIndex == 0)) return true;
            // A filter with no selection has SelectedIndex -1, so SelectedItem.ToString() throws
            // unless the tone's list for that filter is null.
            return false;
        }

        /// <summary>
        /// Populated siren tone comboboxes for filtering by compliance.
        /// </summary>
        private void PopulateToneCompliancesComboBox(SirenSequenceCollection _defaultSirenSequences)
        {
            List<string> toneCompliances = new List<string>();
            foreach (SirenSequence sequence in _defaultSirenSequences)
            {
                if (sequence.Compliances != null)
                {
                    foreach (string compliance in sequence.Compliances)
                    {
                        if (!toneCompliances.Contains(compliance))
                        {
                            toneCompliances.Add(compliance);
                        }
                    }
                }
            }

            // Insert 'Any' at the top of the list
            toneCompliances.Sort((t1, t2) => string.Compare(t1, t2, System.StringComparison.CurrentCulture));
            // Sorted first, then "Any" is inserted, so "Any" stays at index 0, as FilterTones
            // expects.
            toneCompliances.Insert(0, "Any");
            toneCompliances.ForEach(toneCompliance => cbToneCompliance.Items.Add(toneCompliance));
        }

        /// <summary>
        /// Populated siren tone comboboxes for filtering by tone type.
        /// </summary>
        private void PopulateToneTypesComboBox(SirenSequenceCollection _defaultSirenSequences)
        {
            List<string> toneTypes = new List<string>();
            foreach (SirenSequence sequence in _defaultSirenSequences)
            {
                if (sequence.Categories != null)
                {
                    foreach (string type in sequence.Categories)
                    {
                        if (!toneTypes.Contains(type))
                        {
                            toneTypes.Add(type);
                        }
                    }
                }
            }

            // Insert 'Any' at the top of the list
            toneTypes.Sort((t1, t2) => string.Compare(t1, t2, System.StringComparison.CurrentCulture));
            // Sorted first, then "Any" is inserted, so "Any" stays at index 0, as FilterTones
            // expects.
            toneTypes.Insert(0, "Any");
            toneTypes.ForEach(toneType => cbToneType.Items.Add(toneType));
        }

        /// <summary>
        /// Populated siren tone comboboxes for filtering by zone.
        /// </summary>
        private void PopulateToneZoneComboBox(SirenSequenceCollection _defaultSirenSequences)
        {
            List<string> toneZone = new List<string>();
            foreach (SirenSequence sequence in _defaultSirenSequences)
            {
                if (sequence.Countries != null)
                {
                    foreach (string Country in sequence.Countries)
                    {
                        if (!toneZone.Contains(Country))
                        {
                            toneZone.Add(Country);
                        }
                    }
                }
            }

            // Insert 'Any' at the top of the list
            toneZone.Sort((t1, t2) => string.Compare(t1, t2, System.StringComparison.CurrentCulture));
            // Sorted first, then "Any" is inserted, so "Any" stays at index 0, as FilterTones
            // expects.
            toneZone.Insert(0, "Any");
            toneZone.ForEach(toneCountry => cbToneZone.Items.Add(toneCountry));
        }

        /// <summary>
        /// Removes a siren tone from the global list, if it is the only tone left using the SirenSequence.
        /// </summary>
        /// <param name="sequence"></param>
        public void RemoveToneFromMasterListIfUnique(SirenSequence sequence)
        {
            // Check if any other inputs are using the object
            int doesAnyInputUseIt = 0;
            // Tones are matched by Name, not by reference, because each state holds its own clone.
            // States across all inputs are counted, so two states on one input count as two users.
            foreach (CoreInput input in MasterInputs)
            {
                var statesUsingIt = input.States.Where(foundSequence => foundSequence.SirenToneToActivate != null && foundSequence.SirenToneToActivate.Name == sequence.Name);
                doesAnyInputUseIt += statesUsingIt.Count();
            }

            // If only one input was using it, that means this sequence is being deleted, so delete it here as well
            if (doesAnyInputUseIt == 1)
            {
                var doesContain = SirenToneCollection.YourMasterTonesList.Where(foundSequence => foundSequence.Name == sequence.Name);
                // Acts only when exactly one master entry has this name; duplicate names leave the
                // list unchanged.
                if (doesContain.Count() == 1)
                {
                    int index = SirenToneCollection.YourMasterTonesList.IndexOf(doesContain.ElementAt(0));
                    if (index != -1)
                        SirenToneCollection.YourMasterTonesList.RemoveAt(index);
                }
            }
        }


        /// <summary>
        /// Only the add button assigns a tone. Each state gets a clone so that its constraints and
        /// override flag stay separate from other states using the same tone.
        /// </summary>
        private void UpdateToneToActivateAndConstrainedItem(object sender, SirenSequence ssItem)
        {
            if (sender == btnAddToneToPlay)
            {
                ActiveInput.ActiveState.SirenToneToActivate = ssItem.Clone() as SirenSequence;
                ActiveConstrainedItem = ActiveInput.ActiveState.SirenToneToActivate;
            }
        }

        /// <summary>
        /// Adds sirens to the tone to play list for each input (only 15 max for whole product)
        /// </summary>
        private void btnAddTone_Click(object sender, RoutedEventArgs e)
        {
            if (lbAvailableTones.SelectedItem != null)
            {
                // Get our object we are going to add
                SirenSequence ssItem = lbAvailableTones.SelectedItem as SirenSequence;
                SirenSequence previousTone = ActiveInput.ActiveState.SirenToneToActivate;

                // If we are still selecting a different tone/clicking the add button than our already selected tone, check to see if 
                // we need to remove our selected tone to play and its sequence if it is not being used anymore.
                if (sender == btnAddToneToPlay && ssItem != ActiveInput.ActiveState.SirenToneToActivate && ActiveInput.ActiveState.SirenToneToActivate != null)
                {
                    RemoveToneFromMasterListIfUnique(ActiveInput.ActiveState.SirenToneToActivate);
                    ActiveInput.ActiveState.SirenToneToActivate = null;
                }

                // Check to see if we're adding a sequence that already exists from another input, don't bother with adding it to the master list
                var doesContain = SirenToneCollection.YourMasterTonesList.Where(sequence => sequence.Name == ssItem.Name);
                // A tone already in the master list uses no new slot, so it is assigned even when
                // the list holds 15 tones.
                if (doesContain.Count() > 0)
                {
                    UpdateToneToActivateAndConstrainedItem(sender, ssItem);
                    return;
                }

                // Check to see if we're surpassing our limit for the max tone count (15 only)
                if (SirenToneCollection.YourMasterTonesList.Count < MAX_UNIQUE_USER_TONES)
                {
                    SirenToneCollection.YourMasterTonesList.Add(ssItem);
                    UpdateToneToActivateAndConstrainedItem(sender, ssItem);
                }
                else
                {
                    ActiveInput.ActiveState.SirenToneToActivate = previousTone;
                    MaxToneCount toneCountMessage = new MaxToneCount();
                    toneCountMessage.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Removes the siren tone to play from the active state of the input.
        /// </summary>
        private void btnRemoveTone_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnRemoveToneToPlay)
            {
                // Master-list cleanup runs before the state is cleared, so the count still
                // includes this state and reaches 1 when it is the last user.
                if (ActiveInput.ActiveState.SirenToneToActivate != null)
                {
                    RemoveToneFromMasterListIfUnique(ActiveInput.ActiveState.SirenToneToActivate);
                    ActiveInput.ActiveState.SirenToneToActivate = null;
                    ActiveConstrainedItem = null;
                }
            }
        }

        private void tbToneToPlay_GotFocus(object sender, RoutedEventArgs e)
        {
            ActiveConstrainedItem = ActiveInput.ActiveState.SirenToneToActivate;
        }

        /// <summary>
        /// Plays the selected available tone in a loop, or stops the playback
        /// </summary>
        private void PlayOrStopTone_Checked(object sender, RoutedEventArgs e)
        {
            if (lbAvailableTones.SelectedItem != null)
            {
                Stream file = (lbAvailableTones.SelectedItem as SirenSequence).WavFileStream;
                if (file != null)
                {
                    // Both Checked and Click call this handler, so clicking Play again restarts
                    // the loop from position 0 instead of doing nothing.
                    if (PreviewTonesPlayRadioBtn.IsChecked == true && PreviewTonesPlayRadioBtn.IsChecked != null)
                    {
                        SoundPlayer.Stop();
                        SoundPlayer.Stream = file;
                        // The same stream is reused across plays, so it is rewound before each
                        // loop or playback would start at its end.
                        SoundPlayer.Stream.Position = 0;
                        SoundPlayer.PlayLooping();
                    }
                    else
                        SoundPlayer.Stop();
                }
                else
                    SoundPlayer.Stop();
            }
        }

        /// <summary>
        /// Handles narrowing the available tones by the selected filters
        /// </summary>
        private void ToneNarrowing_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SirenSequences != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(SirenSequences);
                // The filter is set again on each change so the view rereads all three combo
                // boxes; before SirenSequences is built this returns early because the combo boxes
                // fire while being filled.
                view.Filter = new Predicate<object>(FilterTones);
            }
        }
    }
}
