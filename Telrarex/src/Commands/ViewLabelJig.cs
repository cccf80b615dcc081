/*
 * Drags a new annotative view label to a picked point. The label is a DBText set in the given
 * plane. The constructor wraps the text in ViewLabel and passes that wrapper to the caller's
 * action before any sampling. Sampler records cursor points and offers the Type keyword, and
 * Update writes each point as the label position and saves it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using SpdsEntities = Telrarex.Entities;

namespace Telrarex.Commands
{
    internal class ViewLabelJig : EntityJig
    {
        private Point3d _position;

        public ViewLabelJig(Plane plane, Action<SpdsEntities.ViewLabel> createLabelAction)
            : base(new DBText())
        {
            DBText component = (DBText)Entity;
            component.SetDatabaseDefaults();
            component.Annotative = AnnotativeStates.True;
            component.TransformBy(Matrix3d.PlaneToWorld(plane));

            SpdsEntities.ViewLabel label = new SpdsEntities.ViewLabel(component);
            // The action runs once, in the constructor, so whatever it sets is in place before the
            // first sample.
            createLabelAction(label);
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions options = new JigPromptPointOptions();
            options.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
            options.SetMessageAndKeywords(Properties.Resources.SpecifyViewLabelPosition, "Type");
            PromptPointResult ppr = prompts.AcquirePoint(options);
            // _position starts at the origin, so an unmoved cursor, including one first at the
            // origin, gives NoChange.
            if (_position.IsEqualTo(ppr.Value))
                return SamplerStatus.NoChange;
            _position = ppr.Value;
            if (ppr.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            else
                return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            try
            {
                SpdsEntities.ViewLabel component = new SpdsEntities.ViewLabel(Entity);
                component.Position = _position;
                component.SaveXProp();
            }
            catch (Exception)
            {
                // An exception while setting or saving the position makes Update report false.
                return false;
            }
            return true;
        }

        public SpdsEntities.ViewLabel NewLabel
        {
            get
            {
                // Each read returns a new wrapper over the same DBText.
                return new SpdsEntities.ViewLabel(Entity);
            }
        }
    }
}
