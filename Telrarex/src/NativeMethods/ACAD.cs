/*
 * These are P/Invoke bindings to two functions exported by the AutoCAD host executable. One is
 * handed a pointer to a native text object for interactive editing. The other copies the current
 * display color settings into a managed struct. That struct mirrors the native settings record
 * field by field, so the values read back are only correct while its layout matches the one the
 * host writes. Neither binding holds state, and there is no required call order.
 */
#region Using directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace Telrarex.NativeMethods
{
    /// <summary>
    /// Each entry point is given as the exact exported symbol name. If the running host does not
    /// export that symbol, the first call to that method throws EntryPointNotFoundException.
    /// </summary>
    internal static class ACAD
    {
        /// <summary>
        /// CharSet.None has no effect here, because neither function takes string arguments.
        /// </summary>
        [DllImport(
           "acad.exe",
           CallingConvention = CallingConvention.StdCall,
           CharSet = CharSet.None,
           EntryPoint = "?acedEditMTextInteractive@@YAHPEAVAcDbMText@@_N1@Z")]
        public static extern int acedEditMTextInteractive(IntPtr pMText, bool bUseNewUI, bool bAllowTabs);

        [DllImport(
           "acad.exe",
           CallingConvention = CallingConvention.StdCall,
           CharSet = CharSet.None,
           EntryPoint = "?acedGetCurrentColors@@YAHPEAUAcColorSettings@@@Z")]
        internal static extern bool acedGetCurrentColors(out AcColorSettings CS);
    }

    /// <summary>
    /// There is no StructLayout attribute, so C# uses sequential layout. Fields sit in declaration
    /// order, each four bytes, with no padding between them. Adding, removing or reordering any
    /// field shifts every later offset and misaligns the values read back.
    /// </summary>
    internal struct AcColorSettings
    {
        /// <summary>
        /// Only the model and layout background colors are public. The remaining fields are private
        /// and keep their places so that these two, and all later offsets, line up with the native
        /// record.
        /// </summary>
        public uint dwGfxModelBkColor;
        public uint dwGfxLayoutBkColor;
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
        /// From here the fields are signed int rather than uint. Both types are four bytes, so the
        /// change does not affect any offset.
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
        /// <summary>
        /// This is the last field. The struct's total size is the sum of every four-byte field
        /// declared above it.
        /// </summary>
        private int nPerspectiveGridAxisLineTintXYZ;
    }
}
