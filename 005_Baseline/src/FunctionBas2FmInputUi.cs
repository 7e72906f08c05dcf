/*
 * Shows a dialog asking for a grid netCDF file, a netgeom netCDF file and an output folder, and
 * returns the three choices as strings. Labels holds the captions in the same order as the
 * returned list. Execute either prefills the fields from a stored parameters file in batch mode or
 * points all three at the variant's bas2fm model folder.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Baseline
{
    namespace Functions
    {
        /// <summary>
        /// The UI for function: convert grid and netgeom netCDF files to Bas2FM input
        /// </summary>
        public class FunctionBas2FmInputUi
        {
            /// <summary>
            /// Public so callers can match captions to returned values by index: 0 grid file, 1
            /// netgeom file, 2 output folder.
            /// </summary>
            public readonly List<string> Labels;

            public FunctionBas2FmInputUi()
            {
                Labels = new List<string>();
                Labels.Add("In: grid netCDF");
                Labels.Add("In: netgeom netCDF");
                Labels.Add("Output folder");
            }

            /// <summary>
            /// Method that executes the function: converts netCDF files to Bas2FM input
            /// </summary>
            /// <returns>the parameters specified</returns>
            public List<string> Execute(bool batch)
            {
                // Stays null when the dialog is cancelled, so callers must treat null as no run.
                List<string> parameters = null;
                Settings settings = BaselineSystem.GetInstance().Settings;
                string gridFile = string.Empty;
                string netgeomFile = string.Empty;
                string outputFile = string.Empty;
                //pre-set the values if data already available
                var btnbar = new ButtonBarContents(true, true, true);
                var baseForm = new BaseForm("Convert netCDF to Bas2FM input", btnbar, "dest_3_1");
                List<string> bas2fmParameters;

                // The short-circuit && reads the parameters file only in batch mode; if it cannot
                // be read, a batch run falls back to the same defaults as an interactive one.
                if (batch && VariantDataHelper.ReadBas2FmInputParametersFile(settings.ActiveVariantPath, out bas2fmParameters))
                {
                    // Positions 0 to 2 of the stored list fill the three controls, so the file
                    // must hold at least three entries.
                    gridFile = bas2fmParameters[0];
                    netgeomFile = bas2fmParameters[1];
                    outputFile = bas2fmParameters[2];
                }
                else
                {
                    // The same path, ActiveVariantPath\<Modellen>\<Bas2Fm>, prefills all three
                    // controls.
                    outputFile = settings.ActiveVariantPath + "\\" + DataProtocol.Directories.Modellen + "\\" +
                                 DataProtocol.Directories.Bas2Fm;

                    gridFile = outputFile;
                    netgeomFile = outputFile;
                }

                var prInputGridFile = baseForm.AddFileControl(Labels[0], gridFile, "netCDF|*.nc");
                var prInputNetgeomFile = baseForm.AddFileControl(Labels[1], netgeomFile, "netCDF|*.nc");
                var prOutputFlexibleMesh = baseForm.AddFolderControl(Labels[2], outputFile, true);

                // ShowDialog blocks until the form closes, and only an OK result copies the
                // control values.
                baseForm.ShowDialog();
                if (baseForm.DialogResult == DialogResult.OK)
                {
                    parameters = new List<string>();
                    parameters.Add(prInputGridFile.ReturnValue.ToString());
                    parameters.Add(prInputNetgeomFile.ReturnValue.ToString());
                    parameters.Add(prOutputFlexibleMesh.ReturnValue.ToString());
                }
                // Disposed on both outcomes, after the values have been read.
                baseForm.Dispose();
                return parameters;
            }
        }
    }
}
