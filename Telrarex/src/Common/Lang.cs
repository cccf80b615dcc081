/*
 * Switches the Windows keyboard layout to suit text about to be edited, and later switches it
 * back. OnRLang looks at one character code: Cyrillic letters, digits or -1 select the installed
 * "Russian" layout, and anything else selects "US"; the layout active beforehand is remembered by
 * name. OFFLang then reselects the layout with that name. Switching happens only when
 * UserOptions.Instance.ShowRLang is set, and the two calls bracket an edit, as the in-place MText
 * editor wrapper does. The file also holds a static table of fixed GUID strings.
 */
using System.Windows.Forms;

namespace Telrarex.Common
{
    class Lang
    {
        #region Fields

        /// <summary>
        /// Created when the class is first used; Instance always returns this object.
        /// </summary>
        static Lang s_instance = new Lang();
        /// <summary>
        /// Layout name to restore in OFFLang; null means there is nothing to restore.
        /// </summary>
        string m_previousLanguageName;

        #endregion
        #region Properties

        public static Lang Instance
        {
            get
            {
                return s_instance;
            }
        }

        #endregion
        #region Methods

        public Lang()
        {
        }
        /// <summary>
        /// symb is a UTF-16 character code, or -1 when there is no character to look at; the MText
        /// editor wrapper passes -1 for empty text.
        /// </summary>
        public void OnRLang(int symb)
        {
            if (UserOptions.Instance.ShowRLang)
            {

                // 1040 to 1105 is the Cyrillic range U+0410 to U+0451. For example, 'Д' (1044) and
                // '5' (53) select the Russian layout, while 'A' (65) selects US.
                if ((symb >= 1040 && symb <= 1105) || symb == -1 || (symb >= '0' && symb <= '9'))
                {//if russian
                    // The loop does not stop at the first match. If no installed layout is named
                    // "Russian", neither the current layout nor the remembered name changes.
                    for (int i = 0; i < InputLanguage.InstalledInputLanguages.Count; i++)
                    {
                        if (InputLanguage.InstalledInputLanguages[i].LayoutName == "Russian")
                        {
                            // Saved just before switching, so OFFLang returns to whatever layout
                            // was active before this call.
                            m_previousLanguageName = InputLanguage.CurrentInputLanguage.LayoutName;
                            InputLanguage.CurrentInputLanguage = InputLanguage.InstalledInputLanguages[i];
                        }
                    }
                }
                else
                {//if not russian
                    for (int i = 0; i < InputLanguage.InstalledInputLanguages.Count; i++)
                    {
                        if (InputLanguage.InstalledInputLanguages[i].LayoutName == "US")
                        {
                            m_previousLanguageName = InputLanguage.CurrentInputLanguage.LayoutName;
                            InputLanguage.CurrentInputLanguage = InputLanguage.InstalledInputLanguages[i];
                        }
                    }
                }
            }
            else
            {
                // With the option off no switch was made, so clearing the name keeps OFFLang from
                // changing the layout.
                m_previousLanguageName = null;
            }
        }
        public void OFFLang()
        {
            // Restores by matching layout names; if the saved layout is no longer installed,
            // nothing changes. The saved name is not cleared here.
            if (m_previousLanguageName != null)
            {
                for (int i = 0; i < InputLanguage.InstalledInputLanguages.Count; i++)
                {
                    if (InputLanguage.InstalledInputLanguages[i].LayoutName == m_previousLanguageName)
                    {
                        InputLanguage.CurrentInputLanguage = InputLanguage.InstalledInputLanguages[i];
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// One fixed GUID string per field, shared as static members.
    /// </summary>
    internal static class List_of_Guids
    {
        #region Fields

        public static string AllocationRangeGuid = "7445b73a-20a3-47a0-83dd-fb564cd09a55";
        public static string AreaMarkGuid = "2c783b32-b389-4636-aeef-0b8906809abd";
        public static string BasicInscriptionGuid = "72f49406-de1a-4931-b0bf-fe8b678a39e1";
        public static string BoundingFormGuid = "8af3bc0f-0fc9-4cd4-9b3a-993f16d42fb1";
        public static string BreakingGuid = "7861a892-ff42-4fc0-bcf8-b6059c701ddf";
        public static string ChainLeaderGuid = "be560804-9721-40d9-afa8-9b0e6a6794a6";
        public static string CrestedLeaderGuid = "c2e2efab-16c2-493e-8f53-9f0b939fbf14";
        public static string DeadJointGuid = "bb3e6c4e-8006-4956-95ff-1f2d986f2b2f";
        public static string DipKeyGuid = "c4f0d014-5ae8-42e7-aefa-5eaf3c37b9d4";
        public static string EndMarkerGuid = "02c1b014-a1a3-49b0-9de2-61108ae10a1a";
        public static string FormatGuid = "ac7e9f26-99f0-41ff-a5b3-9ef0b8e40c73";
        public static string FragmentKeyGuid = "b9b4f5b7-0631-4919-a153-a781cd2b58cb";
        public static string HoleFillingGuid = "85f3aba7-f721-4101-ba9d-2a39b4643c32";
        public static string LevelMarkGuid = "4edad274-3142-4b55-ba32-e46571cab32a";
        public static string LevelMarkOnPlanGuid = "c047d445-d523-4ccc-b31d-44baa64ab9d5";
        public static string LineConstructionMarkGuid = "a7568af5-52de-4632-bbd0-875859c5b494";
        public static string NodalLeaderGuid = "2addea0e-5490-44bd-95ab-8cf726546699";
        public static string NodalSecantLeaderGuid = "6c05a3b6-a500-4d72-b5c9-4f4ff96681da";
        public static string NodeMarkGuid = "9d537013-3178-46d3-b47b-0a8b7f1d4895";
        public static string OrthogonalGridPlanGuid = "a2dd9fcf-2fdd-4cfe-b653-f2ac0038ab7d";
        public static string PolarGridPlanGuid = "d236cf1d-ea27-4b81-a45e-67b9b12e9b92";
        public static string PositionalLeaderGuid = "0984760c-7937-4bac-bfa5-6b66ed0c3ee3";
        public static string PositionalMarkGuid = "8b6d9821-e115-438c-b55f-7ab17d02f55f";
        public static string RevisionMarkGuid = "0e51e86f-a10a-4c28-840c-693043d86b94";
        public static string SectionGuid = "dbfe3d36-37ca-402c-9b8d-1144ed39f4b1";
        public static string SeparateAxisGuid = "3ede361e-8aac-4e9d-8d67-47826e07f395";
        public static string SpecificationsGuid = "b1cc4543-b20b-4876-955e-b2859dafdaf1";
        public static string StageLeaderGuid = "ea19079a-7ebd-4d5a-88d8-06a69640b89c";
        public static string ViewGuid = "9daf993a-5a95-4f5d-82bd-0cc553a59e95";
        public static string ViewLabelGuid = "26aa2a3b-8564-467d-9f56-70b82d9df9ef";
        public static string WeldAssemblyGuid = "428e99bf-4547-4bae-b11b-3a3b2b429e19";
        public static string WeldJointGuid = "f20c96a6-bc9a-4b2c-a500-463c1bb897a1";
        public static string WeldLegGuid = "b773ac0d-3ae0-46ed-b5de-20ba136334fd";

        #endregion
    }
}
