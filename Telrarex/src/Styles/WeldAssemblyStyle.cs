using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    /// <summary>
    ///   Параметры оформления монтажного свариваемого соединения.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("WeldAssembly")]
    internal class WeldAssemblyStyle : CommonStyle, IWeldAssemblyStyle
    {

    }
}
