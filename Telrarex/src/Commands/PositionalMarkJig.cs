/*
 * Drags a new annotative positional mark to a picked point. The mark is a leaderless MLeader that
 * shows one line of text. The constructor styles the MLeader in the given plane, wraps it in
 * PositionalMark and saves the drawing's scale and style defaults. Sampler keeps the latest cursor
 * point, and Update stores that point as the mark position through a fresh PositionalMark wrapper.
 * GetEntity returns the MLeader being dragged.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;

namespace Telrarex.Commands
{
    internal class PositionalMarkJig : EntityJig
    {
        private Point3d m_ptPosition;

        public PositionalMarkJig(Database db, string strName, Plane plane)
            : base(new MLeader())
        {
            MLeader mleader = (MLeader)Entity;
            mleader.SetDatabaseDefaults();
            mleader.Annotative = AnnotativeStates.True;

            MText mtext = new MText();
            mtext.SetDatabaseDefaults();
            // The text is the given name alone, on a single line.
            mtext.Contents = strName;
            mleader.MText = mtext;

            // The leader line is invisible and has no dogleg or landing, leaving just the text.
            mleader.LeaderLineType = LeaderType.InVisibleLeader;
            mleader.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
            mleader.EnableDogleg = false;
            mleader.EnableLanding = false;
            mleader.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.LeftLeader);
            mleader.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.RightLeader);

            // The mark is built in plane coordinates and then mapped into world coordinates.
            mleader.TransformBy(Matrix3d.PlaneToWorld(plane));

            PositionalMark mark = new PositionalMark(mleader);

            if (mleader.Annotative != AnnotativeStates.False)
            {
                // The overall scale is taken from the drawing when the leader is annotative.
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
            // The position field starts at the origin, so a cursor at the stored point, including
            // an initial origin, yields NoChange.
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
                // A new wrapper is made over the dragged entity on every update.
                PositionalMark mark = new PositionalMark(Entity);
                mark.MarkPosition = m_ptPosition;
                mark.SaveXProp();
            }
            catch (System.Exception)
            {
                // Any exception while setting or saving the position makes Update return false.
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
