/*
 * Supplies property-palette display names and categories for two custom entity wrappers by turning
 * numeric dispatch IDs into localized strings from the Telrarex resource table. For each class,
 * the IFChangeableProperties explicit members at the end forward to private methods. Those methods
 * resolve the IDs they list and pass every other ID to the base class, so base behaviour is the
 * fallback. Both classes name category 1 with the same resource string. The dip key class also has
 * COM lifecycle and element-value hooks that report success, return a stored module handle, or
 * return fixed HRESULTs without writing to their outputs.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

partial class CTelrarexDeadJoint
{

    /// <summary>
    /// Resolves a dispatch ID to its display name. A listed ID sets propName from resources and
    /// returns NOERROR; an unlisted ID returns whatever the base lookup returns, along with the
    /// name the base sets. For example, 28 yields S_DeadJointCatetLenght and 1281 yields
    /// S_EntityLayer.
    /// </summary>
    private int GetRawPropertyValue(int dispId, out string propName)
    {
        switch (dispId)
        {
            // 1025 names the entity as a whole rather than one property, and MapPropertyToCategory
            // does not list it, so its category comes from the base.
            case 1025:
                propName = Telrarex.Properties.Resources.DeadJoint;
                break;

            // IDs 5 to 34 are the joint's own fields and are not contiguous, so a new field needs
            // a case here and a matching case in MapPropertyToCategory to appear under category 1.
            case 5:
                propName = Telrarex.Properties.Resources.S_EntityStyle;
                break;
            case 10:
                propName = Telrarex.Properties.Resources.S_DeadJointEntityName;
                break;
            case 20:
                propName = Telrarex.Properties.Resources.S_DeadJointCountJoints;
                break;
            case 21:
                propName = Telrarex.Properties.Resources.S_DeadJointIndexJoint;
                break;
            case 22:
                propName = Telrarex.Properties.Resources.S_DeadJointControlCategory;
                break;
            case 23:
                propName = Telrarex.Properties.Resources.S_DeadJointCirculation;
                break;
            case 24:
                propName = Telrarex.Properties.Resources.S_DeadJointAssemblyJoint;
                break;
            case 25:
                propName = Telrarex.Properties.Resources.S_DeadJointStandardJoint;
                break;
            case 26:
                propName = Telrarex.Properties.Resources.S_DeadJointDesignation;
                break;
            case 27:
                propName = Telrarex.Properties.Resources.S_DeadJointType;
                break;
            case 28:
                propName = Telrarex.Properties.Resources.S_DeadJointCatetLenght;
                break;
            case 29:
                propName = Telrarex.Properties.Resources.S_DeadJointJointLenght;
                break;
            case 30:
                propName = Telrarex.Properties.Resources.S_DeadJointKindJointSymbol;
                break;
            case 31:
                propName = Telrarex.Properties.Resources.S_DeadJointJointStepSize;
                break;
            case 32:
                propName = Telrarex.Properties.Resources.S_DeadJointTechnicalRequirements;
                break;
            case 33:
                propName = Telrarex.Properties.Resources.S_DeadJointSubsidiarySignExternal;
                break;
            case 34:
                propName = Telrarex.Properties.Resources.S_DeadJointSubsidiarySignInternal;
                break;

            // The 50 to 76 group covers leader text and arrow settings; 51 is not listed and falls
            // to the base.
            case 50:
                propName = Telrarex.Properties.Resources.S_StageLeaderTextStyle;
                break;
            case 52:
                propName = Telrarex.Properties.Resources.S_StageLeaderTextHeight;
                break;
            case 53:
                propName = Telrarex.Properties.Resources.S_LevelMarkTextHeightSmall;
                break;
            case 54:
                propName = Telrarex.Properties.Resources.S_StageLeaderMaskBackground;
                break;
            case 75:
                propName = Telrarex.Properties.Resources.S_StageLeaderArrowHeadType;
                break;
            case 76:
                propName = Telrarex.Properties.Resources.S_StageLeaderArrowHeadSize;
                break;

            // 99 is placed in category 1 below, whereas the 1281 to 1302 and 1399 entity
            // properties are renamed here but keep the base category mapping.
            case 99:
                propName = Telrarex.Properties.Resources.S_EntityOverallScale;
                break;
            case 1281:
                propName = Telrarex.Properties.Resources.S_EntityLayer;
                break;
            case 1282:
                propName = Telrarex.Properties.Resources.S_EntityLinetype;
                break;
            case 1283:
                propName = Telrarex.Properties.Resources.S_EntityLinetypeScale;
                break;
            case 1399:
                propName = Telrarex.Properties.Resources.S_EntityMaterial;
                break;
            case 1299:
                propName = Telrarex.Properties.Resources.S_EntityPlotStyleName;
                break;
            case 1300:
                propName = Telrarex.Properties.Resources.S_EntityLineweight;
                break;
            case 1301:
                propName = Telrarex.Properties.Resources.S_EntityHyperlinks;
                break;
            case 1302:
                propName = Telrarex.Properties.Resources.S_EntityTrueColor;
                break;
            // The base sets propName and the return code for any ID not listed above.
            default:
                return base.GetRawPropertyValue(dispId, out propName);
        }
        return NOERROR;
    }

    /// <summary>
    /// Only category 1 is named by this class, using the shared Telrarex category string; any other
    /// category ID goes to the base together with the locale ID.
    /// </summary>
    private int GetCategoryName(int propcat, uint lcid, out string pbstrName)
    {
        if (propcat == 1)
        {
            pbstrName = Telrarex.Properties.Resources.TelrarexCategoryName;
            return NOERROR;
        }

        return base.GetCategoryName(propcat, lcid, out pbstrName);
    }

    /// <summary>
    /// Puts every joint-specific, leader and scale ID listed above into category 1 and returns
    /// NOERROR. Other IDs, including 1025 and the general entity IDs, take the base mapping. All
    /// three case groups set the same value, so moving an ID between them changes nothing.
    /// </summary>
    private int MapPropertyToCategory(int dispid, out int ppropcat)
    {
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
            case 28:
            case 29:
            case 30:
            case 31:
            case 32:
            case 33:
            case 34:
                ppropcat = 1;
                break;

            case 50:
            case 52:
            case 53:
            case 54:
            case 75:
            case 76:
                ppropcat = 1;
                break;

            case 99:
                ppropcat = 1;
                break;
            default:
                return base.MapPropertyToCategory(dispid, out ppropcat);
        }

        return NOERROR;
    }
}

partial class CTelrarexDipKey
{

    /// <summary>
    /// Construction hook with no setup; returning NOERROR lets creation go ahead.
    /// </summary>
    public int FinalConstruct()
    {
        return NOERROR;
    }

    /// <summary>
    /// Release hook that does no cleanup.
    /// </summary>
    public void FinalRelease()
    {
    }

    /// <summary>
    /// Hands back _hdllInstance unchanged, so resources are resolved against whatever handle that
    /// field holds.
    /// </summary>
    public IntPtr GetResourceInstance()
    {
        return _hdllInstance;
    }

    /// <summary>
    /// Always returns E_NOTIMPL (0x80004001) and leaves both ObjectId references as passed, so no
    /// object can be created through this key.
    /// </summary>
    public int CreateNewObject(ref ObjectId objId, ref ObjectId ownerId, string keyName)
    {
        return unchecked((int)0x80004001);
    }

    /// <summary>
    /// The checks run in order. A null output pointer gives E_POINTER (0x80004003) before the
    /// cookie is examined. Cookies 0, 1 and 2 give E_NOTIMPL, and any cookie of 3 or more gives
    /// E_INVALIDARG (0x80070057). No path writes to pVarOut.
    /// </summary>
    public int GetElementValue(int dispID, uint dwCookie, IntPtr pVarOut)
    {
        if (pVarOut == IntPtr.Zero)
        {
            return unchecked((int)0x80004003);
        }

        if (dwCookie < 3u)
        {
            return unchecked((int)0x80004001);
        }
        return unchecked((int)0x80070057);
    }

    /// <summary>
    /// Uses the same cookie rule as GetElementValue but has no pointer check: cookie 2 returns
    /// E_NOTIMPL, cookie 3 returns E_INVALIDARG, and VarIn is never read.
    /// </summary>
    public int SetElementValue(int dispID, uint dwCookie, object VarIn)
    {
        if (dwCookie < 3u)
        {
            return unchecked((int)0x80004001);
        }
        return unchecked((int)0x80070057);
    }

    /// <summary>
    /// Returns E_NOTIMPL only when both output pointers are non-null, and E_POINTER when either is
    /// null; nothing is written through either pointer.
    /// </summary>
    public int GetElementStrings(int dispID, IntPtr pCaStringsOut, IntPtr pCaCookiesOut)
    {
        if (pCaStringsOut != IntPtr.Zero && pCaCookiesOut != IntPtr.Zero)
        {
            return unchecked((int)0x80004001);
        }
        return unchecked((int)0x80004003);
    }

    /// <summary>
    /// Follows the same lookup scheme as the dead joint version but with dip key IDs from 10 to 44.
    /// Here 1025 names the dip mark itself, and unlisted IDs such as 21 go to the base.
    /// </summary>
    private int GetRawPropertyValue(int dispId, out string propName)
    {
        switch (dispId)
        {
            case 1025:
                propName = Telrarex.Properties.Resources.DipMark;
                break;

            case 5:
                propName = Telrarex.Properties.Resources.S_EntityStyle;
                break;
            case 10:
                propName = Telrarex.Properties.Resources.S_DipKeyEntityName;
                break;
            case 20:
                propName = Telrarex.Properties.Resources.S_DipKeyTextStyle;
                break;
            case 30:
                propName = Telrarex.Properties.Resources.S_DipKeyMainText;
                break;
            case 31:
                propName = Telrarex.Properties.Resources.S_DipKeyTextHeight;
                break;
            case 32:
                propName = Telrarex.Properties.Resources.S_DipKeyMaskBackground;
                break;
            case 40:
                propName = Telrarex.Properties.Resources.S_DipKeyArrowHeadSize;
                break;
            case 41:
                propName = Telrarex.Properties.Resources.S_DipKeyPrecision;
                break;
            case 42:
                propName = Telrarex.Properties.Resources.S_DipKeyUnits;
                break;
            case 43:
                propName = Telrarex.Properties.Resources.S_DipKeyIsOnPlan;
                break;
            case 44:
                propName = Telrarex.Properties.Resources.S_DipKeyConicity;
                break;

            // The scale and general entity IDs reuse the same resource strings as the dead joint,
            // so both entities show identical labels for them.
            case 99:
                propName = Telrarex.Properties.Resources.S_EntityOverallScale;
                break;
            case 1281:
                propName = Telrarex.Properties.Resources.S_EntityLayer;
                break;
            case 1282:
                propName = Telrarex.Properties.Resources.S_EntityLinetype;
                break;
            case 1283:
                propName = Telrarex.Properties.Resources.S_EntityLinetypeScale;
                break;
            case 1399:
                propName = Telrarex.Properties.Resources.S_EntityMaterial;
                break;
            case 1299:
                propName = Telrarex.Properties.Resources.S_EntityPlotStyleName;
                break;
            case 1300:
                propName = Telrarex.Properties.Resources.S_EntityLineweight;
                break;
            case 1301:
                propName = Telrarex.Properties.Resources.S_EntityHyperlinks;
                break;
            case 1302:
                propName = Telrarex.Properties.Resources.S_EntityTrueColor;
                break;
            default:
                return base.GetRawPropertyValue(dispId, out propName);
        }
        return NOERROR;
    }

    /// <summary>
    /// Category 1 gets the shared Telrarex name, matching the dead joint, and any other category
    /// defers to the base.
    /// </summary>
    private int GetCategoryName(int propcat, uint lcid, out string pbstrName)
    {
        if (propcat == 1)
        {
            pbstrName = Telrarex.Properties.Resources.TelrarexCategoryName;
            return NOERROR;
        }

        return base.GetCategoryName(propcat, lcid, out pbstrName);
    }
}

partial class CTelrarexDeadJoint
{

    /// <summary>
    /// The interface members use the double-underscore names while the logic lives in the private
    /// methods, and each one passes its arguments and return code through unchanged.
    /// </summary>
    int IFChangeableProperties.__GetRawPropertyValue(int dispId, out string propName)
    {
        return GetRawPropertyValue(dispId, out propName);
    }

    int IFChangeableProperties.__GetCategoryName(int propcat, uint lcid, out string pbstrName)
    {
        return GetCategoryName(propcat, lcid, out pbstrName);
    }

    /// <summary>
    /// Forwards the category mapping, so dead joint IDs listed in MapPropertyToCategory land in
    /// category 1.
    /// </summary>
    int IFChangeableProperties.__MapPropertyToCategory(int dispid, out int ppropcat)
    {
        return MapPropertyToCategory(dispid, out ppropcat);
    }
}

partial class CTelrarexDipKey
{

    /// <summary>
    /// Forwards the dip key name lookup, including the base fallback for unknown IDs.
    /// </summary>
    int IFChangeableProperties.__GetRawPropertyValue(int dispId, out string propName)
    {
        return GetRawPropertyValue(dispId, out propName);
    }

    /// <summary>
    /// Forwards the category-name lookup, which names only category 1 itself.
    /// </summary>
    int IFChangeableProperties.__GetCategoryName(int propcat, uint lcid, out string pbstrName)
    {
        return GetCategoryName(propcat, lcid, out pbstrName);
    }
}
