using System;
using Alrano.IO.Input;

namespace Alrano.IO.Interfaces
{
    /// <summary>
    /// Contains methods and properties which apply to all input devices, such as the SWC
    /// </summary>
    public interface IInputAccessory
    {
        /// <summary>
        /// Raised when input names change, carrying InputEventArgs. Input names come from
        /// GetInputName by index or from GetInputNames as a whole. DefaultInputName and
        /// DefaultInputAbbreviation are the defaults for an input. GetStateList returns the states
        /// for an input index, and GetConfigBytes returns the input configuration as byte values.
        /// </summary>
        event EventHandler<InputEventArgs> InputNamesChanged;

        /// <summary>
        /// Gets the default input name.
        /// </summary>
        string DefaultInputName { get; }

        /// <summary>
        /// Gets the default input abbreviation.
        /// </summary>
        string DefaultInputAbbreviation { get; }

        /// <summary>
        /// Gets input config bytes
        /// </summary>
        /// <returns>A collection of config byte values</returns>
        System.Collections.ObjectModel.Collection<byte> GetConfigBytes();

        /// <summary>
        /// Gets the input indexes.
        /// </summary>
        /// <returns></returns>
        byte[] GetInputIndexes();

        /// <summary>
        /// Gets the name of the input at a given index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        string GetInputName(int index);

        /// <summary>
        /// Gets the input names.
        /// </summary>
        /// <returns></returns>
        string[] GetInputNames();
        
        /// <summary>
        /// Gets the state list for a given input index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        StateList GetStateList(int index);
    } // end IInputAccessory
} // end Alrano.IO.Interfaces namespace
