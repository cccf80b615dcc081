/*
 * Combines the text and arrow leader contracts with IMoniker and adds an attachment type, a
 * connection point and a first-row-boundary flag.
 */
using Telrarex.Monikers;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Entities
{
    //============================================================================

    public interface IStageLeader : ITextualLeader, IArrowLeader, IMoniker
    {
        /// <summary>
        /// This is the only member here without a MonikerDescription.
        /// </summary>
        ContentAttachmentType ContentAttachment { get; set; }

        [MonikerDescription("Координаты точки прикрепления")]
        Point3d ConnectionPoint { get; set; }

        [MonikerDescription("Показывать первый разделитель")]
        bool ShowFirstRowBoundary { get; set; }
    }

    //============================================================================
}
