/*
 * Code for a positional leader, a positional mark and a revision mark, wired to the natively
 * implemented externs declared first. Property callbacks send each dispatch id either to a local
 * answer (category 1, or a display name loaded from the resource file as a BSTR) or, for any
 * unlisted id, to the matching base routine, whose HRESULT is returned unchanged. The two marks
 * have lifecycle hooks that always succeed, share one module instance handle, and have
 * predefined-value hooks that only check pointers and the cookie range before returning E_NOTIMPL.
 * Registration and connection-map setup pass a fixed id to the shared ATL module and keep the
 * returned maps in static fields.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// None of these externs has a DllImport; MethodImplOptions.Unmanaged marks each body as
    /// unmanaged code, PreserveSig returns the raw HRESULT or pointer instead of turning failures
    /// into exceptions, and SuppressUnmanagedCodeSecurity skips the runtime's security stack walk
    /// on every call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe IUnknown* AddRefUnknown(IUnknown* p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int RegisterAtlModule(ATL.CAtlModule* p0, uint p1, int p2, ATL._ATL_REGMAP_ENTRY* p3);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int ExtensionDispatchMapPropertyToCategory(ExtensionDispatch* p0, int p1, int* p2);

    /// <summary>
    /// Both connection-map getters are called with a null int*, and their results are stored in
    /// static fields by the Init* methods below.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe ATL._ATL_CONNMAP_ENTRY* GetPositionalMarkConnectionMap(int* p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int BaseMarkMapPropertyToCategory(IBaseMark* p0, int p1, int* p2);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int BaseMarkGetCategoryName(IBaseMark* p0, int p1, uint p2, char** p3);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int BaseMarkGetDisplayName(IBaseMark* p0, int p1, char** p2);

    /// <summary>
    /// Native destructors that the DestroyNativeRecord056 and DestroyNativeRecord057 wrappers
    /// forward to after a pointer cast.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void DestroyNativeRecord089(NativeRecord089* p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe ATL._ATL_CONNMAP_ENTRY* GetRevisionMarkConnectionMap(int* p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void DestroyNativeRecord090(NativeRecord090* p0);

    /// <summary>
    /// Assigns category 1 to the leader's own dispatch ids (5, 10–12, 50–53, 62, 63, 75, 76 and 99)
    /// and returns 0; any other id goes to the extension dispatch routine. For example, dispid 52
    /// yields category 1, while dispid 6 falls to the default branch.
    /// </summary>
    internal static unsafe int LeaderMapPropertyToCategory(CTelrarexPositionalLeader* t, int dispid, int* ppropcat)
    {
        switch (dispid)
        {
            case 5:
            {
                *ppropcat = 1;
                break;
            }
            case 10:
            {
                *ppropcat = 1;
                break;
            }
            case 11:
            {
                *ppropcat = 1;
                break;
            }
            case 12:
            {
                *ppropcat = 1;
                break;
            }
            case 50:
            {
                *ppropcat = 1;
                break;
            }
            case 51:
            {
                *ppropcat = 1;
                break;
            }
            case 52:
            {
                *ppropcat = 1;
                break;
            }
            case 53:
            {
                *ppropcat = 1;
                break;
            }
            case 62:
            {
                *ppropcat = 1;
                break;
            }
            case 63:
            {
                *ppropcat = 1;
                break;
            }
            case 75:
            {
                *ppropcat = 1;
                break;
            }
            case 76:
            {
                *ppropcat = 1;
                break;
            }
            case 99:
            {
                *ppropcat = 1;
                break;
            }
            default:
            {
                // The pointer cast keeps t's address unchanged, and the callee's HRESULT is
                // returned as is, so an unknown id can still fail there.
                return ExtensionDispatchMapPropertyToCategory((ExtensionDispatch*)t, dispid, ppropcat);
            }
        }

        // Reached only after a listed id wrote category 1, so success here always means *ppropcat
        // was set.
        return 0;
    }

    /// <summary>
    /// Passes t to AddRefUnknown, ignores that call's result and returns t itself, so the call can
    /// be used inline where a counted pointer is expected.
    /// </summary>
    internal static unsafe SessionKey* AddRefSessionKey(SessionKey* t)
    {
        AddRefUnknown((IUnknown*)(t));
        return t;
    }

    internal static unsafe LayoutOffsetCell* AddRefLayoutOffsetCell(LayoutOffsetCell* t)
    {
        AddRefUnknown((IUnknown*)(t));
        return t;
    }

    /// <summary>
    /// Casts the handle interface pointer back to the leader type without any address adjustment
    /// and hands it to DestroyPositionalLeader.
    /// </summary>
    internal static unsafe void DestroyLeaderHandle(ILeaderHandle* t)
    {
        DestroyPositionalLeader((CTelrarexPositionalLeader*)(t));
    }

    internal static unsafe void InitPositionalMarkConnectionMap()
    {
        // Overwrites the static positionalMarkConnectionMap on every call; the null int* is passed
        // straight through to the native getter.
        positionalMarkConnectionMap = GetPositionalMarkConnectionMap(default(int*));
    }

    internal static unsafe int UpdatePositionalMarkRegistry(int bRegister)
    {
        // bRegister is forwarded untouched, so the same call both registers and unregisters
        // depending on that flag.
        return RegisterAtlModule(atlModule, 119U, bRegister, default(ATL._ATL_REGMAP_ENTRY*));
    }

    /// <summary>
    /// Always returns 0, so construction of a positional mark never fails at this step.
    /// </summary>
    internal static unsafe int PositionalMarkFinalConstruct(CTelrarexPositionalMark* t)
    {
        return 0;
    }

    internal static unsafe void PositionalMarkFinalRelease(CTelrarexPositionalMark* t)
    {
    }

    /// <summary>
    /// Returns the module-wide _hdllInstance, the same handle the revision mark returns, so both
    /// classes load resources from one instance.
    /// </summary>
    internal static unsafe HINSTANCE__* PositionalMarkGetResourceInstance(CTelrarexPositionalMark* t)
    {
        return _hdllInstance;
    }

    /// <summary>
    /// Forwards to the native destructor through a plain pointer cast.
    /// </summary>
    internal static unsafe void DestroyNativeRecord056(NativeRecord056* t)
    {
        DestroyNativeRecord089((NativeRecord089*)(t));
    }

    /// <summary>
    /// Returns E_NOTIMPL without reading objId, ownerId or keyName.
    /// </summary>
    internal static unsafe int PositionalMarkGetNamedProperty(CTelrarexPositionalMark* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        return E_NOTIMPL;
    }

    internal static unsafe int PositionalMarkGetPredefinedValue(CTelrarexPositionalMark* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
    {
        // Checks run in order: a null pVarOut gives E_POINTER before the cookie is looked at;
        // otherwise cookies 0–2 give E_NOTIMPL and 3 or more give E_INVALIDARG. For example,
        // cookie 2 with a valid pointer gives E_NOTIMPL, and cookie 3 gives E_INVALIDARG.
        return pVarOut != null ? dwCookie < 3U ? E_NOTIMPL : E_INVALIDARG : E_POINTER;
    }

    internal static unsafe int PositionalMarkSetPredefinedValue(CTelrarexPositionalMark* t, int dispID, uint dwCookie, tagVARIANT VarIn)
    {
        // Has no pointer check because VarIn is passed by value; only the cookie range decides the
        // result, split at 3 as in the getter.
        return dwCookie < 3U ? E_NOTIMPL : E_INVALIDARG;
    }

    internal static unsafe int PositionalMarkGetPredefinedStrings(CTelrarexPositionalMark* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        // Returns E_POINTER if either output pointer is null, otherwise E_NOTIMPL; neither array
        // is ever filled.
        return pCaStringsOut != null && pCaCookiesOut != null ? E_NOTIMPL : E_POINTER;
    }

    internal static unsafe int PositionalMarkGetDisplayName(CTelrarexPositionalMark* t, int dispId, char** propName)
    {
        // Each listed id writes a new BSTR built from a resource string into *propName, and the
        // caller owns it and must free it with SysFreeString. For example, dispId 40 yields the
        // S_PositionalMarkTextHeight text and returns 0.
        switch (dispId)
        {
            // Ids 1025 through 1399 name common entity properties, and the small ids below them
            // name this mark's own properties.
            case 1025:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.PositionalMark).ToPointer();
                break;
            }
            case 1281:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLayer).ToPointer();
                break;
            }
            case 1282:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetype).ToPointer();
                break;
            }
            case 1283:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetypeScale).ToPointer();
                break;
            }
            case 1299:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityPlotStyleName).ToPointer();
                break;
            }
            case 1300:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLineweight).ToPointer();
                break;
            }
            case 1301:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityHyperlinks).ToPointer();
                break;
            }
            case 1302:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityTrueColor).ToPointer();
                break;
            }
            case 1399:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityMaterial).ToPointer();
                break;
            }
            case 5:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityStyle).ToPointer();
                break;
            }
            case 10:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_PositionalMarkEntityName).ToPointer();
                break;
            }
            case 20:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_PositionalMarkTextStyle).ToPointer();
                break;
            }
            case 30:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_PositionalMarkNodeName).ToPointer();
                break;
            }
            case 40:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_PositionalMarkTextHeight).ToPointer();
                break;
            }
            case 41:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_PositionalMarkMaskBackground).ToPointer();
                break;
            }
            case 42:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_PositionalMarkMarkForm).ToPointer();
                break;
            }
            case 43:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_PositionalMarkMarkSize).ToPointer();
                break;
            }
            case 99:
            {
                *propName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityOverallScale).ToPointer();
                break;
            }
            default:
            {
                // An unlisted id leaves *propName to the base routine, whose HRESULT is returned
                // unchanged.
                return BaseMarkGetDisplayName((IBaseMark*)t, dispId, propName);
            }
        }

        // Reached only after a BSTR was written, so 0 always comes with an allocated string.
        return 0;
    }

    /// <summary>
    /// Category 1 is the one assigned by PositionalMarkMapPropertyToCategory, so every id mapped
    /// there gets its heading from the TelrarexCategoryName resource.
    /// </summary>
    internal static unsafe int PositionalMarkGetCategoryName(CTelrarexPositionalMark* t, int propcat, uint lcid, char** pbstrName)
    {
        if (1 == propcat)
        {
            *pbstrName = (char*)Marshal.StringToBSTR(global::Telrarex.Properties.Resources.TelrarexCategoryName).ToPointer();
            return 0;
        }

        // Any other category, including ones the base assigned, is named by the base routine for
        // the same lcid.
        return BaseMarkGetCategoryName((IBaseMark*)t, propcat, lcid, pbstrName);
    }

    /// <summary>
    /// Mirrors the leader mapping but with the mark's ids (5, 10, 20, 30, 40–43 and 99), which are
    /// the non-common ids PositionalMarkGetDisplayName names itself.
    /// </summary>
    internal static unsafe int PositionalMarkMapPropertyToCategory(CTelrarexPositionalMark* t, int dispid, int* ppropcat)
    {
        switch (dispid)
        {
            case 5:
            {
                *ppropcat = 1;
                break;
            }
            case 10:
            {
                *ppropcat = 1;
                break;
            }
            case 20:
            {
                *ppropcat = 1;
                break;
            }
            case 30:
            {
                *ppropcat = 1;
                break;
            }
            case 40:
            {
                *ppropcat = 1;
                break;
            }
            case 41:
            {
                *ppropcat = 1;
                break;
            }
            case 42:
            {
                *ppropcat = 1;
                break;
            }
            case 43:
            {
                *ppropcat = 1;
                break;
            }
            case 99:
            {
                *ppropcat = 1;
                break;
            }
            default:
            {
                // Ids such as 1281 are not listed here, so the base routine sets their category
                // even though the display name comes from this file.
                return BaseMarkMapPropertyToCategory((IBaseMark*)t, dispid, ppropcat);
            }
        }

        return 0;
    }

    /// <summary>
    /// Same pattern as AddRefSessionKey: it calls AddRefUnknown on t and returns the unchanged
    /// pointer.
    /// </summary>
    internal static unsafe SequenceMark* AddRefSequenceMark(SequenceMark* t)
    {
        AddRefUnknown((IUnknown*)(t));
        return t;
    }

    internal static unsafe PriorityWeightCell* AddRefPriorityWeightCell(PriorityWeightCell* t)
    {
        AddRefUnknown((IUnknown*)(t));
        return t;
    }

    /// <summary>
    /// Casts the mark handle straight to the positional-mark type and hands it to
    /// DestroyPositionalMark.
    /// </summary>
    internal static unsafe void DestroyMarkHandle(IMarkHandle* t)
    {
        DestroyPositionalMark((CTelrarexPositionalMark*)(t));
    }

    internal static unsafe void InitRevisionMarkConnectionMap()
    {
        // Like the positional-mark version, it replaces the static revisionMarkConnectionMap each
        // time it runs.
        revisionMarkConnectionMap = GetRevisionMarkConnectionMap(default(int*));
    }

    internal static unsafe int UpdateRevisionMarkRegistry(int bRegister)
    {
        // Differs from the positional-mark registration only in the fixed id, 120 instead of 119.
        return RegisterAtlModule(atlModule, 120U, bRegister, default(ATL._ATL_REGMAP_ENTRY*));
    }

    /// <summary>
    /// Always returns 0, so revision-mark construction never fails at this hook.
    /// </summary>
    internal static unsafe int RevisionMarkFinalConstruct(CTelrarexRevisionMark* t)
    {
        return 0;
    }

    internal static unsafe void RevisionMarkFinalRelease(CTelrarexRevisionMark* t)
    {
    }

    /// <summary>
    /// Returns the same shared _hdllInstance as the positional mark.
    /// </summary>
    internal static unsafe HINSTANCE__* RevisionMarkGetResourceInstance(CTelrarexRevisionMark* t)
    {
        return _hdllInstance;
    }

    /// <summary>
    /// Forwards to DestroyNativeRecord090 through a plain pointer cast.
    /// </summary>
    internal static unsafe void DestroyNativeRecord057(NativeRecord057* t)
    {
        DestroyNativeRecord090((NativeRecord090*)t);
    }

    /// <summary>
    /// Returns E_NOTIMPL and touches none of its arguments.
    /// </summary>
    internal static unsafe int RevisionMarkGetNamedProperty(CTelrarexRevisionMark* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        return E_NOTIMPL;
    }

    internal static unsafe int RevisionMarkGetPredefinedValue(CTelrarexRevisionMark* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
    {
        // Uses the same order as the positional mark: null pVarOut gives E_POINTER; otherwise
        // cookies below 3 give E_NOTIMPL and the rest give E_INVALIDARG.
        return pVarOut != null ? dwCookie < 3U ? E_NOTIMPL : E_INVALIDARG : E_POINTER;
    }

    /// <summary>
    /// Only the cookie matters: 0–2 give E_NOTIMPL and 3 or more give E_INVALIDARG.
    /// </summary>
    internal static unsafe int RevisionMarkSetPredefinedValue(CTelrarexRevisionMark* t, int dispID, uint dwCookie, tagVARIANT VarIn)
    {
        return dwCookie < 3U ? E_NOTIMPL : E_INVALIDARG;
    }

    /// <summary>
    /// Either null output pointer gives E_POINTER; with both present the result is E_NOTIMPL and
    /// nothing is written.
    /// </summary>
    internal static unsafe int RevisionMarkGetPredefinedStrings(CTelrarexRevisionMark* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        return pCaStringsOut != null && pCaCookiesOut != null ? E_NOTIMPL : E_POINTER;
    }
}
