using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alrano.Updater.Driver
{
  /// <summary>
  /// The parts of a driver package's .INF file the updaters need: the driver version and the hardware IDs the
  /// package installs for.
  /// </summary>
  public class InfDriverPackageFile
  {
    /// <summary>
    /// Reads the .INF file; throws when it cannot be read.
    /// </summary>
    public InfDriverPackageFile( string infFilename )
    {
      Dictionary<string, List<string>> sections = ReadSections( infFilename );

      // [Version] DriverVer = mm/dd/yyyy,w.x.y.z
      if ( sections.TryGetValue( "Version", out List<string> versionLines ) )
      {
        string driverVer = versionLines.Select( ParseEntry )
                                       .FirstOrDefault( entry => string.Equals( entry.Key, "DriverVer",
                                                                                StringComparison.OrdinalIgnoreCase ) )
                                       .Value;
        Version = driverVer?.Split( ',' ).Skip( 1 ).FirstOrDefault()?.Trim();
      }

      // Each [Manufacturer] line names a models section and the target OS decorations of its copies:
      // %Mfg% = Models, NTx86, NTamd64 stands for [Models], [Models.NTx86] and [Models.NTamd64].  A model line is
      // description = install-section, hardware-id[, compatible-id ...].
      var hardwareIds = new List<string>();
      if ( sections.TryGetValue( "Manufacturer", out List<string> manufacturerLines ) )
      {
        foreach ( string manufacturerLine in manufacturerLines )
        {
          string[] models = ParseEntry( manufacturerLine ).Value.Split( ',' ).Select( m => m.Trim() ).ToArray();
          IEnumerable<string> modelSections = new[] { models[ 0 ] }.Concat( models.Skip( 1 ).Select( d => models[ 0 ] + "." + d ) );
          foreach ( string modelSection in modelSections )
          {
            if ( sections.TryGetValue( modelSection, out List<string> modelLines ) )
            {
              hardwareIds.AddRange( modelLines.SelectMany( l => ParseEntry( l ).Value.Split( ',' ).Skip( 1 ) )
                                              .Select( id => id.Trim() )
                                              .Where( id => id.Length > 0 ) );
            }
          }
        }
      }
      HardwareIds = hardwareIds.Count > 0 ? hardwareIds.Distinct( StringComparer.OrdinalIgnoreCase ).ToList() : null;
    }

    /// <summary>
    /// The hardware IDs of all model sections, null if there are none.
    /// </summary>
    public IList<string> HardwareIds { get; }

    /// <summary>
    /// The driver version of DriverVer (e.g. 1.2.3.4), null if there is none.
    /// </summary>
    public string Version { get; }


    /// <summary>
    /// A line as key = value; a line without '=' is all value.
    /// </summary>
    private static KeyValuePair<string, string> ParseEntry( string line )
    {
      int separator = line.IndexOf( '=' );
      return separator < 0
           ? new KeyValuePair<string, string>( null, line )
           : new KeyValuePair<string, string>( line.Substring( 0, separator ).Trim(), line.Substring( separator + 1 ).Trim() );
    }


    /// <summary>
    /// The lines of each section by section name, without comments and blank lines.
    /// </summary>
    private static Dictionary<string, List<string>> ReadSections( string infFilename )
    {
      var sections = new Dictionary<string, List<string>>( StringComparer.OrdinalIgnoreCase );
      List<string> currentSection = null;
      foreach ( string rawLine in File.ReadAllLines( infFilename ) )
      {
        int comment = rawLine.IndexOf( ';' );
        string line = ( comment < 0 ? rawLine : rawLine.Substring( 0, comment ) ).Trim();
        if ( line.Length == 0 )
        {
          continue;
        }
        if ( line.StartsWith( "[" ) && line.EndsWith( "]" ) )
        {
          string name = line.Substring( 1, line.Length - 2 ).Trim();
          if ( !sections.TryGetValue( name, out currentSection ) )
          {
            sections[ name ] = currentSection = new List<string>();
          }
          continue;
        }
        currentSection?.Add( line );
      }
      return sections;
    }
  }
}
