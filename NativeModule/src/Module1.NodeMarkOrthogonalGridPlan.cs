/*
 * Supplies property metadata for two COM entity types, a node mark and an orthogonal grid plan.
 * Name lookups turn a resource string into a BSTR, write it through the caller's out pointer and
 * return 0. Category lookups put a fixed set of dispatch IDs in category 1, whose display name is
 * another resource string. Any ID or category a switch does not handle goes to a base helper, so
 * these methods cover only part of each property table. The rest are thin adapters: AddRef
 * helpers, disposers that cast and forward to destroy routines, and module setup that fills static
 * handles or registers the ATL module.
 */
using System;
using System.Runtime.InteropServices;
using ATL;
using Telrarex.Properties;

internal partial class Module1
{
	/// <summary>
	/// Maps a dispatch ID to its display-name BSTR. ID 1025 gets the entity's own name, and the
	/// switch covers the node-mark and common entity IDs. The allocated BSTR goes to the caller
	/// through *propName and is not freed here. Example: dispId 31 yields S_NodeMarkSheetName and
	/// returns 0, while dispId 7 matches no case and reaches the base call at the end.
	/// </summary>
	internal static unsafe int GetNodeMarkPropertyName(
		CTelrarexNodeMark* t,
		int dispId,
		char** propName)
	{
		// Shared by every branch, and each branch returns right after writing *propName, so no
		// branch reuses another's string.
		IntPtr intPtr;
		if (dispId != 1025)
		{
			switch (dispId)
			{
			case 5:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityStyle);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 10:
				intPtr = Marshal.StringToBSTR(Resources.S_NodeMarkEntityName);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 20:
				intPtr = Marshal.StringToBSTR(Resources.S_NodeMarkTextStyle);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 30:
				intPtr = Marshal.StringToBSTR(Resources.S_NodeMarkNodeName);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 31:
				intPtr = Marshal.StringToBSTR(Resources.S_NodeMarkSheetName);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 40:
				intPtr = Marshal.StringToBSTR(Resources.S_NodeMarkTextHeight);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 41:
				intPtr = Marshal.StringToBSTR(Resources.S_NodeMarkTextHeightSmall);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 42:
				intPtr = Marshal.StringToBSTR(Resources.S_NodeMarkMaskBackground);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 43:
				intPtr = Marshal.StringToBSTR(Resources.S_NodeMarkMarkSize);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 99:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityOverallScale);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1281:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityLayer);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1282:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityLinetype);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1283:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityLinetypeScale);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1299:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityPlotStyleName);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1300:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityLineweight);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1301:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityHyperlinks);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1302:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityTrueColor);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1399:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityMaterial);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			}
		}
		else
		{
			intPtr = Marshal.StringToBSTR(Resources.NodeMark);
			*propName = (char*)intPtr.ToPointer();
			return 0;
		}
		// Only IDs that matched no case get here. The pointer is reinterpreted as the base
		// property type and the base result is returned unchanged.
		return GetBaseNodeMarkPropertyName((NodeMarkPropertyBase*)t, dispId, propName);
	}

	/// <summary>
	/// Only category 1 is named here, with the shared category resource string. For any other
	/// category, lcid is passed on to the base helper and not used locally.
	/// </summary>
	internal static unsafe int GetNodeMarkCategoryName(
		CTelrarexNodeMark* t,
		int propcat,
		uint lcid,
		char** pbstrName)
	{
		if (propcat != 1)
		{
			return GetBaseNodeMarkCategoryName((NodeMarkPropertyBase*)t, propcat, lcid, pbstrName);
		}
		IntPtr intPtr = Marshal.StringToBSTR(Resources.TelrarexCategoryName);
		*pbstrName = (char*)intPtr.ToPointer();
		return 0;
	}

	/// <summary>
	/// Places IDs 5, 10, 20, 30, 31, 40–43 and 99 in category 1. The common entity IDs (1281 and
	/// up) that the name method handles are not listed, so their category comes from the base. For
	/// example, 1281 is answered by GetBaseNodeMarkPropertyCategory.
	/// </summary>
	internal static unsafe int GetNodeMarkPropertyCategory(
		CTelrarexNodeMark* t,
		int dispid,
		int* ppropcat)
	{
		switch (dispid)
		{
		case 5:
			*ppropcat = 1;
			return 0;
		case 10:
			*ppropcat = 1;
			return 0;
		case 20:
			*ppropcat = 1;
			return 0;
		case 30:
			*ppropcat = 1;
			return 0;
		case 31:
			*ppropcat = 1;
			return 0;
		case 40:
			*ppropcat = 1;
			return 0;
		case 41:
			*ppropcat = 1;
			return 0;
		case 42:
			*ppropcat = 1;
			return 0;
		case 43:
			*ppropcat = 1;
			return 0;
		case 99:
			*ppropcat = 1;
			return 0;
		}
		return GetBaseNodeMarkPropertyCategory((NodeMarkPropertyBase*)t, dispid, ppropcat);
	}

	/// <summary>
	/// Adds a reference through the IUnknown view of the pointer and returns the same pointer, so a
	/// caller can take ownership of the new reference in one expression. The three similar helpers
	/// below work the same way.
	/// </summary>
	internal static unsafe QuotaRecord* AddRefComPointer(QuotaRecord* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal static unsafe ViewportScaleCell* AddRefComInterface(ViewportScaleCell* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	/// <summary>
	/// Casts the COM object pointer to the node-mark type before destroying it, so the two types
	/// must share a layout at that address.
	/// </summary>
	internal static unsafe void DisposeNodeMark(NodeMarkComObject* t)
	{
		DestroyNodeMark((CTelrarexNodeMark*)t);
	}

	/// <summary>
	/// Creates the handle with argument 0 and stores it in a static field, which each later call
	/// replaces.
	/// </summary>
	internal static unsafe void InitializeDefaultHandle()
	{
		defaultHandle = CreateDefaultHandle(0L);
	}

	/// <summary>
	/// Passes the register flag and the fixed value 116 to the ATL module routine and returns its
	/// result as is.
	/// </summary>
	internal static unsafe int RegisterComponent(int bRegister)
	{
		return RegisterAtlModule(atlModule, 116u, bRegister, null);
	}

	/// <summary>
	/// Returns 0 for any object, including null, without reading it.
	/// </summary>
	internal static unsafe int ReturnSuccessCode(CTelrarexOrthogonalGridPlan* t)
	{
		return 0;
	}

	/// <summary>
	/// Has an empty body, so calling it changes no state.
	/// </summary>
	internal static unsafe void ResetOrthogonalGridPlan(CTelrarexOrthogonalGridPlan* t)
	{
	}

	/// <summary>
	/// Returns the module-wide instance handle, which is the same for every grid plan object.
	/// </summary>
	internal static unsafe HINSTANCE__* GetModuleInstanceHandle(CTelrarexOrthogonalGridPlan* t)
	{
		return _hdllInstance;
	}

	internal static unsafe void FinalizeSettingsObject(NativeRecord053* t)
	{
		DestroyNativeRecord((NativeRecord086*)t);
	}

	internal static unsafe void FinalizeDimensionStyle(DimensionStylePropertyImpl* t)
	{
		DestroyEntityStyle((EntityStyleObject*)t);
	}

	/// <summary>
	/// Ignores all arguments and always reports E_NOTIMPL.
	/// </summary>
	internal static unsafe int SetObjectKeyNotSupported(
		CTelrarexOrthogonalGridPlan* t,
		AcDbObjectId* objId,
		AcDbObjectId* ownerId,
		char* keyName)
	{
		return E_NOTIMPL;
	}

	/// <summary>
	/// Supplies the per-axis strings and cookies for the insertion-point property. The label BSTR
	/// and the value 2 are passed unchanged to GetCAStringsXYZ, which fills both out structures.
	/// </summary>
	internal static unsafe int GetInsertionPointStrings(
		CTelrarexOrthogonalGridPlan* t,
		int dispID,
		tagOPMLPOLESTR* pCaStringsOut,
		tagOPMDWORD* pCaCookiesOut)
	{
		// Both out pointers are checked before the dispatch ID, so a null pointer gives E_POINTER
		// even for an unsupported ID.
		if (pCaStringsOut != null && pCaCookiesOut != null)
		{
			// Only ID 11, the insertion point, has per-axis strings. Every other ID returns
			// E_NOTIMPL.
			if (dispID != 11)
			{
				return E_NOTIMPL;
			}
			IntPtr intPtr = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanInsertionPoint);
			return GetCAStringsXYZ((char*)intPtr.ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
		}
		return E_POINTER;
	}

	/// <summary>
	/// Same pattern as the node-mark name lookup, with grid IDs 11–18 added. Here overall scale is
	/// ID 90, not 99. Example: dispId 14 yields S_GridShowMarkersH.
	/// </summary>
	internal static unsafe int GetOrthogonalGridPlanPropertyName(
		CTelrarexOrthogonalGridPlan* t,
		int dispId,
		char** propName)
	{
		IntPtr intPtr;
		if (dispId != 1025)
		{
			switch (dispId)
			{
			case 5:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityStyle);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 10:
				intPtr = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanEntityName);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 11:
				intPtr = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanInsertionPoint);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 12:
				intPtr = Marshal.StringToBSTR(Resources.S_GridShowMarkersV);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 13:
				intPtr = Marshal.StringToBSTR(Resources.S_GridShowDimensionsV);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 14:
				intPtr = Marshal.StringToBSTR(Resources.S_GridShowMarkersH);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 15:
				intPtr = Marshal.StringToBSTR(Resources.S_GridShowDimensionsH);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 16:
				intPtr = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanTextHeight);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 17:
				intPtr = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanTextStyle);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 18:
				intPtr = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanDimensionStyle);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 90:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityOverallScale);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1281:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityLayer);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1282:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityLinetype);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1283:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityLinetypeScale);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1299:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityPlotStyleName);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1300:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityLineweight);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1301:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityHyperlinks);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1302:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityTrueColor);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			case 1399:
				intPtr = Marshal.StringToBSTR(Resources.S_EntityMaterial);
				*propName = (char*)intPtr.ToPointer();
				return 0;
			}
		}
		else
		{
			intPtr = Marshal.StringToBSTR(Resources.OrthogonalGridPlan);
			*propName = (char*)intPtr.ToPointer();
			return 0;
		}
		// Reached only for IDs that matched no case, after the pointer is reinterpreted as the
		// grid base property type.
		return GetBaseGridPlanPropertyName((GridPlanPropertyBase*)t, dispId, propName);
	}

	internal static unsafe int GetGridPlanCategoryName(
		CTelrarexOrthogonalGridPlan* t,
		int propcat,
		uint lcid,
		char** pbstrName)
	{
		// Any category other than 1, and its lcid, is left to the base grid helper.
		if (propcat != 1)
		{
			return GetBaseGridPlanCategoryName((GridPlanPropertyBase*)t, propcat, lcid, pbstrName);
		}
		IntPtr intPtr = Marshal.StringToBSTR(Resources.TelrarexCategoryName);
		*pbstrName = (char*)intPtr.ToPointer();
		return 0;
	}

	/// <summary>
	/// Places IDs 5, 10–18 and 90 in category 1. The common entity IDs fall through to the base
	/// helper, just as in the node-mark version.
	/// </summary>
	internal static unsafe int GetGridPlanPropertyCategory(
		CTelrarexOrthogonalGridPlan* t,
		int dispid,
		int* ppropcat)
	{
		switch (dispid)
		{
		case 5:
			*ppropcat = 1;
			return 0;
		case 10:
			*ppropcat = 1;
			return 0;
		case 11:
			*ppropcat = 1;
			return 0;
		case 12:
			*ppropcat = 1;
			return 0;
		case 13:
			*ppropcat = 1;
			return 0;
		case 14:
			*ppropcat = 1;
			return 0;
		case 15:
			*ppropcat = 1;
			return 0;
		case 16:
			*ppropcat = 1;
			return 0;
		case 17:
			*ppropcat = 1;
			return 0;
		case 18:
			*ppropcat = 1;
			return 0;
		case 90:
			*ppropcat = 1;
			return 0;
		}
		return GetBaseGridPlanPropertyCategory((GridPlanPropertyBase*)t, dispid, ppropcat);
	}

	/// <summary>
	/// Forwards to the resource destroy routine through a pointer cast, so the holder must begin
	/// with a resource record.
	/// </summary>
	internal static unsafe void FinalizeResource(ResourceHolder* t)
	{
		DestroyResourceRecord((ResourceRecord*)t);
	}

	internal static unsafe QueryCookie* AddRefComWrapper(QueryCookie* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	internal static unsafe CheckpointCursorCell* AddRefCheckpointCursorCell(CheckpointCursorCell* t)
	{
		AddRefUnknown((IUnknown*)t);
		return t;
	}

	/// <summary>
	/// Reinterprets the COM object as the grid plan type before destroying it.
	/// </summary>
	internal static unsafe void DisposeOrthogonalGridPlan(GridPlanComObject* t)
	{
		DestroyOrthogonalGridPlan((CTelrarexOrthogonalGridPlan*)t);
	}

	/// <summary>
	/// Creates the table with argument 0 and overwrites the static field, so a second call replaces
	/// the earlier table without releasing it here.
	/// </summary>
	internal static unsafe void InitializeHandleTable()
	{
		handleTable = CreateHandleTable(0L);
	}
}
