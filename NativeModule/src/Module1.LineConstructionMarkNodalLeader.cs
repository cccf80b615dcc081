/*
 * Supplies display names, property categories and predefined value strings for two object types, a
 * line construction mark and a nodal leader, together with small reference-count, release and
 * module-registration helpers. Each name lookup switches on the incoming number. For the numbers
 * it knows, it copies a resource string into a new BSTR, writes that BSTR to the caller's out
 * pointer and returns 0. Every other number is passed unchanged to a native fallback on the
 * matching dispatch interface, and the fallback's result is returned. The line construction mark's
 * category lookup puts its own IDs in category 1, and its category-name lookup resolves category 1
 * to one resource name, so the two must agree on that number. Apart from InitConnectionMap3, which
 * stores into the shared connectionMap3 field, the methods only read module-wide fields and their
 * arguments.
 */
using System;

internal partial class Module1
{
    /// <summary>
    /// Native entry point that GetNodalLeaderCaStrings calls with a BSTR, the value 2 and the
    /// caller's two output structures. Its int result is handed back as the HRESULT. PreserveSig
    /// keeps that int as a raw status code rather than turning a failure into an exception.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetCAStringsXYZ(char * p0, int p1, tagOPMLPOLESTR* p2, tagOPMDWORD * p3);

    /// <summary>
    /// Native reference increment behind AddRefLineMarkRef and AddRefWindowRef. Both ignore the
    /// pointer it returns and hand back their own argument instead.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe IUnknown * AddRefUnknown(IUnknown * p0);

    /// <summary>
    /// Registration entry point reached through RegisterModule2, which passes its register flag
    /// through as p2.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegisterAtlModule(ATL.CAtlModule * p0, uint p1, int p2, ATL._ATL_REGMAP_ENTRY * p3);

    /// <summary>
    /// Fallback category lookup for every ID that GetLineConstructionMarkPropertyCategory does not
    /// place in category 1.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetLineMarkPropertyCategory(ILineMarkDispatch * p0, int p1, int * p2);

    /// <summary>
    /// Fallback for line construction mark categories other than 1. It receives the lcid that the
    /// managed side does not use.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetLineMarkCategoryName(ILineMarkDispatch * p0, int p1, uint p2, char ** p3);

    /// <summary>
    /// Fallback for line construction mark property IDs that have no case in
    /// GetLineConstructionMarkPropertyName.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetLineMarkPropertyName(ILineMarkDispatch * p0, int p1, char ** p2);

    /// <summary>
    /// Called by InitConnectionMap3 with a null argument. Its returned pointer is kept in
    /// connectionMap3.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL._ATL_CONNMAP_ENTRY * CreateConnectionMap(int * p0);

    /// <summary>
    /// Fallback for nodal leader categories other than 1.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetNodalLeaderCategoryNameNative(INodalLeaderDispatch * p0, int p1, uint p2, char ** p3);

    /// <summary>
    /// Fallback for nodal leader property IDs that have no case in GetNodalLeaderPropertyName.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetNodalLeaderPropertyNameNative(INodalLeaderDispatch * p0, int p1, char ** p2);

    /// <summary>
    /// Target of ReleaseNodalLeaderHandle after its pointer cast.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseTelrarexObject(NativeRecord083 * p0);

    /// <summary>
    /// Writes a new BSTR naming the property with the given dispatch ID into *propName, or defers
    /// to GetLineMarkPropertyName. Each matched case stores the pointer and returns 0. Under COM
    /// rules the caller then owns the BSTR and frees it with SysFreeString. propName is written
    /// through without a check, so it must point to writable storage. For example, dispId 52 yields
    /// the S_LineConstructionMarkTextHeight text and 0, while dispId 7 reaches the fallback, whose
    /// result is returned unchanged.
    /// </summary>
    internal static unsafe int GetLineConstructionMarkProperty(CTelrarexLineConstructionMark* t, int dispId, char** propName)
        {
            switch (dispId)
            {
                // ID 1025 names the object itself from the LineConstructionMark resource. The
                // nodal leader uses the NodalLeader resource for the same ID.
                case 1025:
                    {
                        // StringToBSTR copies the resource text into unmanaged memory. The pointer
                        // is stored as char* because the out parameter is typed that way.
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.LineConstructionMark);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                // IDs 1281 to 1399 use the S_Entity resources that GetNodalLeaderPropertyName also
                // uses, so both objects label them the same way.
                // GetLineConstructionMarkPropertyCategory does not list these IDs, so their
                // category still comes from the fallback.
                case 1281:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLayer);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1282:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetype);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1283:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetypeScale);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1299:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityPlotStyleName);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1300:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLineweight);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1301:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityHyperlinks);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1302:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityTrueColor);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1399:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityMaterial);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                // IDs 5, 10, 11, 12, 50, 52, 53 and 99 are exactly the ones
                // GetLineConstructionMarkPropertyCategory assigns to category 1. Adding or
                // removing one of these cases should be matched there.
                case 5:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityStyle);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 10:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_LineConstructionMarkEntityName);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 11:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_LineConstructionMarkMainText);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 12:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_LineConstructionMarkSecondaryText);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 50:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_LineConstructionMarkTextStyle);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 52:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_LineConstructionMarkTextHeight);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 53:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_LineConstructionMarkMaskBackground);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                // ID 99 uses the shared S_EntityOverallScale resource, as it does for the nodal
                // leader.
                case 99:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityOverallScale);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                default:
                    {
                        // The pointer cast keeps the same address and only reinterprets t as
                        // ILineMarkDispatch, so the fallback works on this same object. Its
                        // HRESULT and any string it writes pass through untouched.
                        return GetLineMarkPropertyName((ILineMarkDispatch*)(t), dispId, propName);
                    }
            }
        }

        /// <summary>
        /// Resolves a category number to its display name. Category 1 yields the
        /// TelrarexCategoryName resource as a new BSTR and returns 0; any other number goes to
        /// GetLineMarkCategoryName. lcid is not consulted for category 1 and is only passed on to
        /// the fallback.
        /// </summary>
        internal static unsafe int GetLineConstructionMarkCategoryName(CTelrarexLineConstructionMark* t, int propcat, uint lcid, char** pbstrName)
        {
            switch (propcat)
            {
                case 1:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.TelrarexCategoryName);
                        *pbstrName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                default:
                    {
                        return GetLineMarkCategoryName((ILineMarkDispatch*)(t), propcat, lcid, pbstrName);
                    }
            }
        }

        /// <summary>
        /// Puts the object-specific IDs in category 1 and leaves every other ID to
        /// GetLineMarkPropertyCategory without writing anything itself. Example: dispid 53 sets
        /// *ppropcat to 1 and returns 0, and GetLineConstructionMarkCategoryName then maps 1 to the
        /// TelrarexCategoryName text. Dispid 1282 is forwarded instead.
        /// </summary>
        internal static unsafe int GetLineConstructionMarkPropertyCategory(CTelrarexLineConstructionMark* t, int dispid, int* ppropcat)
        {
            switch (dispid)
            {
                case 5:
                case 10:
                case 11:
                case 12:
                case 50:
                case 52:
                case 53:
                case 99:
                    {
                        *ppropcat = 1;

                        return 0;
                    }

                default:
                    {
                        return GetLineMarkPropertyCategory((ILineMarkDispatch*)(t), dispid, ppropcat);
                    }
            }
        }

        /// <summary>
        /// Bumps the reference count of t through its IUnknown view and returns t itself, so the
        /// call can be used inline. The pointer returned by AddRefUnknown is ignored.
        /// </summary>
        internal static unsafe ATL.OutputCursor * AddRefLineMarkRef(ATL.OutputCursor* t)
        {
            AddRefUnknown((IUnknown *)(t));

            return t;
        }

        /// <summary>
        /// Same pattern as AddRefLineMarkRef, for a different pointer type.
        /// </summary>
        internal static unsafe ATL.ClipboardFormatCell * AddRefWindowRef(ATL.ClipboardFormatCell* t)
        {
            AddRefUnknown((IUnknown *)(t));

            return t;
        }

        /// <summary>
        /// Treats the pointer as a CTelrarexLineConstructionMark for final release. This is valid
        /// only when t really points to such an object.
        /// </summary>
        internal static unsafe void ReleaseLineConstructionMark(ATL.LineConstructionMarkObject* t)
        {
            FinalReleaseLineConstructionMark((CTelrarexLineConstructionMark*)(t));
        }

        /// <summary>
        /// Stores the native result in the shared connectionMap3 field. Calling this again
        /// overwrites the stored pointer with a new result.
        /// </summary>
        internal static unsafe void InitConnectionMap3()
        {
            connectionMap3 = CreateConnectionMap(null);
        }

        /// <summary>
        /// Passes bRegister through unchanged, together with the module-wide atlModule, the
        /// constant 103u and a null map argument. The native result is returned as is.
        /// </summary>
        internal static unsafe int RegisterModule2(int bRegister)
        {
            return RegisterAtlModule(atlModule, 103u, bRegister, null);
        }

        /// <summary>
        /// Returns 0 for every object without reading t.
        /// </summary>
        internal static unsafe int IsDirtyNone(CTelrarexNodalLeader* t)
        {
            return 0;
        }

        /// <summary>
        /// Has no body, so calling it leaves the object unchanged.
        /// </summary>
        internal static unsafe void ClearNodalLeaderState(CTelrarexNodalLeader* t)
        {
        }

        /// <summary>
        /// Returns the module-wide _hdllInstance handle. The result is the same whatever t is.
        /// </summary>
        internal static unsafe HINSTANCE__ * GetModuleInstance(CTelrarexNodalLeader* t)
        {
            return _hdllInstance;
        }

        /// <summary>
        /// Reinterprets the NativeRecord050 pointer as NativeRecord083 at the same address before
        /// passing it to ReleaseTelrarexObject.
        /// </summary>
        internal static unsafe void ReleaseNodalLeaderHandle(NativeRecord050* t)
        {
            ReleaseTelrarexObject((NativeRecord083*)(t));
        }

        /// <summary>
        /// Returns E_NOTIMPL for any arguments and reads none of them.
        /// </summary>
        internal static unsafe int NotImplementedKeyName(CTelrarexNodalLeader* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
        {
            return E_NOTIMPL;
        }

        /// <summary>
        /// Supplies predefined value strings for a property. Both output pointers are checked
        /// first, so a null in either one gives E_POINTER whatever dispID is. With both set, dispID
        /// 19 is the only handled case, and it is the node-center property named in
        /// GetNodalLeaderPropertyName. Any other dispID, for example 20, returns E_NOTIMPL.
        /// </summary>
        internal static unsafe int GetNodalLeaderCaStrings(CTelrarexNodalLeader* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
        {
            if (pCaStringsOut != null && pCaCookiesOut != null)
            {
                switch (dispID)
                {
                    case 19:
                        {
                            // The node-center resource text becomes a BSTR. It is passed to
                            // GetCAStringsXYZ with the value 2 and both output structures, and the
                            // native result becomes this method's result.
                            IntPtr __ptr15 = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderNodeCenter);
                            char * p0 = (char *)__ptr15.ToPointer();
                            return GetCAStringsXYZ(p0, 2, pCaStringsOut, pCaCookiesOut);
                        }

                    default:
                        {
                            return E_NOTIMPL;
                        }
                }
            }
            else
            {
                return E_POINTER;
            }
        }

        /// <summary>
        /// Nodal leader counterpart of GetLineConstructionMarkPropertyName. A known dispId yields a
        /// new caller-owned BSTR from resources and 0; any other dispId goes to
        /// GetNodalLeaderPropertyNameNative. propName is written without a null check.
        /// </summary>
        internal static unsafe int GetNodalLeaderPropertyName(CTelrarexNodalLeader* t, int dispId, char** propName)
        {
            switch (dispId)
            {
                // ID 1025 names the object itself from the NodalLeader resource.
                case 1025:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.NodalLeader);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1281:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLayer);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1282:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetype);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1283:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLinetypeScale);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1299:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityPlotStyleName);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1300:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityLineweight);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1301:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityHyperlinks);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1302:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityTrueColor);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 1399:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityMaterial);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 5:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityStyle);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                // IDs 10 to 21 and 25 use nodal leader resources. IDs 10, 11 and 12 name different
                // properties on the line construction mark, so an ID only has meaning within one
                // object type.
                case 10:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderEntityName);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 11:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderNodeName);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 12:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderSheetNumber);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 13:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderNodeAddress);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 14:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderTextStyle);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 15:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderTextAlignment);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 16:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderTextHeight);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 17:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderTextHeightSmall);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 18:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderMaskBackground);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                // ID 19 is also the only ID for which GetNodalLeaderCaStrings supplies value
                // strings.
                case 19:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderNodeCenter);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 20:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderNodeXRadius);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 21:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderNodeYRadius);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 25:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_NodalLeaderContentsRotation);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                case 99:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.S_EntityOverallScale);
                        *propName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                default:
                    {
                        // The cast keeps the same address as INodalLeaderDispatch, and the native
                        // result is returned unchanged.
                        return GetNodalLeaderPropertyNameNative((INodalLeaderDispatch*)(t), dispId, propName);
                    }
            }
        }

        /// <summary>
        /// Category 1 maps to the same TelrarexCategoryName resource the line construction mark
        /// uses. Other categories go, with lcid, to GetNodalLeaderCategoryNameNative.
        /// </summary>
        internal static unsafe int GetNodalLeaderCategoryName(CTelrarexNodalLeader* t, int propcat, uint lcid, char** pbstrName)
        {
            switch (propcat)
            {
                case 1:
                    {
                        IntPtr __ptr = System.Runtime.InteropServices.Marshal.StringToBSTR(global::Telrarex.Properties.Resources.TelrarexCategoryName);
                        *pbstrName = (char *)__ptr.ToPointer();

                        return 0;
                    }

                default:
                    {
                        return GetNodalLeaderCategoryNameNative((INodalLeaderDispatch*)(t), propcat, lcid, pbstrName);
                    }
            }
        }
}
