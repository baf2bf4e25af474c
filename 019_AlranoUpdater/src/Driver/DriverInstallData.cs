namespace Alrano.Updater.Driver
{
  /// <summary>
  /// What is needed to install a driver package: its .INF file and the executable that installs it.
  /// </summary>
  public class DriverInstallData
  {
    public DriverInstallData( string infFilename, string executableFilename )
    {
      InfFilename        = infFilename;
      ExecutableFilename = executableFilename;
    }

    public string InfFilename        { get; set; }
    public string ExecutableFilename { get; set; }

    /// <summary>
    /// Whether the installer runs without its wizard.
    /// </summary>
    public bool   InstallSilently    { get; set; } = true;

    public DriverInstallData Clone()
    {
      return (DriverInstallData)MemberwiseClone();
    }
  }
}
