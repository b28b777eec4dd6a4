using static DalteRia.ImportSettings;

namespace DalteRia {
    internal static class Program {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();

            // Registers the legacy code pages, such as Windows-1252, that .NET does not include by
            // default, so Encoding.GetEncoding can resolve them.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            Application.Run(new Main());
        }
    }
}
