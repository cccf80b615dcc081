// Stand-in for the add-in's proxy module (SPDSExtProxy): not the real module.
namespace SPDSExtProxy
{
    /// <summary>The module's extension class; the add-in names it (an alias) but calls nothing of it.</summary>
    public static class Ext { }
}
