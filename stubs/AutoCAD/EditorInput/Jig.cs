// Stand-in for the host's API (Autodesk.AutoCAD.EditorInput): not the real host.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

    [Flags]
    public enum UserInputControls
    {
        GovernedByOrthoMode = 1, NullResponseAccepted = 2, DoNotEchoCancelForCtrlC = 4, DoNotUpdateLastPoint = 8,
        NoDwgLimitsChecking = 16, NoZeroResponseAccepted = 32, NoNegativeResponseAccepted = 64, Accept3dCoordinates = 128,
        AcceptMouseUpAsPoint = 256, AnyBlankTerminatesInput = 512, InitialBlankTerminatesInput = 1024,
        AcceptOtherInputString = 2048, GovernedByUCSDetect = 4096, NoZDirectionOrtho = 8192, UseBasePointElevation = 65536,
    }

    public abstract class JigPromptOptions : PromptOptions
    {
        protected JigPromptOptions() : base("") { }
        protected JigPromptOptions(string message) : base(message) { }
        protected JigPromptOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords, globalKeywords) { }
        public UserInputControls UserInputControls { get; set; }
    }

    public abstract class JigPromptGeometryOptions : JigPromptOptions
    {
        protected JigPromptGeometryOptions() { }
        protected JigPromptGeometryOptions(string message) : base(message) { }
        protected JigPromptGeometryOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords, globalKeywords) { }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    public class JigPromptPointOptions : JigPromptGeometryOptions
    {
        public JigPromptPointOptions() { }
        public JigPromptPointOptions(string message) : base(message) { }
        public JigPromptPointOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords, globalKeywords) { }
    }

    /// <summary>Hands the one input line of the current <see cref="Editor.Drag(Jig)"/> call to the jig's sampler.</summary>
    public sealed class JigPrompts
    {
        readonly Editor editor;
        internal JigPrompts(Editor editor) { this.editor = editor; }
        internal PromptResult Last { get; private set; }

        public PromptPointResult AcquirePoint(string message) => AcquirePoint(new JigPromptPointOptions(message));
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var r = editor.AcquirePoint(options, Last as PromptPointResult);
            Last = r;
            return r;
        }
    }

    public abstract class Jig
    {
        protected Jig() { }
        protected internal abstract SamplerStatus Sampler(JigPrompts prompts);
        internal abstract void Refresh();
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; }
        protected internal abstract bool Update();
        internal override void Refresh() => Update();
    }

    public abstract class DrawJig : Jig
    {
        protected DrawJig() { }
        protected internal abstract bool WorldDraw(GraphicsInterface.WorldDraw draw);
        internal override void Refresh() => WorldDraw(Host.NewWorldDraw());
    }
}
