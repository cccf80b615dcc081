internal partial class Module1 {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe IUnknown* AddRefUnknown(IUnknown* unknown);
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegisterAtlModule(ATL.CAtlModule* module, uint resourceId, int bRegister, ATL._ATL_REGMAP_ENTRY* replacements);
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetDipKeyBasePropCategory(DipKeyBase* dipKey, int dispId, int* propCategory);
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL._ATL_CONNMAP_ENTRY* GetEndMarkerConnectionMap(int* entryCount);
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetBasePropCategory(IExtendedDispatch* dispatch, int dispId, int* propCategory);
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetBaseCategoryName(IExtendedDispatch* dispatch, int propCategory, uint lcid, char** name);
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetBasePropName(IExtendedDispatch* dispatch, int dispId, char** propName);
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseNativeRecord076(NativeRecord076* record);
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL._ATL_CONNMAP_ENTRY* GetFormatConnectionMap(int* entryCount);
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseNativeRecord077(NativeRecord077* record);
    
    /// <summary>
    /// Sorts a dispid into a property category for a CTelrarexDipKey. The twelve dispids in the
    /// switch all get category 1 and S_OK (0) without any native call. For example, dispid 31
    /// stores 1 and returns 0. Any other dispid, such as 7, is passed to GetDipKeyBasePropCategory
    /// with t reinterpreted as DipKeyBase*. ppropcat is written without a null check, so callers
    /// must pass a writable int.
    /// </summary>
    internal static unsafe int GetPropertyCategory(CTelrarexDipKey* t, int dispid, int* ppropcat) {
        switch (dispid) {
            case 5:
            case 10:
            case 20:
            case 30:
            case 31:
            case 32:
            case 40:
            case 41:
            case 42:
            case 43:
            case 44:
            case 99:
                *ppropcat = 1;
                return 0;
        }
        // The base call writes *ppropcat itself and its HRESULT is returned unchanged.
        return Module1.GetDipKeyBasePropCategory(((DipKeyBase*)(t)), dispid, ppropcat);
    }
    
    /// <summary>
    /// Passes t to AddRefUnknown, viewed as IUnknown*, and returns t itself rather than the native
    /// call's result, so callers can chain the call and keep the typed ListCell pointer.
    /// </summary>
    internal static unsafe ATL.ListCell* AddRefEntity(ATL.ListCell* t) {
        Module1.AddRefUnknown(((IUnknown*)(t)));
        return t;
    }
    
    /// <summary>
    /// Works like AddRefEntity, but for a TraceSpanMarker pointer: it reinterprets t as IUnknown*
    /// for AddRefUnknown and returns the original typed pointer.
    /// </summary>
    internal static unsafe ATL.TraceSpanMarker* AddRefEndMarkerHandle(ATL.TraceSpanMarker* t) {
        Module1.AddRefUnknown(((IUnknown*)(t)));
        return t;
    }
    
    /// <summary>
    /// Reinterprets the ATL-side DipKeyObject pointer as CTelrarexDipKey* and hands it to
    /// DestroyDipKey. The object is therefore unusable once this returns.
    /// </summary>
    internal static unsafe void FreeDipKey(ATL.DipKeyObject* t) {
        Module1.DestroyDipKey(((CTelrarexDipKey*)(t)));
    }
    
    /// <summary>
    /// Asks the native side for the end-marker connection map and caches the pointer in the shared
    /// static EndMarkerConnectionMap. It passes null for entryCount, so no count is requested.
    /// Calling it again overwrites the cached pointer.
    /// </summary>
    internal static unsafe void InitConnectionMap2() {
        Module1.EndMarkerConnectionMap = Module1.GetEndMarkerConnectionMap(null);
    }
    
    /// <summary>
    /// Forwards the caller's bRegister flag unchanged to RegisterAtlModule, together with the
    /// shared atlModule, resource id 126 and no replacement map. The native HRESULT is returned as
    /// is.
    /// </summary>
    internal static unsafe int RegisterEndMarkerLibrary(int bRegister) {
        return Module1.RegisterAtlModule(Module1.atlModule, 126, bRegister, null);
    }
    
    /// <summary>
    /// Always reports 0 and never reads t.
    /// </summary>
    internal static unsafe int GetEndMarkerFlags(CTelrarexEndMarker* t) {
        return 0;
    }
    
    /// <summary>
    /// Does nothing, so resetting an end marker leaves its state untouched.
    /// </summary>
    internal static unsafe void ResetEndMarker(CTelrarexEndMarker* t) {
    }
    
    /// <summary>
    /// Ignores t and returns the module-wide _hdllInstance, so every end marker reports the same
    /// instance handle.
    /// </summary>
    internal static unsafe HINSTANCE__* GetModuleInstance(CTelrarexEndMarker* t) {
        return Module1._hdllInstance;
    }
    
    /// <summary>
    /// Reinterprets the NativeRecord043 pointer as NativeRecord076* so that the native release
    /// routine can take it.
    /// </summary>
    internal static unsafe void ReleaseEndMarkerBuffer(NativeRecord043* t) {
        Module1.ReleaseNativeRecord076(((NativeRecord076*)(t)));
    }
    
    /// <summary>
    /// Returns E_NOTIMPL whatever the arguments, and leaves the ids and keyName untouched.
    /// </summary>
    internal static unsafe int LinkEndMarkerObject(CTelrarexEndMarker* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName) {
        return E_NOTIMPL;
    }
    
    /// <summary>
    /// The null check comes first, so a null pVarOut yields E_POINTER even when the cookie is out
    /// of range. Otherwise cookies 0 to 2 give E_NOTIMPL and cookie 3 or higher gives E_INVALIDARG.
    /// dwCookie is unsigned, so no negative case exists. pVarOut is never written.
    /// </summary>
    internal static unsafe int GetEndMarkerVariant(CTelrarexEndMarker* t, int dispID, uint dwCookie, tagVARIANT* pVarOut) {
        if ((pVarOut == null)) {
            return E_POINTER;
        }
        if ((dwCookie < 3)) {
            return E_NOTIMPL;
        }
        else {
            return E_INVALIDARG;
        }
    }
    
    /// <summary>
    /// VarIn is passed by value, so no pointer check is needed. The cookie split matches
    /// GetEndMarkerVariant: cookie 2 gives E_NOTIMPL and cookie 3 gives E_INVALIDARG. Nothing is
    /// stored.
    /// </summary>
    internal static unsafe int SetEndMarkerVariant(CTelrarexEndMarker* t, int dispID, uint dwCookie, tagVARIANT VarIn) {
        if ((dwCookie < 3)) {
            return E_NOTIMPL;
        }
        else {
            return E_INVALIDARG;
        }
    }
    
    /// <summary>
    /// E_POINTER is returned when either output array is null, and E_NOTIMPL only when both are
    /// present. Neither array is filled in either case.
    /// </summary>
    internal static unsafe int GetEndMarkerStrings(CTelrarexEndMarker* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut) {
        if ((pCaStringsOut != null && pCaCookiesOut != null)) {
            return E_NOTIMPL;
        }
        return E_POINTER;
    }
    
    /// <summary>
    /// Maps a dispId to a resource string, which is copied into a new BSTR with
    /// Marshal.StringToBSTR. The checks run in order and the first match returns S_OK. Nothing here
    /// frees the BSTR, so under COM out-parameter rules the caller owns it. The pointer is stored
    /// through a long*, so the slot behind propName must be 8 bytes wide.
    /// </summary>
    internal static unsafe int GetEndMarkerPropName(CTelrarexEndMarker* t, int dispId, char** propName) {
        if ((dispId == 1025)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.EndMarker);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 1281)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLayer);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 1282)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLinetype);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 1283)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLinetypeScale);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 1299)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityPlotStyleName);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 1300)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityLineweight);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 1301)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityHyperlinks);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 1302)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityTrueColor);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 1399)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityMaterial);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        // The low dispIds 5, 10 to 16 and 99 are the same set that GetEndMarkerPropCategory puts
        // in category 1. The 1025 to 1399 ids above are absent from that list, so their category
        // comes from the base.
        if ((dispId == 5)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityStyle);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 10)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EndMarkerEntityName);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 11)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EndMarkerStartType);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        // Example: dispId 12 produces a BSTR holding Resources.S_EndMarkerAStart, stored in
        // *propName, and the method returns 0.
        if ((dispId == 12)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EndMarkerAStart);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 13)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EndMarkerBStart);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 14)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EndMarkerEndType);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 15)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EndMarkerAEnd);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 16)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EndMarkerBEnd);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        if ((dispId == 99)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.S_EntityOverallScale);
            *((long*)(propName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        // Unlisted dispIds are left to the base implementation, which fills *propName and supplies
        // the HRESULT.
        return Module1.GetBasePropName(((IExtendedDispatch*)(t)), dispId, propName);
    }
    
    /// <summary>
    /// Only category 1 is handled here: it yields a new BSTR of TelrarexCategoryName, which the
    /// caller owns, and lcid is not used for it. Every other propcat, together with lcid, goes to
    /// GetBaseCategoryName.
    /// </summary>
    internal static unsafe int GetEndMarkerCategoryName(CTelrarexEndMarker* t, int propcat, uint lcid, char** pbstrName) {
        if ((propcat == 1)) {
            System.IntPtr bstrPtr = System.Runtime.InteropServices.Marshal.StringToBSTR(Telrarex.Properties.Resources.TelrarexCategoryName);
            *((long*)(pbstrName)) = ((long)(bstrPtr.ToPointer()));
            return 0;
        }
        return Module1.GetBaseCategoryName(((IExtendedDispatch*)(t)), propcat, lcid, pbstrName);
    }
    
    /// <summary>
    /// Nine dispids (5, 10 through 16, and 99) are put in category 1 and return 0. Because
    /// GetEndMarkerCategoryName names category 1, these properties are grouped under
    /// TelrarexCategoryName. All other dispids fall through to GetBasePropCategory.
    /// </summary>
    internal static unsafe int GetEndMarkerPropCategory(CTelrarexEndMarker* t, int dispid, int* ppropcat) {
        if ((dispid == 5)) {
            *ppropcat = 1;
            return 0;
        }
        if ((dispid == 10)) {
            *ppropcat = 1;
            return 0;
        }
        if ((dispid == 11)) {
            *ppropcat = 1;
            return 0;
        }
        if ((dispid == 12)) {
            *ppropcat = 1;
            return 0;
        }
        if ((dispid == 13)) {
            *ppropcat = 1;
            return 0;
        }
        if ((dispid == 14)) {
            *ppropcat = 1;
            return 0;
        }
        if ((dispid == 15)) {
            *ppropcat = 1;
            return 0;
        }
        if ((dispid == 16)) {
            *ppropcat = 1;
            return 0;
        }
        if ((dispid == 99)) {
            *ppropcat = 1;
            return 0;
        }
        // The base call decides the category for inherited properties and returns its own HRESULT.
        return Module1.GetBasePropCategory(((IExtendedDispatch*)(t)), dispid, ppropcat);
    }
    
    /// <summary>
    /// Same pattern as AddRefEntity, applied to a KeyHandle pointer.
    /// </summary>
    internal static unsafe ATL.KeyHandle* AddRefStyleHandle(ATL.KeyHandle* t) {
        Module1.AddRefUnknown(((IUnknown*)(t)));
        return t;
    }
    
    /// <summary>
    /// Same pattern as AddRefEntity, applied to a ChannelSequenceCell pointer.
    /// </summary>
    internal static unsafe ATL.ChannelSequenceCell* AddRefLayerHandle(ATL.ChannelSequenceCell* t) {
        Module1.AddRefUnknown(((IUnknown*)(t)));
        return t;
    }
    
    /// <summary>
    /// Reinterprets the ATL-side EndMarkerObject pointer as CTelrarexEndMarker* and passes it to
    /// DestroyEndMarker, so the pointer must not be used afterwards.
    /// </summary>
    internal static unsafe void ReleaseEndMarkerCatalog(ATL.EndMarkerObject* t) {
        Module1.DestroyEndMarker(((CTelrarexEndMarker*)(t)));
    }
    
    /// <summary>
    /// Format counterpart of InitConnectionMap2: it caches the native map pointer in
    /// FormatConnectionMap, again without asking for an entry count.
    /// </summary>
    internal static unsafe void InitFormatConnectionMap() {
        Module1.FormatConnectionMap = Module1.GetFormatConnectionMap(null);
    }
    
    /// <summary>
    /// Format counterpart of RegisterEndMarkerLibrary. It uses resource id 122 with the same shared
    /// atlModule and a null replacement map.
    /// </summary>
    internal static unsafe int RegisterFormatLibrary(int bRegister) {
        return Module1.RegisterAtlModule(Module1.atlModule, 122, bRegister, null);
    }
    
    /// <summary>
    /// Always reports 0, as GetEndMarkerFlags does.
    /// </summary>
    internal static unsafe int GetFormatFlags(CTelrarexFormat* t) {
        return 0;
    }
    
    /// <summary>
    /// No-op reset for formats.
    /// </summary>
    internal static unsafe void ResetFormat(CTelrarexFormat* t) {
    }
    
    /// <summary>
    /// Returns the shared _hdllInstance, the same handle the end marker reports.
    /// </summary>
    internal static unsafe HINSTANCE__* GetFormatInstance(CTelrarexFormat* t) {
        return Module1._hdllInstance;
    }
    
    /// <summary>
    /// Reinterprets NativeRecord044* as NativeRecord077* for the format release routine.
    /// </summary>
    internal static unsafe void ReleaseFormatBuffer(NativeRecord044* t) {
        Module1.ReleaseNativeRecord077(((NativeRecord077*)(t)));
    }
    
    /// <summary>
    /// Unconditionally E_NOTIMPL, mirroring LinkEndMarkerObject.
    /// </summary>
    internal static unsafe int LinkFormatObject(CTelrarexFormat* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName) {
        return E_NOTIMPL;
    }
    
    /// <summary>
    /// Same order and outcomes as GetEndMarkerVariant: a null pVarOut gives E_POINTER, cookies 0 to
    /// 2 give E_NOTIMPL, and any higher cookie gives E_INVALIDARG.
    /// </summary>
    internal static unsafe int GetFormatVariant(CTelrarexFormat* t, int dispID, uint dwCookie, tagVARIANT* pVarOut) {
        if ((pVarOut == null)) {
            return E_POINTER;
        }
        if ((dwCookie < 3)) {
            return E_NOTIMPL;
        }
        else {
            return E_INVALIDARG;
        }
    }
    
    /// <summary>
    /// Mirrors SetEndMarkerVariant: the value is ignored and only the cookie range picks between
    /// E_NOTIMPL and E_INVALIDARG.
    /// </summary>
    internal static unsafe int SetFormatVariant(CTelrarexFormat* t, int dispID, uint dwCookie, tagVARIANT VarIn) {
        if ((dwCookie < 3)) {
            return E_NOTIMPL;
        }
        else {
            return E_INVALIDARG;
        }
    }
    
    /// <summary>
    /// Mirrors GetEndMarkerStrings: a missing output array gives E_POINTER, and otherwise the
    /// method gives E_NOTIMPL without writing anything.
    /// </summary>
    internal static unsafe int GetFormatStrings(CTelrarexFormat* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut) {
        if ((pCaStringsOut != null && pCaCookiesOut != null)) {
            return E_NOTIMPL;
        }
        return E_POINTER;
    }
}
