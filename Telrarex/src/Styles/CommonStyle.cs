/*
 * Base for the entity styles here, adding a layer name to Style. It defaults to "*Current*", and
 * the setter accepts any string, including null.
 */
namespace Telrarex.Styles
{
    using Telrarex.Entities;
    using Telrarex.UI;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class CommonStyle : Style, ICommonStyle, IStyle
    {
        private string _layerName = "*Current*";

        [SibDisplayName("LayerName"), TypeConverter(typeof(LayerNameConverter)), SibCategory("Overridable")]
        public string LayerName
        {
            get
            {
                return this._layerName;
            }
            set
            {
                this._layerName = value;
            }
        }
    }
}
