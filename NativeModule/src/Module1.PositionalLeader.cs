/*
 * Supplies the positional leader's entity callbacks, registered with entry id 124, and laid out
 * the same way as the polar grid plan's. Unhandled lookups fall back to the GetExtension...
 * functions through an ExtensionDispatch view instead of DispatchBase. The file opens with small
 * helpers. Two add a COM reference and return the same pointer. One passes a box to
 * DestroyPolarGridPlan. InitConnectionMap5 stores a map built by CreateConnectionMap3 in
 * connectionMap5. Its property-name switch covers the shared entity ids plus leader-specific ids
 * for text, contents and arrowheads.
 */
using System;
using System.Runtime.InteropServices;

using Telrarex.Properties;

internal unsafe partial class Module1
{
  /// <summary>
  /// Adds a reference and hands back the same pointer.
  /// </summary>
  internal static ATL.RequestTicket *AddRefComUnknownPointer(ATL.RequestTicket *t)
  {
    // The pointer is treated as an IUnknown to add the reference, and the caller then holds one
    // more reference that must be released.
    AddRefUnknown((IUnknown*)t);
    return t;
  }

  /// <summary>
  /// Adds a reference and returns the pointer unchanged, like AddRefComUnknownPointer.
  /// </summary>
  internal static ATL.ProgressCounterCell *AddRefComUnknownHandle(ATL.ProgressCounterCell *t)
  {
    // The ProgressCounterCell is treated as an IUnknown, the same way as in
    // AddRefComUnknownPointer.
    AddRefUnknown((IUnknown*)t);
    return t;
  }

  internal static void ReleaseComUnknownBox(ATL.ComUnknownBox *t)
  {
    // The box is reinterpreted as a CTelrarexPolarGridPlan before being passed to
    // DestroyPolarGridPlan.
    DestroyPolarGridPlan((CTelrarexPolarGridPlan*)t);
  }

  internal static void InitConnectionMap5()
  {
    // Each call replaces connectionMap5 with a new map created from a null argument.
    connectionMap5 = CreateConnectionMap3(null);
  }

  internal static int RegisterPositionalLeader(int bRegister)
  {
    // 124 identifies this class's entry; the polar grid plan uses 133.
    return RegisterAtlModule(atlModule, 124, bRegister, null);
  }

  internal static int AddRefPositionalLeader(CTelrarexPositionalLeader *t)
  {
    // Reports 0 and changes no state; ReleasePositionalLeader likewise does nothing.
    return 0;
  }

  internal static void ReleasePositionalLeader(CTelrarexPositionalLeader *t)
  {
  }

  internal static HINSTANCE__ *GetPositionalLeaderInstance(CTelrarexPositionalLeader *t)
  {
    // Every leader returns the same module-wide instance handle.
    return _hdllInstance;
  }

  internal static void ReleaseExtensionHandle(NativeRecord055 *t)
  {
    // This is the extension-record counterpart of ReleaseHandleWrapper, viewing the record as
    // NativeRecord088 before freeing it.
    FreeExtensionHandleBase((NativeRecord088*)t);
  }

  internal static int MapPositionalLeaderKey(CTelrarexPositionalLeader *t, AcDbObjectId *objId, AcDbObjectId *ownerId, char *keyName)
  {
    // No key mapping exists for leaders either, so E_NOTIMPL is always returned.
    return E_NOTIMPL;
  }

  internal static int GetPositionalLeaderCaStrings(CTelrarexPositionalLeader *t, int dispID, tagOPMLPOLESTR *pCaStringsOut, tagOPMDWORD *pCaCookiesOut)
  {
    // Null outputs give E_POINTER whatever dispID is.
    if (pCaStringsOut != null && pCaCookiesOut != null)
    {
      // Only id 62, the contents position, has predefined strings; for example, 63 returns
      // E_NOTIMPL.
      if (dispID != 62)
      {
        return E_NOTIMPL;
      }
      // The label reuses property 62's name resource and is passed with 2 to GetCAStringsXYZ.
      IntPtr ptrBstr = Marshal.StringToBSTR(Resources.S_PositionalLeaderContentsPosition);
      return GetCAStringsXYZ((char*)ptrBstr.ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
    }

    return E_POINTER;
  }

  internal static int GetPositionalLeaderPropertyName(CTelrarexPositionalLeader *t, int dispId, char **propName)
  {
    // Negative ids become large unsigned values, match no case, and reach the default branch.
    switch ((uint)dispId)
    {

      // 1025 maps to the leader's own display name resource.
      case 1025:
        IntPtr bstr_gldi = Marshal.StringToBSTR(Resources.PositionalLeader);
        *propName = (char*) bstr_gldi.ToPointer();
        break;

      // Ids 1281–1302 and 1399 use the same generic S_Entity labels as the polar grid plan.
      case 1281: // leader layer
        IntPtr bstr_layr = Marshal.StringToBSTR(Resources.S_EntityLayer);
        *propName = (char*) bstr_layr.ToPointer();
        break;
      case 1282: // leader linetype
        IntPtr bstr_ltyp = Marshal.StringToBSTR(Resources.S_EntityLinetype);
        *propName = (char*) bstr_ltyp.ToPointer();
        break;
      case 1283: // leader ltscale
        IntPtr bstr_lscl = Marshal.StringToBSTR(Resources.S_EntityLinetypeScale);
        *propName = (char*) bstr_lscl.ToPointer();
        break;

      case 1299: // leader PlotStyleName
        IntPtr bstr_psnm = Marshal.StringToBSTR(Resources.S_EntityPlotStyleName);
        *propName = (char*) bstr_psnm.ToPointer();
        break;
      case 1300: // leader lineweight
        IntPtr bstr_line = Marshal.StringToBSTR(Resources.S_EntityLineweight);
        *propName = (char*) bstr_line.ToPointer();
        break;
      case 1301: // leader hyperlink
        IntPtr bstr_hypr = Marshal.StringToBSTR(Resources.S_EntityHyperlinks);
        *propName = (char*) bstr_hypr.ToPointer();
        break;
      case 1302: // leader TrueColor
        IntPtr bstr_trco = Marshal.StringToBSTR(Resources.S_EntityTrueColor);
        *propName = (char*) bstr_trco.ToPointer();
        break;
      case 1399: // leader Material
        IntPtr bstr_mtrl = Marshal.StringToBSTR(Resources.S_EntityMaterial);
        *propName = (char*) bstr_mtrl.ToPointer();
        break;


      case 5: // leader EntityStyle
        IntPtr bstr_Styl = Marshal.StringToBSTR(Resources.S_EntityStyle);
        *propName = (char*)bstr_Styl.ToPointer();
        break;


      // The entity name comes from a leader-specific resource rather than the shared S_Entity set.
      case 10: // EntityName
        IntPtr bstr_Name = Marshal.StringToBSTR(Resources.S_PositionalLeaderEntityName);
        *propName = (char*) bstr_Name.ToPointer();
        break;
      // The same OverallScale label sits at 99 here but at 90 for the polar grid plan, so these
      // ids are per entity.
      case 99: // OverallScale
        IntPtr bstr_OSca = Marshal.StringToBSTR(Resources.S_EntityOverallScale);
        *propName = (char*) bstr_OSca.ToPointer();
        break;
      case 11: // MainText
        IntPtr bstr_Mtxt = Marshal.StringToBSTR(Resources.S_PositionalLeaderMainText);
        *propName = (char*)bstr_Mtxt.ToPointer();
        break;
      case 12: // SecondaryText
        IntPtr bstr_Stxt = Marshal.StringToBSTR(Resources.S_PositionalLeaderSecondaryText);
        *propName = (char*) bstr_Stxt.ToPointer();
        break;
      // Text settings use 50–53, contents use 62–63 and arrowheads use 75–76; ids in the gaps,
      // such as 54, fall to the default.
      case 51: // TextAlignment
        IntPtr bstr_TxAl = Marshal.StringToBSTR(Resources.S_PositionalLeaderTextAlignment);
        *propName = (char*)bstr_TxAl.ToPointer();
        break;
      case 52: // TextHeight
        IntPtr bstr_TxHt = Marshal.StringToBSTR(Resources.S_PositionalLeaderTextHeight);
        *propName = (char*)bstr_TxHt.ToPointer();
        break;
      case 53: // MaskBackground
        IntPtr bstr_TxBk = Marshal.StringToBSTR(Resources.S_PositionalLeaderMaskBackground);
        *propName = (char*) bstr_TxBk.ToPointer();
        break;
      case 62: // ContentsPosition
        IntPtr bstr_CoPs = Marshal.StringToBSTR(Resources.S_PositionalLeaderContentsPosition);
        *propName = (char*) bstr_CoPs.ToPointer();
        break;
      case 63: // ContentsRotation
        IntPtr bstr_Rcbr = Marshal.StringToBSTR(Resources.S_PositionalLeaderContentsRotation);
        *propName = (char*) bstr_Rcbr.ToPointer();
        break;
      case 50: // TextStyle
        IntPtr bstr_Sty = Marshal.StringToBSTR(Resources.S_PositionalLeaderTextStyle);
        *propName = (char*) bstr_Sty.ToPointer();
        break;
      case 75: // ArrowheadType
        IntPtr bstr_Ahty = Marshal.StringToBSTR(Resources.S_PositionalLeaderArrowHeadType);
        *propName = (char*) bstr_Ahty.ToPointer();
        break;
      case 76: // ArrowheadSize
        IntPtr bstr_Ahsi = Marshal.StringToBSTR(Resources.S_PositionalLeaderArrowHeadSize);
        *propName = (char*) bstr_Ahsi.ToPointer();
        break;

      default:
        // Unlike the polar grid plan, the fallback goes through ExtensionDispatch and
        // GetExtensionPropertyName, and its result is returned unchanged.
        return GetExtensionPropertyName((ExtensionDispatch*)t, dispId, propName);
    }

    // Each handled case leaves a newly allocated BSTR in *propName and reports 0.
    return 0;
  }

  internal static int GetPositionalLeaderCategoryName(CTelrarexPositionalLeader *t, int propcat, uint lcid, char **pbstrName)
  {
    // Category 1 shares the TelrarexCategoryName resource with the polar grid plan, and any other
    // value is resolved by GetExtensionCategoryName.
    if (propcat != 1)
    {
      return GetExtensionCategoryName((ExtensionDispatch*)t, propcat, lcid, pbstrName);
    }
    else
    {
      // The caller takes ownership of this BSTR through *pbstrName, and lcid does not affect it.
      IntPtr bstr_acat = Marshal.StringToBSTR(Resources.TelrarexCategoryName);
      *pbstrName = (char*) bstr_acat.ToPointer();
      return 0;
    }
  }
}
