/*
 * Builds control head models for each hardware variant and lets each instance answer queries
 * raised through three static CoreController events. CreateNewControlHead picks a variant
 * initializer, which sets DeviceId and wraps 23 CoreInput entries, with PhysicalId and Priority
 * equal to list position, in a single InputHost. It then sets the identifier and push-to-talk
 * visibility and raises NewControllerEvent. Each instance subscribes to the CoreController events
 * in its constructor and stays attached until Dispose unsubscribes it and disposes its input
 * states. With several live instances, every subscriber writes into the same event args, so the
 * last one called wins.
 */
namespace Alrano.CanCom.ControlHead
{
	using Instructions;
	using AmplifierIOModule;
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using Input;
	using Input.Enums;
	using Utilities.Enums;
	using State;

	//Intended to be an interface but since it needs static methods needs be a class. I am open to suggestions
	public class CoreControlHead : IDisposable, INotifyPropertyChanged
	{
		#region Constants

		/// <summary>
		/// Upper bound of 55 inputs, shared within the assembly; the variant lists built here each
		/// hold 23 entries.
		/// </summary>
		internal const int MAX_NUMBER_OF_INPUTS = 55;
		#endregion

		#region Private Fields

		/// <summary>
		/// Backing field kept separate so the setter can raise PropertyChanged.
		/// </summary>
		private ControlHeadIdentifier _controlHeadIdentifier;
		private Visibility _pushToTalkVisibility;
		#endregion

		#region Events

		/// <summary>
		/// Static, so one handler covers every head. CreateNewControlHead raises it with the new
		/// head as sender once the head is fully configured.
		/// </summary>
		public static event EventHandler NewControllerEvent;

		//INotifyPropertyChanged interface event
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Public Properties

		/// <summary>
		/// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
		/// The CoreController query handlers read this value.
		/// </summary>
		public ControlHeadIdentifier ControlHeadIdentifier
		{
			get
			{
				return _controlHeadIdentifier;
			}

			set
			{
				_controlHeadIdentifier = value;
				OnPropertyChanged("ControlHeadIdentifier");
			}
		}

		/// <summary>
		/// Plain auto-property with no change notification. The factory methods set it in object
		/// initializers, and ControlHeadDeviceIdEvent reports it back.
		/// </summary>
		public byte DeviceId { get; set; }

		/// <summary>
		/// Assigned only inside this class. It stays null for a head built by the parameterless
		/// constructor alone or by the default branch of CreateNewControlHead; the input handler
		/// and Dispose both allow for that.
		/// </summary>
		public ObservableCollection<InputHost> InputHosts { get; private set; }

		/// <summary>
		/// The setter raises PropertyChanged. CreateNewControlHead hides push-to-talk only for the
		/// HandHeld variant.
		/// </summary>
		public Visibility PushToTalkVisibility
		{
			get
			{
				return _pushToTalkVisibility;
			}

			set
			{
				_pushToTalkVisibility = value;
				OnPropertyChanged("PushToTalkVisibility");
			}
		}
		#endregion

		#region Constructors

		//A constructor for family file loading
		public CoreControlHead()
		{
			// Subscribing to static events ties this instance's lifetime to CoreController. The
			// handlers keep it reachable and answering queries until Dispose removes them, so a
			// discarded head has to be disposed.
			CoreController.ControlHeadInputsEvent += CoreController_ControlHeadInpusEvent;
			CoreController.ControlHeadDeviceIdEvent += CoreController_ControlHeadDeviceIdEvent;
			CoreController.QueryControlHeadIdentifierEvent += CoreController_QueryControlHeadIdentifierEvent;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Example: LargeSlide runs InitializeLargeSlide, which gives the large-head device id and
		/// 23 inputs, with positions 19, 20 and 22 shown and positions 20 to 22 latching. The
		/// identifier is then set and NewControllerEvent fires.
		/// </summary>
		public static CoreControlHead CreateNewControlHead(ControlHeadIdentifier controlHeadType)
		{
			CoreControlHead controlHead;
			switch (controlHeadType)
			{
				case ControlHeadIdentifier.LargeSingleButton:
					controlHead = InitializeLargeSingleButton();
					break;
				case ControlHeadIdentifier.LargeSlide:
					controlHead = InitializeLargeSlide();
					break;
				case ControlHeadIdentifier.LargeThreeButton:
					controlHead = InitializeLargeThreeButton();
					break;
				case ControlHeadIdentifier.SixAndSlide:
					controlHead = InitializeSixAndSlide();
					break;
				case ControlHeadIdentifier.SixButton:
					controlHead = InitializeSixButton();
					break;
				case ControlHeadIdentifier.EightButton:
					controlHead = InitializeEightButton();
					break;
				case ControlHeadIdentifier.HandHeld:
					controlHead = InitializeHandHeld();
					break;
				default:
					// An identifier not listed above gets the placeholder device id and no input
					// hosts, so InputHosts stays null.
					controlHead = new CoreControlHead { DeviceId = TellarelInstruction.DeviceId(DeviceNames.Placeholder) };
					break;
			}

			// Set after the initializer so the notification fires on the finished object and the
			// handheld check below reads the final value.
			controlHead.ControlHeadIdentifier = controlHeadType;
			controlHead.PushToTalkVisibility = controlHead.ControlHeadIdentifier == ControlHeadIdentifier.HandHeld ? Visibility.Hidden : Visibility.Visible;
			// Raised last, once setup is complete. The null-conditional call skips it when no
			// handler is attached.
			NewControllerEvent?.Invoke(controlHead, new EventArgs());
			
			return controlHead;
		}

		private static CoreControlHead InitializeHandHeld()
		{
			// The only variant using the HandHeldControlHead device id.
			CoreControlHead controlHead = new CoreControlHead { DeviceId = TellarelInstruction.DeviceId(DeviceNames.HandHeldControlHead) };
			controlHead.InputHosts = InitializeHandHeldInputHosts();
			return controlHead;
		}

		private static ObservableCollection<InputHost> InitializeHandHeldInputHosts()
		{
			ObservableCollection<InputHost> inputHosts = new ObservableCollection<InputHost>();
			InputHost inputHost = new InputHost(InitializeHandHeldInputs());
			inputHosts.Add(inputHost);
			return inputHosts;
		}

		/// <summary>
		/// Switches 1 to 13 sit at positions 0 to 12, followed by ten hidden pads with ids 13 to
		/// 22, giving 23 entries.
		/// </summary>
		private static ObservableCollection<CoreInput> InitializeHandHeldInputs()
		{
			ObservableCollection<CoreInput> coreInputs = new ObservableCollection<CoreInput>();
			coreInputs.Add(CreateGeneralInput0());
			coreInputs.Add(CreateGeneralInput1());
			coreInputs.Add(CreateGeneralInput2());
			coreInputs.Add(CreateGeneralInput3());
			coreInputs.Add(CreateGeneralInput4());
			coreInputs.Add(CreateGeneralInput5());
			coreInputs.Add(CreateGeneralInput6());
			coreInputs.Add(CreateGeneralInput7());
			coreInputs.Add(CreateGeneralInput8());
			coreInputs.Add(CreateGeneralInput9());
			coreInputs.Add(CreateGeneralInput10());
			coreInputs.Add(CreateGeneralInput11());
			// Here Switch 13 gets an empty abbreviation and no label. The large heads pass "SW13"
			// and true instead.
			coreInputs.Add(CreateGeneralInput12(string.Empty, false));
			for (byte i = 13; i <= 22 ; i++)
			{
				coreInputs.Add(CreateGeneralInputPad(i));
			}
			return coreInputs;
		}

		private static CoreControlHead InitializeEightButton()
		{
			// Uses the placeholder device id, as SixButton does.
			CoreControlHead controlHead = new CoreControlHead{ DeviceId = TellarelInstruction.DeviceId(DeviceNames.Placeholder) };
			controlHead.InputHosts = InitializeEightButtonInputHosts();
			return controlHead;
		}

		private static ObservableCollection<InputHost> InitializeEightButtonInputHosts()
		{
			ObservableCollection<InputHost> inputHosts = new ObservableCollection<InputHost>();
			InputHost inputHost = new InputHost(InitializeEightButtonControlHeadInputs());
			inputHosts.Add(inputHost);
			return inputHosts;
		}

		private static CoreControlHead InitializeSixAndSlide()
		{
			CoreControlHead controlHead = new CoreControlHead { DeviceId = TellarelInstruction.DeviceId(DeviceNames.SixAndSlideControlHead) };
			controlHead.InputHosts = InitializeSixAndSlideInputHosts();
			return controlHead;
		}

		private static CoreControlHead InitializeSixButton()
		{
			CoreControlHead controlHead = new CoreControlHead { DeviceId = TellarelInstruction.DeviceId(DeviceNames.Placeholder) };
			controlHead.InputHosts = InitializeSixButtonInputHosts();
			return controlHead;
		}

		private static ObservableCollection<InputHost> InitializeSixAndSlideInputHosts()
		{
			ObservableCollection<InputHost> inputHosts = new ObservableCollection<InputHost>();
			InputHost inputHost = new InputHost(InitializeSixAndSlideControlHeadInputs());
			inputHosts.Add(inputHost);
			return inputHosts;
		}

		private static ObservableCollection<InputHost> InitializeSixButtonInputHosts()
		{
			ObservableCollection<InputHost> inputHosts = new ObservableCollection<InputHost>();
			InputHost inputHost = new InputHost(InitializeSixButtonControlHeadInputs());
			inputHosts.Add(inputHost);
			return inputHosts;
		}

		private static CoreControlHead InitializeLargeThreeButton()
		{
			// All three large variants share the LargeControlHead device id; the identifier set
			// later in CreateNewControlHead tells them apart.
			CoreControlHead controlHead = new CoreControlHead { DeviceId = TellarelInstruction.DeviceId(DeviceNames.LargeControlHead) };
			controlHead.InputHosts = InitializeLargeThreeButtonInputHosts();
			return controlHead;
		}

		private static ObservableCollection<InputHost> InitializeLargeThreeButtonInputHosts()
		{
			ObservableCollection<InputHost> inputHosts = new ObservableCollection<InputHost>();
			InputHost inputHost = new InputHost(InitializeGeneralLargeControlHeadInputs(ControlHeadIdentifier.LargeThreeButton));
			// Positions 20 (Switch 21) and 22 (Switch 23) start hidden in the shared builder, and
			// this variant shows them; position 21 is already visible. In the list built by
			// InitializeGeneralLargeControlHeadInputs, each position matches its PhysicalId.
			inputHost.Inputs[20].DisplayProperty.ShowOnUI = true;
			inputHost.Inputs[22].DisplayProperty.ShowOnUI = true;
			inputHosts.Add(inputHost);
			return inputHosts;
		}

		private static ObservableCollection<CoreInput> InitializeEightButtonControlHeadInputs()
		{
			ObservableCollection<CoreInput> coreInputs = new ObservableCollection<CoreInput>();
			coreInputs.Add(CreateGeneralInput0());
			coreInputs.Add(CreateGeneralInput1());
			coreInputs.Add(CreateGeneralInput2());
			coreInputs.Add(CreateGeneralInput3());
			coreInputs.Add(CreateGeneralInput4());
			coreInputs.Add(CreateGeneralInput5());
			coreInputs.Add(CreateGeneralInput6());
			coreInputs.Add(CreateGeneralInput7());
			// Starts at 8, after CreateGeneralInput7 above, so physical IDs stay unique and
			// contiguous, giving 23 entries in all.
			for (byte i = 8; i <= 22; i++)
			{
				coreInputs.Add(CreateGeneralInputPad(i));
			}
			return coreInputs;
		}

		private static ObservableCollection<CoreInput> InitializeSixAndSlideControlHeadInputs()
		{
			ObservableCollection<CoreInput> coreInputs = new ObservableCollection<CoreInput>();
			coreInputs.Add(CreateGeneralInput0());
			coreInputs.Add(CreateGeneralInput1());
			coreInputs.Add(CreateGeneralInput2());
			coreInputs.Add(CreateGeneralInput3());
			coreInputs.Add(CreateGeneralInput4());
			coreInputs.Add(CreateGeneralInput5());
			coreInputs.Add(CreateGeneralInput6());
			coreInputs.Add(CreateGeneralInput7());
			coreInputs.Add(CreateGeneralInput8());
			// Dip switches 1 to 4 take positions and physical ids 9 to 12, in place of Switches 10
			// to 13.
			coreInputs.Add(CreateDipSwitchInput(1, 9));
			coreInputs.Add(CreateDipSwitchInput(2, 10));
			coreInputs.Add(CreateDipSwitchInput(3, 11));
			coreInputs.Add(CreateDipSwitchInput(4, 12));

			// Switch 14 keeps PhysicalId 13, but its text and abbreviation both become "Off".
			CoreInput candidateInput = CreateGeneralInput13();
			candidateInput.DisplayProperty.Text = "Off";
			candidateInput.DisplayProperty.Abbreviation = "Off";
			coreInputs.Add(candidateInput);

			for (byte i = 14; i <= 22; i++)
			{
				coreInputs.Add(CreateGeneralInputPad(i));
			}
			// Set after the list is complete. Indexes 6 to 8 (Switches 7 to 9) depend on the order
			// of the Add calls above.
			coreInputs[6].SwitchValues.InputMode = InputOperation.Latching;
			coreInputs[7].SwitchValues.InputMode = InputOperation.Latching;
			coreInputs[8].SwitchValues.InputMode = InputOperation.Latching;
			return coreInputs;
		}

		private static ObservableCollection<CoreInput> InitializeSixButtonControlHeadInputs()
		{
			ObservableCollection<CoreInput> coreInputs = new ObservableCollection<CoreInput>();
			coreInputs.Add(CreateGeneralInput0());
			coreInputs.Add(CreateGeneralInput1());
			coreInputs.Add(CreateGeneralInput2());
			coreInputs.Add(CreateGeneralInput3());
			coreInputs.Add(CreateGeneralInput4());
			coreInputs.Add(CreateGeneralInput5());
			coreInputs.Add(CreateGeneralInput6());
			// Sixteen pads with ids 7 to 22 follow seven switches, giving 23 in all.
			for (byte i = 7; i <= 22; i++)
			{
				coreInputs.Add(CreateGeneralInputPad(i));
			}
			return coreInputs;
		}

		private static ObservableCollection<CoreInput> InitializeGeneralLargeControlHeadInputs(ControlHeadIdentifier controlHeadIdentifier)
		{
			ObservableCollection<CoreInput> coreInputs = new ObservableCollection<CoreInput>();
			coreInputs.Add(CreateGeneralInput0());
			coreInputs.Add(CreateGeneralInput1());
			coreInputs.Add(CreateGeneralInput2());
			coreInputs.Add(CreateGeneralInput3());
			coreInputs.Add(CreateGeneralInput4());
			coreInputs.Add(CreateGeneralInput5());
			coreInputs.Add(CreateGeneralInput6());
			coreInputs.Add(CreateGeneralInput7());
			coreInputs.Add(CreateGeneralInput8());
			coreInputs.Add(CreateGeneralInput9());
			coreInputs.Add(CreateGeneralInput10());
			coreInputs.Add(CreateGeneralInput11());
			// The large heads label position 12 "SW13" and allow a label, unlike the handheld.
			coreInputs.Add(CreateGeneralInput12("SW13", true));
			coreInputs.Add(CreateGeneralInput13());
			coreInputs.Add(CreateGeneralInput14());
			coreInputs.Add(CreateGeneralInput15());
			coreInputs.Add(CreateGeneralInput16());
			coreInputs.Add(CreateGeneralInput17());
			coreInputs.Add(CreateGeneralInput18());
			coreInputs.Add(CreateGeneralInput19());
			coreInputs.Add(CreateGeneralInput20());
			coreInputs.Add(CreateGeneralInput21());
			coreInputs.Add(CreateGeneralInput22());
			// Only LargeSlide makes positions 20 to 22 latching; the other large variants keep the
			// default input mode.
			if (controlHeadIdentifier == ControlHeadIdentifier.LargeSlide)
			{
				coreInputs[20].SwitchValues.InputMode = InputOperation.Latching;
				coreInputs[21].SwitchValues.InputMode = InputOperation.Latching;
				coreInputs[22].SwitchValues.InputMode = InputOperation.Latching;
			}
			return coreInputs;
		}

		/// <summary>
		/// dipSwitchNumber only shapes the text, while physicalId sets both PhysicalId and
		/// Priority. Example: (2, 10) gives "Dip Switch 2" and "Dip2" with id 10.
		/// </summary>
		private static CoreInput CreateDipSwitchInput(int dipSwitchNumber, byte physicalId)
		{
			return new CoreInput
			{
				PhysicalId = physicalId,
				Priority = physicalId,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Dip Switch " + dipSwitchNumber.ToString(),
					Abbreviation = "Dip" + dipSwitchNumber.ToString(),
					ShowOnUI = true,
					CanHaveLabel = false,
				},
			};
		}

		/// <summary>
		/// Hidden, unlabelled filler that keeps the list at full length with contiguous ids.
		/// Example: 15 gives the text "Pad 15" and an empty abbreviation.
		/// </summary>
		private static CoreInput CreateGeneralInputPad(byte physicalId)
		{
			return new CoreInput
			{
				PhysicalId = physicalId,
				Priority = physicalId,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Pad " + physicalId,
					Abbreviation = string.Empty,
					ShowOnUI = false,
					CanHaveLabel = false,
				},
			};
		}

		/// <summary>
		/// Each CreateGeneralInputN returns a new CoreInput with PhysicalId and Priority N and text
		/// numbered N + 1, so N = 0 gives "Switch 1" and "SW1". No two heads share input objects,
		/// so edits made for one variant stay local.
		/// </summary>
		private static CoreInput CreateGeneralInput0()
		{
			return new CoreInput
			{
				PhysicalId = 0,
				Priority = 0,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 1",
					Abbreviation = "SW1",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput1()
		{
			return new CoreInput
			{
				PhysicalId = 1,
				Priority = 1,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 2",
					Abbreviation = "SW2",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput2()
		{
			return new CoreInput
			{
				PhysicalId = 2,
				Priority = 2,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 3",
					Abbreviation = "SW3",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput3()
		{
			return new CoreInput
			{
				PhysicalId = 3,
				Priority = 3,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 4",
					Abbreviation = "SW4",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput4()
		{
			return new CoreInput
			{
				PhysicalId = 4,
				Priority = 4,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 5",
					Abbreviation = "SW5",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput5()
		{
			return new CoreInput
			{
				PhysicalId = 5,
				Priority = 5,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 6",
					Abbreviation = "SW6",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput6()
		{
			return new CoreInput
			{
				PhysicalId = 6,
				Priority = 6,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 7",
					Abbreviation = "SW7",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput7()
		{
			return new CoreInput
			{
				PhysicalId = 7,
				Priority = 7,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 8",
					Abbreviation = "SW8",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput8()
		{
			return new CoreInput
			{
				PhysicalId = 8,
				Priority = 8,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 9",
					Abbreviation = "SW9",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput9()
		{
			return new CoreInput
			{
				PhysicalId = 9,
				Priority = 9,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 10",
					Abbreviation = "SW10",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput10()
		{
			return new CoreInput
			{
				PhysicalId = 10,
				Priority = 10,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 11",
					Abbreviation = "SW11",
					ShowOnUI = true,
					CanHaveLabel = true,
				},
			};
		}

		private static CoreInput CreateGeneralInput11()
		{
			return new CoreInput
			{
				PhysicalId = 11,
				Priority = 11,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 12",
					Abbreviation = "SW12",
					ShowOnUI = true,
					CanHaveLabel = true
				}
			};
		}

		/// <summary>
		/// Only position 12 takes its abbreviation and label flag from the caller, which lets
		/// variants differ there.
		/// </summary>
		private static CoreInput CreateGeneralInput12(string abbreviation, bool canHaveLabel)
		{
			return new CoreInput
			{
				PhysicalId = 12,
				Priority = 12,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 13",
					Abbreviation = abbreviation,
					ShowOnUI = true,
					CanHaveLabel = canHaveLabel
				}
			};
		}

		private static CoreInput CreateGeneralInput13()
		{
			return new CoreInput
			{
				PhysicalId = 13,
				Priority = 13,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 14",
					Abbreviation = "SW14",
					ShowOnUI = true,
					CanHaveLabel = true
				}
			};
		}

		private static CoreInput CreateGeneralInput14()
		{
			return new CoreInput
			{
				PhysicalId = 14,
				Priority = 14,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 15",
					Abbreviation = "SW15",
					ShowOnUI = true,
					CanHaveLabel = true
				}
			};
		}

		private static CoreInput CreateGeneralInput15()
		{
			return new CoreInput
			{
				PhysicalId = 15,
				Priority = 15,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 16",
					Abbreviation = "SW16",
					ShowOnUI = true,
					CanHaveLabel = true
				}
			};
		}

		private static CoreInput CreateGeneralInput16()
		{
			return new CoreInput
			{
				PhysicalId = 16,
				Priority = 16,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 17",
					Abbreviation = "SW17",
					ShowOnUI = true,
					CanHaveLabel = true
				}
			};
		}

		private static CoreInput CreateGeneralInput17()
		{
			return new CoreInput
			{
				PhysicalId = 17,
				Priority = 17,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 18",
					Abbreviation = "SW18",
					ShowOnUI = true,
					CanHaveLabel = true
				}
			};
		}

		/// <summary>
		/// Positions 18, 19, 20 and 22 start hidden, while 21 starts visible. The large variants
		/// turn some of them back on in their InputHost builders.
		/// </summary>
		private static CoreInput CreateGeneralInput18()
		{
			return new CoreInput
			{
				PhysicalId = 18,
				Priority = 18,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 19",
					Abbreviation = "SW19",
					ShowOnUI = false,
					CanHaveLabel = true
				}
			};
		}

		private static CoreInput CreateGeneralInput19()
		{
			return new CoreInput
			{
				PhysicalId = 19,
				Priority = 19,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 20",
					Abbreviation = "SW20",
					ShowOnUI = false,
					CanHaveLabel = true
				}
			};
		}

		private static CoreInput CreateGeneralInput20()
		{
			return new CoreInput
			{
				PhysicalId = 20,
				Priority = 20,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 21",
					Abbreviation = "SW21",
					ShowOnUI = false,
					CanHaveLabel = true
				}
			};
		}

		private static CoreInput CreateGeneralInput21()
		{
			return new CoreInput
			{
				PhysicalId = 21,
				Priority = 21,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 22",
					Abbreviation = "SW22",
					ShowOnUI = true,
					CanHaveLabel = true
				}
			};
		}

		private static CoreInput CreateGeneralInput22()
		{
			return new CoreInput
			{
				PhysicalId = 22,
				Priority = 22,
				DisplayProperty = new InputDisplayProperty
				{
					Text = "Switch 23",
					Abbreviation = "SW23",
					ShowOnUI = false,
					CanHaveLabel = true
				}
			};
		}

		private static CoreControlHead InitializeLargeSlide()
		{
			CoreControlHead controlHead = new CoreControlHead { DeviceId = TellarelInstruction.DeviceId(DeviceNames.LargeControlHead) };
			controlHead.InputHosts = InitializeLargeSlideInputHosts();
			return controlHead;
		}

		private static ObservableCollection<InputHost> InitializeLargeSlideInputHosts()
		{
			ObservableCollection<InputHost> inputHosts = new ObservableCollection<InputHost>();
			InputHost inputHost = new InputHost(InitializeGeneralLargeControlHeadInputs(ControlHeadIdentifier.LargeSlide));
			// LargeSlide shows Switches 20, 21 and 23 (positions 19, 20 and 22), which the shared
			// builder hides; the same builder already made positions 20 to 22 latching.
			inputHost.Inputs[19].DisplayProperty.ShowOnUI = true;
			inputHost.Inputs[20].DisplayProperty.ShowOnUI = true;
			inputHost.Inputs[22].DisplayProperty.ShowOnUI = true;
			inputHosts.Add(inputHost);
			return inputHosts;
		}

		private static CoreControlHead InitializeLargeSingleButton()
		{
			CoreControlHead controlHead = new CoreControlHead { DeviceId = TellarelInstruction.DeviceId(DeviceNames.LargeControlHead) };
			controlHead.InputHosts = InitializeLargeSingleButtonInputHosts();
			return controlHead;
		}

		private static ObservableCollection<InputHost> InitializeLargeSingleButtonInputHosts()
		{
			ObservableCollection<InputHost> inputHosts = new ObservableCollection<InputHost>();
			// LargeSingleButton keeps the shared defaults, so positions 18, 19, 20 and 22 stay
			// hidden.
			InputHost inputHost = new InputHost(InitializeGeneralLargeControlHeadInputs(ControlHeadIdentifier.LargeSingleButton));
			inputHosts.Add(inputHost);
			return inputHosts;
		}

		#endregion

		#region Private Methods

		private void CoreController_ControlHeadDeviceIdEvent(object sender, ControlHeadEventArgs e)
		{
			// Writes this head's DeviceId and identifier into the shared args. When several heads
			// are subscribed, the last handler's values remain.
			e.ControlHeadDeviceId = DeviceId;
			e.ControlHeadIdentifier = ControlHeadIdentifier;
		}

		private void CoreController_ControlHeadInpusEvent(object sender, ControlHeadEventArgs e)
		{
			// Hands out an empty collection rather than null when no input hosts were built, so
			// the caller needs no null check.
			e.InputHosts = (this.InputHosts != null) ? this.InputHosts : new ObservableCollection<InputHost>();
		}

		private void CoreController_QueryControlHeadIdentifierEvent(object sender, ControlHeadEventArgs e)
		{
			// Writes only the identifier, leaving the device id and inputs in the args untouched.
			e.ControlHeadIdentifier = ControlHeadIdentifier;
		}

		private void OnPropertyChanged(string propName)
		{
			// The null-conditional invoke makes raising with no subscribers a no-op.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
		}

		#endregion Private Methods

		#region IDisposable Members
		/// <summary>
		/// Public entry of the dispose pattern: runs the managed cleanup, then tells the GC that no
		/// finalization is needed.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "disposing")]
		protected virtual void Dispose(bool disposing)
		{
			// Cleanup happens only on the explicit path; called with false, it does nothing.
			if (disposing)
			{
				// These removals must mirror the three subscriptions in the constructor. A missing
				// one leaves the instance attached and answering CoreController queries.
				AmplifierIOModule.CoreController.ControlHeadInputsEvent -= CoreController_ControlHeadInpusEvent;
				AmplifierIOModule.CoreController.ControlHeadDeviceIdEvent -= CoreController_ControlHeadDeviceIdEvent;
				AmplifierIOModule.CoreController.QueryControlHeadIdentifierEvent -= CoreController_QueryControlHeadIdentifierEvent;
				// Null for heads built without a variant initializer, in which case iteration is
				// skipped.
				if (InputHosts != null)
				{
					foreach (InputHost inputHost in InputHosts)
					{
						foreach (CoreInput coreInput in inputHost.Inputs)
						{
							foreach (CoreState state in coreInput.States)
							{
								// Every CoreState of every input in every host is disposed, so the
								// states' lifetime ends with this head.
								state.Dispose();
							}
						}
					}
				}
			}
		}

		#endregion
	}
}
