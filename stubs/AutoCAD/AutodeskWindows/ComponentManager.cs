// Stand-in for the host's API (Autodesk.Windows): not the real host.
namespace Autodesk.Windows
{
    /// <summary>Only the namespace is named by the add-in; the ribbon manager itself is not used.</summary>
    public static class ComponentManager { }
}
