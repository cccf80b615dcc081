// Stand-in for the CAD host program (acad.exe): not the real host. It loads the add-in and runs its commands.
namespace Autodesk.AutoCAD
{
    internal static class HostProgram
    {
        [System.STAThread]
        private static int Main(string[] args) => Host.RunProgram(args);
    }
}
