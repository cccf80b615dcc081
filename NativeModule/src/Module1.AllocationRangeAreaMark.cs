/*
 * Supplies property-browsing behaviour for two custom drawing entities, an allocation range and an
 * area mark, as static functions whose first argument is a pointer to the native object. Each
 * entity maps numeric dispatch IDs to localized names from Resources and places its own IDs in
 * category 1, which is named with the Telrarex category string. Any ID or category an entity does
 * not handle is passed to a base routine for the same object. Names are written as BSTRs through
 * the caller's out pointer, and 0 means success. The remaining functions cast a pointer to a base
 * type and forward it to a destroy, add-ref or registration routine, or return a fixed value such
 * as 0, E_NOTIMPL or the stored module instance handle.
 */
using System;
using System.Runtime.InteropServices;
using Telrarex.Properties;

internal partial class Module1
{
    /// <summary>
    /// Passes the object, viewed as an EntityStyleObject, to pei with the arguments 0 and 8, then
    /// returns the same pointer so the call can be used inline.
    /// </summary>
    internal static unsafe EntityStylePropertyImpl* InitializeStyleProperty(EntityStylePropertyImpl* t)
    {
        pei((EntityStyleObject*)t, 0, 8);
        return t;
    }

    internal static unsafe int RegisterEntityStyleProperty(int bRegister)
    {
        // Registers or unregisters the ATL module entry with resource ID 107; bRegister selects
        // which, and RegisterAtlModule's result is returned unchanged.
        return RegisterAtlModule(atlModule, 107u, bRegister, null);
    }

    /// <summary>
    /// Reports zero type infos and ignores the object.
    /// </summary>
    internal static unsafe int GetTypeInfoCount(CTelrarexAllocationRange* t)
    {
        return 0;
    }

    internal static unsafe void ResetAllocationRange(CTelrarexAllocationRange* t)
    {
    }

    /// <summary>
    /// Every allocation range returns the same shared _hdllInstance handle.
    /// </summary>
    internal static unsafe HINSTANCE__* GetModuleHandle(CTelrarexAllocationRange* t)
    {
        return _hdllInstance;
    }

    /// <summary>
    /// Hands the object to pgp as a CComObjectRootBase and returns the input pointer.
    /// </summary>
    internal static unsafe ATL.CounterCell* AddRefComObject(ATL.CounterCell* t)
    {
        pgp((ATL.CComObjectRootBase*)t);
        return t;
    }

    internal static unsafe void DisposePropertyHolder(NativeRecord034* t)
    {
        // Reinterprets the holder as a NativeRecord067 and releases it through
        // ReleaseNativeRecord067.
        ReleaseNativeRecord067((NativeRecord067*)t);
    }

    internal static unsafe void DestroyStyleProperty(EntityStylePropertyImpl* t)
    {
        DestroyEntityStyleObject((EntityStyleObject*)t);
    }

    internal static unsafe int GetNamedKeyNotImplemented(CTelrarexAllocationRange* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        return E_NOTIMPL;
    }

    /// <summary>
    /// Both output pointers are checked first, so a null one yields E_POINTER even for an
    /// unsupported dispID. Only dispID 20, the insertion point, offers predefined strings.
    /// </summary>
    internal static unsafe int GetCategoryStrings(CTelrarexAllocationRange* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            if (dispID != 20)
            {
                return E_NOTIMPL;
            }
            // The insertion point resource string becomes a BSTR and is passed with the value 2 to
            // GetCAStringsXYZ, which fills the string and cookie outputs; its result is returned
            // as is.
            IntPtr insertionPoint = Marshal.StringToBSTR(Resources.S_AllocationRangeInsertionPoint);
            return GetCAStringsXYZ((char*)insertionPoint.ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
        }
        return E_POINTER;
    }

    /// <summary>
    /// Known IDs pick a resource string, for example dispId 21 gives
    /// S_AllocationRangeFirstBoundary. IDs from 1025 up name common entity properties such as layer
    /// and linetype. They are answered here with this module's resources rather than by the base.
    /// </summary>
    internal static unsafe int GetEntityPropertyName(CTelrarexAllocationRange* t, int dispId, char** propName)
    {
        string name;
        switch (dispId)
        {
            case 5:
                name = Resources.S_EntityStyle;
                break;
            case 10:
                name = Resources.S_AllocationRangeEntityName;
                break;
            case 20:
                name = Resources.S_AllocationRangeInsertionPoint;
                break;
            case 21:
                name = Resources.S_AllocationRangeFirstBoundary;
                break;
            case 22:
                name = Resources.S_AllocationRangeSecondBoundary;
                break;
            case 99:
                name = Resources.S_EntityOverallScale;
                break;
            case 1025:
                name = Resources.AllocationRange;
                break;
            case 1281:
                name = Resources.S_EntityLayer;
                break;
            case 1282:
                name = Resources.S_EntityLinetype;
                break;
            case 1283:
                name = Resources.S_EntityLinetypeScale;
                break;
            case 1299:
                name = Resources.S_EntityPlotStyleName;
                break;
            case 1300:
                name = Resources.S_EntityLineweight;
                break;
            case 1301:
                name = Resources.S_EntityHyperlinks;
                break;
            case 1302:
                name = Resources.S_EntityTrueColor;
                break;
            case 1399:
                name = Resources.S_EntityMaterial;
                break;
            default:
                // Unknown IDs, such as 30, go to the base routine, which sets propName itself; its
                // result is returned directly.
                return AllocationRangeBaseGetDisplayName((NativeRecord100*)t, dispId, propName);
        }
        *propName = (char*)Marshal.StringToBSTR(name).ToPointer();
        // S_OK once the BSTR is stored. By COM convention the caller frees the returned string.
        return 0;
    }

    /// <summary>
    /// Category 1 is this module's own group. Every other propcat, together with lcid, is answered
    /// by the base.
    /// </summary>
    internal static unsafe int GetPropertyCategoryName(CTelrarexAllocationRange* t, int propcat, uint lcid, char** pbstrName)
    {
        if (propcat == 1)
        {
            *pbstrName = (char*)Marshal.StringToBSTR(Resources.TelrarexCategoryName).ToPointer();
            return 0;
        }
        return AllocationRangeBaseGetCategoryName((NativeRecord100*)t, propcat, lcid, pbstrName);
    }

    internal static unsafe int GetPropertyCategory(CTelrarexAllocationRange* t, int dispid, int* ppropcat)
    {
        // These are exactly the six IDs below 1025 that GetEntityPropertyName names, so they are
        // grouped under TelrarexCategoryName. IDs from 1025 upward keep the base category.
        switch (dispid)
        {
            case 5:
            case 10:
            case 20:
            case 21:
            case 22:
            case 99:
                *ppropcat = 1;
                return 0;
            default:
                return AllocationRangeBaseMapPropertyToCategory((NativeRecord100*)t, dispid, ppropcat);
        }
    }

    internal static unsafe IPerPropertyBrowsing* AddRefPropertyBrowsing(IPerPropertyBrowsing* t)
    {
        // Each of these add-ref helpers views the pointer as IUnknown, calls AddRefUnknown, and
        // returns the same pointer unchanged.
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe ATL.ThreadSlotHandle* AddRefUnknownHolder(ATL.ThreadSlotHandle* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe void ReleaseStyleAdapter(StyleAdapter* t)
    {
        // Forwards to the base-type destructor through a pointer cast.
        DestroyStyleAdapterBase((StyleAdapterBase*)t);
    }

    internal static unsafe void DisposeComStream(ATL.TokenBucketSlot* t)
    {
        DestroyLinkedRingNode((ATL.LinkedRingNode*)t);
    }

    internal static unsafe ATL.WeakHandleCell* AddRefConnectionHolder(ATL.WeakHandleCell* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe IEnumConnectionPoints* AddRefConnectionPoints(IEnumConnectionPoints* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe void ReleaseAllocationHolder(ATL.ComAllocationHolder* t)
    {
        // Treats the holder pointer as the allocation range object itself and destroys it, so the
        // holder must address that object.
        DestroyAllocationRange((CTelrarexAllocationRange*)t);
    }

    internal static unsafe void InitializeSharedState()
    {
        // Stores the result of pfi(0L) in the shared field aoh.
        aoh = pfi(0L);
    }

    internal static unsafe void DisposeAreaStyle(AreaStyle* t)
    {
        DestroyAreaStyleBase((AreaStyleBase*)t);
    }

    internal static unsafe IEnumConnections* AddRefConnections(IEnumConnections* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe int RegisterAreaMarkProperty(int bRegister)
    {
        // Same registration path as the allocation range, using resource ID 135.
        return RegisterAtlModule(atlModule, 135u, bRegister, null);
    }

    internal static unsafe int GetAreaMarkTypeInfoCount(CTelrarexAreaMark* t)
    {
        return 0;
    }

    internal static unsafe void ResetAreaMark(CTelrarexAreaMark* t)
    {
    }

    internal static unsafe HINSTANCE__* GetAreaMarkModuleHandle(CTelrarexAreaMark* t)
    {
        // Returns the same shared module handle as the allocation range.
        return _hdllInstance;
    }

    internal static unsafe void DisposeAreaMarkHolder(NativeRecord035* t)
    {
        // Reinterprets the holder as a NativeRecord068 and releases it.
        ReleaseNativeRecord068((NativeRecord068*)t);
    }

    internal static unsafe void DestroyTextStyleProperty(TextStylePropertyImpl* t)
    {
        // Text style properties are destroyed through the same EntityStyleObject routine as entity
        // style properties.
        DestroyEntityStyleObject((EntityStyleObject*)t);
    }

    internal static unsafe int GetAreaMarkNamedKeyNotImplemented(CTelrarexAreaMark* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        return E_NOTIMPL;
    }

    /// <summary>
    /// A null pVarOut returns E_POINTER before the cookie is examined. Otherwise cookies 0 to 2
    /// give E_NOTIMPL and any larger cookie, for example 5, gives E_INVALIDARG. dispID is never
    /// read.
    /// </summary>
    internal static unsafe int GetAreaMarkVariant(CTelrarexAreaMark* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
    {
        if (pVarOut == null)
        {
            return E_POINTER;
        }
        int result;
        if (dwCookie < 3u)
        {
            result = E_NOTIMPL;
        }
        else
        {
            result = E_INVALIDARG;
        }
        return result;
    }

    /// <summary>
    /// Uses the same cookie rule as the getter. There is no pointer check because VarIn arrives by
    /// value.
    /// </summary>
    internal static unsafe int SetAreaMarkVariant(CTelrarexAreaMark* t, int dispID, uint dwCookie, tagVARIANT VarIn)
    {
        int result;
        if (dwCookie < 3u)
        {
            result = E_NOTIMPL;
        }
        else
        {
            result = E_INVALIDARG;
        }
        return result;
    }

    /// <summary>
    /// No area mark property offers predefined strings. Null outputs give E_POINTER and all other
    /// calls give E_NOTIMPL.
    /// </summary>
    internal static unsafe int GetAreaMarkCategoryStrings(CTelrarexAreaMark* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            return E_NOTIMPL;
        }
        return E_POINTER;
    }

    /// <summary>
    /// This is the area mark name table. IDs 52 and 98 use the level mark resources
    /// S_LevelMarkOnPlanTextHeight and S_LevelMarkMeasurementScale.
    /// </summary>
    internal static unsafe int GetAreaMarkPropertyName(CTelrarexAreaMark* t, int dispId, char** propName)
    {
        string name;
        switch (dispId)
        {
            case 5:
                name = Resources.S_EntityStyle;
                break;
            case 10:
                name = Resources.S_AreaMarkEntityName;
                break;
            case 20:
                name = Resources.S_AreaMarkTotalAreaValue;
                break;
            case 30:
                name = Resources.S_AreaMarkNumber;
                break;
            case 40:
                name = Resources.S_AreaMarkType;
                break;
            case 50:
                name = Resources.S_AreaMarkObjectName;
                break;
            case 51:
                name = Resources.S_AreaMarkTextStyle;
                break;
            case 52:
                name = Resources.S_LevelMarkOnPlanTextHeight;
                break;
            case 60:
                name = Resources.S_AreaMarkRoomAssignment;
                break;
            case 70:
                name = Resources.S_AreaMarkExplosibility;
                break;
            case 80:
                name = Resources.S_AreaMarkFloorType;
                break;
            case 98:
                name = Resources.S_LevelMarkMeasurementScale;
                break;
            case 99:
                name = Resources.S_EntityOverallScale;
                break;
            case 1025:
                name = Resources.AreaMark;
                break;
            case 1281:
                name = Resources.S_EntityLayer;
                break;
            case 1282:
                name = Resources.S_EntityLinetype;
                break;
            case 1283:
                name = Resources.S_EntityLinetypeScale;
                break;
            case 1299:
                name = Resources.S_EntityPlotStyleName;
                break;
            case 1300:
                name = Resources.S_EntityLineweight;
                break;
            case 1301:
                name = Resources.S_EntityHyperlinks;
                break;
            case 1302:
                name = Resources.S_EntityTrueColor;
                break;
            case 1399:
                name = Resources.S_EntityMaterial;
                break;
            default:
                // Unlisted IDs are answered by AreaMarkBaseGetDisplayName, which fills propName
                // itself.
                return AreaMarkBaseGetDisplayName((AreaMarkBase*)t, dispId, propName);
        }
        *propName = (char*)Marshal.StringToBSTR(name).ToPointer();
        return 0;
    }

    internal static unsafe int GetAreaMarkCategoryName(CTelrarexAreaMark* t, int propcat, uint lcid, char** pbstrName)
    {
        // Uses the same rule as the allocation range: category 1 gets the Telrarex name, and any
        // other value goes to the base.
        if (propcat == 1)
        {
            *pbstrName = (char*)Marshal.StringToBSTR(Resources.TelrarexCategoryName).ToPointer();
            return 0;
        }
        return AreaMarkBaseGetCategoryName((AreaMarkBase*)t, propcat, lcid, pbstrName);
    }

    internal static unsafe int GetAreaMarkPropertyCategory(CTelrarexAreaMark* t, int dispid, int* ppropcat)
    {
        // These are exactly the thirteen IDs below 1025 named by GetAreaMarkPropertyName, all
        // placed in category 1. Shared IDs from 1025 up use the base mapping.
        switch (dispid)
        {
            case 5:
            case 10:
            case 20:
            case 30:
            case 40:
            case 50:
            case 51:
            case 52:
            case 60:
            case 70:
            case 80:
            case 98:
            case 99:
                *ppropcat = 1;
                return 0;
            default:
                return AreaMarkBaseMapPropertyToCategory((AreaMarkBase*)t, dispid, ppropcat);
        }
    }

    internal static unsafe void DisposeAreaMarkBrowser(AreaMarkBrowser* t)
    {
        // Forwards to the base-type destructor through a pointer cast.
        DestroyAreaMarkBrowserBase((AreaMarkBrowserBase*)t);
    }

    internal static unsafe ATL.TimerEntry* AddRefAreaHolder(ATL.TimerEntry* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe ATL.DelayedTaskCell* AddRefAreaSink(ATL.DelayedTaskCell* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe void ReleaseAreaMarkHolder(ATL.ComAreaMarkHolder* t)
    {
        // Treats the holder pointer as the area mark object itself and destroys it.
        DestroyAreaMark((CTelrarexAreaMark*)t);
    }

    internal static unsafe void InitializeAreaMarkState()
    {
        // Stores the result of phj(0L) in the shared field bad.
        bad = phj(0L);
    }

    internal static unsafe void DisposeAreaMarkWrapper(AreaMarkWrapper* t)
    {
        // Forwards to the wrapper's base destructor through a pointer cast.
        DestroyAreaMarkWrapperBase((AreaMarkWrapperBase*)t);
    }
}
