/*
 * Supplies the native-side callbacks for three entity wrappers: breaking, chain leader and crested
 * leader. The property-name and category callbacks map a dispatch id to a BSTR taken from
 * Resources, or to category 1. Any other id goes to the extern base routine for the matching
 * dispatch type, so the switches here only need to list the ids they override. Both category-name
 * callbacks name category 1 with TelrarexCategoryName, which ties them to the category switches.
 * The registry initializers cache connection maps in static fields, and the register methods pass
 * the shared atlModule with a fixed resource number.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using ATL;
using Telrarex.Properties;

internal partial class Module1
{
	/// <summary>
	/// Each extern here is marked PreserveSig, so its int result comes back as a raw status code
	/// that the callers below return unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetCAStringsXYZ(char* p0, int p1, tagOPMLPOLESTR* p2, tagOPMDWORD* p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern IUnknown* AddRefUnknown(IUnknown* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegisterAtlModule(CAtlModule* p0, uint p1, int p2, _ATL_REGMAP_ENTRY* p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetBasePropertyCategory(PropertyDispatch* p0, int p1, int* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetBaseCategoryName(PropertyDispatch* p0, int p1, uint p2, char** p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetBasePropertyName(PropertyDispatch* p0, int p1, char** p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern _ATL_CONNMAP_ENTRY* GetBreakingConnectionMap(int* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetChainLeaderBasePropertyCategory(ChainLeaderDispatch* p0, int p1, int* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetChainLeaderBaseCategoryName(ChainLeaderDispatch* p0, int p1, uint p2, char** p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetChainLeaderBasePropertyName(ChainLeaderDispatch* p0, int p1, char** p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReleaseNativeRecord072(NativeRecord072* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern _ATL_CONNMAP_ENTRY* GetChainLeaderConnectionMap(int* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReleaseNativeRecord073(NativeRecord073* p0);

	/// <summary>
	/// For each matched id, a newly allocated BSTR goes into *propName and the method returns 0.
	/// For any other id, the base routine's result is returned, and only that routine writes
	/// *propName. Marshal.StringToBSTR allocates with SysAllocString, so whoever receives the
	/// string must free it with SysFreeString.
	/// </summary>
	internal unsafe static int GetBreakingPropertyName(CTelrarexBreaking* t, int dispId, char** propName)
	{
        switch (dispId)
        {
        // Ids 5, 10, 20, 21 and 99 are the same ones GetBreakingPropertyCategory puts in category
        // 1, so adding an id here usually means adding it to that switch too.
        case 5:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityStyle).ToPointer();
            break;
        case 10:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_BreakingEntityName).ToPointer();
            break;
        case 20:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_BreakingType).ToPointer();
            break;
        case 21:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_BreakingLines).ToPointer();
            break;
        case 99:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityOverallScale).ToPointer();
            break;
        // The label is built at run time: the Breaking and Gap resource strings joined by a comma
        // and a space.
        case 1025:
            *propName = (char*)Marshal.StringToBSTR(Resources.Breaking + ", " + Resources.Gap).ToPointer();
            break;
        // Ids from 1281 upward get a name here but no category override, so their category still
        // comes from GetBasePropertyCategory.
        case 1281:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityLayer).ToPointer();
            break;
        case 1282:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityLinetype).ToPointer();
            break;
        case 1283:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityLinetypeScale).ToPointer();
            break;
        case 1299:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityPlotStyleName).ToPointer();
            break;
        case 1300:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityLineweight).ToPointer();
            break;
        case 1301:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityHyperlinks).ToPointer();
            break;
        case 1302:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityTrueColor).ToPointer();
            break;
        case 1399:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityMaterial).ToPointer();
            break;
        default:
            // Every unmatched id, zero and negatives included, is forwarded with the same object
            // and out pointer.
            return GetBasePropertyName((PropertyDispatch*)t, dispId, propName);
        }

        // 0 is S_OK and is returned for every id matched above.
        return 0;
    }

    /// <summary>
    /// Only category 1 is answered locally; lcid plays no part in that answer and is only passed on
    /// for the other categories.
    /// </summary>
    internal unsafe static int GetBreakingCategoryName(CTelrarexBreaking* t, int propcat, uint lcid, char** pbstrName)
	{
		if (propcat == 1)
		{
			*pbstrName = (char*)Marshal.StringToBSTR(Resources.TelrarexCategoryName).ToPointer();
			return 0;
		}
		return GetBaseCategoryName((PropertyDispatch*)t, propcat, lcid, pbstrName);
	}

	/// <summary>
	/// Example: dispid 21 sets *ppropcat to 1 and returns 0, and GetBreakingCategoryName then names
	/// category 1 with TelrarexCategoryName. Dispid 1281 is not matched and goes to the base
	/// routine.
	/// </summary>
	internal unsafe static int GetBreakingPropertyCategory(CTelrarexBreaking* t, int dispid, int* ppropcat)
	{
        switch (dispid)
        {
        case 5:
        case 10:
        case 20:
        case 21:
        case 99:
            *ppropcat = 1;
            break;
        default:
            return GetBasePropertyCategory((PropertyDispatch*)t, dispid, ppropcat);
        }

        return 0;
    }

    /// <summary>
    /// This adds a COM reference, then returns the same pointer. The
    /// caller must balance it with a release.
    /// </summary>
    internal unsafe static SocketBuffer* AddRefBreakingObject(SocketBuffer* t)
	{
        AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static CursorPositionCell* AddRefBreakingAggregate(CursorPositionCell* t)
	{
        // This is the same pattern as AddRefBreakingObject, applied to the aggregate pointer type.
        AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static void DisposeBreakingWrapper(BreakingWrapper* t)
	{
        // The wrapper pointer is reinterpreted as CTelrarexBreaking* with no adjustment, so the
        // wrapper must start at that object's address for DestroyBreaking to reach the right
        // memory.
        DestroyBreaking((CTelrarexBreaking*)t);
    }

	/// <summary>
	/// Caches the connection map in a static field. Code that reads BreakingConnectionMap depends on this running
	/// first.
	/// </summary>
	internal unsafe static void InitializeBreakingRegistry()
	{
		BreakingConnectionMap = GetBreakingConnectionMap(null);
	}

	/// <summary>
	/// Forwards the register or unregister flag to the shared ATL module, together with a fixed
	/// resource number for chain leaders.
	/// </summary>
	internal unsafe static int RegisterChainLeaderServer(int bRegister)
	{
        // 117U is passed through unchanged, and the null last argument supplies no registry map
        // entries.
        return RegisterAtlModule(atlModule, 117U, bRegister, null);
    }

    internal unsafe static int GetChainLeaderStatus(CTelrarexChainLeader* t)
	{
		// Reports 0 for every object without reading it.
		return 0;
	}

	/// <summary>
	/// The body is empty, so calling this changes no state.
	/// </summary>
	internal unsafe static void ResetChainLeader(CTelrarexChainLeader* t)
	{
	}

	internal unsafe static HINSTANCE__* GetChainLeaderModuleHandle(CTelrarexChainLeader* t)
	{
		// Every chain leader gets the same shared _hdllInstance handle, whatever t is.
		return _hdllInstance;
	}

	internal unsafe static void ReleaseBreakingHandle(NativeRecord039* t)
	{
        // The pointer is reinterpreted from NativeRecord039 to NativeRecord072 with no conversion,
        // so both types must describe the same native object.
        ReleaseNativeRecord072((NativeRecord072*)t);
    }

    /// <summary>
    /// Every key request is declined with E_NOTIMPL, and none of the arguments is read.
    /// </summary>
    internal unsafe static int RejectChainLeaderKeyRequest(CTelrarexChainLeader* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
	{
		return E_NOTIMPL;
	}

	/// <summary>
	/// The output pointers are checked before the id, so a null array yields E_POINTER even for an
	/// unsupported dispID. Id 62 is the contents-position entry named in
	/// GetChainLeaderPropertyName.
	/// </summary>
	internal unsafe static int GetChainLeaderContentsPosition(CTelrarexChainLeader* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
	{
		if (pCaStringsOut == null || pCaCookiesOut == null)
		{
			return E_POINTER;
		}
		if (dispID != 62)
		{
			return E_NOTIMPL;
		}
		// The label resource and the value 2 go to GetCAStringsXYZ, and its status is returned as
		// is.
		return GetCAStringsXYZ((char*)Marshal.StringToBSTR(Resources.S_ChainLeaderContentsPosition).ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
	}

	/// <summary>
	/// This has the same contract as GetBreakingPropertyName but covers the chain leader ids; 1025
	/// here uses the ChainLeader resource on its own.
	/// </summary>
	internal unsafe static int GetChainLeaderPropertyName(CTelrarexChainLeader* t, int dispId, char** propName)
	{
        switch (dispId)
        {
        case 5:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityStyle).ToPointer();
            break;
        case 10:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderEntityName).ToPointer();
            break;
        case 11:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderMainText).ToPointer();
            break;
        case 12:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderSecondaryText).ToPointer();
            break;
        case 50:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderTextStyle).ToPointer();
            break;
        case 51:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderTextAlignment).ToPointer();
            break;
        case 52:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderTextHeight).ToPointer();
            break;
        case 53:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderMaskBackground).ToPointer();
            break;
        case 62:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderContentsPosition).ToPointer();
            break;
        case 63:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderContentsRotation).ToPointer();
            break;
        case 75:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderArrowHeadType).ToPointer();
            break;
        case 76:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_ChainLeaderArrowHeadSize).ToPointer();
            break;
        case 99:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityOverallScale).ToPointer();
            break;
        case 1025:
            *propName = (char*)Marshal.StringToBSTR(Resources.ChainLeader).ToPointer();
            break;
        case 1281:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityLayer).ToPointer();
            break;
        case 1282:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityLinetype).ToPointer();
            break;
        case 1283:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityLinetypeScale).ToPointer();
            break;
        case 1299:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityPlotStyleName).ToPointer();
            break;
        case 1300:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityLineweight).ToPointer();
            break;
        case 1301:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityHyperlinks).ToPointer();
            break;
        case 1302:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityTrueColor).ToPointer();
            break;
        case 1399:
            *propName = (char*)Marshal.StringToBSTR(Resources.S_EntityMaterial).ToPointer();
            break;
        default:
            // Unmatched ids go to the chain leader base routine, not to the breaking one, because
            // the object is cast to ChainLeaderDispatch*.
            return GetChainLeaderBasePropertyName((ChainLeaderDispatch*)t, dispId, propName);
        }

        return 0;
    }

    /// <summary>
    /// Mirrors GetBreakingCategoryName, but falls back to the chain leader base category-name
    /// routine.
    /// </summary>
    internal unsafe static int GetChainLeaderCategoryName(CTelrarexChainLeader* t, int propcat, uint lcid, char** pbstrName)
	{
		if (propcat == 1)
		{
			*pbstrName = (char*)Marshal.StringToBSTR(Resources.TelrarexCategoryName).ToPointer();
			return 0;
		}
		return GetChainLeaderBaseCategoryName((ChainLeaderDispatch*)t, propcat, lcid, pbstrName);
	}

	/// <summary>
	/// The 13 ids listed here are exactly the ids below 1025 that GetChainLeaderPropertyName names.
	/// For example, dispid 62 sets *ppropcat to 1 and returns 0, while dispid 1281 falls through to
	/// the base routine.
	/// </summary>
	internal unsafe static int GetChainLeaderPropertyCategory(CTelrarexChainLeader* t, int dispid, int* ppropcat)
	{
        switch (dispid) {
        case 5:
        case 10:
        case 11:
        case 12:
        case 50:
        case 51:
        case 52:
        case 53:
        case 62:
        case 63:
        case 75:
        case 76:
        case 99:
            *ppropcat = 1;
            break;
        default:
            return GetChainLeaderBasePropertyCategory((ChainLeaderDispatch*)t, dispid, ppropcat);
        }

        return 0;
    }

    /// <summary>
    /// This adds a reference and returns the same pointer, just like AddRefBreakingObject.
    /// </summary>
    internal unsafe static HashBucket* AddRefChainLeaderObject(HashBucket* t)
	{
        AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static ObjectIdCell* AddRefChainLeaderAggregate(ObjectIdCell* t)
	{
        // This is the same pattern as AddRefChainLeaderObject, applied to the aggregate pointer
        // type.
        AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static void DisposeChainLeaderWrapper(ChainLeaderWrapper* t)
	{
        // As with DisposeBreakingWrapper, the wrapper must share the address of the
        // CTelrarexChainLeader it wraps.
        DestroyChainLeader((CTelrarexChainLeader*)t);
    }

	/// <summary>
	/// Caches the chain leader connection map in ChainLeaderConnectionMap, in the same way as
	/// InitializeBreakingRegistry.
	/// </summary>
	internal unsafe static void InitializeChainLeaderRegistry()
	{
        // The field holds whatever this call returns, null included, until the method runs again.
        ChainLeaderConnectionMap = GetChainLeaderConnectionMap(null);
    }

	/// <summary>
	/// This is the same as RegisterChainLeaderServer, but uses a different fixed number for crested
	/// leaders.
	/// </summary>
	internal unsafe static int RegisterCrestedLeaderServer(int bRegister)
	{
        return RegisterAtlModule(atlModule, 108U, bRegister, null);
    }

	/// <summary>
	/// Like GetChainLeaderStatus, this returns 0 without reading the object.
	/// </summary>
	internal unsafe static int GetCrestedLeaderStatus(CTelrarexCrestedLeader* t)
	{
		return 0;
	}

	internal unsafe static void ResetCrestedLeader(CTelrarexCrestedLeader* t)
	{
	}

	internal unsafe static HINSTANCE__* GetCrestedLeaderModuleHandle(CTelrarexCrestedLeader* t)
	{
		// Crested leaders share the same module handle as chain leaders.
		return _hdllInstance;
	}

	internal unsafe static void ReleaseCrestedHandle(NativeRecord040* t)
	{
        // The NativeRecord040 pointer is reinterpreted as NativeRecord073 with no conversion.
        ReleaseNativeRecord073((NativeRecord073*)t);
    }

    internal unsafe static int RejectCrestedLeaderKeyRequest(CTelrarexCrestedLeader* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
	{
		// Like the chain leader version, this declines every request with E_NOTIMPL.
		return E_NOTIMPL;
	}

	/// <summary>
	/// This uses the same checks, in the same order, as GetChainLeaderContentsPosition: null
	/// outputs first, then any dispID other than 62.
	/// </summary>
	internal unsafe static int GetCrestedLeaderContentsPosition(CTelrarexCrestedLeader* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
	{
		if (pCaStringsOut == null || pCaCookiesOut == null)
		{
			return E_POINTER;
		}
		if (dispID != 62)
		{
			return E_NOTIMPL;
		}
		// Only the label resource differs from the chain leader call; the value 2 and the output
		// arrays pass through the same way.
		return GetCAStringsXYZ((char*)Marshal.StringToBSTR(Resources.S_CrestedLeaderContentsPosition).ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
	}
}
