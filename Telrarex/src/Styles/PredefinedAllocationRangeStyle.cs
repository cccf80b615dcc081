namespace Telrarex.Styles
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Fixed-id read-only built-in variant of the allocation range style.
    /// </summary>
    [PredefinedStyle("1CC3982D-A280-47b9-93EF-3254CE819E12"), ReadOnly(true), Serializable]
    internal class PredefinedAllocationRangeStyle : AllocationRangeStyle
    {
    }
}
