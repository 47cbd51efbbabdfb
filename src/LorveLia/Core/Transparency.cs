using System;

namespace LorveLia
{
    /// <summary>Transparency percentage 0-90 (DXF group 440); Value -1 = ByLayer, 100 = ByBlock.</summary>
    public partial class Transparency : ICloneable, IEquatable<Transparency>
    {
        private const short byLayerValue = -1, byBlockValue = 100;
        private short value;

        public Transparency() { value = byLayerValue; }
        public Transparency(short value) { Value = value; }

        public static Transparency ByLayer { get { return new Transparency(byLayerValue); } }
        public static Transparency ByBlock { get { return new Transparency(byBlockValue); } }

        /// <summary>Percentage 0-90; -1 means ByLayer and 100 ByBlock.</summary>
        public short Value
        {
            get { return value; }
            // Out-of-range input is clamped, not rejected: -5 becomes -1 (ByLayer) and 150 becomes
            // 100 (ByBlock). Only the two ends are clamped, so 91 to 99 are stored as given.
            set { this.value = value < byLayerValue ? byLayerValue : (value > byBlockValue ? byBlockValue : value); }
        }

        public bool IsByLayer
        {
            get { return value == byLayerValue; }
            // Setting false only acts when the value is ByLayer, and then stores 0. On a ByBlock
            // or percentage value it changes nothing.
            set { if (value) this.value = byLayerValue; else if (this.value == byLayerValue) this.value = 0; }
        }

        public bool IsByBlock
        {
            get { return value == byBlockValue; }
            // Same rule as IsByLayer: false turns ByBlock into 0 and leaves every other value
            // alone.
            set { if (value) this.value = byBlockValue; else if (this.value == byBlockValue) this.value = 0; }
        }

        /// <summary>DXF 440 value: 0x01000000 for ByBlock, 0x02000000 | alpha (255 = opaque) otherwise.</summary>
        public static int ToAlphaValue(Transparency transparency)
        {
            if (transparency == null) throw new ArgumentNullException(nameof(transparency));
            if (transparency.IsByBlock) return 0x01000000;
            // ByLayer is written as 0 percent, which is fully opaque.
            short v = transparency.IsByLayer ? (short)0 : transparency.value;
            // The cast truncates. 50 gives 255 * 50 / 100.0 = 127.5, so alpha is 127 and the
            // result is 0x0200007F. 0 gives alpha 255.
            int alpha = (int)(255 * (100 - v) / 100.0);
            return 0x02000000 | alpha;
        }

        /// <summary>Reads a DXF 440 value.</summary>
        public static Transparency FromAlphaValue(int value)
        {
            // ByBlock needs the 0x01000000 flag without 0x02000000. Every other bit above the low
            // byte is ignored.
            if ((value & 0x01000000) != 0 && (value & 0x02000000) == 0) return ByBlock;
            int alpha = value & 0xFF;
            // Alpha 127 gives 100 - 49.8 = 50.2, which rounds to 50, so 50 survives a trip through
            // ToAlphaValue. Alpha 0 gives 100, the ByBlock value. ByLayer written by ToAlphaValue
            // comes back as 0.
            return new Transparency((short)Math.Round(100 - alpha * 100 / 255.0));
        }

        /// <summary>
        /// The field is copied directly, bypassing the setter's clamp.
        /// </summary>
        public object Clone() { return new Transparency { value = value }; }
        public bool Equals(Transparency other) { return other != null && other.value == value; }
        public override bool Equals(object obj) { return Equals(obj as Transparency); }
        /// <summary>
        /// The hash is the stored value, matching Equals, which compares only that field.
        /// </summary>
        public override int GetHashCode() { return value; }

        public override string ToString()
        {
            if (IsByLayer) return "ByLayer";
            if (IsByBlock) return "ByBlock";
            return value.ToString();
        }
    }
}
