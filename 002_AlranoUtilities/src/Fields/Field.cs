using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

using Alrano.Utilities.ExtensionMethods;
using Alrano.Utilities.Decompiler;

namespace Alrano.Utilities.Fields
{
  /// <summary>
  /// Class represents a scanned field containing data as well as information about that data.
  /// </summary>
  [DebuggerDisplay("{Name}")]
  public class Field : NotifyingObject, ICloneable
  {
    #region Properties

    /// <summary>
    /// Gets the bytes.
    /// </summary>
    public ObservableCollection<FieldElement<byte>> Bytes { get; private set; }

    /// <summary>
    /// Gets the bytes in an ObservableCollection. 
    /// The return value is formatted in true Endian Display, as defined by the if(IsLittleEndian) value.
    /// </summary>
    public ObservableCollection<byte> BytesTrueEndian
    {
      get
      {
        var returnValue = new ObservableCollection<byte>();

        // return in the non-changed TRUE Endian
        if (IsLittleEndian)
        {
          // Little-endian fields are read from the last element back, so the result runs most
          // significant byte first.
          for (var i = Bytes.Count - 1; i >= 0; i--)
          {
            returnValue.Add(Bytes[i].Element);
          }

          return returnValue;
        }

        Bytes.ForEach((i) => returnValue.Add(i.Element));

        return returnValue;
      }
    }

    /// <summary>
    /// Returns a string array of hex values, represended in "True Endian" as per the IsLittleEndian value
    /// </summary>
    public ObservableCollection<string> HexValuesTrueEndian
    {
      get
      {
        var returnObject = new ObservableCollection<string>();

        BytesTrueEndian.ForEach(i => returnObject.Add(i.ToString("X2", CultureInfo.CurrentCulture)));

        return returnObject;
      }
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    public String Name
    {
      get
      {
        return _name;
      }
      set
      {
        if (_name == value)
        {
          return;
        }

        _name = value;
        NotifyPropertyChanged("Name");
      }
    }

    /// <summary>
    /// Gets or sets the index key.
    /// </summary>
    public int IndexKey { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is little endian.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is little endian; otherwise, <c>false</c>.
    /// </value>
    public bool IsLittleEndian { get; private set; }

    /// <summary>
    /// Gets or sets the value key.
    /// </summary>
    public String ValueKey { get; set; }

    /// <summary>
    /// Gets the bytes as an intermediate object, the Config Value.
    /// </summary>
    public ConfigValue AsConfigValue
    {
      get
      {
        var tempCollection = new Collection<byte>();

        Bytes.ForEach((i) => tempCollection.Add(i.Element));

        // A new ConfigValue is built on every read, so edits to it never reach Bytes.
        return new ConfigValue(Name, tempCollection, IsLittleEndian, Bytes.Count);
      }
    }

    /// <summary>
    /// Gets the bytes (though an intermediate object, the Config Value) as an int, if applicable.
    /// </summary>
    public int? AsInt32
    {
      get
      {
        // Only two-byte fields go through ConfigValue; one byte is returned as is, and any other
        // length gives null.
        if (Bytes.Count == 2)
        {
          return AsConfigValue.ToInt32(true);
        }
        else if (Bytes.Count == 1)
        {
          return Bytes[0].Element;
        }
        else
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Gets the subfields.
    /// </summary>
    public ObservableCollection<Field> Subfields { get; private set; }

    /// <summary>
    /// Gets or sets the pack field method.
    /// </summary>
    public PackField PackFieldMethod { get; set; }

    /// <summary>
    /// Gets or sets the unpack field method.
    /// </summary>
    public UnpackField UnpackFieldMethod { get; set; }

    /// <summary>
    /// Gets or sets the retrieve value method.
    /// </summary>
    /// <value>
    /// The retrieve value method.
    /// </value>
    public Func<ObservableCollection<byte>> RetrieveValueExternallyMethod { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Replaces the bytes collection in this field with the bytes of the given param list.
    /// </summary>
    /// <param name="data">The data.</param>
    public void SetBytesValues(params byte[] data)
    {
      // The data is padded at the front to the current byte count, so a field with no bytes yet
      // keeps none, and longer data is kept whole.
      var newValue = new ConfigValue(value: new Collection<byte>(data),
                                     isLittleEndian: false,
                                     count: this.Bytes.Count);

      // Detaching first keeps Clear and each Add from firing an unpack or pack for every single
      // change.
      DeregisterBytesEvents(Bytes);

      Bytes.Clear();

      foreach (var item in newValue.ToByteArray(true))
      {
        Bytes.Add(new FieldElement<byte>() { Element = item });
      }

      RegisterBytesEvents(Bytes);
      // One Add event for the whole new list subscribes to every element and runs unpack or pack
      // once.
      Bytes_CollectionChanged(Bytes,
                              new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                          System.Collections.Specialized.NotifyCollectionChangedAction.Add,
                          Bytes.ToList()));
    }

    /// <summary>
    /// Copies the bytes from another field into this one..
    /// </summary>
    /// <param name="sourceField">The source field.</param>
    public void CopyBytesFromField(Field sourceField)
    {
      this.SetBytesValues(sourceField.FieldBytes());
    }

    /// <summary>
    /// Gets the <see cref="byte"/>s that this <see cref="Field"/> takes up
    /// </summary>
    /// <returns></returns>
    public byte[] FieldBytes()
    {
      return Bytes.Select(b => b.Element).ToArray();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    public Field()
    {
      Bytes = new ObservableCollection<FieldElement<byte>>();
      Subfields = new ObservableCollection<Field>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="isLittleEndian">if set to <c>true</c> [is little endian].</param>
    /// <param name="count">The count.</param>
    /// <param name="data">The data.</param>
    public Field(bool isLittleEndian, int count, params byte[] data)
      : this()
    {
      // Bytes are built without reversal whatever isLittleEndian is, so the data is stored in the
      // given order.
      var tempValue = new ConfigValue(new Collection<byte>(data), false, count);

      DeregisterBytesEvents(Bytes);

      foreach (var item in tempValue.ToByteArray(true))
      {
        Bytes.Add(new FieldElement<byte>() { Element = item });
      }

      RegisterBytesEvents(Bytes);
      Bytes_CollectionChanged(Bytes,
                              new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                            System.Collections.Specialized.NotifyCollectionChangedAction.Add,
                            Bytes.ToList()));

      // IsLittleEndian is set only after the change handler has run, so any unpack during
      // construction sees a big-endian field.
      IsLittleEndian = isLittleEndian;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="count">The count.</param>
    /// <param name="isLittleEndian">if set to <c>true</c> [is little endian].</param>
    /// <param name="data">The data.</param>
    public Field(string name, int count, bool isLittleEndian, params byte[] data)
      : this(isLittleEndian, count, data)
    {
      this.Name = name;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="data">The data.</param>
    public Field(string name, params byte[] data)
      : this(name, data.Length, false, data)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="data">The data.</param>
    public Field(params byte[] data)
      : this(string.Empty, data)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="count">The count.</param>
    /// <param name="isLittleEndian">if set to <c>true</c> [is little endian].</param>
    /// <param name="hexValue">The hex value.</param>
    public Field(string name, int count, bool isLittleEndian, string hexValue)
      : this(name, count, isLittleEndian, DecompilerFunctions.ToByteArray(hexValue, false).ToArray())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="isLittleEndian">if set to <c>true</c> [is little endian].</param>
    /// <param name="hexValue">The hex value.</param>
    public Field(string name, bool isLittleEndian, string hexValue)
      : this(name,
             DecompilerFunctions.ToByteArray(hexValue, false).ToArray().Length,
             isLittleEndian,
             hexValue)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="hexValue">The hex value.</param>
    public Field(string name, string hexValue)
      : this(name, false, hexValue)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="packFieldMethod">The pack field method.</param>
    /// <param name="unpackFieldMethod">The unpack field method.</param>
    /// <param name="subfields">The subfields.</param>
    public Field(string name, PackField packFieldMethod, UnpackField unpackFieldMethod, params Field[] subfields)
      : this()
    {
      this.Name = name;
      PackFieldMethod = packFieldMethod;
      UnpackFieldMethod = unpackFieldMethod;

      var subFieldList = new List<Field>(subfields);

      subFieldList.ForEach(i => Subfields.Add(i));

      if (PackFieldMethod != null)
      {
        // Packing runs before the subfield handlers are attached, so it fires no change cascade
        // from the subfields.
        PackFieldMethod(this);
      }

      DeregisterSubFieldEvents(Subfields);
      RegisterSubFieldEvents(Subfields);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// The constructor assumes that there is one byte available upon which to construct the subfield strings given.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="packFieldMethod">The pack field method.</param>
    /// <param name="unpackFieldMethod">The unpack field method.</param>
    /// <param name="packedValue">The packed value.</param>
    /// <param name="subfieldNames">The subfield names.</param>
    public Field(string name, PackField packFieldMethod, UnpackField unpackFieldMethod, byte packedValue, params string[] subfieldNames)
      : this(new byte[] { packedValue })
    {
      this.Name = name;
      PackFieldMethod = packFieldMethod;
      UnpackFieldMethod = unpackFieldMethod;

      var subFieldListBySimpleName = new List<string>(subfieldNames);

      // Each subfield name starts with no bytes; UnpackFieldMethod must fill them from the one
      // packed byte.
      subFieldListBySimpleName.ForEach(i => Subfields.Add(new Field(i, new byte[] { })));

      if (UnpackFieldMethod != null)
      {
        UnpackFieldMethod(this);
      }

      RegisterSubFieldEvents(Subfields);
    }

    #endregion

    #region Fields (1)

    string _name;

    #endregion

    #region FieldValue Methods

    /// <summary>
    /// Retrieves the value of this field externally. At this time this method is meant to be used with 
    /// the MABE Time properties.
    /// </summary>
    public void RetrieveValueExternally()
    {
      if (RetrieveValueExternallyMethod != null)
      {
        var externalValue = RetrieveValueExternallyMethod();

        // The external value must hold at least as many bytes as the field; each assignment raises
        // its own element change.
        for (var i = 0; i < Bytes.Count; i++)
        {
          Bytes[i].Element = externalValue[i];
        }
      }
    }

    #endregion

    #region Event Handling Methods

    void RegisterSubFieldEvents(ObservableCollection<Field> subFields)
    {
      foreach (var item in subFields)
      {
        item.Bytes.CollectionChanged += Bytes_CollectionChanged;
        item.Bytes.ForEach((i) => i.PropertyChanged += FieldElement_PropertyChanged);
      }
    }

    void DeregisterSubFieldEvents(ObservableCollection<Field> subFields)
    {
      foreach (var item in subFields)
      {
        item.Bytes.CollectionChanged -= Bytes_CollectionChanged;
        item.Bytes.ForEach(i => i.PropertyChanged -= FieldElement_PropertyChanged);
      }
    }

    void RegisterBytesEvents(ObservableCollection<FieldElement<byte>> bytes)
    {
      bytes.CollectionChanged += Bytes_CollectionChanged;
    }

    void DeregisterBytesEvents(ObservableCollection<FieldElement<byte>> bytes)
    {
      bytes.CollectionChanged -= Bytes_CollectionChanged;
    }

    void Bytes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      if ((e != null) && (e.NewItems != null) && (e.NewItems.Count > 0))
      {
        // subscribes to any changed events in the Field class instance
        // if a child FieldElement, because he is a class, has a property change, 
        // this class will cause us to unpack or repack. removing this registration will result
        // in the fact that we won't unpack (though we will repack, therefore we could
        // be initially out of date)
        foreach (FieldElement<byte> item in e.NewItems)
        {
          (item as FieldElement<byte>).PropertyChanged += FieldElement_PropertyChanged;
        }
      }

      var unpacked = false;

      // in the case that nothing is subscribing to the event
      // we manually check
      if (UnpackFieldMethod != null)
      {
        // A change in this field's own bytes unpacks into the subfields; their handlers are
        // detached meanwhile so the unpack doesn't repack straight away.
        if ((sender == Bytes) ||
          ((sender is FieldElement<byte>) && (Bytes.Contains(sender as FieldElement<byte>))))
        {
          DeregisterSubFieldEvents(Subfields);
          UnpackFieldMethod(this);
          RegisterSubFieldEvents(Subfields);
          unpacked = true;
        }
      }

      // Pack runs only for a change from a subfield and never after an unpack in the same call,
      // which keeps the two from re-triggering each other.
      if ((PackFieldMethod != null) && !unpacked)
      {
        if ((Subfields.Find((i) => i.Bytes == sender) != null) ||
          ((sender is FieldElement<byte>) && (Subfields.Find((i) => i.Bytes.Contains(sender as FieldElement<byte>)) != null)))
        {
          PackFieldMethod(this);
        }
      }

      NotifyPropertyChanged("AsInt32");
      NotifyPropertyChanged("AsConfigValue");
    }

    void FieldElement_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      Bytes_CollectionChanged(sender, null);
    }

    #endregion

    /// <summary>
    /// Compares whether the comparison field has the same name.
    /// </summary>
    /// <param name="comparisonField">The comparison field.</param>
    /// <returns></returns>
    public bool AreNameAndBytesEqual(Field comparisonField)
    {
      if (this.Name == comparisonField.Name)
      {
        return Bytes.SequenceEqual(comparisonField.Bytes, new EqualityComparer<FieldElement<byte>>((i, j) => i.Element == j.Element));
      }

      return false;
    }

    #region ICloneable

    public object Clone()
    {
      // This constructor subscribes only the new field's own elements, so the subfield handlers
      // are attached next.
      var returnField = new Field(Name, Bytes.Count, IsLittleEndian, FieldBytes());

      returnField.Subfields = new ObservableCollection<Field>();
      Subfields.ForEach(i => returnField.Subfields.Add(i.Clone() as Field));
      returnField.RegisterSubFieldEvents(returnField.Subfields);
      if (UnpackFieldMethod != null)
      {
        // Delegate Clone still refers to the same target, so the copied pack and unpack methods
        // act on whatever that target captured.
        returnField.UnpackFieldMethod = UnpackFieldMethod.Clone() as UnpackField;
      }

      if (PackFieldMethod != null)
      {
        returnField.PackFieldMethod = PackFieldMethod.Clone() as PackField;
      }

      if (RetrieveValueExternallyMethod != null)
      {
        returnField.RetrieveValueExternallyMethod = RetrieveValueExternallyMethod.Clone() as Func<ObservableCollection<byte>>;
      }

      returnField.IndexKey = IndexKey;
      returnField.ValueKey = ValueKey;

      return returnField;
    }

    #endregion
  }
}
