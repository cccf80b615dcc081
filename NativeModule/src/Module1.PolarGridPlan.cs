/*
 * Supplies the polar grid plan's entity callbacks: registration with entry id 133, reference-count
 * and release hooks that do nothing, the shared module instance handle, and the metadata the
 * property inspector asks for. Each metadata lookup switches on a dispatch id. Ids handled here
 * get a BSTR built from a Resources string and return 0. Every other id goes to the matching
 * GetBase... function through a DispatchBase view of the same pointer. Category 1 is this
 * product's own category, and GetPolarGridPlanPropertyCategory places ids 5, 10–16 and 90 in it.
 */
using System;
using System.Runtime.InteropServices;

using Telrarex.Properties;

internal unsafe partial class Module1
{
  internal static int RegisterPolarGridPlan(int bRegister)
  {
    // 133 identifies this class's entry, and bRegister is passed on unchanged, so the caller gets
    // that call's status.
    return RegisterAtlModule(atlModule, 133, bRegister, null);
  }

  internal static int AddRefPolarGridPlan(CTelrarexPolarGridPlan *t)
  {
    // Reports 0 and changes no state, so no lifetime is tracked here.
    return 0;
  }

  /// <summary>
  /// Nothing to release, matching AddRefPolarGridPlan.
  /// </summary>
  internal static void ReleasePolarGridPlan(CTelrarexPolarGridPlan *t)
  {
  }

  internal static HINSTANCE__ *GetPolarGridPlanInstance(CTelrarexPolarGridPlan *t)
  {
    // Every instance returns the same module-wide _hdllInstance.
    return _hdllInstance;
  }

  internal static void ReleaseHandleWrapper(NativeRecord054 *t)
  {
    // The wrapper is viewed as NativeRecord087 so FreeHandleBase can free it.
    FreeHandleBase((NativeRecord087*)t);
  }

  internal static int MapPolarGridPlanKey(CTelrarexPolarGridPlan *t, AcDbObjectId *objId, AcDbObjectId *ownerId, char *keyName)
  {
    // No key mapping exists for this entity, so the caller always receives E_NOTIMPL.
    return E_NOTIMPL;
  }

  internal static int GetPolarGridPlanCaStrings(CTelrarexPolarGridPlan *t, int dispID, tagOPMLPOLESTR *pCaStringsOut, tagOPMDWORD *pCaCookiesOut)
  {
    // Both output arrays are required: if either is null, E_POINTER is returned before dispID is
    // checked.
    if (pCaStringsOut != null && pCaCookiesOut != null)
    {
      // Only id 11, the insertion point, has predefined strings; for example, dispID 12 returns
      // E_NOTIMPL.
      if (dispID != 11)
      {
        return E_NOTIMPL;
      }
      // The label is the same resource used for property 11's name, and it is handed with 2 and
      // both output arrays to GetCAStringsXYZ, whose status is returned.
      IntPtr ptrBstr = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanInsertionPoint);
      return GetCAStringsXYZ((char*)ptrBstr.ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
    }

    return E_POINTER;
  }

  internal static int GetPolarGridPlanPropertyName(CTelrarexPolarGridPlan *t, int dispId, char **propName)
  {
    // Every case label is non-negative, so after the uint cast a negative id can only reach the
    // default branch.
    switch ((uint)dispId)
    {
      // 1025 maps to the entity's own display name resource.
      case 1025:
        IntPtr bstr_plar = Marshal.StringToBSTR(Resources.PolarGridPlan);
        *propName = (char*) bstr_plar.ToPointer();
        break;

      // Ids 1281–1302 and 1399 reuse the generic S_Entity label resources.
      case 1281: // polar plan layer
        IntPtr bstr_layr = Marshal.StringToBSTR(Resources.S_EntityLayer);
        *propName = (char*) bstr_layr.ToPointer();
        break;
      case 1282: // polar plan linetype
        IntPtr bstr_ltyp = Marshal.StringToBSTR(Resources.S_EntityLinetype);
        *propName = (char*) bstr_ltyp.ToPointer();
        break;
      case 1283: // polar plan ltscale
        IntPtr bstr_lscl = Marshal.StringToBSTR(Resources.S_EntityLinetypeScale);
        *propName = (char*) bstr_lscl.ToPointer();
        break;

      case 1299: // polar plan PlotStyleName
        IntPtr bstr_psnm = Marshal.StringToBSTR(Resources.S_EntityPlotStyleName);
        *propName = (char*) bstr_psnm.ToPointer();
        break;
      case 1300: // polar plan lineweight
        IntPtr bstr_line = Marshal.StringToBSTR(Resources.S_EntityLineweight);
        *propName = (char*) bstr_line.ToPointer();
        break;
      case 1301: // polar plan hyperlink
        IntPtr bstr_hypr = Marshal.StringToBSTR(Resources.S_EntityHyperlinks);
        *propName = (char*) bstr_hypr.ToPointer();
        break;
      case 1302: // polar plan TrueColor
        IntPtr bstr_trco = Marshal.StringToBSTR(Resources.S_EntityTrueColor);
        *propName = (char *)bstr_trco.ToPointer();
        break;
      case 1399: // polar plan Material
        IntPtr bstr_mtrl = Marshal.StringToBSTR(Resources.S_EntityMaterial);
        *propName = (char*) bstr_mtrl.ToPointer();
        break;

      case 5: // polar plan EntityStyle
        IntPtr bstr_Styl = Marshal.StringToBSTR(Resources.S_EntityStyle);
        *propName = (char*)bstr_Styl.ToPointer();
        break;

      // Ids 10–16 take their labels from resources named for the orthogonal grid plan.
      case 10: // EntityName
        IntPtr bstr_Name = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanEntityName);
        *propName = (char*) bstr_Name.ToPointer();
        break;
      case 11: // InsertionPoint
        IntPtr bstr_IPnt = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanInsertionPoint);
        *propName = (char*) bstr_IPnt.ToPointer();
        break;
      case 12: // SeparateAxisShowMarkers
        IntPtr bstr_SaxS = Marshal.StringToBSTR(Resources.S_SeparateAxisShowMarkers);
        *propName = (char*) bstr_SaxS.ToPointer();
        break;
      case 13: // ShowDimensions
        IntPtr bstr_Dims = Marshal.StringToBSTR(Resources.S_GridShowDimensions);
        *propName = (char*) bstr_Dims.ToPointer();
        break;
      case 14: // TextHeight
        IntPtr bstr_AAht = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanTextHeight);
        *propName = (char*) bstr_AAht.ToPointer();
        break;
      case 15: // TextStyle
        IntPtr bstr_AAts = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanTextStyle);
        *propName = (char*) bstr_AAts.ToPointer();
        break;
      case 16: // CallOutStyle
        IntPtr bstr_AAdi = Marshal.StringToBSTR(Resources.S_OrthogonalGridPlanDimensionStyle);
        *propName = (char*) bstr_AAdi.ToPointer();
        break;
      case 90: // OverallScale
        IntPtr bstr_OSca = Marshal.StringToBSTR(Resources.S_EntityOverallScale);
        *propName = (char*) bstr_OSca.ToPointer();
        break;
      // The base lookup's result is returned unchanged, including any failure code.
      default:
        return GetBasePropertyName((DispatchBase*)t, dispId, propName);
    }
    // Each handled case leaves a newly allocated BSTR in *propName, which the caller then owns.
    return 0;
  }

  internal static int GetPolarGridPlanCategoryName(CTelrarexPolarGridPlan *t, int propcat, uint lcid, char **pbstrName)
  {
    // Only category 1 is named here, and lcid has no effect on it; any other value, including 0,
    // goes to GetBaseCategoryName.
    if (propcat != 1)
    {
      return GetBaseCategoryName((DispatchBase*)t, propcat, lcid, pbstrName);
    }
    else
    {
      IntPtr bstr_acat = Marshal.StringToBSTR(Resources.TelrarexCategoryName);
      *pbstrName = (char*) bstr_acat.ToPointer();
      return 0;
    }
  }

  internal static int GetPolarGridPlanPropertyCategory(CTelrarexPolarGridPlan *t, int dispid, int *ppropcat)
  {
    // For example, dispid 14 gets category 1, while 1281 keeps whatever GetBasePropertyCategory
    // assigns.
    switch ((uint)dispid)
    {
      case 5: // polar plan EntityStyle
        *ppropcat = 1;
        break;
      case 10:
      case 11:
      case 12:
      case 13:
      case 14:
      case 15:
      case 16:
        *ppropcat = 1;
        break;
      case 90:
        *ppropcat = 1;
        break;
      default:
        return GetBasePropertyCategory((DispatchBase*)t, dispid, ppropcat);
    }
    return 0;
  }
}
