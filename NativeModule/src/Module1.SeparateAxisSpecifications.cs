/*
 * Static helper functions that back two COM property-inspection objects, one for separate-axis
 * entities and one for specifications entities, each with a matching set of thin delegates.
 * Acquire helpers add a reference and return the same pointer, release helpers hand the pointer to
 * a destroy routine, and storage and registration helpers fill static fields or call
 * RegisterAtlModule. Property-name and category-name callbacks map an ID to a localized resource
 * string, return it as a new BSTR through the out pointer, and pass unknown IDs to a base
 * implementation. The value get/set and name-list callbacks only check their arguments and report
 * an HRESULT.
 */
using System;
using System.Runtime.InteropServices;

using ATL;

internal partial class Module1
{
	internal unsafe static int ShowSection(CTelrarexSection* t, int dispID, int* pShow)
	{
		*pShow = 1;
		return ShowDispatchProperty((DispatchSection*)t, dispID, pShow);
	}

	internal unsafe static TupleCell* AcquireComObject(TupleCell* t)
	{
		// AddRefUnknown raises the reference count and the same pointer is returned, so the caller
		// owns one extra reference and must release it.
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static NotificationTickCell* AcquireComWrapper(NotificationTickCell* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static void ReleaseSection(SectionHandle* t)
	{
		DestroySection((CTelrarexSection*)t);
	}

	internal unsafe static void InitializeEntityStorage()
	{
		// Overwrites the shared static field with storage allocated for size argument 0; calling
		// this again replaces the earlier pointer without releasing it here.
		entityStorage = AllocateEntityStorage(0L);
	}

	internal unsafe static int RegisterSeparateAxis(int bRegister)
	{
		// bRegister is passed through unchanged to choose between registering and unregistering;
		// the separate-axis and specifications objects differ only in the number they pass (112
		// here, 134 there).
		return RegisterAtlModule(atlModule, 112u, bRegister, null);
	}

	internal unsafe static int GetTypeInfoCount(CTelrarexSeparateAxis* t)
	{
		// Reports zero type-info interfaces, so callers get no type information from this object.
		return 0;
	}

	internal unsafe static void ReleaseTypeInfo(CTelrarexSeparateAxis* t)
	{
	}

	internal unsafe static HINSTANCE__* GetHInstance(CTelrarexSeparateAxis* t)
	{
		return _hdllInstance;
	}

	internal unsafe static void ReleaseHandle(NativeRecord059* t)
	{
		DestroyHandleRecord((NativeRecord092*)t);
	}

	internal unsafe static int FindObjectByKey(CTelrarexSeparateAxis* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
	{
		// Lookup by key is not supported and returns E_NOTIMPL for any input.
		return E_NOTIMPL;
	}

	internal unsafe static int GetPropertyOutput(CTelrarexSeparateAxis* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
	{
		// The null check comes first, so a null output pointer yields E_POINTER even when the
		// cookie is also out of range.
		if (pVarOut == null)
		{
			return E_POINTER;
		}
		// Cookies 0 to 2 are accepted and reach E_NOTIMPL, while anything higher is rejected; for
		// example, dwCookie 2 gives E_NOTIMPL and dwCookie 3 gives E_INVALIDARG.
		return (dwCookie >= 3L) ? E_INVALIDARG : E_NOTIMPL;
	}

	internal unsafe static int SetPropertyValue(CTelrarexSeparateAxis* t, int dispID, uint dwCookie, tagVARIANT VarIn)
	{
		return (dwCookie >= 3L) ? E_INVALIDARG : E_NOTIMPL;
	}

	internal unsafe static int GetPropertyNameList(CTelrarexSeparateAxis* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
	{
		// Both output arrays are required, and a null in either one gives E_POINTER; with both
		// present the list is still not supplied.
		if (pCaStringsOut != null && pCaCookiesOut != null)
		{
			return E_NOTIMPL;
		}
		return E_POINTER;
	}

	internal unsafe static int GetPropertyName(CTelrarexSeparateAxis* t, int dispId, char** propName)
	{
		string name;
		// Each ID listed here maps to a resource string; IDs 40 and 46 to 98, for example, are not
		// listed and fall through to the base lookup.
		switch (dispId)
		{
		case 5:
			name = Telrarex.Properties.Resources.S_EntityStyle;
			break;
		case 10:
			name = Telrarex.Properties.Resources.S_SeparateAxisEntityName;
			break;
		case 20:
			name = Telrarex.Properties.Resources.S_SeparateAxisNumberOfMarkers;
			break;
		case 21:
			name = Telrarex.Properties.Resources.S_SeparateAxisAxisPrefix1;
			break;
		case 22:
			name = Telrarex.Properties.Resources.S_SeparateAxisAxisName1;
			break;
		case 23:
			name = Telrarex.Properties.Resources.S_SeparateAxisAxisSuffix1;
			break;
		case 24:
			name = Telrarex.Properties.Resources.S_SeparateAxisAxisPrefix2;
			break;
		case 25:
			name = Telrarex.Properties.Resources.S_SeparateAxisAxisName2;
			break;
		case 26:
			name = Telrarex.Properties.Resources.S_SeparateAxisAxisSuffix2;
			break;
		case 27:
			name = Telrarex.Properties.Resources.S_SeparateAxisAxisPrefix3;
			break;
		case 28:
			name = Telrarex.Properties.Resources.S_SeparateAxisAxisName3;
			break;
		case 29:
			name = Telrarex.Properties.Resources.S_SeparateAxisAxisSuffix3;
			break;
		case 30:
			name = Telrarex.Properties.Resources.S_SeparateAxisTextHeight;
			break;
		case 31:
			name = Telrarex.Properties.Resources.S_SeparateAxisTextStyle;
			break;
		case 32:
			name = Telrarex.Properties.Resources.S_SeparateAxisShowMarkers;
			break;
		case 33:
			name = Telrarex.Properties.Resources.S_SeparateAxisFirstFractureOffset;
			break;
		case 34:
			name = Telrarex.Properties.Resources.S_SeparateAxisSecondFractureOffset;
			break;
		case 35:
			name = Telrarex.Properties.Resources.S_SeparateAxisContentsRotation;
			break;
		case 36:
			name = Telrarex.Properties.Resources.S_SeparateAxisOverhang;
			break;
		case 37:
			name = Telrarex.Properties.Resources.S_SeparateAxisRadius;
			break;
		case 38:
			name = Telrarex.Properties.Resources.S_SeparateAxisStartAngle;
			break;
		case 39:
			name = Telrarex.Properties.Resources.S_SeparateAxisEndAngle;
			break;
		case 41:
			name = Telrarex.Properties.Resources.S_SeparateAxisDecoration1;
			break;
		case 42:
			name = Telrarex.Properties.Resources.S_SeparateAxisDecoration2;
			break;
		case 43:
			name = Telrarex.Properties.Resources.S_SeparateAxisDecoration3;
			break;
		case 44:
			name = Telrarex.Properties.Resources.S_SeparateAxisOrientationDecoration1;
			break;
		case 45:
			name = Telrarex.Properties.Resources.S_SeparateAxisOrientationDecoration2;
			break;
		case 99:
			name = Telrarex.Properties.Resources.S_EntityOverallScale;
			break;
		case 1025:
			name = Telrarex.Properties.Resources.SeparateAxis;
			break;
		case 1281:
			name = Telrarex.Properties.Resources.S_EntityLayer;
			break;
		case 1282:
			name = Telrarex.Properties.Resources.S_EntityLinetype;
			break;
		case 1283:
			name = Telrarex.Properties.Resources.S_EntityLinetypeScale;
			break;
		case 1299:
			name = Telrarex.Properties.Resources.S_EntityPlotStyleName;
			break;
		case 1300:
			name = Telrarex.Properties.Resources.S_EntityLineweight;
			break;
		case 1301:
			name = Telrarex.Properties.Resources.S_EntityHyperlinks;
			break;
		case 1302:
			name = Telrarex.Properties.Resources.S_EntityTrueColor;
			break;
		case 1399:
			name = Telrarex.Properties.Resources.S_EntityMaterial;
			break;
		default:
			// Unlisted IDs return the base implementation's result directly, and propName is left
			// for that call to fill.
			return GetBasePropertyName((SeparateAxisDispatch*)t, dispId, propName);
		}
		// StringToBSTR allocates an unmanaged BSTR whose address is stored as a 64-bit value in
		// *propName; ownership passes to the caller, who must free it with SysFreeString.
		IntPtr intPtr = Marshal.StringToBSTR(name);
		*(long*)propName = (long)intPtr.ToPointer();
		// Returns 0 (S_OK) only after the BSTR has been written.
		return 0;
	}

	internal unsafe static int GetCategoryName(CTelrarexSeparateAxis* t, int propcat, uint lcid, char** pbstrName)
	{
		// Category 1 is the only category named here; GetPropertyCategory assigns it to this
		// object's own IDs.
		if (propcat == 1)
		{
			// Writes a newly allocated BSTR through the out pointer in the same way as
			// GetPropertyName, so the caller frees it.
			IntPtr intPtr = Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName);
			*(long*)pbstrName = (long)intPtr.ToPointer();
			return 0;
		}
		return GetBaseCategoryName((SeparateAxisDispatch*)t, propcat, lcid, pbstrName);
	}

	internal unsafe static int GetPropertyCategory(CTelrarexSeparateAxis* t, int dispid, int* ppropcat)
	{
		// The listed IDs are the entity-specific ones from GetPropertyName. IDs 1025 and the
		// general entity IDs such as layer (1281) or material (1399) have names here but get their
		// category from the base call.
		switch (dispid)
		{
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
		case 33:
		case 34:
		case 35:
		case 36:
		case 37:
		case 38:
		case 39:
		case 41:
		case 42:
		case 43:
		case 44:
		case 45:
		case 99:
			*(ppropcat) = 1;
			return 0;
		default:
			return GetBasePropertyCategory((SeparateAxisDispatch*)t, dispid, ppropcat);
		}
	}

	internal unsafe static UnitMarker* AcquireComHandle(UnitMarker* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static CodecFrameCell* AcquireComReference(CodecFrameCell* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal unsafe static void ReleaseSeparateAxis(SeparateAxisHandle* t)
	{
		DestroySeparateAxis((CTelrarexSeparateAxis*)t);
	}

	internal unsafe static void InitializeSpecificationStorage()
	{
		// Writes to a separate static field from InitializeEntityStorage, so the two storages
		// never overwrite each other.
		specificationStorage = AllocateSpecificationStorage(0L);
	}

	internal unsafe static int RegisterSpecifications(int bRegister)
	{
		return RegisterAtlModule(atlModule, 134u, bRegister, null);
	}

	internal unsafe static int GetSpecificationTypeInfoCount(CTelrarexSpecifications* t)
	{
		// As with the separate-axis object, no type-info interfaces are reported.
		return 0;
	}

	internal unsafe static void ReleaseSpecificationTypeInfo(CTelrarexSpecifications* t)
	{
	}

	internal unsafe static HINSTANCE__* GetSpecificationsHInstance(CTelrarexSpecifications* t)
	{
		return _hdllInstance;
	}

	internal unsafe static void ReleaseSpecificationHandle(NativeRecord060* t)
	{
		DestroySpecificationRecord((NativeRecord093*)t);
	}

	internal unsafe static int FindSpecificationByKey(CTelrarexSpecifications* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
	{
		return E_NOTIMPL;
	}

	internal unsafe static int GetSpecificationPropertyOutput(CTelrarexSpecifications* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
	{
		if (pVarOut == null)
		{
			return E_POINTER;
		}
		// A null output pointer gives E_POINTER first; after that, cookies above 2 give
		// E_INVALIDARG and all others give E_NOTIMPL.
		return (dwCookie >= 3L) ? E_INVALIDARG : E_NOTIMPL;
	}

	internal unsafe static int SetSpecificationPropertyValue(CTelrarexSpecifications* t, int dispID, uint dwCookie, tagVARIANT VarIn)
	{
		return (dwCookie >= 3L) ? E_INVALIDARG : E_NOTIMPL;
	}

	internal unsafe static int GetSpecificationPropertyNameList(CTelrarexSpecifications* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
	{
		// Both output arrays must be non-null, otherwise E_POINTER is returned.
		if (pCaStringsOut != null && pCaCookiesOut != null)
		{
			return E_NOTIMPL;
		}
		return E_POINTER;
	}

	internal unsafe static int GetSpecificationPropertyName(CTelrarexSpecifications* t, int dispId, char** propName)
	{
		string name;
		// This is a shorter ID set than the separate-axis one: only IDs 20 to 22 carry
		// specifications-specific names, and ID 1025 maps to the technical-notes resource.
		switch (dispId)
		{
		case 5:
			name = Telrarex.Properties.Resources.S_EntityStyle;
			break;
		case 10:
			name = Telrarex.Properties.Resources.S_SpecificationsEntityName;
			break;
		case 20:
			name = Telrarex.Properties.Resources.S_SpecificationsTextStyle;
			break;
		case 21:
			name = Telrarex.Properties.Resources.S_SpecificationsTextAlignment;
			break;
		case 22:
			name = Telrarex.Properties.Resources.S_SpecificationsTextHeight;
			break;
		case 99:
			name = Telrarex.Properties.Resources.S_EntityOverallScale;
			break;
		case 1025:
			name = Telrarex.Properties.Resources.TechnicalNotes;
			break;
		case 1281:
			name = Telrarex.Properties.Resources.S_EntityLayer;
			break;
		case 1282:
			name = Telrarex.Properties.Resources.S_EntityLinetype;
			break;
		case 1283:
			name = Telrarex.Properties.Resources.S_EntityLinetypeScale;
			break;
		case 1299:
			name = Telrarex.Properties.Resources.S_EntityPlotStyleName;
			break;
		case 1300:
			name = Telrarex.Properties.Resources.S_EntityLineweight;
			break;
		case 1301:
			name = Telrarex.Properties.Resources.S_EntityHyperlinks;
			break;
		case 1302:
			name = Telrarex.Properties.Resources.S_EntityTrueColor;
			break;
		case 1399:
			name = Telrarex.Properties.Resources.S_EntityMaterial;
			break;
		default:
			// Unknown IDs go to the base implementation, with the pointer cast to ObjectBase
			// rather than to a separate-axis dispatch type.
			return GetSpecificationBasePropertyName((ObjectBase*)t, dispId, propName);
		}
		// The allocated BSTR is handed to the caller through propName and is not freed here.
		IntPtr intPtr = Marshal.StringToBSTR(name);
		*(long*)propName = (long)intPtr.ToPointer();
		return 0;
	}

	internal unsafe static int GetSpecificationCategoryName(CTelrarexSpecifications* t, int propcat, uint lcid, char** pbstrName)
	{
		// Only category 1 is resolved locally; every other category ID is passed to the base
		// lookup with its locale ID.
		if (propcat == 1)
		{
			IntPtr intPtr = Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName);
			*(long*)pbstrName = (long)intPtr.ToPointer();
			return 0;
		}
		return GetSpecificationBaseCategoryName((ObjectBase*)t, propcat, lcid, pbstrName);
	}
}
