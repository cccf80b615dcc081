using System;
using System.ComponentModel;
using Telrarex.Entities;
using Telrarex.Styles;
using Telrarex.Properties;

using System.Collections.Generic;

namespace Telrarex.UI
{
    /// <summary>
    /// The current layer is stored as the fixed token "*Current*" and is shown as the localized
    /// CurrentLayerName text.
    /// </summary>
    internal class LayerNameConverter : StringListConverter
    {
        ///////////////////////////////////////////////////
        // Текущий слой по условию имеет стоимость "*Current*"
        /// Текущий слой по условию имеет стоимость "*Current*"
        public const string Current = "*Current*";
        ///////////////////////////////////////////////////
        // Конвертируем из русского/английского для "*Current*" в фиксированное Current "*Current*"
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Only the exact localized text maps to the token; any other value passes to the base
            // converter.
            if (Resources.CurrentLayerName.Equals(value))
                return Current;
            return base.ConvertFrom(context, culture, value);
        }
        ///////////////////////////////////////////////////
        // Конвертируем в русский/английский для "*Current*" in Current
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && Current.Equals(value))
                return Resources.CurrentLayerName;
            return base.ConvertTo(context, culture, value, destinationType);
        }
        ///////////////////////////////////////////////////
        // Заполняем выпадающий список всех имён слоёв
        public override List<string> GetStringList(ITypeDescriptorContext context)
        {
            CommonStyle style = context.Instance as CommonStyle;
            List<string> layerNames = EntityWrapper.GetActiveDocumentLayers();
            // The style's own layer is appended if the document lacks it, so the list still offers
            // the value the style holds.
            if (style != null && !layerNames.Contains(style.LayerName))
                layerNames.Add(style.LayerName);
            return layerNames;
        }
    }
}
