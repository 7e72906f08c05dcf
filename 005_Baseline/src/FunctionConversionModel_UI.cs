/*
 * Builds and shows the conversion dialog for a Delft3D, Waqua or Swan model and returns the user's
 * choices as a list that the caller unpacks by position. It can also show a smaller dialog for
 * assimilating measures. In batch mode, Execute pre-fills the dialog from a list file for the
 * active variant. Otherwise it pre-fills from defaults and from which feature classes, terrain and
 * tables exist in the opened baseline geodatabase. For Swan, the file control calls
 * SelectSwanInputFile on each file choice, and that method fills the monospaced summary labels
 * that Execute created. FunctionAssimilateMeasuresUI stands alone and returns the variant path and
 * the skip-check flag.
 */
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using Baseline.Localization;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;

namespace Baseline
{
	/// <summary>
	/// One instance serves one model type; each call to Execute builds a new form and disposes it
	/// before returning.
	/// </summary>
	public class FunctionConversionModelUI
	{
		/// <summary>
		/// Chooses the list file reader, the default output path, the dialog title and which
		/// controls Execute adds.
		/// </summary>
		private readonly ModelType modelType;
		/// <summary>
		/// Reassigned on every Execute call and disposed at its end, so it only refers to a live
		/// form while the dialog is open.
		/// </summary>
		private BaseForm baseForm;
		/// <summary>
		/// For Swan this control accepts .SWN files and reports each choice to SelectSwanInputFile;
		/// for the other models it accepts .rgf or .grd grid files.
		/// </summary>
		private FileControl rgfFileControl;

		/// <summary>
		/// Shows whether the chosen Swan input file is missing, invalid or valid;
		/// SelectSwanInputFile overwrites its text on every selection.
		/// </summary>
		private LabelControl swanResumeControl;

		/// <summary>
		/// This and the label fields below exist only after Execute has built a Swan dialog;
		/// SelectSwanInputFile writes to them, so it must not run before Execute does.
		/// </summary>
		private LabelControl swanGridTypeControl;

		private LabelControl swanGridSizeControl;

		private LabelControl swanGridFileControl;

		private LabelControl swanOriginControl;

		private LabelControl swanGridangleControl;

		private LabelControl swanDeltaMnControl;

		public FunctionConversionModelUI(ModelType modelType)
		{
			this.modelType = modelType;
		}

		/// <summary>
		/// Flow: read defaults (batch list file or active variant), probe the geodatabase for each
		/// layer, build the form for the model type, show it, then pack the answers. On OK the
		/// result is a list of nine entries in this order: variant, run id, output folder, grid
		/// file, checked elements, elevation model choice, bottom height type, generate water
		/// levels flag and water level model name. The function flags let batch mode treat outputs
		/// of earlier steps in the same batch as already present. Returns null on Cancel or when a
		/// terrain check aborts.
		/// </summary>
		public object Execute(bool batch, bool functionConvertRgfActivated, bool functionAddWeirsActivated,
			bool functionCreateRoughnessElementsActivated, bool functionComputeElevationModelActivated)
		{
			// Stays null unless the dialog ends with OK and passes the terrain checks.
			List<object> retval = null;

			Settings settings = BaselineSystem.GetInstance().Settings;

			//naamconstantes ten behoeve van de afleiding van alle bestandsnamen uit preparatorische shape- en geodatabase-bestanden
			string secties = GeoDatabaseHelper.DataProtocol.Secties.Name;
			string uitvoerlocaties = GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name;
			string meetpunten = GeoDatabaseHelper.DataProtocol.Meetpunten.Name;
			string bronnenPutten = GeoDatabaseHelper.DataProtocol.BronnenPutten.Name;
			string rivierKilometerLijnen = GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name;
			string rivierKilometerPunten = GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name;
			string kunstwerken = GeoDatabaseHelper.DataProtocol.Kunstwerken.Name;
			string overlatenRoutes = GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name;
			string overlatenEvents = GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name;
			string rivierAssen = GeoDatabaseHelper.DataProtocol.RivierAssen.Name;
			string ruwheidPunten = GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name;
			string ruwheidLijnen = GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name;
			string ruwheidVlakken = GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name;
			string hoogwatervrijLijnen = GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name;
			string hoogwatervrijVlakken = GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name;
			string waterLevelModelPrefix = GeoDatabaseHelper.DataProtocol.Elevationmodels.WaterLevelModelPrefix;

			string baselineMdbFilename, runId, path, rgfFilename;
			// Maps each layer key to a pair of flags for the check box list: Key is "present and
			// selected", Value is "present" (Secties uses false as its Value). For Swan, two more
			// entries keyed by localized labels are added later.
			var itemList = new Dictionary<string, KeyValuePair<bool, bool>>();
			// Display names for the check box list; here each layer is shown under its own key.
			var itemNames = new Dictionary<string, string>();
            var radioValues = new List<string>();
			var radioLabels = new List<string>();

			// Index into radioLabels/radioValues; 0 selects the "none" entry added just below,
			// which stays first in every mode.
			int radioValuesSelected = 0;
			// Index into BodemhoogteTypes; batch mode can change it, otherwise the first type is
			// preselected.
			int bodemhoogteTypeSelected = 0;
			bool elevationModelGenerate = false, waterlevelChecked = false;
			// These flags are set in both branches and read again when the Swan controls and the
			// Swan result are built.
			bool bodemhoogteExists, overlaat_Exists, rivierassen_Exists, secties_Exists, hoogwatervrijkenmerk, hoogwatervrijLijnen_Exists;
			string modelNameSelected = "";

			radioLabels.Add(Localization.Baseline_UI.lblNone);
			radioValues.Add(GeoDatabaseHelper.DataProtocol.Elevationmodels.None);

			// Batch mode first tries the model's list file; if that read fails, it falls back to
			// active-variant defaults with every layer preselected.
			if (batch)
			{
				bool readListFileOk;
				var data = new List<string>();
				switch (modelType)
				{
					case ModelType.Delft3D:
						readListFileOk = GeoDatabaseHelper.ReadDelft3DListFile(settings.ActiveVariant, out data);
						break;
					case ModelType.Waqua:
						readListFileOk = GeoDatabaseHelper.ReadWaquaListFile(settings.ActiveVariant, out data);
						break;
					case ModelType.Swan:
						readListFileOk = GeoDatabaseHelper.ReadSwanListFile(settings.ActiveVariant, out data);
						break;
					default:
						throw new BaselineException(Localization.Baseline_UI.ErrorUINotImplementedForModel);
				}

				IWorkspace workspace;
				List<string> selectedModelElements;
				bool bodemhoogteSpecified = false, waterStandSpecified = false;

				if (readListFileOk)
				{
                    // List file layout: 0 geodatabase path, 1 run id, 2 output path, 3 grid file,
                    // then from 4 on layer names mixed with two marker entries whose next entry
                    // holds a value.
                    baselineMdbFilename = data[0];

					GeoDatabaseHelper.CheckActiveVariant(baselineMdbFilename);

					workspace = GeoDatabaseHelper.OpenBaselineGDB(baselineMdbFilename);

					runId = data[1];
					path = data[2];
					rgfFilename = data[3];

					int indexBodemhoogte = -1, indexWaterstand = -1;
					selectedModelElements = new List<string>();
					// A marker records the index of the entry after it, and that entry is then
					// skipped as a layer name. Example: entries 4 to 8 are "secties", <terrain
					// marker>, "grond", <water level prefix>, "model1". Index 4 becomes a selected
					// layer. Index 5 sets indexBodemhoogte to 6, so "grond" is skipped. Index 7
					// sets indexWaterstand to 8, so "model1" becomes modelNameSelected.
					for (int i = 4; i < data.Count; i++)
					{
						if (i != indexBodemhoogte && i != indexWaterstand)
						{
							if (data[i].Equals(GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName + GeoDatabaseHelper.DataProtocol.Elevationmodels.Terrain))
							{
								bodemhoogteSpecified = 
									data[i].Equals(GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName + GeoDatabaseHelper.DataProtocol.Elevationmodels.Terrain);
								indexBodemhoogte = i+1;
							}
							else if (string.Compare(waterLevelModelPrefix, data[i], StringComparison.OrdinalIgnoreCase) == 0)
							{
								waterStandSpecified = true;
								indexWaterstand = i+1;
							}
							else
							{
								selectedModelElements.Add(data[i]);
							}
						}
					}
					if (bodemhoogteSpecified)
					{
						// The bottom height value is lowercased before lookup; an unknown value
						// leaves the default index 0 in place.
						int ixBht = GeoDatabaseHelper.DataProtocol.BodemhoogteTypes.IndexOf(data[indexBodemhoogte].ToLower());
						if (ixBht >= 0)
						{
							bodemhoogteTypeSelected = ixBht;
						}
					}
					if (waterStandSpecified)
					{
						modelNameSelected = data[indexWaterstand];
					}
				}
				else
				{
					// Same defaults as interactive mode: active variant, empty run id, and the
					// model's default path used as both folder and grid file.
					baselineMdbFilename = settings.ActiveVariant;

					GeoDatabaseHelper.CheckActiveVariant(baselineMdbFilename);

					workspace = GeoDatabaseHelper.OpenBaselineGDB(baselineMdbFilename);

					runId = "";
					switch (modelType)
					{
						case ModelType.Delft3D:
							path = GeoDatabaseHelper.Delft3DPath(baselineMdbFilename);
							break;
						case ModelType.Waqua:
							path = GeoDatabaseHelper.WaquaPath(baselineMdbFilename);
							break;
						case ModelType.Swan:
							path = GeoDatabaseHelper.SwanPath(baselineMdbFilename);
							break;
						default:
							throw new BaselineException(Localization.Baseline_UI.ErrorUINotImplementedForModel);
					}
					rgfFilename = path;

					// Default selection when no list file can be read: every known layer plus the
					// "overlaten" key, which stands for the weir routes and events together.
					selectedModelElements = new List<string>
					{
						secties,
						meetpunten,
						uitvoerlocaties,
						bronnenPutten,
						rivierKilometerLijnen,
						rivierKilometerPunten,
						"overlaten",
						rivierAssen,
						ruwheidPunten,
						ruwheidLijnen,
						ruwheidVlakken,
						hoogwatervrijLijnen,
						hoogwatervrijVlakken
					};

					// Kunstwerken is never offered for Delft3D; kunstwerken_Exists below is forced
					// to false for that model as well.
					if (modelType != ModelType.Delft3D)
					{
						selectedModelElements.Add(kunstwerken);
					}
					selectedModelElements.Add(rivierAssen);
					selectedModelElements.Add(hoogwatervrijLijnen);
					selectedModelElements.Add(hoogwatervrijVlakken);
				}

				// Booleans
				bool kunstwerken_Exists;

				bool meetpunten_Exists;

				bool uitvoerpunten_Exists;

				bool bronnenPutten_Exists;

				bool rivierKilometerLijnen_Exists;

				bool rivierKilometerPunten_Exists;

				bool ruwheidPunten_Exists;

				bool ruwheidLijnen_Exists;

				bool ruwheidVlakken_Exists;

				// Setup all variables for sections, uitlaatpunten, meetpunten and bronnenputten.
				secties_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
					GeoDatabaseHelper.DataProtocol.Secties.Name, true);
				itemList.Add(GeoDatabaseHelper.DataProtocol.Secties.Name,
					new KeyValuePair<bool, bool>(secties_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.Secties.Name) != -1, false));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.Secties.Name,
					GeoDatabaseHelper.DataProtocol.Secties.Name);

				meetpunten_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
					GeoDatabaseHelper.DataProtocol.Meetpunten.Name, true);

				itemList.Add(GeoDatabaseHelper.DataProtocol.Meetpunten.Name,
					new KeyValuePair<bool, bool>(meetpunten_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.Meetpunten.Name) != -1, meetpunten_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.Meetpunten.Name, GeoDatabaseHelper.DataProtocol.Meetpunten.Name);

				uitvoerpunten_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
					GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name, true);
				itemList.Add(GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name,
					new KeyValuePair<bool, bool>(uitvoerpunten_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name) != -1, uitvoerpunten_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name,
					GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name);

				bronnenPutten_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
					GeoDatabaseHelper.DataProtocol.BronnenPutten.Name, true);
				itemList.Add(GeoDatabaseHelper.DataProtocol.BronnenPutten.Name,
					new KeyValuePair<bool, bool>(bronnenPutten_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.BronnenPutten.Name) != -1, bronnenPutten_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.BronnenPutten.Name,
					GeoDatabaseHelper.DataProtocol.BronnenPutten.Name);
				
				rivierKilometerLijnen_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
					GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name, true);
				itemList.Add(GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name,
					new KeyValuePair<bool, bool>(rivierKilometerLijnen_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name) != -1, rivierKilometerLijnen_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name,
					GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name);
				
				rivierKilometerPunten_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
					GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name, true);
				itemList.Add(GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name,
					new KeyValuePair<bool, bool>(rivierKilometerPunten_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name) != -1, rivierKilometerPunten_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name,
					GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name);

				// Short-circuit: for Delft3D the workspace is not queried at all.
				kunstwerken_Exists = modelType != ModelType.Delft3D &&
					FeatureClassHelper.ExistsFeatureClass(workspace,
					GeoDatabaseHelper.DataProtocol.Kunstwerken.Name, true);

				itemList.Add(GeoDatabaseHelper.DataProtocol.Kunstwerken.Name,
					new KeyValuePair<bool, bool>(kunstwerken_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.Kunstwerken.Name) != -1, kunstwerken_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.Kunstwerken.Name, GeoDatabaseHelper.DataProtocol.Kunstwerken.Name);

				// Weirs count as present when the add-weirs function is active in the same run,
				// even if neither the routes feature class nor the events table exists yet.
				// Without that function, both must exist.
				if (functionAddWeirsActivated || 
					(FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name, true)
					&& (TableHelper.ExistsTable(workspace, GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name, true))))
				{
					overlaat_Exists = true;
				}
				else
				{
					overlaat_Exists = false;
				}
				itemList.Add("overlaten",
					new KeyValuePair<bool, bool>(overlaat_Exists && selectedModelElements.IndexOf("overlaten") != -1, overlaat_Exists));
				itemNames.Add("overlaten", "overlaten");

				rivierassen_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
					GeoDatabaseHelper.DataProtocol.RivierAssen.Name, true);
				itemList.Add(GeoDatabaseHelper.DataProtocol.RivierAssen.Name,
					new KeyValuePair<bool, bool>(rivierassen_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.RivierAssen.Name) != -1, rivierassen_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.RivierAssen.Name,
					GeoDatabaseHelper.DataProtocol.RivierAssen.Name);

				bool ruwheidPuntenSpecified, ruwheidLijnenSpecified, ruwheidVlakkenSpecified;
				ruwheidPuntenSpecified = ruwheidLijnenSpecified = ruwheidVlakkenSpecified = false;
				// Only when the roughness function is active is its list file consulted, so that
				// elements it will create count as present.
				if (functionCreateRoughnessElementsActivated)
				{
					CheckRoughnessElementsSpecified(baselineMdbFilename,
						out ruwheidVlakkenSpecified, out ruwheidLijnenSpecified, out ruwheidPuntenSpecified);
					
				}

				// && binds tighter than ||, so each roughness layer is present when the roughness
				// function specifies its geometry type or when its feature class already exists.
				ruwheidPunten_Exists = (functionCreateRoughnessElementsActivated && ruwheidPuntenSpecified
					|| FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name, true));
				itemList.Add(GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name,
					new KeyValuePair<bool, bool>(ruwheidPunten_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name) != -1, ruwheidPunten_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name,
					GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name);

				ruwheidLijnen_Exists = (functionCreateRoughnessElementsActivated && ruwheidLijnenSpecified
					|| FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name, true));
				itemList.Add(GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name,
					new KeyValuePair<bool, bool>(ruwheidLijnen_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name) != -1, ruwheidLijnen_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name,
					GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name);

				ruwheidVlakken_Exists = (functionCreateRoughnessElementsActivated && ruwheidVlakkenSpecified
					|| FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name, true));
				itemList.Add(GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name,
					new KeyValuePair<bool, bool>(ruwheidVlakken_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name) != -1, ruwheidVlakken_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name,
					GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name);


				// Hoogwatervrijlijnen
				hoogwatervrijLijnen_Exists = FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name, true);
				itemList.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name,
					new KeyValuePair<bool, bool>(hoogwatervrijLijnen_Exists && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name) != -1, hoogwatervrijLijnen_Exists));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name,
					GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name);

				// Hoogwatervrijvlakken
				hoogwatervrijkenmerk = HasKenmerkHoogwaterVrij(workspace);
				itemList.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name,
					new KeyValuePair<bool, bool>(hoogwatervrijkenmerk && selectedModelElements.IndexOf(GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name) != -1, hoogwatervrijkenmerk));
				itemNames.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name,
					GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name);

				// An active elevation model function forces the terrain option to be offered and
				// preselected, whether or not the terrain exists yet.
				if (functionComputeElevationModelActivated)
				{
					bodemhoogteExists = true;
					bodemhoogteSpecified = true;
				}
				else
				{
					bodemhoogteExists = FeatureClassHelper.ExistsTerrain(workspace, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName);
				}

				if (bodemhoogteExists)
				{
					radioLabels.Add(Localization.Baseline_UI.LblElevationmodelTypeTerrain);
					radioValues.Add(GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName + GeoDatabaseHelper.DataProtocol.Elevationmodels.Terrain);

					// radioLabels.Count - 1 is the terrain entry just added (index 1, after
					// "none").
					if (bodemhoogteSpecified)
					{
						radioValuesSelected = radioLabels.Count - 1;
					}
				}

				// The water level check box is checked only when the list file named a water level
				// model and such models exist; elevationModelGenerate follows existence alone.
				var existsWaterlevelModels = GeoDatabaseHelper.ExistsWaterLevelModels(baselineMdbFilename);

				waterlevelChecked = waterStandSpecified && existsWaterlevelModels;
				elevationModelGenerate = existsWaterlevelModels;

			}
			else
			{
				baselineMdbFilename = settings.ActiveVariant;

				GeoDatabaseHelper.CheckActiveVariant(baselineMdbFilename);

				// Interactive mode always starts from the active variant and the model's default
				// output path.
				IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(baselineMdbFilename);

				runId = "";

				switch (modelType)
				{
					case ModelType.Delft3D:
						path = GeoDatabaseHelper.Delft3DPath(baselineMdbFilename);
						break;
					case ModelType.Waqua:
						path = GeoDatabaseHelper.WaquaPath(baselineMdbFilename);
						break;
					case ModelType.Swan:
						path = GeoDatabaseHelper.SwanPath(baselineMdbFilename);
						break;
					default:
						throw new BaselineException(Localization.Baseline_UI.ErrorUINotImplementedForModel);
				}
				rgfFilename = path;

				// Booleans
				secties_Exists = FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.Secties.Name, true);
				bodemhoogteExists = FeatureClassHelper.ExistsTerrain(workspace, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName); 
				hoogwatervrijkenmerk = HasKenmerkHoogwaterVrij(workspace);
				hoogwatervrijLijnen_Exists = FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name, true);
				overlaat_Exists = FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name, true)
					&& (TableHelper.ExistsTable(workspace, GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name, true));
				rivierassen_Exists = FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RivierAssen.Name, true);

				// In interactive mode Swan gets no per-layer check boxes; it only gets the two
				// combined entries added when the Swan controls are built.
				if (modelType != ModelType.Swan)
				{
					//Secties
					itemList.Add(GeoDatabaseHelper.DataProtocol.Secties.Name,
						new KeyValuePair<bool, bool>(secties_Exists, false));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.Secties.Name,
							GeoDatabaseHelper.DataProtocol.Secties.Name);

					//Meetpunten
					bool meetpunten_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
						GeoDatabaseHelper.DataProtocol.Meetpunten.Name, true);
					itemList.Add(GeoDatabaseHelper.DataProtocol.Meetpunten.Name,
						new KeyValuePair<bool, bool>(meetpunten_Exists, meetpunten_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.Meetpunten.Name,
							GeoDatabaseHelper.DataProtocol.Meetpunten.Name);

					//Uitvoerpunten
					bool uitvoerpunten_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
						GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name, true);
					itemList.Add(GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name,
						new KeyValuePair<bool, bool>(uitvoerpunten_Exists, uitvoerpunten_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name,
						GeoDatabaseHelper.DataProtocol.Uitvoerlocaties.Name);

					//Bronnen en putten
					bool bronnenPutten_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
						GeoDatabaseHelper.DataProtocol.BronnenPutten.Name, true);
					itemList.Add(GeoDatabaseHelper.DataProtocol.BronnenPutten.Name,
							new KeyValuePair<bool, bool>(bronnenPutten_Exists, bronnenPutten_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.BronnenPutten.Name,
							GeoDatabaseHelper.DataProtocol.BronnenPutten.Name);

					//Rivierkilometerlijnen
					bool rivierKilometerLijnen_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
						GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name, true);
					itemList.Add(GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name,
						new KeyValuePair<bool, bool>(rivierKilometerLijnen_Exists, rivierKilometerLijnen_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name,
							GeoDatabaseHelper.DataProtocol.RivierKilometerLijnen.Name);

					//Rivierkilometerpunten
					bool rivierKilometerPunten_Exists = FeatureClassHelper.ExistsFeatureClass(workspace,
						GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name, true);
					itemList.Add(GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name,
						new KeyValuePair<bool, bool>(rivierKilometerPunten_Exists, rivierKilometerPunten_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name,
							GeoDatabaseHelper.DataProtocol.RivierKilometerPunten.Name);

					//Kunstwerken
					bool kunstwerken_Exists = modelType != ModelType.Delft3D &&
						FeatureClassHelper.ExistsFeatureClass(workspace,
						GeoDatabaseHelper.DataProtocol.Kunstwerken.Name, true);
					itemList.Add(GeoDatabaseHelper.DataProtocol.Kunstwerken.Name,
								new KeyValuePair<bool, bool>(kunstwerken_Exists, kunstwerken_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.Kunstwerken.Name, GeoDatabaseHelper.DataProtocol.Kunstwerken.Name);

					//Overlaten
					itemList.Add("overlaten",
								new KeyValuePair<bool, bool>(overlaat_Exists, overlaat_Exists));
					itemNames.Add("overlaten", "overlaten");

					//Rivierassen
					itemList.Add(GeoDatabaseHelper.DataProtocol.RivierAssen.Name,
						new KeyValuePair<bool, bool>(rivierassen_Exists, rivierassen_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.RivierAssen.Name,
							GeoDatabaseHelper.DataProtocol.RivierAssen.Name);

					// Ruwheidspunten
					bool ruwheidPunten_Exists = FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name, true);
					itemList.Add(GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name,
						new KeyValuePair<bool, bool>(ruwheidPunten_Exists, ruwheidPunten_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name,
							GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name);

					// Ruwheidslijnen
					bool ruwheidLijnen_Exists = FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name, true);
					itemList.Add(GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name,
						new KeyValuePair<bool, bool>(ruwheidLijnen_Exists, ruwheidLijnen_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name,
							GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name);

					// Ruwheidsvlakken
					bool ruwheidVlakken_Exists = FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name, true);
					itemList.Add(GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name,
						new KeyValuePair<bool, bool>(ruwheidVlakken_Exists, ruwheidVlakken_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name,
							GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name);

					// Hoogwatervrijlijnen
					itemList.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name,
						new KeyValuePair<bool, bool>(hoogwatervrijLijnen_Exists, hoogwatervrijLijnen_Exists));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name,
							GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name);

					// Hoogwatervrijvlakken
					itemList.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name,
						new KeyValuePair<bool, bool>(hoogwatervrijkenmerk, hoogwatervrijkenmerk));
					itemNames.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name,
							GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name);

					if (bodemhoogteExists)
					{
						radioLabels.Add(Localization.Baseline_UI.LblElevationmodelTypeTerrain);
						radioValues.Add(GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName + GeoDatabaseHelper.DataProtocol.Elevationmodels.Terrain);
						// In interactive mode an existing terrain is always preselected.
						radioValuesSelected = radioLabels.Count - 1;
					}

					// Existing water level models make the check box both checked and, through
					// elevationModelGenerate, passed as the control's third argument.
					waterlevelChecked = elevationModelGenerate = GeoDatabaseHelper.ExistsWaterLevelModels(baselineMdbFilename);
				}
			}
			ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);

			// Each model type gets its own title, description and identifier string for the form.
			switch (modelType)
			{
				case ModelType.Delft3D:
					baseForm = new BaseForm(Localization.Baseline_UI.DlgConversionDelft3D_Title,
						buttonBarContents, "dest_5_2");
					baseForm.AddLabelControl(Localization.Baseline_UI.DlgConversionDelft3D_Description);
					break;
				case ModelType.Waqua:
					baseForm = new BaseForm(Localization.Baseline_UI.DlgConversionWaqua_Title,
						buttonBarContents, "dest_5_1");
					baseForm.AddLabelControl(Localization.Baseline_UI.DlgConversionWaqua_Description);
					break;
				case ModelType.Swan:
					baseForm = new BaseForm(Localization.Baseline_UI.DlgConversionSwan_Title,
						buttonBarContents, "dest_5_1_2");
					baseForm.AddLabelControl(Localization.Baseline_UI.DlgConversionSwan_Description);
					break;
				default:
					throw new BaselineException(Localization.Baseline_UI.ErrorUINotImplementedForModel);
			}

			// Shows the variant path; its value is returned as the first result entry.
			StringControl variant = baseForm.AddStringControl(Localization.Baseline_UI.LblActiveVariant, baselineMdbFilename, true);
			StringControl runid = baseForm.AddStringControl(Localization.Baseline_UI.LblRunId, runId);

			FolderControl modelFolder = null;

			// Delft3D and Waqua add their folder control and then jump into the Swan case, so all
			// three types share the code below. The inner switch then adds the .SWN file control
			// and summary labels for Swan, or an RGF/GRD file control for the others.
			switch (modelType)
			{
				case ModelType.Delft3D:
					modelFolder = baseForm.AddFolderControl(Localization.Baseline_UI.LblSelectDelft3DGrid, path);
					goto case ModelType.Swan;
				case ModelType.Waqua:
					modelFolder = baseForm.AddFolderControl(Localization.Baseline_UI.LblSelectWaquaGrid, path);
					goto case ModelType.Swan;
				case ModelType.Swan:
					switch (modelType)
					{
						case ModelType.Swan:
              // Passing SelectSwanInputFile as the callback makes each file choice refresh the
              // summary labels created right after this line.
              rgfFileControl = baseForm.AddFileControl(Localization.Baseline_UI.LblSelectSwanGrid, rgfFilename, "Swan input files|*.SWN", SelectSwanInputFile);

              // Labelcontrols
              swanResumeControl = baseForm.AddLabelControl(Localization.Baseline_UI.LblSwanResume);
              // Each summary row starts as a single space in a monospaced font, so the
              // 17-character prefixes set by SelectSwanInputFile line up in columns.
              swanGridTypeControl = baseForm.AddLabelControl(" ");
              swanGridTypeControl.Font = new Font(FontFamily.GenericMonospace, 8);
              swanGridSizeControl = baseForm.AddLabelControl(" ");
              swanGridSizeControl.Font = new Font(FontFamily.GenericMonospace, 8);
              swanGridFileControl = baseForm.AddLabelControl(" ");
              swanGridFileControl.Font = new Font(FontFamily.GenericMonospace, 8);
              swanOriginControl = baseForm.AddLabelControl(" ");
              swanOriginControl.Font = new Font(FontFamily.GenericMonospace, 8);
              swanGridangleControl = baseForm.AddLabelControl(" ");
              swanGridangleControl.Font = new Font(FontFamily.GenericMonospace, 8);
              swanDeltaMnControl = baseForm.AddLabelControl(" ");
              swanDeltaMnControl.Font = new Font(FontFamily.GenericMonospace, 8);

              // Depth can be offered only when sections and terrain exist and at least one of the
              // two high-water-free sources is available.
              bool swanSectionsAndDepth = secties_Exists && bodemhoogteExists && (hoogwatervrijkenmerk || hoogwatervrijLijnen_Exists);
              itemList.Add(Localization.Baseline_UI.LblSwanDepth, new KeyValuePair<bool, bool>(swanSectionsAndDepth, swanSectionsAndDepth));

              // Obstacles need sections, weirs and river axes together.
              bool swanObstacles = secties_Exists && overlaat_Exists && rivierassen_Exists;
              itemList.Add(Localization.Baseline_UI.LblSwanObstacles, new KeyValuePair<bool, bool>(swanObstacles, swanObstacles));
				      break;
						default:
							rgfFileControl = baseForm.AddFileControl(Localization.Baseline_UI.LblSelectRGFFile, rgfFilename,
								"RGF Files (*.rgf, *.grd)|*.rgf;*.grd");
				      break;
					}

          CheckBoxListControl checkBoxList = baseForm.AddCheckBoxListControl("", itemList, itemNames, false, 2);

					RadioButtonListControl elevationModelDestinations = null, bodemhoogteTypes = null;

					CheckBoxControl generateWaterlevelCheckBox = null;
					ComboBoxControl waterlevelModelCombobox = null;
					// Swan gets no elevation model, bottom height type or water level controls;
					// these variables stay null, and the result code below substitutes fixed
					// values for them.
					if (modelType != ModelType.Swan)
					{
            elevationModelDestinations = baseForm.AddRadioButtonListControl(Localization.Baseline_UI.LblUseElevationModelDescription,
							radioLabels, radioValues, radioValuesSelected, true);

						List<string> bodemhoogteExplanations = new List<string> {Localization.Baseline_UI.LblElevationGround, Localization.Baseline_UI.LblElevationWater};
						bodemhoogteTypes = baseForm.AddRadioButtonListControl("", bodemhoogteExplanations, GeoDatabaseHelper.DataProtocol.BodemhoogteTypes, bodemhoogteTypeSelected, true);

						// The third argument is elevationModelGenerate, which holds whether water
						// level models exist.
						generateWaterlevelCheckBox = baseForm.AddCheckBoxControl(Localization.Baseline_UI.LblWaterlevels, waterlevelChecked, elevationModelGenerate);

						waterlevelModelCombobox = baseForm.AddComboBoxControl(Localization.Baseline_UI.LblModelName,
							GeoDatabaseHelper.WaterlevelModelNames(baselineMdbFilename), modelNameSelected);
					}

					// Modal call; control returns here only after the user closes the form.
					baseForm.ShowDialog();

					if (baseForm.DialogResult == DialogResult.OK)
					{
						// Yes means "proceed". Either terrain check below switches it to Abort,
						// and then retval stays null.
						DialogResult dialogResult = DialogResult.Yes;
            if (elevationModelDestinations != null && elevationModelDestinations.ReturnValue.Equals(GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName + GeoDatabaseHelper.DataProtocol.Elevationmodels.Terrain))
            {
              // Both checks run on their own, so the user can see two warnings for one OK.
              if (LicenseManager.CheckArcGISVersion("9.2"))
              {
                BaselineMessageBox.ShowWarning(Localization.Baseline_UI.MessageTerrainNotSupported);
                dialogResult = DialogResult.Abort;
              }
              if (!LicenseManager.Check3DAnalystLicense)
              {
                BaselineMessageBox.ShowWarning(Localization.Baseline_UI.Message3DAnalystNotActivated);
                dialogResult = DialogResult.Abort;
              }
            }
            if (dialogResult == DialogResult.Yes)
						{
							retval = new List<object>
							{
								variant.ReturnValue.ToString(),
								runid.ReturnValue.ToString(),
								modelType != ModelType.Swan ? modelFolder.ReturnValue.ToString() : Path.GetDirectoryName(rgfFileControl.ReturnValue.ToString()),
								rgfFileControl.ReturnValue
							};

							if (modelType != ModelType.Swan)
							{
                // Weirs depend on river axes: checking "overlaten" forces the river axes box on
                // before the list's value is read.
                if (checkBoxList.CheckBox("overlaten").Checked && !checkBoxList.CheckBox(GeoDatabaseHelper.DataProtocol.RivierAssen.Name).Checked)
								{
                  checkBoxList.CheckBox(GeoDatabaseHelper.DataProtocol.RivierAssen.Name).Checked = true;
								}
                retval.Add(checkBoxList.ReturnValue);
              }
              else
              {
                // Swan builds its own element map instead of reading per-layer boxes: sections are
                // always included, and each combined entry adds its underlying layers.
                Dictionary<string, bool> checkedElements = new Dictionary<string, bool>
                {
                  {GeoDatabaseHelper.DataProtocol.Secties.Name, true},
                };
                if (checkBoxList.CheckBox(Localization.Baseline_UI.LblSwanObstacles).Checked)
								{
									checkedElements.Add("overlaten", true);
									checkedElements.Add(GeoDatabaseHelper.DataProtocol.RivierAssen.Name, true);
								}
                if (checkBoxList.CheckBox(Localization.Baseline_UI.LblSwanDepth).Checked)
								{
                  // Only the high-water-free sources that were found at probe time are added, so
                  // the map never names an absent one of them.
                  if (hoogwatervrijkenmerk)
                  {
                    checkedElements.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name, true);
                  }
                  if (hoogwatervrijLijnen_Exists)
                  {
                    checkedElements.Add(GeoDatabaseHelper.DataProtocol.HoogwatervrijLijnen.Name, true);
                  }
                }
                retval.Add(checkedElements);
							}
							// For Swan the elevation choice follows the depth box: the terrain
							// value if checked, otherwise the last radio value. In interactive
							// Swan mode that list holds only the "none" entry.
							if (modelType != ModelType.Swan)
							{
								retval.Add(elevationModelDestinations.ReturnValue);
							}
							else if (checkBoxList.CheckBox(Localization.Baseline_UI.LblSwanDepth).Checked)
							{
								retval.Add(GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName + GeoDatabaseHelper.DataProtocol.Elevationmodels.Terrain);
							}
              else
              {
                retval.Add(radioValues[radioValues.Count - 1]);
              }
							// For Swan these last three slots are fixed to the first bottom height
							// type, false and null, so the result list keeps the same nine-entry
							// shape for all models.
							retval.Add(modelType != ModelType.Swan ? bodemhoogteTypes.ReturnValue : GeoDatabaseHelper.DataProtocol.BodemhoogteTypes[0]);
							retval.Add(modelType != ModelType.Swan ? generateWaterlevelCheckBox.ReturnValue : false);
							retval.Add(modelType != ModelType.Swan ? waterlevelModelCombobox.ReturnValue : null);
						}
					}
					// The control values have already been copied into retval, so the form can be
					// disposed here.
					baseForm.Dispose();
					break;
				default:
					throw new BaselineException(Localization.Baseline_UI.ErrorUINotImplementedForModel);
			}

			return retval;
		}

		/// <summary>
		/// Called by the Swan file control with the chosen path. It clears every summary row,
		/// restores the grid file row's normal colour and font, and then sets the resume text for a
		/// missing, unparsable, invalid or valid file. Only a valid file fills the rows again.
		/// </summary>
		public void SelectSwanInputFile(string value)
		{
			swanGridTypeControl.Text = " ";
			swanGridFileControl.ForeColor = SystemColors.ControlText;
			swanGridFileControl.Font = new Font(swanGridFileControl.Font, FontStyle.Regular);
			swanGridFileControl.Text = " ";
			swanGridSizeControl.Text = " ";
			swanOriginControl.Text = " ";
			swanGridangleControl.Text = " ";
			swanDeltaMnControl.Text = " ";

			// If the selected file doesn't exist
			if (!File.Exists(value))
			{
				swanResumeControl.Text = Localization.Baseline_UI.LblSwanResumeNoFileSelected;
				return;
			}

			SwanData swanData;
			try
			{
				// Parsing failures reported as BaselineException show the invalid-file text and an
				// error box. Any other exception is rethrown as a plain Exception that carries
				// only the message.
				swanData = new SwanData(value);
			}
			catch (BaselineException e)
			{
				swanResumeControl.Text = Localization.Baseline_UI.LblSwanResumeInvalidSwanFile;
				BaselineMessageBox.ShowError(e.Message);
				return;
			}
			catch (Exception e)
			{
				throw new Exception(e.Message);
			}

			// When the content isn't valid
			if (!swanData.IsValidIgnoreRgfFilename())
			{
				swanResumeControl.Text = Localization.Baseline_UI.LblSwanResumeInvalidSwanFile;
				return;
			}
      
			// File is valid
			swanResumeControl.Text = Localization.Baseline_UI.LblSwanResume;
			swanGridTypeControl.Text = "Grid type        " + swanData.GridTypeDescription;
			// For an RGF-type grid the row turns red and bold when neither the .grd nor the .rgf
			// file exists. The reset at the top undoes this on the next selection.
			if (swanData.GridType.Equals("SwanGridTypeRGF") && !File.Exists(swanData.GridFilenameGrd) && !File.Exists(swanData.GridFilenameRgf))
      {
        swanGridFileControl.ForeColor = Color.Red;
        swanGridFileControl.Font = new Font(swanGridFileControl.Font, FontStyle.Bold);
      }
			swanGridSizeControl.Text = "Gridsize (m, n)  " + swanData.GridsizeMnDescription;
			// Each prefix is 17 characters wide. An empty description yields a single space, the
			// same placeholder used when the label was created.
			swanGridFileControl.Text = swanData.GridFilenameDescription.Equals(string.Empty) ? " " : "Gridfile         " + swanData.GridFilenameDescription;
			swanOriginControl.Text = swanData.OriginDescription.Equals(string.Empty) ? " " : "Origin           " + swanData.OriginDescription;
			swanGridangleControl.Text = swanData.GridangleDescription.Equals(string.Empty) ? " " : "Gridangle        " + swanData.GridangleDescription;
			swanDeltaMnControl.Text = swanData.DeltaMnDescription.Equals(string.Empty) ? " " : "Delta_m, delta_n " + swanData.DeltaMnDescription;
		}

		/// <summary>
		/// Returns false when the feature class is missing; otherwise true when at least one
		/// feature matches the KENMERK filter.
		/// </summary>
		private static bool HasKenmerkHoogwaterVrij(IWorkspace workspace)
		{
			string hoogwatervrijVlakken = GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name;
			if (!FeatureClassHelper.ExistsFeatureClass(workspace, hoogwatervrijVlakken, true))
			{
				return false;
			}
			var featureClass = FeatureClassHelper.OpenFeatureClass(workspace, hoogwatervrijVlakken);
			IQueryFilter queryFilter = new QueryFilterClass();
			queryFilter.WhereClause = "KENMERK = 'hwatvrij'";
			// FeatureCount applies the where clause in the geodatabase, so only the matching
			// features are counted.
			return featureClass.FeatureCount(queryFilter) > 0;
		}

		/// <summary>
		/// Reads the roughness elements list file and sets one flag for each geometry type named in
		/// it. All three flags stay false when the file cannot be read. The first entry is skipped;
		/// each later entry is matched against the polygon, polyline and point lists of
		/// FunctionCreateRoughnessElementsUI, in that order.
		/// </summary>
		private static void CheckRoughnessElementsSpecified(string activeVariant,
			out bool ruwheidVlakkenSpecified, out bool ruwheidLijnenSpecified, out bool ruwheidPuntenSpecified)
		{
			ruwheidVlakkenSpecified = false;
			ruwheidLijnenSpecified = false;
			ruwheidPuntenSpecified = false;
			// Created only to reach its three feature class name lists.
			var ruwheidData = new FunctionCreateRoughnessElementsUI();
			List<string> roughnessListData;
			if (!GeoDatabaseHelper.ReadRoughnessElementsListFile(activeVariant, out roughnessListData))
			{
				return;
			}

			for (int i = 1; i < roughnessListData.Count; i++)
			{
				if (ruwheidData.PolygonFeatureClasses.Contains(roughnessListData[i]))
				{
					ruwheidVlakkenSpecified = true;
				}
				else if (ruwheidData.PolylineFeatureClasses.Contains(roughnessListData[i]))
				{
					ruwheidLijnenSpecified = true;
				}
				else if (ruwheidData.PointFeatureClasses.Contains(roughnessListData[i]))
				{
					ruwheidPuntenSpecified = true;
				}
				else
				{
					throw new BaselineException(string.Format(Localization.Baseline_UI.ErrorUnknownGeometryType, roughnessListData[i], activeVariant));
				}
			}
		}
	}

	/// <summary>
	/// Shows a dialog with the variant path and a skip-check box. On OK it returns object[2]
	/// holding { variant, skipCheck }; on Cancel it returns null.
	/// </summary>
	public class FunctionAssimilateMeasuresUI
	{

		public object Execute(bool batch)
		{
			object[] retval = null;

			Settings settings = BaselineSystem.GetInstance().Settings;

			string baselineMdbFilename;
			bool skipCheck;
			string[] data;
			// In batch mode with a readable list file, entry 0 is the variant path and entry 1
			// must be "true" or "false" in any case, because bool.Parse throws on other text.
			// Otherwise the active variant is used and skipping the check is preselected.
			if (batch && GeoDatabaseHelper.ReadAssimilateMeasuresListFile(settings.ActiveVariant, out data))
			{
				baselineMdbFilename = data[0];
				skipCheck = bool.Parse(data[1]);
			}
			else
			{
				baselineMdbFilename = settings.ActiveVariant;
				skipCheck = true;
			}

			ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
			BaseForm baseForm = new BaseForm(Localization.Baseline_UI.DlgAssimilateMeasures_Title,
				buttonBarContents, "dest_3_7");
			baseForm.AddLabelControl(Localization.Baseline_UI.DlgAssimilateMeasures_Description);
			StringControl variant = baseForm.AddStringControl(Localization.Baseline_UI.LblActiveVariant, baselineMdbFilename, true);
			baseForm.AddLabelControl(Localization.Baseline_UI.LblCheckDataProtocol);
			CheckBoxControl skipCheckBox = baseForm.AddCheckBoxControl(Localization.Baseline_UI.LblSkipCheck, skipCheck);

			baseForm.ShowDialog();

			if (baseForm.DialogResult == DialogResult.OK)
			{
				retval = new object[2];
				retval[0] = variant.ReturnValue;
				retval[1] = skipCheckBox.ReturnValue;
			}

			// The form is disposed on both outcomes, after its values have been read.
			baseForm.Dispose();
			return retval;
		}
	}
}
