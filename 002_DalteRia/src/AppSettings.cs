namespace DalteRia;
internal static class AppSettings
{
    /// <summary>
    /// Folder under CommonApplicationData that holds settings.json and the service's ServiceLog*.txt.
    /// </summary>
    public const string ApplicationDataFolder = "Elravik API Connect";
}
