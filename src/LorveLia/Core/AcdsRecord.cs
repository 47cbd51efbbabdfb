namespace LorveLia
{
    /// <summary>A record of the ACDSDATA section (binary ACIS data of a 3D solid, region or body).</summary>
    public partial class AcdsRecord
    {
        public AcdsRecord(string recordHandle, byte[] data)
        {
            RecordHandle = recordHandle;
            Data = data ?? new byte[0];
        }

        /// <summary>Group 90: schema index.</summary>
        public int SchemaIndex { get; set; }
        /// <summary>Group 320: handle of the entity that owns the data.</summary>
        public string RecordHandle { get; internal set; }
        /// <summary>The binary data (groups 310).</summary>
        public byte[] Data { get; internal set; }
        /// <summary>Group 94: size of the data in bytes.</summary>
        public int NumberOfBytes { get { return Data.Length; } }
    }
}
