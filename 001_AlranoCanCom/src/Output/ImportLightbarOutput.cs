/*
 * Extends CoreOutput for a port of an imported lightbar, adding front and rear lamp selection
 * flags, an ECE low power duty cycle and a harness modification size. Its two placement methods
 * take a rotation and a rectangle and pick a fixed layout size for each rotation case;
 * RefactorOutput also shifts the position. Both then set the front or rear TA flag for unrotated
 * outputs by their Y, and derive ModHeight and ModWidth from the final layout size. Clone,
 * ToString and Tooltip are overridden to carry or show the lightbar values.
 */
using System;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using Alrano.Utilities.Enums;
using Alrano.Utilities.Converters.Binding;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Output.Enums;

namespace Alrano.CanCom.Output
{
	/// <summary>
	/// Class used to store an output of an imported lightbar
	/// </summary>
	public class ImportLightbarOutput : CoreOutput
	{
		#region Private Members
		private bool _frontLampSelected;
		private bool _rearLampSelected;
		/// <summary>
		/// Starts as NaN, so an output that was never placed has no width. Both placement methods
		/// also set it back to NaN for layouts wider than 30.
		/// </summary>
		private double _modWidth = double.NaN;
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ImportLightbarOutput" /> class.
		/// </summary>
		public ImportLightbarOutput ()
		{
		}
		#endregion
		#region Properties
		/// <summary>
		/// Gets or sets the ece low power duty cycle.
		/// </summary>
		/// <value>The ece low power duty cycle.</value>
		public byte EceLowPowerDutyCycle {
			get; set;
		}
		/// <summary>
		/// Gets or sets a value indicating whether [front lamp selected].
		/// </summary>
		/// <value><c>true</c> if [front lamp selected]; otherwise, <c>false</c>.</value>
		public bool FrontLampSelected {
			get { return _frontLampSelected; }
			set { _frontLampSelected = value; OnPropertyChanged ("FrontLampSelected"); }
		}
		/// <summary>
		/// Gets or sets the Height of wire harness Modification.
		/// </summary>
		/// <value>The Height of wire harness Modification.</value>
		public double ModHeight {
			get; set;
		}
		/// <summary>
		/// Gets or sets the Width of wire harness Modification.
		/// </summary>
		/// <value>The Width of wire harness Modification.</value>
		public double ModWidth {
			get { return _modWidth; }
			set { _modWidth = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether [rear lamp selected].
		/// </summary>
		/// <value><c>true</c> if [rear lamp selected]; otherwise, <c>false</c>.</value>
		public bool RearLampSelected {
			get { return _rearLampSelected; }
			set { _rearLampSelected = value; OnPropertyChanged ("RearLampSelected"); }
		}
		#endregion
		#region Methods
		/// <summary>
		/// Sets the rotation and layout rectangle of this output when a file is opened.
		/// </summary>
		public void RefactorOutputForFileOpen (int rotation , Rectangle rectangle,ImportLightbarOutput previousLightHead) {
			Rotation = rotation;
			this.LayoutRectangle = rectangle;
			// For 90 and 270 degrees the size depends only on the incoming width: under 32 gives
			// 30x27, otherwise 51x31. The X > 100 test chooses between branches that build the
			// same rectangle here, and the location is kept in every case.
			if (Rotation == 90 || Rotation == 270) {
				if (rectangle.Size.Width < 32) {
					if (rectangle.Location.X > 100) {
						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (30, 27));
					} else {
						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (30, 27));
					}
				} else {
					if (rectangle.Location.X > 100) {

						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (51, 31));
					} else {
						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (51, 31));
					}
				}
			} else if (Rotation != 0) {
				// Other non-zero rotations get 50x15 when the height is under 30 and 51x31
				// otherwise. previousLightHead is read only on the under-30 path, so it must be
				// non-null whenever that path can be reached.
				if (this.LayoutRectangle.Height < 30) {
					if (previousLightHead.Rotation == Rotation) {
						if ((previousLightHead.LayoutRectangle.Location.X ) == rectangle.Location.X) {
							if ((previousLightHead.LayoutRectangle.Location.Y ) < rectangle.Y) {
								if (this.Rotation == 315) {
									this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (50, 15));
								} else {
									this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (50, 15));
								}
							} else {
								this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (50, 15));
							}
						} else {
							this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (50, 15));
						}
					} else {
						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (50, 15));
					}
				} else {
					this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), new Size (51, 31));
				}
			} else {
				this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y),
					new Size (rectangle.Size.Width, rectangle.Size.Height));
			}
			// Only unrotated outputs get TA flags: a Y below 100 marks front and a Y above 100
			// marks rear. A Y of exactly 100, or any rotation, leaves both flags as they were.
			if (rectangle.Y < 100 && Rotation == 0) {
				IsFrontTA = true;
				IsRearTA = false;
			} else if (rectangle.Y > 100 && Rotation == 0) {
				IsRearTA = true;
				IsFrontTA = false;
			}

			// ModHeight is the height minus 7, but layouts 30 or less wide get a square. For
			// example, 30x27 gives ModWidth 23 and ModHeight 23, while 51x31 gives ModHeight 24
			// and ModWidth NaN.
			ModHeight = this.LayoutRectangle.Size.Height - 7;

			if (this.LayoutRectangle.Size.Width <= 30) {
				ModWidth = this.LayoutRectangle.Size.Width - 7;
				ModHeight = ModWidth;
			} else {
				ModWidth = double.NaN;
			}
		
		}
		/// <summary>
		/// Sets the rotation and layout rectangle of this output, offsetting it relative to the given rectangle.
		/// </summary>
		public void RefactorOutput (int rotation, Rectangle rectangle,ImportLightbarOutput previousLightHead) {
			Rotation = rotation;
			// Assigning the rectangle first matters, because the non-right-angle branch below
			// tests this.LayoutRectangle.Height, which at that point is the incoming height.
			this.LayoutRectangle = rectangle;
			// For 90 and 270 degrees, narrow rectangles become 30x27, shifted 15 right when X >
			// 100 and 15 left otherwise. Wider ones become 51x31, moved down 12 and left by 10 or
			// 15. For example, (120,40) with width 25 becomes (135,40) at 30x27.
			if (Rotation == 90 || Rotation == 270) {
				if (rectangle.Size.Width < 32) {
					if (rectangle.Location.X > 100) {
						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X + 15, rectangle.Location.Y), new Size (30, 27));
					} else {
						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X - 15, rectangle.Location.Y), new Size (30, 27));
					}
				} else {
					if (rectangle.Location.X > 100) {
						
						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X - 10, 12 + rectangle.Location.Y), new Size (51, 31));
					} else {
						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X - 15, 12 + rectangle.Location.Y), new Size (51, 31));
					}
				}
			} else if (Rotation != 0) {
				if (this.LayoutRectangle.Height < 30) {
					// previousLightHead must be non-null here. A head matching the previous one's
					// rotation, at its X minus 5 and below its Y minus 12, moves down 9 and then
					// right 15 for 315 degrees or left 6 otherwise. Every other short head moves
					// right 5 and down 12.
					if (previousLightHead.Rotation == Rotation) {
						if ((previousLightHead.LayoutRectangle.Location.X - 5) == rectangle.Location.X) {
							if ((previousLightHead.LayoutRectangle.Location.Y - 12) < rectangle.Y) {
								if (this.Rotation == 315) {
									this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X + 15, 0 + 9 + rectangle.Location.Y), new Size (50, 15));
								} else {
									this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X - 6, 0 + 9 + rectangle.Location.Y), new Size (50, 15));
								}
							} else {
								this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X + 5, 12 + rectangle.Location.Y), new Size (50, 15));
							}
						} else {
							this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X + 5, 12 + rectangle.Location.Y), new Size (50, 15));
						}
					} else {
						this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X + 5, 12 + rectangle.Location.Y), new Size (50, 15));
					}
				} else {
					// Heights of 30 or more become 51x31 with the same +5, +12 offset.
					this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X + 5, 12 + rectangle.Location.Y), new Size (51, 31));
				}
			} else {
				this.LayoutRectangle = new Rectangle (new System.Drawing.Point (rectangle.Location.X, rectangle.Location.Y), 
				                                      new Size (rectangle.Size.Width, rectangle.Size.Height));
			}
			if (rectangle.Y < 100 && Rotation == 0) {
				IsFrontTA = true;
				IsRearTA = false;
			} else if (rectangle.Y > 100 && Rotation == 0) {
				IsRearTA = true;
				IsFrontTA = false;
			}
			
			// Uses the shifted layout. The 90-degree example above, ending at 30x27, gets ModWidth
			// 23 and ModHeight 23.
			ModHeight = this.LayoutRectangle.Size.Height - 7;
			
			if (this.LayoutRectangle.Size.Width <= 30) {
				ModWidth = this.LayoutRectangle.Size.Width - 7;
				ModHeight = ModWidth;
			} else {
				ModWidth = double.NaN;
			}
		}
		#endregion
		#region Overrides
		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String" /> that represents this instance.</returns>
		public override string ToString ()
		{
			// Unlike the base, this ignores UserName: a BitmapIndex of 3 gives "Lightbar port 3,
			// ".
			return "Lightbar port " + this.BitmapIndex + ", ";
		}
		#region Clone
		public override object Clone ()
		{
			// Order within the initializer matters: the ConnectorDesignator setter overwrites
			// UserName, and the later UserName assignment restores the source's value. CruiseMode,
			// PowerMode and OutputPattern are cloned, and the OutputPattern setter subscribes the
			// new instance to its pattern's state event.
			return new ImportLightbarOutput {
				AllowOutputTypeChange = AllowOutputTypeChange,
				BitmapIndex = BitmapIndex,
				ConnectorDesignator = ConnectorDesignator,
				CruiseMode = CruiseMode.Clone () as ConstrainedPrimitiveType<CruiseMode>,
				DeviceName = DeviceName,
				EngineeringDesignator = EngineeringDesignator,
				FlashingMaximumDutyCycle = FlashingMaximumDutyCycle,
				IsFrontTA = IsFrontTA,
				IsRearTA = IsRearTA,
				LowPowerDutyCycle = LowPowerDutyCycle,
				OutputPattern = this.OutputPattern.Clone () as CoreFlashPattern,
				PatternIndex = PatternIndex,
				PowerMode = PowerMode.Clone () as ConstrainedPrimitiveType<PowerMode>,
				ProductionDesignator = ProductionDesignator,
				ShowOnCruise = ShowOnCruise,
				SteadyMaximumDutyCycle = SteadyMaximumDutyCycle,
				TaOutputEnabled = TaOutputEnabled,
				UserName = UserName,
				Color = Color,
				EceLowPowerDutyCycle = EceLowPowerDutyCycle,
				FrontLampSelected = FrontLampSelected,
				LayoutRectangle = LayoutRectangle,
				ModHeight = ModHeight,
				ModWidth = ModWidth,
				RearLampSelected = RearLampSelected,
				Rotation = Rotation,
			};
		}
		#endregion
		/// <summary>
		/// Returns the tooltip appropriate to this instance.
		/// </summary>
		/// <returns></returns>
		public override string Tooltip {
			get {
				// Lists fewer lines than the base tooltip, with no pin, wire color or load. The
				// phase name has the text "Phase" removed and a degree sign appended.
				StringBuilder tooltip = new StringBuilder ();
				tooltip.AppendLine ("Pattern: " + this.OutputPattern.DisplayName);
				tooltip.AppendLine ("Phase: " + this.OutputPattern.Phase.ToString ().Replace ("Phase", "") + "°");
				tooltip.AppendLine ("Delay: " + this.OutputPattern.Delay + " ms");
				tooltip.AppendLine ("Power Mode: " + this.PowerMode.Property);
				tooltip.Append ("Cruise Mode: " + this.CruiseMode.Property);
				return tooltip.ToString ();
			}
		}
		#endregion
	}
}
