using System.Collections.Generic;

namespace LorveLia
{
    /// <summary>One entry of the CLASSES section.</summary>
    public partial class Class
    {
        public Class(string recordName, string cppClassName, string applicationName)
        {
            RecordName = recordName;
            CppClassName = cppClassName;
            ApplicationName = applicationName;
        }

        /// <summary>Group 1: DXF record name (e.g. "ACDBDICTIONARYWDFLT").</summary>
        public string RecordName { get; internal set; }
        /// <summary>Group 2: C++ class name.</summary>
        public string CppClassName { get; internal set; }
        /// <summary>Group 3: application name.</summary>
        public string ApplicationName { get; internal set; }
        /// <summary>Group 90: proxy capabilities flags.</summary>
        public int ProxyFlags { get; set; }
        /// <summary>Group 91: instance count.</summary>
        public int InstanceCount { get; set; }
        /// <summary>Group 280: was-a-proxy flag.</summary>
        public bool WasAProxy { get; set; }
        /// <summary>Group 281: the class is an entity.</summary>
        public bool IsAnEntity { get; set; }
        /// <summary>Identifier shown for the class (its class number, hexadecimal); set when the class is read or added.</summary>
        public string Handle { get; set; }

        public override string ToString() { return RecordName; }
    }

    /// <summary>The CLASSES section.</summary>
    public partial class DxfClasses
    {
        private readonly List<Class> items = new List<Class>();

        public List<Class> Items { get { return items; } }

        /// <summary>Adds a class; its Handle, when unset, becomes its class number (500 + position) in hex.</summary>
        public void Add(Class item)
        {
            if (item == null) return;
            if (string.IsNullOrEmpty(item.Handle)) item.Handle = (500 + items.Count).ToString("X");
            items.Add(item);
        }
    }
}
