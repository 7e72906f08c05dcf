/*
 * Configures which tools a single variant's batch runs and with what arguments. The checkboxes
 * choose the tools. OnSaveBatch builds a new BatchList from them, storing the DFlow FM and netCDF
 * tools' options as positional string lists, and saves it for VariantPath. SetDFlowParameters and
 * SetNetCdfParameters reverse that mapping when PaneBatchFunctionsViewModel loads a saved list.
 * Because saving and loading share index positions, any change to one side must be mirrored in the
 * other.
 */
using ArcGIS.Core.CIM;
using ArcGIS.Desktop.Core.Geoprocessing;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Dialogs;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Mapping.Events;
using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Controls.Controls.Items;
using Baseline.EventAggregator;
using Baseline.EventAggregator.Events.EnforcementEvents;
using Baseline.Logic;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.Data;
using Baseline.Logic.Data.Batch;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Logic.BatchLogic;
using Baseline.Logic.PythonTools;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Baseline.Logic.Extensions;
using Baseline.Controls.Constants;
using System.IO;

namespace Baseline.AddIn.Panels.ToolsDockpanes.BatchDockpanes
{
    /// <summary>
    /// View model for the PaneFunctionSelection
    /// </summary>
    internal class PaneFunctionSelectionViewModel : BaselineToolViewModel, IDflowFMParameters
    {
        /// <summary>
        /// The tool names are resolved once per instance. They must equal the names that
        /// CustomizeSelectedVariant resolves the same way when it looks up saved entries.
        /// </summary>
        private readonly string netCdfToolName = PythonTools.Instance.Get(PythonModule.Nhi, "bas2fm2").Tool;
        private readonly string dflowFMToolName = PythonTools.Instance.Get(PythonModule.Nhi, "bas2fm").Tool;
        private readonly string initialWaterLevelName = PythonTools.Instance.Get(PythonModule.Baseline, "initialwaterlevel").Tool;

        #region Fields
        private const string _dockPaneID = "Baseline_AddIn_Panels_BatchDockpanes_PaneFunctionSelection";
        /// <summary>
        /// This is a plain field with no change notification. PaneBatchFunctionsViewModel sets it
        /// before activating the pane, and OnSaveBatch both converts and saves against it.
        /// </summary>
        public string VariantPath = "";
        private bool assimulateChecked;
        private bool waterLevelChecked;
        private bool dFlowChecked;
        private bool netCdfChecked;
        /// <summary>
        /// Copied into BatchList.SkipProtocol on save.
        /// </summary>
        private bool skipIfProtocol = false;
        #endregion

        #region public Properties

        /// <summary>
        /// Model (name?)
        /// </summary>
        private string _model = String.Empty;
        public string Model
        {
            get => _model;
            set => SetProperty(ref _model, value);
        }

        /// <summary>
        /// Path to netCdf file
        /// </summary>
        private string _netCdf = String.Empty;
        public string NetCdf
        {
            get => _netCdf;
            set => SetProperty(ref _netCdf, value);
        }

        /// <summary>
        /// Path to grid netCdf file
        /// </summary>
        private string _gridNetCdf = String.Empty;
        public string GridNetCdf
        {
            get => _gridNetCdf;
            set => SetProperty(ref _gridNetCdf, value);
        }

        /// <summary>
        /// Path to NetGeom file
        /// </summary>
        private string _netGeom = String.Empty;
        public string NetGeom
        {
            get => _netGeom;
            set => SetProperty(ref _netGeom, value);
        }

        /// <summary>
        /// Path to model boundary file
        /// </summary>
        private string _modelBoundary = String.Empty;
        public string ModelBoundary
        {
            get => _modelBoundary;
            set => SetProperty(ref _modelBoundary, value);
        }

        /// <summary>
        /// The item may wrap a map Layer or something else. GetDFlowParameters uses the layer when
        /// there is one and falls back to ModelBoundary otherwise.
        /// </summary>
        private BaselineComboItem? _selectedModelBoundaryItem = null;
        public BaselineComboItem? SelectedModelBoundaryItem
        {
            get => _selectedModelBoundaryItem;
            set => SetProperty(ref _selectedModelBoundaryItem, value);
        }

        /// <summary>
        /// Element type to asignn bed level to - nodes or element
        /// </summary>
        private string _cellElevation = "Nodes";
        /// <summary>
        /// Defaults to "Nodes" and is stored as DFlow parameter 9.
        /// </summary>
        public string CellElevation
        {
            get => _cellElevation;
            set => SetProperty(ref _cellElevation, value);
        }

        /// <summary>
        /// List of settings for assining elevation in grid netCdf
        /// </summary>
        private List<CheckBoxItem> _settings = new List<CheckBoxItem>
        {
            new CheckBoxItem("Convert Baseline section outline to enclosure polygon", true),
            new CheckBoxItem("Update elevation in grid netCDF", true),
            new CheckBoxItem("Use elevation interpolation", false),
            new CheckBoxItem("Use CDF enclosure (if present)", false)
        };
        /// <summary>
        /// The settings are read by index, not by label, so reordering the items changes what saved
        /// lists mean. Index 3 is written first (position 5), followed by indexes 0, 1 and 2
        /// (positions 6 to 8).
        /// </summary>
        public List<CheckBoxItem> Settings
        {
            get => _settings;
            set => SetProperty(ref _settings, value);
        }

        /// <summary>
        /// List of elements to convert
        /// </summary>
        private List<CheckBoxItem> _convert = new List<CheckBoxItem>
        {
            new CheckBoxItem("Fixed weirs", true),
            new CheckBoxItem("Flow blocking polygons", true),
            new CheckBoxItem("Flow blocking lines", true),
            new CheckBoxItem("Land use polygons", true),
            new CheckBoxItem("Land use lines", true),
            new CheckBoxItem("Land use points", true),
            new CheckBoxItem("Bed characteristics", true)
        };
        /// <summary>
        /// Indexes 0 to 5 map to positions 10 to 15. Index 6 is written later, at position 17,
        /// after ConvertAdditional[0].
        /// </summary>
        public List<CheckBoxItem> Convert
        {
            get => _convert;
            set => SetProperty(ref _convert, value);
        }

        /// <summary>
        /// All items default to false. Index 0 maps to position 16, and indexes 1 to 6 map to
        /// positions 18 to 23.
        /// </summary>
        private List<CheckBoxItem> _convertAdditional = new List<CheckBoxItem>
        {
            new CheckBoxItem("Calibration section polygons", false),
            new CheckBoxItem("Bridges", false),
            new CheckBoxItem("Sources/sinks", false),
            new CheckBoxItem("Structures", false),
            new CheckBoxItem("Output locations", false),
            new CheckBoxItem("Cross sections", false),
            new CheckBoxItem("Initial water level", false)
        };
        public List<CheckBoxItem> ConvertAdditional
        {
            get => _convertAdditional;
            set => SetProperty(ref _convertAdditional, value);
        }

        private string _inGrid = String.Empty;
        /// <summary>
        /// InGrid, InNetGeom and Output are, in that order, the three parameters stored for the
        /// grid netCDF tool.
        /// </summary>
        public string InGrid
        {
            get => _inGrid;
            set => SetProperty(ref _inGrid, value);
        }
        private string _inNetGeom = String.Empty;
        public string InNetGeom
        {
            get => _inNetGeom;
            set => SetProperty(ref _inNetGeom, value);
        }
        private string _output = String.Empty;
        public string Output
        {
            get => _output;
            set => SetProperty(ref _output, value);
        }

        #endregion

        #region Public Functions
        internal static void Show()
        {
            // The null-conditional call does nothing when the pane is not found.
            Get()?.Activate();
        }

        internal static PaneFunctionSelectionViewModel? Get()
        {
            // The as-cast yields null both when no pane has this ID and when the found pane is of
            // another type.
            return FrameworkApplication.DockPaneManager.Find(_dockPaneID) as PaneFunctionSelectionViewModel;
        }

        public PaneFunctionSelectionViewModel()
        {
            Heading = "Configure batch";
        }


        /// <summary>
        /// This flag, and the three below it, are set by PaneBatchFunctionsViewModel from a saved
        /// list and read by OnSaveBatch.
        /// </summary>
        public bool AssimulateChecked
        { 
            get => assimulateChecked;
            set => SetProperty(ref assimulateChecked, value); 
        }

        public bool WaterLevelChecked
        {
            get => waterLevelChecked;
            set => SetProperty(ref waterLevelChecked, value);
        }

        public bool DFlowChecked
        {
            get => dFlowChecked;
            set => SetProperty(ref dFlowChecked, value);
        }

        public bool NetCdfChecked
        {
            get => netCdfChecked;
            set => SetProperty(ref netCdfChecked, value);
        }

        public bool SkipIfProtocol
        {
            get => skipIfProtocol;
            set => SetProperty(ref skipIfProtocol, value);
        }
        #endregion

        #region Save parameters

        /// <summary>
        /// Save parameters in dialog to variant
        /// </summary>
        public void OnSaveBatch()
        {
            // A new BatchList is built on every save, so a tool that is unchecked now is absent
            // from the saved result.
            var batchList = new BatchList();

            if (assimulateChecked)
            {
                // Tools without options are stored with a single "*" parameter, the same value
                // DFlow writes at position 0.
                batchList.SetTool("assimilate_measures", new List<string>()
                {
                    "*"
                });
            }

            if (waterLevelChecked)
            {
                batchList.SetTool(initialWaterLevelName, new List<string>()
                {
                    "*"
                });
            }

            if (netCdfChecked)
            {
                var par = GetNetCdfParameters();
                // The three grid values are saved exactly as entered, including empty strings.
                batchList.SetTool(netCdfToolName, par);
            }

            if (dFlowChecked)
            {
                var par = GetDFlowParameters();
                batchList.SetTool(dflowFMToolName, par);
            }

            // The skip flag is set and SetRelative is called with VariantPath before the list is
            // saved under that same path.
            batchList.SkipProtocol = skipIfProtocol;
            batchList.SetRelative(VariantPath);
            MetainfoHelper.SaveBatchList(VariantPath, batchList);
        }

        #region Save Grid netCdf parameters

        /// <summary>
        /// Get parameters for grid netCDF
        /// </summary>
        /// <returns></returns>
        private List<string> GetNetCdfParameters()
        {
            // The order 0 = InGrid, 1 = InNetGeom, 2 = Output must match SetNetCdfParameters.
            return new List<string>()
            {
                InGrid,
                InNetGeom,
                Output
            };
        }

        /// <summary>
        /// Set parameters from grid netCdf
        /// </summary>
        /// <param name="parameters"></param>
        public void SetNetCdfParameters(List<string> parameters)
        {
            // GetString returns an empty string for a missing index, so a shorter saved list
            // clears the later fields instead of throwing.
            InGrid = GetString(0, parameters);
            InNetGeom = GetString(1, parameters);
            Output = GetString(2, parameters);
        }
        #endregion


        #region Save netCDF parameters

        /// <summary>
        /// Get parameters for netCDF
        /// </summary>
        private List<string> GetDFlowParameters()
        {
            //If the selected item is not a layer, use the browsed path
            string inLinePath;
            // A selected Layer is turned into a geoprocessing value string. A null item or any
            // other item falls back to the browsed ModelBoundary path.
            if (SelectedModelBoundaryItem?.Item is Layer layer)
            {
                inLinePath = Geoprocessing.MakeValueString(layer);
            }
            else
            {
                inLinePath = ModelBoundary;
            }

            // This produces 24 entries, at positions 0 to 23. Position 0 is "*", positions 1 to 4
            // are paths, position 9 is CellElevation, and all other positions are booleans.
            // bool.ToString writes them as "True" or "False", which GetBool reads back
            // case-insensitively.
            return new List<string>()
            {
                "*",
                Model,
                NetCdf,
                GridNetCdf,
                inLinePath,
                Settings[3].Enabled.ToString(),
                Settings[0].Enabled.ToString(),
                Settings[1].Enabled.ToString(),
                Settings[2].Enabled.ToString(),
                CellElevation,
                Convert[0].Enabled.ToString(),
                Convert[1].Enabled.ToString(),
                Convert[2].Enabled.ToString(),
                Convert[3].Enabled.ToString(),
                Convert[4].Enabled.ToString(),
                Convert[5].Enabled.ToString(),
                ConvertAdditional[0].Enabled.ToString(),
                Convert[6].Enabled.ToString(),
                ConvertAdditional[1].Enabled.ToString(),
                ConvertAdditional[2].Enabled.ToString(),
                ConvertAdditional[3].Enabled.ToString(),
                ConvertAdditional[4].Enabled.ToString(),
                ConvertAdditional[5].Enabled.ToString(),
                ConvertAdditional[6].Enabled.ToString()
            };
        }

        /// <summary>
        /// Set parameters for netCDF
        /// </summary>
        public void SetDFlowParameters(List<string> p)
        {
            // Reading starts at index 1 because position 0 holds "*". Position 4 always goes into
            // ModelBoundary, even when a layer value string was saved there, and
            // SelectedModelBoundaryItem is not restored.
            Model = GetString(1, p);
            NetCdf = GetString(2, p);
            GridNetCdf = GetString(3, p);
            ModelBoundary = GetString(4, p);
            // These lines mirror the index order of GetDFlowParameters. Settings[3] is read from
            // position 5 before indexes 0 to 2.
            Settings[3].Enabled = GetBool(5, p);
            Settings[0].Enabled = GetBool(6, p);
            Settings[1].Enabled = GetBool(7, p);
            Settings[2].Enabled = GetBool(8, p);
            CellElevation = GetString(9, p);
            Convert[0].Enabled = GetBool(10, p);
            Convert[1].Enabled = GetBool(11, p);
            Convert[2].Enabled = GetBool(12, p);
            Convert[3].Enabled = GetBool(13, p);
            Convert[4].Enabled = GetBool(14, p);
            Convert[5].Enabled = GetBool(15, p);
            // ConvertAdditional[0] sits at 16, between Convert[5] and Convert[6], just as it does
            // when saving.
            ConvertAdditional[0].Enabled = GetBool(16, p);
            Convert[6].Enabled = GetBool(17, p);
            ConvertAdditional[1].Enabled = GetBool(18, p);
            ConvertAdditional[2].Enabled = GetBool(19, p);
            ConvertAdditional[3].Enabled = GetBool(20, p);
            ConvertAdditional[4].Enabled = GetBool(21, p);
            ConvertAdditional[5].Enabled = GetBool(22, p);
            ConvertAdditional[6].Enabled = GetBool(23, p);
        }


        /// <summary>
        /// Returns the entry at index i, or an empty string when the list is too short.
        /// </summary>
        public string GetString(int i, List<string> pars)
        {
            if (pars.Count > i)
                return pars[i];

            return string.Empty;
        }

        public bool GetBool(int i, List<string> pars)
        {
            // The length check runs first, so a missing index gives false without indexing. For
            // example, "True" and "TRUE" give true, while "yes" or an empty string give false.
            return pars.Count > i && (pars[i].ToLower() == "true");
        }
        #endregion
        #endregion
    }
}
