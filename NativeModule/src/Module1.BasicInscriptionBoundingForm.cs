/*
 * Static callbacks that connect native COM/ATL objects for three entity classes (basic
 * inscription, bounding form, breaking) to unmanaged helpers: registration, module handle,
 * release, object id, variant and CA-string queries, and reference counting. The inscription and
 * bounding-form property-name lookups answer a fixed set of dispatch IDs with resource strings
 * returned as BSTRs. Every other ID goes to a native fallback for the matching dispatch interface.
 * Every ID that a category method puts in category 1 also has a local name, and category 1 is
 * itself named by TelrarexCategoryName. Registration uses the shared atlModule, connection maps go
 * into static fields, and the remaining callbacks return fixed HRESULTs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// The declarations from here on have no managed body. With PreserveSig their int results are
	/// HRESULTs returned as they are, and the wrappers below pass them on unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetCAStringsXYZ(char* p0, int p1, tagOPMLPOLESTR* p2, tagOPMDWORD* p3);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe IUnknown* AddRefUnknown(IUnknown* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegisterAtlModule(ATL.CAtlModule* p0, uint p1, int p2, ATL._ATL_REGMAP_ENTRY* p3);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetEntityCategory(IEntityDispatch* p0, int p1, int* p2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetEntityCategoryName(IEntityDispatch* p0, int p1, uint p2, char** p3);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetEntityPropertyName(IEntityDispatch* p0, int p1, char** p2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void FreeEntity(NativeRecord069* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ATL._ATL_CONNMAP_ENTRY* CreateEntityConnectionMap(int* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetBoundingFormCategory(IBoundingFormDispatch* p0, int p1, int* p2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetBoundingFormCategoryName(IBoundingFormDispatch* p0, int p1, uint p2, char** p3);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetBoundingFormPropertyName(IBoundingFormDispatch* p0, int p1, char** p2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void FreeBoundingForm(NativeRecord070* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ATL._ATL_CONNMAP_ENTRY* CreateBoundingFormConnectionMap(int* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void FreeBreaking(NativeRecord071* p0);

	/// <summary>
	/// Forwards bRegister unchanged and returns the native HRESULT as is.
	/// </summary>
	internal unsafe static int RegisterBasicInscriptionClass(int bRegister)
	{
		return RegisterAtlModule(atlModule, 114u, bRegister, null);
	}

	/// <summary>
	/// Reports 0 (S_OK) without reading t, and the same holds for the other two classes' state
	/// callbacks.
	/// </summary>
	internal unsafe static int GetBasicInscriptionState(CTelrarexBasicInscription* t)
	{
		return 0;
	}

	internal unsafe static void ShutdownBasicInscription(CTelrarexBasicInscription* t)
	{
	}

	/// <summary>
	/// All three module-handle callbacks return the same shared _hdllInstance, whatever object is
	/// passed.
	/// </summary>
	internal unsafe static HINSTANCE__* GetBasicInscriptionModuleHandle(CTelrarexBasicInscription* t)
	{
		return _hdllInstance;
	}

	/// <summary>
	/// Reinterprets the NativeRecord036 pointer as NativeRecord069 before the native free, so the
	/// pointer has to refer to memory with that layout.
	/// </summary>
	internal unsafe static void ReleaseInscriptionObject(NativeRecord036* t)
	{
		FreeEntity((NativeRecord069*)t);
	}

	/// <summary>
	/// Returns E_NOTIMPL without writing either id or reading keyName.
	/// </summary>
	internal unsafe static int GetBasicInscriptionObjectId(CTelrarexBasicInscription* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
	{
		return E_NOTIMPL;
	}

	/// <summary>
	/// The pointer check runs before the dispID check. For example, dispID 5 with a null cookie
	/// array gives E_POINTER, while dispID 5 with both arrays set gives E_NOTIMPL.
	/// </summary>
	internal unsafe static int GetBasicInscriptionCaStrings(CTelrarexBasicInscription* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
	{
		if (pCaStringsOut != null && pCaCookiesOut != null)
		{
			if (dispID != 20)
			{
				return E_NOTIMPL;
			}
			// Uses the same resource string that GetBasicInscriptionPropertyName returns as the
			// name of dispID 20, so the list label matches the property.
			IntPtr intPtr = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_BasicInscriptionPosition);
			return GetCAStringsXYZ((char*)intPtr.ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
		}
		return E_POINTER;
	}

	/// <summary>
	/// Twelve IDs get a local resource name, three class-specific (5, 10, 20) and nine shared
	/// entity IDs. Any other ID goes to the native entity lookup.
	/// </summary>
	internal unsafe static int GetBasicInscriptionPropertyName(CTelrarexBasicInscription* t, int dispId, char** propName)
	{
		string name;
		switch (dispId)
		{
		case 5:
			name = global::Telrarex.Properties.Resources.S_EntityStyle;
			break;
		case 10:
			name = global::Telrarex.Properties.Resources.S_BasicInscriptionEntityName;
			break;
		case 20:
			name = global::Telrarex.Properties.Resources.S_BasicInscriptionPosition;
			break;
		case 1025:
			name = global::Telrarex.Properties.Resources.BasicInscription;
			break;
		case 1281:
			name = global::Telrarex.Properties.Resources.S_EntityLayer;
			break;
		case 1282:
			name = global::Telrarex.Properties.Resources.S_EntityLinetype;
			break;
		case 1283:
			name = global::Telrarex.Properties.Resources.S_EntityLinetypeScale;
			break;
		case 1299:
			name = global::Telrarex.Properties.Resources.S_EntityPlotStyleName;
			break;
		case 1300:
			name = global::Telrarex.Properties.Resources.S_EntityLineweight;
			break;
		case 1301:
			name = global::Telrarex.Properties.Resources.S_EntityHyperlinks;
			break;
		case 1302:
			name = global::Telrarex.Properties.Resources.S_EntityTrueColor;
			break;
		case 1399:
			name = global::Telrarex.Properties.Resources.S_EntityMaterial;
			break;
		default:
			// The native result is returned directly, and in this case propName is filled only by
			// the native call.
			return GetEntityPropertyName((IEntityDispatch*)t, dispId, propName);
		}
		// Under the COM out-parameter convention the caller owns the new BSTR and frees it with
		// SysFreeString.
		IntPtr intPtr = Marshal.StringToBSTR(name);
		*propName = (char*)intPtr.ToPointer();
		return 0;
	}

	/// <summary>
	/// Category 1 is named locally for every lcid. Other categories go to the native entity lookup
	/// together with the lcid.
	/// </summary>
	internal unsafe static int GetBasicInscriptionCategoryName(CTelrarexBasicInscription* t, int propcat, uint lcid, char** pbstrName)
	{
		if (propcat == 1)
		{
			IntPtr intPtr = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.TelrarexCategoryName);
			*pbstrName = (char*)intPtr.ToPointer();
			return 0;
		}
		return GetEntityCategoryName((IEntityDispatch*)t, propcat, lcid, pbstrName);
	}

	/// <summary>
	/// For example, dispid 20 writes 1 and returns 0, while dispid 1281 has no case here and
	/// returns whatever the native entity call produces.
	/// </summary>
	internal unsafe static int GetBasicInscriptionCategory(CTelrarexBasicInscription* t, int dispid, int* ppropcat)
	{
		switch (dispid)
		{
		default:
			return GetEntityCategory((IEntityDispatch*)t, dispid, ppropcat);
		case 5:
		case 10:
		case 20:
			*ppropcat = 1;
			break;
		}
		return 0;
	}

	/// <summary>
	/// Ignores AddRefUnknown's return value and hands back the same pointer, so callers can use the
	/// result as the object they passed.
	/// </summary>
	internal unsafe static ATL.FileBlockRef* AddRefBasicInscription(ATL.FileBlockRef* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static ATL.SpinLockCell* AddRefBoundingForm(ATL.SpinLockCell* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static void ReleaseBasicInscription(ATL.BasicInscriptionHolder* t)
	{
		// The holder pointer is reinterpreted as the object itself, so it has to point at a
		// CTelrarexBasicInscription.
		DestroyBasicInscription((CTelrarexBasicInscription*)t);
	}

	/// <summary>
	/// Passes null as the argument and keeps the returned map pointer in a static field that is
	/// shared by every inscription instance.
	/// </summary>
	internal unsafe static void CreateBasicConnectionMap()
	{
		BasicInscriptionConnectionMap = CreateEntityConnectionMap(null);
	}

	internal unsafe static int RegisterBoundingForm(int bRegister)
	{
		return RegisterAtlModule(atlModule, 106u, bRegister, null);
	}

	internal unsafe static int GetBoundingFormState(CTelrarexBoundingForm* t)
	{
		return 0;
	}

	internal unsafe static void ShutdownBoundingForm(CTelrarexBoundingForm* t)
	{
	}

	internal unsafe static HINSTANCE__* GetBoundingFormModuleHandle(CTelrarexBoundingForm* t)
	{
		return _hdllInstance;
	}

	internal unsafe static void ReleaseBoundingFormObject(NativeRecord037* t)
	{
		FreeBoundingForm((NativeRecord070*)t);
	}

	internal unsafe static int GetBoundingFormObjectId(CTelrarexBoundingForm* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
	{
		return E_NOTIMPL;
	}

	/// <summary>
	/// A null output gives E_POINTER before the cookie is checked. Otherwise cookies 0 to 2 give
	/// E_NOTIMPL and 3 or more give E_INVALIDARG; the cookie is unsigned, so no negative values
	/// arise.
	/// </summary>
	internal unsafe static int GetBoundingFormVariant(CTelrarexBoundingForm* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
	{
		if (pVarOut == null)
		{
			return E_POINTER;
		}
		return dwCookie < 3u ? (E_NOTIMPL) : (E_INVALIDARG);
	}

	/// <summary>
	/// Has no pointer check because VarIn arrives by value, but otherwise uses the same cookie
	/// split as the getter.
	/// </summary>
	internal unsafe static int SetBoundingFormVariant(CTelrarexBoundingForm* t, int dispID, uint dwCookie, tagVARIANT VarIn)
	{
		return dwCookie < 3u ? (E_NOTIMPL) : (E_INVALIDARG);
	}

	/// <summary>
	/// Returns E_POINTER if either array is null, otherwise E_NOTIMPL for every dispID.
	/// </summary>
	internal unsafe static int GetBoundingFormCaStrings(CTelrarexBoundingForm* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
	{
		return (pCaStringsOut != null && pCaCookiesOut != null) ? (E_NOTIMPL) : (E_POINTER);
	}

	/// <summary>
	/// Twenty-three IDs are named locally, fourteen bounding-form specific (5 to 99) and nine
	/// shared entity IDs. Other IDs fall through to the native bounding-form lookup.
	/// </summary>
	internal unsafe static int GetBoundingFormPropertyName(CTelrarexBoundingForm* t, int dispId, char** propName)
	{
		string name;
		switch (dispId)
		{
		case 5:
			name = global::Telrarex.Properties.Resources.S_EntityStyle;
			break;
		case 10:
			name = global::Telrarex.Properties.Resources.S_BoundingFormEntityName;
			break;
		case 20:
			name = global::Telrarex.Properties.Resources.S_BoundingFormBoundaryType;
			break;
		case 30:
			name = global::Telrarex.Properties.Resources.S_BoundingFormHatchStripeHeight;
			break;
		case 31:
			name = global::Telrarex.Properties.Resources.S_BoundingFormHatchStripeStep;
			break;
		case 40:
			name = global::Telrarex.Properties.Resources.S_BoundingFormElementHeight;
			break;
		case 41:
			name = global::Telrarex.Properties.Resources.S_BoundingFormStepCoefficient;
			break;
		case 42:
			name = global::Telrarex.Properties.Resources.S_BoundingFormBulgeCoefficient;
			break;
		case 50:
			name = global::Telrarex.Properties.Resources.S_BoundingFormStripeLength;
			break;
		case 51:
			name = global::Telrarex.Properties.Resources.S_BoundingFormSpaceLength;
			break;
		case 52:
			name = global::Telrarex.Properties.Resources.S_BoundingFormLineWidth;
			break;
		case 60:
			name = global::Telrarex.Properties.Resources.S_BoundingFormHatchPattern;
			break;
		case 70:
			name = global::Telrarex.Properties.Resources.S_BoundingFormHatchStripeAngle;
			break;
		case 99:
			name = global::Telrarex.Properties.Resources.S_EntityOverallScale;
			break;
		case 1025:
			name = global::Telrarex.Properties.Resources.BoundingForm;
			break;
		case 1281:
			name = global::Telrarex.Properties.Resources.S_EntityLayer;
			break;
		case 1282:
			name = global::Telrarex.Properties.Resources.S_EntityLinetype;
			break;
		case 1283:
			name = global::Telrarex.Properties.Resources.S_EntityLinetypeScale;
			break;
		case 1299:
			name = global::Telrarex.Properties.Resources.S_EntityPlotStyleName;
			break;
		case 1300:
			name = global::Telrarex.Properties.Resources.S_EntityLineweight;
			break;
		case 1301:
			name = global::Telrarex.Properties.Resources.S_EntityHyperlinks;
			break;
		case 1302:
			name = global::Telrarex.Properties.Resources.S_EntityTrueColor;
			break;
		case 1399:
			name = global::Telrarex.Properties.Resources.S_EntityMaterial;
			break;
		default:
			// The cast to IBoundingFormDispatch* selects the extern overload, not this method.
			return GetBoundingFormPropertyName((IBoundingFormDispatch*)t, dispId, propName);
		}
		IntPtr intPtr = Marshal.StringToBSTR(name);
		*propName = (char*)intPtr.ToPointer();
		return 0;
	}

	internal unsafe static int GetBoundingFormCategoryName(CTelrarexBoundingForm* t, int propcat, uint lcid, char** pbstrName)
	{
		if (propcat == 1)
		{
			IntPtr intPtr = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.TelrarexCategoryName);
			*pbstrName = (char*)intPtr.ToPointer();
			return 0;
		}
		// This also resolves to the extern overload because of the IBoundingFormDispatch* cast.
		return GetBoundingFormCategoryName((IBoundingFormDispatch*)t, propcat, lcid, pbstrName);
	}

	/// <summary>
	/// The switch runs on dispid - 5. For example, dispid 31 becomes 26 and dispid 99 becomes 94,
	/// and both go into category 1. Dispid 32 becomes 27, which has no case, so the native call
	/// decides. The fourteen case values map back to exactly the fourteen bounding-form specific
	/// IDs named above.
	/// </summary>
	internal unsafe static int GetBoundingFormCategoryOf(CTelrarexBoundingForm* t, int dispid, int* ppropcat)
	{
		switch (dispid - 5)
		{
		default:
			return GetBoundingFormCategory((IBoundingFormDispatch*)t, dispid, ppropcat);
		case 0:
		case 5:
		case 15:
		case 25:
		case 26:
		case 35:
		case 36:
		case 37:
		case 45:
		case 46:
		case 47:
		case 55:
		case 65:
		case 94:
			*ppropcat = 1;
			break;
		}
		return 0;
	}

	/// <summary>
	/// Uses the same AddRef-and-return-input pattern as the inscription and bounding-form helpers.
	/// </summary>
	internal unsafe static ATL.QueueNode* AddRefBreaking(ATL.QueueNode* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static ATL.HashSeedCell* AddRefBreakingHandle(ATL.HashSeedCell* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	/// <summary>
	/// Reinterprets the holder as the object, so it has to point at a CTelrarexBoundingForm.
	/// </summary>
	internal unsafe static void ReleaseBoundingFormWrapper(ATL.BoundingFormHolder* t)
	{
		DestroyBoundingForm((CTelrarexBoundingForm*)t);
	}

	/// <summary>
	/// Stores the map in the static field shared by all bounding-form instances.
	/// </summary>
	internal unsafe static void InitBoundingFormConnectionMap()
	{
		BoundingFormConnectionMap = CreateBoundingFormConnectionMap(null);
	}

	/// <summary>
	/// Differs from the other two Register methods only in the unsigned value passed.
	/// </summary>
	internal unsafe static int RegisterBreaking(int bRegister)
	{
		return RegisterAtlModule(atlModule, 110u, bRegister, null);
	}

	internal unsafe static int GetBreakingState(CTelrarexBreaking* t)
	{
		return 0;
	}

	internal unsafe static void ShutdownBreaking(CTelrarexBreaking* t)
	{
	}

	internal unsafe static HINSTANCE__* GetBreakingModuleHandle(CTelrarexBreaking* t)
	{
		return _hdllInstance;
	}

	/// <summary>
	/// Reinterprets the NativeRecord038 pointer as NativeRecord071 for the native free, so the
	/// layouts have to match.
	/// </summary>
	internal unsafe static void ReleaseBreakingObject(NativeRecord038* t)
	{
		FreeBreaking((NativeRecord071*)t);
	}

	internal unsafe static int GetBreakingObjectId(CTelrarexBreaking* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
	{
		return E_NOTIMPL;
	}

	/// <summary>
	/// Behaves like GetBoundingFormVariant: a null output gives E_POINTER, cookies below 3 give
	/// E_NOTIMPL and all others give E_INVALIDARG.
	/// </summary>
	internal unsafe static int GetBreakingVariant(CTelrarexBreaking* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
	{
		if (pVarOut == null)
		{
			return E_POINTER;
		}
		return dwCookie < 3u ? (E_NOTIMPL) : (E_INVALIDARG);
	}

	internal unsafe static int SetBreakingVariant(CTelrarexBreaking* t, int dispID, uint dwCookie, tagVARIANT VarIn)
	{
		return dwCookie < 3u ? (E_NOTIMPL) : (E_INVALIDARG);
	}

	/// <summary>
	/// Like the bounding-form version, the result depends only on the two pointers and never on
	/// dispID.
	/// </summary>
	internal unsafe static int GetBreakingCaStrings(CTelrarexBreaking* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
	{
		return (pCaStringsOut != null && pCaCookiesOut != null) ? (E_NOTIMPL) : (E_POINTER);
	}
}
