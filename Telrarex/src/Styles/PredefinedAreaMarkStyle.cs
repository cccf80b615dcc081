namespace Telrarex.Styles
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Fixed-id read-only built-in variant of the area mark style.
    /// </summary>
    [PredefinedStyle("B536F5B9-36BB-49AD-B453-B0D895F690CF"), ReadOnly(true), Serializable]
    internal class PredefinedAreaMarkStyle : AreaMarkStyle
    {
    }
}
