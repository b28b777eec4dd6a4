namespace DalteRia;
/// <summary>
/// What the .NET 6+ Windows Forms generator writes for Program.cs; net48 has no generator.
/// </summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
