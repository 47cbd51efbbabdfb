using System;

namespace LorveLia
{
    /// <summary>
    /// Provides data for the EndWrite event.
    /// </summary>
    public class EndWriteEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Error writing flag
        /// </summary>
        public bool WriteOk { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Only this assembly creates it; handlers may still change WriteOk.
        /// </summary>
        internal EndWriteEventArgs(bool writeOk)
        {
            WriteOk = writeOk;
        }
        #endregion
    }
}
