/*
 * Declares the settable text settings and file path of a specifications entity on top of IMoniker,
 * each tagged with a MonikerDescription text.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Monikers;

namespace Telrarex.Entities
{
    //====================================================================================

    public interface ISpecifications : IMoniker
    {
        [MonikerDescription("Имя шрифта для отображения текста")]
        String TextStyleName { get; set; }

        /// <summary>
        /// TextStyleName, TextAlignment and TextHeight match ITextualLeader by name and type
        /// without inheriting it, so a class implementing both can serve each pair with one public
        /// property.
        /// </summary>
        [MonikerDescription("Определяет выравнивание линейных размеров, допусков формы и углового размера относительно линии выноски и выравнивание для сносок и линейных размеров")]
        TextAlignmentType TextAlignment { get; set; }

        [MonikerDescription("Высота шрифта для отображения текста")]
        Double TextHeight { get; set; }

        [MonikerDescription("Путь до файла спецификаций")]
        String SpecificationsPath { get; set; }
    }

    //====================================================================================
}
