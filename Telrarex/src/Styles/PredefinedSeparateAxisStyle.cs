namespace Telrarex.Styles
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Fixed-id read-only built-in variant of the separate axis style.
    /// </summary>
    [PredefinedStyle("C1A5CAEE-22A2-4470-A6C3-C0FFF5772CDC"), ReadOnly(true), Serializable]
    internal class PredefinedSeparateAxisStyle : SeparateAxisStyle
    {
    }
}
