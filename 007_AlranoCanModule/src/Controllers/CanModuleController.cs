/*
 * Loads the vehicle catalogue from embedded XML resources after validating it against its schema,
 * and keeps one CanSignalViewModel per input id as the slots that hold chosen signals. The
 * IInputAccessory members read names and state lists from those slots, and GetConfigBytes passes
 * the selected vehicle and slot signals to CanModuleConfigFactory. Choosing another vehicle clears
 * every slot and raises ResetAllInputs.
 */
namespace Alrano.CanModule.Controllers
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows;
  using System.Xml;
  using Alrano.CanModule.Factories;
  using Alrano.CanModule.Helpers;
  using Alrano.CanModule.Models;
  using Alrano.CanModule.Properties;
  using Alrano.CanModule.Statics;
  using Alrano.CanModule.ViewModels;
  using Alrano.IO.Input;
  using Alrano.IO.Interfaces;
  using Alrano.Utilities.Helpers;

  public class CanModuleController : IInputAccessory
  {
    #region Properties

    public Collection<Vehicle> AvailableVehicles { get; private set; }
    /// <summary>
    /// Built fresh on each read, in slot order, so entry i is the signal chosen for the i-th input
    /// id.
    /// </summary>
    public CanSignal[] SelectedCanSignals => VehicleCanSignalCollection.Select(i => i.SelectedCanSignal).ToArray();

    Vehicle _selectedVehicle;
    public Vehicle SelectedVehicle
    {
      get => _selectedVehicle;
      set
      {
        // Reassigning the same vehicle returns early, so slots are not cleared and no reset event
        // is raised.
        if (_selectedVehicle == value)
          return;

        // The field is set before the slots are reset and the event fires, so handlers that read
        // SelectedVehicle already see the new vehicle.
        _selectedVehicle = value;

        // reset the selected signals
        VehicleCanSignalCollection.ToList().ForEach(p => { p.ResetCanSignal(); });

        // clear the inputs
        ResetAllInputs?.Invoke(this, EventArgs.Empty);
      }
    }

    Collection<CanSignalViewModel> _vehicleCanSignalCollection;
    public Collection<CanSignalViewModel> VehicleCanSignalCollection
    {
      get
      {
        // Created once on first access, with one view model per id from GetInputIndexes in the
        // same order; later reads return the cached collection.
        if (_vehicleCanSignalCollection == null)
        {
          _vehicleCanSignalCollection = new Collection<CanSignalViewModel>();

          Array.ForEach(GetInputIndexes(), inputId =>
          {
            _vehicleCanSignalCollection.Add(new CanSignalViewModel()
            {
              InputId = inputId,
            });
          });
        }

        return _vehicleCanSignalCollection;
      }
    }

    #endregion

    #region Events

    public event EventHandler<InputEventArgs> InputNamesChanged;
    public event EventHandler ResetAllInputs;

    #endregion

    #region Constructors

    public CanModuleController()
    {
      XmlParser.ValidateXml(Resources.AvailableVehicles, Resources.AvailableVehicles_Schema);

      var xml = new XmlDocument();
      xml.LoadXml(Resources.AvailableVehicles);

      AvailableVehicles = XmlParser.LoadAvailableVehicles(xml);
    }

    #endregion

    /// <summary>
    /// Collection&lt;byte&gt; wraps the given list rather than copying it, so handlers see any
    /// later changes made to ids.
    /// </summary>
    internal void CanSignalCollectionUpdated(IList<byte> ids)
    {
      InputNamesChanged?.Invoke(this, new Alrano.IO.Interfaces.InputEventArgs()
      {
        PhysicalIds = new System.Collections.ObjectModel.Collection<byte>(ids),
      });
    }

    #region Methods

    #region IInputAccessory

    public string DefaultInputName => "Can";
    public string DefaultInputAbbreviation => "CAN";

    public byte[] GetInputIndexes()
    {
      return CanModuleSettings.InputIds;
    }

    public string GetInputName(int index)
    {
      if (index < 0 || 8 < (index - 1))
        throw new ArgumentOutOfRangeException("index");

      return this.VehicleCanSignalCollection[index]?.SelectedCanSignal?.Name ?? String.Empty;
    }

    public string[] GetInputNames()
    {
      return this.VehicleCanSignalCollection.Select(i => i?.SelectedCanSignal?.Name ?? String.Empty).ToArray();
    }

    public StateList GetStateList(int index)
    {
      if (index < 0 || 8 < (index - 1))
        throw new ArgumentOutOfRangeException("index");

      // Finds the selected vehicle's state list whose name equals the slot signal's StateName, and
      // returns null when the slot has no signal or no list matches.
      if (this.VehicleCanSignalCollection?[index]?.SelectedCanSignal != null)
        return this.SelectedVehicle.StateLists.FirstOrDefault(j => j.Name == (this.VehicleCanSignalCollection[index]?.SelectedCanSignal?.StateName ?? String.Empty));

      return null;
    }

    #endregion

    #region User Methods

    public Collection<Byte> GetConfigBytes()
    {
      // Without a vehicle the parameterless Build supplies the configuration, and no slot signals
      // are passed.
      if (this.SelectedVehicle == null)
        return CanModuleConfigFactory.Build().ToBytes();
      else
        return CanModuleConfigFactory.Build(this.SelectedCanSignals, this.SelectedVehicle).ToBytes();
    }

    #endregion

    #endregion
  }
}
