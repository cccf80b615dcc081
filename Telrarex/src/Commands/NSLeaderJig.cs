/*
 * Places a nodal secant leader in two drag phases: first the second line point, rubber-banded from
 * a fixed first point, then the position of the leader's text. The jig owns one MLeader. Each
 * WorldDraw and each step-1 Sampler wraps it in a new NodalSecantLeader, and WorldDraw writes the
 * jig's points and node texts onto that wrapper and saves them with SaveXProp. Step selects the
 * phase: 0 draws only the line, and any other value draws the whole MLeader and offers the
 * Nodename, Sheetnumber and nOdeaddress keywords. Step and the text properties are never changed
 * inside the jig; they are set through their properties.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;

namespace Telrarex.Commands
{
    internal class NSLeaderJig : DrawJig
    {
        private string _nodeName;
        private string _sheetNumber;
        private string _nodeAddress;
        private int _step;
        private Point3d _firstLinePos;
        private Point3d _secondLinePos;
        private Point3d _ptLocation;
        private Point3d _inputPoint;
        private MLeader _mleader;

        public NSLeaderJig(Database db, Point3d firstLinePos)
        {
            _firstLinePos = firstLinePos;
            _mleader = new MLeader();
            _mleader.SetDatabaseDefaults();
            _mleader.Annotative = AnnotativeStates.True;
            using (MText mtext = new MText())
            {
                mtext.SetDatabaseDefaults();
                _mleader.MText = mtext;
            }
            _mleader.EnableFrameText = false;
            _mleader.EnableDogleg = false;
            _mleader.EnableLanding = true;
            _mleader.LandingGap = 1.5;

            _mleader.TextAlignmentType = TextAlignmentType.LeftAlignment;
            _mleader.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
            _mleader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfTopLine;
            // Left and right leader directions get the same attachment, so the text attaches the
            // same way on either side.
            _mleader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfTopLine, LeaderDirectionType.LeftLeader);
            _mleader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfTopLine, LeaderDirectionType.RightLeader);

            if (_mleader.Annotative != AnnotativeStates.False)
            {
                // SaveXProp is called right away because every GetEntity call makes a new wrapper,
                // and only what is saved into the MLeader outlasts this one.
                NodalSecantLeader leader = GetEntity();
                leader.OverallScale = SibCommands.GetOverallScale(db);
                leader.SaveXProp();
            }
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
            // All jig fields are pushed onto a fresh wrapper on every redraw, so values set
            // through the properties between drags appear in the next frame.
            NodalSecantLeader leader = GetEntity();
            leader.EndPoint = _firstLinePos;
            leader.StartPoint = _secondLinePos;
            leader.ContentsPosition = _ptLocation;
            leader.NodeName = _nodeName;
            leader.SheetNumber = _sheetNumber;
            leader.NodeAddress = _nodeAddress;
            leader.AdjustContentsAttachment(_inputPoint);
            leader.LoadDefaultsFromStyle();
            leader.SaveXProp();

            // Step 0 draws just the line through the wrapper; later steps draw the MLeader itself.
            if (Step == 0)
                leader.DrawLine(draw);
            else
                draw.Geometry.Draw(_mleader);
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            PromptPointResult ppr;
            if (Step == 0)
            {
                // In step 0 the second line point, contents position and raw input point all
                // follow the cursor. _secondLinePos starts at the origin, so a first cursor at the
                // origin yields NoChange.
                JigPromptPointOptions jigOpts = new JigPromptPointOptions(Properties.Resources.SpecifySecondLinePosition);
                jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
                jigOpts.BasePoint = _firstLinePos;
                jigOpts.UseBasePoint = true;
                ppr = prompts.AcquirePoint(jigOpts);
                Point3d prevSecondLinePos = _secondLinePos;
                _secondLinePos = ppr.Value;
                _ptLocation = ppr.Value;
                _inputPoint = ppr.Value;
                if (prevSecondLinePos.IsEqualTo(_secondLinePos))
                    return SamplerStatus.NoChange;
            }
            else
            {
                JigPromptPointOptions jigOpts = new JigPromptPointOptions(Properties.Resources.EnterContentsPositionOrNodenameSheetnumbernOdeaddress, "Nodename Sheetnumber nOdeaddress");
                jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
                ppr = prompts.AcquirePoint(jigOpts);
                // A keyword answer places nothing, as in NLeaderJig.
                if (ppr.Status == PromptStatus.Keyword) return SamplerStatus.OK;
                _inputPoint = ppr.Value;
                NodalSecantLeader leader = GetEntity();
                // NoChange is decided on the corrected position, not on the raw cursor, so cursor
                // moves that correct to the same point cause no redraw.
                Point3d correctContentsPosition = leader.CorrectContentsPosition(ppr.Value);
                if (correctContentsPosition == _ptLocation)
                    return SamplerStatus.NoChange;
                _ptLocation = correctContentsPosition;
                // The end and start points are copied back from the wrapper because WorldDraw
                // writes these fields onto the leader on every redraw; reading them here keeps the
                // values the wrapper holds after the correction.
                _firstLinePos = leader.EndPoint;
                _secondLinePos = leader.StartPoint;
            }

            // Only Cancel stops the drag; a null response or any other status returns OK.
            if (ppr.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            else
                return SamplerStatus.OK;
        }

        private NodalSecantLeader GetEntity()
        {
            // Each call wraps the same _mleader in a new NodalSecantLeader.
            return new NodalSecantLeader(_mleader);
        }
    }
}
