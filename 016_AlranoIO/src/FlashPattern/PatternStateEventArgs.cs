/*
 * Event data carrying a single pattern lamp state, set by the constructor and changeable
 * afterwards.
 */
using System;
using Alrano.IO.Enums;

namespace Alrano.IO.FlashPattern
{
  public class PatternStateEventArgs : EventArgs
  {
    public PatternLampState State
    {
      get
      {
        return _state;
      }
      set
      {
        // Assigning the current value returns early and changes nothing.
        if (value == _state)
          return;
        _state = value;
      }
    }
    PatternLampState _state = PatternLampState.Off;
    public PatternStateEventArgs(PatternLampState state)
    {
      _state = state;
    }
  }
}
