using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

using Alrano.Utilities.Attributes;

namespace Alrano.Utilities.Decompiler
{
  /// <summary>
  /// Represents a binary value scanned from a configuration file.
  /// </summary>
  [DebuggerDisplay("ValueInt32 = {ValueInt32}")]
  public class ConfigValue : ICloneable
  {
    #region Constructors and Destructors

    /// <summary>
    /// A public default constructor for creating an initial value.
    /// </summary>
    public ConfigValue()
    {
      // A ByteCount of -1 marks a value whose length was never given; HexValue stays null, so
      // conversions work from the byte collection.
      ByteCount = -1;
    }

    /// <summary>
    /// Constructor for creating a configvalue from another source source
    /// </summary>
    /// <param name="value"></param>
    internal ConfigValue(Collection<byte> value)
    {
      // The collection is kept as given, not copied, so Clone shares it with the source.
      _byteValue = value;
      ByteCount = -1;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigValue"/> class for creating a byte collection from a list of bytes.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="isLittleEndian">if set to <c>true</c> [is little endian].</param>
    /// <param name="count">The count.</param>
    public ConfigValue(Collection<byte> value, bool isLittleEndian, int count)
      : this(string.Empty, value, isLittleEndian, count)
    {
    }

    /// <summary>
    /// Constructor for creating a byte collection from a list of bytes.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <param name="isLittleEndian"></param>
    /// <param name="count">The number of bytes in the source.</param>
    public ConfigValue(string name, Collection<byte> value, bool isLittleEndian, int count)
    {
      this.Name = name;
      this.ByteCount = count;

      // fill with zeroes first in case the bytes don't count up to the length of the source
      var byteList = new System.Collections.Generic.List<byte>();

      // Missing bytes are inserted at the front, so a short value keeps its magnitude, e.g. {0x12}
      // with count 2 becomes 00 12.
      byteList.AddRange(value);

      for (var i = value.Count; i < count; i++)
      {
        byteList.Insert(0, 0);
      }

      _byteValue = new Collection<byte>(byteList.ToArray());

      this.IsLittleEndian = isLittleEndian;
      // HexValue is taken from the bytes in stored order, so ToHexString and ToByteArray use the
      // hex path from here on.
      this.HexValue = this.ToHexString(false);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigValue"/> class. For creating a config value from a hex string.
    /// </summary>
    /// <param name="hexValue">The hex value.</param>
    /// <param name="isLittleEndian">if set to <c>true</c> [is little endian].</param>
    /// <param name="count">The count.</param>
    public ConfigValue(string hexValue, bool isLittleEndian, int count)
      : this(string.Empty, hexValue, isLittleEndian, count)
    {
    }

    /// <summary>
    /// Constructor for creating a config value from a hex string.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="hexValue"></param>
    /// <param name="isLittleEndian"></param>
    /// <param name="count"><paramref name="count"/> - The number of bytes in the source.</param>
    public ConfigValue(string name, string hexValue, bool isLittleEndian, int count)
    {
      this.Name = name;
      this.ByteCount = count;
      // a safety check in case we are given less chars than we need
      this.HexValue = hexValue.PadLeft(this.ByteCount * 2, '0');
      this.IsLittleEndian = isLittleEndian;
      // The byte collection is parsed from the padded hex, so both forms hold the same stored
      // order.
      _byteValue = new Collection<byte>(ToByteArray(false));
    }

    #endregion

    #region Fields (1)

    private readonly Collection<byte> _byteValue;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the byte, the smallest and most independant value in this collective.
    /// </summary>
    public Collection<byte> ByteValue
    {
      get
      {
        return _byteValue;
      }
    }

    /// <summary>
    /// Gets or sets the hex value.
    /// </summary>
    /// <value>
    /// The hex value.
    /// </value>
    [BindingListViewable(0)]
    public string HexValue
    {
      get;
      set;
    }

    /// <summary>
    /// Gets the value in bits.
    /// </summary>
    [BindingListViewable(1)]
    public string ValueBit
    {
      get
      {
        return ToBitString(false);
      }
    }

    [BindingListViewable(2)]
    public Int32 ValueInt32
    {
      get
      {
        return DecompilerFunctions.HexStringToInt32(ToHexString(true));
      }
    }

    public int ByteCount
    {
      get;
      set;
    }

    public String Name
    {
      get;
      set;
    }

    private String SwitchEndian
    {
      get
      {
        var endedVal = String.Empty;

        // Stepping back two characters at a time reverses byte order, e.g. "1234" becomes "3412";
        // an odd-length string drops its first character.
        for (var i = HexValue.Length - 1; ((i - 1) >= 0); i = i - 2)
        {
          endedVal += HexValue.Substring(i - 1, 2);
        }

        return endedVal;
      }
    }

    public string HexValueBigEndian
    {
      get
      {
        if (IsLittleEndian)
        {
          return this.SwitchEndian;
        }

        return HexValue;
      }
    }

    public string HexValueLittleEndian
    {
      get
      {
        if (!IsLittleEndian)
        {
          return SwitchEndian;
        }

        return HexValue;
      }
    }

    public bool IsLittleEndian
    {
      get;
      set;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the connected values bytes as hex
    /// </summary>
    /// <returns></returns>
    public String ToHexString(Boolean forceBigEndian)
    {
      // if internally hex was used as the means of construction
      // this code will run quicker
      if (!string.IsNullOrEmpty(HexValue))
      {
        // Only a little-endian value asked for big-endian output is reversed; any other case
        // returns HexValue as stored.
        if (IsLittleEndian)
        {
          if (forceBigEndian)
          {
            return HexValueBigEndian;
          }
        }

        return HexValue;
      }

      // this case will occur when the configValue was created
      // and then edited, causing the internal hex value to be null
      // and this if/else will be able to generate the hex value based 
      // on the array of bytes
      var hexResult = String.Empty;

      if (ByteValue != null)
      {
        // Without hex, the bytes are reversed only for a little-endian value asked for big-endian
        // output.
        if ((IsLittleEndian) && (forceBigEndian != false))
        {
          for (var i = (this.ByteValue.Count - 1); i >= 0; i--)
          {
            hexResult += this.ByteValue[i].ToString("X2", CultureInfo.CurrentCulture);
          }
        }
        else
        {
          for (var i = 0; i < ByteValue.Count; i++)
          {
            hexResult += ByteValue[i].ToString("X2", CultureInfo.CurrentCulture);
          }
        }
      }

      return hexResult;
    }

    /// <summary>
    /// Gets the value as a string containing the bit-wise representation of the byte values.
    /// </summary>
    /// <param name="forceBigEndian"></param>
    /// <returns></returns>
    public string ToBitString(Boolean forceBigEndian)
    {
      // "thisArray" will be dependant on what value of big endian is passed in
      var thisArray = ToByteArray(forceBigEndian);
      var returnString = String.Empty;

      foreach (var item in thisArray)
      {
        // Each byte is prepended, so the last byte of the array supplies the leftmost eight bits,
        // e.g. {0x01, 0x80} gives "1000000000000001".
        returnString = Convert.ToString(item, 2).PadLeft(8, '0') + returnString;
      }

      return returnString;
    }

    /// <summary>
    /// Gets the value as an Int32
    /// </summary>
    /// <param name="forceBigEndian"></param>
    /// <returns></returns>
    public int ToInt32(Boolean forceBigEndian)
    {
      return DecompilerFunctions.HexStringToInt32(ToHexString(forceBigEndian));
    }

    /// <summary>
    /// gets the connected values bytes as a byte array
    /// </summary>
    /// <returns></returns>
    public byte[] ToByteArray(Boolean forceBigEndian)
    {
      // if internally hex was used as the means of construction
      // this code will run quicker
      // some extra safe guards placed in this code because loading from a file or a message
      // we may be using an object that was constructed by the byte list constructor
      // this if/else will be able to generate the byte array based on the hex...
      // we only want this if the class was constructed with HEX...
      if (!string.IsNullOrEmpty(HexValue))
      {
        // With hex present, as with the bytes below, only a little-endian value asked for
        // big-endian output is reversed; any other case returns the stored order.
        if (IsLittleEndian)
        {
          if (forceBigEndian)
          {
            return SoapHexBinary.Parse(this.HexValueBigEndian).Value;
          }
        }

        return SoapHexBinary.Parse(this.HexValue).Value;
      }

      if (IsLittleEndian)
      {
        if (forceBigEndian)
        {
          var returnArray = new System.Collections.Generic.List<byte>(ByteValue).ToArray();

          Array.Reverse(returnArray);

          return returnArray;
        }
      }

      return new System.Collections.Generic.List<byte>(ByteValue).ToArray();
    }

    /// <summary>
    /// Returns whether or not the objects are equal.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override Boolean Equals(Object obj)
    {
      var obj2 = obj as ConfigValue;

      return ((obj2 != null) &&
              (HexValue == obj2.HexValue) &&
              (ByteValue == obj2.ByteValue || (ByteValue != null && obj2.ByteValue != null &&
               System.Linq.Enumerable.SequenceEqual(ByteValue, obj2.ByteValue))) &&
              (ByteCount == obj2.ByteCount) &&
              (Name == obj2.Name) && (IsLittleEndian == obj2.IsLittleEndian));
    }

    public override int GetHashCode()
    {
      // Built from the hex and byte count that Equals compares, so equal values hash alike.
      return (HexValue ?? string.Empty).GetHashCode() ^ ByteCount;
    }

    #endregion

    #region Interface Implementations

    #region ICloneable

    public object Clone()
    {
      // The clone shares this byte collection, so changing its bytes changes this value's bytes
      // too.
      var returnValue = new ConfigValue(this.ByteValue)
      {
        HexValue = this.HexValue,
        ByteCount = ByteCount,
        Name = Name,
        IsLittleEndian = IsLittleEndian
      };

      return returnValue;
    }

    #endregion

    #endregion
  }
}
