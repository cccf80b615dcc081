/*
 * Binds native AutoCAD exports in acdb24.dll and accore.dll by their decorated entry names, so
 * every EntryPoint must match the export exactly. Thin managed wrappers convert across the
 * boundary: an ObjectId goes in as its native pointer, a wide string comes back through
 * PtrToStringUni, and an int status becomes ErrorStatus. getArrowId is what AcDmUtils calls to
 * turn an arrow name into a block id. AcColorSettings mirrors a native colour structure so
 * acedGetCurrentColors can fill it in one call.
 */
using System;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Telrarex
{
    /// <summary>
    /// Методы замены некоторых важных функций кторые необходимо использовать 
    /// для второй версии Autocad
    /// </summary>
    class UpgradeHelper
    {
        /// <summary>
        /// Used by the first two imports only; the acdbGetAdsNameEx import below repeats the file
        /// name as a literal, so a library rename must change both places.
        /// </summary>
        private const string acdb = "acdb24.dll";
        /// <summary>
        /// Global arrow for leader annotation in by id 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string globalArrowName(ObjectId id)
        {
            // OldIdPtr is the native pointer behind the ObjectId. The returned pointer is copied
            // into a managed string and not freed here, and a zero pointer gives null.
            return Marshal.PtrToStringUni(globalArrowName(id.OldIdPtr));            
        }


        /// <summary>
        /// Shares its name with the public wrapper; the IntPtr parameter keeps the overloads apart.
        /// </summary>
        [DllImport(acdb, CallingConvention = CallingConvention.StdCall, EntryPoint = "?globalArrowName@AcDmUtil@@YAPEB_WVAcDbObjectId@@@Z")]
        private static extern IntPtr globalArrowName(
                 IntPtr pObjectId);

        /// <summary>
        /// Получение Id блока из имени
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <param name="pDb"></param>
        /// <returns></returns>
        public static ErrorStatus getArrowId(string name, ref IntPtr id, IntPtr pDb)
        {
            // The raw int status is cast to ErrorStatus. On OK, id holds the native id pointer
            // that AcDmUtils wraps in a new ObjectId.
            return (ErrorStatus)getArrowIdEx(name, ref id, pDb);
        }

        /// <summary>
        /// The name is marshalled as a null-terminated UTF-16 string. pObjectId is by ref so the
        /// native side can write the id, and pDb may be the zero pointer AcDmUtils.getArrowId
        /// passes for a null database.
        /// </summary>
        [DllImport(acdb, CallingConvention = CallingConvention.StdCall, EntryPoint = "?getArrowId@AcDmUtil@@YA?AW4ErrorStatus@Acad@@PEB_WAEAVAcDbObjectId@@PEAVAcDbDatabase@@@Z")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int getArrowIdEx(
                [MarshalAs(UnmanagedType.LPWStr)] string name,
                ref IntPtr pObjectId,
                IntPtr pDb);


        public static string getRegistryProductRootKey(HostApplicationServices hostApplicationServices)
        {
            // Reads UserRegistryProductRootKey from the given services; a null argument throws
            // NullReferenceException.
            return hostApplicationServices.UserRegistryProductRootKey;
        }

        /// <summary>
        /// Sequential layout makes field order and size define the native memory image. Fields must
        /// not be reordered, added, removed or widened, even the private ones that only hold
        /// offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct AcColorSettings
        {   
            /// <summary>
            /// Only the first two fields are public; they hold the raw uint values the native call
            /// wrote.
            /// </summary>
            public uint dwGfxModelBkColor;
            public uint dwGfxLayoutBkColor;
            private uint dwPaperBkColor;
            private uint dwParallelBkColor;
            private uint dwBEditBkColor;
            private uint dwCmdLineBkColor;
            private uint dwPlotPrevBkColor;
            private uint dwSkyGradientZenithColor;
            private uint dwSkyGradientHorizonColor;
            private uint dwGroundGradientOriginColor;
            private uint dwGroundGradientHorizonColor;
            private uint dwEarthGradientAzimuthColor;
            private uint dwEarthGradientHorizonColor;
            private uint dwModelCrossHairColor;
            private uint dwLayoutCrossHairColor;
            private uint dwParallelCrossHairColor;
            private uint dwPerspectiveCrossHairColor;
            private uint dwBEditCrossHairColor;
            private uint dwParallelGridMajorLines;
            private uint dwPerspectiveGridMajorLines;
            private uint dwParallelGridMinorLines;
            private uint dwPerspectiveGridMinorLines;
            private uint dwParallelGridAxisLines;
            private uint dwPerspectiveGridAxisLines;
            private uint dwTextForeColor;
            private uint dwTextBkColor;
            private uint dwCmdLineForeColor;
            private uint dwCmdLineTempPromptBkColor;
            private uint dwCmdLineTempPromptTextColor;
            private uint dwCmdLineCmdOptKeywordColor;
            private uint dwCmdLineCmdOptBkColor;
            private uint dwCmdLineCmdOptHighlightedColor;
            private uint dwAutoTrackingVecColor;
            private uint dwLayoutATrackVecColor;
            private uint dwParallelATrackVecColor;
            private uint dwPerspectiveATrackVecColor;
            private uint dwBEditATrackVecColor;
            private uint dwModelASnapMarkerColor;
            private uint dwLayoutASnapMarkerColor;
            private uint dwParallelASnapMarkerColor;
            private uint dwPerspectiveASnapMarkerColor;
            private uint dwBEditASnapMarkerColor;
            private uint dwModelDftingTooltipColor;
            private uint dwLayoutDftingTooltipColor;
            private uint dwParallelDftingTooltipColor;
            private uint dwPerspectiveDftingTooltipColor;
            private uint dwBEditDftingTooltipColor;
            private uint dwModelDftingTooltipBkColor;
            private uint dwLayoutDftingTooltipBkColor;
            private uint dwParallelDftingTooltipBkColor;
            private uint dwPerspectiveDftingTooltipBkColor;
            private uint dwBEditDftingTooltipBkColor;
            private uint dwModelLightGlyphs;
            private uint dwLayoutLightGlyphs;
            private uint dwParallelLightGlyphs;
            private uint dwPerspectiveLightGlyphs;
            private uint dwBEditLightGlyphs;
            private uint dwModelLightHotspot;
            private uint dwLayoutLightHotspot;
            private uint dwParallelLightHotspot;
            private uint dwPerspectiveLightHotspot;
            private uint dwBEditLightHotspot;
            private uint dwModelLightFalloff;
            private uint dwLayoutLightFalloff;
            private uint dwParallelLightFalloff;
            private uint dwPerspectiveLightFalloff;
            private uint dwBEditLightFalloff;
            private uint dwModelLightStartLimit;
            private uint dwLayoutLightStartLimit;
            private uint dwParallelLightStartLimit;
            private uint dwPerspectiveLightStartLimit;
            private uint dwBEditLightStartLimit;
            private uint dwModelLightEndLimit;
            private uint dwLayoutLightEndLimit;
            private uint dwParallelLightEndLimit;
            private uint dwPerspectiveLightEndLimit;
            private uint dwBEditLightEndLimit;
            private uint dwModelCameraGlyphs;
            private uint dwLayoutCameraGlyphs;
            private uint dwParallelCameraGlyphs;
            private uint dwPerspectiveCameraGlyphs;
            private uint dwModelCameraFrustrum;
            private uint dwLayoutCameraFrustrum;
            private uint dwParallelCameraFrustrum;
            private uint dwPerspectiveCameraFrustrum;
            private uint dwModelCameraClipping;
            private uint dwLayoutCameraClipping;
            private uint dwParallelCameraClipping;
            private uint dwPerspectiveCameraClipping;
            /// <summary>
            /// Signed fields from here, still four bytes each. With 89 uint and 21 int fields the
            /// struct spans 110 × 4 = 440 bytes.
            /// </summary>
            private int nModelCrosshairUseTintXYZ;
            private int nLayoutCrosshairUseTintXYZ;
            private int nParallelCrosshairUseTintXYZ;
            private int nPerspectiveCrosshairUseTintXYZ;
            private int nBEditCrossHairUseTintXYZ;
            private int nModelATrackVecUseTintXYZ;
            private int nLayoutATrackVecUseTintXYZ;
            private int nParallelATrackVecUseTintXYZ;
            private int nPerspectiveATrackVecUseTintXYZ;
            private int nBEditATrackVecUseTintXYZ;
            private int nModelDftingTooltipBkUseTintXYZ;
            private int nLayoutDftingTooltipBkUseTintXYZ;
            private int nParallelDftingTooltipBkUseTintXYZ;
            private int nPerspectiveDftingTooltipBkUseTintXYZ;
            private int nBEditDftingTooltipBkUseTintXYZ;
            private int nParallelGridMajorLineTintXYZ;
            private int nPerspectiveGridMajorLineTintXYZ;
            private int nParallelGridMinorLineTintXYZ;
            private int nPerspectiveGridMinorLineTintXYZ;
            private int nParallelGridAxisLineTintXYZ;
            private int nPerspectiveGridAxisLineTintXYZ;
        }

        /// <summary>
        /// Raw imports whose arguments are native pointers or ads names; callers must pass live
        /// unmanaged objects such as an open entity's UnmanagedObject.
        /// </summary>
        internal static class ACAD
        {
            /// <summary>
            /// Both bool flags use default P/Invoke bool marshalling; the int result is the native
            /// return code, passed through unchanged.
            /// </summary>
            [DllImport("accore.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "?acedEditMTextInteractive@@YAHPEAVAcDbMText@@_N1@Z")]
            public static extern int acedEditMTextInteractive(IntPtr pMText, bool bUseNewUI, bool bAllowTabs);

            /// <summary>
            /// CS is an out struct: memory of AcColorSettings' size is handed over, filled natively
            /// and copied back, so the layout above must match.
            /// </summary>
            [DllImport("accore.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "?acedGetCurrentColors@@YAHPEAUAcColorSettings@@@Z")]
            internal static extern bool acedGetCurrentColors(out AcColorSettings CS);

            /// <summary>
            /// Retrieving the ads name of an object by its id
            /// </summary>
            /// <param name="adsName"></param>
            /// <param name="id"></param>
            /// <returns></returns>
            internal static ErrorStatus acdbGetAdsName(out long adsName, ObjectId id)
            {
                // Two-element buffer matching the two longs of an ads name; the array is filled in
                // place by the [Out] import.
                long[] name = new long[2];
                // The status is returned as is; adsName is assigned even when the call fails, so
                // it is meaningful only when es is OK.
                ErrorStatus es = acdbGetAdsNameEx(name, id);
                // Only element 0 is handed back; acedRedraw below takes the whole two-element
                // array, not this single value.
                adsName = name[0];
                return es;
            }

            /// <summary>
            /// The ObjectId struct is passed by value, and the long array is marshalled as a
            /// pointer the native side writes to.
            /// </summary>
            [DllImport("acdb24.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "?acdbGetAdsName@@YA?AW4ErrorStatus@Acad@@AEAY01_JVAcDbObjectId@@@Z")]
            private static extern ErrorStatus acdbGetAdsNameEx([Out] long[] adsName, ObjectId id);

            /// <summary>
            /// The first argument is the whole two-element ads name, as acdbGetAdsNameEx fills it.
            /// mode is passed through unchanged.
            /// </summary>
            [DllImport("accore.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "acedRedraw")]
            internal static extern int acedRedraw([In] long[] adsName, int mode);

        }
    }
}
