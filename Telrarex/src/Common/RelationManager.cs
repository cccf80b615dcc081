/*
 * Holds one lazily created, process-wide RelationManager whose public Relations set collects
 * drawing object ids; every caller of Instance shares the same set.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Common
{
    class RelationManager
    {
        #region Fields

        private static RelationManager _manager;

        #endregion
        #region Constructors

        private RelationManager()
        {
           Relations = new HashSet<ObjectId>();
        }

        #endregion
        #region Properties

        public static RelationManager Instance
        {
            get
            {
                if (_manager == null)
                {
                    _manager = new RelationManager();
                }
                return _manager;
            }
        }

        /// <summary>
        /// A HashSet, so adding an id already present has no effect.
        /// </summary>
        public HashSet<ObjectId> Relations;

        #endregion
    }
}
