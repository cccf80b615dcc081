/*
 * Provides the managed callbacks that a property inspector calls for the specifications,
 * stage-leader and view COM objects, along with the native entry points those callbacks forward
 * to. Each callback answers a fixed set of dispatch ids itself. Any other id goes to a native
 * shared implementation, with the object pointer cast to ObjectBase or PropertyContext. Names
 * handed back to callers are BSTRs built from the Resources class. Both objects' resource and
 * registration methods share the static _hdllInstance and atlModule, and the Init methods store
 * native connection maps in static fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Telrarex.Properties;

internal partial class Module1
{
    /// <summary>
    /// These externs have no managed body. PreserveSig hands the native int result back unchanged,
    /// so HRESULT-style codes reach the wrappers below as plain return values.
    /// SuppressUnmanagedCodeSecurity skips the security stack walk on each call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetCAStringsXYZ(char* p0, int p1, tagOPMLPOLESTR* p2, tagOPMDWORD* p3);

    /// <summary>
    /// The AddRef wrappers below call this with their own pointer cast to IUnknown* and ignore its
    /// return value.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe IUnknown* AddRefUnknown(IUnknown* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegisterAtlModule(ATL.CAtlModule* p0, uint p1, int p2, ATL._ATL_REGMAP_ENTRY* p3);

    /// <summary>
    /// This is the fallback for specifications dispids that MapSpecificationsPropertyToCategory
    /// does not claim for category 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int BaseMapPropertyToCategory(ObjectBase* p0, int p1, int* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int BaseShowProperty(ObjectBase* p0, int p1, int* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL._ATL_CONNMAP_ENTRY* GetSpecificationsConnMap(int* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroyPropertyPageHandle(PropertyPageHandle* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ContextMapPropertyToCategory(PropertyContext* p0, int p1, int* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ContextGetCategoryName(PropertyContext* p0, int p1, uint p2, char** p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ContextGetDisplayName(PropertyContext* p0, int p1, char** p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroyRecord094(NativeRecord094* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL._ATL_CONNMAP_ENTRY* GetStageLeaderConnMap(int* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroyRecord095(NativeRecord095* p0);

    /// <summary>
    /// The switch subtracts 5 from dispid, so the cases 0, 5, 15, 16, 17 and 94 stand for dispids
    /// 5, 10, 20, 21, 22 and 99. For example, dispid 99 gives 94, writes category 1 and returns 0.
    /// Dispid 6 gives 1, which falls to the base mapper, and the base result is returned unchanged.
    /// </summary>
    internal static unsafe int MapSpecificationsPropertyToCategory(CTelrarexSpecifications* t, int dispid, int* ppropcat)
    {
        switch (dispid - 5)
        {
            case 0:
            case 5:
            case 15:
            case 16:
            case 17:
            case 94:
                *ppropcat = 1;
                break;
            default:
                return BaseMapPropertyToCategory((ObjectBase*)t, dispid, ppropcat);
        }

        return 0;
    }

    /// <summary>
    /// Writing 1 before the base call means the base sees 1 already in *pShow, so 1 stands unless
    /// the base writes another value. The base's return code is the result.
    /// </summary>
    internal static unsafe int ShowSpecificationsProperty(CTelrarexSpecifications* t, int dispID, int* pShow)
    {
        *pShow = 1;
        return BaseShowProperty((ObjectBase*)t, dispID, pShow);
    }

    /// <summary>
    /// Adds a reference through the IUnknown view of the slot and returns the same pointer, so a
    /// caller can take a reference and use the pointer in one expression.
    /// </summary>
    internal static unsafe ATL.ValueSlot* AddRefValueSlot(ATL.ValueSlot* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe ATL.RandomStateCell* AddRefRandomStateCell(ATL.RandomStateCell* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    /// <summary>
    /// The COM-object pointer is reinterpreted as the specifications class, not converted, before
    /// the destructor runs.
    /// </summary>
    internal static unsafe void DestroySpecificationsObject(ATL.SpecificationsComObject* t)
    {
        DestructSpecifications((CTelrarexSpecifications*)t);
    }

    internal static unsafe void InitSpecificationsConnMap()
    {
        // Null is passed for the int* argument, and the returned map pointer is kept in a static
        // field for later use.
        SpecificationsConnMap = GetSpecificationsConnMap(null);
    }

    internal static unsafe void DestroyPageContext(PageContext* t)
    {
        DestroyPropertyPageHandle((PropertyPageHandle*)t);
    }

    internal static unsafe int UpdateStageLeaderRegistry(int bRegister)
    {
        // Passes the fixed value 104, the caller's register flag unchanged, and a null entry map.
        // View registration below differs only in passing 131.
        return RegisterAtlModule(atlModule, 104u, bRegister, null);
    }

    internal static unsafe int StageLeaderFinalConstruct(CTelrarexStageLeader* t)
    {
        // Always returns 0 and does no setup, so construction never fails at this step.
        return 0;
    }

    internal static unsafe void StageLeaderFinalRelease(CTelrarexStageLeader* t)
    {
    }

    internal static unsafe HINSTANCE__* GetStageLeaderResourceInstance(CTelrarexStageLeader* t)
    {
        // Returns the module-wide handle rather than anything stored on t. The view object returns
        // the same handle.
        return _hdllInstance;
    }

    internal static unsafe void DestroyRecord061(NativeRecord061* t)
    {
        // Forwards by reinterpreting the pointer, so destroying a NativeRecord061 runs the
        // NativeRecord094 destructor on the same memory.
        DestroyRecord094((NativeRecord094*)t);
    }

    internal static unsafe int StageLeaderLookupObjectId(CTelrarexStageLeader* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        // Returns E_NOTIMPL for every input and ignores all of its arguments.
        return E_NOTIMPL;
    }

    internal static unsafe int StageLeaderGetElementStrings(CTelrarexStageLeader* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        int result;
        // Both out pointers must be non-null before any dispid is considered. If either is null
        // the result is E_POINTER, even for an unknown dispid.
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            switch (dispID)
            {
                case 61:
                    {
                        // The resource name becomes a new BSTR, and its pointer goes to
                        // GetCAStringsXYZ with the count 2 and both out arrays. Whatever that call
                        // returns becomes the result.
                        IntPtr intPtr = Marshal.StringToBSTR(Resources.S_StageLeaderConnectionPoint);
                        result = GetCAStringsXYZ((char*)intPtr.ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
                        break;
                    }
                case 62:
                    {
                        IntPtr intPtr2 = Marshal.StringToBSTR(Resources.S_StageLeaderContentsPosition);
                        result = GetCAStringsXYZ((char*)intPtr2.ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
                        break;
                    }
                // Only dispids 61 and 62 have element strings. Every other id gives E_NOTIMPL.
                default:
                    result = E_NOTIMPL;
                    break;
            }
        }
        else
        {
            result = E_POINTER;
        }

        return result;
    }

    /// <summary>
    /// Ids not in the switch are passed to the shared context, and its HRESULT and output are
    /// returned as they are. For a listed id, the chosen resource string becomes a BSTR handed out
    /// through propName, and the method returns 0. For example, dispid 61 yields the
    /// connection-point name.
    /// </summary>
    internal static unsafe int StageLeaderGetDisplayName(CTelrarexStageLeader* t, int dispId, char** propName)
    {
        string name;
        switch (dispId)
        {
            case 1025:
                name = Resources.StageLeader;
                break;
            case 5:
                name = Resources.S_EntityStyle;
                break;
            case 10:
                name = Resources.S_StageLeaderEntityName;
                break;
            case 11:
                name = Resources.S_StageLeader1;
                break;
            case 12:
                name = Resources.S_StageLeader2;
                break;
            case 13:
                name = Resources.S_StageLeader3;
                break;
            case 14:
                name = Resources.S_StageLeader4;
                break;
            case 15:
                name = Resources.S_StageLeader5;
                break;
            case 16:
                name = Resources.S_StageLeader6;
                break;
            case 17:
                name = Resources.S_StageLeader7;
                break;
            case 18:
                name = Resources.S_StageLeader8;
                break;
            case 19:
                name = Resources.S_StageLeader9;
                break;
            case 20:
                name = Resources.S_StageLeaderA;
                break;
            case 23:
                name = Resources.S_StageLeaderX;
                break;
            case 50:
                name = Resources.S_StageLeaderTextStyle;
                break;
            case 51:
                name = Resources.S_StageLeaderTextAlignment;
                break;
            case 52:
                name = Resources.S_StageLeaderTextHeight;
                break;
            case 53:
                name = Resources.S_StageLeaderMaskBackground;
                break;
            case 61:
                name = Resources.S_StageLeaderConnectionPoint;
                break;
            case 62:
                name = Resources.S_StageLeaderContentsPosition;
                break;
            case 63:
                name = Resources.S_StageLeaderContentsRotation;
                break;
            case 64:
                name = Resources.S_StageLeaderContentAttachment;
                break;
            case 65:
                name = Resources.S_StageLeaderShowFirstRowBoundary;
                break;
            case 75:
                name = Resources.S_StageLeaderArrowHeadType;
                break;
            case 76:
                name = Resources.S_StageLeaderArrowHeadSize;
                break;
            case 99:
                name = Resources.S_EntityOverallScale;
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
                return ContextGetDisplayName((PropertyContext*)t, dispId, propName);
        }

        IntPtr intPtr = Marshal.StringToBSTR(name);
        *propName = (char*)intPtr.ToPointer();
        return 0;
    }

    internal static unsafe int StageLeaderGetCategoryName(CTelrarexStageLeader* t, int propcat, uint lcid, char** pbstrName)
    {
        int result;
        // Only category 1, the custom category assigned by the MapPropertyToCategory methods, gets
        // the localized Telrarex name. Every other category id is resolved by the shared context.
        if (propcat == 1)
        {
            IntPtr intPtr = Marshal.StringToBSTR(Resources.TelrarexCategoryName);
            *pbstrName = (char*)intPtr.ToPointer();
            result = 0;
        }
        else
        {
            result = ContextGetCategoryName((PropertyContext*)t, propcat, lcid, pbstrName);
        }

        return result;
    }

    /// <summary>
    /// Like the specifications mapper, the switch works on dispid minus 5. Its cases stand for
    /// dispids 5, 10 to 20, 23, 50 to 53, 61 to 65, 75, 76 and 99. These are exactly the
    /// stage-leader-specific names in StageLeaderGetDisplayName, below 1025 and the 1281-range
    /// entity ids. For example, dispid 63 gives 58, which selects category 1. Dispid 1281 gives
    /// 1276, which falls to the context mapper.
    /// </summary>
    internal static unsafe int StageLeaderMapPropertyToCategory(CTelrarexStageLeader* t, int dispid, int* ppropcat)
    {
        switch (dispid - 5)
        {
            case 0:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 18:
            case 45:
            case 46:
            case 47:
            case 48:
            case 56:
            case 57:
            case 58:
            case 59:
            case 60:
            case 70:
            case 71:
            case 94:
                *ppropcat = 1;
                break;
            default:
                return ContextMapPropertyToCategory((PropertyContext*)t, dispid, ppropcat);
        }

        return 0;
    }

    internal static unsafe ATL.VectorCell* AddRefVectorCell(ATL.VectorCell* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe ATL.SessionCounterCell* AddRefSessionCounterCell(ATL.SessionCounterCell* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    /// <summary>
    /// The pointer is reinterpreted as the stage-leader class before its destructor runs, in the
    /// same way as the specifications version.
    /// </summary>
    internal static unsafe void DestroyStageLeaderObject(ATL.StageLeaderComObject* t)
    {
        DestructStageLeader((CTelrarexStageLeader*)t);
    }

    internal static unsafe void InitStageLeaderConnMap()
    {
        StageLeaderConnMap = GetStageLeaderConnMap(null);
    }

    internal static unsafe int UpdateViewRegistry(int bRegister)
    {
        // Same call as the stage-leader registration except for the fixed value 131.
        return RegisterAtlModule(atlModule, 131u, bRegister, null);
    }

    internal static unsafe int ViewFinalConstruct(CTelrarexView* t)
    {
        return 0;
    }

    internal static unsafe void ViewFinalRelease(CTelrarexView* t)
    {
    }

    internal static unsafe HINSTANCE__* GetViewResourceInstance(CTelrarexView* t)
    {
        return _hdllInstance;
    }

    internal static unsafe void DestroyRecord062(NativeRecord062* t)
    {
        // Reinterprets the pointer and runs the NativeRecord095 destructor on it, the view
        // counterpart of DestroyRecord061.
        DestroyRecord095((NativeRecord095*)t);
    }

    internal static unsafe int ViewLookupObjectId(CTelrarexView* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        return E_NOTIMPL;
    }

    internal static unsafe int ViewGetElementValue(CTelrarexView* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
    {
        int result;
        // The checks run in order: a null output pointer gives E_POINTER, then a cookie outside 0
        // to 2 gives E_INVALIDARG. For example, cookie 3 with a valid pointer yields E_INVALIDARG.
        // Cookies 0, 1 and 2 all end in E_NOTIMPL, so no value is ever written.
        if (pVarOut == null)
            result = E_POINTER;
        else if (dwCookie >= 3u)
            result = E_INVALIDARG;
        else
            result = E_NOTIMPL;

        return result;
    }

    internal static unsafe int ViewSetElementValue(CTelrarexView* t, int dispID, uint dwCookie, tagVARIANT VarIn)
    {
        // VarIn is passed by value, so there is no pointer to check. Only the cookie range decides
        // between E_NOTIMPL for 0 to 2 and E_INVALIDARG otherwise.
        return dwCookie < 3 ? E_NOTIMPL : E_INVALIDARG;
    }

    internal static unsafe int ViewGetElementStrings(CTelrarexView* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        // Both out pointers must be non-null to get past E_POINTER. Even then the result is
        // E_NOTIMPL, and nothing is written.
        return pCaStringsOut != null && pCaCookiesOut != null ? E_NOTIMPL : E_POINTER;
    }
}
