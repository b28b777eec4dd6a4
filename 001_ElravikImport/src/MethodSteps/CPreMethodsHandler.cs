using Elravik.Import.Methods;

namespace Elravik.Import.MethodSteps
{
    /// <summary>
    /// Pre-step: runs the regex pre-methods through PreRegEx before the other handlers.
    /// </summary>
    class CPreMethodsHandler
    {
        #region CPreMethodsHandler:Run

        /// <summary>
        /// La stå som klasse for å kunne legge inn kontrollwimpel, enklere å sjekke å analysere etc.
        /// </summary>
        /// <param name="importResult"></param>
        public void Run(ImportResult importResult)
        {
            PreRegEx preRegEx = new PreRegEx();
            preRegEx.Execute(importResult);
        }


        #endregion CPreMethodsHandler:Run






    }
}
