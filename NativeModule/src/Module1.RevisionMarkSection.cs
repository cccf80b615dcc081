/*
 * Supplies the property palette with display names, category names and category assignments for
 * two entity types, plus COM reference counting and module helpers. Each type maps its own
 * dispatch ids to localized resource strings, returns them as newly allocated BSTRs, and hands any
 * other id to a base implementation. Its palette ids go into category 1, whose name is one shared
 * resource string. The section's per-property get, set and advise hooks return only status codes
 * and fill no output.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
  /// <summary>
  /// Picks a resource string by dispatch id and writes it to *propName as a new BSTR, returning 0.
  /// For example, dispId 31 yields S_RevisionMarkTextHeight. Under the usual COM convention for
  /// BSTR out parameters, the caller frees the string.
  /// </summary>
  internal static unsafe int GetRevisionMarkPropertyName(CTelrarexRevisionMark* t, int dispId, char** propName)
  {
    string name;
    switch (dispId)
    {
      case 5:
        name = Telrarex.Properties.Resources.S_EntityStyle;
        break;
      case 10:
        name = Telrarex.Properties.Resources.S_RevisionMarkEntityName;
        break;
      case 20:
        name = Telrarex.Properties.Resources.S_RevisionMarkTextStyle;
        break;
      case 30:
        name = Telrarex.Properties.Resources.S_RevisionMarkMainText;
        break;
      case 31:
        name = Telrarex.Properties.Resources.S_RevisionMarkTextHeight;
        break;
      case 40:
        name = Telrarex.Properties.Resources.S_RevisionMarkCommentText;
        break;
      case 41:
        name = Telrarex.Properties.Resources.S_RevisionMarkTextHeightSmall;
        break;
      case 50:
        name = Telrarex.Properties.Resources.S_RevisionMarkAngularStep;
        break;
      case 51:
        name = Telrarex.Properties.Resources.S_RevisionMarkMaskBackground;
        break;
      case 99:
        name = Telrarex.Properties.Resources.S_EntityOverallScale;
        break;
      case 1025:
        name = Telrarex.Properties.Resources.RevisionMark;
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
      // Ids not listed, including 1025, 1281 to 1283 and the rest of the general entity set, are
      // not assigned category 1 and stay with the category RevisionMarkBaseMapPropertyToCategory gives them.
      default:
        // Any unlisted id goes to the base through a pointer cast of the same object. The base's
        // HRESULT is returned unchanged, and only the base writes *propName in this case.
        return Module1.RevisionMarkBaseGetDisplayName((RevisionMarkBase*) t, dispId, propName);
    }
    // StringToBSTR allocates a fresh BSTR holding a copy of the managed string, so the result does
    // not depend on the resource string's lifetime.
    IntPtr ptr = Marshal.StringToBSTR(name);
    *propName = (char*) ptr.ToPointer();
    return 0;
  }

  /// <summary>
  /// Category 1 always gets the shared category name, and lcid is not used for it. Every other
  /// category id, together with lcid, goes to the base.
  /// </summary>
  internal static unsafe int GetRevisionMarkCategoryName(CTelrarexRevisionMark* t, int propcat, uint lcid, char** pbstrName)
  {
    if (propcat == 1)
    {
      IntPtr @as = Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName);
      *pbstrName = (char*) @as.ToPointer();
      return 0;
    }
    return Module1.RevisionMarkBaseGetCategoryName((RevisionMarkBase*) t, propcat, lcid, pbstrName);
  }

  /// <summary>
  /// Assigns category 1 to the ids listed here, which is the category GetRevisionMarkCategoryName
  /// names. For example, 41 gives category 1, while 1281 has a name above but falls through to the
  /// base for its category.
  /// </summary>
  internal static unsafe int GetRevisionMarkPropertyCategory(CTelrarexRevisionMark* t, int dispid, int* ppropcat)
  {
    switch (dispid)
    {
      case 5:
      case 10:
      case 20:
      case 30:
      case 31:
      case 40:
      case 41:
      case 50:
      case 51:
      case 99:
        *ppropcat = 1;
        return 0;
      default:
        return Module1.RevisionMarkBaseMapPropertyToCategory((RevisionMarkBase*) t, dispid, ppropcat);
    }
  }

  /// <summary>
  /// Adds a reference through the IUnknown view and returns the same pointer, so the caller holds
  /// one more reference it must release.
  /// </summary>
  internal static unsafe ThreadRecord* ReferenceRevisionMark(ThreadRecord* t)
  {
    Module1.AddRefUnknown((IUnknown*) t);
    return t;
  }

  /// <summary>
  /// Same pattern as ReferenceRevisionMark, applied to the category object.
  /// </summary>
  internal static unsafe DeviceHandleCell* ReferenceCategory(DeviceHandleCell* t)
  {
    Module1.AddRefUnknown((IUnknown*) t);
    return t;
  }

  /// <summary>
  /// Reinterprets the wrapper pointer as the revision mark object before destroying it.
  /// </summary>
  internal static unsafe void DisposeRevisionMark(RevisionMarkComWrapper* t)
  {
    Module1.DestroyRevisionMark((CTelrarexRevisionMark*) t);
  }

  internal static unsafe void InitializeHandle()
  {
    Module1.ikt = Module1.pxu(0L);
  }

  internal static unsafe int RegisterClassFactory(int bRegister)
  {
    // Passes bRegister through with the shared module instance and returns that call's HRESULT.
    return Module1.RegisterAtlModule(Module1.atlModule, 130U, bRegister, null);
  }

  /// <summary>
  /// Reports success without doing any work.
  /// </summary>
  internal static unsafe int EnableSection(CTelrarexSection* t)
  {
    return 0;
  }

  internal static unsafe void ResetSection(CTelrarexSection* t)
  {
  }

  /// <summary>
  /// Returns the module-wide DLL instance handle and ignores t.
  /// </summary>
  internal static unsafe HINSTANCE__* GetSectionInstance(CTelrarexSection* t)
  {
    return Module1._hdllInstance;
  }

  internal static unsafe void ReleaseSection(NativeRecord058* t)
  {
    Module1.ReleaseNativeRecord091((NativeRecord091*) t);
  }

  internal static unsafe int GetSectionKeyName(CTelrarexSection* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
  {
    return E_NOTIMPL;
  }

  /// <summary>
  /// The null check comes first, so a missing output pointer gives E_POINTER whatever the cookie
  /// is. Cookies 0 to 2 give E_NOTIMPL, and 3 or more give E_INVALIDARG. For example, cookie 2
  /// gives E_NOTIMPL and cookie 3 gives E_INVALIDARG. *pVarOut is never written.
  /// </summary>
  internal static unsafe int InvokeSectionGet(CTelrarexSection* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
  {
    if (pVarOut == null)
      return E_POINTER;
    return dwCookie < 3U ? E_NOTIMPL : E_INVALIDARG;
  }

  /// <summary>
  /// Uses the same cookie rule as InvokeSectionGet, but has no pointer check because VarIn arrives
  /// by value.
  /// </summary>
  internal static unsafe int InvokeSectionSet(CTelrarexSection* t, int dispID, uint dwCookie, tagVARIANT VarIn)
  {
    return dwCookie < 3U ? E_NOTIMPL : E_INVALIDARG;
  }

  /// <summary>
  /// Both output arrays must be non-null; if either is null the result is E_POINTER. With both
  /// present it returns E_NOTIMPL and fills neither array.
  /// </summary>
  internal static unsafe int AdviseSection(CTelrarexSection* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
  {
    if (pCaStringsOut != null && pCaCookiesOut != null)
      return E_NOTIMPL;
    return E_POINTER;
  }

  /// <summary>
  /// Follows the same pattern as GetRevisionMarkPropertyName with the section's own ids (11–14 and
  /// 22–24). Id 1025 maps to the Section resource.
  /// </summary>
  internal static unsafe int GetSectionPropertyName(CTelrarexSection* t, int dispId, char** propName)
  {
    string name;
    switch (dispId)
    {
      case 5:
        name = Telrarex.Properties.Resources.S_EntityStyle;
        break;
      case 10:
        name = Telrarex.Properties.Resources.S_SectionEntityName;
        break;
      case 11:
        name = Telrarex.Properties.Resources.S_SectionPrefix;
        break;
      case 12:
        name = Telrarex.Properties.Resources.S_SectionNumber;
        break;
      case 13:
        name = Telrarex.Properties.Resources.S_SectionSheetNumber;
        break;
      case 14:
        name = Telrarex.Properties.Resources.S_SectionDirection;
        break;
      case 20:
        name = Telrarex.Properties.Resources.S_SectionTextStyle;
        break;
      case 22:
        name = Telrarex.Properties.Resources.S_SectionTextHeight;
        break;
      case 23:
        name = Telrarex.Properties.Resources.S_SectionTextHeightSmall;
        break;
      case 24:
        name = Telrarex.Properties.Resources.S_SectionMaskBackground;
        break;
      case 99:
        name = Telrarex.Properties.Resources.S_EntityOverallScale;
        break;
      case 1025:
        name = Telrarex.Properties.Resources.Section;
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
        // Unlisted ids go to the DispatchSection base, and its result and output pass through
        // unchanged.
        return Module1.DispatchSectionGetDisplayName((DispatchSection*) t, dispId, propName);
    }
    IntPtr ptr = Marshal.StringToBSTR(name);
    *propName = (char*) ptr.ToPointer();
    return 0;
  }

  /// <summary>
  /// Category 1 gets the shared name, so both entity types show their properties under the same
  /// heading.
  /// </summary>
  internal static unsafe int GetSectionCategoryName(CTelrarexSection* t, int propcat, uint lcid, char** pbstrName)
  {
    if (propcat == 1)
    {
      IntPtr @as = Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName);
      *pbstrName = (char*) @as.ToPointer();
      return 0;
    }
    return Module1.DispatchSectionGetCategoryName((DispatchSection*) t, propcat, lcid, pbstrName);
  }

  /// <summary>
  /// For example, id 14 gets category 1 here. An id such as 21, which has neither a name nor a
  /// category here, is resolved by the base in both lookups.
  /// </summary>
  internal static unsafe int GetSectionPropertyCategory(CTelrarexSection* t, int dispid, int* ppropcat)
  {
    switch (dispid)
    {
      case 5:
      case 10:
      case 11:
      case 12:
      case 13:
      case 14:
      case 20:
      case 22:
      case 23:
      case 24:
      case 99:
        *ppropcat = 1;
        return 0;
      default:
        return Module1.DispatchSectionMapPropertyToCategory((DispatchSection*) t, dispid, ppropcat);
    }
  }
}
