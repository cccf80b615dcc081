using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Telrarex.Helpers
{
    /// <summary>
    /// Mainly for reactors to identify the action beind done in AutoCAD.
    /// </summary>
    public class CurrentCmdHelper
    {
        /// <summary>
        /// The CMDNAMES system variable holds the active command names, nested ones joined by
        /// apostrophes.
        /// </summary>
        const string CURRENT_COMMAND = "CMDNAMES";

        // Adding some common command names here.
        public const string CMD_COPY = "COPY";
        public const string CMD_ROTATE = "ROTATE";
        public const string CMD_MIRROR = "MIRROR";

        private CurrentCmdHelper() { }

        /// <summary>
        /// Gets current command name.
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentCommand()
        {
            // Returns null if the variable is not a string.
            return Application.GetSystemVariable(CURRENT_COMMAND) as string;
        }

        /// <summary>
        /// Compares the given string with current command name.
        /// </summary>
        /// <param name="cmdName"></param>
        /// <returns>Returns true if the given string is equal to current command name.</returns>
        public static bool IsCurrentCommand(string cmdName)
        {
            var curCmd = GetCurrentCommand();
            // Exact, case-sensitive match of the whole value, so a nested or transparent command
            // like "COPY'ZOOM" does not count; a null current command throws.
            return curCmd.Equals(cmdName);
        }

        /// <summary>
        /// Returns true if current command is COPY.
        /// </summary>
        /// <returns></returns>
        public static bool IsCmdCopy()
        {
            return IsCurrentCommand(CMD_COPY);
        }

        /// <summary>
        /// Returns true if current command is MIRROR.
        /// </summary>
        /// <returns></returns>
        public static bool IsCmdMirror()
        {
            return IsCurrentCommand(CMD_MIRROR);
        }

        /// <summary>
        /// Returns true if current command is ROTATE.
        /// </summary>
        /// <returns></returns>
        public static bool IsCmdRotate()
        {
            return IsCurrentCommand(CMD_ROTATE);
        }
    }
}
