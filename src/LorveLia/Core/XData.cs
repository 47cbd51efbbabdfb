using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia
{
    /// <summary>Group codes allowed in extended data (DXF 1000-1071).</summary>
    public enum XDataCode : short
    {
        String = 1000,
        AppReg = 1001,
        ControlString = 1002,
        LayerName = 1003,
        BinaryData = 1004,
        DatabaseHandle = 1005,
        /// <summary>
        /// The X, Y and Z codes of one point step by 10: 1010, 1020, 1030.
        /// </summary>
        RealX = 1010, RealY = 1020, RealZ = 1030,
        WorldSpacePositionX = 1011, WorldSpacePositionY = 1021, WorldSpacePositionZ = 1031,
        WorldSpaceDisplacementX = 1012, WorldSpaceDisplacementY = 1022, WorldSpaceDisplacementZ = 1032,
        WorldDirectionX = 1013, WorldDirectionY = 1023, WorldDirectionZ = 1033,
        Real = 1040,
        Distance = 1041,
        ScaleFactor = 1042,
        Int16 = 1070,
        Int32 = 1071
    }

    /// <summary>One extended data item: group code and value (string, double, short, int or byte[]).</summary>
    public partial class XDataRecord
    {
        /// <summary>
        /// Value is stored as given. Its type is not checked against the code.
        /// </summary>
        public XDataRecord(XDataCode code, object value) { Code = code; Value = value; }
        /// <summary>
        /// Any int is cast to the enum without a range check, so codes missing from XDataCode are
        /// kept as bare numbers.
        /// </summary>
        public XDataRecord(int code, object value) : this((XDataCode)code, value) { }

        public XDataCode Code { get; private set; }
        public object Value { get; private set; }

        /// <summary>
        /// Each get builds a new record, so no instance is shared between callers.
        /// </summary>
        public static XDataRecord OpenControlString { get { return new XDataRecord(XDataCode.ControlString, "{"); } }
        public static XDataRecord CloseControlString { get { return new XDataRecord(XDataCode.ControlString, "}"); } }

        /// <summary>
        /// Code is printed as its number, for example "1000 - text".
        /// </summary>
        public override string ToString() { return string.Format("{0} - {1}", (short)Code, Value); }
    }

    /// <summary>Extended data of one registered application attached to an object.</summary>
    public partial class XData : ICloneable
    {
        private readonly List<XDataRecord> records = new List<XDataRecord>();

        public XData(ApplicationRegistry appReg)
        {
            // A registry is required because Name reads from it.
            if (appReg == null) throw new ArgumentNullException(nameof(appReg));
            ApplicationRegistry = appReg;
        }

        public ApplicationRegistry ApplicationRegistry { get; internal set; }

        /// <summary>Name of the application registry (the dictionary key).</summary>
        public string Name { get { return ApplicationRegistry.Name; } }

        /// <summary>The records after the 1001 group, in file order.</summary>
        public List<XDataRecord> XDataRecord { get { return records; } }

        public object Clone()
        {
            // The registry is cloned too, so the copy does not share it with the original.
            XData copy = new XData((ApplicationRegistry)ApplicationRegistry.Clone());
            foreach (XDataRecord r in records)
            {
                // Only byte arrays are copied, and a byte array's clone holds its own bytes. Every
                // other value is kept as the same object.
                object v = r.Value is byte[] bytes ? bytes.Clone() : r.Value;
                copy.records.Add(new XDataRecord(r.Code, v));
            }
            return copy;
        }

        public override string ToString() { return Name; }
    }
}
