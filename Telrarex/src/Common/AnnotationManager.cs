/*
 * Keeps process-wide annotation state for leaders. A lazily created single AnnotationManager holds
 * a map from drawing object ids to AnnoData records (annotative flag, text height, arrowhead size)
 * and a set of ids marked as modified. Both collections are public fields, so any code that
 * reaches Instance reads and changes the same data.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace Telrarex.Common
{
    /// <summary>
    /// A value type, so an AnnoData read from LeadersAnnoData is a copy; setting its properties
    /// changes nothing stored until the copy is written back under its key.
    /// </summary>
    struct AnnoData
    {
        #region Fields

        private bool _isAnno;
        private double _textHeight;
        private double _arrowheadSize;

        #endregion
        #region Constructors

        public AnnoData(bool isAnno, double textHeight, double arrowheadSize)
        {
            _isAnno = isAnno;
            _textHeight = textHeight;
            _arrowheadSize = arrowheadSize;
        }

        #endregion
        #region Properties

        public bool IsAnno
        {
            get { return _isAnno; }
            set { _isAnno = value; }
        }

        public double TextHeight
        {
            get { return _textHeight; }
            set { _textHeight = value; }
        }

        public double ArrowheadSize
        {
            get { return _arrowheadSize; }
            set { _arrowheadSize = value; }
        }

        #endregion
    }

    class AnnotationManager
    {
        #region Fields

        private static AnnotationManager _manager;

        #endregion
        #region Constructors

        /// <summary>
        /// Private so that Instance is the only way to obtain the shared manager and its
        /// collections.
        /// </summary>
        private AnnotationManager()
        {
           LeadersAnnoData = new Dictionary<ObjectId, AnnoData>();
           Modified = new HashSet<ObjectId>();
        }

        #endregion
        #region Properties

        public static AnnotationManager Instance
        {
            get
            {
                // The first access creates the manager; later accesses return the same object with
                // its existing entries.
                if (_manager == null)
                {
                    _manager = new AnnotationManager();
                }
                return _manager;
            }
        }

        public Dictionary<ObjectId, AnnoData> LeadersAnnoData;
        public HashSet<ObjectId> Modified; 

        #endregion
    }
}
