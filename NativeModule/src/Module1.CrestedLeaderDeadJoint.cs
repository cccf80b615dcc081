/*
 * Supplies property-inspector metadata for a crested-leader entity and handles several COM
 * callbacks. GetPropertyName maps dispatch IDs to localized names from resources and returns each
 * as a newly allocated BSTR. GetPropertyCategory puts the entity's own properties into category 1,
 * which GetPropertyCategoryName names. Any ID or category not handled here goes to the base
 * fallbacks through native externs. The remaining members add COM references, register the module,
 * load the connection map into the shared cse field, and answer dead-joint callbacks with fixed
 * HRESULTs.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using ATL;

internal partial class Module1
{
	/// <summary>
	/// Standard COM HRESULTs. The unchecked casts keep the high bit, so the failure codes become
	/// negative ints, which is how COM callers test for failure.
	/// </summary>
	private const int S_OK = 0;
	private const int E_NOTIMPL = unchecked((int)0x80004001);
	private const int E_POINTER = unchecked((int)0x80004003);
	private const int E_INVALIDARG = unchecked((int)0x80070057);

	/// <summary>
	/// PreserveSig makes each native entry point return its HRESULT or pointer as is, instead of
	/// raising an exception.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	internal unsafe static extern IUnknown* AddRefUnknown(IUnknown* param0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegisterAtlModule(CAtlModule* param0, uint param1, int param2, _ATL_REGMAP_ENTRY* param3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetBaseCategory(IDispatchFallback* param0, int param1, int* param2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetBaseCategoryName(IDispatchFallback* param0, int param1, uint param2, char** param3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetBaseDisplayName(IDispatchFallback* param0, int param1, char** param2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	internal unsafe static extern _ATL_CONNMAP_ENTRY* GetConnectionMapEntries(int* param0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReleaseNativeRecord(NativeRecord074* param0);

	/// <summary>
	/// Each hit allocates a BSTR with Marshal.StringToBSTR and stores it in *propName. The caller
	/// owns that string and must free it with SysFreeString. For example, dispId 52 yields the
	/// S_CrestedLeaderTextHeight text.
	/// </summary>
	internal unsafe static int GetPropertyName(CTelrarexCrestedLeader* t, int dispId, char** propName)
	{
		// The IDs 1025 and 1281–1323 are named here, but GetPropertyCategory does not claim them,
		// so their category still comes from the base fallback.
		switch (dispId)
		{
		case 1025:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.CrestedLeader).ToPointer();
			return S_OK;
		case 1281:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLayer).ToPointer();
			return S_OK;
		case 1282:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLinetype).ToPointer();
			return S_OK;
		case 1283:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLinetypeScale).ToPointer();
			return S_OK;
		case 1300:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityPlotStyleName).ToPointer();
			return S_OK;
		case 1301:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLineweight).ToPointer();
			return S_OK;
		case 1302:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityHyperlinks).ToPointer();
			return S_OK;
		case 1303:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityTrueColor).ToPointer();
			return S_OK;
		case 1323:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityMaterial).ToPointer();
			return S_OK;
		case 5:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityStyle).ToPointer();
			return S_OK;
		case 10:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderEntityName).ToPointer();
			return S_OK;
		case 11:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderMainText).ToPointer();
			return S_OK;
		case 12:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderSecondaryText).ToPointer();
			return S_OK;
		case 50:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderTextStyle).ToPointer();
			return S_OK;
		case 51:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderTextAlignment).ToPointer();
			return S_OK;
		case 52:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderTextHeight).ToPointer();
			return S_OK;
		case 53:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderMaskBackground).ToPointer();
			return S_OK;
		case 62:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderContentsPosition).ToPointer();
			return S_OK;
		case 63:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderContentsRotation).ToPointer();
			return S_OK;
		case 65:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderCrestDirection).ToPointer();
			return S_OK;
		case 66:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderLeadersDirection).ToPointer();
			return S_OK;
		case 75:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderArrowHeadType).ToPointer();
			return S_OK;
		case 76:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_CrestedLeaderArrowHeadSize).ToPointer();
			return S_OK;
		case 99:
			*propName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityOverallScale).ToPointer();
			return S_OK;
		default:
			// Unknown IDs are passed to the base implementation, which then decides both the
			// HRESULT and whatever *propName receives.
			return GetBaseDisplayName((IDispatchFallback*)t, dispId, propName);
		}
	}

	/// <summary>
	/// The lcid is ignored for category 1 and is passed on only to the base lookup.
	/// </summary>
	internal unsafe static int GetPropertyCategoryName(CTelrarexCrestedLeader* t, int propcat, uint lcid, char** pbstrName)
	{
		if (propcat == 1)
		{
			*pbstrName = (char*)Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName).ToPointer();
			return S_OK;
		}
		return GetBaseCategoryName((IDispatchFallback*)t, propcat, lcid, pbstrName);
	}

	/// <summary>
	/// The IDs listed here match the non-base IDs named in GetPropertyName. If a property is added
	/// there, add it here too, or it will fall into the base category.
	/// </summary>
	internal unsafe static int GetPropertyCategory(CTelrarexCrestedLeader* t, int dispid, int* ppropcat)
	{
		switch (dispid)
		{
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
		case 65:
		case 66:
		case 75:
		case 76:
		case 99:
			*ppropcat = 1;
			return S_OK;
		default:
			return GetBaseCategory((IDispatchFallback*)t, dispid, ppropcat);
		}
	}

	/// <summary>
	/// The pointer is returned unchanged so the call can be chained. The caller now owns the extra
	/// reference and must release it.
	/// </summary>
	internal unsafe static IndexSlot* AcquireObjectRef(IndexSlot* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static MarshalTicket* AcquireObjectHandle(MarshalTicket* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	/// <summary>
	/// The wrapper pointer is reinterpreted as the leader object itself, so it must address a
	/// CTelrarexCrestedLeader.
	/// </summary>
	internal unsafe static void ReleaseCrestedLeader(ComObjectWrapper* t)
	{
		DestroyCrestedLeader((CTelrarexCrestedLeader*)t);
	}

	/// <summary>
	/// Null is passed for the count out-parameter, so only the table pointer is kept, in the shared
	/// cse field.
	/// </summary>
	internal unsafe static void InitConnectionMap()
	{
		cse = GetConnectionMapEntries(null);
	}

	/// <summary>
	/// bRegister is passed through unchanged along with the shared atlModule, and the native
	/// HRESULT is returned as is.
	/// </summary>
	internal unsafe static int RegisterModule(int bRegister)
	{
		return RegisterAtlModule(atlModule, 128U, bRegister, null);
	}

	/// <summary>
	/// Reports success without looking at t.
	/// </summary>
	internal unsafe static int GetStatus(CTelrarexDeadJoint* t)
	{
		return S_OK;
	}

	internal unsafe static void ResetState(CTelrarexDeadJoint* t)
	{
	}

	/// <summary>
	/// Returns the shared _hdllInstance whatever t is, so every dead-joint object reports the same
	/// module handle.
	/// </summary>
	internal unsafe static HINSTANCE__* GetModuleHandle(CTelrarexDeadJoint* t)
	{
		return _hdllInstance;
	}

	/// <summary>
	/// The record pointer is reinterpreted as NativeRecord074 before it is handed to the native
	/// release.
	/// </summary>
	internal unsafe static void DisposeDispatch(NativeRecord041* t)
	{
		ReleaseNativeRecord((NativeRecord074*)t);
	}

	/// <summary>
	/// Ignores every argument and reports E_NOTIMPL.
	/// </summary>
	internal unsafe static int OnObjectRename(CTelrarexDeadJoint* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
	{
		return E_NOTIMPL;
	}

	internal unsafe static int AdviseGet(CTelrarexDeadJoint* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
	{
		// The null check comes before the cookie check, so a null output gives E_POINTER even for
		// a cookie that is out of range.
		if (pVarOut == null)
		{
			return E_POINTER;
		}
		int result;
		// Cookies 0, 1 and 2 give E_NOTIMPL, and 3 or higher gives E_INVALIDARG. *pVarOut is never
		// written in either case.
		if (dwCookie < 3U)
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
	/// VarIn is passed by value, so there is no pointer to check. The cookie split matches
	/// AdviseGet: below 3 gives E_NOTIMPL, otherwise E_INVALIDARG.
	/// </summary>
	internal unsafe static int UnadviseValue(CTelrarexDeadJoint* t, int dispID, uint dwCookie, tagVARIANT VarIn)
	{
		int result;
		if (dwCookie < 3U)
		{
			result = E_NOTIMPL;
		}
		else
		{
			result = E_INVALIDARG;
		}
		return result;
	}

	internal unsafe static int EnumAdviseCookies(CTelrarexDeadJoint* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
	{
		// E_NOTIMPL is returned only when both output arrays are non-null. If either is null the
		// result is E_POINTER. Neither array is filled in.
		if (pCaStringsOut != null && pCaCookiesOut != null)
		{
			return E_NOTIMPL;
		}
		return E_POINTER;
	}
}
