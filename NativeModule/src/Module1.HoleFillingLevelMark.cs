/*
 * Supplies property-palette callbacks for two entity classes, a hole filling and a level mark, and
 * declares the native imports they rely on. Each name, category or predefined-string lookup
 * answers its own dispids from Resources strings, returned as BSTRs from Marshal.StringToBSTR, and
 * hands every other id to a base function in Telrarex8D.dll by casting the entity pointer to a
 * provider interface. The remaining helpers are thin wrappers that add references, release native
 * objects or register the ATL module. Their results come from those native calls, or from static
 * fields such as atlModule, ety and _hdllInstance.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using ATL;
using Autodesk.AutoCAD.DatabaseServices;
using Telrarex;
using Telrarex.Properties;

internal partial class Module1
{
    /// <summary>
    /// Both PredefinedStrings methods call this with a BSTR property name and an element count of
    /// 2, and it fills the caller's counted string and cookie arrays.
    /// </summary>
    [DllImport("SPDSExt.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetCAStringsXYZ(char* PropertyName, int nElems, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut);

    /// <summary>
    /// Returns the pointer it was given. The AddRef helpers below ignore that value and return
    /// their own argument.
    /// </summary>
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe IUnknown* AddRefUnknown(IUnknown* p0);
    /// <summary>
    /// Used only by UpdateRegistry, which forwards the returned status unchanged.
    /// </summary>
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegisterAtlModule(CAtlModule* p0, uint p1, int p2, _ATL_REGMAP_ENTRY* p3);
    /// <summary>
    /// Receives the hole filling's dispids that HoleFillingMapPropertyToCategory does not place in
    /// category 1.
    /// </summary>
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int BaseMapPropertyToCategory(IPropertyProvider* p0, int p1, int* p2);
    /// <summary>
    /// Fallback for every hole-filling category other than 1. The lcid is passed through here,
    /// although category 1 ignores it.
    /// </summary>
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int BaseGetCategoryName(IPropertyProvider* p0, int p1, uint p2, char** p3);
    /// <summary>
    /// Fallback for hole-filling dispids that have no case in HoleFillingGetDisplayName. For
    /// example, 23 has no case there, so it ends up here.
    /// </summary>
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int BaseGetDisplayName(IPropertyProvider* p0, int p1, char** p2);
    /// <summary>
    /// InitConnectionMap calls this with a null int* argument and keeps only the returned map
    /// pointer.
    /// </summary>
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _ATL_CONNMAP_ENTRY* GetConnectionMap(int* p0);
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseObjectHandle(ObjectHandle* p0);
    /// <summary>
    /// Level-mark counterpart of BaseGetCategoryName. It takes an ILevelMarkPropertyProvider*
    /// instead of an IPropertyProvider*.
    /// </summary>
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int LevelMarkBaseGetCategoryName(ILevelMarkPropertyProvider* p0, int p1, uint p2, char** p3);
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int LevelMarkBaseGetDisplayName(ILevelMarkPropertyProvider* p0, int p1, char** p2);
    [DllImport("Telrarex8D.dll"), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseNativeRecord080(NativeRecord080* p0);

    /// <summary>
    /// Returns E_NOTIMPL for every input and reads none of its pointers, so nothing is written
    /// through objId, ownerId or keyName.
    /// </summary>
    internal static unsafe int HoleFillingAddToDb(CTelrarexHoleFilling* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        return E_NOTIMPL;
    }

    /// <summary>
    /// The pointer check runs before the dispid check. A null out-array gives E_POINTER for any
    /// dispid, and valid arrays give a list only for dispid 21. For example, dispID 22 with valid
    /// arrays returns E_NOTIMPL, and dispID 21 with a null cookie array returns E_POINTER.
    /// </summary>
    internal static unsafe int HoleFillingGetPredefinedStrings(CTelrarexHoleFilling* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            if (dispID != 21)
            {
                return E_NOTIMPL;
            }
            
            // The property name is the same S_HoleFillingPosition resource that
            // HoleFillingGetDisplayName shows for dispid 21, and the status from GetCAStringsXYZ
            // is returned as is.
            IntPtr intPtr = Marshal.StringToBSTR(Resources.S_HoleFillingPosition);
            return GetCAStringsXYZ((char *)intPtr.ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
        }
        return E_POINTER;
    }

    /// <summary>
    /// Each matched case allocates a fresh BSTR, writes its pointer into *propName and returns 0.
    /// Any dispid without a case is forwarded to BaseGetDisplayName. propName is dereferenced
    /// without a null check, so the caller must pass writable storage.
    /// </summary>
    internal static unsafe int HoleFillingGetDisplayName(CTelrarexHoleFilling* t, int dispId, char** propName)
    {
        switch (dispId)
        {
            // Dispids 5 and 99 use the generic S_Entity resources, and LevelMarkGetDisplayName
            // uses the same strings for the same ids.
            case 5:
                {
                    IntPtr intPtr2 = Marshal.StringToBSTR(Resources.S_EntityStyle);
                    *propName = (char*)intPtr2.ToPointer();
                    
                    return 0;
                }
            // Dispids 10 through 25, except 23, map to resources specific to the hole filling.
            // These are the same ids that HoleFillingMapPropertyToCategory places in category 1.
            case 10:
                {
                    IntPtr intPtr11 = Marshal.StringToBSTR(Resources.S_HoleFillingEntityName);
                    *propName = (char*)intPtr11.ToPointer();
                    return 0;
                }
            case 20:
                {
                    IntPtr intPtr12 = Marshal.StringToBSTR(Resources.S_HoleFillingFillingType);
                    *propName = (char*)intPtr12.ToPointer();
                    return 0;
                }
            case 21:
                {
                    IntPtr intPtr13 = Marshal.StringToBSTR(Resources.S_HoleFillingPosition);
                    *propName = (char*)intPtr13.ToPointer();
                    return 0;
                }
            case 22:
                {
                    IntPtr intPtr14 = Marshal.StringToBSTR(Resources.S_HoleFillingDiameter);
                    *propName = (char*)intPtr14.ToPointer();
                    return 0;
                }
            case 24:
                {
                    IntPtr intPtr15 = Marshal.StringToBSTR(Resources.S_HoleFillingShowScrew);
                    *propName = (char*)intPtr15.ToPointer();
                    return 0;
                }
            case 25:
                {
                    IntPtr intPtr16 = Marshal.StringToBSTR(Resources.S_HoleFillingScrewOffset);
                    *propName = (char*)intPtr16.ToPointer();
                    return 0;
                }
            case 99:
                {
                    IntPtr intPtr17 = Marshal.StringToBSTR(Resources.S_EntityOverallScale);
                    *propName = (char*)intPtr17.ToPointer();
                    
                    return 0;
                }
            // Dispid 1025 returns the entity type name from Resources.HoleFilling rather than a
            // property label.
            case 1025:
                {
                    IntPtr intPtr = Marshal.StringToBSTR(Resources.HoleFilling);
                    *propName = (char*)intPtr.ToPointer();
                    
                    return 0;
                }
            // Dispids 1281 to 1399 use the shared entity resources. They are absent from
            // HoleFillingMapPropertyToCategory, so their category still comes from
            // BaseMapPropertyToCategory.
            case 1281:
                {
                    IntPtr intPtr3 = Marshal.StringToBSTR(Resources.S_EntityLayer);
                    *propName = (char*)intPtr3.ToPointer();
                    
                    return 0;
                }
            case 1282:
                {
                    IntPtr intPtr4 = Marshal.StringToBSTR(Resources.S_EntityLinetype);
                    *propName = (char*)intPtr4.ToPointer();
                    
                    return 0;
                }
            case 1283:
                {
                    IntPtr intPtr5 = Marshal.StringToBSTR(Resources.S_EntityLinetypeScale);
                    *propName = (char*)intPtr5.ToPointer();
                    
                    return 0;
                }
            case 1299:
                {
                    IntPtr intPtr6 = Marshal.StringToBSTR(Resources.S_EntityPlotStyleName);
                    *propName = (char*)intPtr6.ToPointer();
                    
                    return 0;
                }
            case 1300:
                {
                    IntPtr intPtr7 = Marshal.StringToBSTR(Resources.S_EntityLineweight);
                    *propName = (char*)intPtr7.ToPointer();
                    
                    return 0;
                }
            case 1301:
                {
                    IntPtr intPtr8 = Marshal.StringToBSTR(Resources.S_EntityHyperlinks);
                    *propName = (char*)intPtr8.ToPointer();
                    
                    return 0;
                }
            case 1302:
                {
                    IntPtr intPtr9 = Marshal.StringToBSTR(Resources.S_EntityTrueColor);
                    *propName = (char*)intPtr9.ToPointer();
                    
                    return 0;
                }
            case 1399:
                {
                    IntPtr intPtr10 = Marshal.StringToBSTR(Resources.S_EntityMaterial);
                    *propName = (char*)intPtr10.ToPointer();
                    
                    return 0;
                }
        }
        
        // The cast reinterprets the hole-filling pointer as the base provider interface, and the
        // base function fills propName and returns the status.
        return BaseGetDisplayName((IPropertyProvider*)t, dispId, propName);
    }

    /// <summary>
    /// Category 1 always gets TelrarexCategoryName, whatever the lcid. Every other category number,
    /// including 0 and negative values, goes to BaseGetCategoryName.
    /// </summary>
    internal static unsafe int HoleFillingGetCategoryName(CTelrarexHoleFilling* t, int propcat, uint lcid, char** pbstrName)
    {
        if (propcat == 1)
        {
            IntPtr intPtr = Marshal.StringToBSTR(Resources.TelrarexCategoryName);
            *pbstrName = (char*)intPtr.ToPointer();
            return 0;
        }
        return BaseGetCategoryName((IPropertyProvider*)t, propcat, lcid, pbstrName);
    }

    /// <summary>
    /// Every dispid listed here lands in category 1, which HoleFillingGetCategoryName titles with
    /// TelrarexCategoryName. A new own property must be added both here and in
    /// HoleFillingGetDisplayName, or it shows under a base category or with a base name.
    /// </summary>
    internal static unsafe int HoleFillingMapPropertyToCategory(CTelrarexHoleFilling* t, int dispid, int* ppropcat)
    {
        // Dispid 23 and the ids from 1025 upward are not listed. For example, 1281 goes to
        // BaseMapPropertyToCategory, which writes *ppropcat itself.
        switch (dispid)
        {
            case 5:
            case 10:
            case 20:
            case 21:
            case 22:
            case 24:
            case 25:
            case 99:
                *ppropcat = 1;
                
                return 0;
        }
        return BaseMapPropertyToCategory((IPropertyProvider*)t, dispid, ppropcat);
    }

    /// <summary>
    /// Adds a reference through the IUnknown view of t and returns t itself, so a caller can take a
    /// reference and use the pointer in one expression.
    /// </summary>
    internal static unsafe MemoryPageRef* AddRefMemoryPageRef(MemoryPageRef* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    /// <summary>
    /// Same pattern as AddRefMemoryPageRef, applied to a ReferenceCountCell.
    /// </summary>
    internal static unsafe ReferenceCountCell* AddRefReferenceCountCell(ReferenceCountCell* t)
    {
        AddRefUnknown((IUnknown*)t);
        return t;
    }

    /// <summary>
    /// Reinterprets the pointer as CTelrarexHoleFilling* and hands it to DestroyHoleFilling, adding
    /// no work of its own.
    /// </summary>
    internal static unsafe void ReleaseHoleFillingBase(HoleFillingBase* t)
    {
        DestroyHoleFilling((CTelrarexHoleFilling*)t);
    }

    /// <summary>
    /// Stores the returned map pointer in the static ety. A null argument means no count comes
    /// back.
    /// </summary>
    internal static unsafe void InitConnectionMap()
    {
        ety = GetConnectionMap(null);
    }

    /// <summary>
    /// Casts the SharedHandle pointer to ObjectHandle* and lets ReleaseObjectHandle do the release.
    /// </summary>
    internal static unsafe void ReleaseSharedHandle(SharedHandle* t)
    {
        ReleaseObjectHandle((ObjectHandle*)t);
    }

    /// <summary>
    /// Passes the static atlModule, the fixed value 121u, the caller's bRegister flag and a null
    /// _ATL_REGMAP_ENTRY array, and returns the native status.
    /// </summary>
    internal static unsafe int UpdateRegistry(int bRegister)
    {
        return RegisterAtlModule(atlModule, 121u, bRegister, null);
    }

    /// <summary>
    /// Returns 0 with no setup. LevelMarkFinalRelease is likewise empty, so construction and
    /// release add no per-object work here.
    /// </summary>
    internal static unsafe int LevelMarkFinalConstruct(CTelrarexLevelMark* t)
    {
        return 0;
    }

    internal static unsafe void LevelMarkFinalRelease(CTelrarexLevelMark* t)
    {
    }

    /// <summary>
    /// Ignores t and returns the module-wide _hdllInstance, so every level mark shares one resource
    /// instance.
    /// </summary>
    internal static unsafe HINSTANCE__* LevelMarkGetResourceInstance(CTelrarexLevelMark* t)
    {
        return _hdllInstance;
    }

    /// <summary>
    /// Reinterprets the NativeRecord047 pointer as NativeRecord080 and releases it through the
    /// imported ReleaseNativeRecord080.
    /// </summary>
    internal static unsafe void ReleaseNativeRecord047(NativeRecord047* t)
    {
        ReleaseNativeRecord080((NativeRecord080*)t);
    }

    /// <summary>
    /// Like HoleFillingAddToDb, it reports E_NOTIMPL without touching its arguments.
    /// </summary>
    internal static unsafe int LevelMarkAddToDb(CTelrarexLevelMark* t, AcDbObjectId* objId, AcDbObjectId* ownerId, char* keyName)
    {
        return E_NOTIMPL;
    }

    /// <summary>
    /// Same shape as HoleFillingGetPredefinedStrings. Null out-arrays give E_POINTER first, and
    /// only dispid 30, the base-point position, gets a list. For example, dispID 31 with valid
    /// arrays returns E_NOTIMPL.
    /// </summary>
    internal static unsafe int LevelMarkGetPredefinedStrings(CTelrarexLevelMark* t, int dispID, tagOPMLPOLESTR* pCaStringsOut, tagOPMDWORD* pCaCookiesOut)
    {
        if (pCaStringsOut != null && pCaCookiesOut != null)
        {
            if (dispID != 30)
            {
                return E_NOTIMPL;
            }
            // The name passed is S_LevelMarkBasePointPosition, the label LevelMarkGetDisplayName
            // gives dispid 30, again with 2 elements.
            IntPtr intPtr = Marshal.StringToBSTR(Resources.S_LevelMarkBasePointPosition);
            return GetCAStringsXYZ((char *)intPtr.ToPointer(), 2, pCaStringsOut, pCaCookiesOut);
        }
        return E_POINTER;
    }

    /// <summary>
    /// Works like HoleFillingGetDisplayName, with one fresh BSTR per matched dispid and a return of
    /// 0. Here the level-mark-specific ids run without gaps from 10 to 32, and unmatched ids go to
    /// LevelMarkBaseGetDisplayName instead of BaseGetDisplayName.
    /// </summary>
    internal static unsafe int LevelMarkGetDisplayName(CTelrarexLevelMark* t, int dispId, char** propName)
    {
        switch (dispId)
        {
            // Dispid 5 shares S_EntityStyle with the hole filling. The specific labels then start
            // at 10.
            case 5:
                {
                    IntPtr intPtr2 = Marshal.StringToBSTR(Resources.S_EntityStyle);
                    *propName = (char*)intPtr2.ToPointer();
                    
                    return 0;
                }
            case 10:
                {
                    IntPtr intPtr11 = Marshal.StringToBSTR(Resources.S_LevelMarkEntityName);
                    *propName = (char*)intPtr11.ToPointer();
                    return 0;
                }
            case 20:
                {
                    IntPtr intPtr12 = Marshal.StringToBSTR(Resources.S_LevelMarkValue);
                    *propName = (char*)intPtr12.ToPointer();
                    return 0;
                }
            case 21:
                {
                    IntPtr intPtr13 = Marshal.StringToBSTR(Resources.S_LevelMarkOverrideText);
                    *propName = (char*)intPtr13.ToPointer();
                    return 0;
                }
            case 22:
                {
                    IntPtr intPtr14 = Marshal.StringToBSTR(Resources.S_LevelMarkTextStyle);
                    *propName = (char*)intPtr14.ToPointer();
                    return 0;
                }
            case 23:
                {
                    IntPtr intPtr15 = Marshal.StringToBSTR(Resources.S_LevelMarkCommentText);
                    *propName = (char*)intPtr15.ToPointer();
                    return 0;
                }
            case 24:
                {
                    IntPtr intPtr16 = Marshal.StringToBSTR(Resources.S_LevelMarkTextHeight);
                    *propName = (char*)intPtr16.ToPointer();
                    return 0;
                }
            case 25:
                {
                    IntPtr intPtr17 = Marshal.StringToBSTR(Resources.S_LevelMarkTextHeightSmall);
                    *propName = (char*)intPtr17.ToPointer();
                    return 0;
                }
            case 26:
                {
                    IntPtr intPtr18 = Marshal.StringToBSTR(Resources.S_LevelMarkShowPlusSign);
                    *propName = (char*)intPtr18.ToPointer();
                    return 0;
                }
            case 27:
                {
                    IntPtr intPtr19 = Marshal.StringToBSTR(Resources.S_LevelMarkSymbolHeight);
                    *propName = (char*)intPtr19.ToPointer();
                    return 0;
                }
            case 28:
                {
                    IntPtr intPtr20 = Marshal.StringToBSTR(Resources.S_LevelMarkArrowSize);
                    *propName = (char*)intPtr20.ToPointer();
                    return 0;
                }
            case 29:
                {
                    IntPtr intPtr21 = Marshal.StringToBSTR(Resources.S_LevelMarkMeasurementScale);
                    *propName = (char*)intPtr21.ToPointer();
                    return 0;
                }
            case 30:
                {
                    IntPtr intPtr22 = Marshal.StringToBSTR(Resources.S_LevelMarkBasePointPosition);
                    *propName = (char*)intPtr22.ToPointer();
                    return 0;
                }
            case 31:
                {
                    IntPtr intPtr23 = Marshal.StringToBSTR(Resources.S_LevelMarkMarkerDir);
                    *propName = (char*)intPtr23.ToPointer();
                    return 0;
                }
            case 32:
                {
                    IntPtr intPtr24 = Marshal.StringToBSTR(Resources.S_LevelMarkPrec);
                    *propName = (char*)intPtr24.ToPointer();
                    return 0;
                }
            case 99:
                {
                    IntPtr intPtr25 = Marshal.StringToBSTR(Resources.S_EntityOverallScale);
                    *propName = (char*)intPtr25.ToPointer();
                    
                    return 0;
                }
            // Dispid 1025 returns Resources.LevelMark as the type name, which is the only
            // shared-range id whose string differs from the hole filling's.
            case 1025:
                {
                    IntPtr intPtr = Marshal.StringToBSTR(Resources.LevelMark);
                    *propName = (char*)intPtr.ToPointer();
                    return 0;
                }
            case 1281:
                {
                    IntPtr intPtr3 = Marshal.StringToBSTR(Resources.S_EntityLayer);
                    *propName = (char*)intPtr3.ToPointer();
                    
                    return 0;
                }
            case 1282:
                {
                    IntPtr intPtr4 = Marshal.StringToBSTR(Resources.S_EntityLinetype);
                    *propName = (char*)intPtr4.ToPointer();
                    
                    return 0;
                }
            case 1283:
                {
                    IntPtr intPtr5 = Marshal.StringToBSTR(Resources.S_EntityLinetypeScale);
                    *propName = (char*)intPtr5.ToPointer();
                    
                    return 0;
                }
            case 1299:
                {
                    IntPtr intPtr6 = Marshal.StringToBSTR(Resources.S_EntityPlotStyleName);
                    *propName = (char*)intPtr6.ToPointer();
                    
                    return 0;
                }
            case 1300:
                {
                    IntPtr intPtr7 = Marshal.StringToBSTR(Resources.S_EntityLineweight);
                    *propName = (char*)intPtr7.ToPointer();
                    
                    return 0;
                }
            case 1301:
                {
                    IntPtr intPtr8 = Marshal.StringToBSTR(Resources.S_EntityHyperlinks);
                    *propName = (char*)intPtr8.ToPointer();
                    
                    return 0;
                }
            case 1302:
                {
                    IntPtr intPtr9 = Marshal.StringToBSTR(Resources.S_EntityTrueColor);
                    *propName = (char*)intPtr9.ToPointer();
                    
                    return 0;
                }
            case 1399:
                {
                    IntPtr intPtr10 = Marshal.StringToBSTR(Resources.S_EntityMaterial);
                    *propName = (char*)intPtr10.ToPointer();
                    
                    return 0;
                }
        }
        
        // The level-mark pointer is cast to ILevelMarkPropertyProvider*, not IPropertyProvider*,
        // so the fallback uses the level-mark base provider's names.
        return LevelMarkBaseGetDisplayName((ILevelMarkPropertyProvider*)t, dispId, propName);
    }

    /// <summary>
    /// Same rule as the hole filling. Category 1 gets TelrarexCategoryName, and the rest go to the
    /// level-mark base provider.
    /// </summary>
    internal static unsafe int LevelMarkGetCategoryName(CTelrarexLevelMark* t, int propcat, uint lcid, char** pbstrName)
    {
        // The lcid is unused on this branch, and one new BSTR is written into *pbstrName for any
        // locale.
        if (propcat == 1)
        {
            IntPtr intPtr = Marshal.StringToBSTR(Resources.TelrarexCategoryName);
            *pbstrName = (char*)intPtr.ToPointer();
            return 0;
        }
        return LevelMarkBaseGetCategoryName((ILevelMarkPropertyProvider*)t, propcat, lcid, pbstrName);
    }
}
