/*
 * Supplies the display names, category assignments and visibility answers that a property
 * inspector asks of the view and view-label objects. It also has small COM helpers for reference
 * counting, release, module registration and fixed-result interface slots. Each name lookup maps a
 * dispatch id to a resource string, allocates it as a BSTR with Marshal.StringToBSTR and writes
 * its address through the caller's out pointer, returning 0. Ids a lookup does not list go to the
 * matching base lookup, whose result is returned as is. The category functions mark exactly the
 * ids of the first name band as category 1, and the category-name functions give category 1 its
 * own name, so the tables must change together.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Resolves a view dispatch id in three bands. Ids below 0x401 go through a switch on dispId -
    /// 10, so case 0 is id 10 and case 0x2d is id 55. Id 0x401 names the object itself. Ids above
    /// 0x401 go through a switch on dispId - 0x501, so case 0x76 is id 1399. The first band covers
    /// ids 10, 20, 30, 40, 50, 55, 60, 70, 80, 90 and 99.
    /// </summary>
    internal static unsafe int GetViewPropertyName(CTelrarexView* t, int dispId, char** propName)
    {
        if (dispId <= 0x401)
        {
            if (dispId != 0x401)
            {
                // Subtracting 10 sends small or negative ids outside the listed cases; for example
                // id 3 becomes -7 and falls to the base lookup.
                switch ((dispId - 10))
                {
                    case 0:
                        {
                            IntPtr ptr2 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityStyle);
                            *((long*) propName) = ptr2.ToInt64();
                            break;
                        }
                    case 10:
                        {
                            IntPtr ptr7 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewEntityName);
                            *((long*) propName) = ptr7.ToInt64();
                            break;
                        }
                    case 20:
                        {
                            IntPtr ptr8 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelText);
                            *((long*) propName) = ptr8.ToInt64();
                            break;
                        }
                    case 30:
                        {
                            IntPtr ptr4 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewNumber);
                            *((long*) propName) = ptr4.ToInt64();
                            break;
                        }
                    case 40:
                        {
                            IntPtr ptr6 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewSheetNumber);
                            *((long*) propName) = ptr6.ToInt64();
                            break;
                        }
                    case 89:
                        {
                            // Case 89 is id 99, the one entry off the multiples of ten;
                            // GetViewPropertyCategory lists the same offset, so this property
                            // stays in category 1.
                            IntPtr ptr3 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityOverallScale);
                            *((long*) propName) = ptr3.ToInt64();
                            break;
                        }
                    case 0x2d:
                        {
                            // 0x2d is 45, so this entry is id 55.
                            IntPtr ptr5 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewDirection);
                            *((long*) propName) = ptr5.ToInt64();
                            break;
                        }
                    case 70:
                        {
                            IntPtr ptr10 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_SectionTextHeightSmall);
                            *((long*) propName) = ptr10.ToInt64();
                            break;
                        }
                    case 80:
                        {
                            IntPtr ptr11 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewMaskBackground);
                            *((long*) propName) = ptr11.ToInt64();
                            break;
                        }
                    case 50:
                        {
                            IntPtr ptr9 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewTextStyle);
                            *((long*) propName) = ptr9.ToInt64();
                            break;
                        }
                    case 60:
                        {
                            IntPtr ptr12 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewTextHeight);
                            *((long*) propName) = ptr12.ToInt64();
                            break;
                        }
                    default:
                        // Unlisted ids in the lower band return the base lookup's HRESULT directly
                        // and skip the final return 0, so whatever the base writes or fails with
                        // reaches the caller unchanged.
                        return GetBaseViewPropertyName((ViewCore*) t, dispId, propName);
                }
            }
            else
            {
                // Id 0x401 yields the object's own type name rather than a property name.
                IntPtr ptr = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.View);
                *((long*) propName) = ptr.ToInt64();
            }
        }
        else
        {
            // Ids between 0x402 and 0x500 give negative cases and, like gaps such as id 1284 (case
            // 3), reach the base lookup.
            switch ((dispId - 0x501))
            {
                case 0:
                    {
                        IntPtr ptr13 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLayer);
                        *((long*) propName) = ptr13.ToInt64();
                        break;
                    }
                case 1:
                    {
                        IntPtr ptr14 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetype);
                        *((long*) propName) = ptr14.ToInt64();
                        break;
                    }
                case 2:
                    {
                        IntPtr ptr15 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetypeScale);
                        *((long*) propName) = ptr15.ToInt64();
                        break;
                    }
                case 0x12:
                    {
                        // 0x12 is id 1299; cases 0x12 to 0x15 cover ids 1299 through 1302 in
                        // order.
                        IntPtr ptr23 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityPlotStyleName);
                        *((long*) propName) = ptr23.ToInt64();
                        break;
                    }
                case 0x13:
                    {
                        IntPtr ptr22 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLineweight);
                        *((long*) propName) = ptr22.ToInt64();
                        break;
                    }
                case 20:
                    {
                        IntPtr ptr20 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityHyperlinks);
                        *((long*) propName) = ptr20.ToInt64();
                        break;
                    }
                case 0x15:
                    {
                        IntPtr ptr19 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityTrueColor);
                        *((long*) propName) = ptr19.ToInt64();
                        break;
                    }
                case 0x76:
                    {
                        // 0x76 makes this id 1399, well past the other entries in this band.
                        IntPtr ptr16 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityMaterial);
                        *((long*) propName) = ptr16.ToInt64();
                        break;
                    }
                default:
                    return GetBaseViewPropertyName((ViewCore*) t, dispId, propName);
            }
        }
        // Reached only after a listed case has written *propName, so a 0 (S_OK) result here always
        // comes with a filled output.
        return 0;
    }

    /// <summary>
    /// Only category 1, the one GetViewPropertyCategory assigns, gets a local name; lcid is not
    /// used here and is passed on only for other categories.
    /// </summary>
    internal static unsafe int GetViewCategoryName(CTelrarexView* t, int propcat, uint lcid, char** pbstrName)
    {
        if (propcat == 1)
        {
            IntPtr ptr = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.TelrarexCategoryName);
            *((long*) pbstrName) = ptr.ToInt64();
            return 0;
        }
        return GetBaseViewCategoryName((ViewCore*) t, propcat, lcid, pbstrName);
    }

    /// <summary>
    /// Returns category 1 for exactly the ids GetViewPropertyName names in its lower band, so those
    /// properties group under the name from GetViewCategoryName. Id 0x401 and the 0x501 band are
    /// categorised by the base.
    /// </summary>
    internal static unsafe int GetViewPropertyCategory(CTelrarexView* t, int dispid, int* ppropcat)
    {
        switch ((dispid - 10))
        {
            case 0:
            case 10:
            case 20:
            case 30:
            case 40:
            // 0x2d keeps id 55 in the list, matching the direction entry in the name table.
            case 0x2d:
            case 50:
            case 60:
            case 70:
            case 80:
            case 89:
                *ppropcat = 1;
                return 0;

            default:
                break;
        }
        return GetBaseViewPropertyCategory((ViewCore*) t, dispid, ppropcat);
    }

    /// <summary>
    /// *pShow is preset to 1 before the base call, so if the base leaves it untouched the property
    /// is reported as shown; the base's HRESULT is returned as is.
    /// </summary>
    internal static unsafe int GetViewPropertyShown(CTelrarexView* t, int dispID, int* pShow)
    {
        *pShow = 1;
        return GetBaseViewPropertyShown((ViewCore*) t, dispID, pShow);
    }

    internal static unsafe ATL.WaitHandle* AddRefWaitHandle(ATL.WaitHandle* t)
    {
        // Adds one reference through the IUnknown view of the same pointer and hands back the
        // input, so a caller can add a reference and keep the pointer in one expression.
        AddRefUnknown((IUnknown*) t);
        return t;
    }

    /// <summary>
    /// This behaves the same as AddRefWaitHandle: it adds one reference and returns the pointer
    /// unchanged.
    /// </summary>
    internal static unsafe ATL.TimelineMarkerCell* AddRefTimelineMarkerCell(ATL.TimelineMarkerCell* t)
    {
        AddRefUnknown((IUnknown*) t);
        return t;
    }

    internal static unsafe void ReleaseComViewWrapper(ATL.ComViewWrapper* t)
    {
        // The wrapper pointer is reinterpreted as a view pointer, so ReleaseView receives the very
        // same address.
        ReleaseView((CTelrarexView*) t);
    }

    internal static unsafe void InitializeKernelHandle()
    {
        // Overwrites the shared static kernelHandle with the result of GetKernelHandle(0L);
        // calling it again replaces the stored handle.
        kernelHandle = GetKernelHandle(0L);
    }

    internal static unsafe int SetRegistrationFlag(int bRegister)
    {
        // Passes the shared atlModule, a fixed flag value and bRegister through unchanged and
        // returns the registration HRESULT as is.
        return RegisterAtlModule(atlModule, 0x84u, bRegister, null);
    }

    internal static unsafe int ReturnSuccessStub(CTelrarexViewLabel* t)
    {
        // Returns 0 for every input, including a null t, without touching the object.
        return 0;
    }

    /// <summary>
    /// Does nothing; t is never read, so any pointer, null included, is accepted.
    /// </summary>
    internal static unsafe void EmptyLabelHandler(CTelrarexViewLabel* t)
    {
    }

    internal static unsafe HINSTANCE__* GetModuleInstance(CTelrarexViewLabel* t)
    {
        // Returns the module-wide _hdllInstance whichever label is asked, so all labels report the
        // same instance.
        return _hdllInstance;
    }

    internal static unsafe void FreeViewHostState(NativeRecord063* t)
    {
        // The host-state pointer is reinterpreted as the record type FreeNativeRecord takes; the
        // same address is freed.
        FreeNativeRecord((NativeRecord096*) t);
    }

    internal static unsafe int RejectObjectIdQuery(CTelrarexViewLabel* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        // Answers E_NOTIMPL without reading or writing any argument; neither id pointer is filled.
        return E_NOTIMPL;
    }

    internal static unsafe int ValidateEventCookie(CTelrarexViewLabel* t, int dispID, uint dwCookie, tagVARIANT* pVarOut)
    {
        // Checks run in a fixed order: a null pVarOut gives E_POINTER even when the cookie is out
        // of range, so cookie 5 with a null pVarOut returns E_POINTER, not E_INVALIDARG.
        if (pVarOut == null)
        {
            return E_POINTER;
        }
        // Valid cookies are 0, 1 and 2; since dwCookie is unsigned, no negative value can slip
        // past this test.
        if (dwCookie >= 3)
        {
            return E_INVALIDARG;
        }
        // Even valid input ends in E_NOTIMPL, and pVarOut is never written.
        return E_NOTIMPL;
    }

    internal static unsafe int ValidateEventCookieValue(CTelrarexViewLabel* t, int dispID, uint dwCookie, tagVARIANT VarIn)
    {
        // VarIn arrives by value, so only the cookie range is checked: 3 or more gives
        // E_INVALIDARG, 0 to 2 gives E_NOTIMPL.
        if (dwCookie >= 3)
        {
            return E_INVALIDARG;
        }
        return E_NOTIMPL;
    }

    internal static unsafe int ValidateCaPairs(CTelrarexViewLabel* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        // Both output pointers must be non-null to avoid E_POINTER; even then neither array is
        // filled and E_NOTIMPL is returned.
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            return E_NOTIMPL;
        }
        return E_POINTER;
    }

    /// <summary>
    /// Same three-band layout as GetViewPropertyName, but the lower band switches on dispId - 5:
    /// case 0 is id 5, cases 5 to 9 are ids 10 to 14, then ids 20, 22, 23, 24 and, through 0x5e,
    /// 99. The upper band matches the view's, so both objects give the same shared entity names
    /// from id 0x501 onward.
    /// </summary>
    internal static unsafe int GetLabelPropertyName(CTelrarexViewLabel* t, int dispId, char** propName)
    {
        if (dispId <= 0x401)
        {
            if (dispId != 0x401)
            {
                switch ((dispId - 5))
                {
                    case 0:
                        {
                            IntPtr ptr2 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityStyle);
                            *((long*) propName) = ptr2.ToInt64();
                            break;
                        }
                    case 5:
                        {
                            IntPtr ptr7 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelEntityName);
                            *((long*) propName) = ptr7.ToInt64();
                            break;
                        }
                    case 6:
                        {
                            IntPtr ptr9 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelPrefix);
                            *((long*) propName) = ptr9.ToInt64();
                            break;
                        }
                    case 7:
                        {
                            IntPtr ptr5 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelNumber);
                            *((long*) propName) = ptr5.ToInt64();
                            break;
                        }
                    case 8:
                        {
                            IntPtr ptr8 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelSheetNumber);
                            *((long*) propName) = ptr8.ToInt64();
                            break;
                        }
                    // 0x5e is 94, so this entry is id 99, the same id the view uses for its
                    // overall scale.
                    case 0x5e:
                        {
                            IntPtr ptr4 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityOverallScale);
                            *((long*) propName) = ptr4.ToInt64();
                            break;
                        }
                    case 9:
                        {
                            IntPtr ptr10 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelIsSection);
                            *((long*) propName) = ptr10.ToInt64();
                            break;
                        }
                    case 15:
                        {
                            IntPtr ptr11 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelTextStyle);
                            *((long*) propName) = ptr11.ToInt64();
                            break;
                        }
                    // 0x11 is id 22; id 21 (case 16) is not listed and goes to the base lookup.
                    case 0x11:
                        {
                            IntPtr ptr12 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelTextHeight);
                            *((long*) propName) = ptr12.ToInt64();
                            break;
                        }
                    case 0x12:
                        {
                            IntPtr ptr6 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelTextHeightSmall);
                            *((long*) propName) = ptr6.ToInt64();
                            break;
                        }
                    case 0x13:
                        {
                            IntPtr ptr3 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_ViewLabelMaskBackground);
                            *((long*) propName) = ptr3.ToInt64();
                            break;
                        }
                    default:
                        // Unlisted label ids return the base label lookup's HRESULT directly,
                        // bypassing the final return 0.
                        return GetBaseLabelPropertyName((LabelCore*) t, dispId, propName);
                }
            }
            else
            {
                // Id 0x401 yields the label's own type name.
                IntPtr ptr = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.ViewLabel);
                *((long*) propName) = ptr.ToInt64();
            }
        }
        else
        {
            // These ids and names match the view's upper band entry for entry.
            switch ((dispId - 0x501))
            {
                case 0:
                    {
                        IntPtr ptr13 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLayer);
                        *((long*) propName) = ptr13.ToInt64();
                        break;
                    }
                case 1:
                    {
                        IntPtr ptr14 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetype);
                        *((long*) propName) = ptr14.ToInt64();
                        break;
                    }
                case 2:
                    {
                        IntPtr ptr15 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetypeScale);
                        *((long*) propName) = ptr15.ToInt64();
                        break;
                    }
                case 0x12:
                    {
                        IntPtr ptr23 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityPlotStyleName);
                        *((long*) propName) = ptr23.ToInt64();
                        break;
                    }
                case 0x13:
                    {
                        IntPtr ptr22 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLineweight);
                        *((long*) propName) = ptr22.ToInt64();
                        break;
                    }
                case 20:
                    {
                        IntPtr ptr20 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityHyperlinks);
                        *((long*) propName) = ptr20.ToInt64();
                        break;
                    }
                case 0x15:
                    {
                        IntPtr ptr19 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityTrueColor);
                        *((long*) propName) = ptr19.ToInt64();
                        break;
                    }
                case 0x76:
                    {
                        IntPtr ptr16 = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityMaterial);
                        *((long*) propName) = ptr16.ToInt64();
                        break;
                    }
                default:
                    return GetBaseLabelPropertyName((LabelCore*) t, dispId, propName);
            }
        }
        // Reached only after a listed case has filled *propName.
        return 0;
    }

    /// <summary>
    /// Mirrors GetViewCategoryName for labels: category 1 gets the shared category name, and all
    /// others go to the base label lookup with lcid unchanged.
    /// </summary>
    internal static unsafe int GetLabelCategoryName(CTelrarexViewLabel* t, int propcat, uint lcid, char** pbstrName)
    {
        if (propcat == 1)
        {
            IntPtr ptr = Marshal.StringToBSTR(global::Telrarex.Properties.Resources.TelrarexCategoryName);
            *((long*) pbstrName) = ptr.ToInt64();
            return 0;
        }
        return GetBaseLabelCategoryName((LabelCore*) t, propcat, lcid, pbstrName);
    }

    /// <summary>
    /// Assigns category 1 to exactly the ids GetLabelPropertyName lists in its lower band (5, 10 to
    /// 14, 20, 22 to 24 and 99). All other ids, including 0x401 and the 0x501 band, are categorised
    /// by the base.
    /// </summary>
    internal static unsafe int GetLabelPropertyCategory(CTelrarexViewLabel* t, int dispid, int* ppropcat)
    {
        switch ((dispid - 5))
        {
            case 0:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 15:
            case 0x11:
            case 0x12:
            case 0x13:
                *ppropcat = 1;
                return 0;

            // 0x5e, id 99, sits in its own case but gets the same category 1 result as the list
            // above.
            case 0x5e:
                *ppropcat = 1;
                return 0;

            default:
                break;
        }
        // The base's HRESULT is returned as is, and setting *ppropcat is left to the base.
        return GetBaseLabelPropertyCategory((LabelCore*) t, dispid, ppropcat);
    }
}
