namespace Telrarex.Styles
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Fixed-id read-only built-in variant of the plan level mark style.
    /// </summary>
    [PredefinedStyle("9315D930-8951-42bd-8CC4-20A0A6B3EB20"), ReadOnly(true), Serializable]
    internal class PredefinedLevelMarkOnPlanStyle : LevelMarkOnPlanStyle
    {
    }
}
