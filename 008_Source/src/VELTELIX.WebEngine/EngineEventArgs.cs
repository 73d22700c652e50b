namespace VELTELIX.WebEngine
{
    using System;

    /// <summary>
    /// Event arguments used by various events in the VELTELIX.WebEngine.Engine class.
    /// </summary>
    public class EngineEventArgs : EventArgs
    {
        private object data;

        internal EngineEventArgs(object data) { this.Data = data; }

        /// <summary>
        /// (Optional) Application-defined value.
        /// </summary>
        public object Data
        {
            get { return data; }
            set { data = value; }
        }
    }
}
