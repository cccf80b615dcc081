using Autodesk.AutoCAD.DatabaseServices;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;

using AcAp = Autodesk.AutoCAD.ApplicationServices;
using AcRead = Autodesk.AutoCAD.Runtime;

using Telrarex.Styles;
using Telrarex.UI;

namespace Telrarex.Reactors
{
    /// <summary>
    /// Делегат события запуска/окончания команд ядра стилей
    /// </summary>
    /// <param name="isWillStart">
    /// Событие постоения (isWillStart = true) или окончания (isWillStart = false) команды
    /// </param>
    internal delegate void SibStylesCommandEventHandler( bool isWillStart );
}
