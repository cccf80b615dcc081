/*
 * Provides the native glue behind two property-palette wrappers, CTelrarexLevelMarkOnPlan and
 * CTelrarexLineConstructionMark, plus a category lookup for CTelrarexLevelMark. Custom dispids are
 * answered locally: names come from resource strings returned as newly allocated BSTRs, and
 * categories come from the shared TelrarexCategoryId. Any other dispid or category is passed to an
 * extern routine that receives the same object pointer, cast to the host interface. Registration
 * and the connection-map setters pass fixed arguments to native entry points and store the results
 * in shared static fields. The variant and string-cookie members only check pointers and cookies
 * and return an error code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
internal unsafe partial class Module1
{
    /// <summary>
    /// Category id that both category lookups write for custom dispids;
    /// GetLevelMarkOnPlanCategoryName gives its own label only for this value, so all three methods
    /// must agree on it.
    /// </summary>
    private const int TelrarexCategoryId = 1;

    /// <summary>
    /// The extern members have native bodies; PreserveSig leaves any HRESULT as a plain int return
    /// value instead of throwing, so every caller must check the code itself.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern IUnknown* AddRefUnknown(IUnknown* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int RegisterAtlModule(ATL.CAtlModule* p0, uint p1, int p2, ATL._ATL_REGMAP_ENTRY* p3);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetPropertyCategoryBase(ILevelMarkPropertyProvider* p0, int p1, int* p2);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ATL._ATL_CONNMAP_ENTRY* GetConnectionMapEntries(int* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetPropertyCategoryNative(IPropertyHost* p0, int p1, int* p2);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetCategoryName(IPropertyHost* p0, int p1, uint p2, char** p3);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetPropertyName(IPropertyHost* p0, int p1, char** p2);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ReleaseObject(NativeRecord081* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ATL._ATL_CONNMAP_ENTRY* GetPropertyEntries(int* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ReleaseHandle(NativeRecord082* p0);

    /// <summary>
    /// Maps a level-mark dispid to its palette category: the custom ids go to TelrarexCategoryId,
    /// and every other id is left to the base provider. A dispid must appear here and in the name
    /// lookup to show under the shared category with its own label.
    /// </summary>
    internal static int GetLevelMarkPropertyCategory(CTelrarexLevelMark* t, int dispid, int* ppropcat) {
    	// The caller must pass a writable ppropcat, because it is written without a check.
    	// Example: dispid 25 writes 1 and returns 0, while dispid 40 gets both its value and its
    	// return code from GetPropertyCategoryBase.
    	switch (dispid) {
    		case 5:
    		case 10:
    		case 20:
    		case 21:
    		case 22:
    		case 23:
    		case 24:
    		case 25:
    		case 26:
    		case 27:
    		case 28:
    		case 29:
    		case 30:
    		case 31:
    		case 32:
    		case 99: {
    			*ppropcat = TelrarexCategoryId;
    			break;
    		}
    		default: {
    			return GetPropertyCategoryBase((ILevelMarkPropertyProvider*)t, dispid, ppropcat);
    		}
    	}
    	// This 0 is reached only after a local case has written the category; the default branch
    	// has already returned.
    	return 0;
    }
    /// <summary>
    /// Adds a reference through the IUnknown view and returns the same pointer, so the call can sit
    /// inside an expression.
    /// </summary>
    internal static ATL.NameTableEntry* AddRefNameTableEntry(ATL.NameTableEntry* t) {
        AddRefUnknown((IUnknown*)t);
        return t;
    }
    internal static ATL.AlignmentPadCell* AddRefAlignmentPadCell(ATL.AlignmentPadCell* t) {
        AddRefUnknown((IUnknown*)t);
        return t;
    }
    /// <summary>
    /// Releases through the CTelrarexLevelMark cast, which assumes the view pointer addresses that
    /// same object.
    /// </summary>
    internal static void ReleaseLevelMarkView(ATL.ILevelMarkView* t) {
        ReleaseLevelMark((CTelrarexLevelMark*)t);
    }
    internal static void InitLevelMarkConnectionMap() {
        // The result of the native getter, which is called with a null argument, is kept in the
        // shared LevelMarkConnectionMap field for later lookups.
        LevelMarkConnectionMap = GetConnectionMapEntries(null);
    }
    internal static int RegisterLevelMarkOnPlan(int bRegister) {
        // bRegister is forwarded unchanged with the shared atlModule; 118 here and 123 for the
        // line construction mark tell the two registrations apart.
        return RegisterAtlModule(atlModule, 118u, bRegister, null);
    }
    /// <summary>
    /// Returns 0 for every object; t is not read.
    /// </summary>
    internal static int CanUnloadLevelMarkOnPlan(CTelrarexLevelMarkOnPlan* t) {
    	return 0;
    }
    internal static void ReleaseLevelMarkOnPlanState(CTelrarexLevelMarkOnPlan* t) {
    }
    internal static HINSTANCE__* GetLevelMarkOnPlanInstance(CTelrarexLevelMarkOnPlan* t) {
    	// Every instance gets the same module-wide _hdllInstance.
    	return _hdllInstance;
    }
    internal static void ReleaseLevelMarkOnPlanPage(NativeRecord048* t) {
        // Only reinterprets the page pointer as the record type that ReleaseObject takes.
        ReleaseObject((NativeRecord081*)t);
    }
    internal static int GetLevelMarkOnPlanObjectOwner(CTelrarexLevelMarkOnPlan* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName) {
    	// No out parameter is written, so callers must not read objId, ownerId or keyName after
    	// this call.
    	return E_NOTIMPL;
    }
    internal static int GetLevelMarkOnPlanVariant(CTelrarexLevelMarkOnPlan* t, int dispID, uint dwCookie, tagVARIANT* pVarOut) {
    	// The null check comes before the cookie check, so a null pVarOut yields E_POINTER for any
    	// cookie. Otherwise cookie 2 gives E_NOTIMPL and cookie 3 gives E_INVALIDARG.
    	if (pVarOut == null) {
    		return E_POINTER;
    	}
    	if (dwCookie < 3u) {
    		return E_NOTIMPL;
    	}
    	return E_INVALIDARG;
    }
    internal static int SetLevelMarkOnPlanVariant(CTelrarexLevelMarkOnPlan* t, int dispID, uint dwCookie, tagVARIANT VarIn) {
    	// VarIn is passed by value, so there is no pointer to check; only the cookie range decides
    	// between E_NOTIMPL and E_INVALIDARG.
    	if (dwCookie < 3u) {
    		return E_NOTIMPL;
    	}
    	return E_INVALIDARG;
    }
    internal static int GetLevelMarkOnPlanStringCookies(CTelrarexLevelMarkOnPlan* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut) {
    	// Both out arrays must be non-null to reach E_NOTIMPL. If either is null the result is
    	// E_POINTER, and neither array is filled.
    	if (pCaStringsOut != null && pCaCookiesOut != null) {
    		return E_NOTIMPL;
    	}
    	return E_POINTER;
    }
    internal static int GetLevelMarkOnPlanPropertyName(CTelrarexLevelMarkOnPlan* t, int dispId, char** propName) {
    	// Each case allocates a new BSTR with Marshal.StringToBSTR and hands ownership to the
    	// caller, who must free it. Dispids not listed here are passed to the native
    	// GetPropertyName.
    	switch (dispId) {
    		case 1025: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.LevelMarkOnPlan).ToPointer();
    			break;
    		}
    		case 5: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityStyle).ToPointer();
    			break;
    		}
    		case 10: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_LevelMarkOnPlanEntityName).ToPointer();
    			break;
    		}
    		case 20: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_LevelMarkOnPlanValue).ToPointer();
    			break;
    		}
    		case 21: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_LevelMarkShowPlusSign).ToPointer();
    			break;
    		}
    		case 22: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_LevelMarkOnPlanTextHeight).ToPointer();
    			break;
    		}
    		case 23: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_LevelMarkOnPlanTextStyle).ToPointer();
    			break;
    		}
    		case 24: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_LevelMarkOnPlanBorderType).ToPointer();
    			break;
    		}
    		case 99: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityOverallScale).ToPointer();
    			break;
    		}
    		// Dispids 1281 to 1399 get labels from local resources, but the category switch below
    		// does not list them, so their category still comes from the native lookup.
    		case 1281: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLayer).ToPointer();
    			break;
    		}
    		case 1282: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLinetype).ToPointer();
    			break;
    		}
    		case 1283: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLinetypeScale).ToPointer();
    			break;
    		}
    		case 1299: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityPlotStyleName).ToPointer();
    			break;
    		}
    		case 1300: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLineweight).ToPointer();
    			break;
    		}
    		case 1301: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityHyperlinks).ToPointer();
    			break;
    		}
    		case 1302: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityTrueColor).ToPointer();
    			break;
    		}
    		case 1399: {
    			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityMaterial).ToPointer();
    			break;
    		}
    		default: {
    			return GetPropertyName((IPropertyHost*)t, dispId, propName);
    		}
    	}
    	// Reached only after a case has written *propName.
    	return 0;
    }
    internal static int GetLevelMarkOnPlanCategoryName(CTelrarexLevelMarkOnPlan* t, int propcat, uint lcid, char** pbstrName) {
    	// Only the shared custom category is named here. Any other propcat, together with lcid,
    	// goes to the native GetCategoryName, and lcid is not used on the local branch.
    	if (propcat == TelrarexCategoryId) {
    		*pbstrName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName).ToPointer();
    		return 0;
    	}
    	return GetCategoryName((IPropertyHost*)t, propcat, lcid, pbstrName);
    }
    internal static int GetLevelMarkOnPlanPropertyCategory(CTelrarexLevelMarkOnPlan* t, int dispid, int* ppropcat) {
    	// This list is shorter than the level-mark one: 25 to 32 are absent, and 1025, which has a
    	// name above, also goes to the native routine. A dispid added here needs a matching case
    	// in GetLevelMarkOnPlanPropertyName.
    	switch (dispid) {
    		case 5:
    		case 10:
    		case 20:
    		case 21:
    		case 22:
    		case 23:
    		case 24:
    		case 99: {
    			*ppropcat = TelrarexCategoryId;
    			break;
    		}
    		default: {
    			return GetPropertyCategoryNative((IPropertyHost*)t, dispid, ppropcat);
    		}
    	}
    	return 0;
    }
    internal static ATL.NotifyToken* AddRefNotifyToken(ATL.NotifyToken* t) {
        AddRefUnknown((IUnknown*)t);
        return t;
    }
    internal static ATL.GestureTimestampCell* AddRefGestureTimestampCell(ATL.GestureTimestampCell* t) {
        AddRefUnknown((IUnknown*)t);
        return t;
    }
    /// <summary>
    /// Releases through the CTelrarexLevelMarkOnPlan cast, which assumes the view pointer addresses
    /// that same object.
    /// </summary>
    internal static void ReleaseLevelMarkOnPlanView(ATL.ILevelMarkOnPlanView* t) {
        ReleaseLevelMarkOnPlan((CTelrarexLevelMarkOnPlan*)t);
    }
    internal static void GetLevelMarkOnPlanEntries() {
        // Unlike InitLevelMarkConnectionMap, this fills LevelMarkOnPlanConnectionMap, through the
        // property-entries getter.
        LevelMarkOnPlanConnectionMap = GetPropertyEntries(null);
    }
    internal static int RegisterLineConstructionMark(int bRegister) {
        return RegisterAtlModule(atlModule, 123u, bRegister, null);
    }
    internal static int CanUnloadLineConstructionMark(CTelrarexLineConstructionMark* t) {
    	// Returns 0 for every object, the same as the level-mark-on-plan version.
    	return 0;
    }
    internal static void ReleaseLineConstructionMarkState(CTelrarexLineConstructionMark* t) {
    }
    internal static HINSTANCE__* GetLineConstructionMarkInstance(CTelrarexLineConstructionMark* t) {
    	return _hdllInstance;
    }
    internal static void ReleaseLineConstructionMarkPage(NativeRecord049* t) {
        // Only reinterprets the page pointer as the record type that ReleaseHandle takes.
        ReleaseHandle((NativeRecord082*)t);
    }
    internal static int GetLineConstructionMarkObjectOwner(CTelrarexLineConstructionMark* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName) {
    	return E_NOTIMPL;
    }
    internal static int GetLineConstructionMarkVariant(CTelrarexLineConstructionMark* t, int dispID, uint dwCookie, tagVARIANT* pVarOut) {
    	// Same order of checks as the level-mark-on-plan getter: a null pointer comes first, then
    	// cookies 0 to 2 give E_NOTIMPL.
    	if (pVarOut == null) {
    		return E_POINTER;
    	}
    	if (dwCookie < 3u) {
    		return E_NOTIMPL;
    	}
    	return E_INVALIDARG;
    }
    internal static int SetLineConstructionMarkVariant(CTelrarexLineConstructionMark* t, int dispID, uint dwCookie, tagVARIANT VarIn) {
    	// Same cookie split as the level-mark-on-plan setter, with no pointer check.
    	if (dwCookie < 3u) {
    		return E_NOTIMPL;
    	}
    	return E_INVALIDARG;
    }
    internal static int GetLineConstructionMarkStringCookies(CTelrarexLineConstructionMark* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut) {
    	// Both out arrays must be non-null to get E_NOTIMPL; otherwise the result is E_POINTER,
    	// and nothing is written.
    	if (pCaStringsOut != null && pCaCookiesOut != null) {
    		return E_NOTIMPL;
    	}
    	return E_POINTER;
    }
}
