/*
 * Holds the settings of one state step, named "Off" or "Press n" from its ordinal index:
 * intensities, enable flags, three traffic-advisor flash patterns, the siren tone to use, and this
 * state's own copies of every output. The hardware lists of inputs, outputs and lightbar heads
 * live in static collections that all instances share. Each instance subscribes to those lists'
 * change events in its constructor and rebuilds its own copies whenever one of them changes, so
 * editing a pattern in one state leaves the other states unchanged. The three Arm lists are filled
 * only by PrepareMasterCollections, which snapshots the copies as they stand at that moment.
 * Dispose removes the subscriptions, and Clone builds a new, separately subscribed instance
 * holding deep copies of the per-state data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Input;
using Alrano.CanCom.Output;
using Alrano.CanCom.Siren;
using Alrano.Utilities;
using Alrano.Utilities.Converters.Binding;
using Alrano.Utilities.Enums;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CanCom.State
{
/// <summary>
/// Every instance stays reachable through the static collections' event handlers until Dispose
/// runs. Each instance that is no longer needed, clones included, has to be disposed, or it keeps
/// rebuilding its copies on every change to the shared lists.
/// </summary>
[Serializable()]
public class CoreState : IDisposable, INotifyPropertyChanged, ICloneable
{
    #region Private Fields
    
    /// <summary>
    /// Backs the static HighCurrentOutputs list, which every CoreState shares; a change to it
    /// rebuilds each live instance's HighCurrentOutputsPatterns.
    /// </summary>
    private static ObservableCollection<CoreOutput> _highCurrentOutputsPatterns =
        new ObservableCollection<CoreOutput>();

    /// <summary>
    /// Backs the shared Inputs list; a change to it rebuilds each live instance's
    /// InputInteractions.
    /// </summary>
    private static ObservableCollection<CoreInput> _inputs = new ObservableCollection<CoreInput>();

    /// <summary>
    /// Backs the shared LedOutput1To16 list; a change to it rebuilds each live instance's
    /// LedOutput1To16Patterns.
    /// </summary>
    private static ObservableCollection<CoreOutput> _ledOutput1To16Patterns =
        new ObservableCollection<CoreOutput>();

    /// <summary>
    /// Backs the shared LedOutput17To32 list; a change to it rebuilds each live instance's
    /// LedOutput17To32Patterns.
    /// </summary>
    private static ObservableCollection<CoreOutput> _ledOutput17To32Patterns =
        new ObservableCollection<CoreOutput>();

    /// <summary>
    /// Backs the shared LightbarOutputs list, which LightbarLocked also reads; a change to it
    /// rebuilds each live instance's LightbarPatterns.
    /// </summary>
    private static ObservableCollection<ImportLightbarOutput> _lightbarOutputs =
        new ObservableCollection<ImportLightbarOutput>();

    /// <summary>
    /// Backs the shared TAOutputs list; a change to it rebuilds each live instance's
    /// TAOutputsPatterns.
    /// </summary>
    private static ObservableCollection<CoreOutput> _trafficAdvisorOutputsPatterns =
        new ObservableCollection<CoreOutput>();

    /// <summary>
    /// Per-state list offered for arm pattern commands; it stays empty until
    /// PrepareMasterCollections fills it.
    /// </summary>
    private ObservableCollection<CoreOutput> _armPatternCommandOutputs;

    private TAFlashPattern _armTAFlashPattern;

    /// <summary>
    /// The constructor sets 70 here and for the indicator, and 13 for the cruise light; the setters
    /// accept any byte from 0 to 255 without a check.
    /// </summary>
    private byte _backlightIntensity;
    private byte _cruiseLightIntensity;
    private ConstrainedPrimitiveType<Boolean> _enableActivityTone;
    private ConstrainedPrimitiveType<Boolean> _enableControlHeadBacklightIntensity;
    private ConstrainedPrimitiveType<Boolean> _enableControlHeadIndicatorIntensity;
    private ConstrainedPrimitiveType<Boolean> _enableCruiseLightIntensity;
    private TAFlashPattern _frontLightbarTAFlashPattern;
    private byte _indicatorIntensity;

    /// <summary>
    /// Written by the OrdinalIndex setter, which derives the display text from the index.
    /// </summary>
    private string _name;
    private int _ordinalIndex;
    private TAFlashPattern _rearLightbarTAFlashPattern;

    private SirenSequence _sirenToneToActivate;

    #endregion

    #region Public Properties

    /// <summary>
    /// Stays empty until PrepareMasterCollections runs, and is not copied by Clone.
    /// </summary>
    public ObservableCollection<CoreOutput> ArmCruiseCommandOutputs {get; private set; }
    public ObservableCollection<CoreOutput> ArmPatternCommandOutputs
    {
        get { return _armPatternCommandOutputs; }
        internal set { _armPatternCommandOutputs = value; }
    }

    public ObservableCollection<CoreOutput> ArmPowerSettingOutputs {get; private set; }
    /// <summary>
    /// This setter and the similar ones below raise PropertyChanged on every assignment, even when
    /// the value is unchanged.
    /// </summary>
    public TAFlashPattern ArmTAFlashPattern
    {
        get { return _armTAFlashPattern; }
        set
        {
            _armTAFlashPattern = value;
            OnPropertyChanged("ArmTAFlashPattern");
        }
    }

    public Byte BacklightIntensity
    {
        get { return _backlightIntensity; }
        set
        {
            _backlightIntensity = value;
            OnPropertyChanged("BacklightIntensity");
        }
    }

    public Byte CruiseLightIntensity
    {
        get { return _cruiseLightIntensity; }
        set
        {
            _cruiseLightIntensity = value;
            OnPropertyChanged("CruiseLightIntensity");
        }
    }

    public ConstrainedPrimitiveType<Boolean> EnableActivityTone
    {
        get { return _enableActivityTone; }
        set
        {
            _enableActivityTone = value;
            OnPropertyChanged("EnableActivityTone");
        }
    }

    public ConstrainedPrimitiveType<Boolean> EnableControlHeadBacklightIntensity
    {
        get { return _enableControlHeadBacklightIntensity; }
        set
        {
            _enableControlHeadBacklightIntensity = value;
            OnPropertyChanged("EnableControlHeadBacklightIntensity");
        }
    }

    public ConstrainedPrimitiveType<Boolean> EnableControlHeadIndicatorIntensity
    {
        get { return _enableControlHeadIndicatorIntensity; }
        set
        {
            _enableControlHeadIndicatorIntensity = value;
            OnPropertyChanged("EnableControlHeadIndicatorIntensity");
        }
    }

    public ConstrainedPrimitiveType<Boolean> EnableCruiseLightIntensity
    {
        get { return _enableCruiseLightIntensity; }
        set
        {
            _enableCruiseLightIntensity = value;
            OnPropertyChanged("EnableCruiseLightIntensity");
        }
    }

    public TAFlashPattern FrontLightbarTAFlashPattern
    {
        get { return _frontLightbarTAFlashPattern; }
        set
        {
            _frontLightbarTAFlashPattern = value;
            OnPropertyChanged("FrontLightbarTAFlashPattern");
        }
    }

    public Byte IndicatorIntensity
    {
        get { return _indicatorIntensity; }
        set
        {
            _indicatorIntensity = value;
            OnPropertyChanged("IndicatorIntensity");
        }
    }

    /// <summary>
    /// Starts empty; Clone does not copy it.
    /// </summary>
    public ObservableCollection<Object> InputReferenceObjects { get; set; }

    public static ObservableCollection<CoreInput> Inputs
    {
        get { return _inputs; }
    }

    public static ObservableCollection<CoreOutput> LedOutput1To16
    {
        get { return _ledOutput1To16Patterns; }
    }

    public static ObservableCollection<CoreOutput> LedOutput17To32
    {
        get { return _ledOutput17To32Patterns; }
    }

    public static ObservableCollection<CoreOutput> HighCurrentOutputs
    {
        get { return _highCurrentOutputsPatterns; }
    }

    public static ObservableCollection<CoreOutput> TAOutputs
    {
        get { return _trafficAdvisorOutputsPatterns; }
    }

    public static ObservableCollection<ImportLightbarOutput> LightbarOutputs
    {
        get { return _lightbarOutputs; }
    }

    /// <summary>
    /// Static, so every instance gets the same answer. An empty lightbar gives false. Three heads
    /// all set to None give true, while one coloured head among them gives false.
    /// </summary>
    public static Boolean LightbarLocked
    {
        get
        {
            if (_lightbarOutputs.Count != 0)
            {
                // The lightbar is locked when every lighthead is set to none; such a lightbar has no colour to drive
                IEnumerable<ImportLightbarOutput> lightbarOutputsl = _lightbarOutputs.Where(
                    lighthead => lighthead.Color.Color != AlranoColor.Colors.None);

                if (lightbarOutputsl.Count() <= 0) return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Holds one interaction per shared input. It is rebuilt whole on any change to Inputs, so
    /// settings made on the previous interactions are lost.
    /// </summary>
    public ObservableCollection<InputInteraction> InputInteractions { get; internal set; }

    /// <summary>
    /// This state's copies of the shared LED 1–16 outputs. It stays empty from the constructor
    /// until InitializeLedOutput1To16 or InitializeOutputs runs, or until the shared list changes.
    /// </summary>
    public ObservableCollection<CoreOutput> LedOutput1To16Patterns { get; internal set; }

    public ObservableCollection<CoreOutput> LedOutput17To32Patterns { get; internal set; }

    public ObservableCollection<CoreOutput> HighCurrentOutputsPatterns { get; internal set; }

    public ObservableCollection<CoreOutput> TAOutputsPatterns { get; internal set; }

    /// <summary>
    /// Filled only by InitializeLightbar; InitializeOutputs does not include the lightbar.
    /// </summary>
    public ObservableCollection<ImportLightbarOutput> LightbarPatterns { get; internal set; }

    /// <summary>
    /// Builds a new collection on each read. Items added to or removed from the returned collection
    /// are not kept, and a binding to it does not see later changes.
    /// </summary>
    public ObservableCollection<CoreOutput> OutputsMaster
    {
        get { return GetAllOutputs(); }
    }

    public String Name
    {
        get { return _name; }
        // Assigning Name directly raises no notification; only the OrdinalIndex setter announces a
        // Name change.
        set { _name = value; }
    }

    /// <summary>
    /// The setter also rewrites Name: 0 gives "Off" and 3 gives "Press 3", formatted in the current
    /// culture. It then notifies both properties.
    /// </summary>
    public Int32 OrdinalIndex
    {
        get { return _ordinalIndex; }
        set
        {
            _ordinalIndex = value;
            Name = value == 0 ? "Off" : "Press " + value.ToString(CultureInfo.CurrentCulture);

            OnPropertyChanged("OrdinalIndex");
            OnPropertyChanged("Name");
        }
    }

    public TAFlashPattern RearLightbarTAFlashPattern
    {
        get { return _rearLightbarTAFlashPattern; }
        set
        {
            _rearLightbarTAFlashPattern = value;
            OnPropertyChanged("RearLightbarTAFlashPattern");
        }
    }

    /// <summary>
    /// Starts empty; Clone does not copy it.
    /// </summary>
    public ObservableCollection<SirenSequence> SirenSequences { get; internal set; }

    public SirenSequence SirenToneToActivate
    {
        get { return _sirenToneToActivate; }
        set
        {
            _sirenToneToActivate = value;
            OnPropertyChanged("SirenToneToActivate");
        }
    }

    #endregion

    #region C'tors

    /// <summary>
    /// The pattern copies and InputInteractions stay empty here. For shared lists that already hold
    /// entries, a caller must run InitializeOutputs, InitializeLightbar and
    /// InitializeInputInteractions to populate them.
    /// </summary>
    public CoreState()
    {
        ArmTAFlashPattern = new TAFlashPattern {PatternType = PatternType.ArmTAPattern};
        RearLightbarTAFlashPattern = new TAFlashPattern {PatternType = PatternType.RearLightbarTAPattern};
        FrontLightbarTAFlashPattern = new TAFlashPattern
                                      {
                                          PatternType = PatternType.FrontLightbarTAPattern,
                                          InvertTAPattern = true,
                                          Location = TALocation.Left_F_L
                                      };

        BacklightIntensity = Convert.ToByte(70);
        IndicatorIntensity = Convert.ToByte(70);
        CruiseLightIntensity = Convert.ToByte(13);

        SirenSequences = new ObservableCollection<SirenSequence>();

        // These Arm lists stay empty until PrepareMasterCollections is called.
        ArmPatternCommandOutputs = InitializeArmPatternCommandOutputsList();
        ArmCruiseCommandOutputs = InitializeArmCruiseCommandOutputsList();
        ArmPowerSettingOutputs = InitializeArmPowerSettingOutputsList();

        LightbarPatterns = InitializeLightBarOutputsList();
        SirenSequences = InitializeBindingListList();
        InputInteractions = new ObservableCollection<InputInteraction>();

        // Subscribing to the static lists links this instance to them until Dispose removes each
        // of these six handlers.
        Inputs.CollectionChanged += Inputs_CollectionChanged;
        HighCurrentOutputs.CollectionChanged += HighCurrentOutputs_CollectionChanged;
        TAOutputs.CollectionChanged += TAOutputs_CollectionChanged;
        LedOutput1To16.CollectionChanged += LedOutput1To16_CollectionChanged;
        LedOutput17To32.CollectionChanged += LedOutput17To32_CollectionChanged;
        LightbarOutputs.CollectionChanged += LightbarOutputs_CollectionChanged;

        // The handlers clear and refill these collections, so they must exist before any shared
        // list changes after construction.
        LedOutput1To16Patterns = new ObservableCollection<CoreOutput>();
        LedOutput17To32Patterns = new ObservableCollection<CoreOutput>();
        TAOutputsPatterns = new ObservableCollection<CoreOutput>();
        HighCurrentOutputsPatterns = new ObservableCollection<CoreOutput>();

        EnableActivityTone = new ConstrainedPrimitiveType<Boolean>("Enable Activity Tone");
        EnableControlHeadBacklightIntensity = new ConstrainedPrimitiveType<Boolean>("Enable Control Head Backlight Intensity");
        EnableControlHeadIndicatorIntensity = new ConstrainedPrimitiveType<Boolean>("Enable Control Head Indicator Intensity");
        EnableCruiseLightIntensity = new ConstrainedPrimitiveType<Boolean>("Enable Cruise Light Intensity");

        InputReferenceObjects = new ObservableCollection<Object>();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Adds items in a fixed order: LED 1–16, LED 17–32, high-current, TA, then lightbar heads. The
    /// lightbar heads are added through Cast, which treats them as CoreOutput elements.
    /// </summary>
    public ObservableCollection<CoreOutput> GetAllOutputs()
    {
        var allOutputs = new ObservableCollection<CoreOutput>();

        allOutputs.AddRange(LedOutput1To16Patterns);
        allOutputs.AddRange(LedOutput17To32Patterns);
        allOutputs.AddRange(HighCurrentOutputsPatterns);
        allOutputs.AddRange(TAOutputsPatterns);
        allOutputs.AddRange(LightbarPatterns.Cast<CoreOutput>());

        return allOutputs;
    }

    /// <summary>
    /// Searches LED 1–16, then LED 17–32, then TA, then high-current, and returns the first match
    /// or null. Lightbar heads are not searched. For example, if index 5 exists in both the LED
    /// 1–16 and TA copies, the LED 1–16 output is returned.
    /// </summary>
    public CoreOutput FindArmOutput(Byte bitmapIndex)
    {
        IEnumerable<CoreOutput> ledOutput1To16Ss =
            LedOutput1To16Patterns.Where(searchOutput => searchOutput.BitmapIndex == bitmapIndex);

        IEnumerable<CoreOutput> ledOutput17To32Ss =
            LedOutput17To32Patterns.Where(searchOutput => searchOutput.BitmapIndex == bitmapIndex);
        IEnumerable<CoreOutput> trafficAdvisorOutputsPatternsSs =
            TAOutputsPatterns.Where(searchOutput => searchOutput.BitmapIndex == bitmapIndex);
        IEnumerable<CoreOutput> selectOutputsPatternsSs =
            HighCurrentOutputsPatterns.Where(searchOutput => searchOutput.BitmapIndex == bitmapIndex);

        if (ledOutput1To16Ss.Count() > 0) return ledOutput1To16Ss.ElementAt(0);
        if (ledOutput17To32Ss.Count() > 0) return ledOutput17To32Ss.ElementAt(0);
        if (trafficAdvisorOutputsPatternsSs.Count() > 0) return trafficAdvisorOutputsPatternsSs.ElementAt(0);
        if (selectOutputsPatternsSs.Count() > 0) return selectOutputsPatternsSs.ElementAt(0);

        return null;
    }

    /// <summary>
    /// Returns the first lightbar head whose BitmapIndex matches, or null when none does.
    /// </summary>
    public ImportLightbarOutput FindBarOutput(Byte bitmapIndex)
    {
        IEnumerable<ImportLightbarOutput> lightBarOutput =
            LightbarPatterns.Where(searchOutput => searchOutput.BitmapIndex == bitmapIndex);

        if (lightBarOutput.Count() > 0) return lightBarOutput.ElementAt(0);

        return null;
    }

    private void HighCurrentOutputs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        InitializeHighCurrentOutputs();
    }

    private static ObservableCollection<CoreOutput> InitializeArmCruiseCommandOutputsList()
    {
        return new ObservableCollection<CoreOutput>();
    }

    private static ObservableCollection<CoreOutput> InitializeArmPatternCommandOutputsList()
    {
        return new ObservableCollection<CoreOutput>();
    }

    private static ObservableCollection<CoreOutput> InitializeArmPowerSettingOutputsList()
    {
        return new ObservableCollection<CoreOutput>();
    }

    private static ObservableCollection<SirenSequence> InitializeBindingListList()
    {
        var newBindingListList = new ObservableCollection<SirenSequence>();

        return newBindingListList;
    }

    /// <summary>
    /// Discards the current copies and builds new ones from the shared list. Any edits made to the
    /// old copies are lost, and each Add raises its own CollectionChanged on the pattern list.
    /// </summary>
    public void InitializeHighCurrentOutputs()
    {
        HighCurrentOutputsPatterns.Clear();

        // Copies only the connector designator, bitmap index, cruise flag and wire colour; any
        // other settings start at their defaults.
        foreach (var output in HighCurrentOutputs)
            HighCurrentOutputsPatterns.Add(new CoreOutput
                                           {
                                               ConnectorDesignator = output.ConnectorDesignator,
                                               BitmapIndex = output.BitmapIndex,
                                               ShowOnCruise = output.ShowOnCruise,
                                               WireColor = output.WireColor
                                           });
    }

    /// <summary>
    /// Wraps each shared input in a fresh interaction, in the order of Inputs.
    /// </summary>
    public void InitializeInputInteractions()
    {
        InputInteractions.Clear();

        foreach (Input.CoreInput input in Inputs)
        {
            InputInteractions.Add(new InputInteraction {Input = input});
        }
    }

    /// <summary>
    /// Rebuilds the LED 1–16 copies with the same four fields as the high-current rebuild; edits
    /// made to the previous copies are lost.
    /// </summary>
    public void InitializeLedOutput1To16()
    {
        LedOutput1To16Patterns.Clear();

        foreach (var output in LedOutput1To16)
            LedOutput1To16Patterns.Add(new CoreOutput
                                       {
                                           ConnectorDesignator = output.ConnectorDesignator,
                                           BitmapIndex = output.BitmapIndex,
                                           ShowOnCruise = output.ShowOnCruise,
                                           WireColor = output.WireColor
                                       });
    }

    /// <summary>
    /// Rebuilds the LED 17–32 copies in the same way as the LED 1–16 rebuild.
    /// </summary>
    public void InitializeLedOutput17To32()
    {
        LedOutput17To32Patterns.Clear();

        foreach (var output in LedOutput17To32)
            LedOutput17To32Patterns.Add(new CoreOutput
                                        {
                                            ConnectorDesignator = output.ConnectorDesignator,
                                            BitmapIndex = output.BitmapIndex,
                                            ShowOnCruise = output.ShowOnCruise,
                                            WireColor = output.WireColor
                                        });
    }

    /// <summary>
    /// Copies every listed geometry, colour, duty-cycle and TA-role field of each head, so this
    /// state's lightbar matches the shared layout.
    /// </summary>
    public void InitializeLightbar()
    {
        LightbarPatterns.Clear();

        foreach (ImportLightbarOutput output in LightbarOutputs)
            LightbarPatterns.Add(new ImportLightbarOutput
                                 {
                                     BitmapIndex = output.BitmapIndex,
                                     LowPowerDutyCycle = output.LowPowerDutyCycle,
                                     EceLowPowerDutyCycle = output.EceLowPowerDutyCycle,
                                     FlashingMaximumDutyCycle = output.FlashingMaximumDutyCycle,
                                     SteadyMaximumDutyCycle = output.SteadyMaximumDutyCycle,
                                     Rotation = output.Rotation,
                                     LayoutRectangle = output.LayoutRectangle,
                                     Color = output.Color,
                                     ModHeight = output.ModHeight,
                                     ModWidth = output.ModWidth,
                                     IsFrontTA = output.IsFrontTA,
                                     IsRearTA = output.IsRearTA
                                 });

        // Raised under the static list's name, so bindings listening for "LightbarOutputs" on this
        // instance refresh.
        OnPropertyChanged("LightbarOutputs");
    }

    private static ObservableCollection<ImportLightbarOutput> InitializeLightBarOutputsList()
    {
        return new ObservableCollection<ImportLightbarOutput>();
    }

    /// <summary>
    /// Unlike the LED and high-current rebuilds, this one also copies LayoutRectangle and Color.
    /// </summary>
    public void InitializeTAOutputs()
    {
        TAOutputsPatterns.Clear();

        foreach (var output in TAOutputs)
            TAOutputsPatterns.Add(new CoreOutput
                                  {
                                      ConnectorDesignator = output.ConnectorDesignator,
                                      BitmapIndex = output.BitmapIndex,
                                      ShowOnCruise = output.ShowOnCruise,
                                      WireColor = output.WireColor,
                                      LayoutRectangle = output.LayoutRectangle,
                                      Color = output.Color
                                  });
    }

    /// <summary>
    /// Rebuilds only the four output groups. The lightbar and the input interactions need their own
    /// Initialize calls.
    /// </summary>
    public void InitializeOutputs()
    {
        InitializeHighCurrentOutputs();
        InitializeTAOutputs();
        InitializeLedOutput1To16();
        InitializeLedOutput17To32();
    }

    private void Inputs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        InitializeInputInteractions();
    }

    private void LedOutput1To16_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        InitializeLedOutput1To16();
    }

    private void LedOutput17To32_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        InitializeLedOutput17To32();
    }

    private void LightbarOutputs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        InitializeLightbar();
    }

    /// <summary>
    /// Call this after the pattern copies are final. The Arm lists are snapshots and do not follow
    /// later rebuilds.
    /// </summary>
    public void PrepareMasterCollections()
    {
        UpdateArmPatternOutputs();
        UpdateArmPowerOutputs();
        UpdateArmCruiseOutputs();
    }

    private void TAOutputs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        InitializeTAOutputs();
    }

    /// <summary>
    /// Falls back to the type name when Name is null or empty.
    /// </summary>
    public override String ToString()
    {
        if (!String.IsNullOrEmpty(Name)) return Name;

        return base.ToString();
    }

    /// <summary>
    /// Uses the same order as GetAllOutputs without the lightbar heads. It passes the pattern
    /// objects themselves rather than clones.
    /// </summary>
    private void UpdateArmCruiseOutputs()
    {
        ArmCruiseCommandOutputs.Clear();

        ArmCruiseCommandOutputs.AddRange(LedOutput1To16Patterns);
        ArmCruiseCommandOutputs.AddRange(LedOutput17To32Patterns);
        ArmCruiseCommandOutputs.AddRange(HighCurrentOutputsPatterns);
        ArmCruiseCommandOutputs.AddRange(TAOutputsPatterns);
    }

    /// <summary>
    /// Refills the pattern-command list in the same way, from the current pattern copies.
    /// </summary>
    private void UpdateArmPatternOutputs()
    {
        ArmPatternCommandOutputs.Clear();

        ArmPatternCommandOutputs.AddRange(LedOutput1To16Patterns);
        ArmPatternCommandOutputs.AddRange(LedOutput17To32Patterns);
        ArmPatternCommandOutputs.AddRange(HighCurrentOutputsPatterns);
        ArmPatternCommandOutputs.AddRange(TAOutputsPatterns);
    }

    /// <summary>
    /// Refills the power-setting list in the same way, from the current pattern copies.
    /// </summary>
    private void UpdateArmPowerOutputs()
    {
        ArmPowerSettingOutputs.Clear();

        ArmPowerSettingOutputs.AddRange(LedOutput1To16Patterns);
        ArmPowerSettingOutputs.AddRange(LedOutput17To32Patterns);
        ArmPowerSettingOutputs.AddRange(HighCurrentOutputsPatterns);
        ArmPowerSettingOutputs.AddRange(TAOutputsPatterns);
    }

    #endregion

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Reads the event once and skips raising it when no handler is attached.
    /// </summary>
    private void OnPropertyChanged(string propName)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the disposing path does any work: it removes the six handlers added in the constructor,
    /// and the instance then stops following the shared lists.
    /// </summary>
    protected virtual void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            Inputs.CollectionChanged -= Inputs_CollectionChanged;
            HighCurrentOutputs.CollectionChanged -= HighCurrentOutputs_CollectionChanged;
            TAOutputs.CollectionChanged -= TAOutputs_CollectionChanged;
            LedOutput1To16.CollectionChanged -= LedOutput1To16_CollectionChanged;
            LedOutput17To32.CollectionChanged -= LedOutput17To32_CollectionChanged;
            LightbarOutputs.CollectionChanged -= LightbarOutputs_CollectionChanged;
        }
    }

    #endregion

    #region ICloneable

    /// <summary>
    /// The new instance goes through the constructor, so it subscribes to the shared lists and must
    /// be disposed separately. Name, OrdinalIndex, SirenSequences, InputReferenceObjects and the
    /// Arm lists are not carried over. SirenToneToActivate is the same object in both instances.
    /// </summary>
    public object Clone()
    {
        var cloneData = new CoreState
                        {
                            ArmTAFlashPattern = ArmTAFlashPattern.Clone() as TAFlashPattern,
                            BacklightIntensity = BacklightIntensity,
                            CruiseLightIntensity = CruiseLightIntensity,
                            EnableActivityTone = EnableActivityTone.Clone() as ConstrainedPrimitiveType<Boolean>,
                            EnableControlHeadIndicatorIntensity = EnableControlHeadIndicatorIntensity.Clone() as ConstrainedPrimitiveType<Boolean>,
                            EnableControlHeadBacklightIntensity = EnableControlHeadBacklightIntensity.Clone() as ConstrainedPrimitiveType<Boolean>,
                            EnableCruiseLightIntensity = EnableCruiseLightIntensity.Clone() as ConstrainedPrimitiveType<Boolean>,
                            FrontLightbarTAFlashPattern = FrontLightbarTAFlashPattern.Clone() as TAFlashPattern,
                            IndicatorIntensity = IndicatorIntensity,
                            RearLightbarTAFlashPattern = RearLightbarTAFlashPattern.Clone() as TAFlashPattern,
                            SirenToneToActivate = SirenToneToActivate
                        };

        // The clone's pattern collections are empty from its constructor, so these loops append
        // the cloned copies in source order. A later change to a shared list rebuilds the clone's
        // copies and drops these cloned settings.
        foreach (var output in LedOutput1To16Patterns) cloneData.LedOutput1To16Patterns.Add(output.Clone() as CoreOutput);
        foreach (var output in LedOutput17To32Patterns) cloneData.LedOutput17To32Patterns.Add(output.Clone() as CoreOutput);
        foreach (var output in LightbarPatterns) cloneData.LightbarPatterns.Add(output.Clone() as ImportLightbarOutput);
        foreach (var output in HighCurrentOutputsPatterns) cloneData.HighCurrentOutputsPatterns.Add(output.Clone() as CoreOutput);
        foreach (var output in TAOutputsPatterns) cloneData.TAOutputsPatterns.Add(output.Clone() as CoreOutput);
        // Interactions are cloned directly, without rebuilding them from Inputs.
        foreach (var interaction in InputInteractions) cloneData.InputInteractions.Add(interaction.Clone() as InputInteraction);

        return cloneData;
    }

    #endregion
    }
    }
