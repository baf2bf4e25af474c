/*
 * Wraps one flag-style colour value that raises PropertyChanged when set, and turns it into
 * display text, a one-letter code or a WPF colour. The static ToChar collapses a list of wrapped
 * colours into one letter by testing colour pairs in a fixed order. When no pair matches, it falls
 * back to the first item's own letter through the instance ToChar. The static map supplies WPF
 * colours for the seven single colours only and is rebuilt on every read. Apart from ToChar and
 * ToString, every conversion method throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Alrano.Utilities.Converters.Binding
{
    /// <summary>
    /// Describe the behavior of a alrano color and convert to other colors
    /// </summary>
    [Serializable]
    public class AlranoColor : IConvertible, ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves Color at the enum default, None (0), so ToChar gives 'U' and ToString gives
        /// "Unknown" until Color is set.
        /// </summary>
        public AlranoColor()
        {
        }

        /// <summary>
        /// Construct a alrano color from the <see cref="Colors"/> enum
        /// </summary>
        /// <param name="color">Color to set</param>
        public AlranoColor(Colors color)
        {
            // Goes through the setter, but no handler can be subscribed yet, so no event fires.
            Color = color;
        }

        /// <summary>
        /// Provide a map between a AlranoColor and a System.Windows.Media.Color
        /// </summary>
        /// <returns>
        /// map based on the enumeration AlranoColor.
        /// </returns>
        public static Dictionary<Colors, System.Windows.Media.Color> SystemDrawingColorMap
        {
            get
            {
                // Each read builds and parses a new dictionary, so changes made to a returned map
                // are not seen by later reads. Combinations such as RedBlue have no key, so
                // callers must check ContainsKey before indexing.
                return new Dictionary<Colors, System.Windows.Media.Color>()
                {
                  {Colors.Amber, (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD9A114")},
                  {Colors.Blue, (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF0959dc")},
                  {Colors.Clear, (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#01FFFFFF")},
                  {Colors.Red, (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFc31b1b")},
                  {Colors.Green, (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF30a607")},
                  {Colors.White, (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFFFF")},
                  {Colors.None, (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#00000000")}
                };
            }
        }

        private Colors _color;
        /// <summary>
        /// Get or set the Color as a <see cref="Colors"/> enum
        /// </summary>
        public Colors Color
        {
            get
            {
                return _color;
            }
            set
            {
                // The event fires on every assignment, including one that stores the value already
                // held.
                _color = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Color"));
                }
            }
        }

        /// <summary>
        /// Convert a list of AlranoColors into a single char
        /// </summary>
        /// <param name="alranoColorList">List of AlranoColors to convert</param>
        /// <returns>Char that represents a combination of AlranoColors</returns>
        public static char ToChar(List<AlranoColor> alranoColorList)
        {
            // Only the enum values matter below; a null list or a null element throws
            // NullReferenceException.
            List<Colors> colorList = new List<Colors>();
            alranoColorList.ForEach(alranoColor =>
                {
                    colorList.Add(alranoColor.Color);
                });

            // Tests run in this order and the first match wins, so a list of Red, Blue and Amber
            // gives 'J', not 'K' or 'M'. White stands in for Clear with Red, Amber and Green, but
            // Blue with White matches nothing here. Items must hold single colours: one RedClear
            // item contains neither Red nor Clear, so it reaches the fallback.
            if (colorList.Contains(Colors.Red) && colorList.Contains(Colors.Clear) || colorList.Contains(Colors.Red) && colorList.Contains(Colors.White)) return 'D';
            if (colorList.Contains(Colors.Clear) && colorList.Contains(Colors.Blue)) return 'E';
            if (colorList.Contains(Colors.Amber) && colorList.Contains(Colors.Clear) || colorList.Contains(Colors.Amber) && colorList.Contains(Colors.White)) return 'F';
            if (colorList.Contains(Colors.Green) && colorList.Contains(Colors.Clear) || colorList.Contains(Colors.Green) && colorList.Contains(Colors.White)) return 'H';
            if (colorList.Contains(Colors.Red) && colorList.Contains(Colors.Blue)) return 'J';
            if (colorList.Contains(Colors.Red) && colorList.Contains(Colors.Amber)) return 'K';
            if (colorList.Contains(Colors.Red) && colorList.Contains(Colors.Green)) return 'L';
            if (colorList.Contains(Colors.Blue) && colorList.Contains(Colors.Amber)) return 'M';
            // 'N' and 'P' have no matching enum member, so the instance ToChar never produces
            // them.
            if (colorList.Contains(Colors.Blue) && colorList.Contains(Colors.Green)) return 'N';
            if (colorList.Contains(Colors.Green) && colorList.Contains(Colors.Amber)) return 'P';

            // No pair matched, so the first item's letter comes from its IConvertible ToChar:
            // [White, Blue] gives 'C' and [RedClear] gives 'D'. An empty list throws
            // ArgumentOutOfRangeException here.
            return Convert.ToChar(alranoColorList[0]);
        }

        public TypeCode GetTypeCode()
        {
            return TypeCode.Empty;
        }

        /// <summary>
        /// This and the other numeric, Boolean and date conversions throw, so Convert.ToInt32 or
        /// Convert.ToBoolean on an AlranoColor fails.
        /// </summary>
        public bool ToBoolean(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        /// <summary>
        /// Return the <c>char</c> representation of this <see cref="AlranoColor"/>
        /// </summary>
        /// <param name="provider">Inherited from <see cref="IConvertible"/></param>
        /// <returns>
        /// A <c>char</c> that represents this <see cref="AlranoColor"/>.
        /// </returns>
        public char ToChar(IFormatProvider provider)
        {
            // White and Clear share 'C', so the letter cannot tell them apart. None (also named
            // Off) and any OR value without a member, such as Blue | Green, give 'U'.
            switch (Color)
            {
                case Colors.Amber: return 'A';
                case Colors.Blue: return 'B';
                case Colors.White:
                case Colors.Clear:return 'C';
                case Colors.Green:return 'G';
                case Colors.Red:return 'R';
                case Colors.RedClear:return 'D';
                case Colors.AmberClear:return 'F';
                case Colors.RedBlue:return 'J';
                case Colors.RedGreen:return 'L';
                case Colors.BlueClear:return 'E';
                case Colors.GreenClear:return 'H';
                case Colors.RedAmber:return 'K';
                case Colors.BlueAmber:return 'M';
                default: return 'U';
            }
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public double ToDouble(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public short ToInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public int ToInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public long ToInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        [CLSCompliant(false)]
        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }


        /// <summary>
        /// Returns <c>string</c> representation of this <see cref="AlranoColor"/>
        /// </summary>
        /// <param name="provider">Inherited from <see cref="IConvertible"/></param>
        /// <returns>
        /// A <c>string</c> that represents this <see cref="AlranoColor"/>.
        /// </returns>
        public string ToString(IFormatProvider provider)
        {
            // Unlike ToChar, White keeps its own name here; None and unnamed combinations give
            // "Unknown".
            switch (Color)
            {
                case Colors.Amber: return "Amber";
                case Colors.Blue: return "Blue";
                case Colors.Clear: return "Clear";
                case Colors.Green: return "Green";
                case Colors.Red: return "Red";
                case Colors.White: return "White";
                case Colors.RedClear: return "Red Clear";
                case Colors.AmberClear: return "Amber Clear";
                case Colors.RedBlue: return "Red Blue";
                case Colors.RedGreen: return "Red Green";
                case Colors.BlueClear: return "Blue Clear";
                case Colors.GreenClear: return "Green Clear";
                case Colors.RedAmber: return "Red Amber";
                case Colors.BlueAmber: return "Blue Amber";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Throws for every target type, including string and char, rather than using the two
        /// conversions above.
        /// </summary>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        [CLSCompliant(false)]
        public ushort ToUInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        [CLSCompliant(false)]
        public uint ToUInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        [CLSCompliant(false)]
        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        /// <summary>
        /// Each single colour owns one bit and the combination members are bitwise ORs, e.g.
        /// RedClear = 16 | 4 = 20. Off equals None (0), so the two cannot be told apart at run time
        /// and switches treat Off as None.
        /// </summary>
        [Flags]
        public enum Colors
        {
            None = 0,
            Amber = 1,
            Blue = 2,
            Clear = 4,
            Green = 8,
            Red = 16,
            White = 32,
            RedClear = 16 | 4,
            AmberClear = 1 | 4,
            RedBlue = 16 | 2,
            RedGreen = 16 | 8,
            BlueClear = 2 | 4,
            GreenClear = 8 | 4,
            RedAmber = 16 | 1,
            BlueAmber = 2 | 1,
            Off = None
        }

        /// <summary>
        /// Raised only by the Color setter, with the property name "Color".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        public object Clone()
        {
            // MemberwiseClone also copies the PropertyChanged delegate, so the clone notifies the
            // same subscribers as the original. The cast always succeeds because the copy has this
            // object's runtime type.
            return MemberwiseClone() as AlranoColor;
        }
    }
}
