/*
 * Defines a callback type whose handlers receive one AutoCAD ObjectId.
 */
using Autodesk.AutoCAD.DatabaseServices;


namespace Telrarex.Proxies
{
    public delegate void ProxyEventHandler(ObjectId objectId);
}
