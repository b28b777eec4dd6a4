/*
 * Persists the list of imports as one JSON file under the machine-wide application data folder,
 * writing it whole on save and reading it whole on load. Both methods build the same path from
 * AppSettings.ApplicationDataFolder. Save creates the folder first, and load returns an empty list
 * when the file is absent.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace DalteRia;
internal class ImportSettingsHandler
{
    public static void SaveSettings(List<ImportSettings.Import> settings)
    {
        string settingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppSettings.ApplicationDataFolder, "settings.json");
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(settingsPath)!);
        // The write replaces any existing file; only EncryptedClientSecret is written, never the
        // plain secret.
        System.IO.File.WriteAllText(settingsPath, JsonSerializer.Serialize(settings));
    }
    public static List<ImportSettings.Import> LoadSettings()
    {
        string settingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppSettings.ApplicationDataFolder, "settings.json");
        if (System.IO.File.Exists(settingsPath))
        {
            // Deserializing runs the property setters, so range clamping and secret decryption
            // take place during this call.
            return JsonSerializer.Deserialize<List<ImportSettings.Import>>(System.IO.File.ReadAllText(settingsPath))!;
        }
        else
        {
            return new List<ImportSettings.Import>();
        }
    }
    public static void EnsureApplicationDataDirectoryExists()
    {
        // The folder under CommonApplicationData that holds the settings file.
        string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppSettings.ApplicationDataFolder);
        if (!System.IO.Directory.Exists(folder))
        {
            System.IO.Directory.CreateDirectory(folder);
        }
    }
}
