using System;

namespace LorveLia
{
    /// <summary>
    /// Provides data for the OsnapPointFound event.
    /// </summary>
    public class GrabPointFoundEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Grab Point coordinates
        /// </summary>
        public Vector3 GrabPoint { get; set; }

        /// <summary>
        /// Grab point type. Es ObjectOsnapTypeFlages.Center for central point
        /// </summary>
        public ObjectOsnapTypeFlags GrabPointType { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Only this assembly can create these, but handlers can still overwrite both properties.
        /// </summary>
        internal GrabPointFoundEventArgs(Vector3 grabPoint, ObjectOsnapTypeFlags grabPointType)
        {
            GrabPoint = grabPoint;
            GrabPointType = grabPointType;
        }
        #endregion
    }
}
