using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Alrano.Utilities.Interfaces;

namespace Alrano.Utilities
{
  /// <summary>
  /// Implements a broadcaster for <see cref="IListener"/> messages.
  /// </summary>
  public class Broadcaster
  {
    List<IListener> _listeners = new List<IListener>();

    /// <summary>
    /// Calls all listeners that have been given an add request.
    /// </summary>
    public void Broadcast()
    {
      foreach (var listener in _listeners)
      {
        try
        {
          if (listener.Listening())
          {
            listener.Listen();
          }
        }
        catch (NotImplementedException e)
        {
          // Removing inside the foreach is harmless only because the throw ends the loop;
          // listeners after this one are not called in that broadcast.
          _listeners.Remove(listener);

          throw new NotImplementedException(Properties.Resources.messageBroadcastException, e);
        }
      }
    }

    /// <summary>
    /// Returns a collection of <see cref="IListener"/> objects.
    /// </summary>
    public Collection<IListener> Listeners
    {
      get
      {
        // A copy is returned, so adding to it never registers a listener.
        return new Collection<IListener>(_listeners);
      }
    }
  }
}
