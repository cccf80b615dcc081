// Stand-in for the host's API (Autodesk.AutoCAD.GraphicsInterface): not the real host.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Anything that draws itself. The public calls go through the applicable DrawableOverrule
    /// first (as the host does) and fall back to the object's own drawing (the internal Sub* members).</summary>
    public abstract class Drawable : RXObject
    {
        protected Drawable() { }

        public int SetAttributes(DrawableTraits traits)
            => Overrule.Run<DrawableOverrule, int>(this, nameof(SetAttributes), null, o => o.SetAttributes(this, traits), () => SubSetAttributes(traits));

        public bool WorldDraw(WorldDraw wd)
            => Overrule.Run<DrawableOverrule, bool>(this, nameof(WorldDraw), null, o => o.WorldDraw(this, wd), () => SubWorldDraw(wd));

        public void ViewportDraw(ViewportDraw vd)
            => Overrule.Run<DrawableOverrule>(this, nameof(ViewportDraw), null, o => o.ViewportDraw(this, vd), () => SubViewportDraw(vd));

        internal virtual int SubSetAttributes(DrawableTraits traits) => 0;
        /// <summary>Plain drawing; returns false when the object also wants ViewportDraw.</summary>
        internal virtual bool SubWorldDraw(WorldDraw wd) => true;
        internal virtual void SubViewportDraw(ViewportDraw vd) { }
    }

    public class DrawableOverrule : Overrule
    {
        public virtual int SetAttributes(Drawable drawable, DrawableTraits traits)
            => Run<DrawableOverrule, int>(drawable, nameof(SetAttributes), this, o => o.SetAttributes(drawable, traits), () => drawable.SubSetAttributes(traits));

        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd)
            => Run<DrawableOverrule, bool>(drawable, nameof(WorldDraw), this, o => o.WorldDraw(drawable, wd), () => drawable.SubWorldDraw(wd));

        public virtual void ViewportDraw(Drawable drawable, ViewportDraw vd)
            => Run<DrawableOverrule>(drawable, nameof(ViewportDraw), this, o => o.ViewportDraw(drawable, vd), () => drawable.SubViewportDraw(vd));

        public virtual int ViewportDrawLogicalFlags(Drawable drawable, ViewportDraw vd)
            => Run<DrawableOverrule, int>(drawable, nameof(ViewportDrawLogicalFlags), this, o => o.ViewportDrawLogicalFlags(drawable, vd), () => 0);
    }
}
