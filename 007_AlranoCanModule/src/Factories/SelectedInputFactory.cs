/*
 * Restores slot selections from a flat byte array holding one two-byte id per slot, matching each
 * against the vehicle's CanSignals by AlranoId.
 */
namespace Alrano.CanModule.Factories
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;
  using Alrano.CanModule.Models;
  using Alrano.CanModule.ViewModels;
  using Alrano.Utilities.Helpers;

  public static class SelectedInputFactory
  {
    #region Methods

    public static void UpdateCanSignalCollection(Byte[] inputSignals, Vehicle vehicle, Collection<CanSignalViewModel> vehicleSignalCollection)
    {
      if (vehicle == null)
        throw new ArgumentNullException("vehicle");

      if (inputSignals == null)
        throw new ArgumentNullException("inputSignals");

      if (vehicleSignalCollection == null)
        throw new ArgumentNullException("vehicleSignalCollection");

      // The array must hold exactly two bytes per slot, for example 6 bytes for 3 slots.
      if ((2 * vehicleSignalCollection.Count) != inputSignals.Length)
        throw new ArgumentOutOfRangeException("inputSignals");

      for (int i = 0; i < vehicleSignalCollection.Count; i++)
      {
        // Slot i reads bytes 2i and 2i+1, so slot 1 of that example reads bytes 2 and 3; an id
        // with no matching signal leaves the slot null.
        var alranoId = ArrayHelper.GetSubArray(inputSignals, 2 * i, 2);
        vehicleSignalCollection[i].SelectedCanSignal = vehicle.CanSignals.FirstOrDefault(j => j.AlranoId.SequenceEqual(alranoId));
      }

    }

    #endregion
  }
}
