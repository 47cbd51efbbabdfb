using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Objects
{
    /// <summary>MLINESTYLE flags (DXF 70).</summary>
    [Flags]
    public enum MLineStyleFlags
    {
        None = 0,
        FillOn = 1,
        DisplayJoints = 2,
        /// <summary>
        /// Start caps use bits 16 to 64 and end caps bits 256 to 1024, so one start and one end cap
        /// combine, e.g. StartSquareCap | EndRoundCap = 1040.
        /// </summary>
        StartSquareCap = 16,
        StartInnerArcsCap = 32,
        StartRoundCap = 64,
        EndSquareCap = 256,
        EndInnerArcsCap = 512,
        EndRoundCap = 1024
    }

    /// <summary>One line of a multiline style.</summary>
    public partial class MLineStyleElement : ICloneable, IComparable<MLineStyleElement>
    {
        private AciColor color;
        private Linetype linetype;

        public MLineStyleElement(double offset) : this(offset, AciColor.ByLayer, Linetype.ByLayer)
        {
        }

        public MLineStyleElement(double offset, AciColor color, Linetype linetype)
        {
            this.Offset = offset;
            this.Color = color;
            this.Linetype = linetype;
        }

        /// <summary>DXF 49.</summary>
        public double Offset { get; set; }

        /// <summary>DXF 62/420.</summary>
        public AciColor Color
        {
            get { return this.color; }
            // Null becomes ByLayer, so Color never returns null; Clone depends on that.
            set { this.color = value ?? AciColor.ByLayer; }
        }

        /// <summary>DXF 6.</summary>
        public Linetype Linetype
        {
            get { return this.linetype; }
            // Null becomes ByLayer, so Linetype never returns null; Clone depends on that.
            set { this.linetype = value ?? Linetype.ByLayer; }
        }

        /// <summary>Elements are kept from the largest offset to the smallest.</summary>
        public int CompareTo(MLineStyleElement other) => other == null ? -1 : other.Offset.CompareTo(this.Offset);

        /// <summary>
        /// Color and linetype are cloned so the copy does not share them with this element.
        /// </summary>
        public object Clone() => new MLineStyleElement(this.Offset, (AciColor)this.color.Clone(), (Linetype)this.linetype.Clone());
    }

    /// <summary>MLINESTYLE object.</summary>
    public partial class MLineStyle : TableObject
    {
        public const string DefaultName = "Standard";

        private AciColor fillColor = AciColor.ByLayer;

        public MLineStyle(string name) : this(name, null)
        {
        }

        public MLineStyle(string name, IEnumerable<MLineStyleElement> elements) : base(name, "MLINESTYLE")
        {
            // The match ignores case, so "STANDARD" is also reserved.
            this.IsReserved = string.Equals(name, DefaultName, StringComparison.OrdinalIgnoreCase);
            // Only null gets the two default lines; an empty sequence gives a style with no
            // elements.
            if (elements != null) this.Elements.AddRange(elements);
            else
            {
                this.Elements.Add(new MLineStyleElement(0.5));
                this.Elements.Add(new MLineStyleElement(-0.5));
            }
            // Elements are sorted only here, largest offset first. Items added to Elements later
            // keep their insertion position.
            this.Elements.Sort();
        }

        /// <summary>A new "Standard" style: two lines at +0.5 and -0.5.</summary>
        public static MLineStyle Default => new MLineStyle(DefaultName);

        /// <summary>DXF 3.</summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>DXF 70.</summary>
        public MLineStyleFlags Flags { get; set; } = MLineStyleFlags.None;

        /// <summary>DXF 62/420, used when Flags has FillOn.</summary>
        public AciColor FillColor
        {
            get { return this.fillColor; }
            set { this.fillColor = value ?? AciColor.ByLayer; }
        }

        /// <summary>Start cap angle in degrees (DXF 51).</summary>
        public double StartAngle { get; set; } = 90.0;

        /// <summary>End cap angle in degrees (DXF 52).</summary>
        public double EndAngle { get; set; } = 90.0;

        /// <summary>The lines (DXF 71 count, then 49/62/6 per element), largest offset first.</summary>
        public List<MLineStyleElement> Elements { get; } = new List<MLineStyleElement>();

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public MLineStyle Clone(string newName)
        {
            List<MLineStyleElement> elements = new List<MLineStyleElement>();
            // Each element is cloned so the copy's list shares no elements; the constructor sorts
            // them again.
            foreach (MLineStyleElement e in this.Elements) elements.Add((MLineStyleElement)e.Clone());
            // IsReserved follows newName, not this style's name.
            MLineStyle copy = new MLineStyle(newName, elements)
            {
                Description = this.Description,
                Flags = this.Flags,
                FillColor = (AciColor)this.fillColor.Clone(),
                StartAngle = this.StartAngle,
                EndAngle = this.EndAngle
            };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
