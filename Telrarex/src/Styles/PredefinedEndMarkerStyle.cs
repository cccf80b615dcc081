namespace Telrarex.Styles
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Fixed-id read-only built-in variant of the end marker style.
    /// </summary>
    [PredefinedStyle("88C3E62E-D3B6-4849-9CD4-37529CC75665"), ReadOnly(true), Serializable]
    internal class PredefinedEndMarkerStyle : EndMarkerStyle
    {
    }
}
