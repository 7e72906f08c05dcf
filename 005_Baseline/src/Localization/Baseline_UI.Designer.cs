namespace Baseline.Localization {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Baseline_UI {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Baseline_UI() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Baseline.Localization.Baseline.UI", typeof(Baseline_UI).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ColX {
            get {
                return ResourceManager.GetString("ColX", resourceCulture);
            }
        }

        public static string ColY {
            get {
                return ResourceManager.GetString("ColY", resourceCulture);
            }
        }

        public static string ColZ {
            get {
                return ResourceManager.GetString("ColZ", resourceCulture);
            }
        }

        public static string CommandAddArea_Caption {
            get {
                return ResourceManager.GetString("CommandAddArea_Caption", resourceCulture);
            }
        }

        public static string CommandAddArea_Message {
            get {
                return ResourceManager.GetString("CommandAddArea_Message", resourceCulture);
            }
        }

        public static string CommandAddArea_Tooltip {
            get {
                return ResourceManager.GetString("CommandAddArea_Tooltip", resourceCulture);
            }
        }

        public static string CommandAddSchematization_Caption {
            get {
                return ResourceManager.GetString("CommandAddSchematization_Caption", resourceCulture);
            }
        }

        public static string CommandAddSchematization_Message {
            get {
                return ResourceManager.GetString("CommandAddSchematization_Message", resourceCulture);
            }
        }

        public static string CommandAddSchematization_Tooltip {
            get {
                return ResourceManager.GetString("CommandAddSchematization_Tooltip", resourceCulture);
            }
        }

        public static string CommandAddVariant_Caption {
            get {
                return ResourceManager.GetString("CommandAddVariant_Caption", resourceCulture);
            }
        }

        public static string CommandAddVariant_Message {
            get {
                return ResourceManager.GetString("CommandAddVariant_Message", resourceCulture);
            }
        }

        public static string CommandAddVariant_Tooltip {
            get {
                return ResourceManager.GetString("CommandAddVariant_Tooltip", resourceCulture);
            }
        }

        public static string CommandAssimilationMeasure_Caption {
            get {
                return ResourceManager.GetString("CommandAssimilationMeasure_Caption", resourceCulture);
            }
        }

        public static string CommandAssimilationMeasure_Message {
            get {
                return ResourceManager.GetString("CommandAssimilationMeasure_Message", resourceCulture);
            }
        }

        public static string CommandAssimilationMeasure_Tooltip {
            get {
                return ResourceManager.GetString("CommandAssimilationMeasure_Tooltip", resourceCulture);
            }
        }

        public static string CommandBaselineHelp_Caption {
            get {
                return ResourceManager.GetString("CommandBaselineHelp_Caption", resourceCulture);
            }
        }

        public static string CommandBaselineHelp_Message {
            get {
                return ResourceManager.GetString("CommandBaselineHelp_Message", resourceCulture);
            }
        }

        public static string CommandBaselineHelp_Tooltip {
            get {
                return ResourceManager.GetString("CommandBaselineHelp_Tooltip", resourceCulture);
            }
        }

        public static string CommandBaselineInfo_Caption {
            get {
                return ResourceManager.GetString("CommandBaselineInfo_Caption", resourceCulture);
            }
        }

        public static string CommandBaselineInfo_Message {
            get {
                return ResourceManager.GetString("CommandBaselineInfo_Message", resourceCulture);
            }
        }

        public static string CommandBaselineInfo_Tooltip {
            get {
                return ResourceManager.GetString("CommandBaselineInfo_Tooltip", resourceCulture);
            }
        }

        public static string CommandBatch_Caption {
            get {
                return ResourceManager.GetString("CommandBatch_Caption", resourceCulture);
            }
        }

        public static string CommandBatch_CaptionSetParameters {
            get {
                return ResourceManager.GetString("CommandBatch_CaptionSetParameters", resourceCulture);
            }
        }

        public static string CommandBatch_Message {
            get {
                return ResourceManager.GetString("CommandBatch_Message", resourceCulture);
            }
        }

        public static string CommandBatch_Tooltip {
            get {
                return ResourceManager.GetString("CommandBatch_Tooltip", resourceCulture);
            }
        }

        public static string CommandCheckVariant_Caption {
            get {
                return ResourceManager.GetString("CommandCheckVariant_Caption", resourceCulture);
            }
        }

        public static string CommandCheckVariant_Message {
            get {
                return ResourceManager.GetString("CommandCheckVariant_Message", resourceCulture);
            }
        }

        public static string CommandCheckVariant_Tooltip {
            get {
                return ResourceManager.GetString("CommandCheckVariant_Tooltip", resourceCulture);
            }
        }

        public static string CommandClip_Caption {
            get {
                return ResourceManager.GetString("CommandClip_Caption", resourceCulture);
            }
        }

        public static string CommandClip_Message {
            get {
                return ResourceManager.GetString("CommandClip_Message", resourceCulture);
            }
        }

        public static string CommandClip_Tooltip {
            get {
                return ResourceManager.GetString("CommandClip_Tooltip", resourceCulture);
            }
        }

        public static string CommandConversionProfiles_Caption {
            get {
                return ResourceManager.GetString("CommandConversionProfiles_Caption", resourceCulture);
            }
        }

        public static string CommandConversionProfiles_Message {
            get {
                return ResourceManager.GetString("CommandConversionProfiles_Message", resourceCulture);
            }
        }

        public static string CommandConversionProfiles_Tooltip {
            get {
                return ResourceManager.GetString("CommandConversionProfiles_Tooltip", resourceCulture);
            }
        }

        public static string CommandConversionRoughnessElementsStep1_Caption {
            get {
                return ResourceManager.GetString("CommandConversionRoughnessElementsStep1_Caption", resourceCulture);
            }
        }

        public static string CommandConversionRoughnessElementsStep1_Message {
            get {
                return ResourceManager.GetString("CommandConversionRoughnessElementsStep1_Message", resourceCulture);
            }
        }

        public static string CommandConversionRoughnessElementsStep1_Tooltip {
            get {
                return ResourceManager.GetString("CommandConversionRoughnessElementsStep1_Tooltip", resourceCulture);
            }
        }

        public static string CommandConversionRoughnessElementsStep2_Caption {
            get {
                return ResourceManager.GetString("CommandConversionRoughnessElementsStep2_Caption", resourceCulture);
            }
        }

        public static string CommandConversionRoughnessElementsStep2_Message {
            get {
                return ResourceManager.GetString("CommandConversionRoughnessElementsStep2_Message", resourceCulture);
            }
        }

        public static string CommandConversionRoughnessElementsStep2_Tooltip {
            get {
                return ResourceManager.GetString("CommandConversionRoughnessElementsStep2_Tooltip", resourceCulture);
            }
        }

        public static string CommandConversionSwan_Caption {
            get {
                return ResourceManager.GetString("CommandConversionSwan_Caption", resourceCulture);
            }
        }

        public static string CommandConversionSwan_Message {
            get {
                return ResourceManager.GetString("CommandConversionSwan_Message", resourceCulture);
            }
        }

        public static string CommandConversionSwan_Tooltip {
            get {
                return ResourceManager.GetString("CommandConversionSwan_Tooltip", resourceCulture);
            }
        }

        public static string CommandCreateBatch_Caption {
            get {
                return ResourceManager.GetString("CommandCreateBatch_Caption", resourceCulture);
            }
        }

        public static string CommandCreateBatch_Message {
            get {
                return ResourceManager.GetString("CommandCreateBatch_Message", resourceCulture);
            }
        }

        public static string CommandCreateBatch_Tooltip {
            get {
                return ResourceManager.GetString("CommandCreateBatch_Tooltip", resourceCulture);
            }
        }

        public static string CommandErase_Caption {
            get {
                return ResourceManager.GetString("CommandErase_Caption", resourceCulture);
            }
        }

        public static string CommandErase_Message {
            get {
                return ResourceManager.GetString("CommandErase_Message", resourceCulture);
            }
        }

        public static string CommandErase_Tooltip {
            get {
                return ResourceManager.GetString("CommandErase_Tooltip", resourceCulture);
            }
        }

        public static string CommandRelationSobekWaqua_Caption {
            get {
                return ResourceManager.GetString("CommandRelationSobekWaqua_Caption", resourceCulture);
            }
        }

        public static string CommandRelationSobekWaqua_Message {
            get {
                return ResourceManager.GetString("CommandRelationSobekWaqua_Message", resourceCulture);
            }
        }

        public static string CommandRelationSobekWaqua_Tooltip {
            get {
                return ResourceManager.GetString("CommandRelationSobekWaqua_Tooltip", resourceCulture);
            }
        }

        public static string CommandSetActiveVariant_Caption {
            get {
                return ResourceManager.GetString("CommandSetActiveVariant_Caption", resourceCulture);
            }
        }

        public static string CommandSetActiveVariant_Message {
            get {
                return ResourceManager.GetString("CommandSetActiveVariant_Message", resourceCulture);
            }
        }

        public static string CommandSetActiveVariant_Tooltip {
            get {
                return ResourceManager.GetString("CommandSetActiveVariant_Tooltip", resourceCulture);
            }
        }

        public static string CommandSetProjection_Caption {
            get {
                return ResourceManager.GetString("CommandSetProjection_Caption", resourceCulture);
            }
        }

        public static string CommandSetProjection_Message {
            get {
                return ResourceManager.GetString("CommandSetProjection_Message", resourceCulture);
            }
        }

        public static string CommandSetProjection_Tooltip {
            get {
                return ResourceManager.GetString("CommandSetProjection_Tooltip", resourceCulture);
            }
        }

        public static string CommandStartBatch_Caption {
            get {
                return ResourceManager.GetString("CommandStartBatch_Caption", resourceCulture);
            }
        }

        public static string CommandStartBatch_Message {
            get {
                return ResourceManager.GetString("CommandStartBatch_Message", resourceCulture);
            }
        }

        public static string CommandStartBatch_Tooltip {
            get {
                return ResourceManager.GetString("CommandStartBatch_Tooltip", resourceCulture);
            }
        }

        public static string CommandToolboxMessage {
            get {
                return ResourceManager.GetString("CommandToolboxMessage", resourceCulture);
            }
        }

        public static string CommandToolboxTooltip {
            get {
                return ResourceManager.GetString("CommandToolboxTooltip", resourceCulture);
            }
        }

        public static string Delft3D {
            get {
                return ResourceManager.GetString("Delft3D", resourceCulture);
            }
        }

        public static string DlgAboutBoxDescription {
            get {
                return ResourceManager.GetString("DlgAboutBoxDescription", resourceCulture);
            }
        }

        public static string DlgAddArea_Description {
            get {
                return ResourceManager.GetString("DlgAddArea_Description", resourceCulture);
            }
        }

        public static string DlgAddArea_Title {
            get {
                return ResourceManager.GetString("DlgAddArea_Title", resourceCulture);
            }
        }

        public static string DlgAddSchematization_Description {
            get {
                return ResourceManager.GetString("DlgAddSchematization_Description", resourceCulture);
            }
        }

        public static string DlgAddSchematization_Title {
            get {
                return ResourceManager.GetString("DlgAddSchematization_Title", resourceCulture);
            }
        }

        public static string DlgAddVariant_Description {
            get {
                return ResourceManager.GetString("DlgAddVariant_Description", resourceCulture);
            }
        }

        public static string DlgAddVariant_LblCompact {
            get {
                return ResourceManager.GetString("DlgAddVariant_LblCompact", resourceCulture);
            }
        }

        public static string DlgAddVariant_LblRefresh {
            get {
                return ResourceManager.GetString("DlgAddVariant_LblRefresh", resourceCulture);
            }
        }

        public static string DlgAddVariant_LblSetIndices {
            get {
                return ResourceManager.GetString("DlgAddVariant_LblSetIndices", resourceCulture);
            }
        }

        public static string DlgAddVariant_Title {
            get {
                return ResourceManager.GetString("DlgAddVariant_Title", resourceCulture);
            }
        }

        public static string DlgAssimilateMeasures_Description {
            get {
                return ResourceManager.GetString("DlgAssimilateMeasures_Description", resourceCulture);
            }
        }

        public static string DlgAssimilateMeasures_Start {
            get {
                return ResourceManager.GetString("DlgAssimilateMeasures_Start", resourceCulture);
            }
        }

        public static string DlgAssimilateMeasures_Title {
            get {
                return ResourceManager.GetString("DlgAssimilateMeasures_Title", resourceCulture);
            }
        }

        public static string DlgBatch_Description {
            get {
                return ResourceManager.GetString("DlgBatch_Description", resourceCulture);
            }
        }

        public static string DlgBatch_Title {
            get {
                return ResourceManager.GetString("DlgBatch_Title", resourceCulture);
            }
        }

        public static string DlgBatchActions_Description {
            get {
                return ResourceManager.GetString("DlgBatchActions_Description", resourceCulture);
            }
        }

        public static string DlgBatchActions_Title {
            get {
                return ResourceManager.GetString("DlgBatchActions_Title", resourceCulture);
            }
        }

        public static string DlgBatchStart {
            get {
                return ResourceManager.GetString("DlgBatchStart", resourceCulture);
            }
        }

        public static string DlgBatchValidationNOK {
            get {
                return ResourceManager.GetString("DlgBatchValidationNOK", resourceCulture);
            }
        }

        public static string DlgBatchValidationOK {
            get {
                return ResourceManager.GetString("DlgBatchValidationOK", resourceCulture);
            }
        }

        public static string DlgCheckVariant_Title {
            get {
                return ResourceManager.GetString("DlgCheckVariant_Title", resourceCulture);
            }
        }

        public static string DlgClip_Description {
            get {
                return ResourceManager.GetString("DlgClip_Description", resourceCulture);
            }
        }

        public static string DlgClip_Title {
            get {
                return ResourceManager.GetString("DlgClip_Title", resourceCulture);
            }
        }

        public static string DlgConversionSwan_Description {
            get {
                return ResourceManager.GetString("DlgConversionSwan_Description", resourceCulture);
            }
        }

        public static string DlgConversionSwan_Title {
            get {
                return ResourceManager.GetString("DlgConversionSwan_Title", resourceCulture);
            }
        }

        public static string DlgConversionToProfilesTitle {
            get {
                return ResourceManager.GetString("DlgConversionToProfilesTitle", resourceCulture);
            }
        }

        public static string DlgConversionToRoughnessElementsTitle {
            get {
                return ResourceManager.GetString("DlgConversionToRoughnessElementsTitle", resourceCulture);
            }
        }

        public static string DlgErase_Description {
            get {
                return ResourceManager.GetString("DlgErase_Description", resourceCulture);
            }
        }

        public static string DlgErase_Title {
            get {
                return ResourceManager.GetString("DlgErase_Title", resourceCulture);
            }
        }

        public static string DlgMessageAbortFunction {
            get {
                return ResourceManager.GetString("DlgMessageAbortFunction", resourceCulture);
            }
        }

        public static string DlgMessageFunctionFinished {
            get {
                return ResourceManager.GetString("DlgMessageFunctionFinished", resourceCulture);
            }
        }

        public static string DlgRelationSobekWaquaTitle {
            get {
                return ResourceManager.GetString("DlgRelationSobekWaquaTitle", resourceCulture);
            }
        }

        public static string DlgSelectActiveVariant_Description {
            get {
                return ResourceManager.GetString("DlgSelectActiveVariant_Description", resourceCulture);
            }
        }

        public static string DlgSelectActiveVariant_Title {
            get {
                return ResourceManager.GetString("DlgSelectActiveVariant_Title", resourceCulture);
            }
        }

        public static string DlgSelectReferenceVariant_Description {
            get {
                return ResourceManager.GetString("DlgSelectReferenceVariant_Description", resourceCulture);
            }
        }

        public static string DlgSelectReferenceVariant_Title {
            get {
                return ResourceManager.GetString("DlgSelectReferenceVariant_Title", resourceCulture);
            }
        }

        public static string DlgSetProjection_Title {
            get {
                return ResourceManager.GetString("DlgSetProjection_Title", resourceCulture);
            }
        }

        public static string Error3dLayersNotFound {
            get {
                return ResourceManager.GetString("Error3dLayersNotFound", resourceCulture);
            }
        }

        public static string ErrorCannotEnableExtension {
            get {
                return ResourceManager.GetString("ErrorCannotEnableExtension", resourceCulture);
            }
        }

        public static string ErrorFeatureClassNotInVariant {
            get {
                return ResourceManager.GetString("ErrorFeatureClassNotInVariant", resourceCulture);
            }
        }

        public static string ErrorSobekTakAfvoerFileIsPresent {
            get {
                return ResourceManager.GetString("ErrorSobekTakAfvoerFileIsPresent", resourceCulture);
            }
        }

        public static string ErrorTotalNumberOfLevels {
            get {
                return ResourceManager.GetString("ErrorTotalNumberOfLevels", resourceCulture);
            }
        }

        public static string ErrorUINotImplementedForModel {
            get {
                return ResourceManager.GetString("ErrorUINotImplementedForModel", resourceCulture);
            }
        }

        public static string ErrorUnknownGeometryType {
            get {
                return ResourceManager.GetString("ErrorUnknownGeometryType", resourceCulture);
            }
        }

        public static string Extension_ActivationError {
            get {
                return ResourceManager.GetString("Extension_ActivationError", resourceCulture);
            }
        }

        public static string Extension_Description {
            get {
                return ResourceManager.GetString("Extension_Description", resourceCulture);
            }
        }

        public static string Extension_Name {
            get {
                return ResourceManager.GetString("Extension_Name", resourceCulture);
            }
        }

        public static string LblActiveVariant {
            get {
                return ResourceManager.GetString("LblActiveVariant", resourceCulture);
            }
        }

        public static string LblAdd {
            get {
                return ResourceManager.GetString("LblAdd", resourceCulture);
            }
        }

        public static string LblAreaName {
            get {
                return ResourceManager.GetString("LblAreaName", resourceCulture);
            }
        }

        public static string LblCheckContent {
            get {
                return ResourceManager.GetString("LblCheckContent", resourceCulture);
            }
        }

        public static string LblCheckDataProtocol {
            get {
                return ResourceManager.GetString("LblCheckDataProtocol", resourceCulture);
            }
        }

        public static string LblCheckProtocol {
            get {
                return ResourceManager.GetString("LblCheckProtocol", resourceCulture);
            }
        }

        public static string LblCheckVariantFinishedError {
            get {
                return ResourceManager.GetString("LblCheckVariantFinishedError", resourceCulture);
            }
        }

        public static string LblCheckVariantFinishedNoError {
            get {
                return ResourceManager.GetString("LblCheckVariantFinishedNoError", resourceCulture);
            }
        }

        public static string LblConfigureBatch {
            get {
                return ResourceManager.GetString("LblConfigureBatch", resourceCulture);
            }
        }

        public static string LblConversion {
            get {
                return ResourceManager.GetString("LblConversion", resourceCulture);
            }
        }

        public static string LblDelete {
            get {
                return ResourceManager.GetString("LblDelete", resourceCulture);
            }
        }

        public static string LblEndCompartmentNumber {
            get {
                return ResourceManager.GetString("LblEndCompartmentNumber", resourceCulture);
            }
        }

        public static string LblGrid {
            get {
                return ResourceManager.GetString("LblGrid", resourceCulture);
            }
        }

        public static string LblGridName {
            get {
                return ResourceManager.GetString("LblGridName", resourceCulture);
            }
        }

        public static string LblMeasure {
            get {
                return ResourceManager.GetString("LblMeasure", resourceCulture);
            }
        }

        public static string LblMove {
            get {
                return ResourceManager.GetString("LblMove", resourceCulture);
            }
        }

        public static string lblNone {
            get {
                return ResourceManager.GetString("lblNone", resourceCulture);
            }
        }

        public static string LblOnlySaveSettings {
            get {
                return ResourceManager.GetString("LblOnlySaveSettings", resourceCulture);
            }
        }

        public static string LblOutputDirName {
            get {
                return ResourceManager.GetString("LblOutputDirName", resourceCulture);
            }
        }

        public static string LblRunId {
            get {
                return ResourceManager.GetString("LblRunId", resourceCulture);
            }
        }

        public static string LblSchemaName {
            get {
                return ResourceManager.GetString("LblSchemaName", resourceCulture);
            }
        }

        public static string LblSelectClippingFile {
            get {
                return ResourceManager.GetString("LblSelectClippingFile", resourceCulture);
            }
        }

        public static string LblSelectClippingLayer {
            get {
                return ResourceManager.GetString("LblSelectClippingLayer", resourceCulture);
            }
        }

        public static string LblSelectEraseFile {
            get {
                return ResourceManager.GetString("LblSelectEraseFile", resourceCulture);
            }
        }

        public static string LblSelectEraseLayer {
            get {
                return ResourceManager.GetString("LblSelectEraseLayer", resourceCulture);
            }
        }

        public static string LblSelectExportLayer {
            get {
                return ResourceManager.GetString("LblSelectExportLayer", resourceCulture);
            }
        }

        public static string LblSelectGrid {
            get {
                return ResourceManager.GetString("LblSelectGrid", resourceCulture);
            }
        }

        public static string LblSelectInputDirectory {
            get {
                return ResourceManager.GetString("LblSelectInputDirectory", resourceCulture);
            }
        }

        public static string LblSelectLakes {
            get {
                return ResourceManager.GetString("LblSelectLakes", resourceCulture);
            }
        }

        public static string LblSelectMeasure {
            get {
                return ResourceManager.GetString("LblSelectMeasure", resourceCulture);
            }
        }

        public static string LblSelectOutputDirectory {
            get {
                return ResourceManager.GetString("LblSelectOutputDirectory", resourceCulture);
            }
        }

        public static string LblSelectRGFFile {
            get {
                return ResourceManager.GetString("LblSelectRGFFile", resourceCulture);
            }
        }

        public static string LblSelectSchematization {
            get {
                return ResourceManager.GetString("LblSelectSchematization", resourceCulture);
            }
        }

        public static string LblSelectSDSFile {
            get {
                return ResourceManager.GetString("LblSelectSDSFile", resourceCulture);
            }
        }

        public static string LblSelectSectionGridWaqua {
            get {
                return ResourceManager.GetString("LblSelectSectionGridWaqua", resourceCulture);
            }
        }

        public static string LblSelectSections {
            get {
                return ResourceManager.GetString("LblSelectSections", resourceCulture);
            }
        }

        public static string LblSelectSobekCompartments {
            get {
                return ResourceManager.GetString("LblSelectSobekCompartments", resourceCulture);
            }
        }

        public static string LblSelectSobekFolder {
            get {
                return ResourceManager.GetString("LblSelectSobekFolder", resourceCulture);
            }
        }

        public static string LblSelectSwanGrid {
            get {
                return ResourceManager.GetString("LblSelectSwanGrid", resourceCulture);
            }
        }

        public static string LblSelectVariant {
            get {
                return ResourceManager.GetString("LblSelectVariant", resourceCulture);
            }
        }

        public static string LblSelectVariantMeasure {
            get {
                return ResourceManager.GetString("LblSelectVariantMeasure", resourceCulture);
            }
        }

        public static string LblSetProjection {
            get {
                return ResourceManager.GetString("LblSetProjection", resourceCulture);
            }
        }

        public static string LblSkipCheck {
            get {
                return ResourceManager.GetString("LblSkipCheck", resourceCulture);
            }
        }

        public static string LblSobekLevelsPerSection {
            get {
                return ResourceManager.GetString("LblSobekLevelsPerSection", resourceCulture);
            }
        }

        public static string LblSobekOption1 {
            get {
                return ResourceManager.GetString("LblSobekOption1", resourceCulture);
            }
        }

        public static string LblSobekOption10 {
            get {
                return ResourceManager.GetString("LblSobekOption10", resourceCulture);
            }
        }

        public static string LblSobekOption2 {
            get {
                return ResourceManager.GetString("LblSobekOption2", resourceCulture);
            }
        }

        public static string LblSobekOption3 {
            get {
                return ResourceManager.GetString("LblSobekOption3", resourceCulture);
            }
        }

        public static string LblSobekOption4 {
            get {
                return ResourceManager.GetString("LblSobekOption4", resourceCulture);
            }
        }

        public static string LblSobekOption5 {
            get {
                return ResourceManager.GetString("LblSobekOption5", resourceCulture);
            }
        }

        public static string LblSobekOption6 {
            get {
                return ResourceManager.GetString("LblSobekOption6", resourceCulture);
            }
        }

        public static string LblSobekOption7 {
            get {
                return ResourceManager.GetString("LblSobekOption7", resourceCulture);
            }
        }

        public static string LblSobekOption8 {
            get {
                return ResourceManager.GetString("LblSobekOption8", resourceCulture);
            }
        }

        public static string LblSobekOption8RangeMin3Max99 {
            get {
                return ResourceManager.GetString("LblSobekOption8RangeMin3Max99", resourceCulture);
            }
        }

        public static string LblSobekOption8RangeMin6Max100 {
            get {
                return ResourceManager.GetString("LblSobekOption8RangeMin6Max100", resourceCulture);
            }
        }

        public static string LblSobekOption9 {
            get {
                return ResourceManager.GetString("LblSobekOption9", resourceCulture);
            }
        }

        public static string LblSobekOptions {
            get {
                return ResourceManager.GetString("LblSobekOptions", resourceCulture);
            }
        }

        public static string LblStartCompartmentNumber {
            get {
                return ResourceManager.GetString("LblStartCompartmentNumber", resourceCulture);
            }
        }

        public static string LblSwanDepth {
            get {
                return ResourceManager.GetString("LblSwanDepth", resourceCulture);
            }
        }

        public static string LblSwanObstacles {
            get {
                return ResourceManager.GetString("LblSwanObstacles", resourceCulture);
            }
        }

        public static string LblSwanResume {
            get {
                return ResourceManager.GetString("LblSwanResume", resourceCulture);
            }
        }

        public static string LblSwanResumeInvalidSwanFile {
            get {
                return ResourceManager.GetString("LblSwanResumeInvalidSwanFile", resourceCulture);
            }
        }

        public static string LblSwanResumeNoFileSelected {
            get {
                return ResourceManager.GetString("LblSwanResumeNoFileSelected", resourceCulture);
            }
        }

        public static string LblUseElevationModelDescription {
            get {
                return ResourceManager.GetString("LblUseElevationModelDescription", resourceCulture);
            }
        }

        public static string LblVariant {
            get {
                return ResourceManager.GetString("LblVariant", resourceCulture);
            }
        }

        public static string LblVariantName {
            get {
                return ResourceManager.GetString("LblVariantName", resourceCulture);
            }
        }

        public static string MenuDataManagement_Caption {
            get {
                return ResourceManager.GetString("MenuDataManagement_Caption", resourceCulture);
            }
        }

        public static string MenuHelp_Caption {
            get {
                return ResourceManager.GetString("MenuHelp_Caption", resourceCulture);
            }
        }

        public static string MenuModels_Caption {
            get {
                return ResourceManager.GetString("MenuModels_Caption", resourceCulture);
            }
        }

        public static string MenuPreparation_Caption {
            get {
                return ResourceManager.GetString("MenuPreparation_Caption", resourceCulture);
            }
        }

        public static string MenuSobek_Caption {
            get {
                return ResourceManager.GetString("MenuSobek_Caption", resourceCulture);
            }
        }

        public static string MenuTools_Caption {
            get {
                return ResourceManager.GetString("MenuTools_Caption", resourceCulture);
            }
        }

        public static string Message3DAnalystNotActivated {
            get {
                return ResourceManager.GetString("Message3DAnalystNotActivated", resourceCulture);
            }
        }

        public static string MessageAssimilateMeasuresInvalid {
            get {
                return ResourceManager.GetString("MessageAssimilateMeasuresInvalid", resourceCulture);
            }
        }

        public static string MessageAssimilateMeasuresValid {
            get {
                return ResourceManager.GetString("MessageAssimilateMeasuresValid", resourceCulture);
            }
        }

        public static string MessageCompartmentNumbersInvalid {
            get {
                return ResourceManager.GetString("MessageCompartmentNumbersInvalid", resourceCulture);
            }
        }

        public static string MessageConfirmUseOfFile {
            get {
                return ResourceManager.GetString("MessageConfirmUseOfFile", resourceCulture);
            }
        }

        public static string MessageConnectionsCheckInvalid {
            get {
                return ResourceManager.GetString("MessageConnectionsCheckInvalid", resourceCulture);
            }
        }

        public static string MessageContentCheckInvalid {
            get {
                return ResourceManager.GetString("MessageContentCheckInvalid", resourceCulture);
            }
        }

        public static string MessageFileOverwrite {
            get {
                return ResourceManager.GetString("MessageFileOverwrite", resourceCulture);
            }
        }

        public static string MessageNoBatchFile {
            get {
                return ResourceManager.GetString("MessageNoBatchFile", resourceCulture);
            }
        }

        public static string MessageNoFeatureClass {
            get {
                return ResourceManager.GetString("MessageNoFeatureClass", resourceCulture);
            }
        }

        public static string MessageNoVariantSelected {
            get {
                return ResourceManager.GetString("MessageNoVariantSelected", resourceCulture);
            }
        }

        public static string MessageNoVariantSelectedFromBatchList {
            get {
                return ResourceManager.GetString("MessageNoVariantSelectedFromBatchList", resourceCulture);
            }
        }

        public static string MessageProtocolCheckInvalid {
            get {
                return ResourceManager.GetString("MessageProtocolCheckInvalid", resourceCulture);
            }
        }

        public static string MessageSobekFeatureclassNotPresent {
            get {
                return ResourceManager.GetString("MessageSobekFeatureclassNotPresent", resourceCulture);
            }
        }

        public static string MessageSobekFileInvalid {
            get {
                return ResourceManager.GetString("MessageSobekFileInvalid", resourceCulture);
            }
        }

        public static string MessageSobekGdbNotPresent {
            get {
                return ResourceManager.GetString("MessageSobekGdbNotPresent", resourceCulture);
            }
        }

        public static string MessageSobekMatrixNotPresent {
            get {
                return ResourceManager.GetString("MessageSobekMatrixNotPresent", resourceCulture);
            }
        }

        public static string MessageSobekPathInvalid {
            get {
                return ResourceManager.GetString("MessageSobekPathInvalid", resourceCulture);
            }
        }

        public static string MessageSobekReplacePreserve {
            get {
                return ResourceManager.GetString("MessageSobekReplacePreserve", resourceCulture);
            }
        }

        public static string MessageSobekSdsFileInvalid {
            get {
                return ResourceManager.GetString("MessageSobekSdsFileInvalid", resourceCulture);
            }
        }

        public static string MessageValidationTitle {
            get {
                return ResourceManager.GetString("MessageValidationTitle", resourceCulture);
            }
        }

        public static string MessageVariantAlreadyAddedToBatchList {
            get {
                return ResourceManager.GetString("MessageVariantAlreadyAddedToBatchList", resourceCulture);
            }
        }

        public static string MessageVariantSelectedFromDifferentArea {
            get {
                return ResourceManager.GetString("MessageVariantSelectedFromDifferentArea", resourceCulture);
            }
        }

        public static string OrString {
            get {
                return ResourceManager.GetString("OrString", resourceCulture);
            }
        }

        public static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }

        public static string ProgressMessageAssimilateMeasures {
            get {
                return ResourceManager.GetString("ProgressMessageAssimilateMeasures", resourceCulture);
            }
        }

        public static string ProgressMessageBatch {
            get {
                return ResourceManager.GetString("ProgressMessageBatch", resourceCulture);
            }
        }

        public static string ProgressMessageCheckVariant {
            get {
                return ResourceManager.GetString("ProgressMessageCheckVariant", resourceCulture);
            }
        }

        public static string ProgressMessageClip {
            get {
                return ResourceManager.GetString("ProgressMessageClip", resourceCulture);
            }
        }

        public static string ProgressMessageConversionProfiles {
            get {
                return ResourceManager.GetString("ProgressMessageConversionProfiles", resourceCulture);
            }
        }

        public static string ProgressMessageConversionRoughnessElements {
            get {
                return ResourceManager.GetString("ProgressMessageConversionRoughnessElements", resourceCulture);
            }
        }

        public static string ProgressMessageConversionSwan {
            get {
                return ResourceManager.GetString("ProgressMessageConversionSwan", resourceCulture);
            }
        }

        public static string ProgressMessageConvertRGF {
            get {
                return ResourceManager.GetString("ProgressMessageConvertRGF", resourceCulture);
            }
        }

        public static string ProgressMessageCreateRoughnessElements {
            get {
                return ResourceManager.GetString("ProgressMessageCreateRoughnessElements", resourceCulture);
            }
        }

        public static string ProgressMessageErase {
            get {
                return ResourceManager.GetString("ProgressMessageErase", resourceCulture);
            }
        }

        public static string ProgressMessageRelationSobekWaqua {
            get {
                return ResourceManager.GetString("ProgressMessageRelationSobekWaqua", resourceCulture);
            }
        }

        public static string ProgressMessageSetActiveVariant {
            get {
                return ResourceManager.GetString("ProgressMessageSetActiveVariant", resourceCulture);
            }
        }

        public static string ProgressMessageSetProjection {
            get {
                return ResourceManager.GetString("ProgressMessageSetProjection", resourceCulture);
            }
        }

        public static string ProgressMessageValidationMeasureList {
            get {
                return ResourceManager.GetString("ProgressMessageValidationMeasureList", resourceCulture);
            }
        }

        public static string Sobek {
            get {
                return ResourceManager.GetString("Sobek", resourceCulture);
            }
        }

        public static string Swan {
            get {
                return ResourceManager.GetString("Swan", resourceCulture);
            }
        }

        public static string Toolbar_Caption {
            get {
                return ResourceManager.GetString("Toolbar_Caption", resourceCulture);
            }
        }

        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }

        public static string Waqua {
            get {
                return ResourceManager.GetString("Waqua", resourceCulture);
            }
        }

        public static string Warning3DAnalystExtensionUnavailable {
            get {
                return ResourceManager.GetString("Warning3DAnalystExtensionUnavailable", resourceCulture);
            }
        }

        public static string WarningDifferentProjectionOnMap {
            get {
                return ResourceManager.GetString("WarningDifferentProjectionOnMap", resourceCulture);
            }
        }

        public static string WarningListFilesNoLongerValid {
            get {
                return ResourceManager.GetString("WarningListFilesNoLongerValid", resourceCulture);
            }
        }
    }
}
