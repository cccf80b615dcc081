/*
 * Implements the native-side callbacks for three entity classes (leader, secant leader and node
 * mark) as static functions over raw pointers. Each group follows the same pattern. Some property
 * ids are answered locally with fixed category or name values. Every other id is forwarded to an
 * external base routine declared at the top of the file. The value, set-value and string-list
 * handlers only validate their out pointers and cookie before returning a failure code. The class
 * also holds the registration, map-initialisation, AddRef and destroy forwarders, which cast the
 * incoming pointer and delegate to the matching extern.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Telrarex.Properties;

internal unsafe partial class Module1 {
    /// <summary>
    /// PreserveSig means the native return value comes back as a raw int or pointer, with no
    /// conversion to an exception. Callers must therefore check each HRESULT themselves.
    /// SuppressUnmanagedCodeSecurity removes the security stack walk on each of these calls.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern IUnknown* AddRefUnknown(IUnknown* unknown);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int RegisterAtlModule(ATL.CAtlModule* module, uint resourceId, int register, ATL._ATL_REGMAP_ENTRY* replacements);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetPropertyCategoryBase(INodalLeaderDispatch* dispatch, int dispId, int* propertyCategory);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ATL._ATL_CONNMAP_ENTRY* CreateConnectionMap2(int* entryCount);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetDispatchPropertyCategory(DispatchProvider* provider, int dispId, int* propertyCategory);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetPropertyCategoryName(DispatchProvider* provider, int propertyCategory, uint localeId, char** name);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetPropertyName(DispatchProvider* provider, int dispId, char** name);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void DestroyInstance(NativeRecord084* record);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ATL._ATL_CONNMAP_ENTRY* CreateDispatchMap(int* entryCount);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void DestroyMapEntry(NativeRecord085* record);

    /// <summary>
    /// Ids in the case list are put in category 1 and the method returns 0 (S_OK), for example
    /// dispid 12 gives *ppropcat = 1. Any other id, such as 7, is handled by
    /// GetPropertyCategoryBase. This list contains 19, 20 and 21, while the secant-leader list does
    /// not and has 30 instead.
    /// </summary>
    internal static int GetLeaderPropertyCategory(CTelrarexNodalLeader* t, int dispid, int* ppropcat) {
        switch (dispid) {
            case 5:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 25:
            case 99:
            *ppropcat = 1;

            break;
            default:
            // The leader pointer is reinterpreted as the dispatch interface, so the base routine
            // sees the same object.
            return GetPropertyCategoryBase((INodalLeaderDispatch*)t, dispid, ppropcat);
        };

        return 0;
    }

    /// <summary>
    /// The pointer is cast to IUnknown* only for the AddRef call. The original argument is returned
    /// rather than AddRefUnknown's result, so callers get back exactly what they passed in.
    /// </summary>
    internal static ATL.PipeHandle* AddRefPipeHandle(ATL.PipeHandle* t) {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static ATL.MemoryRegionCell* AddRefMemoryRegionCell(ATL.MemoryRegionCell* t) {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static void DestroyNodalLeaderEntity(ATL.NodalLeaderComObject* t) {
        DestroyNodalLeader((CTelrarexNodalLeader*)t);
    }

    /// <summary>
    /// The returned map pointer is stored in the shared static field gby. Code reading gby depends
    /// on this having run first.
    /// </summary>
    internal static void InitConnectionMap4() {
        gby = CreateConnectionMap2(null);
    }

    /// <summary>
    /// The second argument is the module's registration resource id, and bRegister chooses between
    /// registering and unregistering.
    /// </summary>
    internal static int RegisterSecantLeader(int bRegister) {
        return RegisterAtlModule(atlModule, 129, bRegister, null);
    }

    /// <summary>
    /// Always reports 0 and ignores the instance.
    /// </summary>
    internal static int GetSecantLeaderStatus(CTelrarexNodalSecantLeader* t) {
        return 0;
    }

    internal static void ClearSecantLeaderState(CTelrarexNodalSecantLeader* t) {}
    /// <summary>
    /// Every instance gets the one module handle held in the static _hdllInstance, not a per-object
    /// value.
    /// </summary>
    internal static HINSTANCE__* GetModuleInstance(CTelrarexNodalSecantLeader* t) {
        return _hdllInstance;
    }

    internal static void DestroySecantLeaderInstance(NativeRecord051* t) {
        DestroyInstance((NativeRecord084*)t);
    }

    /// <summary>
    /// Always fails with E_NOTIMPL, whatever the ids or key buffer passed in.
    /// </summary>
    internal static int QueryObjectName(CTelrarexNodalSecantLeader* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName) {
        return E_NOTIMPL;
    }

    /// <summary>
    /// The null check on pVarOut comes before the cookie test, so a null out pointer yields
    /// E_POINTER even for a cookie that is out of range. Otherwise cookies 0, 1 and 2 give
    /// E_NOTIMPL and 3 or more give E_INVALIDARG. No value is ever written to pVarOut.
    /// </summary>
    internal static int GetPropertyValue(CTelrarexNodalSecantLeader* t, int dispID, uint dwCookie, tagVARIANT* pVarOut) {
        if (pVarOut == null) {
            return E_POINTER;
        }

        int result;
        if (dwCookie < 3) {
            result = E_NOTIMPL;
        }
        else {
            result = E_INVALIDARG;
        }

        return result;
    }

    /// <summary>
    /// VarIn is passed by value, so there is no pointer to check. The result depends only on the
    /// cookie: below 3 gives E_NOTIMPL, 3 or more gives E_INVALIDARG.
    /// </summary>
    internal static int SetPropertyValue(CTelrarexNodalSecantLeader* t, int dispID, uint dwCookie, tagVARIANT VarIn) {
        int result;
        if (dwCookie < 3) {
            result = E_NOTIMPL;
        }
        else {
            result = E_INVALIDARG;
        }

        return result;
    }

    internal static int GetPropertyStrings(CTelrarexNodalSecantLeader* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut) {
        // Both out arrays must be non-null. If either one is null the result is E_POINTER; if both
        // are present the result is E_NOTIMPL.
        if (pCaStringsOut != null && pCaCookiesOut != null) {
            return E_NOTIMPL;
        }
        else {
            return E_POINTER;
        }
    }

    /// <summary>
    /// Each recognised dispId is mapped to a localized resource string returned as a newly
    /// allocated BSTR, with return value 0. Ownership of that BSTR passes to the caller, who frees
    /// it with SysFreeString. Ids not listed here, such as 19, fall through to the base
    /// GetPropertyName at the end.
    /// </summary>
    internal static int GetPropertyNameString(CTelrarexNodalSecantLeader* t, int dispId, char** propName) {
        if (dispId == 1025) {
            // Marshal.StringToBSTR allocates unmanaged memory, and the pointer is handed out
            // directly without being freed here.
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.NodalSecantLeader);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 5) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityStyle);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 10) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderEntityName);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 11) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderNodeName);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 12) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderSheetNumber);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 13) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderNodeAddress);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 14) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderTextStyle);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 15) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderTextAlignment);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 16) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderTextHeight);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 17) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderTextHeightSmall);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 18) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderMaskBackground);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 25) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderContentsRotation);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 30) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_NodalSecantLeaderDashType);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        // The ids from 1281 upward name general entity properties such as layer and linetype,
        // using shared resource strings instead of secant-leader ones.
        if (dispId == 1281) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityLayer);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 1282) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityLinetype);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 1283) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityLinetypeScale);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 1299) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityPlotStyleName);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 1300) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityLineweight);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 1301) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityHyperlinks);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 1302) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityTrueColor);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        if (dispId == 1399) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityMaterial);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        // Id 99 is tested last. Because every branch matches a distinct id, the order of the tests
        // does not change the result.
        if (dispId == 99) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.S_EntityOverallScale);
            *propName = (char*)bstr.ToPointer();
            return 0;
        }

        // The entity pointer is reinterpreted as the DispatchProvider so the base can supply names
        // for every other id.
        return GetPropertyName((DispatchProvider*)t, dispId, propName);
    }

    /// <summary>
    /// Category 1 is the value the category methods assign to this file's own property ids. Asking
    /// for category 1 therefore returns the custom category name as a new BSTR. Any other category
    /// is passed to the base.
    /// </summary>
    internal static int GetCategoryName(CTelrarexNodalSecantLeader* t, int propcat, uint lcid, char** pbstrName) {
        if (propcat == 1) {
            System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(Resources.TelrarexCategoryName);
            *pbstrName = (char*)bstr.ToPointer();
            return 0;
        }

        return GetPropertyCategoryName((DispatchProvider*)t, propcat, lcid, pbstrName);
    }

    /// <summary>
    /// Works like GetLeaderPropertyCategory but with a different id list. For example dispid 30
    /// gives category 1 here, while 19 to 21 go to the base.
    /// </summary>
    internal static int GetDispatchLeaderCategory(CTelrarexNodalSecantLeader* t, int dispid, int* ppropcat) {
        switch (dispid) {
            case 5:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 25:
            case 30:
            case 99:
            *ppropcat = 1;

            break;
            default:
            return GetDispatchPropertyCategory((DispatchProvider*)t, dispid, ppropcat);
        };

        return 0;
    }

    /// <summary>
    /// Like the other AddRef helpers, this returns the argument it was given after incrementing
    /// through IUnknown.
    /// </summary>
    internal static ATL.PoolSlot* AddRefPoolSlot(ATL.PoolSlot* t) {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static ATL.RetryBackoffCell* AddRefRetryBackoffCell(ATL.RetryBackoffCell* t) {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    /// <summary>
    /// The COM-object pointer is cast to the entity type and torn down by DestroyNodalSecantLeader.
    /// </summary>
    internal static void DestroySecantLeaderEntity(ATL.NodalSecantLeaderComObject* t) {
        DestroyNodalSecantLeader((CTelrarexNodalSecantLeader*)t);
    }

    /// <summary>
    /// Stores the created map in the static gkv, in the same way InitConnectionMap4 fills gby.
    /// </summary>
    internal static void InitDispatchMap() {
        gkv = CreateDispatchMap(null);
    }

    /// <summary>
    /// Same registration path as RegisterSecantLeader but with resource id 111.
    /// </summary>
    internal static int RegisterNodeMark(int bRegister) {
        return RegisterAtlModule(atlModule, 111, bRegister, null);
    }

    internal static int GetNodeMarkStatus(CTelrarexNodeMark* t) {
        return 0;
    }

    internal static void ClearNodeMarkState(CTelrarexNodeMark* t) {}
    /// <summary>
    /// Returns the same shared _hdllInstance handle as the secant-leader variant.
    /// </summary>
    internal static HINSTANCE__* GetNodeMarkModule(CTelrarexNodeMark* t) {
        return _hdllInstance;
    }

    /// <summary>
    /// The entry pointer is reinterpreted as NativeRecord085 before it is passed to
    /// DestroyMapEntry.
    /// </summary>
    internal static void DestroyNodeMarkEntry(NativeRecord052* t) {
        DestroyMapEntry((NativeRecord085*)t);
    }

    internal static int QueryNodeMarkName(CTelrarexNodeMark* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName) {
        return E_NOTIMPL;
    }

    /// <summary>
    /// Checks follow the same order as GetPropertyValue: null pVarOut gives E_POINTER, cookie below
    /// 3 gives E_NOTIMPL, otherwise E_INVALIDARG.
    /// </summary>
    internal static int GetNodeMarkValue(CTelrarexNodeMark* t, int dispID, uint dwCookie, tagVARIANT* pVarOut) {
        if (pVarOut == null) {
            return E_POINTER;
        }

        int result;
        if (dwCookie < 3) {
            result = E_NOTIMPL;
        }
        else {
            result = E_INVALIDARG;
        }

        return result;
    }

    /// <summary>
    /// Only the cookie decides the result, in the same way as SetPropertyValue.
    /// </summary>
    internal static int SetNodeMarkValue(CTelrarexNodeMark* t, int dispID, uint dwCookie, tagVARIANT VarIn) {
        int result;
        if (dwCookie < 3) {
            result = E_NOTIMPL;
        }
        else {
            result = E_INVALIDARG;
        }

        return result;
    }

    /// <summary>
    /// A null pointer in either output array gives E_POINTER. When both are supplied the result is
    /// E_NOTIMPL and nothing is written.
    /// </summary>
    internal static int GetNodeMarkStrings(CTelrarexNodeMark* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut) {
        if (pCaStringsOut != null && pCaCookiesOut != null) {
            return E_NOTIMPL;
        }
        else {
            return E_POINTER;
        }
    }
}
