/*
 * Drags a new annotative node mark to the point the user picks. The mark is a leaderless MLeader
 * whose text is a node name above a sheet number. The constructor builds and styles the MLeader in
 * the given plane, wraps it in NodeMark and saves the scale and style defaults. Sampler records
 * each cursor point, Update writes it as the mark position through a new NodeMark wrapper, and
 * GetEntity hands the dragged MLeader to the caller.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;

namespace Telrarex.Commands
{
    internal class NodeMarkJig : EntityJig
    {
        private Point3d m_ptPosition;

        public NodeMarkJig(Database db, string strName, string strSheet, Plane plane)
            : base(new MLeader())
        {
            MLeader mleader = (MLeader)Entity;
            mleader.SetDatabaseDefaults();
            mleader.Annotative = AnnotativeStates.True;

            MText mtext = new MText();
            mtext.SetDatabaseDefaults();
            // Name and sheet are joined by the MText line break, giving two lines of text.
            mtext.Contents = strName + MText.LineBreak.ToUpper() + strSheet;
            // With an invisible leader line and no dogleg or landing, only the text shows.
            mleader.LeaderLineType = LeaderType.InVisibleLeader;
            mleader.MText = mtext;
            mleader.TextAttachmentDirection = Autodesk.AutoCAD.DatabaseServices.TextAttachmentDirection.AttachmentHorizontal;
            mleader.EnableDogleg = false;
            mleader.EnableLanding = false;
            mleader.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.LeftLeader);
            mleader.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.RightLeader);

            // The leader is built in plane coordinates and then moved into world coordinates by
            // the plane's transform.
            mleader.TransformBy(Matrix3d.PlaneToWorld(plane));

            NodeMark mark = new NodeMark(mleader);

            if (mleader.Annotative != AnnotativeStates.False)
            {
                // The scale comes from the drawing and is stored with the mark before the first
                // sample.
                mark.OverallScale = SibCommands.GetOverallScale(db);
            }
            mark.LoadDefaultsFromStyle();
            mark.SaveXProp();
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions();
            jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
            jigOpts.Message = Properties.Resources.SpecifyMarkPosition;
            PromptPointResult ppr = prompts.AcquirePoint(jigOpts);
            // m_ptPosition starts at the origin, so a cursor that has not moved, including a first
            // cursor at the origin, gives NoChange.
            if (m_ptPosition.IsEqualTo(ppr.Value))
                return SamplerStatus.NoChange;
            m_ptPosition = ppr.Value;
            if (ppr.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            else
                return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            try
            {
                // Each Update wraps the dragged MLeader anew and saves the position into it.
                NodeMark mark = new NodeMark(Entity);
                mark.MarkPosition = m_ptPosition;
                mark.SaveXProp();
            }
            catch (System.Exception)
            {
                // An exception from the wrapper makes Update report false instead of escaping the
                // jig.
                return false;
            }
            return true;
        }

        public Entity GetEntity()
        {
            return Entity;
        }
    }
}
