namespace Telrarex.Commands {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и прочего.
    /// </summary>
    // Этот класс был автоматически создан системой, например ResGenerator или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX, а затем перезапустите ResGenerator
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Commands {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Commands() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telrarex.Commands.Commands", typeof(Commands).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; About.
        /// </summary>
        internal static string sibAbout_id {
            get {
                return ResourceManager.GetString("sibAbout_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Allocation Range.
        /// </summary>
        internal static string sibAllocationRange_id {
            get {
                return ResourceManager.GetString("sibAllocationRange_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Area Mark.
        /// </summary>
        internal static string sibAreaMark_id {
            get {
                return ResourceManager.GetString("sibAreaMark_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Get Associative Objects.
        /// </summary>
        internal static string sibAssoc_id {
            get {
                return ResourceManager.GetString("sibAssoc_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Draw Basic Inscription.
        /// </summary>
        internal static string sibBasicInscription_id {
            get {
                return ResourceManager.GetString("sibBasicInscription_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Bounding Form.
        /// </summary>
        internal static string sibBoundingForm_id {
            get {
                return ResourceManager.GetString("sibBoundingForm_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Draw Breaking.
        /// </summary>
        internal static string sibBreaking_id {
            get {
                return ResourceManager.GetString("sibBreaking_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Chain Leader.
        /// </summary>
        internal static string sibChainLeader_id {
            get {
                return ResourceManager.GetString("sibChainLeader_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Vert. Elem. Number and Name.
        /// </summary>
        internal static string sibCrestedLeader_id {
            get {
                return ResourceManager.GetString("sibCrestedLeader_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Dead Joint.
        /// </summary>
        internal static string sibDeadJoint_id {
            get {
                return ResourceManager.GetString("sibDeadJoint_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Dead Joint Edit.
        /// </summary>
        internal static string sibDeadJointEdit_id {
            get {
                return ResourceManager.GetString("sibDeadJointEdit_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Dip Mark.
        /// </summary>
        internal static string sibDipMark_id {
            get {
                return ResourceManager.GetString("sibDipMark_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Edit Dictionary.
        /// </summary>
        internal static string sibEditDictionary_id {
            get {
                return ResourceManager.GetString("sibEditDictionary_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Draw End Marker.
        /// </summary>
        internal static string sibEndMarker_id {
            get {
                return ResourceManager.GetString("sibEndMarker_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Edit End Marker.
        /// </summary>
        internal static string sibEndMarkerEdit_id {
            get {
                return ResourceManager.GetString("sibEndMarkerEdit_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Draw Title Block.
        /// </summary>
        internal static string sibFormat_id {
            get {
                return ResourceManager.GetString("sibFormat_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Fragment Mark.
        /// </summary>
        internal static string sibFragmentMark_id {
            get {
                return ResourceManager.GetString("sibFragmentMark_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Linetype GOST.
        /// </summary>
        internal static string sibGOSTLinetype_id {
            get {
                return ResourceManager.GetString("sibGOSTLinetype_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Help.
        /// </summary>
        internal static string sibHelp_id {
            get {
                return ResourceManager.GetString("sibHelp_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Hole Filling.
        /// </summary>
        internal static string sibHoleFilling_id {
            get {
                return ResourceManager.GetString("sibHoleFilling_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Level Mark.
        /// </summary>
        internal static string sibLevelMark_id {
            get {
                return ResourceManager.GetString("sibLevelMark_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Level Mark on Plan.
        /// </summary>
        internal static string sibLevelMarkOnPlan_id {
            get {
                return ResourceManager.GetString("sibLevelMarkOnPlan_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Line Construction Mark.
        /// </summary>
        internal static string sibLineConstructionMark_id {
            get {
                return ResourceManager.GetString("sibLineConstructionMark_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Nodal Leader.
        /// </summary>
        internal static string sibNodalLeader_id {
            get {
                return ResourceManager.GetString("sibNodalLeader_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Nodal Secant Leader.
        /// </summary>
        internal static string sibNodalSecantLeader_id {
            get {
                return ResourceManager.GetString("sibNodalSecantLeader_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Draw Node Mark.
        /// </summary>
        internal static string sibNodeMark_id {
            get {
                return ResourceManager.GetString("sibNodeMark_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Not Implemented Yet !!!.
        /// </summary>
        internal static string sibNotImplementedYet_id {
            get {
                return ResourceManager.GetString("sibNotImplementedYet_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; OGP Edit.
        /// </summary>
        internal static string sibOGPEdit_id {
            get {
                return ResourceManager.GetString("sibOGPEdit_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; OGP Orientation marker edit.
        /// </summary>
        internal static string sibOGPOrientationMarkerEdit_id {
            get {
                return ResourceManager.GetString("sibOGPOrientationMarkerEdit_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Options.
        /// </summary>
        internal static string sibOptions_id {
            get {
                return ResourceManager.GetString("sibOptions_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; OGP.
        /// </summary>
        internal static string sibOrthogonalGridPlan_id {
            get {
                return ResourceManager.GetString("sibOrthogonalGridPlan_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; PGP Edit.
        /// </summary>
        internal static string sibPGPEdit_id {
            get {
                return ResourceManager.GetString("sibPGPEdit_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; PGP Orientation marker edit.
        /// </summary>
        internal static string sibPGPOrientationMarkerEdit_id {
            get {
                return ResourceManager.GetString("sibPGPOrientationMarkerEdit_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; PGP.
        /// </summary>
        internal static string sibPolarGridPlan_id {
            get {
                return ResourceManager.GetString("sibPolarGridPlan_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Positional Leader.
        /// </summary>
        internal static string sibPositionalLeader_id {
            get {
                return ResourceManager.GetString("sibPositionalLeader_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Positional Mark.
        /// </summary>
        internal static string sibPositionalMark_id {
            get {
                return ResourceManager.GetString("sibPositionalMark_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Properties.
        /// </summary>
        internal static string sibProperties_id {
            get {
                return ResourceManager.GetString("sibProperties_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Purge Styles.
        /// </summary>
        internal static string sibPurgeStyles_id {
            get {
                return ResourceManager.GetString("sibPurgeStyles_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Register.
        /// </summary>
        internal static string sibRegister_id {
            get {
                return ResourceManager.GetString("sibRegister_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Register Table.
        /// </summary>
        internal static string sibRegisterTable_id {
            get {
                return ResourceManager.GetString("sibRegisterTable_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Revision Mark.
        /// </summary>
        internal static string sibRevisionMark_id {
            get {
                return ResourceManager.GetString("sibRevisionMark_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; SA Edit.
        /// </summary>
        internal static string sibSAEdit_id {
            get {
                return ResourceManager.GetString("sibSAEdit_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; SA Orientation marker edit.
        /// </summary>
        internal static string sibSAOrientationMarkerEdit_id {
            get {
                return ResourceManager.GetString("sibSAOrientationMarkerEdit_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Section.
        /// </summary>
        internal static string sibSection_id {
            get {
                return ResourceManager.GetString("sibSection_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Separate Axis.
        /// </summary>
        internal static string sibSeparateAxis_id {
            get {
                return ResourceManager.GetString("sibSeparateAxis_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Stage Leader.
        /// </summary>
        internal static string sibStageLeader_id {
            get {
                return ResourceManager.GetString("sibStageLeader_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Styles.
        /// </summary>
        internal static string sibStyles_id {
            get {
                return ResourceManager.GetString("sibStyles_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Technical Notes.
        /// </summary>
        internal static string sibTechnicalNotes_id {
            get {
                return ResourceManager.GetString("sibTechnicalNotes_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Toggle Overrule.
        /// </summary>
        internal static string sibToggleOverrule_id {
            get {
                return ResourceManager.GetString("sibToggleOverrule_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Toggle between table and form mode.
        /// </summary>
        internal static string sibToTable_id {
            get {
                return ResourceManager.GetString("sibToTable_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Unregister.
        /// </summary>
        internal static string sibUnregister_id {
            get {
                return ResourceManager.GetString("sibUnregister_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; View.
        /// </summary>
        internal static string sibView_id {
            get {
                return ResourceManager.GetString("sibView_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; View Label.
        /// </summary>
        internal static string sibViewLabel_id {
            get {
                return ResourceManager.GetString("sibViewLabel_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Weld Assembly.
        /// </summary>
        internal static string sibWeldAssembly_id {
            get {
                return ResourceManager.GetString("sibWeldAssembly_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Weld Joint.
        /// </summary>
        internal static string sibWeldJoint_id {
            get {
                return ResourceManager.GetString("sibWeldJoint_id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на SPDS3D your_drawing_name?&gt; Weld Leg.
        /// </summary>
        internal static string sibWeldLeg_id {
            get {
                return ResourceManager.GetString("sibWeldLeg_id", resourceCulture);
            }
        }
    }
}
