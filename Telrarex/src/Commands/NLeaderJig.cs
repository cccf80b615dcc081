using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;

namespace Telrarex.Commands
{
    /// <summary>
    /// Two-step nodal leader jig around a fixed node center. Step 0 drags the node boundary, which
    /// gives the node radii; step 1 positions the text and offers the Nodename, Sheetnumber and
    /// nOdeaddress keywords.
    /// </summary>
    internal class NLeaderJig : DrawJig
    {
        private string _nodeName;
        private string _sheetNumber;
        private string _nodeAddress;
        private int _step;
        private Point3d _nodeCenter;
        private Point3d _boundaryPoint;
        private Point3d _ptLocation;
        private MLeader _mleader;

        /// <summary>
        /// Overall scale given to the leader; the caller sets the drawing's scale for an annotative
        /// leader.
        /// </summary>
        public double _scale = 1.0;

        public NLeaderJig(Point3d nodeCenter)
        {
            _nodeCenter = nodeCenter;
            _boundaryPoint = nodeCenter;
            _ptLocation = nodeCenter;
            _mleader = new MLeader();
            _mleader.SetDatabaseDefaults();
            _mleader.Annotative = AnnotativeStates.True;
            // The MText is only a template for the leader's text; the local object is disposed
            // once it has been assigned.
            using (MText mtext = new MText())
            {
                mtext.SetDatabaseDefaults();
                _mleader.MText = mtext;
            }
            _mleader.EnableDogleg = false;
            _mleader.EnableLanding = false;
            _mleader.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
            _mleader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfTopLine, LeaderDirectionType.LeftLeader);
            _mleader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfTopLine, LeaderDirectionType.RightLeader);

            // The leader starts from the defaults of its type and the default style.
            NodalLeader leader = GetEntity();
            leader.SetToDefault();
            leader.SaveXProp();
        }

        public MLeader Mleader
        {
            get { return _mleader; }
        }

        public int Step
        {
            get { return _step; }
            set { _step = value; }
        }

        public string NodeName
        {
            get { return _nodeName; }
            set { _nodeName = value; }
        }

        public string SheetNumber
        {
            get { return _sheetNumber; }
            set { _sheetNumber = value; }
        }

        public string NodeAddress
        {
            get { return _nodeAddress; }
            set { _nodeAddress = value; }
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            // The texts go first: setting them reloads the stored properties, so the values set
            // after them are not lost.
            NodalLeader leader = GetEntity();
            leader.NodeName = _nodeName;
            leader.SheetNumber = _sheetNumber;
            leader.NodeAddress = _nodeAddress;
            leader.OverallScale = _scale;
            leader.NodeCenter = _nodeCenter;
            // The text side follows the leader direction, as when the text grip is moved.
            Point3d oldLocation = leader.ContentsPosition;
            leader.AdjustContentsAttachment(_nodeCenter - _ptLocation, _nodeCenter - oldLocation);
            leader.ContentsPosition = _ptLocation;
            // The radii are those of the boundary point, snapped round near the diagonal like the
            // size grip; a point on the center keeps the current radii.
            if (!_boundaryPoint.IsEqualTo(_nodeCenter))
            {
                Vector2d radii = NodalLeader.DoNodeSnap((_boundaryPoint - _nodeCenter).Convert2d(_mleader.GetPlane()), Math.PI / 36);
                leader.NodeXRadius = radii.X;
                leader.NodeYRadius = radii.Y;
            }
            leader.LoadDefaultsFromStyle();
            leader.SaveXProp();

            draw.Geometry.Draw(_mleader);
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            PromptPointResult ppr;
            if (Step == 0)
            {
                JigPromptPointOptions jigOpts = new JigPromptPointOptions(Properties.Resources.EnterBoundaryPoint);
                jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
                jigOpts.BasePoint = _nodeCenter;
                jigOpts.UseBasePoint = true;
                ppr = prompts.AcquirePoint(jigOpts);
                Point3d prevBoundaryPoint = _boundaryPoint;
                _boundaryPoint = ppr.Value;
                // Until the text is placed it follows the boundary point.
                _ptLocation = ppr.Value;
                if (prevBoundaryPoint.IsEqualTo(_boundaryPoint))
                    return SamplerStatus.NoChange;
            }
            else
            {
                // Keywords are offered only in step 1. The caller reads them from the prompt
                // result to edit the name, sheet or address.
                JigPromptPointOptions jigOpts = new JigPromptPointOptions(Properties.Resources.EnterContentsPositionOrNodenameSheetnumbernOdeaddress, "Nodename Sheetnumber nOdeaddress");
                jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
                jigOpts.BasePoint = _nodeCenter;
                jigOpts.UseBasePoint = true;
                ppr = prompts.AcquirePoint(jigOpts);
                if (ppr.Status == PromptStatus.OK)
                {
                    if (ppr.Value.IsEqualTo(_ptLocation))
                        return SamplerStatus.NoChange;
                    _ptLocation = ppr.Value;
                }
            }

            if (ppr.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            else
                return SamplerStatus.OK;
        }

        private NodalLeader GetEntity()
        {
            return new NodalLeader(_mleader);
        }
    }
}
