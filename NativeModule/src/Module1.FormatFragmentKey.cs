/*
 * Static entry points for three native COM objects: format, fragment key and hole filling. For the
 * format and fragment-key objects, a property's display name and category are looked up by
 * dispatch id. Ids the switches handle get a resource string returned as a BSTR, and their
 * category is 1, which the category-name methods label with TelrarexCategoryName. Any other id or
 * category is passed to the matching host function with the object pointer cast to the host type.
 * The remaining members add references, destroy objects, register script resources through
 * RegisterAtlModule, or return fixed HRESULTs for the fragment-key value hooks.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Example: dispId 12 yields the S_FormatMultiplicity string and returns 0 (S_OK). dispId 2
    /// matches no case, so FormatHostGetDisplayName's HRESULT is returned as is, and propName is
    /// written only by that call.
    /// </summary>
    internal static unsafe int GetFormatPropertyName(CTelrarexFormat* t, int dispId, char** propName)
    {
        string name;
        switch (dispId)
        {
            case 5:
                name = Telrarex.Properties.Resources.S_EntityStyle;
                break;
            case 10:
                name = Telrarex.Properties.Resources.S_FormatEntityName;
                break;
            case 11:
                name = Telrarex.Properties.Resources.S_FormatDesignation;
                break;
            case 12:
                name = Telrarex.Properties.Resources.S_FormatMultiplicity;
                break;
            case 13:
                name = Telrarex.Properties.Resources.S_FormatOrientation;
                break;
            case 14:
                name = Telrarex.Properties.Resources.S_FormatByShortSide;
                break;
            case 15:
                name = Telrarex.Properties.Resources.S_FormatSurname;
                break;
            case 99:
                name = Telrarex.Properties.Resources.S_EntityOverallScale;
                break;
            case 1025:
                name = Telrarex.Properties.Resources.Format;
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
                // The cast reinterprets t as FormatHost* without conversion, so it relies on that
                // layout being at the start of CTelrarexFormat.
                return FormatHostGetDisplayName((FormatHost*)t, dispId, propName);
        }
        // StringToBSTR allocates a new BSTR on every call; ownership passes to the caller through
        // *propName, who frees it by COM convention.
        IntPtr val = Marshal.StringToBSTR(name);
        *propName = (char*)val.ToPointer();
        return 0;
    }

    /// <summary>
    /// Only category 1 is answered locally; it is the value GetFormatPropertyCategory assigns to
    /// the custom ids. The local branch does not use lcid.
    /// </summary>
    internal static unsafe int GetFormatCategoryName(CTelrarexFormat* t, int propcat, uint lcid, char** pbstrName)
    {
        int obj;
        if (propcat == 1)
        {
            IntPtr val = Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName);
            *pbstrName = (char*)val.ToPointer();
            obj = 0;
        }
        else
        {
            // Every category other than 1 gets the host's name and HRESULT, including categories
            // the host does not recognise.
            obj = FormatHostGetCategoryName((FormatHost*)t, propcat, lcid, pbstrName);
        }
        return obj;
    }

    /// <summary>
    /// This switch must keep the same custom ids as GetFormatPropertyName minus the host ids; every
    /// id mapped here to category 1 is labelled by GetFormatCategoryName with TelrarexCategoryName.
    /// </summary>
    internal static unsafe int GetFormatPropertyCategory(CTelrarexFormat* t, int dispid, int* ppropcat)
    {
        // Example: dispid 13 writes 1 and returns S_OK, while 1281 (layer) has a local name but
        // its category comes from the host.
        switch (dispid)
        {
            case 5:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 99:
                *ppropcat = 1;
                return 0;
            default:
                return FormatHostMapPropertyToCategory((FormatHost*)t, dispid, ppropcat);
        }
    }

    /// <summary>
    /// Adds a reference through the IUnknown view of t and returns the same pointer, so the caller
    /// can assign and add a reference in one expression.
    /// </summary>
    internal static unsafe LockRecord* AddRefLockRecord(LockRecord* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe FrameBudgetCell* AddRefFrameBudgetCell(FrameBudgetCell* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    /// <summary>
    /// Destruction goes through the CTelrarexFormat view of the same pointer; t must not be used
    /// afterwards.
    /// </summary>
    internal static unsafe void ReleaseFormat(FormatComObject* t)
    {
        DestroyFormat((CTelrarexFormat*)t);
    }

    internal static unsafe void InitializeSharedHandle()
    {
        ecm = poh(null);
    }

    internal static unsafe void ReleaseFormatObject(FormatObject* t)
    {
        // Same pattern for the base object: the pointer is reinterpreted as FormatBase* and
        // destroyed.
        DestroyFormatBase((FormatBase*)t);
    }

    /// <summary>
    /// Returns RegisterAtlModule's HRESULT unchanged.
    /// </summary>
    internal static unsafe int SetFragmentKeyRegistration(int bRegister)
    {
        // The resource id passed here selects the registration script for the fragment key;
        // bRegister picks registering or unregistering.
        return RegisterAtlModule(atlModule, 125u, bRegister, null);
    }

    /// <summary>
    /// Reports success (0) unconditionally without reading t.
    /// </summary>
    internal static unsafe int QueryFragmentKey(CTelrarexFragmentKey* t)
    {
        return 0;
    }

    /// <summary>
    /// Nothing to reset; callers may invoke it any number of times.
    /// </summary>
    internal static unsafe void ResetFragmentKey(CTelrarexFragmentKey* t)
    {
    }

    /// <summary>
    /// Fragment key and hole filling both hand back the same module instance handle.
    /// </summary>
    internal static unsafe HINSTANCE__* GetModuleInstance(CTelrarexFragmentKey* t)
    {
        return _hdllInstance;
    }

    /// <summary>
    /// Reinterprets the record as NativeRecord078 before release; no other work is done.
    /// </summary>
    internal static unsafe void ReleaseFragmentKeyObject(NativeRecord045* t)
    {
        ReleaseNativeRecord078((NativeRecord078*)t);
    }

    /// <summary>
    /// Object-id mapping is not supported for fragment keys; the ids and keyName are ignored.
    /// </summary>
    internal static unsafe int MapObjectIdNotImplemented(CTelrarexFragmentKey* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        return E_NOTIMPL;
    }

    /// <summary>
    /// The null check runs first, so a null pVarOut gives E_POINTER whatever the cookie. Otherwise
    /// cookies 0 to 2 give E_NOTIMPL and 3 or more give E_INVALIDARG (dwCookie 5 gives
    /// E_INVALIDARG). pVarOut is never written.
    /// </summary>
    internal static unsafe int ReadFragmentVariant(CTelrarexFragmentKey* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
    {
        int obj;
        if (pVarOut == null)
        {
            obj = E_POINTER;
        }
        else
        {
            if (dwCookie < 3)
            {
                obj = E_NOTIMPL;
            }
            else
            {
                obj = E_INVALIDARG;
            }
        }
        return obj;
    }

    /// <summary>
    /// VarIn arrives by value, so there is no pointer to check; the cookie split matches
    /// ReadFragmentVariant, and nothing is stored.
    /// </summary>
    internal static unsafe int WriteFragmentVariant(CTelrarexFragmentKey* t, int dispID, uint dwCookie, tagVARIANT VarIn)
    {
        int obj;
        if (dwCookie < 3)
        {
            obj = E_NOTIMPL;
        }
        else
        {
            obj = E_INVALIDARG;
        }
        return obj;
    }

    internal static unsafe int GetFragmentStrings(CTelrarexFragmentKey* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        int obj;
        // Both output pointers must be non-null, otherwise E_POINTER. Even when both are supplied,
        // the result is E_NOTIMPL and neither array is filled.
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            obj = E_NOTIMPL;
        }
        else
        {
            obj = E_POINTER;
        }
        return obj;
    }

    /// <summary>
    /// Same lookup as GetFormatPropertyName, but ids 10, 11, 20, 50, 52 and 53 name fragment-mark
    /// properties, and 1025 gives FragmentMark rather than Format. Unlisted ids go to
    /// FragmentHostGetDisplayName.
    /// </summary>
    internal static unsafe int GetFragmentPropertyName(CTelrarexFragmentKey* t, int dispId, char** propName)
    {
        string name;
        switch (dispId)
        {
            case 5:
                name = Telrarex.Properties.Resources.S_EntityStyle;
                break;
            case 10:
                name = Telrarex.Properties.Resources.S_FragmentMarkEntityName;
                break;
            case 11:
                name = Telrarex.Properties.Resources.S_FragmentMarkFragmentName;
                break;
            case 20:
                name = Telrarex.Properties.Resources.S_FragmentMarkUseLeader_Smart;
                break;
            case 50:
                name = Telrarex.Properties.Resources.S_FragmentMarkTextStyle;
                break;
            case 52:
                name = Telrarex.Properties.Resources.S_FragmentMarkTextHeight;
                break;
            case 53:
                name = Telrarex.Properties.Resources.S_FragmentMarkMaskBackground;
                break;
            case 99:
                name = Telrarex.Properties.Resources.S_EntityOverallScale;
                break;
            case 1025:
                name = Telrarex.Properties.Resources.FragmentMark;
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
                return FragmentHostGetDisplayName((FragmentHost*)t, dispId, propName);
        }
        // The allocated BSTR belongs to the caller once stored in *propName.
        IntPtr val = Marshal.StringToBSTR(name);
        *propName = (char*)val.ToPointer();
        return 0;
    }

    internal static unsafe int GetFragmentCategoryName(CTelrarexFragmentKey* t, int propcat, uint lcid, char** pbstrName)
    {
        int obj;
        // Category 1 is the one GetFragmentPropertyCategory assigns to its custom ids, so they
        // share the TelrarexCategoryName label with the format properties.
        if (propcat == 1)
        {
            IntPtr val = Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName);
            *pbstrName = (char*)val.ToPointer();
            obj = 0;
        }
        else
        {
            obj = FragmentHostGetCategoryName((FragmentHost*)t, propcat, lcid, pbstrName);
        }
        return obj;
    }

    /// <summary>
    /// The case list must match the custom ids in GetFragmentPropertyName. An id named there but
    /// missing here would fall to the host, which would pick its category.
    /// </summary>
    internal static unsafe int GetFragmentPropertyCategory(CTelrarexFragmentKey* t, int dispid, int* ppropcat)
    {
        switch (dispid)
        {
            case 5:
            case 10:
            case 11:
            case 20:
            case 50:
            case 52:
            case 53:
            case 99:
                *ppropcat = 1;
                return 0;
            default:
                return FragmentHostMapPropertyToCategory((FragmentHost*)t, dispid, ppropcat);
        }
    }

    /// <summary>
    /// Same add-reference-and-return pattern as the other helpers, through the IUnknown view.
    /// </summary>
    internal static unsafe LogSequence* AddRefLogSequence(LogSequence* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe LocaleCodeCell* AddRefLocaleCodeCell(LocaleCodeCell* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    /// <summary>
    /// Destroys through the CTelrarexFragmentKey view; the pointer is invalid afterwards.
    /// </summary>
    internal static unsafe void ReleaseFragmentKeyHandle(FragmentKeyComObject* t)
    {
        DestroyFragmentKey((CTelrarexFragmentKey*)t);
    }

    internal static unsafe void InitializeFragmentHandle()
    {
        ekz = pph(null);
    }

    internal static unsafe int SetHoleFillingRegistration(int bRegister)
    {
        // Same registration path as the fragment key, with the hole-filling script resource id.
        return RegisterAtlModule(atlModule, 105u, bRegister, null);
    }

    /// <summary>
    /// Always reports success (0); the hole-filling object carries no state here to check.
    /// </summary>
    internal static unsafe int QueryHoleFilling(CTelrarexHoleFilling* t)
    {
        return 0;
    }

    internal static unsafe void ResetHoleFilling(CTelrarexHoleFilling* t)
    {
    }

    /// <summary>
    /// Returns the same _hdllInstance as GetModuleInstance.
    /// </summary>
    internal static unsafe HINSTANCE__* GetHoleFillingModule(CTelrarexHoleFilling* t)
    {
        return _hdllInstance;
    }

    /// <summary>
    /// Mirrors ReleaseFragmentKeyObject with the NativeRecord046 to NativeRecord079 pair.
    /// </summary>
    internal static unsafe void ReleaseHoleFilling(NativeRecord046* t)
    {
        ReleaseNativeRecord079((NativeRecord079*)t);
    }
}
