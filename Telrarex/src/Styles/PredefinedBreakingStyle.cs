namespace Telrarex.Styles
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Fixed-id read-only built-in variant of the breaking style.
    /// </summary>
    [PredefinedStyle("293626D6-9C49-48cd-93B5-B0AB6A6D168E"), ReadOnly(true), Serializable]
    internal class PredefinedBreakingStyle : BreakingStyle
    {
    }
}
