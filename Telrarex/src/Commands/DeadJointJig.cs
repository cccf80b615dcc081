/*
 * Places a dead-joint annotation built on an MLeader in steps selected by m_step. Construct runs a
 * drag at step 0, then sets up the MText, text style, symbol fields and arrowhead from caches
 * indexed by JointType. It runs a second drag at step 1, then appends the leader to the current
 * space and associates it with m_pointRef through SnapManager. Update and Sampler both dispatch on
 * m_step, so they must agree on the step numbers.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        partial class DeadJointJig : EntityJig
        {
            DeadJoint m_joint;
            MLeader m_mleader;
            int m_step = 0;
            Point3d m_pt;
            PointRef m_pointRef;

            public PointRef PointRef
            {
                get { return m_pointRef; }
            }

            /// <summary>
            /// The leader plane takes the current UCS X and Y axes at the world origin before any
            /// point is picked.
            /// </summary>
            public DeadJointJig(DeadJoint joint)
                : base(joint.BaseEntity)
            {
                m_joint = joint;
                m_mleader = joint.BaseEntity;
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                var plane = new Plane(Point3d.Origin, db.Ucsxdir, db.Ucsydir);

                m_mleader.SetPlane(plane);
            }

            public DeadJoint DeadJoint
            {
                get { return m_joint; }
            }

            /// <summary>
            /// Returns the first non-OK drag result unchanged, so a cancel at either step stops
            /// before anything is added to the drawing.
            /// </summary>
            public PromptResult Construct(Editor editor)
            {
                m_step = 0;
                var res = editor.Drag(this);

                if (res.Status != PromptStatus.OK)
                    return res;

                // Text height and style come from the joint, and the normal matches the leader
                // plane so the text lies in it.
                using (var mtext = new MText())
                {
                    mtext.SetDatabaseDefaults();
                    m_mleader.Annotative = AnnotativeStates.True;
                    mtext.TextHeight = m_joint.TextHeight;
                    mtext.TextStyleId = m_joint.TextStyle;
                    mtext.Normal = m_mleader.GetPlane().Normal;
                    m_mleader.MText = mtext;
                    m_mleader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfTop;
                }

                // The style name is set before LoadDefaultsFromStyle, which reads from it.
                m_joint.TextStyleName = "GOST-2.304_Type-B";
                m_joint.LoadDefaultsFromStyle();

                // Both caches are indexed by (int)JointType, so every joint type must map to a
                // valid index in them.
                m_joint.DeadJointSymbolFields = 
                    (DeadJointSymbolFields)SibCommands._cachedWeldingFields[(int)m_joint.JointType].Clone();

                m_joint.ArrowHeadType = SibCommands._cachedArrowHeadType[(int)m_joint.JointType];

                m_step = 1;
                res = editor.Drag(this);

                if (res.Status != PromptStatus.OK)
                    return res;

                // The leader is appended to the current space and registered with the transaction
                // before association, because SnapManager needs its ObjectId.
                var doc = editor.Document;
                var db = doc.Database;
                var tr = doc.TransactionManager;
                var btr = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                btr.AppendEntity(m_mleader);
                tr.AddNewlyCreatedDBObject(m_mleader, true);

                SnapManager.Associate(m_mleader.ObjectId, m_pointRef);
                
                tr.QueueForGraphicsFlush();

                return res;
            }
     
            /// <summary>
            /// An unknown step makes Update return false, while Sampler returns OK for it.
            /// </summary>
            protected override bool Update()
            {
                switch (m_step)
                {
                    case 0:
                        return SetFirstPoint();
                    case 1:
                        return SetSecondPoint();
                    case 2:
                        return SetThirdPoint();
                    default:
                        return false;
                }
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                switch (m_step)
                {
                    case 0:
                        return GetPoint(prompts, Properties.Resources.SelectFirstPoint);
                    case 1:
                        return GetPoint(prompts, Properties.Resources.SelectSecondPoint);
                    case 2:
                        return GetPoint(prompts, Properties.Resources.SelectThirdPoint);
                    default:
                        return SamplerStatus.OK;
                }
            }

        }

    }

}
