using System;

namespace LorveLia.Blocks
{
    /// <summary>BLOCK flags (DXF code 70).</summary>
    [Flags]
    public enum BlockTypeFlags
    {
        None = 0,
        /// <summary>
        /// Powers of two, so several flags can be combined in one code 70 value.
        /// </summary>
        AnonymousBlock = 1,
        NonConstantAttributeDefinitions = 2,
        XRef = 4,
        XRefOverlay = 8,
        ExternallyDependent = 16,
        ResolvedExternalReference = 32,
        ReferencedExternalReference = 64
    }
}
