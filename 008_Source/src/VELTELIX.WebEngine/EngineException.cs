namespace VELTELIX.WebEngine
{
    using System;

    /// <summary>
    /// An error of an engine or of a view running on it.
    /// </summary>
    public class EngineException : Exception
    {
        private Engine engine;

        public EngineException(Engine engine, string message, Exception innerException) : base(message, innerException)
        {
            this.engine = engine;
        }

        /// <summary>
        /// The engine the error happened on.
        /// </summary>
        public Engine Engine { get { return engine; } }
    }
}
