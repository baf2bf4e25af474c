using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using Alrano.IO.Enums;

namespace Alrano.IO.Output
{
    /// <summary>
    /// Provides a common data structure for all output types.
    /// </summary>
    public class CoreLighthead : CoreOutput
    {
        /// <summary>
        /// Backing variable for <see cref="SystemDrawingColorMap"/>.
        /// </summary>
        private static Dictionary<LightheadColors, Color> _systemDrawingColorMap;
        #region Public Properties

        /// <summary>
        /// Gets or sets the colors.
        /// </summary>
        /// <value>The colors.</value>
        public LightheadColors Color { get; set; }

        /// <summary>
        /// 255 means no second port is paired; the constructor sets it and ToString shows it as
        /// 0xFF.
        /// </summary>
        public byte DualPortIndex { get; set; }

        /// <summary>
        /// Gets the drawing color.
        /// </summary>
        /// <value>The drawing color.</value>
        public SolidColorBrush DrawingColor
        {
            get
            {
                // A new brush is built on each read. The indexer throws KeyNotFoundException for
                // any colour missing from the map, including flag combinations.
                return new SolidColorBrush(SystemDrawingColorMap[Color]);
            }
        }

        /// <summary>
        /// Gets the lighting group.
        /// </summary>
        /// <value>The lighting group.</value>
        public Int32 LightingGroup { get; set; }

        /// <summary>
        /// Gets or sets the type of the light.
        /// </summary>
        /// <value>The type of the light.</value>
        public LightType LightType { get; set; }

        /// <summary>
        /// Gets the system drawing color map.
        /// </summary>
        /// <value>The system drawing color map.</value>
        public static Dictionary<LightheadColors, Color> SystemDrawingColorMap
        {
            get
            {
                // Lazy build with no lock; two threads racing here may each build a map, and
                // either result is equal.
                if (_systemDrawingColorMap == null)
                {
                    _systemDrawingColorMap = InitializeSystemDrawingColorMap();
                }

                return _systemDrawingColorMap;
            }
        }

        /// <summary>
        /// Gets or sets the TA location.
        /// </summary>
        /// <value>The TA location.</value>
        public TALocation TALocation { get; set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreLighthead"/> class.
        /// </summary>
        /// <param name="bitmapIndex">The bitmap index.</param>
        /// <param name="outputType">The output type.</param>
        public CoreLighthead(byte bitmapIndex, OutputType outputType) : base(outputType)
        {
            Angle          = 0d;
            BitmapIndex    = bitmapIndex;
            Color          = LightheadColors.None;
            // 255 is the no-dual-port marker; LightingGroup -1 likewise means no group.
            DualPortIndex  = 255;
            LightingGroup  = -1;
            LightType      = LightType.None;
            // These overwrite the 35x35 size CoreOutput sets, so a lighthead starts with zero size
            // until AdjustLayout runs.
            Height         = 0;
            Left           = 0;
            TALocation     = TALocation.None;
            Top            = 0;
            Width          = 0;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Sets the bounds, then moves and resizes the head by angle to suit the bar picture. Angle
        /// must be 0 to 359 or the setter throws. Tests use the original width and height
        /// parameters in the vertical branch, but the Height property later on. Example: angle 90,
        /// width 20, left 120 gives Left 135, Width 30, Height 27.
        /// </summary>
        public void AdjustLayout(Double angle, Int32 left, Int32 top, Int32 width, Int32 height, CoreLighthead previousLighthead)
        {
            // Sets the value so it's easier to perform additional calculations.
            Angle = angle;
            Left = left;
            Top = top;
            Width = width;
            Height = height;

            // Determine the lighthead's "relative" angle
            if (Angle == 90 || Angle == 270)
            {
                // We are in the vertical "zone" so adjust the position
                // and size of these lightheads to make them fit better.

                if (height < 15 && width < 32) // Manta 360 ends
                {
                    // Small vertical heads are only nudged down 5 and keep their size.
                    Top += 5;
                }
                else if (width < 32 && left > 100) // Right side imagery
                {
                    Left += 15;
                    Width = 30;
                    Height = 27;
                }
                else if (width < 32) // Left side imagery
                {
                    Left -= 15;
                    Width = 30;
                    Height = 27;
                }
                else if (left > 100) // Right side imagery
                {
                    Left -= 10;
                    Top += 12;
                    Width = 51;
                    Height = 31;
                }
                else // Left side imagery
                {
                    Left -= 15;
                    Top += 12;
                    Width = 51;
                    Height = 31;
                }
                
            }
            else if (Angle != 0 && Height < 30) // Everything is 30 or above
            {
                // The head counts as the left light of a pair only when the previous head has the
                // same angle, sits 5 to the right of this one's left, and its Top minus 12 is
                // above this top; otherwise the right-light branch runs.
                if (previousLighthead != null                       &&
                    previousLighthead.Angle == Angle                &&
                    (previousLighthead.Left - 5) == left            &&
                    (previousLighthead.Top - 12) < top              )   // Left light, we need to pull it off the left side.
                {
                    // 315 is the left corner.
                    if (Angle == 315)
                    {
                        Left += 15;
                        Top += 9;
                        Width = 50;
                        Height = 15;
                    }
                    else
                    {
                        Left -= 6; // Bit of a special case.  The left side looks weird with a gap.
                        Top += 9;
                        Width = 50;
                        Height = 15;
                    }
                }
                else
                {
                    // Example: left 100, top 40 becomes Left 105, Top 52, size 50x15.
                    Left += 5; // Right light, we need to pull it off (closer to) the right side.
                    Top += 12;
                    Width = 50;
                    Height = 15;
                }
            }
            else if (Angle != 0)
            {
                // Only other option is a large bar
                if (Height == 30)
                {
                    // Single 30s RCL lightheads only.
                    Left += 5;

                    if (Angle == 315)
                    {
                        Top += 20;
                    }
                }
                else
                {
                    Left += 5;
                    Top += 12;
                    Width = 51;
                    Height = 31;
                }
            }

            // Clamp last, after every shift, so a left shift of 15 near the edge never gives a
            // negative position.
            if (Left < 0)
            {
                Left = 0;
            }

            if (Top < 0)
            {
                Top = 0;
            }
        }

        /// <summary>
        /// Initializes the system drawing color map.
        /// </summary>
        /// <returns>Dictionary&lt;Lightheadcolors, Color&gt;.</returns>
        private static Dictionary<LightheadColors, Color> InitializeSystemDrawingColorMap()
        {
            // Alpha byte first. Clear uses alpha 01 so it is nearly invisible yet still a painted
            // brush; None is fully transparent.
            return new Dictionary<LightheadColors, Color>
                       {
                           {LightheadColors.Amber, (Color)ColorConverter.ConvertFromString("#FFD9A114")},
                           {LightheadColors.Blue,  (Color)ColorConverter.ConvertFromString("#FF0959dc")},
                           {LightheadColors.Clear, (Color)ColorConverter.ConvertFromString("#01FFFFFF")},
                           {LightheadColors.Red,   (Color)ColorConverter.ConvertFromString("#FFc31b1b")},
                           {LightheadColors.Green, (Color)ColorConverter.ConvertFromString("#FF30a607")},
                           {LightheadColors.White, (Color)ColorConverter.ConvertFromString("#FFFFFFFF")},
                           {LightheadColors.None,  (Color)ColorConverter.ConvertFromString("#00FFFFFF")}
                       };
        }

        public override string ToString()
        {
            // Both bytes are shown as two hex digits, e.g. 0x05 and 0xFF.
            return string.Format(CultureInfo.InvariantCulture, "BitmapIndex: 0x{0} | DualPortIndex: 0x{1}", BitmapIndex.ToString("X2", CultureInfo.InvariantCulture), DualPortIndex.ToString("X2", CultureInfo.InvariantCulture));
        }

        #endregion Public Methods
    }
}
