using System;
using System.Collections.Generic;

namespace LorveLia.Tables
{
    /// <summary>LTYPE table entry: a simple dash pattern. Positive = dash, negative = gap, 0 = dot.</summary>
    public partial class Linetype : TableObject
    {
        /// <summary>
        /// Reserved names are matched case-insensitively, so "BYLAYER" and "continuous" are
        /// reserved as well.
        /// </summary>
        public const string ByLayerName = "ByLayer";
        public const string ByBlockName = "ByBlock";
        public const string ContinuousName = "Continuous";

        private List<double> segments;

        public Linetype(string name) : this(name, null)
        {
        }

        /// <summary>The pattern is copied: callers reuse their list.</summary>
        public Linetype(string name, List<double> pattern) : this(name, pattern, string.Empty)
        {
        }

        public Linetype(string name, List<double> pattern, string description) : base(name, "LTYPE")
        {
            // The pattern is copied, so later changes to the caller's list do not reach this
            // entry. Null gives an empty pattern.
            this.segments = pattern == null ? new List<double>() : new List<double>(pattern);
            this.Description = description ?? string.Empty;
            this.IsReserved = string.Equals(name, ByLayerName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, ByBlockName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, ContinuousName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each read builds a new instance, so two reads never return the same object.
        /// </summary>
        public static Linetype ByLayer => new Linetype(ByLayerName);
        public static Linetype ByBlock => new Linetype(ByBlockName);
        public static Linetype Continuous => new Linetype(ContinuousName, null, "Solid line");

        public string Description { get; set; }

        /// <summary>Dash/gap lengths in drawing units (DXF code 49).</summary>
        public List<double> Segments
        {
            get { return this.segments; }
            // Unlike the constructor, the setter keeps the given list itself. Null becomes an
            // empty list.
            set { this.segments = value ?? new List<double>(); }
        }

        /// <summary>Pattern scale (DXF code 46); the control uses it when positive.</summary>
        public double Scale { get; set; } = 1.0;

        /// <summary>Total pattern length (DXF code 40).</summary>
        public double Length
        {
            get
            {
                // Gaps count by their absolute size and dots add nothing, so {5, -2, 0} gives 7.
                // Scale is not applied.
                double total = 0.0;
                foreach (double s in this.segments) total += Math.Abs(s);
                return total;
            }
        }

        public bool IsByLayer => string.Equals(this.Name, ByLayerName, StringComparison.OrdinalIgnoreCase);
        public bool IsByBlock => string.Equals(this.Name, ByBlockName, StringComparison.OrdinalIgnoreCase);

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public Linetype Clone(string newName)
        {
            // IsReserved follows newName, not this entry. The pattern and every XData entry are
            // copied.
            Linetype copy = new Linetype(newName, this.segments, this.Description) { Scale = this.Scale };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
