/*
 * Static hooks behind four COM objects: a view label, a weld assembly, a weld joint and a weld
 * leg. The AddRef helpers take an extra reference through IUnknown and hand back the same pointer.
 * The dispose helpers cast the pointer and forward it to that type's destroy or release routine.
 * For the assembly and joint, the name and category hooks answer a fixed set of dispIDs with
 * localized resource strings returned as BSTRs, and pass every other ID to a shared base routine.
 * The variant and string-list hooks of the assembly, joint and leg only check their arguments and
 * report E_NOTIMPL, E_POINTER or E_INVALIDARG.
 */
using System;
using System.Runtime.InteropServices;
using ATL;

internal partial class Module1
{
    /// <summary>
    /// Sets *pShow to 1 before delegating, so the label property is shown unless GetBaseLabelPropertyShown overwrites the
    /// flag for this dispID.
    /// </summary>
    internal static unsafe int ForceViewLabelShow(CTelrarexViewLabel* t, int dispID, int* pShow)
    {
        *pShow = 1;
        // The cast only reinterprets the pointer and copies nothing. Whatever code the base call
        // returns is passed back unchanged.
        return GetBaseLabelPropertyShown((LabelCore*)t, dispID, pShow);
    }

    internal static unsafe ATL.WindowRecord* AddRefViewLabelComObject(ATL.WindowRecord* t)
    {
        // The caller receives the same pointer plus one added reference, and must release that
        // reference later to keep the count balanced.
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe ATL.CacheGenerationCell* AddRefWeldAssemblyComObject(ATL.CacheGenerationCell* t)
    {
        // Same pattern as the view-label AddRef: one added reference, pointer returned as is.
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe void DisposeViewLabelWrapper(ATL.ViewLabelWrapper* t)
    {
        // The wrapper pointer is reinterpreted as the label object and destroyed. Nothing else is
        // cleaned up here.
        DestroyViewLabel((CTelrarexViewLabel*)t);
    }

    internal static unsafe void InitializeViewLabelFactory()
    {
        // Stores the result of qcf(0L) in kny and overwrites any earlier value on each call.
        kny = qcf(0L);
    }

    internal static unsafe void DisposeWeldAssemblyDispatch(WeldAssemblyDispatch* t)
    {
        // Reinterprets the dispatch pointer as WeldAssemblyCore and destroys it. Any later use of
        // t is invalid.
        DestroyWeldAssemblyCore((WeldAssemblyCore*)t);
    }

    internal static unsafe int RegisterWeldAssemblyClass(int bRegister)
    {
        // The class identifier 115 and bRegister go to RegisterAtlModule unchanged, with null as
        // the last argument. Its return code is the result.
        return RegisterAtlModule(atlModule, 115u, bRegister, null);
    }

    internal static unsafe int QueryWeldAssemblyReserved(CTelrarexWeldAssembly* t)
    {
        // Ignores t and always reports 0.
        return 0;
    }

    internal static unsafe void ResetWeldAssemblyState(CTelrarexWeldAssembly* t)
    {
    }

    internal static unsafe HINSTANCE__* GetWeldAssemblyModuleHandle(CTelrarexWeldAssembly* t)
    {
        // Every assembly instance gets the same module handle from _hdllInstance, whatever t
        // points to.
        return _hdllInstance;
    }

    internal static unsafe void DisposeWeldAssemblyHandle(NativeRecord064* t)
    {
        // Only converts the pointer type and releases through ReleaseNativeRecord097.
        ReleaseNativeRecord097((NativeRecord097*)t);
    }

    internal static unsafe int TryGetWeldAssemblyObjectLink(CTelrarexWeldAssembly* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        // No object link is produced for any input, and the out pointers are never written.
        return E_NOTIMPL;
    }

    internal static unsafe int GetWeldAssemblyVariant(CTelrarexWeldAssembly* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
    {
        // A null output pointer is checked before the cookie, so a null pVarOut yields E_POINTER
        // even for a cookie of 5.
        if (pVarOut == null)
        {
            return E_POINTER;
        }
        int result;
        // Cookies 0 to 2 count as known but unsupported and give E_NOTIMPL. Any other value, for
        // example 3, gives E_INVALIDARG. pVarOut is never written.
        if (dwCookie < 3)
        {
            result = E_NOTIMPL;
        }
        else
        {
            result = E_INVALIDARG;
        }
        return result;
    }

    internal static unsafe int SetWeldAssemblyVariant(CTelrarexWeldAssembly* t, int dispID, uint dwCookie, tagVARIANT VarIn)
    {
        int result;
        // VarIn is passed by value, so there is no pointer to check. The cookie rule is the same
        // as in the getter: 2 gives E_NOTIMPL, 3 gives E_INVALIDARG.
        if (dwCookie < 3)
        {
            result = E_NOTIMPL;
        }
        else
        {
            result = E_INVALIDARG;
        }
        return result;
    }

    internal static unsafe int GetWeldAssemblyCaStrings(CTelrarexWeldAssembly* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        // Both arrays must be non-null to reach E_NOTIMPL. If either one is null the result is
        // E_POINTER, and neither array is filled.
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            return E_NOTIMPL;
        }
        return E_POINTER;
    }

    /// <summary>
    /// Maps the assembly's dispIDs to localized display names. Every ID not listed goes to the
    /// shared base naming through AssemblyPropertyBaseGetDisplayName, which then owns the result and the return code.
    /// </summary>
    internal static unsafe int GetWeldAssemblyPropertyName(CTelrarexWeldAssembly* t, int dispId, char** propName)
    {
        string name;
        // Listed IDs become a resource string. For example, dispId 12 yields the joint-type name
        // and 1281 the layer name.
        switch (dispId)
        {
            case 5:
                name = Telrarex.Properties.Resources.S_EntityStyle;
                break;
            case 10:
                name = Telrarex.Properties.Resources.S_WeldAssemblyEntityName;
                break;
            case 11:
                name = Telrarex.Properties.Resources.S_WeldAssemblyWeldType;
                break;
            case 12:
                name = Telrarex.Properties.Resources.S_WeldAssemblyJointType;
                break;
            case 13:
                name = Telrarex.Properties.Resources.S_WeldAssemblyPreparationType;
                break;
            case 1025:
                name = Telrarex.Properties.Resources.WeldAssembly;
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
                // Returns straight away, so the BSTR conversion below runs only for IDs handled in
                // this switch.
                return AssemblyPropertyBaseGetDisplayName((AssemblyPropertyBase*)t, dispId, propName);
        }
        // StringToBSTR allocates a new BSTR. Once it is stored in *propName, the caller owns it
        // and must free it.
        System.IntPtr value = System.Runtime.InteropServices.Marshal.StringToBSTR(name);
        *propName = (char*)value.ToPointer();
        // S_OK.
        return 0;
    }

    internal static unsafe int GetWeldAssemblyCategoryName(CTelrarexWeldAssembly* t, int propcat, uint lcid, char** pbstrName)
    {
        // Category 1 is the product category. Its name does not depend on lcid, because the
        // resource string is read through the current culture.
        if (propcat == 1)
        {
            System.IntPtr value = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName);
            *pbstrName = (char*)value.ToPointer();
            return 0;
        }
        // Every other category, and the lcid, go to the base routine, which sets pbstrName and the
        // return code.
        return AssemblyPropertyBaseGetCategoryName((AssemblyPropertyBase*)t, propcat, lcid, pbstrName);
    }

    internal static unsafe int GetWeldAssemblyPropertyCategory(CTelrarexWeldAssembly* t, int dispid, int* ppropcat)
    {
        // The five assembly-specific IDs go to category 1. Shared entity IDs such as 1281 are
        // named above but categorized by the base.
        switch (dispid)
        {
            case 5:
            case 10:
            case 11:
            case 12:
            case 13:
                *ppropcat = 1;
                return 0;
            default:
                return AssemblyPropertyBaseMapPropertyToCategory((AssemblyPropertyBase*)t, dispid, ppropcat);
        }
    }

    internal static unsafe ATL.XmlSpan* AddRefWeldAssemblyComHolder(ATL.XmlSpan* t)
    {
        // Added reference and returned pointer, as in the other AddRef helpers.
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe ATL.AccessMaskCell* AddRefWeldAssemblyComRef(ATL.AccessMaskCell* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe void DisposeWeldAssemblyAtlWrapper(ATL.WeldAssemblyAtlWrapper* t)
    {
        // Reinterprets the ATL wrapper as the assembly object and destroys it.
        DestroyWeldAssembly((CTelrarexWeldAssembly*)t);
    }

    internal static unsafe void InitializeWeldAssemblyFactory()
    {
        // Overwrites kwq with the result of qdc(0L) on each call.
        kwq = qdc(0L);
    }

    internal static unsafe int RegisterWeldJointClass(int bRegister)
    {
        // Same registration path as the assembly, but with identifier 109.
        return RegisterAtlModule(atlModule, 109u, bRegister, null);
    }

    internal static unsafe int QueryWeldJointReserved(CTelrarexWeldJoint* t)
    {
        // Always 0, with t ignored.
        return 0;
    }

    internal static unsafe void ResetWeldJointState(CTelrarexWeldJoint* t)
    {
    }

    internal static unsafe HINSTANCE__* GetWeldJointModuleHandle(CTelrarexWeldJoint* t)
    {
        // Shares the single module handle with the other classes.
        return _hdllInstance;
    }

    internal static unsafe void DisposeWeldJointDispatch(NativeRecord065* t)
    {
        // Only a pointer cast followed by release through ReleaseNativeRecord098.
        ReleaseNativeRecord098((NativeRecord098*)t);
    }

    internal static unsafe int TryGetWeldJointObjectLink(CTelrarexWeldJoint* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        // Always E_NOTIMPL. No object IDs are written.
        return E_NOTIMPL;
    }

    internal static unsafe int GetWeldJointVariant(CTelrarexWeldJoint* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
    {
        // Same null check as the assembly getter: E_POINTER comes before any cookie check.
        if (pVarOut == null)
        {
            return E_POINTER;
        }
        int result;
        // Cookie 0, 1 or 2 gives E_NOTIMPL, and anything from 3 up gives E_INVALIDARG.
        if (dwCookie < 3)
        {
            result = E_NOTIMPL;
        }
        else
        {
            result = E_INVALIDARG;
        }
        return result;
    }

    internal static unsafe int SetWeldJointVariant(CTelrarexWeldJoint* t, int dispID, uint dwCookie, tagVARIANT VarIn)
    {
        int result;
        // There is no null check because the variant arrives by value.
        if (dwCookie < 3)
        {
            result = E_NOTIMPL;
        }
        else
        {
            result = E_INVALIDARG;
        }
        return result;
    }

    internal static unsafe int GetWeldJointCaStrings(CTelrarexWeldJoint* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        // E_POINTER if either output array is missing, otherwise E_NOTIMPL. Nothing is filled
        // either way.
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            return E_NOTIMPL;
        }
        return E_POINTER;
    }

    /// <summary>
    /// Joint counterpart of the assembly naming. ID 10 is shared but gets the joint's own
    /// entity-name string. Unlisted IDs go to the base through JointPropertyBaseGetDisplayName.
    /// </summary>
    internal static unsafe int GetWeldJointPropertyName(CTelrarexWeldJoint* t, int dispId, char** propName)
    {
        string name;
        switch (dispId)
        {
            case 5:
                name = Telrarex.Properties.Resources.S_EntityStyle;
                break;
            case 10:
                name = Telrarex.Properties.Resources.S_WeldJointEntityName;
                break;
            case 20:
                name = Telrarex.Properties.Resources.S_WeldJointJointType;
                break;
            case 21:
                name = Telrarex.Properties.Resources.S_WeldJointSmallStripeHeight;
                break;
            case 22:
                name = Telrarex.Properties.Resources.S_WeldJointLargeStripeHalfHeight;
                break;
            case 23:
                name = Telrarex.Properties.Resources.S_WeldJointStripeStep;
                break;
            case 24:
                name = Telrarex.Properties.Resources.S_WeldJointLargeCrossHalfHeight;
                break;
            case 25:
                name = Telrarex.Properties.Resources.S_WeldJointLargeCrossStep;
                break;
            case 26:
                name = Telrarex.Properties.Resources.S_WeldJointSmallCrossHeight;
                break;
            case 27:
                name = Telrarex.Properties.Resources.S_WeldJointSmallCrossStep;
                break;
            case 29:
                name = Telrarex.Properties.Resources.S_WeldJointSpaceLength;
                break;
            case 30:
                name = Telrarex.Properties.Resources.S_WeldJointSeriesInterval;
                break;
            // The three series-length IDs share one display string, so the inspector shows three
            // properties with the same label.
            case 40:
            case 41:
            case 42:
                name = Telrarex.Properties.Resources.S_WeldJointSeriesLength;
                break;
            case 99:
                name = Telrarex.Properties.Resources.S_EntityOverallScale;
                break;
            case 1025:
                name = Telrarex.Properties.Resources.WeldJoint;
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
                // Unlisted joint IDs leave this method here, so the base routine alone sets
                // propName and the return code.
                return JointPropertyBaseGetDisplayName((JointPropertyBase*)t, dispId, propName);
        }
        // Allocates a fresh BSTR on each call, and ownership passes to the caller through
        // propName.
        System.IntPtr value = System.Runtime.InteropServices.Marshal.StringToBSTR(name);
        *propName = (char*)value.ToPointer();
        return 0;
    }

    internal static unsafe int GetWeldJointCategoryName(CTelrarexWeldJoint* t, int propcat, uint lcid, char** pbstrName)
    {
        // Only category 1 is answered here; all others are left to JointPropertyBaseGetCategoryName.
        if (propcat == 1)
        {
            System.IntPtr value = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName);
            *pbstrName = (char*)value.ToPointer();
            return 0;
        }
        return JointPropertyBaseGetCategoryName((JointPropertyBase*)t, propcat, lcid, pbstrName);
    }

    internal static unsafe int GetWeldJointPropertyCategory(CTelrarexWeldJoint* t, int dispid, int* ppropcat)
    {
        // Each joint-specific ID named above, from 5 through 99, is put in category 1. The shared
        // entity IDs from 1025 upward are not in this list and fall to the base mapping.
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
            case 29:
            case 30:
            case 40:
            case 41:
            case 42:
            case 99:
                *ppropcat = 1;
                return 0;
            default:
                // For example, dispid 1300 (lineweight) reaches this call, and the base decides
                // its category and result.
                return JointPropertyBaseMapPropertyToCategory((JointPropertyBase*)t, dispid, ppropcat);
        }
    }

    internal static unsafe ATL.YieldToken* AddRefWeldJointComObject(ATL.YieldToken* t)
    {
        // One added reference, same pointer back.
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe ATL.CommandSerialCell* AddRefWeldJointComRef(ATL.CommandSerialCell* t)
    {
        // One added reference, same pointer back.
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    internal static unsafe void DisposeWeldJointAtlWrapper(ATL.WeldJointAtlWrapper* t)
    {
        // The joint wrapper is reinterpreted as the joint and destroyed.
        DestroyWeldJoint((CTelrarexWeldJoint*)t);
    }

    internal static unsafe void InitializeWeldJointFactory()
    {
        // Overwrites leo with the result of qdu(0L).
        leo = qdu(0L);
    }

    internal static unsafe int RegisterWeldLegClass(int bRegister)
    {
        // Leg registration passes identifier 113 and bRegister through unchanged.
        return RegisterAtlModule(atlModule, 113u, bRegister, null);
    }

    internal static unsafe int QueryWeldLegReserved(CTelrarexWeldLeg* t)
    {
        // Always 0 for the leg as well.
        return 0;
    }

    internal static unsafe void ResetWeldLegState(CTelrarexWeldLeg* t)
    {
    }

    internal static unsafe HINSTANCE__* GetWeldLegModuleHandle(CTelrarexWeldLeg* t)
    {
        // Returns the same module handle that the assembly and joint return.
        return _hdllInstance;
    }

    internal static unsafe void DisposeWeldLegDispatch(NativeRecord066* t)
    {
        // Casts the pointer and releases through ReleaseNativeRecord099.
        ReleaseNativeRecord099((NativeRecord099*)t);
    }

    internal static unsafe int TryGetWeldLegObjectLink(CTelrarexWeldLeg* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        // No link is produced, so a caller must handle E_NOTIMPL.
        return E_NOTIMPL;
    }

    internal static unsafe int GetWeldLegVariant(CTelrarexWeldLeg* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
    {
        // The output pointer is checked first, so null gives E_POINTER for any cookie.
        if (pVarOut == null)
        {
            return E_POINTER;
        }
        int result;
        // Cookie 1 gives E_NOTIMPL and cookie 7 gives E_INVALIDARG. pVarOut stays untouched in
        // both cases.
        if (dwCookie < 3)
        {
            result = E_NOTIMPL;
        }
        else
        {
            result = E_INVALIDARG;
        }
        return result;
    }

    internal static unsafe int SetWeldLegVariant(CTelrarexWeldLeg* t, int dispID, uint dwCookie, tagVARIANT VarIn)
    {
        // Same cookie split as the getter. Nothing is stored.
        int result;
        if (dwCookie < 3)
        {
            result = E_NOTIMPL;
        }
        else
        {
            result = E_INVALIDARG;
        }
        return result;
    }

    internal static unsafe int GetWeldLegCaStrings(CTelrarexWeldLeg* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        // Needs both arrays to be non-null. Even then it reports E_NOTIMPL and fills neither.
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            return E_NOTIMPL;
        }
        return E_POINTER;
    }
}
