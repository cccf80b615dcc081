namespace Telrarex.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telrarex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Abort {
            get {
                return ResourceManager.GetString("Abort", resourceCulture);
            }
        }
        
        public static string AF_intinv {
            get {
                return ResourceManager.GetString("AF_intinv", resourceCulture);
            }
        }
        
        public static string AF_intvis {
            get {
                return ResourceManager.GetString("AF_intvis", resourceCulture);
            }
        }
        
        public static string AF_solinv {
            get {
                return ResourceManager.GetString("AF_solinv", resourceCulture);
            }
        }
        
        public static string AF_solvis {
            get {
                return ResourceManager.GetString("AF_solvis", resourceCulture);
            }
        }
        
        public static string AllocationRange {
            get {
                return ResourceManager.GetString("AllocationRange", resourceCulture);
            }
        }
        
        public static string AM_Contour {
            get {
                return ResourceManager.GetString("AM_Contour", resourceCulture);
            }
        }
        
        public static string AM_DetectIslands {
            get {
                return ResourceManager.GetString("AM_DetectIslands", resourceCulture);
            }
        }
        
        public static string AM_intinv {
            get {
                return ResourceManager.GetString("AM_intinv", resourceCulture);
            }
        }
        
        public static string AM_intvis {
            get {
                return ResourceManager.GetString("AM_intvis", resourceCulture);
            }
        }
        
        public static string AM_Point {
            get {
                return ResourceManager.GetString("AM_Point", resourceCulture);
            }
        }
        
        public static string AM_Points {
            get {
                return ResourceManager.GetString("AM_Points", resourceCulture);
            }
        }
        
        public static string AM_SelectContuorPointOr_ {
            get {
                return ResourceManager.GetString("AM_SelectContuorPointOr_", resourceCulture);
            }
        }
        
        public static string AM_solinv {
            get {
                return ResourceManager.GetString("AM_solinv", resourceCulture);
            }
        }
        
        public static string AM_solvis {
            get {
                return ResourceManager.GetString("AM_solvis", resourceCulture);
            }
        }
        
        public static string AM_SpecInContour {
            get {
                return ResourceManager.GetString("AM_SpecInContour", resourceCulture);
            }
        }
        
        public static string Angular2Plates {
            get {
                return ResourceManager.GetString("Angular2Plates", resourceCulture);
            }
        }
        
        public static string AngularOneSided {
            get {
                return ResourceManager.GetString("AngularOneSided", resourceCulture);
            }
        }
        
        public static string AngularTwoSided {
            get {
                return ResourceManager.GetString("AngularTwoSided", resourceCulture);
            }
        }
        
        public static string ApplicationIsNotRegistered {
            get {
                return ResourceManager.GetString("ApplicationIsNotRegistered", resourceCulture);
            }
        }
        
        public static string ApplicationLegacyName {
            get {
                return ResourceManager.GetString("ApplicationLegacyName", resourceCulture);
            }
        }
        
        public static string AreaMark {
            get {
                return ResourceManager.GetString("AreaMark", resourceCulture);
            }
        }
        
        public static string ArrowHeadSize {
            get {
                return ResourceManager.GetString("ArrowHeadSize", resourceCulture);
            }
        }
        
        public static string ArrowHeadType {
            get {
                return ResourceManager.GetString("ArrowHeadType", resourceCulture);
            }
        }
        
        public static string ArrowHeadType_None {
            get {
                return ResourceManager.GetString("ArrowHeadType_None", resourceCulture);
            }
        }
        
        public static string ArrowWidth {
            get {
                return ResourceManager.GetString("ArrowWidth", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap AssemblyOff {
            get {
                object obj = ResourceManager.GetObject("AssemblyOff", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap AssemblyOn {
            get {
                object obj = ResourceManager.GetObject("AssemblyOn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string BarLength {
            get {
                return ResourceManager.GetString("BarLength", resourceCulture);
            }
        }
        
        public static string BasicInscription {
            get {
                return ResourceManager.GetString("BasicInscription", resourceCulture);
            }
        }
        
        public static string BasicInscriptionFormTitle {
            get {
                return ResourceManager.GetString("BasicInscriptionFormTitle", resourceCulture);
            }
        }
        
        public static string BF_intinv {
            get {
                return ResourceManager.GetString("BF_intinv", resourceCulture);
            }
        }
        
        public static string BF_intvis {
            get {
                return ResourceManager.GetString("BF_intvis", resourceCulture);
            }
        }
        
        public static string BF_solinv {
            get {
                return ResourceManager.GetString("BF_solinv", resourceCulture);
            }
        }
        
        public static string BF_solvis {
            get {
                return ResourceManager.GetString("BF_solvis", resourceCulture);
            }
        }
        
        public static string BI_EnterInsertionPoint {
            get {
                return ResourceManager.GetString("BI_EnterInsertionPoint", resourceCulture);
            }
        }
        
        public static string BI_EntityIsNotAFormat {
            get {
                return ResourceManager.GetString("BI_EntityIsNotAFormat", resourceCulture);
            }
        }
        
        public static string BI_SelectFormat {
            get {
                return ResourceManager.GetString("BI_SelectFormat", resourceCulture);
            }
        }
        
        public static string Black {
            get {
                return ResourceManager.GetString("Black", resourceCulture);
            }
        }
        
        public static string BM_intinv {
            get {
                return ResourceManager.GetString("BM_intinv", resourceCulture);
            }
        }
        
        public static string BM_intvis {
            get {
                return ResourceManager.GetString("BM_intvis", resourceCulture);
            }
        }
        
        public static string BM_solinv {
            get {
                return ResourceManager.GetString("BM_solinv", resourceCulture);
            }
        }
        
        public static string BM_solvis {
            get {
                return ResourceManager.GetString("BM_solvis", resourceCulture);
            }
        }
        
        public static string BoundingForm {
            get {
                return ResourceManager.GetString("BoundingForm", resourceCulture);
            }
        }
        
        public static string BoundingFormBulgeCoefficient {
            get {
                return ResourceManager.GetString("BoundingFormBulgeCoefficient", resourceCulture);
            }
        }
        
        public static string BoundingFormElementHeight {
            get {
                return ResourceManager.GetString("BoundingFormElementHeight", resourceCulture);
            }
        }
        
        public static string BoundingFormGroundStripeAngle {
            get {
                return ResourceManager.GetString("BoundingFormGroundStripeAngle", resourceCulture);
            }
        }
        
        public static string BoundingFormGroundStripeHeight {
            get {
                return ResourceManager.GetString("BoundingFormGroundStripeHeight", resourceCulture);
            }
        }
        
        public static string BoundingFormGroundStripeStep {
            get {
                return ResourceManager.GetString("BoundingFormGroundStripeStep", resourceCulture);
            }
        }
        
        public static string BoundingFormHatchStripeAngle {
            get {
                return ResourceManager.GetString("BoundingFormHatchStripeAngle", resourceCulture);
            }
        }
        
        public static string BoundingFormHatchStripeHeight {
            get {
                return ResourceManager.GetString("BoundingFormHatchStripeHeight", resourceCulture);
            }
        }
        
        public static string BoundingFormHatchStripeStep {
            get {
                return ResourceManager.GetString("BoundingFormHatchStripeStep", resourceCulture);
            }
        }
        
        public static string BoundingForming {
            get {
                return ResourceManager.GetString("BoundingForming", resourceCulture);
            }
        }
        
        public static string BoundingFormLineWidth {
            get {
                return ResourceManager.GetString("BoundingFormLineWidth", resourceCulture);
            }
        }
        
        public static string BoundingFormSpaceLength {
            get {
                return ResourceManager.GetString("BoundingFormSpaceLength", resourceCulture);
            }
        }
        
        public static string BoundingFormStepCoefficient {
            get {
                return ResourceManager.GetString("BoundingFormStepCoefficient", resourceCulture);
            }
        }
        
        public static string BoundingFormStripeHeight {
            get {
                return ResourceManager.GetString("BoundingFormStripeHeight", resourceCulture);
            }
        }
        
        public static string BoundingFormStripeLength {
            get {
                return ResourceManager.GetString("BoundingFormStripeLength", resourceCulture);
            }
        }
        
        public static string BoundingFormStripeStep {
            get {
                return ResourceManager.GetString("BoundingFormStripeStep", resourceCulture);
            }
        }
        
        public static string BraceRadius {
            get {
                return ResourceManager.GetString("BraceRadius", resourceCulture);
            }
        }
        
        public static string Breaking {
            get {
                return ResourceManager.GetString("Breaking", resourceCulture);
            }
        }
        
        public static string BreakingTooThin {
            get {
                return ResourceManager.GetString("BreakingTooThin", resourceCulture);
            }
        }
        
        public static string Butt2Plates {
            get {
                return ResourceManager.GetString("Butt2Plates", resourceCulture);
            }
        }
        
        public static string ButtOneSided {
            get {
                return ResourceManager.GetString("ButtOneSided", resourceCulture);
            }
        }
        
        public static string ButtTwoSided {
            get {
                return ResourceManager.GetString("ButtTwoSided", resourceCulture);
            }
        }
        
        public static string ByBlock {
            get {
                return ResourceManager.GetString("ByBlock", resourceCulture);
            }
        }
        
        public static string ByLayer {
            get {
                return ResourceManager.GetString("ByLayer", resourceCulture);
            }
        }
        
        public static string ByLongSide {
            get {
                return ResourceManager.GetString("ByLongSide", resourceCulture);
            }
        }
        
        public static string ByShortSide {
            get {
                return ResourceManager.GetString("ByShortSide", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CannotCreateWeldAssemblyForSpecifiedObjects {
            get {
                return ResourceManager.GetString("CannotCreateWeldAssemblyForSpecifiedObjects", resourceCulture);
            }
        }
        
        public static string CannotCreateWeldLeg {
            get {
                return ResourceManager.GetString("CannotCreateWeldLeg", resourceCulture);
            }
        }
        
        public static string CannotDeletePredefinedStyle {
            get {
                return ResourceManager.GetString("CannotDeletePredefinedStyle", resourceCulture);
            }
        }
        
        public static string CannotDeleteReferencedStyle {
            get {
                return ResourceManager.GetString("CannotDeleteReferencedStyle", resourceCulture);
            }
        }
        
        public static string CannotEditReferencedStyle {
            get {
                return ResourceManager.GetString("CannotEditReferencedStyle", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Catet32 {
            get {
                object obj = ResourceManager.GetObject("Catet32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string CenterAlignment {
            get {
                return ResourceManager.GetString("CenterAlignment", resourceCulture);
            }
        }
        
        public static string ChainLeader {
            get {
                return ResourceManager.GetString("ChainLeader", resourceCulture);
            }
        }
        
        public static string ChangedStyleIsUsed {
            get {
                return ResourceManager.GetString("ChangedStyleIsUsed", resourceCulture);
            }
        }
        
        public static string ChooseArrowheadType {
            get {
                return ResourceManager.GetString("ChooseArrowheadType", resourceCulture);
            }
        }
        
        public static string ChooseBetweenAssemblyTypesByPressingSpaceOrAccept {
            get {
                return ResourceManager.GetString("ChooseBetweenAssemblyTypesByPressingSpaceOrAccept", resourceCulture);
            }
        }
        
        public static string ChooseFillingType {
            get {
                return ResourceManager.GetString("ChooseFillingType", resourceCulture);
            }
        }
        
        public static string ChooseLinesToShowingFirstSecondBoth {
            get {
                return ResourceManager.GetString("ChooseLinesToShowingFirstSecondBoth", resourceCulture);
            }
        }
        
        public static string ChooseMarkerType {
            get {
                return ResourceManager.GetString("ChooseMarkerType", resourceCulture);
            }
        }
        
        public static string ChooseMaskingTypeOfBreaking {
            get {
                return ResourceManager.GetString("ChooseMaskingTypeOfBreaking", resourceCulture);
            }
        }
        
        public static string ChoosePresentationType {
            get {
                return ResourceManager.GetString("ChoosePresentationType", resourceCulture);
            }
        }
        
        public static string ChooseTextAlignment {
            get {
                return ResourceManager.GetString("ChooseTextAlignment", resourceCulture);
            }
        }
        
        public static string ChooseTypeLinearCUrvilinearCYlindrical {
            get {
                return ResourceManager.GetString("ChooseTypeLinearCUrvilinearCYlindrical", resourceCulture);
            }
        }
        
        public static string CircleRadius {
            get {
                return ResourceManager.GetString("CircleRadius", resourceCulture);
            }
        }
        
        public static string Cog {
            get {
                return ResourceManager.GetString("Cog", resourceCulture);
            }
        }
        
        public static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteFolderItem {
            get {
                return ResourceManager.GetString("ConfirmDeleteFolderItem", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteTextItem {
            get {
                return ResourceManager.GetString("ConfirmDeleteTextItem", resourceCulture);
            }
        }
        
        public static string ContinueBaseLine {
            get {
                return ResourceManager.GetString("ContinueBaseLine", resourceCulture);
            }
        }
        
        public static string ContinueLeg {
            get {
                return ResourceManager.GetString("ContinueLeg", resourceCulture);
            }
        }
        
        public static string Corner {
            get {
                return ResourceManager.GetString("Corner", resourceCulture);
            }
        }
        
        public static string CreateFormat {
            get {
                return ResourceManager.GetString("CreateFormat", resourceCulture);
            }
        }
        
        public static string CrestedLeader {
            get {
                return ResourceManager.GetString("CrestedLeader", resourceCulture);
            }
        }
        
        public static string CuixPath {
            get {
                return ResourceManager.GetString("CuixPath", resourceCulture);
            }
        }
        
        public static string CurrentLayerName {
            get {
                return ResourceManager.GetString("CurrentLayerName", resourceCulture);
            }
        }
        
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        public static string Cut {
            get {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }
        
        public static string DeadJoint {
            get {
                return ResourceManager.GetString("DeadJoint", resourceCulture);
            }
        }
        
        public static string DeadJointGOST {
            get {
                return ResourceManager.GetString("DeadJointGOST", resourceCulture);
            }
        }
        
        public static string DeadJointStyle {
            get {
                return ResourceManager.GetString("DeadJointStyle", resourceCulture);
            }
        }
        
        public static string DecimalSeparator {
            get {
                return ResourceManager.GetString("DecimalSeparator", resourceCulture);
            }
        }
        
        public static string DefaultLeaderText {
            get {
                return ResourceManager.GetString("DefaultLeaderText", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap DeleteStyle {
            get {
                object obj = ResourceManager.GetObject("DeleteStyle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string DeletingStyleIsUsed {
            get {
                return ResourceManager.GetString("DeletingStyleIsUsed", resourceCulture);
            }
        }
        
        public static string DimensionOffset {
            get {
                return ResourceManager.GetString("DimensionOffset", resourceCulture);
            }
        }
        
        public static string DimensionsStyleName {
            get {
                return ResourceManager.GetString("DimensionsStyleName", resourceCulture);
            }
        }
        
        public static string DimensionStep {
            get {
                return ResourceManager.GetString("DimensionStep", resourceCulture);
            }
        }
        
        public static string DipMark {
            get {
                return ResourceManager.GetString("DipMark", resourceCulture);
            }
        }
        
        public static string DJ_GOST_19249_73 {
            get {
                return ResourceManager.GetString("DJ_GOST_19249_73", resourceCulture);
            }
        }
        
        public static string DJ_GOST_5264_80 {
            get {
                return ResourceManager.GetString("DJ_GOST_5264_80", resourceCulture);
            }
        }
        
        public static string DJ_SpecifyTypeOFWeldJoint {
            get {
                return ResourceManager.GetString("DJ_SpecifyTypeOFWeldJoint", resourceCulture);
            }
        }
        
        public static string DJ_STO_36554501_003_2006 {
            get {
                return ResourceManager.GetString("DJ_STO_36554501_003_2006", resourceCulture);
            }
        }
        
        public static string DJ_Type2 {
            get {
                return ResourceManager.GetString("DJ_Type2", resourceCulture);
            }
        }
        
        public static string DJ_Type3 {
            get {
                return ResourceManager.GetString("DJ_Type3", resourceCulture);
            }
        }
        
        public static string DJ_ZigZag {
            get {
                return ResourceManager.GetString("DJ_ZigZag", resourceCulture);
            }
        }
        
        public static string Dot {
            get {
                return ResourceManager.GetString("Dot", resourceCulture);
            }
        }
        
        public static string DrawingStr {
            get {
                return ResourceManager.GetString("DrawingStr", resourceCulture);
            }
        }
        
        public static string E_AcTextAlignmentType {
            get {
                return ResourceManager.GetString("E_AcTextAlignmentType", resourceCulture);
            }
        }
        
        public static string E_AreaMarkType {
            get {
                return ResourceManager.GetString("E_AreaMarkType", resourceCulture);
            }
        }
        
        public static string E_ArrowHeadType {
            get {
                return ResourceManager.GetString("E_ArrowHeadType", resourceCulture);
            }
        }
        
        public static string E_BoundingFormType {
            get {
                return ResourceManager.GetString("E_BoundingFormType", resourceCulture);
            }
        }
        
        public static string E_BreakingLines {
            get {
                return ResourceManager.GetString("E_BreakingLines", resourceCulture);
            }
        }
        
        public static string E_BreakingType {
            get {
                return ResourceManager.GetString("E_BreakingType", resourceCulture);
            }
        }
        
        public static string E_ContentAttachmentType {
            get {
                return ResourceManager.GetString("E_ContentAttachmentType", resourceCulture);
            }
        }
        
        public static string E_DipKeyUnits {
            get {
                return ResourceManager.GetString("E_DipKeyUnits", resourceCulture);
            }
        }
        
        public static string E_EndMarkerType {
            get {
                return ResourceManager.GetString("E_EndMarkerType", resourceCulture);
            }
        }
        
        public static string E_FormatDesignation {
            get {
                return ResourceManager.GetString("E_FormatDesignation", resourceCulture);
            }
        }
        
        public static string E_FormatOrientation {
            get {
                return ResourceManager.GetString("E_FormatOrientation", resourceCulture);
            }
        }
        
        public static string E_GridShowDimensions {
            get {
                return ResourceManager.GetString("E_GridShowDimensions", resourceCulture);
            }
        }
        
        public static string E_GridShowMarkers {
            get {
                return ResourceManager.GetString("E_GridShowMarkers", resourceCulture);
            }
        }
        
        public static string E_HatchPattern {
            get {
                return ResourceManager.GetString("E_HatchPattern", resourceCulture);
            }
        }
        
        public static string E_HoleFillingType {
            get {
                return ResourceManager.GetString("E_HoleFillingType", resourceCulture);
            }
        }
        
        public static string E_KindJointSymbol {
            get {
                return ResourceManager.GetString("E_KindJointSymbol", resourceCulture);
            }
        }
        
        public static string E_LevelMarkMarkerDir {
            get {
                return ResourceManager.GetString("E_LevelMarkMarkerDir", resourceCulture);
            }
        }
        
        public static string E_LevelMarkOnPlanBorderType {
            get {
                return ResourceManager.GetString("E_LevelMarkOnPlanBorderType", resourceCulture);
            }
        }
        
        public static string E_NodalSecantLeaderDashType {
            get {
                return ResourceManager.GetString("E_NodalSecantLeaderDashType", resourceCulture);
            }
        }
        
        public static string E_PositionalMarkForm {
            get {
                return ResourceManager.GetString("E_PositionalMarkForm", resourceCulture);
            }
        }
        
        public static string E_RevisionMarkAngularStep {
            get {
                return ResourceManager.GetString("E_RevisionMarkAngularStep", resourceCulture);
            }
        }
        
        public static string E_SectionLookDirection {
            get {
                return ResourceManager.GetString("E_SectionLookDirection", resourceCulture);
            }
        }
        
        public static string E_SeparateAxisMarkerDecoration {
            get {
                return ResourceManager.GetString("E_SeparateAxisMarkerDecoration", resourceCulture);
            }
        }
        
        public static string E_SeparateAxisShowMarkers {
            get {
                return ResourceManager.GetString("E_SeparateAxisShowMarkers", resourceCulture);
            }
        }
        
        public static string E_SubsidiarySign {
            get {
                return ResourceManager.GetString("E_SubsidiarySign", resourceCulture);
            }
        }
        
        public static string E_WeldJointType {
            get {
                return ResourceManager.GetString("E_WeldJointType", resourceCulture);
            }
        }
        
        public static string EndMarker {
            get {
                return ResourceManager.GetString("EndMarker", resourceCulture);
            }
        }
        
        public static string EndMarkersFormTitle {
            get {
                return ResourceManager.GetString("EndMarkersFormTitle", resourceCulture);
            }
        }
        
        public static string EnterBasePoint {
            get {
                return ResourceManager.GetString("EnterBasePoint", resourceCulture);
            }
        }
        
        public static string EnterBasePointOrSelect {
            get {
                return ResourceManager.GetString("EnterBasePointOrSelect", resourceCulture);
            }
        }
        
        public static string EnterBoundaryPoint {
            get {
                return ResourceManager.GetString("EnterBoundaryPoint", resourceCulture);
            }
        }
        
        public static string EnterContentPosition {
            get {
                return ResourceManager.GetString("EnterContentPosition", resourceCulture);
            }
        }
        
        public static string EnterContentsPositionOrNodenameSheetnumbernOdeaddress {
            get {
                return ResourceManager.GetString("EnterContentsPositionOrNodenameSheetnumbernOdeaddress", resourceCulture);
            }
        }
        
        public static string EnterFirstBoundaryPoint {
            get {
                return ResourceManager.GetString("EnterFirstBoundaryPoint", resourceCulture);
            }
        }
        
        public static string EnterFirstPointOrTypeLines {
            get {
                return ResourceManager.GetString("EnterFirstPointOrTypeLines", resourceCulture);
            }
        }
        
        public static string EnterInsertionPoint {
            get {
                return ResourceManager.GetString("EnterInsertionPoint", resourceCulture);
            }
        }
        
        public static string EnterMarkerPoint {
            get {
                return ResourceManager.GetString("EnterMarkerPoint", resourceCulture);
            }
        }
        
        public static string EnterNodeAddress {
            get {
                return ResourceManager.GetString("EnterNodeAddress", resourceCulture);
            }
        }
        
        public static string EnterNodeCenter {
            get {
                return ResourceManager.GetString("EnterNodeCenter", resourceCulture);
            }
        }
        
        public static string EnterNodeName {
            get {
                return ResourceManager.GetString("EnterNodeName", resourceCulture);
            }
        }
        
        public static string EnterSecondBoundaryPoint {
            get {
                return ResourceManager.GetString("EnterSecondBoundaryPoint", resourceCulture);
            }
        }
        
        public static string EnterSecondPoint {
            get {
                return ResourceManager.GetString("EnterSecondPoint", resourceCulture);
            }
        }
        
        public static string EnterSheetNumber {
            get {
                return ResourceManager.GetString("EnterSheetNumber", resourceCulture);
            }
        }
        
        public static string EnterSkewPoint {
            get {
                return ResourceManager.GetString("EnterSkewPoint", resourceCulture);
            }
        }
        
        public static string EnterStartPoint {
            get {
                return ResourceManager.GetString("EnterStartPoint", resourceCulture);
            }
        }
        
        public static string Entity {
            get {
                return ResourceManager.GetString("Entity", resourceCulture);
            }
        }
        
        public static string EntityIsLocatedOnDifferentPlane {
            get {
                return ResourceManager.GetString("EntityIsLocatedOnDifferentPlane", resourceCulture);
            }
        }
        
        public static string EntityIsNotAMultileader {
            get {
                return ResourceManager.GetString("EntityIsNotAMultileader", resourceCulture);
            }
        }
        
        public static string EntityIsNotAPolylineOrABoundingForm {
            get {
                return ResourceManager.GetString("EntityIsNotAPolylineOrABoundingForm", resourceCulture);
            }
        }
        
        public static string EntityIsNotAPolylineOrASection {
            get {
                return ResourceManager.GetString("EntityIsNotAPolylineOrASection", resourceCulture);
            }
        }
        
        public static string EntityIsNotAPolylineOrAWeldJoint {
            get {
                return ResourceManager.GetString("EntityIsNotAPolylineOrAWeldJoint", resourceCulture);
            }
        }
        
        public static string EntityIsNotBolt {
            get {
                return ResourceManager.GetString("EntityIsNotBolt", resourceCulture);
            }
        }
        
        public static string EntityIsNotCurve {
            get {
                return ResourceManager.GetString("EntityIsNotCurve", resourceCulture);
            }
        }
        
        public static string EntityIsNotLevelMark {
            get {
                return ResourceManager.GetString("EntityIsNotLevelMark", resourceCulture);
            }
        }
        
        public static string EntityIsNotLinear {
            get {
                return ResourceManager.GetString("EntityIsNotLinear", resourceCulture);
            }
        }
        
        public static string EntityIsNotPlate {
            get {
                return ResourceManager.GetString("EntityIsNotPlate", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ErrorDuringRegistration {
            get {
                return ResourceManager.GetString("ErrorDuringRegistration", resourceCulture);
            }
        }
        
        public static string ErrorDuringUnregistration {
            get {
                return ResourceManager.GetString("ErrorDuringUnregistration", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ExCenter {
            get {
                object obj = ResourceManager.GetObject("ExCenter", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ExCenterShadow {
            get {
                object obj = ResourceManager.GetObject("ExCenterShadow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ExLeft {
            get {
                object obj = ResourceManager.GetObject("ExLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ExLeftShadow {
            get {
                object obj = ResourceManager.GetObject("ExLeftShadow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ExportFile {
            get {
                object obj = ResourceManager.GetObject("ExportFile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ExRight {
            get {
                object obj = ResourceManager.GetObject("ExRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ExRightShadow {
            get {
                object obj = ResourceManager.GetObject("ExRightShadow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ExternalLineWeight {
            get {
                return ResourceManager.GetString("ExternalLineWeight", resourceCulture);
            }
        }
        
        public static string FinishOrAddBasicInscription {
            get {
                return ResourceManager.GetString("FinishOrAddBasicInscription", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap folder_16x16 {
            get {
                object obj = ResourceManager.GetObject("folder_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string FormatA0A1A2A3A4A5 {
            get {
                return ResourceManager.GetString("FormatA0A1A2A3A4A5", resourceCulture);
            }
        }
        
        public static string FormatFormTitle {
            get {
                return ResourceManager.GetString("FormatFormTitle", resourceCulture);
            }
        }
        
        public static string FormatStyle {
            get {
                return ResourceManager.GetString("FormatStyle", resourceCulture);
            }
        }
        
        public static string FractureOffset {
            get {
                return ResourceManager.GetString("FractureOffset", resourceCulture);
            }
        }
        
        public static string FragmentMark {
            get {
                return ResourceManager.GetString("FragmentMark", resourceCulture);
            }
        }
        
        public static string FromUserProfile {
            get {
                return ResourceManager.GetString("FromUserProfile", resourceCulture);
            }
        }
        
        public static string Gap {
            get {
                return ResourceManager.GetString("Gap", resourceCulture);
            }
        }
        
        public static string Global {
            get {
                return ResourceManager.GetString("Global", resourceCulture);
            }
        }
        
        public static string GPEnterAxisOption {
            get {
                return ResourceManager.GetString("GPEnterAxisOption", resourceCulture);
            }
        }
        
        public static string GPEnterIndex {
            get {
                return ResourceManager.GetString("GPEnterIndex", resourceCulture);
            }
        }
        
        public static string GroundBoundary {
            get {
                return ResourceManager.GetString("GroundBoundary", resourceCulture);
            }
        }
        
        public static string HalfArrow {
            get {
                return ResourceManager.GetString("HalfArrow", resourceCulture);
            }
        }
        
        public static string HatchStrip {
            get {
                return ResourceManager.GetString("HatchStrip", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Help {
            get {
                object obj = ResourceManager.GetObject("Help", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string HelpPath {
            get {
                return ResourceManager.GetString("HelpPath", resourceCulture);
            }
        }
        
        public static string HF_CenterPoint {
            get {
                return ResourceManager.GetString("HF_CenterPoint", resourceCulture);
            }
        }
        
        public static string HF_Convert {
            get {
                return ResourceManager.GetString("HF_Convert", resourceCulture);
            }
        }
        
        public static string HF_Diameter {
            get {
                return ResourceManager.GetString("HF_Diameter", resourceCulture);
            }
        }
        
        public static string HF_EntityIsNotACircleOrAHole {
            get {
                return ResourceManager.GetString("HF_EntityIsNotACircleOrAHole", resourceCulture);
            }
        }
        
        public static string HF_FillingType {
            get {
                return ResourceManager.GetString("HF_FillingType", resourceCulture);
            }
        }
        
        public static string HF_ScrewOffset {
            get {
                return ResourceManager.GetString("HF_ScrewOffset", resourceCulture);
            }
        }
        
        public static string HF_SelectCircleOrHoleOr {
            get {
                return ResourceManager.GetString("HF_SelectCircleOrHoleOr", resourceCulture);
            }
        }
        
        public static string HF_ShowScrew {
            get {
                return ResourceManager.GetString("HF_ShowScrew", resourceCulture);
            }
        }
        
        public static string HF_SpecifyCenterPointOfHoleOr {
            get {
                return ResourceManager.GetString("HF_SpecifyCenterPointOfHoleOr", resourceCulture);
            }
        }
        
        public static string HF_SpecifyFillingType {
            get {
                return ResourceManager.GetString("HF_SpecifyFillingType", resourceCulture);
            }
        }
        
        public static string HF_SpecifyHoleDiameter {
            get {
                return ResourceManager.GetString("HF_SpecifyHoleDiameter", resourceCulture);
            }
        }
        
        public static string HF_SpecifyScrewOffset {
            get {
                return ResourceManager.GetString("HF_SpecifyScrewOffset", resourceCulture);
            }
        }
        
        public static string HF_SpecifyShowScrew {
            get {
                return ResourceManager.GetString("HF_SpecifyShowScrew", resourceCulture);
            }
        }
        
        public static string HoleFilling {
            get {
                return ResourceManager.GetString("HoleFilling", resourceCulture);
            }
        }
        
        public static string HorizontalCount {
            get {
                return ResourceManager.GetString("HorizontalCount", resourceCulture);
            }
        }
        
        public static string HorizontalTextGap {
            get {
                return ResourceManager.GetString("HorizontalTextGap", resourceCulture);
            }
        }
        
        public static string HorizontalTextOffset {
            get {
                return ResourceManager.GetString("HorizontalTextOffset", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon icoBasicInscription {
            get {
                object obj = ResourceManager.GetObject("icoBasicInscription", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon icoRegisterTable {
            get {
                object obj = ResourceManager.GetObject("icoRegisterTable", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string Id {
            get {
                return ResourceManager.GetString("Id", resourceCulture);
            }
        }
        
        public static string Ignore {
            get {
                return ResourceManager.GetString("Ignore", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ImportFile {
            get {
                object obj = ResourceManager.GetObject("ImportFile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string InputFirstString {
            get {
                return ResourceManager.GetString("InputFirstString", resourceCulture);
            }
        }
        
        public static string InputSecondString {
            get {
                return ResourceManager.GetString("InputSecondString", resourceCulture);
            }
        }
        
        public static string InputSectionNumber {
            get {
                return ResourceManager.GetString("InputSectionNumber", resourceCulture);
            }
        }
        
        public static string InputSectionPrefix {
            get {
                return ResourceManager.GetString("InputSectionPrefix", resourceCulture);
            }
        }
        
        public static string InputSectionSheet {
            get {
                return ResourceManager.GetString("InputSectionSheet", resourceCulture);
            }
        }
        
        public static string InternalLineWeight {
            get {
                return ResourceManager.GetString("InternalLineWeight", resourceCulture);
            }
        }
        
        public static string InvalidCellData {
            get {
                return ResourceManager.GetString("InvalidCellData", resourceCulture);
            }
        }
        
        public static string InvalidCellNameValue {
            get {
                return ResourceManager.GetString("InvalidCellNameValue", resourceCulture);
            }
        }
        
        public static string InvalidCellOffsetValue {
            get {
                return ResourceManager.GetString("InvalidCellOffsetValue", resourceCulture);
            }
        }
        
        public static string InvalidCellOffsetValueMax {
            get {
                return ResourceManager.GetString("InvalidCellOffsetValueMax", resourceCulture);
            }
        }
        
        public static string InvalidCellStepSum {
            get {
                return ResourceManager.GetString("InvalidCellStepSum", resourceCulture);
            }
        }
        
        public static string InvalidCellStepValue {
            get {
                return ResourceManager.GetString("InvalidCellStepValue", resourceCulture);
            }
        }
        
        public static string InvalidCellStepValueMax {
            get {
                return ResourceManager.GetString("InvalidCellStepValueMax", resourceCulture);
            }
        }
        
        public static string InvalidCellValue {
            get {
                return ResourceManager.GetString("InvalidCellValue", resourceCulture);
            }
        }
        
        public static string InvalidCellValueCaption {
            get {
                return ResourceManager.GetString("InvalidCellValueCaption", resourceCulture);
            }
        }
        
        public static string IsDefault {
            get {
                return ResourceManager.GetString("IsDefault", resourceCulture);
            }
        }
        
        public static string IsPredefined {
            get {
                return ResourceManager.GetString("IsPredefined", resourceCulture);
            }
        }
        
        public static string Lap2Bolts {
            get {
                return ResourceManager.GetString("Lap2Bolts", resourceCulture);
            }
        }
        
        public static string Lap2Plates {
            get {
                return ResourceManager.GetString("Lap2Plates", resourceCulture);
            }
        }
        
        public static string LapBoltPlate {
            get {
                return ResourceManager.GetString("LapBoltPlate", resourceCulture);
            }
        }
        
        public static string LayerName {
            get {
                return ResourceManager.GetString("LayerName", resourceCulture);
            }
        }
        
        public static string LeftAlignment {
            get {
                return ResourceManager.GetString("LeftAlignment", resourceCulture);
            }
        }
        
        public static string LevelMark {
            get {
                return ResourceManager.GetString("LevelMark", resourceCulture);
            }
        }
        
        public static string LevelMarkOnPlan {
            get {
                return ResourceManager.GetString("LevelMarkOnPlan", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Line {
            get {
                object obj = ResourceManager.GetObject("Line", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LineConstructionMark {
            get {
                return ResourceManager.GetString("LineConstructionMark", resourceCulture);
            }
        }
        
        public static string LineConstructionMarkStyle {
            get {
                return ResourceManager.GetString("LineConstructionMarkStyle", resourceCulture);
            }
        }
        
        public static string LineLength {
            get {
                return ResourceManager.GetString("LineLength", resourceCulture);
            }
        }
        
        public static string LineOutdent {
            get {
                return ResourceManager.GetString("LineOutdent", resourceCulture);
            }
        }
        
        public static string LineThickness {
            get {
                return ResourceManager.GetString("LineThickness", resourceCulture);
            }
        }
        
        public static string MarkerOffset {
            get {
                return ResourceManager.GetString("MarkerOffset", resourceCulture);
            }
        }
        
        public static string MarkerRadius {
            get {
                return ResourceManager.GetString("MarkerRadius", resourceCulture);
            }
        }
        
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        public static string MinAngleStep {
            get {
                return ResourceManager.GetString("MinAngleStep", resourceCulture);
            }
        }
        
        public static string MinAxesStep {
            get {
                return ResourceManager.GetString("MinAxesStep", resourceCulture);
            }
        }
        
        public static string MinimalLeaderOffset {
            get {
                return ResourceManager.GetString("MinimalLeaderOffset", resourceCulture);
            }
        }
        
        public static string MinLegElevation {
            get {
                return ResourceManager.GetString("MinLegElevation", resourceCulture);
            }
        }
        
        public static string MinOrientationMarkerOffset {
            get {
                return ResourceManager.GetString("MinOrientationMarkerOffset", resourceCulture);
            }
        }
        
        public static string mm {
            get {
                return ResourceManager.GetString("mm", resourceCulture);
            }
        }
        
        public static string Multiplicity {
            get {
                return ResourceManager.GetString("Multiplicity", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NameInDrawing {
            get {
                return ResourceManager.GetString("NameInDrawing", resourceCulture);
            }
        }
        
        public static string NewDictionaryItem {
            get {
                return ResourceManager.GetString("NewDictionaryItem", resourceCulture);
            }
        }
        
        public static string NewFolderName {
            get {
                return ResourceManager.GetString("NewFolderName", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap NewStyle {
            get {
                object obj = ResourceManager.GetObject("NewStyle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NodalLeader {
            get {
                return ResourceManager.GetString("NodalLeader", resourceCulture);
            }
        }
        
        public static string NodalSecantLeader {
            get {
                return ResourceManager.GetString("NodalSecantLeader", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap NodeAoffCoff {
            get {
                object obj = ResourceManager.GetObject("NodeAoffCoff", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap NodeAoffCon {
            get {
                object obj = ResourceManager.GetObject("NodeAoffCon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap NodeAonCoff {
            get {
                object obj = ResourceManager.GetObject("NodeAonCoff", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap NodeAonCon {
            get {
                object obj = ResourceManager.GetObject("NodeAonCon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string NodeMark {
            get {
                return ResourceManager.GetString("NodeMark", resourceCulture);
            }
        }
        
        public static string NoEdgeBevel {
            get {
                return ResourceManager.GetString("NoEdgeBevel", resourceCulture);
            }
        }
        
        public static string NonUniqueName {
            get {
                return ResourceManager.GetString("NonUniqueName", resourceCulture);
            }
        }
        
        public static string NoPreparation {
            get {
                return ResourceManager.GetString("NoPreparation", resourceCulture);
            }
        }
        
        public static string NoSelectedStyles {
            get {
                return ResourceManager.GetString("NoSelectedStyles", resourceCulture);
            }
        }
        
        public static string ObjectIsNotLeader {
            get {
                return ResourceManager.GetString("ObjectIsNotLeader", resourceCulture);
            }
        }
        
        public static string OGPAxisNumber {
            get {
                return ResourceManager.GetString("OGPAxisNumber", resourceCulture);
            }
        }
        
        public static string OGPEdit {
            get {
                return ResourceManager.GetString("OGPEdit", resourceCulture);
            }
        }
        
        public static string OGPEnterDistance {
            get {
                return ResourceManager.GetString("OGPEnterDistance", resourceCulture);
            }
        }
        
        public static string OGPEnterOption {
            get {
                return ResourceManager.GetString("OGPEnterOption", resourceCulture);
            }
        }
        
        public static string OGPEnterPrefix {
            get {
                return ResourceManager.GetString("OGPEnterPrefix", resourceCulture);
            }
        }
        
        public static string OGPEnterSuffix {
            get {
                return ResourceManager.GetString("OGPEnterSuffix", resourceCulture);
            }
        }
        
        public static string OGPInputAxisName {
            get {
                return ResourceManager.GetString("OGPInputAxisName", resourceCulture);
            }
        }
        
        public static string OGPInputNumberOfMarkers {
            get {
                return ResourceManager.GetString("OGPInputNumberOfMarkers", resourceCulture);
            }
        }
        
        public static string OGPMinAxisStep {
            get {
                return ResourceManager.GetString("OGPMinAxisStep", resourceCulture);
            }
        }
        
        public static string OGPMirroring {
            get {
                return ResourceManager.GetString("OGPMirroring", resourceCulture);
            }
        }
        
        public static string OGPNoMarker {
            get {
                return ResourceManager.GetString("OGPNoMarker", resourceCulture);
            }
        }
        
        public static string OGPPerformIteration {
            get {
                return ResourceManager.GetString("OGPPerformIteration", resourceCulture);
            }
        }
        
        public static string OGPSelect {
            get {
                return ResourceManager.GetString("OGPSelect", resourceCulture);
            }
        }
        
        public static string OGPSelectOneEntity {
            get {
                return ResourceManager.GetString("OGPSelectOneEntity", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OneEdgeBevel {
            get {
                return ResourceManager.GetString("OneEdgeBevel", resourceCulture);
            }
        }
        
        public static string OneSided {
            get {
                return ResourceManager.GetString("OneSided", resourceCulture);
            }
        }
        
        public static string OrientationLandscapePortrait {
            get {
                return ResourceManager.GetString("OrientationLandscapePortrait", resourceCulture);
            }
        }
        
        public static string OrSpecify {
            get {
                return ResourceManager.GetString("OrSpecify", resourceCulture);
            }
        }
        
        public static string OrSpecifyParameters {
            get {
                return ResourceManager.GetString("OrSpecifyParameters", resourceCulture);
            }
        }
        
        public static string OrSpecifyShortLong {
            get {
                return ResourceManager.GetString("OrSpecifyShortLong", resourceCulture);
            }
        }
        
        public static string OrthogonalGridPlan {
            get {
                return ResourceManager.GetString("OrthogonalGridPlan", resourceCulture);
            }
        }
        
        public static string Overhang {
            get {
                return ResourceManager.GetString("Overhang", resourceCulture);
            }
        }
        
        public static string Overridable {
            get {
                return ResourceManager.GetString("Overridable", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap page_16x16 {
            get {
                object obj = ResourceManager.GetObject("page_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PGPAngleStep {
            get {
                return ResourceManager.GetString("PGPAngleStep", resourceCulture);
            }
        }
        
        public static string PGPEnterOrientaion {
            get {
                return ResourceManager.GetString("PGPEnterOrientaion", resourceCulture);
            }
        }
        
        public static string PGPEnterTip {
            get {
                return ResourceManager.GetString("PGPEnterTip", resourceCulture);
            }
        }
        
        public static string PickConnectionPoint {
            get {
                return ResourceManager.GetString("PickConnectionPoint", resourceCulture);
            }
        }
        
        public static string PickConnectionPointsOrUndo {
            get {
                return ResourceManager.GetString("PickConnectionPointsOrUndo", resourceCulture);
            }
        }
        
        public static string PickConnectionPointsOrUndoLeaderAngleCRestAngle {
            get {
                return ResourceManager.GetString("PickConnectionPointsOrUndoLeaderAngleCRestAngle", resourceCulture);
            }
        }
        
        public static string PickFirstPoint {
            get {
                return ResourceManager.GetString("PickFirstPoint", resourceCulture);
            }
        }
        
        public static string PickSecondPoint {
            get {
                return ResourceManager.GetString("PickSecondPoint", resourceCulture);
            }
        }
        
        public static string PickTextLocation {
            get {
                return ResourceManager.GetString("PickTextLocation", resourceCulture);
            }
        }
        
        public static string PointInvalidX {
            get {
                return ResourceManager.GetString("PointInvalidX", resourceCulture);
            }
        }
        
        public static string PointInvalidY {
            get {
                return ResourceManager.GetString("PointInvalidY", resourceCulture);
            }
        }
        
        public static string PointInvalidZ {
            get {
                return ResourceManager.GetString("PointInvalidZ", resourceCulture);
            }
        }
        
        public static string PolarCount {
            get {
                return ResourceManager.GetString("PolarCount", resourceCulture);
            }
        }
        
        public static string PolarGridPlan {
            get {
                return ResourceManager.GetString("PolarGridPlan", resourceCulture);
            }
        }
        
        public static string PositionalLeader {
            get {
                return ResourceManager.GetString("PositionalLeader", resourceCulture);
            }
        }
        
        public static string PositionalMark {
            get {
                return ResourceManager.GetString("PositionalMark", resourceCulture);
            }
        }
        
        public static string Predefined {
            get {
                return ResourceManager.GetString("Predefined", resourceCulture);
            }
        }
        
        public static string PredefinedStr {
            get {
                return ResourceManager.GetString("PredefinedStr", resourceCulture);
            }
        }
        
        public static string PredefinedStyleIsPersistent {
            get {
                return ResourceManager.GetString("PredefinedStyleIsPersistent", resourceCulture);
            }
        }
        
        public static string RadialCount {
            get {
                return ResourceManager.GetString("RadialCount", resourceCulture);
            }
        }
        
        public static string RegisterTableFormTitle {
            get {
                return ResourceManager.GetString("RegisterTableFormTitle", resourceCulture);
            }
        }
        
        public static string Retry {
            get {
                return ResourceManager.GetString("Retry", resourceCulture);
            }
        }
        
        public static string RevisionMark {
            get {
                return ResourceManager.GetString("RevisionMark", resourceCulture);
            }
        }
        
        public static string RightAlignment {
            get {
                return ResourceManager.GetString("RightAlignment", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap RoughnessDeleteLayer {
            get {
                object obj = ResourceManager.GetObject("RoughnessDeleteLayer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap RoughnessSaveLayer {
            get {
                object obj = ResourceManager.GetObject("RoughnessSaveLayer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap RoughnessSimple {
            get {
                object obj = ResourceManager.GetObject("RoughnessSimple", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string S_AllocationRangeEntityName {
            get {
                return ResourceManager.GetString("S_AllocationRangeEntityName", resourceCulture);
            }
        }
        
        public static string S_AllocationRangeFirstBoundary {
            get {
                return ResourceManager.GetString("S_AllocationRangeFirstBoundary", resourceCulture);
            }
        }
        
        public static string S_AllocationRangeInsertionPoint {
            get {
                return ResourceManager.GetString("S_AllocationRangeInsertionPoint", resourceCulture);
            }
        }
        
        public static string S_AllocationRangeSecondBoundary {
            get {
                return ResourceManager.GetString("S_AllocationRangeSecondBoundary", resourceCulture);
            }
        }
        
        public static string S_AreaMarkEntityName {
            get {
                return ResourceManager.GetString("S_AreaMarkEntityName", resourceCulture);
            }
        }
        
        public static string S_AreaMarkExplosibility {
            get {
                return ResourceManager.GetString("S_AreaMarkExplosibility", resourceCulture);
            }
        }
        
        public static string S_AreaMarkFloorType {
            get {
                return ResourceManager.GetString("S_AreaMarkFloorType", resourceCulture);
            }
        }
        
        public static string S_AreaMarkNumber {
            get {
                return ResourceManager.GetString("S_AreaMarkNumber", resourceCulture);
            }
        }
        
        public static string S_AreaMarkObjectName {
            get {
                return ResourceManager.GetString("S_AreaMarkObjectName", resourceCulture);
            }
        }
        
        public static string S_AreaMarkRoomAssignment {
            get {
                return ResourceManager.GetString("S_AreaMarkRoomAssignment", resourceCulture);
            }
        }
        
        public static string S_AreaMarkTextStyle {
            get {
                return ResourceManager.GetString("S_AreaMarkTextStyle", resourceCulture);
            }
        }
        
        public static string S_AreaMarkTotalAreaValue {
            get {
                return ResourceManager.GetString("S_AreaMarkTotalAreaValue", resourceCulture);
            }
        }
        
        public static string S_AreaMarkType {
            get {
                return ResourceManager.GetString("S_AreaMarkType", resourceCulture);
            }
        }
        
        public static string S_AreaMarkTypeAccept {
            get {
                return ResourceManager.GetString("S_AreaMarkTypeAccept", resourceCulture);
            }
        }
        
        public static string S_BasicInscriptionEntityName {
            get {
                return ResourceManager.GetString("S_BasicInscriptionEntityName", resourceCulture);
            }
        }
        
        public static string S_BasicInscriptionPosition {
            get {
                return ResourceManager.GetString("S_BasicInscriptionPosition", resourceCulture);
            }
        }
        
        public static string S_BoundingFormBoundaryType {
            get {
                return ResourceManager.GetString("S_BoundingFormBoundaryType", resourceCulture);
            }
        }
        
        public static string S_BoundingFormBulgeCoefficient {
            get {
                return ResourceManager.GetString("S_BoundingFormBulgeCoefficient", resourceCulture);
            }
        }
        
        public static string S_BoundingFormElementHeight {
            get {
                return ResourceManager.GetString("S_BoundingFormElementHeight", resourceCulture);
            }
        }
        
        public static string S_BoundingFormEntityName {
            get {
                return ResourceManager.GetString("S_BoundingFormEntityName", resourceCulture);
            }
        }
        
        public static string S_BoundingFormGroundStripeAngle {
            get {
                return ResourceManager.GetString("S_BoundingFormGroundStripeAngle", resourceCulture);
            }
        }
        
        public static string S_BoundingFormGroundStripeHeight {
            get {
                return ResourceManager.GetString("S_BoundingFormGroundStripeHeight", resourceCulture);
            }
        }
        
        public static string S_BoundingFormGroundStripeStep {
            get {
                return ResourceManager.GetString("S_BoundingFormGroundStripeStep", resourceCulture);
            }
        }
        
        public static string S_BoundingFormHatchPattern {
            get {
                return ResourceManager.GetString("S_BoundingFormHatchPattern", resourceCulture);
            }
        }
        
        public static string S_BoundingFormHatchStripeAngle {
            get {
                return ResourceManager.GetString("S_BoundingFormHatchStripeAngle", resourceCulture);
            }
        }
        
        public static string S_BoundingFormHatchStripeHeight {
            get {
                return ResourceManager.GetString("S_BoundingFormHatchStripeHeight", resourceCulture);
            }
        }
        
        public static string S_BoundingFormHatchStripeStep {
            get {
                return ResourceManager.GetString("S_BoundingFormHatchStripeStep", resourceCulture);
            }
        }
        
        public static string S_BoundingFormLineWidth {
            get {
                return ResourceManager.GetString("S_BoundingFormLineWidth", resourceCulture);
            }
        }
        
        public static string S_BoundingFormSpaceLength {
            get {
                return ResourceManager.GetString("S_BoundingFormSpaceLength", resourceCulture);
            }
        }
        
        public static string S_BoundingFormStepCoefficient {
            get {
                return ResourceManager.GetString("S_BoundingFormStepCoefficient", resourceCulture);
            }
        }
        
        public static string S_BoundingFormStripeHeight {
            get {
                return ResourceManager.GetString("S_BoundingFormStripeHeight", resourceCulture);
            }
        }
        
        public static string S_BoundingFormStripeLength {
            get {
                return ResourceManager.GetString("S_BoundingFormStripeLength", resourceCulture);
            }
        }
        
        public static string S_BoundingFormStripeStep {
            get {
                return ResourceManager.GetString("S_BoundingFormStripeStep", resourceCulture);
            }
        }
        
        public static string S_BreakingEntityName {
            get {
                return ResourceManager.GetString("S_BreakingEntityName", resourceCulture);
            }
        }
        
        public static string S_BreakingFirstPoint {
            get {
                return ResourceManager.GetString("S_BreakingFirstPoint", resourceCulture);
            }
        }
        
        public static string S_BreakingLines {
            get {
                return ResourceManager.GetString("S_BreakingLines", resourceCulture);
            }
        }
        
        public static string S_BreakingSecondPoint {
            get {
                return ResourceManager.GetString("S_BreakingSecondPoint", resourceCulture);
            }
        }
        
        public static string S_BreakingSkew {
            get {
                return ResourceManager.GetString("S_BreakingSkew", resourceCulture);
            }
        }
        
        public static string S_BreakingType {
            get {
                return ResourceManager.GetString("S_BreakingType", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderArrowHeadSize {
            get {
                return ResourceManager.GetString("S_ChainLeaderArrowHeadSize", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderArrowHeadType {
            get {
                return ResourceManager.GetString("S_ChainLeaderArrowHeadType", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderContentsPosition {
            get {
                return ResourceManager.GetString("S_ChainLeaderContentsPosition", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderContentsRotation {
            get {
                return ResourceManager.GetString("S_ChainLeaderContentsRotation", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderEntityName {
            get {
                return ResourceManager.GetString("S_ChainLeaderEntityName", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderMainText {
            get {
                return ResourceManager.GetString("S_ChainLeaderMainText", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderMaskBackground {
            get {
                return ResourceManager.GetString("S_ChainLeaderMaskBackground", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderSecondaryText {
            get {
                return ResourceManager.GetString("S_ChainLeaderSecondaryText", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderTextAlignment {
            get {
                return ResourceManager.GetString("S_ChainLeaderTextAlignment", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderTextHeight {
            get {
                return ResourceManager.GetString("S_ChainLeaderTextHeight", resourceCulture);
            }
        }
        
        public static string S_ChainLeaderTextStyle {
            get {
                return ResourceManager.GetString("S_ChainLeaderTextStyle", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderArrowHeadSize {
            get {
                return ResourceManager.GetString("S_CrestedLeaderArrowHeadSize", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderArrowHeadType {
            get {
                return ResourceManager.GetString("S_CrestedLeaderArrowHeadType", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderContentsPosition {
            get {
                return ResourceManager.GetString("S_CrestedLeaderContentsPosition", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderContentsRotation {
            get {
                return ResourceManager.GetString("S_CrestedLeaderContentsRotation", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderCrestDirection {
            get {
                return ResourceManager.GetString("S_CrestedLeaderCrestDirection", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderEntityName {
            get {
                return ResourceManager.GetString("S_CrestedLeaderEntityName", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderLeadersDirection {
            get {
                return ResourceManager.GetString("S_CrestedLeaderLeadersDirection", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderMainText {
            get {
                return ResourceManager.GetString("S_CrestedLeaderMainText", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderMaskBackground {
            get {
                return ResourceManager.GetString("S_CrestedLeaderMaskBackground", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderSecondaryText {
            get {
                return ResourceManager.GetString("S_CrestedLeaderSecondaryText", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderTextAlignment {
            get {
                return ResourceManager.GetString("S_CrestedLeaderTextAlignment", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderTextHeight {
            get {
                return ResourceManager.GetString("S_CrestedLeaderTextHeight", resourceCulture);
            }
        }
        
        public static string S_CrestedLeaderTextStyle {
            get {
                return ResourceManager.GetString("S_CrestedLeaderTextStyle", resourceCulture);
            }
        }
        
        public static string S_DeadJointAssemblyJoint {
            get {
                return ResourceManager.GetString("S_DeadJointAssemblyJoint", resourceCulture);
            }
        }
        
        public static string S_DeadJointCatetLenght {
            get {
                return ResourceManager.GetString("S_DeadJointCatetLenght", resourceCulture);
            }
        }
        
        public static string S_DeadJointCirculation {
            get {
                return ResourceManager.GetString("S_DeadJointCirculation", resourceCulture);
            }
        }
        
        public static string S_DeadJointControlCategory {
            get {
                return ResourceManager.GetString("S_DeadJointControlCategory", resourceCulture);
            }
        }
        
        public static string S_DeadJointCountJoints {
            get {
                return ResourceManager.GetString("S_DeadJointCountJoints", resourceCulture);
            }
        }
        
        public static string S_DeadJointDesignation {
            get {
                return ResourceManager.GetString("S_DeadJointDesignation", resourceCulture);
            }
        }
        
        public static string S_DeadJointEntityName {
            get {
                return ResourceManager.GetString("S_DeadJointEntityName", resourceCulture);
            }
        }
        
        public static string S_DeadJointIndexJoint {
            get {
                return ResourceManager.GetString("S_DeadJointIndexJoint", resourceCulture);
            }
        }
        
        public static string S_DeadJointJointLenght {
            get {
                return ResourceManager.GetString("S_DeadJointJointLenght", resourceCulture);
            }
        }
        
        public static string S_DeadJointJointStepSize {
            get {
                return ResourceManager.GetString("S_DeadJointJointStepSize", resourceCulture);
            }
        }
        
        public static string S_DeadJointKindJointSymbol {
            get {
                return ResourceManager.GetString("S_DeadJointKindJointSymbol", resourceCulture);
            }
        }
        
        public static string S_DeadJointRoughnessTextExternal {
            get {
                return ResourceManager.GetString("S_DeadJointRoughnessTextExternal", resourceCulture);
            }
        }
        
        public static string S_DeadJointRoughnessTextInternal {
            get {
                return ResourceManager.GetString("S_DeadJointRoughnessTextInternal", resourceCulture);
            }
        }
        
        public static string S_DeadJointStandardJoint {
            get {
                return ResourceManager.GetString("S_DeadJointStandardJoint", resourceCulture);
            }
        }
        
        public static string S_DeadJointSubsidiarySignExternal {
            get {
                return ResourceManager.GetString("S_DeadJointSubsidiarySignExternal", resourceCulture);
            }
        }
        
        public static string S_DeadJointSubsidiarySignInternal {
            get {
                return ResourceManager.GetString("S_DeadJointSubsidiarySignInternal", resourceCulture);
            }
        }
        
        public static string S_DeadJointTechnicalRequirements {
            get {
                return ResourceManager.GetString("S_DeadJointTechnicalRequirements", resourceCulture);
            }
        }
        
        public static string S_DeadJointType {
            get {
                return ResourceManager.GetString("S_DeadJointType", resourceCulture);
            }
        }
        
        public static string S_DipKeyArrowHeadSize {
            get {
                return ResourceManager.GetString("S_DipKeyArrowHeadSize", resourceCulture);
            }
        }
        
        public static string S_DipKeyConicity {
            get {
                return ResourceManager.GetString("S_DipKeyConicity", resourceCulture);
            }
        }
        
        public static string S_DipKeyEntityName {
            get {
                return ResourceManager.GetString("S_DipKeyEntityName", resourceCulture);
            }
        }
        
        public static string S_DipKeyIsOnPlan {
            get {
                return ResourceManager.GetString("S_DipKeyIsOnPlan", resourceCulture);
            }
        }
        
        public static string S_DipKeyMainText {
            get {
                return ResourceManager.GetString("S_DipKeyMainText", resourceCulture);
            }
        }
        
        public static string S_DipKeyMaskBackground {
            get {
                return ResourceManager.GetString("S_DipKeyMaskBackground", resourceCulture);
            }
        }
        
        public static string S_DipKeyPrecision {
            get {
                return ResourceManager.GetString("S_DipKeyPrecision", resourceCulture);
            }
        }
        
        public static string S_DipKeyTextHeight {
            get {
                return ResourceManager.GetString("S_DipKeyTextHeight", resourceCulture);
            }
        }
        
        public static string S_DipKeyTextStyle {
            get {
                return ResourceManager.GetString("S_DipKeyTextStyle", resourceCulture);
            }
        }
        
        public static string S_DipKeyUnits {
            get {
                return ResourceManager.GetString("S_DipKeyUnits", resourceCulture);
            }
        }
        
        public static string S_EditEntityStyleAndContinue {
            get {
                return ResourceManager.GetString("S_EditEntityStyleAndContinue", resourceCulture);
            }
        }
        
        public static string S_EditEntityStyleAndFinish {
            get {
                return ResourceManager.GetString("S_EditEntityStyleAndFinish", resourceCulture);
            }
        }
        
        public static string S_EndMarkerAEnd {
            get {
                return ResourceManager.GetString("S_EndMarkerAEnd", resourceCulture);
            }
        }
        
        public static string S_EndMarkerAStart {
            get {
                return ResourceManager.GetString("S_EndMarkerAStart", resourceCulture);
            }
        }
        
        public static string S_EndMarkerBEnd {
            get {
                return ResourceManager.GetString("S_EndMarkerBEnd", resourceCulture);
            }
        }
        
        public static string S_EndMarkerBStart {
            get {
                return ResourceManager.GetString("S_EndMarkerBStart", resourceCulture);
            }
        }
        
        public static string S_EndMarkerEndType {
            get {
                return ResourceManager.GetString("S_EndMarkerEndType", resourceCulture);
            }
        }
        
        public static string S_EndMarkerEntityName {
            get {
                return ResourceManager.GetString("S_EndMarkerEntityName", resourceCulture);
            }
        }
        
        public static string S_EndMarkerStartType {
            get {
                return ResourceManager.GetString("S_EndMarkerStartType", resourceCulture);
            }
        }
        
        public static string S_EntityHyperlinks {
            get {
                return ResourceManager.GetString("S_EntityHyperlinks", resourceCulture);
            }
        }
        
        public static string S_EntityLayer {
            get {
                return ResourceManager.GetString("S_EntityLayer", resourceCulture);
            }
        }
        
        public static string S_EntityLinetype {
            get {
                return ResourceManager.GetString("S_EntityLinetype", resourceCulture);
            }
        }
        
        public static string S_EntityLinetypeScale {
            get {
                return ResourceManager.GetString("S_EntityLinetypeScale", resourceCulture);
            }
        }
        
        public static string S_EntityLineweight {
            get {
                return ResourceManager.GetString("S_EntityLineweight", resourceCulture);
            }
        }
        
        public static string S_EntityMaterial {
            get {
                return ResourceManager.GetString("S_EntityMaterial", resourceCulture);
            }
        }
        
        public static string S_EntityOverallScale {
            get {
                return ResourceManager.GetString("S_EntityOverallScale", resourceCulture);
            }
        }
        
        public static string S_EntityPlotStyleName {
            get {
                return ResourceManager.GetString("S_EntityPlotStyleName", resourceCulture);
            }
        }
        
        public static string S_EntityStyle {
            get {
                return ResourceManager.GetString("S_EntityStyle", resourceCulture);
            }
        }
        
        public static string S_EntityTrueColor {
            get {
                return ResourceManager.GetString("S_EntityTrueColor", resourceCulture);
            }
        }
        
        public static string S_FormatByShortSide {
            get {
                return ResourceManager.GetString("S_FormatByShortSide", resourceCulture);
            }
        }
        
        public static string S_FormatDesignation {
            get {
                return ResourceManager.GetString("S_FormatDesignation", resourceCulture);
            }
        }
        
        public static string S_FormatEntityName {
            get {
                return ResourceManager.GetString("S_FormatEntityName", resourceCulture);
            }
        }
        
        public static string S_FormatMultiplicity {
            get {
                return ResourceManager.GetString("S_FormatMultiplicity", resourceCulture);
            }
        }
        
        public static string S_FormatOrientation {
            get {
                return ResourceManager.GetString("S_FormatOrientation", resourceCulture);
            }
        }
        
        public static string S_FormatSurname {
            get {
                return ResourceManager.GetString("S_FormatSurname", resourceCulture);
            }
        }
        
        public static string S_FragmentMarkEntityName {
            get {
                return ResourceManager.GetString("S_FragmentMarkEntityName", resourceCulture);
            }
        }
        
        public static string S_FragmentMarkFragmentName {
            get {
                return ResourceManager.GetString("S_FragmentMarkFragmentName", resourceCulture);
            }
        }
        
        public static string S_FragmentMarkMaskBackground {
            get {
                return ResourceManager.GetString("S_FragmentMarkMaskBackground", resourceCulture);
            }
        }
        
        public static string S_FragmentMarkTextHeight {
            get {
                return ResourceManager.GetString("S_FragmentMarkTextHeight", resourceCulture);
            }
        }
        
        public static string S_FragmentMarkTextStyle {
            get {
                return ResourceManager.GetString("S_FragmentMarkTextStyle", resourceCulture);
            }
        }
        
        public static string S_FragmentMarkUseLeader_Smart {
            get {
                return ResourceManager.GetString("S_FragmentMarkUseLeader_Smart", resourceCulture);
            }
        }
        
        public static string S_GridShowDimensions {
            get {
                return ResourceManager.GetString("S_GridShowDimensions", resourceCulture);
            }
        }
        
        public static string S_GridShowDimensionsH {
            get {
                return ResourceManager.GetString("S_GridShowDimensionsH", resourceCulture);
            }
        }
        
        public static string S_GridShowDimensionsV {
            get {
                return ResourceManager.GetString("S_GridShowDimensionsV", resourceCulture);
            }
        }
        
        public static string S_GridShowMarkersH {
            get {
                return ResourceManager.GetString("S_GridShowMarkersH", resourceCulture);
            }
        }
        
        public static string S_GridShowMarkersV {
            get {
                return ResourceManager.GetString("S_GridShowMarkersV", resourceCulture);
            }
        }
        
        public static string S_HoleFillingAxisOverhang {
            get {
                return ResourceManager.GetString("S_HoleFillingAxisOverhang", resourceCulture);
            }
        }
        
        public static string S_HoleFillingDiameter {
            get {
                return ResourceManager.GetString("S_HoleFillingDiameter", resourceCulture);
            }
        }
        
        public static string S_HoleFillingEntityName {
            get {
                return ResourceManager.GetString("S_HoleFillingEntityName", resourceCulture);
            }
        }
        
        public static string S_HoleFillingFillingType {
            get {
                return ResourceManager.GetString("S_HoleFillingFillingType", resourceCulture);
            }
        }
        
        public static string S_HoleFillingPosition {
            get {
                return ResourceManager.GetString("S_HoleFillingPosition", resourceCulture);
            }
        }
        
        public static string S_HoleFillingScrewAngle {
            get {
                return ResourceManager.GetString("S_HoleFillingScrewAngle", resourceCulture);
            }
        }
        
        public static string S_HoleFillingScrewOffset {
            get {
                return ResourceManager.GetString("S_HoleFillingScrewOffset", resourceCulture);
            }
        }
        
        public static string S_HoleFillingShowScrew {
            get {
                return ResourceManager.GetString("S_HoleFillingShowScrew", resourceCulture);
            }
        }
        
        public static string S_LevelMarkArrowSize {
            get {
                return ResourceManager.GetString("S_LevelMarkArrowSize", resourceCulture);
            }
        }
        
        public static string S_LevelMarkBasePointPosition {
            get {
                return ResourceManager.GetString("S_LevelMarkBasePointPosition", resourceCulture);
            }
        }
        
        public static string S_LevelMarkCommentText {
            get {
                return ResourceManager.GetString("S_LevelMarkCommentText", resourceCulture);
            }
        }
        
        public static string S_LevelMarkEntityName {
            get {
                return ResourceManager.GetString("S_LevelMarkEntityName", resourceCulture);
            }
        }
        
        public static string S_LevelMarkMarkerDir {
            get {
                return ResourceManager.GetString("S_LevelMarkMarkerDir", resourceCulture);
            }
        }
        
        public static string S_LevelMarkMeasurementScale {
            get {
                return ResourceManager.GetString("S_LevelMarkMeasurementScale", resourceCulture);
            }
        }
        
        public static string S_LevelMarkOnPlanBorderType {
            get {
                return ResourceManager.GetString("S_LevelMarkOnPlanBorderType", resourceCulture);
            }
        }
        
        public static string S_LevelMarkOnPlanEntityName {
            get {
                return ResourceManager.GetString("S_LevelMarkOnPlanEntityName", resourceCulture);
            }
        }
        
        public static string S_LevelMarkOnPlanTextHeight {
            get {
                return ResourceManager.GetString("S_LevelMarkOnPlanTextHeight", resourceCulture);
            }
        }
        
        public static string S_LevelMarkOnPlanTextStyle {
            get {
                return ResourceManager.GetString("S_LevelMarkOnPlanTextStyle", resourceCulture);
            }
        }
        
        public static string S_LevelMarkOnPlanValue {
            get {
                return ResourceManager.GetString("S_LevelMarkOnPlanValue", resourceCulture);
            }
        }
        
        public static string S_LevelMarkOverrideText {
            get {
                return ResourceManager.GetString("S_LevelMarkOverrideText", resourceCulture);
            }
        }
        
        public static string S_LevelMarkPrec {
            get {
                return ResourceManager.GetString("S_LevelMarkPrec", resourceCulture);
            }
        }
        
        public static string S_LevelMarkShowPlusSign {
            get {
                return ResourceManager.GetString("S_LevelMarkShowPlusSign", resourceCulture);
            }
        }
        
        public static string S_LevelMarkSymbolHeight {
            get {
                return ResourceManager.GetString("S_LevelMarkSymbolHeight", resourceCulture);
            }
        }
        
        public static string S_LevelMarkTextHeight {
            get {
                return ResourceManager.GetString("S_LevelMarkTextHeight", resourceCulture);
            }
        }
        
        public static string S_LevelMarkTextHeightSmall {
            get {
                return ResourceManager.GetString("S_LevelMarkTextHeightSmall", resourceCulture);
            }
        }
        
        public static string S_LevelMarkTextStyle {
            get {
                return ResourceManager.GetString("S_LevelMarkTextStyle", resourceCulture);
            }
        }
        
        public static string S_LevelMarkValue {
            get {
                return ResourceManager.GetString("S_LevelMarkValue", resourceCulture);
            }
        }
        
        public static string S_LineConstructionMarkEntityName {
            get {
                return ResourceManager.GetString("S_LineConstructionMarkEntityName", resourceCulture);
            }
        }
        
        public static string S_LineConstructionMarkMainText {
            get {
                return ResourceManager.GetString("S_LineConstructionMarkMainText", resourceCulture);
            }
        }
        
        public static string S_LineConstructionMarkMaskBackground {
            get {
                return ResourceManager.GetString("S_LineConstructionMarkMaskBackground", resourceCulture);
            }
        }
        
        public static string S_LineConstructionMarkSecondaryText {
            get {
                return ResourceManager.GetString("S_LineConstructionMarkSecondaryText", resourceCulture);
            }
        }
        
        public static string S_LineConstructionMarkTextAlignment {
            get {
                return ResourceManager.GetString("S_LineConstructionMarkTextAlignment", resourceCulture);
            }
        }
        
        public static string S_LineConstructionMarkTextHeight {
            get {
                return ResourceManager.GetString("S_LineConstructionMarkTextHeight", resourceCulture);
            }
        }
        
        public static string S_LineConstructionMarkTextStyle {
            get {
                return ResourceManager.GetString("S_LineConstructionMarkTextStyle", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderContentsRotation {
            get {
                return ResourceManager.GetString("S_NodalLeaderContentsRotation", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderEntityName {
            get {
                return ResourceManager.GetString("S_NodalLeaderEntityName", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderMaskBackground {
            get {
                return ResourceManager.GetString("S_NodalLeaderMaskBackground", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderNodeAddress {
            get {
                return ResourceManager.GetString("S_NodalLeaderNodeAddress", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderNodeCenter {
            get {
                return ResourceManager.GetString("S_NodalLeaderNodeCenter", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderNodeName {
            get {
                return ResourceManager.GetString("S_NodalLeaderNodeName", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderNodeXRadius {
            get {
                return ResourceManager.GetString("S_NodalLeaderNodeXRadius", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderNodeYRadius {
            get {
                return ResourceManager.GetString("S_NodalLeaderNodeYRadius", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderSheetNumber {
            get {
                return ResourceManager.GetString("S_NodalLeaderSheetNumber", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderTextAlignment {
            get {
                return ResourceManager.GetString("S_NodalLeaderTextAlignment", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderTextHeight {
            get {
                return ResourceManager.GetString("S_NodalLeaderTextHeight", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderTextHeightSmall {
            get {
                return ResourceManager.GetString("S_NodalLeaderTextHeightSmall", resourceCulture);
            }
        }
        
        public static string S_NodalLeaderTextStyle {
            get {
                return ResourceManager.GetString("S_NodalLeaderTextStyle", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderContentsRotation {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderContentsRotation", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderDashType {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderDashType", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderEntityName {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderEntityName", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderMaskBackground {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderMaskBackground", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderNodeAddress {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderNodeAddress", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderNodeName {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderNodeName", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderSheetNumber {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderSheetNumber", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderTextAlignment {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderTextAlignment", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderTextHeight {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderTextHeight", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderTextHeightSmall {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderTextHeightSmall", resourceCulture);
            }
        }
        
        public static string S_NodalSecantLeaderTextStyle {
            get {
                return ResourceManager.GetString("S_NodalSecantLeaderTextStyle", resourceCulture);
            }
        }
        
        public static string S_NodeMarkEntityName {
            get {
                return ResourceManager.GetString("S_NodeMarkEntityName", resourceCulture);
            }
        }
        
        public static string S_NodeMarkMarkSize {
            get {
                return ResourceManager.GetString("S_NodeMarkMarkSize", resourceCulture);
            }
        }
        
        public static string S_NodeMarkMaskBackground {
            get {
                return ResourceManager.GetString("S_NodeMarkMaskBackground", resourceCulture);
            }
        }
        
        public static string S_NodeMarkNodeName {
            get {
                return ResourceManager.GetString("S_NodeMarkNodeName", resourceCulture);
            }
        }
        
        public static string S_NodeMarkSheetName {
            get {
                return ResourceManager.GetString("S_NodeMarkSheetName", resourceCulture);
            }
        }
        
        public static string S_NodeMarkTextHeight {
            get {
                return ResourceManager.GetString("S_NodeMarkTextHeight", resourceCulture);
            }
        }
        
        public static string S_NodeMarkTextHeightSmall {
            get {
                return ResourceManager.GetString("S_NodeMarkTextHeightSmall", resourceCulture);
            }
        }
        
        public static string S_NodeMarkTextStyle {
            get {
                return ResourceManager.GetString("S_NodeMarkTextStyle", resourceCulture);
            }
        }
        
        public static string S_OrthogonalGridPlanDimensionStyle {
            get {
                return ResourceManager.GetString("S_OrthogonalGridPlanDimensionStyle", resourceCulture);
            }
        }
        
        public static string S_OrthogonalGridPlanEntityName {
            get {
                return ResourceManager.GetString("S_OrthogonalGridPlanEntityName", resourceCulture);
            }
        }
        
        public static string S_OrthogonalGridPlanInsertionPoint {
            get {
                return ResourceManager.GetString("S_OrthogonalGridPlanInsertionPoint", resourceCulture);
            }
        }
        
        public static string S_OrthogonalGridPlanTextHeight {
            get {
                return ResourceManager.GetString("S_OrthogonalGridPlanTextHeight", resourceCulture);
            }
        }
        
        public static string S_OrthogonalGridPlanTextStyle {
            get {
                return ResourceManager.GetString("S_OrthogonalGridPlanTextStyle", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderArrowHeadSize {
            get {
                return ResourceManager.GetString("S_PositionalLeaderArrowHeadSize", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderArrowHeadType {
            get {
                return ResourceManager.GetString("S_PositionalLeaderArrowHeadType", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderContentsPosition {
            get {
                return ResourceManager.GetString("S_PositionalLeaderContentsPosition", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderContentsRotation {
            get {
                return ResourceManager.GetString("S_PositionalLeaderContentsRotation", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderEntityName {
            get {
                return ResourceManager.GetString("S_PositionalLeaderEntityName", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderMainText {
            get {
                return ResourceManager.GetString("S_PositionalLeaderMainText", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderMaskBackground {
            get {
                return ResourceManager.GetString("S_PositionalLeaderMaskBackground", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderSecondaryText {
            get {
                return ResourceManager.GetString("S_PositionalLeaderSecondaryText", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderTextAlignment {
            get {
                return ResourceManager.GetString("S_PositionalLeaderTextAlignment", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderTextHeight {
            get {
                return ResourceManager.GetString("S_PositionalLeaderTextHeight", resourceCulture);
            }
        }
        
        public static string S_PositionalLeaderTextStyle {
            get {
                return ResourceManager.GetString("S_PositionalLeaderTextStyle", resourceCulture);
            }
        }
        
        public static string S_PositionalMarkEntityName {
            get {
                return ResourceManager.GetString("S_PositionalMarkEntityName", resourceCulture);
            }
        }
        
        public static string S_PositionalMarkMarkForm {
            get {
                return ResourceManager.GetString("S_PositionalMarkMarkForm", resourceCulture);
            }
        }
        
        public static string S_PositionalMarkMarkSize {
            get {
                return ResourceManager.GetString("S_PositionalMarkMarkSize", resourceCulture);
            }
        }
        
        public static string S_PositionalMarkMaskBackground {
            get {
                return ResourceManager.GetString("S_PositionalMarkMaskBackground", resourceCulture);
            }
        }
        
        public static string S_PositionalMarkNodeName {
            get {
                return ResourceManager.GetString("S_PositionalMarkNodeName", resourceCulture);
            }
        }
        
        public static string S_PositionalMarkTextHeight {
            get {
                return ResourceManager.GetString("S_PositionalMarkTextHeight", resourceCulture);
            }
        }
        
        public static string S_PositionalMarkTextStyle {
            get {
                return ResourceManager.GetString("S_PositionalMarkTextStyle", resourceCulture);
            }
        }
        
        public static string S_RevisionMarkAngularStep {
            get {
                return ResourceManager.GetString("S_RevisionMarkAngularStep", resourceCulture);
            }
        }
        
        public static string S_RevisionMarkCommentText {
            get {
                return ResourceManager.GetString("S_RevisionMarkCommentText", resourceCulture);
            }
        }
        
        public static string S_RevisionMarkEntityName {
            get {
                return ResourceManager.GetString("S_RevisionMarkEntityName", resourceCulture);
            }
        }
        
        public static string S_RevisionMarkMainText {
            get {
                return ResourceManager.GetString("S_RevisionMarkMainText", resourceCulture);
            }
        }
        
        public static string S_RevisionMarkMaskBackground {
            get {
                return ResourceManager.GetString("S_RevisionMarkMaskBackground", resourceCulture);
            }
        }
        
        public static string S_RevisionMarkTextHeight {
            get {
                return ResourceManager.GetString("S_RevisionMarkTextHeight", resourceCulture);
            }
        }
        
        public static string S_RevisionMarkTextHeightSmall {
            get {
                return ResourceManager.GetString("S_RevisionMarkTextHeightSmall", resourceCulture);
            }
        }
        
        public static string S_RevisionMarkTextStyle {
            get {
                return ResourceManager.GetString("S_RevisionMarkTextStyle", resourceCulture);
            }
        }
        
        public static string S_SectionDirection {
            get {
                return ResourceManager.GetString("S_SectionDirection", resourceCulture);
            }
        }
        
        public static string S_SectionEntityName {
            get {
                return ResourceManager.GetString("S_SectionEntityName", resourceCulture);
            }
        }
        
        public static string S_SectionMaskBackground {
            get {
                return ResourceManager.GetString("S_SectionMaskBackground", resourceCulture);
            }
        }
        
        public static string S_SectionNumber {
            get {
                return ResourceManager.GetString("S_SectionNumber", resourceCulture);
            }
        }
        
        public static string S_SectionPrefix {
            get {
                return ResourceManager.GetString("S_SectionPrefix", resourceCulture);
            }
        }
        
        public static string S_SectionSheetNumber {
            get {
                return ResourceManager.GetString("S_SectionSheetNumber", resourceCulture);
            }
        }
        
        public static string S_SectionTextHeight {
            get {
                return ResourceManager.GetString("S_SectionTextHeight", resourceCulture);
            }
        }
        
        public static string S_SectionTextHeightSmall {
            get {
                return ResourceManager.GetString("S_SectionTextHeightSmall", resourceCulture);
            }
        }
        
        public static string S_SectionTextStyle {
            get {
                return ResourceManager.GetString("S_SectionTextStyle", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisAxisName1 {
            get {
                return ResourceManager.GetString("S_SeparateAxisAxisName1", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisAxisName2 {
            get {
                return ResourceManager.GetString("S_SeparateAxisAxisName2", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisAxisName3 {
            get {
                return ResourceManager.GetString("S_SeparateAxisAxisName3", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisAxisPrefix1 {
            get {
                return ResourceManager.GetString("S_SeparateAxisAxisPrefix1", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisAxisPrefix2 {
            get {
                return ResourceManager.GetString("S_SeparateAxisAxisPrefix2", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisAxisPrefix3 {
            get {
                return ResourceManager.GetString("S_SeparateAxisAxisPrefix3", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisAxisSuffix1 {
            get {
                return ResourceManager.GetString("S_SeparateAxisAxisSuffix1", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisAxisSuffix2 {
            get {
                return ResourceManager.GetString("S_SeparateAxisAxisSuffix2", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisAxisSuffix3 {
            get {
                return ResourceManager.GetString("S_SeparateAxisAxisSuffix3", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisContentsRotation {
            get {
                return ResourceManager.GetString("S_SeparateAxisContentsRotation", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisDecoration1 {
            get {
                return ResourceManager.GetString("S_SeparateAxisDecoration1", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisDecoration2 {
            get {
                return ResourceManager.GetString("S_SeparateAxisDecoration2", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisDecoration3 {
            get {
                return ResourceManager.GetString("S_SeparateAxisDecoration3", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisEndAngle {
            get {
                return ResourceManager.GetString("S_SeparateAxisEndAngle", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisEntityName {
            get {
                return ResourceManager.GetString("S_SeparateAxisEntityName", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisFirstFractureOffset {
            get {
                return ResourceManager.GetString("S_SeparateAxisFirstFractureOffset", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisHideMarker {
            get {
                return ResourceManager.GetString("S_SeparateAxisHideMarker", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisNumberOfCircles {
            get {
                return ResourceManager.GetString("S_SeparateAxisNumberOfCircles", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisNumberOfMarkers {
            get {
                return ResourceManager.GetString("S_SeparateAxisNumberOfMarkers", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisOrientationDecoration1 {
            get {
                return ResourceManager.GetString("S_SeparateAxisOrientationDecoration1", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisOrientationDecoration2 {
            get {
                return ResourceManager.GetString("S_SeparateAxisOrientationDecoration2", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisOverhang {
            get {
                return ResourceManager.GetString("S_SeparateAxisOverhang", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisRadius {
            get {
                return ResourceManager.GetString("S_SeparateAxisRadius", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisSecondFractureOffset {
            get {
                return ResourceManager.GetString("S_SeparateAxisSecondFractureOffset", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisShowMarkers {
            get {
                return ResourceManager.GetString("S_SeparateAxisShowMarkers", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisStartAngle {
            get {
                return ResourceManager.GetString("S_SeparateAxisStartAngle", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisTextHeight {
            get {
                return ResourceManager.GetString("S_SeparateAxisTextHeight", resourceCulture);
            }
        }
        
        public static string S_SeparateAxisTextStyle {
            get {
                return ResourceManager.GetString("S_SeparateAxisTextStyle", resourceCulture);
            }
        }
        
        public static string S_SpecificationsEntityName {
            get {
                return ResourceManager.GetString("S_SpecificationsEntityName", resourceCulture);
            }
        }
        
        public static string S_SpecificationsMaskBackground {
            get {
                return ResourceManager.GetString("S_SpecificationsMaskBackground", resourceCulture);
            }
        }
        
        public static string S_SpecificationsTextAlignment {
            get {
                return ResourceManager.GetString("S_SpecificationsTextAlignment", resourceCulture);
            }
        }
        
        public static string S_SpecificationsTextHeight {
            get {
                return ResourceManager.GetString("S_SpecificationsTextHeight", resourceCulture);
            }
        }
        
        public static string S_SpecificationsTextStyle {
            get {
                return ResourceManager.GetString("S_SpecificationsTextStyle", resourceCulture);
            }
        }
        
        public static string S_SpecifyAreaMarkType {
            get {
                return ResourceManager.GetString("S_SpecifyAreaMarkType", resourceCulture);
            }
        }
        
        public static string S_StageLeader1 {
            get {
                return ResourceManager.GetString("S_StageLeader1", resourceCulture);
            }
        }
        
        public static string S_StageLeader2 {
            get {
                return ResourceManager.GetString("S_StageLeader2", resourceCulture);
            }
        }
        
        public static string S_StageLeader3 {
            get {
                return ResourceManager.GetString("S_StageLeader3", resourceCulture);
            }
        }
        
        public static string S_StageLeader4 {
            get {
                return ResourceManager.GetString("S_StageLeader4", resourceCulture);
            }
        }
        
        public static string S_StageLeader5 {
            get {
                return ResourceManager.GetString("S_StageLeader5", resourceCulture);
            }
        }
        
        public static string S_StageLeader6 {
            get {
                return ResourceManager.GetString("S_StageLeader6", resourceCulture);
            }
        }
        
        public static string S_StageLeader7 {
            get {
                return ResourceManager.GetString("S_StageLeader7", resourceCulture);
            }
        }
        
        public static string S_StageLeader8 {
            get {
                return ResourceManager.GetString("S_StageLeader8", resourceCulture);
            }
        }
        
        public static string S_StageLeader9 {
            get {
                return ResourceManager.GetString("S_StageLeader9", resourceCulture);
            }
        }
        
        public static string S_StageLeaderA {
            get {
                return ResourceManager.GetString("S_StageLeaderA", resourceCulture);
            }
        }
        
        public static string S_StageLeaderArrowHeadSize {
            get {
                return ResourceManager.GetString("S_StageLeaderArrowHeadSize", resourceCulture);
            }
        }
        
        public static string S_StageLeaderArrowHeadType {
            get {
                return ResourceManager.GetString("S_StageLeaderArrowHeadType", resourceCulture);
            }
        }
        
        public static string S_StageLeaderConnectionPoint {
            get {
                return ResourceManager.GetString("S_StageLeaderConnectionPoint", resourceCulture);
            }
        }
        
        public static string S_StageLeaderContentAttachment {
            get {
                return ResourceManager.GetString("S_StageLeaderContentAttachment", resourceCulture);
            }
        }
        
        public static string S_StageLeaderContentsPosition {
            get {
                return ResourceManager.GetString("S_StageLeaderContentsPosition", resourceCulture);
            }
        }
        
        public static string S_StageLeaderContentsRotation {
            get {
                return ResourceManager.GetString("S_StageLeaderContentsRotation", resourceCulture);
            }
        }
        
        public static string S_StageLeaderEntityName {
            get {
                return ResourceManager.GetString("S_StageLeaderEntityName", resourceCulture);
            }
        }
        
        public static string S_StageLeaderMaskBackground {
            get {
                return ResourceManager.GetString("S_StageLeaderMaskBackground", resourceCulture);
            }
        }
        
        public static string S_StageLeaderShowFirstRowBoundary {
            get {
                return ResourceManager.GetString("S_StageLeaderShowFirstRowBoundary", resourceCulture);
            }
        }
        
        public static string S_StageLeaderTextAlignment {
            get {
                return ResourceManager.GetString("S_StageLeaderTextAlignment", resourceCulture);
            }
        }
        
        public static string S_StageLeaderTextHeight {
            get {
                return ResourceManager.GetString("S_StageLeaderTextHeight", resourceCulture);
            }
        }
        
        public static string S_StageLeaderTextStyle {
            get {
                return ResourceManager.GetString("S_StageLeaderTextStyle", resourceCulture);
            }
        }
        
        public static string S_StageLeaderX {
            get {
                return ResourceManager.GetString("S_StageLeaderX", resourceCulture);
            }
        }
        
        public static string S_ViewArrowHeadSize {
            get {
                return ResourceManager.GetString("S_ViewArrowHeadSize", resourceCulture);
            }
        }
        
        public static string S_ViewArrowHeadType {
            get {
                return ResourceManager.GetString("S_ViewArrowHeadType", resourceCulture);
            }
        }
        
        public static string S_ViewArrowLength {
            get {
                return ResourceManager.GetString("S_ViewArrowLength", resourceCulture);
            }
        }
        
        public static string S_ViewContentsPosition {
            get {
                return ResourceManager.GetString("S_ViewContentsPosition", resourceCulture);
            }
        }
        
        public static string S_ViewContentsRotation {
            get {
                return ResourceManager.GetString("S_ViewContentsRotation", resourceCulture);
            }
        }
        
        public static string S_ViewDirection {
            get {
                return ResourceManager.GetString("S_ViewDirection", resourceCulture);
            }
        }
        
        public static string S_ViewEntityName {
            get {
                return ResourceManager.GetString("S_ViewEntityName", resourceCulture);
            }
        }
        
        public static string S_ViewLabelEntityName {
            get {
                return ResourceManager.GetString("S_ViewLabelEntityName", resourceCulture);
            }
        }
        
        public static string S_ViewLabelIsSection {
            get {
                return ResourceManager.GetString("S_ViewLabelIsSection", resourceCulture);
            }
        }
        
        public static string S_ViewLabelMaskBackground {
            get {
                return ResourceManager.GetString("S_ViewLabelMaskBackground", resourceCulture);
            }
        }
        
        public static string S_ViewLabelNumber {
            get {
                return ResourceManager.GetString("S_ViewLabelNumber", resourceCulture);
            }
        }
        
        public static string S_ViewLabelPrefix {
            get {
                return ResourceManager.GetString("S_ViewLabelPrefix", resourceCulture);
            }
        }
        
        public static string S_ViewLabelSheetNumber {
            get {
                return ResourceManager.GetString("S_ViewLabelSheetNumber", resourceCulture);
            }
        }
        
        public static string S_ViewLabelText {
            get {
                return ResourceManager.GetString("S_ViewLabelText", resourceCulture);
            }
        }
        
        public static string S_ViewLabelTextHeight {
            get {
                return ResourceManager.GetString("S_ViewLabelTextHeight", resourceCulture);
            }
        }
        
        public static string S_ViewLabelTextHeightSmall {
            get {
                return ResourceManager.GetString("S_ViewLabelTextHeightSmall", resourceCulture);
            }
        }
        
        public static string S_ViewLabelTextStyle {
            get {
                return ResourceManager.GetString("S_ViewLabelTextStyle", resourceCulture);
            }
        }
        
        public static string S_ViewMaskBackground {
            get {
                return ResourceManager.GetString("S_ViewMaskBackground", resourceCulture);
            }
        }
        
        public static string S_ViewNumber {
            get {
                return ResourceManager.GetString("S_ViewNumber", resourceCulture);
            }
        }
        
        public static string S_ViewSheetNumber {
            get {
                return ResourceManager.GetString("S_ViewSheetNumber", resourceCulture);
            }
        }
        
        public static string S_ViewTextAlignment {
            get {
                return ResourceManager.GetString("S_ViewTextAlignment", resourceCulture);
            }
        }
        
        public static string S_ViewTextHeight {
            get {
                return ResourceManager.GetString("S_ViewTextHeight", resourceCulture);
            }
        }
        
        public static string S_ViewTextStyle {
            get {
                return ResourceManager.GetString("S_ViewTextStyle", resourceCulture);
            }
        }
        
        public static string S_WeldAssemblyEntityName {
            get {
                return ResourceManager.GetString("S_WeldAssemblyEntityName", resourceCulture);
            }
        }
        
        public static string S_WeldAssemblyJointType {
            get {
                return ResourceManager.GetString("S_WeldAssemblyJointType", resourceCulture);
            }
        }
        
        public static string S_WeldAssemblyPreparationType {
            get {
                return ResourceManager.GetString("S_WeldAssemblyPreparationType", resourceCulture);
            }
        }
        
        public static string S_WeldAssemblyWeldType {
            get {
                return ResourceManager.GetString("S_WeldAssemblyWeldType", resourceCulture);
            }
        }
        
        public static string S_WeldJointEntityName {
            get {
                return ResourceManager.GetString("S_WeldJointEntityName", resourceCulture);
            }
        }
        
        public static string S_WeldJointJointType {
            get {
                return ResourceManager.GetString("S_WeldJointJointType", resourceCulture);
            }
        }
        
        public static string S_WeldJointLargeCrossHalfHeight {
            get {
                return ResourceManager.GetString("S_WeldJointLargeCrossHalfHeight", resourceCulture);
            }
        }
        
        public static string S_WeldJointLargeCrossStep {
            get {
                return ResourceManager.GetString("S_WeldJointLargeCrossStep", resourceCulture);
            }
        }
        
        public static string S_WeldJointLargeStripeHalfHeight {
            get {
                return ResourceManager.GetString("S_WeldJointLargeStripeHalfHeight", resourceCulture);
            }
        }
        
        public static string S_WeldJointSeriesInterval {
            get {
                return ResourceManager.GetString("S_WeldJointSeriesInterval", resourceCulture);
            }
        }
        
        public static string S_WeldJointSeriesLength {
            get {
                return ResourceManager.GetString("S_WeldJointSeriesLength", resourceCulture);
            }
        }
        
        public static string S_WeldJointSmallCrossHeight {
            get {
                return ResourceManager.GetString("S_WeldJointSmallCrossHeight", resourceCulture);
            }
        }
        
        public static string S_WeldJointSmallCrossStep {
            get {
                return ResourceManager.GetString("S_WeldJointSmallCrossStep", resourceCulture);
            }
        }
        
        public static string S_WeldJointSmallStripeHeight {
            get {
                return ResourceManager.GetString("S_WeldJointSmallStripeHeight", resourceCulture);
            }
        }
        
        public static string S_WeldJointSpaceLength {
            get {
                return ResourceManager.GetString("S_WeldJointSpaceLength", resourceCulture);
            }
        }
        
        public static string S_WeldJointStripeStep {
            get {
                return ResourceManager.GetString("S_WeldJointStripeStep", resourceCulture);
            }
        }
        
        public static string S_WeldLegEntityName {
            get {
                return ResourceManager.GetString("S_WeldLegEntityName", resourceCulture);
            }
        }
        
        public static string S_WeldLegLength {
            get {
                return ResourceManager.GetString("S_WeldLegLength", resourceCulture);
            }
        }
        
        public static string SAChooseMarker2 {
            get {
                return ResourceManager.GetString("SAChooseMarker2", resourceCulture);
            }
        }
        
        public static string SAChooseMarker3 {
            get {
                return ResourceManager.GetString("SAChooseMarker3", resourceCulture);
            }
        }
        
        public static string SAEditOptions {
            get {
                return ResourceManager.GetString("SAEditOptions", resourceCulture);
            }
        }
        
        public static string SAEnterCenterPoint {
            get {
                return ResourceManager.GetString("SAEnterCenterPoint", resourceCulture);
            }
        }
        
        public static string SAEnterDecorationType {
            get {
                return ResourceManager.GetString("SAEnterDecorationType", resourceCulture);
            }
        }
        
        public static string SAEnterOption {
            get {
                return ResourceManager.GetString("SAEnterOption", resourceCulture);
            }
        }
        
        public static string SAEnterType {
            get {
                return ResourceManager.GetString("SAEnterType", resourceCulture);
            }
        }
        
        public static string SAOrientMarkerOptions {
            get {
                return ResourceManager.GetString("SAOrientMarkerOptions", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap SaveStyle {
            get {
                object obj = ResourceManager.GetObject("SaveStyle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Section {
            get {
                return ResourceManager.GetString("Section", resourceCulture);
            }
        }
        
        public static string SectionArrowLength {
            get {
                return ResourceManager.GetString("SectionArrowLength", resourceCulture);
            }
        }
        
        public static string SectionArrowOffset {
            get {
                return ResourceManager.GetString("SectionArrowOffset", resourceCulture);
            }
        }
        
        public static string SectionLineLength {
            get {
                return ResourceManager.GetString("SectionLineLength", resourceCulture);
            }
        }
        
        public static string SectionLineWidth {
            get {
                return ResourceManager.GetString("SectionLineWidth", resourceCulture);
            }
        }
        
        public static string SectionMiddleLineLength {
            get {
                return ResourceManager.GetString("SectionMiddleLineLength", resourceCulture);
            }
        }
        
        public static string SelectAMultileader {
            get {
                return ResourceManager.GetString("SelectAMultileader", resourceCulture);
            }
        }
        
        public static string SelectAMultileaderOrSDDCLeader {
            get {
                return ResourceManager.GetString("SelectAMultileaderOrSDDCLeader", resourceCulture);
            }
        }
        
        public static string SelectBolt {
            get {
                return ResourceManager.GetString("SelectBolt", resourceCulture);
            }
        }
        
        public static string SelectCrestDirectionHorizontalVertical {
            get {
                return ResourceManager.GetString("SelectCrestDirectionHorizontalVertical", resourceCulture);
            }
        }
        
        public static string SelectCurve {
            get {
                return ResourceManager.GetString("SelectCurve", resourceCulture);
            }
        }
        
        public static string SelectedObjectIsNotPolyline {
            get {
                return ResourceManager.GetString("SelectedObjectIsNotPolyline", resourceCulture);
            }
        }
        
        public static string SelectFirstBolt {
            get {
                return ResourceManager.GetString("SelectFirstBolt", resourceCulture);
            }
        }
        
        public static string SelectFirstEdge {
            get {
                return ResourceManager.GetString("SelectFirstEdge", resourceCulture);
            }
        }
        
        public static string SelectFirstPlate {
            get {
                return ResourceManager.GetString("SelectFirstPlate", resourceCulture);
            }
        }
        
        public static string SelectFirstPoint {
            get {
                return ResourceManager.GetString("SelectFirstPoint", resourceCulture);
            }
        }
        
        public static string SelectLeader {
            get {
                return ResourceManager.GetString("SelectLeader", resourceCulture);
            }
        }
        
        public static string SelectLeaderAngleStep15304590 {
            get {
                return ResourceManager.GetString("SelectLeaderAngleStep15304590", resourceCulture);
            }
        }
        
        public static string SelectLevelMarkOrEnterBasePoint {
            get {
                return ResourceManager.GetString("SelectLevelMarkOrEnterBasePoint", resourceCulture);
            }
        }
        
        public static string SelectObject {
            get {
                return ResourceManager.GetString("SelectObject", resourceCulture);
            }
        }
        
        public static string SelectPlate {
            get {
                return ResourceManager.GetString("SelectPlate", resourceCulture);
            }
        }
        
        public static string SelectPolylineOrBoundingForm {
            get {
                return ResourceManager.GetString("SelectPolylineOrBoundingForm", resourceCulture);
            }
        }
        
        public static string SelectPolylineOrLine {
            get {
                return ResourceManager.GetString("SelectPolylineOrLine", resourceCulture);
            }
        }
        
        public static string SelectPolylineOrWeldJoint {
            get {
                return ResourceManager.GetString("SelectPolylineOrWeldJoint", resourceCulture);
            }
        }
        
        public static string SelectSecondBolt {
            get {
                return ResourceManager.GetString("SelectSecondBolt", resourceCulture);
            }
        }
        
        public static string SelectSecondEdge {
            get {
                return ResourceManager.GetString("SelectSecondEdge", resourceCulture);
            }
        }
        
        public static string SelectSecondPlate {
            get {
                return ResourceManager.GetString("SelectSecondPlate", resourceCulture);
            }
        }
        
        public static string SelectSecondPoint {
            get {
                return ResourceManager.GetString("SelectSecondPoint", resourceCulture);
            }
        }
        
        public static string SelectSnapPoint {
            get {
                return ResourceManager.GetString("SelectSnapPoint", resourceCulture);
            }
        }
        
        public static string SelectTableArea {
            get {
                return ResourceManager.GetString("SelectTableArea", resourceCulture);
            }
        }
        
        public static string SelectTextPoint {
            get {
                return ResourceManager.GetString("SelectTextPoint", resourceCulture);
            }
        }
        
        public static string SelectThirdPoint {
            get {
                return ResourceManager.GetString("SelectThirdPoint", resourceCulture);
            }
        }
        
        public static string SeparateAxis {
            get {
                return ResourceManager.GetString("SeparateAxis", resourceCulture);
            }
        }
        
        public static string SeparateAxisStyleName {
            get {
                return ResourceManager.GetString("SeparateAxisStyleName", resourceCulture);
            }
        }
        
        public static string TelrarexCategoryName {
            get {
                return ResourceManager.GetString("TelrarexCategoryName", resourceCulture);
            }
        }
        
        public static string SideExternal {
            get {
                return ResourceManager.GetString("SideExternal", resourceCulture);
            }
        }
        
        public static string SideInternal {
            get {
                return ResourceManager.GetString("SideInternal", resourceCulture);
            }
        }
        
        public static string Specifications {
            get {
                return ResourceManager.GetString("Specifications", resourceCulture);
            }
        }
        
        public static string SpecifyAreaMarkInsertionPoint {
            get {
                return ResourceManager.GetString("SpecifyAreaMarkInsertionPoint", resourceCulture);
            }
        }
        
        public static string SpecifyAssemblyTypeLapTeeButtAngular {
            get {
                return ResourceManager.GetString("SpecifyAssemblyTypeLapTeeButtAngular", resourceCulture);
            }
        }
        
        public static string SpecifyBevelsBevelNoBevel {
            get {
                return ResourceManager.GetString("SpecifyBevelsBevelNoBevel", resourceCulture);
            }
        }
        
        public static string SpecifyBoundingFormTypeWaterproofingGroundBoundaryBoundingFormingThermoInsulationHatchStrip {
            get {
                return ResourceManager.GetString("SpecifyBoundingFormTypeWaterproofingGroundBoundaryBoundingFormingThermoInsulationHatchStrip", resourceCulture);
            }
        }
        
        public static string SpecifyFirstLinePosition {
            get {
                return ResourceManager.GetString("SpecifyFirstLinePosition", resourceCulture);
            }
        }
        
        public static string SpecifyFirstPoint {
            get {
                return ResourceManager.GetString("SpecifyFirstPoint", resourceCulture);
            }
        }
        
        public static string SpecifyFirstPointOnContourOrPolyline {
            get {
                return ResourceManager.GetString("SpecifyFirstPointOnContourOrPolyline", resourceCulture);
            }
        }
        
        public static string SpecifyFirstPointOnContourOrTypePolyline {
            get {
                return ResourceManager.GetString("SpecifyFirstPointOnContourOrTypePolyline", resourceCulture);
            }
        }
        
        public static string SpecifyInscriptionType {
            get {
                return ResourceManager.GetString("SpecifyInscriptionType", resourceCulture);
            }
        }
        
        public static string SpecifyInsertionPoint {
            get {
                return ResourceManager.GetString("SpecifyInsertionPoint", resourceCulture);
            }
        }
        
        public static string SpecifyJointSide1Side2Side {
            get {
                return ResourceManager.GetString("SpecifyJointSide1Side2Side", resourceCulture);
            }
        }
        
        public static string SpecifyLeaderPosition {
            get {
                return ResourceManager.GetString("SpecifyLeaderPosition", resourceCulture);
            }
        }
        
        public static string SpecifyMarkPosition {
            get {
                return ResourceManager.GetString("SpecifyMarkPosition", resourceCulture);
            }
        }
        
        public static string SpecifyNextPoint {
            get {
                return ResourceManager.GetString("SpecifyNextPoint", resourceCulture);
            }
        }
        
        public static string SpecifyNextPointOnContourOrArcClose {
            get {
                return ResourceManager.GetString("SpecifyNextPointOnContourOrArcClose", resourceCulture);
            }
        }
        
        public static string SpecifyNextPointOnContourOrClose {
            get {
                return ResourceManager.GetString("SpecifyNextPointOnContourOrClose", resourceCulture);
            }
        }
        
        public static string SpecifyNextPointOnContourOrLineClose {
            get {
                return ResourceManager.GetString("SpecifyNextPointOnContourOrLineClose", resourceCulture);
            }
        }
        
        public static string SpecifyNextSectionPoint {
            get {
                return ResourceManager.GetString("SpecifyNextSectionPoint", resourceCulture);
            }
        }
        
        public static string SpecifyObjectTypesBoltsPlatesBOltplate {
            get {
                return ResourceManager.GetString("SpecifyObjectTypesBoltsPlatesBOltplate", resourceCulture);
            }
        }
        
        public static string SpecifyPolylineBoundingFormOrTypePoints {
            get {
                return ResourceManager.GetString("SpecifyPolylineBoundingFormOrTypePoints", resourceCulture);
            }
        }
        
        public static string SpecifyPolylineSectionOrPoints {
            get {
                return ResourceManager.GetString("SpecifyPolylineSectionOrPoints", resourceCulture);
            }
        }
        
        public static string SpecifyPolylineWeldJointOrPoints {
            get {
                return ResourceManager.GetString("SpecifyPolylineWeldJointOrPoints", resourceCulture);
            }
        }
        
        public static string SpecifyPositionPointForInscription {
            get {
                return ResourceManager.GetString("SpecifyPositionPointForInscription", resourceCulture);
            }
        }
        
        public static string SpecifySecondLinePosition {
            get {
                return ResourceManager.GetString("SpecifySecondLinePosition", resourceCulture);
            }
        }
        
        public static string SpecifySectionLookDirection {
            get {
                return ResourceManager.GetString("SpecifySectionLookDirection", resourceCulture);
            }
        }
        
        public static string SpecifySideOfJoint {
            get {
                return ResourceManager.GetString("SpecifySideOfJoint", resourceCulture);
            }
        }
        
        public static string SpecifySpecificationsLocation {
            get {
                return ResourceManager.GetString("SpecifySpecificationsLocation", resourceCulture);
            }
        }
        
        public static string SpecifySpecificationsSize {
            get {
                return ResourceManager.GetString("SpecifySpecificationsSize", resourceCulture);
            }
        }
        
        public static string SpecifyTextBlockLocationUndo {
            get {
                return ResourceManager.GetString("SpecifyTextBlockLocationUndo", resourceCulture);
            }
        }
        
        public static string SpecifyTextLocation {
            get {
                return ResourceManager.GetString("SpecifyTextLocation", resourceCulture);
            }
        }
        
        public static string SpecifyTextLocationLeaderAngleCRestAngle {
            get {
                return ResourceManager.GetString("SpecifyTextLocationLeaderAngleCRestAngle", resourceCulture);
            }
        }
        
        public static string SpecifyTextLocationUndo {
            get {
                return ResourceManager.GetString("SpecifyTextLocationUndo", resourceCulture);
            }
        }
        
        public static string SpecifyViewLabelPosition {
            get {
                return ResourceManager.GetString("SpecifyViewLabelPosition", resourceCulture);
            }
        }
        
        public static string SpecifyViewLabelType {
            get {
                return ResourceManager.GetString("SpecifyViewLabelType", resourceCulture);
            }
        }
        
        public static string SpecifyWeldJointType {
            get {
                return ResourceManager.GetString("SpecifyWeldJointType", resourceCulture);
            }
        }
        
        public static string StageLeader {
            get {
                return ResourceManager.GetString("StageLeader", resourceCulture);
            }
        }
        
        public static string StageLeaderStyle {
            get {
                return ResourceManager.GetString("StageLeaderStyle", resourceCulture);
            }
        }
        
        public static string Step {
            get {
                return ResourceManager.GetString("Step", resourceCulture);
            }
        }
        
        public static string Style {
            get {
                return ResourceManager.GetString("Style", resourceCulture);
            }
        }
        
        public static string StyleChangedMessage {
            get {
                return ResourceManager.GetString("StyleChangedMessage", resourceCulture);
            }
        }
        
        public static string StyleConfirmChanges {
            get {
                return ResourceManager.GetString("StyleConfirmChanges", resourceCulture);
            }
        }
        
        public static string StyleNewMessage {
            get {
                return ResourceManager.GetString("StyleNewMessage", resourceCulture);
            }
        }
        
        public static string StylesPalette {
            get {
                return ResourceManager.GetString("StylesPalette", resourceCulture);
            }
        }
        
        public static string StyleWillBeDeleted {
            get {
                return ResourceManager.GetString("StyleWillBeDeleted", resourceCulture);
            }
        }
        
        public static string SuccessfullyRegistered {
            get {
                return ResourceManager.GetString("SuccessfullyRegistered", resourceCulture);
            }
        }
        
        public static string SuccessfullyUnregistered {
            get {
                return ResourceManager.GetString("SuccessfullyUnregistered", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap symbol_01 {
            get {
                object obj = ResourceManager.GetObject("symbol_01", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string TechnicalNotes {
            get {
                return ResourceManager.GetString("TechnicalNotes", resourceCulture);
            }
        }
        
        public static string Tee2Plates {
            get {
                return ResourceManager.GetString("Tee2Plates", resourceCulture);
            }
        }
        
        public static string TextAlignment {
            get {
                return ResourceManager.GetString("TextAlignment", resourceCulture);
            }
        }
        
        public static string TextBorderCoefficient {
            get {
                return ResourceManager.GetString("TextBorderCoefficient", resourceCulture);
            }
        }
        
        public static string TextDictionary {
            get {
                return ResourceManager.GetString("TextDictionary", resourceCulture);
            }
        }
        
        public static string TextEditorNotPresent {
            get {
                return ResourceManager.GetString("TextEditorNotPresent", resourceCulture);
            }
        }
        
        public static string TextGap {
            get {
                return ResourceManager.GetString("TextGap", resourceCulture);
            }
        }
        
        public static string TextHeight {
            get {
                return ResourceManager.GetString("TextHeight", resourceCulture);
            }
        }
        
        public static string TextHeightSmall {
            get {
                return ResourceManager.GetString("TextHeightSmall", resourceCulture);
            }
        }
        
        public static string TextLocationIndent {
            get {
                return ResourceManager.GetString("TextLocationIndent", resourceCulture);
            }
        }
        
        public static string TextStyleName {
            get {
                return ResourceManager.GetString("TextStyleName", resourceCulture);
            }
        }
        
        public static string ThermoInsulation {
            get {
                return ResourceManager.GetString("ThermoInsulation", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap TreeA1 {
            get {
                object obj = ResourceManager.GetObject("TreeA1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap TreeA2 {
            get {
                object obj = ResourceManager.GetObject("TreeA2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap TreeAFlat {
            get {
                object obj = ResourceManager.GetObject("TreeAFlat", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string TwoEdgeBevel {
            get {
                return ResourceManager.GetString("TwoEdgeBevel", resourceCulture);
            }
        }
        
        public static string TwoSided {
            get {
                return ResourceManager.GetString("TwoSided", resourceCulture);
            }
        }
        
        public static string UserProfileStr {
            get {
                return ResourceManager.GetString("UserProfileStr", resourceCulture);
            }
        }
        
        public static string VerticalCount {
            get {
                return ResourceManager.GetString("VerticalCount", resourceCulture);
            }
        }
        
        public static string VerticalTextOffset {
            get {
                return ResourceManager.GetString("VerticalTextOffset", resourceCulture);
            }
        }
        
        public static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }
        
        public static string ViewArrowLength {
            get {
                return ResourceManager.GetString("ViewArrowLength", resourceCulture);
            }
        }
        
        public static string ViewGetArrowsCount {
            get {
                return ResourceManager.GetString("ViewGetArrowsCount", resourceCulture);
            }
        }
        
        public static string ViewGetFirstArrowHeadPoint {
            get {
                return ResourceManager.GetString("ViewGetFirstArrowHeadPoint", resourceCulture);
            }
        }
        
        public static string ViewGetFirstArrowTailPoint {
            get {
                return ResourceManager.GetString("ViewGetFirstArrowTailPoint", resourceCulture);
            }
        }
        
        public static string ViewGetLookDirection {
            get {
                return ResourceManager.GetString("ViewGetLookDirection", resourceCulture);
            }
        }
        
        public static string ViewGetPrefix {
            get {
                return ResourceManager.GetString("ViewGetPrefix", resourceCulture);
            }
        }
        
        public static string ViewGetSecondArrowPoint {
            get {
                return ResourceManager.GetString("ViewGetSecondArrowPoint", resourceCulture);
            }
        }
        
        public static string ViewGetSheetNumber {
            get {
                return ResourceManager.GetString("ViewGetSheetNumber", resourceCulture);
            }
        }
        
        public static string ViewLabel {
            get {
                return ResourceManager.GetString("ViewLabel", resourceCulture);
            }
        }
        
        public static string ViewType1 {
            get {
                return ResourceManager.GetString("ViewType1", resourceCulture);
            }
        }
        
        public static string ViewType2 {
            get {
                return ResourceManager.GetString("ViewType2", resourceCulture);
            }
        }
        
        public static string ViewType3 {
            get {
                return ResourceManager.GetString("ViewType3", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string Waterproofing {
            get {
                return ResourceManager.GetString("Waterproofing", resourceCulture);
            }
        }
        
        public static string WaveRatio {
            get {
                return ResourceManager.GetString("WaveRatio", resourceCulture);
            }
        }
        
        public static string WeldAssembly {
            get {
                return ResourceManager.GetString("WeldAssembly", resourceCulture);
            }
        }
        
        public static string WeldJoint {
            get {
                return ResourceManager.GetString("WeldJoint", resourceCulture);
            }
        }
        
        public static string WeldJointAngularSeriesLength {
            get {
                return ResourceManager.GetString("WeldJointAngularSeriesLength", resourceCulture);
            }
        }
        
        public static string WeldJointButtSeriesLength {
            get {
                return ResourceManager.GetString("WeldJointButtSeriesLength", resourceCulture);
            }
        }
        
        public static string WeldJointFormTitle {
            get {
                return ResourceManager.GetString("WeldJointFormTitle", resourceCulture);
            }
        }
        
        public static string WeldJointGOST {
            get {
                return ResourceManager.GetString("WeldJointGOST", resourceCulture);
            }
        }
        
        public static string WeldLeg {
            get {
                return ResourceManager.GetString("WeldLeg", resourceCulture);
            }
        }
        
        public static string WithMultiplicity {
            get {
                return ResourceManager.GetString("WithMultiplicity", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string ZigzagLength {
            get {
                return ResourceManager.GetString("ZigzagLength", resourceCulture);
            }
        }
        
        public static string ZigzagWidth {
            get {
                return ResourceManager.GetString("ZigzagWidth", resourceCulture);
            }
        }
    }
}
