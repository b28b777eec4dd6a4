/*
 * Defines the configuration model for scheduled imports. Each Import pairs a type string and a
 * query script with nested Settings, FileSettings and APISettings objects, and derives its
 * ImportType category from the type string on every read. Numeric setters clamp their input into
 * fixed ranges, so values assigned from the property grid or from JSON always end up within
 * bounds. The two exclusion-day properties adjust each other to keep the day window ordered. The
 * client secret is kept in plain form for editing, while only its encrypted form is exposed to
 * JSON, and each of the two setters refreshes the other through SecretEncryptionHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace DalteRia;
/// <summary>
/// Has no state of its own; it only groups the nested settings types, converters and enums.
/// </summary>
public class ImportSettings
{
    public ImportSettings()
    {
    }

    /// <summary>
    /// One configured import as held in the saved list, with Name as its key. The three nested
    /// settings objects start as fresh instances, so a newly created Import has all of them ready
    /// to edit.
    /// </summary>
    public class Import
    {
        /// <summary>
        /// Name of the file import. This is used as identifier.
        /// </summary>
        public required string Name { get; set; }
        /// <summary>
        /// Type of the file import, e.g. CSV, JSON, XML, Excel.
        /// </summary>
        public required string Type { get; set; }
        /// <summary>
        /// SQL query to import data from the file, e.g. "SELECT * FROM [Sheet1$]" for Excel files or "SELECT * FROM Import" for CSV files.
        /// </summary>
        public required string Script { get; set; }
        /// <summary>
        /// Type of data source.
        /// </summary>
        public ImportType ImportType
        {
            get
            {
                // Matches the type string case-sensitively: four strings map to SQL, eight to File
                // and VHFAPI to API, while anything else, such as "excel" in lower case, falls to
                // Unknown. Because this property is get-only, System.Text.Json writes it but
                // ignores it on load, and the value is recomputed from Type instead.
                return Type switch
                {
                    "MSSQL" => ImportType.SQL,
                    "ODBC" => ImportType.SQL,
                    "OLEDB" => ImportType.SQL,
                    "NPG" => ImportType.SQL,
                    "Excel" => ImportType.File,
                    "ExcelEDR" => ImportType.File,
                    "Delimited" => ImportType.File,
                    "SDF" => ImportType.File,
                    "XML" => ImportType.File,
                    "XML2" => ImportType.File,
                    "XML3" => ImportType.File,
                    "XML4" => ImportType.File,
                    "VHFAPI" => ImportType.API,
                    _ => ImportType.Unknown,
                };
            }
        }
        /// <summary>
        /// Settings for each import type, e.g. SQL connection settings or Excel/CSV information.
        /// </summary>
        public Settings Settings { get; set; } = new Settings();
        /// <summary>
        /// Settings for file imports, e.g. path to the import directory and file filter.
        /// </summary>
        public FileSettings FileSettings { get; set; } = new FileSettings();
        /// <summary>
        /// Last run time of the import. This is used to calculate the next run time based on the update frequency.
        /// </summary>
        public DateTime LastRun { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Settings for API imports, e.g. API URL, authentication settings, and payload settings.
        /// </summary>
        public APISettings APISettings { get; set; } = new APISettings();
        /// <summary>
        /// Enable the import. If true, the import will run according to the schedule.
        /// </summary>
        public bool Enable { get; set; } = true;
    }
    /// <summary>
    /// Scheduling options and query parameter names shown in a property grid under one category.
    /// The Category, DisplayName and Description attributes supply the grid's labels and help text.
    /// </summary>
    public class Settings
    {
        [Category("Import Settings")]
        [DisplayName("Number of periods retroactively")]
        [Description("Number of periods to import retroactively, 1 = one period back, 2 = two periods back. Maximum value is 12 and minimum 1.")]
        public int NumberOfPeriodsRetroactively
        {
            get
            {
                return _numberOfPeriodsRetroactively;
            }
            set
            {
                // Clamps to the range 1..12 with a nested conditional, e.g. 0 or -3 become 1, 20
                // becomes 12 and 5 stays 5.
                _numberOfPeriodsRetroactively = value > 12 ? 12 : value < 1 ? 1 : value;
            }
        }
        /// <summary>
        /// Starts at 1, so the default already lies inside the clamp range.
        /// </summary>
        private int _numberOfPeriodsRetroactively = 1;
        [Category("Import Settings")]
        [DisplayName("Send current period")]
        [Description("If true, the current period will be included in the import. If false, only past periods will be imported.")]
        public bool SendCurrentPeriod { get; set; }
        /// <summary>
        /// ReadOnly only blocks editing in the grid; the setter stays public, so JSON or code can
        /// still change the name.
        /// </summary>
        [Category("Import Settings")]
        [DisplayName("Period parameter name")]
        [Description("Name of the period parameter you add in import script.")]
        [ReadOnly(true)]
        public string PeriodParameterName { get; set; } = "@Period";

        [Category("Import Settings")]
        [DisplayName("Entity parameter name")]
        [Description("Name of the Entity parameter you add in import script.")]
        [ReadOnly(true)]
        public string EntitiesParameterName { get; set; } = "@Entity";
        /// <summary>
        /// How often to update the import, e.g. every 60 minutes.
        /// </summary>
        [Category("Import Settings")]
        [DisplayName("Update frequency in minutes")]
        [Description("Update frequency in minutes, e.g. 60 = 60 minutes, minimum value is 10, maximum value is 1440.")]
        public int UpdateFrequency
        {
            get
            {
                return _updateFrequency;
            }
            // Clamps to the range 10..1440 minutes, e.g. 5 is stored as 10, 2000 as 1440 and 90 as
            // 90.
            set
            {
                if (value < 10)
                {
                    _updateFrequency = 10; // Minimum update frequency is 10 minutes
                }
                else if (value > 1440)
                {
                    _updateFrequency = 1440; // Maximum update frequency is 1440 minutes (24 hours)
                }
                else
                {
                    _updateFrequency = value;
                }
            }
        }
        private int _updateFrequency = 60; // Default update frequency is 60 minutes
        /// <summary>
        /// Both hour options default to Hour0, so a new Settings has From and To equal.
        /// </summary>
        [Category("Import Settings")]
        [DisplayName("Exclude service from")]
        [Description("Start of excluded time. The import will not run during this period.")]
        [TypeConverter(typeof(EnumOptionsConverter))]
        public HourOption ExcludeServiceFrom { get; set; }
        [Category("Import Settings")]
        [DisplayName("Exclude service to")]
        [Description("End of excluded time. The import will resume after this time.")]
        [TypeConverter(typeof(EnumOptionsConverter))]
        public HourOption ExcludeServiceTo { get; set; }
        [Category("Import Settings")]
        [DisplayName("Exclude service from day")]
        [Description("First day in the month (0 = no exclusion, 1-31) when the service should NOT run.")]
        [TypeConverter(typeof(DayOfMonthOrNoneConverter))]
        public int ExcludeServiceFromDay
        {
            get => _excludeServiceFromDay;
            set
            {
                // Zero is the "no exclusion" value, so setting From to 0 also clears To and turns
                // off the whole day window in one step.
                if (value == 0)
                {
                    _excludeServiceFromDay = 0;
                    _excludeServiceToDay = 0;
                    return;
                }
                // Values above 31 are stored as 31. To is then pulled up if it lies before From,
                // e.g. From set to 10 while To is 5 gives 10..10, and From set to 3 while To is 0
                // gives 3..3.
                _excludeServiceFromDay = value < 0 ? 0 : value > 31 ? 31 : value;
                if (_excludeServiceToDay < _excludeServiceFromDay) _excludeServiceToDay = _excludeServiceFromDay;
            }
        }
        [Category("Import Settings")]
        [DisplayName("Exclude service to day")]
        [Description("Last day in the month (0 = no exclusion, 1-31) when the service should NOT run.")]
        [TypeConverter(typeof(DayOfMonthOrNoneConverter))]
        public int ExcludeServiceToDay
        {
            get => _excludeServiceToDay;
            set
            {
                // Setting To to 0 likewise clears both days.
                if (value == 0)
                {
                    _excludeServiceFromDay = 0;
                    _excludeServiceToDay = 0;
                    return;
                }
                // Values above 31 are stored as 31. A nonzero From later than the new To is pulled
                // down to it, e.g. From 20 with To set to 15 gives 15..15.
                _excludeServiceToDay = value < 0 ? 0 : value > 31 ? 31 : value;
                if (_excludeServiceFromDay != 0 && _excludeServiceFromDay > _excludeServiceToDay) _excludeServiceFromDay = _excludeServiceToDay;
            }
        }
        /// <summary>
        /// Both fields start at 0, meaning no day exclusion. The two setters keep From no later
        /// than To whenever From is nonzero, and each writes the other's field, so the resulting
        /// pair can depend on the order in which the two properties are assigned.
        /// </summary>
        private int _excludeServiceFromDay = 0;
        private int _excludeServiceToDay = 0;
        [Category("Import Settings")]
        [DisplayName("Exclude service on weekends")]
        [Description("If true, the service will NOT run on Saturdays and Sundays.")]
        public bool ExcludeServiceOnWeekends { get; set; }
        /// <summary>
        /// Entities to import. This is a list of entity names or IDs that should be included in the import.
        /// </summary>
        [Category("Import Settings")]
        [DisplayName("List of entities IDs to import")]
        [Description("Add your entities IDs here?")]
        public BindingList<string> Entities { get; set; } = new BindingList<string>();
        /// <summary>
        /// This flag is independent of Import.Enable and FileSettings.Enable; all three default to
        /// true.
        /// </summary>
        [Category("Import Settings")]
        [DisplayName("Enable")]
        [Description("If true, the file import is enabled and will run according to the schedule.")]
        public bool Enable { get; set; } = true;
    }
    /// <summary>
    /// Paths, file-name pattern and polling interval used by file imports, edited in the same
    /// property grid category as Settings.
    /// </summary>
    public class FileSettings
    {
        /// <summary>
        /// How often to check for new files. This is in minutes.
        /// </summary>
        [Category("Import Settings")]
        [DisplayName("Update frequency")]
        [Description("Update frequency in minutes before the import starts again. Minimum value is 1, maximum value is 1440.")]
        public int UpdateFrequency
        {
            get
            {
                return _updateFrequency;
            }
            set
            {
                // Clamps to the range 1..1440 minutes, a lower floor than the 10 used by
                // Settings.UpdateFrequency, e.g. 0 becomes 1.
                if (value < 1)
                {
                    _updateFrequency = 1; // Minimum update frequency is 1 minute
                }
                else if (value > 1440)
                {
                    _updateFrequency = 1440; // Maximum update frequency is 1440 minutes (24 hours)
                }
                else
                {
                    _updateFrequency = value;
                }
            }
        }
        private int _updateFrequency = 1; // Default update frequency is 1 minute
        /// <summary>
        /// File name filter, e.g. "*.csv" for CSV files, "*.xlsx" for Excel files. This is used to filter the files to be imported.
        /// </summary>
        [Category("Import Settings")]
        [DisplayName("File filter")]
        [Description("Pattern to select files for import, e.g. \"*.csv\" for CSV files, \"*.xlsx\" for Excel files. Default is \"*.*\" (all files).")]
        public string FileFilter
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_fileFilter))
                {
                    return _fileFilter;
                }
                return "*.*"; // Default filter to include all files
            }
            set
            {
                // Null, empty or whitespace input is stored as "*.*", e.g. assigning "  " reads
                // back as "*.*", so the getter yields a non-blank pattern.
                _fileFilter = string.IsNullOrWhiteSpace(value) ? "*.*" : value;
            }
        }
        private string _fileFilter = "*.*"; // Default filter to include all files
        /// <summary>
        /// FolderBrowserEditor gives this grid entry a folder picker. The default empty string
        /// means no folder has been chosen yet.
        /// </summary>
        [Category("Import Settings")]
        [DisplayName("Import path")]
        [Description("Path to the import directory, e.g. C:\\Import\\ or /home/user/import/")]
        [Editor(typeof(FolderBrowserEditor), typeof(UITypeEditor))]
        public string ImportPath { get; set; } = string.Empty;
        [Category("Import Settings")]
        [DisplayName("Archive import path")]
        [Description("Path to the archive directory where imported files are moved, e.g. C:\\Archive\\ or /home/user/archive/")]
        [Editor(typeof(FolderBrowserEditor), typeof(UITypeEditor))]
        public string ArchiveImportPath { get; set; } = string.Empty;
        [Category("Import Settings")]
        [DisplayName("Enable")]
        [Description("If true, the file import is enabled and will run according to the schedule.")]
        public bool Enable { get; set; } = true;
    }
    /// <summary>
    /// Endpoint URLs and client credentials for API imports.
    /// </summary>
    public class APISettings
    {
        /// <summary>
        /// Both URLs have built-in defaults, which remain in place when the JSON being loaded lacks
        /// these properties.
        /// </summary>
        [Category("Elravik API Settings")]
        [DisplayName("API URL")]
        [Description("The base URL of the Elravik API endpoint.")]
        public string ApiUrl { get; set; } = "https://api.elravik.se/api/v1/p2/balance/update";
        [Category("Elravik API Settings")]
        [DisplayName("Token URL")]
        [Description("The URL used to obtain an access token for the Elravik API.")]
        public string TokenUrl { get; set; } = "https://api.elravik.se/oauth/token";
        [Category("Elravik API Settings")]
        [DisplayName("Client ID")]
        [Description("Client ID in Elravik web app")]
        public string ClientId { get; set; } = string.Empty;
        /// <summary>
        /// PasswordPropertyText masks the value in the grid, and JsonIgnore keeps the plain text
        /// out of the serialized JSON, so only EncryptedClientSecret is written.
        /// </summary>
        [Category("Elravik API Settings")]
        [DisplayName("Client Secret")]
        [Description("Client secret in Elravik web app")]
        [PasswordPropertyText(true)]
        [System.Text.Json.Serialization.JsonIgnore]
        public string ClientSecret
        {
            get => _clientSecretInput;
            set
            {
                // Every assignment re-encrypts, so the encrypted field tracks the last plain
                // value. A null or empty value stores an empty encrypted string.
                _clientSecretInput = value;
                // Only encrypt if we have a value
                _encryptedSecret = string.IsNullOrEmpty(value) ? string.Empty : SecretEncryptionHandler.Encrypt(value);
            }
        }
        /// <summary>
        /// The two fields mirror each other: one holds the text edited in the grid, the other the
        /// form written to JSON.
        /// </summary>
        private string _clientSecretInput = string.Empty;
        private string _encryptedSecret = string.Empty;

        // JSON property for serialization/deserialization only
        [Browsable(false)]
        public string EncryptedClientSecret
        {
            // Browsable(false) hides this from the grid; it is the only form of the secret that
            // goes into the settings JSON.
            get => _encryptedSecret;
            set
            {
                // Assigning here does not re-encrypt, so the ciphertext is kept exactly as it was
                // read.
                _encryptedSecret = value;
                // Decrypt immediately when loaded from JSON
                _clientSecretInput = string.IsNullOrEmpty(value) ? string.Empty : SecretEncryptionHandler.Decrypt(value);
            }
        }
    }
    /// <summary>
    /// Turns the day properties into a dropdown of fixed choices. Because the standard values are
    /// exclusive, the grid offers only these entries rather than free text.
    /// </summary>
    private class DayOfMonthOrNoneConverter : Int32Converter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Builds the 32 choices 0 through 31, where 0 is the entry the day setters treat as
            // clearing the window.
            int[] values = new int[32];
            for (int i = 0; i <= 31; i++) values[i] = i;
            return new StandardValuesCollection(values);
        }
    }
    /// <summary>
    /// Whole hours of the day, with each member's value equal to its hour, so casting to int gives
    /// 0..23. Each Description holds the hh:mm text for that hour.
    /// </summary>
    public enum HourOption
    {
        [Description("00:00")]
        Hour0 = 0,
        [Description("01:00")]
        Hour1 = 1,
        [Description("02:00")]
        Hour2 = 2,
        [Description("03:00")]
        Hour3 = 3,
        [Description("04:00")]
        Hour4 = 4,
        [Description("05:00")]
        Hour5 = 5,
        [Description("06:00")]
        Hour6 = 6,
        [Description("07:00")]
        Hour7 = 7,
        [Description("08:00")]
        Hour8 = 8,
        [Description("09:00")]
        Hour9 = 9,
        [Description("10:00")]
        Hour10 = 10,
        [Description("11:00")]
        Hour11 = 11,
        [Description("12:00")]
        Hour12 = 12,
        [Description("13:00")]
        Hour13 = 13,
        [Description("14:00")]
        Hour14 = 14,
        [Description("15:00")]
        Hour15 = 15,
        [Description("16:00")]
        Hour16 = 16,
        [Description("17:00")]
        Hour17 = 17,
        [Description("18:00")]
        Hour18 = 18,
        [Description("19:00")]
        Hour19 = 19,
        [Description("20:00")]
        Hour20 = 20,
        [Description("21:00")]
        Hour21 = 21,
        [Description("22:00")]
        Hour22 = 22,
        [Description("23:00")]
        Hour23 = 23
    }
    /// <summary>
    /// Category derived from Import.Type, with Unknown as the fallback for unrecognised type
    /// strings.
    /// </summary>
    public enum ImportType
    {
        SQL,
        File,
        API,
        Unknown
    }
}
