/*
 * Runs step 1 or step 2 of converting SOBEK output into roughness elements for the active variant.
 * Execute shows a form for the SOBEK folder, SDS file and compartment range, with buttons that
 * open option and levels-per-section sub-dialogs. On OK, Validate checks the folder layout and
 * throws a BaselineException listing every problem found. Validate can also clear sobekRe when
 * only the SOBEK 3 roughness file exists. DetermineWaq2ProfActionInfo then uses sobekRe and the
 * step number to choose an action, asking the user where needed. That is why it has to run after
 * Validate. Execute returns eight values on OK and null on cancel.
 */
namespace Baseline
{
    #region Using directives
    using ESRI.ArcGIS.Framework;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Baseline.Localization;
    using System.IO;
    using ESRI.ArcGIS.Geodatabase;
    using System.Text;
    #endregion

    public class FunctionConversionRoughnessElementsUI
    {
        #region Fields (6)

        /// <summary>
        /// Name of the feature class that must exist in the SOBEK geodatabase before existing
        /// roughnesses can be replaced.
        /// </summary>
        private const string vakkenFeatureClassName = @"sobekvak";
        private BaselineSystem baseline;
        private BaseForm optionsForm;
        private BaseForm levelsPerSectionForm;
        private FunctionConversionSobekSettingsUi functionConversionSobekSettingsUi;
        /// <summary>
        /// Reset to true on each Execute call. Validate sets it to false when the regular roughness
        /// file is missing but the SOBEK 3 one exists.
        /// </summary>
        private bool sobekRe;

        #endregion Fields

        #region Methods (5)

        // Public Methods (1) 

        public object Execute(int stepNumber)
        {
            // Only steps 1 and 2 are handled. This check is what makes the closing throw in
            // DetermineWaq2ProfActionInfo unreachable.
            if (stepNumber != 1 && stepNumber != 2)
            {
                throw new BaselineException("Unimplemented situation: step should be equal to 1 or 2");
            }

            baseline = BaselineSystem.GetInstance();
            Settings settings = baseline.Settings;
            // A new instance is created on every run. The option buttons fill its Options and
            // LevelsPerSection, which are read after OK.
            functionConversionSobekSettingsUi = new FunctionConversionSobekSettingsUi();

            string activeVariant = settings.ActiveVariant;
            string sobekFolder = GeoDatabaseHelper.SobekPath(activeVariant);
            sobekRe = true;
            BaseForm form = new BaseForm(string.Format(Baseline_UI.DlgConversionToRoughnessElementsTitle, stepNumber),
                new ButtonBarContents(true, true, true), "dest_5_34");
            form.AddStringControl(Baseline_UI.LblActiveVariant, activeVariant, true);
            FolderControl sobekFolderControl = form.AddFolderControl(Baseline_UI.LblSelectSobekFolder, GeoDatabaseHelper.SobekPath(settings.ActiveVariant));
            FileControl sobekFileControl = form.AddFileControl(Baseline_UI.LblSelectSDSFile, sobekFolder, "All Files|*.*");
            // The compartment range defaults to 1 to 1. Validate rejects a start number greater
            // than the end number.
            IntegerControl beginvakControl = form.AddIntegerControl(Baseline_UI.LblStartCompartmentNumber, 1);
            IntegerControl eindvakControl = form.AddIntegerControl(Baseline_UI.LblEndCompartmentNumber, 1);
            form.AddButtonControl(Baseline_UI.LblSobekOptions, OnOptionsClick);
            form.AddButtonControl(Baseline_UI.LblSobekLevelsPerSection, OnLevelsPerSectionClick);

            form.ShowDialog();
            DialogResult result = form.DialogResult;

            List<object> list = new List<object>();
            if (result == DialogResult.OK)
            {
                // If Validate finds errors it throws, so no list is returned and no question
                // dialogs are shown.
                Validate(	stepNumber,
                            activeVariant,
                            sobekFolderControl.ReturnValue.ToString(),
                            sobekFileControl.ReturnValue.ToString(),
                            Convert.ToInt32(beginvakControl.ReturnValue),
                            Convert.ToInt32(eindvakControl.ReturnValue));

                Waq2ProfActionInfo info = DetermineWaq2ProfActionInfo(	stepNumber,
                                                                        sobekFolderControl.ReturnValue.ToString(),
                                                                        sobekFileControl.ReturnValue.ToString());

                // The order is action, replace flag, folder, SDS file, start compartment, end
                // compartment, options, levels per section.
                list.Add(info.Waq2ProfAction);
                list.Add(info.VervangRuwheden);
                list.Add(sobekFolderControl.ReturnValue);
                list.Add(sobekFileControl.ReturnValue);
                list.Add(beginvakControl.ReturnValue);
                list.Add(eindvakControl.ReturnValue);
                list.Add(functionConversionSobekSettingsUi.Options);
                list.Add(functionConversionSobekSettingsUi.LevelsPerSection);
            }
            else
            {
                list = null;
            }
            form.Dispose();
            return list;
        }

        // Private Methods (4) 

        public class Waq2ProfActionInfo
        {
            public Waq2ProfAction Waq2ProfAction { get; set; }
            /// <summary>
            /// Set to true only on the step-1 SOBEK-RE path, when the user agrees to replace. Every
            /// other path leaves it false.
            /// </summary>
            public bool VervangRuwheden { get; set; }
        }

        /// <summary>
        /// The decision depends on sobekRe and stepNumber. Step 1 with SOBEK-RE inspects the matrix
        /// file. Step 1 without it returns Sobek directly. Step 2 asks the user to confirm the
        /// matrix file (SOBEK-RE) or the afvoer file (otherwise), and Yes gives Overwrite.
        /// </summary>
        private Waq2ProfActionInfo DetermineWaq2ProfActionInfo(int stepNumber, string sobekPath, string sdsFile)
        {
            DialogResult res;
            string invoerPath = Path.Combine(sobekPath, GeoDatabaseHelper.DataProtocol.DirectoryNames.Invoer);

            // SOBEK-RE
            if (sobekRe && stepNumber == 1)
            {
                string matrixFile = Path.Combine(invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekRoughnessMatrixFile);

                // Bestand "matrix.txt" bestaat nog niet
                if (!IOHelper.FileExists(matrixFile))
                {
                    // A No answer returns None.
                    res = MessageBox.Show(string.Format(Baseline_UI.MessageSobekMatrixNotPresent, matrixFile), Baseline_UI.Toolbar_Caption, MessageBoxButtons.YesNo);
                    // Bestaande ruwheden vervangen
                    if (res == DialogResult.Yes)
                    {
                        string sobekGdbFile = Path.Combine(sobekPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekGdbFile);
                        // The SOBEK geodatabase is a folder, so it is checked with
                        // DirectoryExists.
                        if (!IOHelper.DirectoryExists(sobekGdbFile)) // Sobek-GDB package bestaat nog niet
                        {
                            throw new BaselineException(Baseline_UI.MessageSobekGdbNotPresent);
                        }

                        if (!FeatureClassHelper.ExistsFeatureClass(GeoDatabaseHelper.OpenGDB(sobekGdbFile), vakkenFeatureClassName))
                        {
                            throw new BaselineException(string.Format(Baseline_UI.MessageSobekFeatureclassNotPresent, vakkenFeatureClassName));
                        }

                        // This second answer only sets VervangRuwheden. The action is Sobek either
                        // way.
                        res = MessageBox.Show(Baseline_UI.MessageSobekReplacePreserve, Baseline_UI.Toolbar_Caption, MessageBoxButtons.YesNo);
                        return new Waq2ProfActionInfo
                        {
                            Waq2ProfAction = Waq2ProfAction.Sobek,
                            VervangRuwheden = res == DialogResult.Yes
                        };
                    }
                    // niet vervangen
                    return new Waq2ProfActionInfo
                    {
                        Waq2ProfAction = Waq2ProfAction.None
                    };
                }
                // "matrix.txt" bestaat al
                res = MessageBox.Show(string.Format(Baseline_UI.MessageFileOverwrite, matrixFile), Baseline_UI.Toolbar_Caption, MessageBoxButtons.YesNo);
                // With an existing matrix file, Yes gives Overwrite and No gives None.
                if (res == DialogResult.Yes)
                {

                    return new Waq2ProfActionInfo
                    {
                        Waq2ProfAction = Waq2ProfAction.Overwrite
                    };
                }
                return new Waq2ProfActionInfo
                {
                    Waq2ProfAction = Waq2ProfAction.None
                };

            }
            // SOBEK-Z, Tweede methode
            if (!sobekRe && stepNumber == 1)
            {
                // Without SOBEK-RE, step 1 returns Sobek without asking the user.
                return new Waq2ProfActionInfo
                {
                    Waq2ProfAction = Waq2ProfAction.Sobek
                };
            }

            if (sobekRe && stepNumber == 2)
            {
                res = MessageBox.Show(string.Format(Baseline_UI.MessageConfirmUseOfFile, GeoDatabaseHelper.DataProtocol.FileNames.SobekRoughnessMatrixFile, invoerPath), Baseline_UI.Toolbar_Caption, MessageBoxButtons.YesNo);
                if (res == DialogResult.Yes)
                {
                    return new Waq2ProfActionInfo
                    {
                        Waq2ProfAction = Waq2ProfAction.Overwrite
                    };
                }
                return new Waq2ProfActionInfo
                {
                    Waq2ProfAction = Waq2ProfAction.None
                };
            }

            if (!sobekRe && stepNumber == 2)
            {
                res = MessageBox.Show(string.Format(Baseline_UI.MessageConfirmUseOfFile, GeoDatabaseHelper.DataProtocol.FileNames.SobekAfvoerFile, invoerPath), Baseline_UI.Toolbar_Caption, MessageBoxButtons.YesNo);
                if (res == DialogResult.Yes)
                {
                    return new Waq2ProfActionInfo
                    {
                        Waq2ProfAction = Waq2ProfAction.Overwrite
                    };
                }
                return new Waq2ProfActionInfo
                {
                    Waq2ProfAction = Waq2ProfAction.None
                };
            }
            // Reached only if stepNumber is neither 1 nor 2, which Execute rules out.
            throw new BaselineException("Unexpected error. Not all conditions are evaluated");
        }

        private void OnLevelsPerSectionClick( object source, EventArgs e )
        {
            // Opens the levels-per-section sub-dialog with its help key. The values stay on
            // functionConversionSobekSettingsUi.
            functionConversionSobekSettingsUi.ExecuteLevels(@"dest_5_33_2");
        }

        private void OnOptionsClick(object source, EventArgs e)
        {
            // Opens the options sub-dialog with its help key. The values stay on
            // functionConversionSobekSettingsUi.
            functionConversionSobekSettingsUi.ExecuteOptions(@"dest_5_34_1");
        }

        /// <summary>
        /// Collects a message for every failed check into one text and throws it once at the end.
        /// It returns normally only when no check failed.
        /// </summary>
        private void Validate(	int stepNumber,
                                string variantPath,
                                string sobekPath,
                                string sdsFile,
                                int beginvakNumber,
                                int eindvakNumber)
        {
            bool errors = false;
            bool invalidSobek = false;
            StringBuilder str = new StringBuilder();
            str.Insert(0, string.Format("{0}{1}", Baseline_UI.MessageValidationTitle, "\n\n"));

            // When the folder is not a SOBEK schematization of the variant, the checks of files
            // inside it are skipped, so only this message is reported.
            if (!GeoDatabaseHelper.IsSchematization(sobekPath, variantPath, ModelType.Sobek))
            {
                str.AppendFormat(string.Format("{0}{1}", string.Format(Baseline_UI.MessageSobekPathInvalid, sobekPath), "\n\n"));
                errors = invalidSobek = true;
            }

            if (!invalidSobek)
            {
                string invoerPath = Path.Combine(sobekPath, GeoDatabaseHelper.DataProtocol.DirectoryNames.Invoer); 
                // For example, start 5 and end 3 is reported as an error. Equal numbers pass.
                if (beginvakNumber > eindvakNumber)
                {
                    str.AppendFormat(string.Format("{0}{1}", string.Format(Baseline_UI.MessageCompartmentNumbersInvalid, beginvakNumber, eindvakNumber), "\n\n"));
                    errors = true;
                }

                if (!IOHelper.FileExists(Path.Combine(invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekResultsCsvFile)))
                {
                    str.AppendFormat(string.Format("{0}{1}", string.Format(Baseline_UI.MessageSobekFileInvalid, GeoDatabaseHelper.DataProtocol.FileNames.SobekResultsCsvFile, Path.Combine(invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekResultsCsvFile)), "\n\n"));
                    errors = true;
                }
                
                if (!IOHelper.FileExists(Path.Combine(invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekSchematizationCsvFile)))
                {
                    str.AppendFormat(string.Format("{0}{1}", string.Format(Baseline_UI.MessageSobekFileInvalid, GeoDatabaseHelper.DataProtocol.FileNames.SobekSchematizationCsvFile, Path.Combine(invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekSchematizationCsvFile)), "\n\n"));
                    errors = true;
                }

                // The SDS file must lie directly in the invoer folder. The path comparison ignores
                // letter case.
                if (String.Compare(IOHelper.FilePath(sdsFile), invoerPath, true) != 0)
                {
                    str.AppendFormat(string.Format("{0}{1}", string.Format(Baseline_UI.MessageSobekSdsFileInvalid, sdsFile, Path.Combine(invoerPath, Path.GetFileName(sdsFile))), "\n\n"));
                    errors = true;
                }

                // Either roughness file is accepted. If both are missing, one message naming both
                // is added. If only the SOBEK 3 file exists, sobekRe becomes false, which changes
                // the step-2 check below and the later action choice.
                if (!IOHelper.FileExists(Path.Combine(invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekRoughnessFile)))
				{
					if (!IOHelper.FileExists(Path.Combine(invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.Sobek3RoughnessFile)))
					{
						str.AppendFormat( string.Format("{0}{1}", string.Format(Baseline_UI.MessageSobekFileInvalid, GeoDatabaseHelper.DataProtocol.FileNames.SobekRoughnessFile, invoerPath), ", " ) );
						str.Append(Baseline_UI.OrString + ": ");
						str.AppendFormat( string.Format("{0}{1}", string.Format(Baseline_UI.MessageSobekFileInvalid, GeoDatabaseHelper.DataProtocol.FileNames.Sobek3RoughnessFile, invoerPath), "\n\n" ) );
						errors = true;
					}
					else
					{
						this.sobekRe = false;
					}
				}
                // Step 1 requires the afvoer file to be absent, while step 2 requires it to be
                // present.
                if (stepNumber == 1 && IOHelper.FileExists(Path.Combine(invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekAfvoerFile)))
                {
					str.AppendFormat( string.Format("{0}{1}", string.Format( Baseline_UI.ErrorSobekTakAfvoerFileIsPresent, GeoDatabaseHelper.DataProtocol.FileNames.SobekAfvoerFile, invoerPath ), "\n\n") );
					errors = true;
                }
                if( stepNumber == 2 )
                {
                    if( !IOHelper.FileExists( Path.Combine( invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekAfvoerFile ) ) )
                    {
                        str.AppendFormat( string.Format( "{0}{1}", string.Format( Baseline_UI.MessageSobekFileInvalid, GeoDatabaseHelper.DataProtocol.FileNames.SobekAfvoerFile, invoerPath ), "\n\n" ) );
                        errors = true;
                    }
                    // This check comes after the roughness check, so a sobekRe cleared there
                    // already skips the matrix requirement.
                    if( sobekRe && !IOHelper.FileExists( Path.Combine( invoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekRoughnessMatrixFile ) ) )
                    {
                        str.AppendFormat( string.Format( "{0}{1}", string.Format( Baseline_UI.MessageSobekFileInvalid, GeoDatabaseHelper.DataProtocol.FileNames.SobekRoughnessMatrixFile, invoerPath ), "\n\n" ) );
                        errors = true;
                    }
                }
            }
            if (errors)
            {
                throw new BaselineException(str.ToString());
            }
        }

        #endregion Methods
    }
}
