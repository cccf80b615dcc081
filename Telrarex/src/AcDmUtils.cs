/*
 * Looks up an arrow block's ObjectId by name through the native helper in UpgradeHelper, turning
 * the returned native id pointer into a managed ObjectId, or returning false with ObjectId.Null
 * when the status is not OK.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Telrarex;

class AcDmUtils
{
    public static bool findArrowId(string name, out ObjectId idBlock, Database Db)
    {
        // An out parameter must be set on every path, so callers get ObjectId.Null whenever false
        // is returned.
        idBlock = ObjectId.Null;
        IntPtr ptrPointed = IntPtr.Zero;
        
        if (UpgradeHelper.getArrowId(name, ref ptrPointed, Db.UnmanagedObject) != ErrorStatus.OK)
        {
            return false;
        }

        idBlock = new ObjectId(ptrPointed);
        return true;
    }

    public static bool getArrowId(string name, out ObjectId idBlock, Database Db)
    {
        idBlock = ObjectId.Null;
        IntPtr ptrPointed = IntPtr.Zero;

        // Unlike findArrowId, a null Db is not dereferenced; it is passed on as a zero pointer and
        // the native call decides what that means.
        if (UpgradeHelper.getArrowId(name, ref ptrPointed, Db == null ? IntPtr.Zero : Db.UnmanagedObject) != ErrorStatus.OK)
        {
            return false;
        }

        idBlock = new ObjectId(ptrPointed);
        return true;
    }
}
