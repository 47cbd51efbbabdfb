/*
 * Defines the APPID table entry, which is marked reserved when it is named "ACAD" in any letter
 * case, and its clones, which copy its extended data.
 */
namespace LorveLia.Tables
{
    /// <summary>APPID table entry: the name of an application that owns extended data.</summary>
    public partial class ApplicationRegistry : TableObject
    {
        public const string DefaultName = "ACAD";

        public ApplicationRegistry(string name) : base(name, "APPID")
        {
            this.IsReserved = string.Equals(name, DefaultName, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A new "ACAD" registry entry.</summary>
        public static ApplicationRegistry Default => new ApplicationRegistry(DefaultName);

        /// <summary>
        /// Clone() keeps the source's reserved state. Clone(newName) takes its reserved state from
        /// the new name and deep-copies each XData entry.
        /// </summary>
        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public ApplicationRegistry Clone(string newName)
        {
            ApplicationRegistry copy = new ApplicationRegistry(newName);
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
