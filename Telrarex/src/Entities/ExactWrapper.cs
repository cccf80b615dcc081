using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Telrarex.Entities
{
    /// <summary>
    /// Wrapper of a host entity of one known type: BaseEntity is typed as T.
    /// </summary>
    public class ExactWrapper<T> : EntityWrapper where T : Entity
    {
        protected internal ExactWrapper(Entity acadEnt) : base(acadEnt) { }
        protected internal ExactWrapper(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule) { }

        public new T BaseEntity
        {
            get { return (T)_acadEnt; }
        }
    }
}
