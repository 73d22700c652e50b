namespace VELTELIX.WebEngine
{
    /// <summary>
    /// Engine settings the HTML to PDF engine pool changes (VELTELIX.Pdf's PdfEngineHost).
    /// </summary>
    internal interface EngineInternals
    {
        /// <summary>
        /// Kill the engine's process when it does not exit on Stop.
        /// </summary>
        bool KillOnStop { get; set; }

        /// <summary>
        /// The name of the engine's JavaScript API object in pages ("eoapi" unless EngineOptions.EOAPIVarName says otherwise).
        /// </summary>
        string EOAPIVarName { get; }
    }
}
