/*
 * Shows a dialog for building a batch list of variants from one area, configuring and running each
 * one, and returning the chosen area, the variant names and a save-only flag. Execute seeds the
 * list from the active variant's batch file and opens the modal form. While the form is open, the
 * add, configure and delete handlers keep variantNames, variantsExecuted and the on-screen list in
 * step. areaPath and areaName are shared state: Execute sets them from the active variant, and
 * OnAddClick resets them whenever the list is empty. The handlers depend on fields that Execute
 * sets up, so Execute has to run first.
 */
namespace Baseline
{
    using ESRI.ArcGIS.Framework;
    using System;
    using System.Windows.Forms;
    using Baseline.Localization;
    using System.Collections.Generic;
    using System.IO;
    using Progressor;
    using ESRI.ArcGIS.Geodatabase;

    public class FunctionBatchUI
    {
        private IApplication application;

        private BaselineSystem baseline;
        private Settings settings;

        private FolderControl variantControl;
        private ListControl variantsControl;

        private string areaPath;
        private string areaName;

        /// <summary>
        /// Position i holds the variant shown at item i of variantsControl, so the handlers can
        /// index it directly with SelectedIndex.
        /// </summary>
        private List<string> variantNames;
        /// <summary>
        /// Keyed by variant name. An entry is false until OnConfigureBatchClick has run the batch
        /// for that variant.
        /// </summary>
        private Dictionary<string, bool> variantsExecuted;

        public FunctionBatchUI( IApplication application )
        {
            this.application = application;

            this.baseline = BaselineSystem.GetInstance();
            this.settings = baseline.Settings;

            this.variantControl = null;
            this.variantsControl = null;

            this.areaPath = null;
            this.areaName = null;

            this.variantNames = new List<string>();
            this.variantsExecuted = new Dictionary<string, bool>();
        }

        /// <summary>
        /// True when no entry is false, so an empty dictionary also counts as all executed.
        /// </summary>
        public bool AllVariantsExecuted
        {
            get
            {
                foreach( KeyValuePair<string, bool> run in variantsExecuted )
                {
                    if( !run.Value ) return false;
                }
                return true;
            }
        }


        public object Execute()
        {
            List<object> returnList = null;

            // Check on variant
            GeoDatabaseHelper.CheckActiveVariant( settings.ActiveVariant );

            // Variant is directoy so we can retreive parent directory and name
            areaPath = GeoDatabaseHelper.GetAreaDir( settings.ActiveVariant ); 
            // OnConfigureBatchClick later rebuilds a variant's full path by combining areaPath
            // with a name from variantNames.
            areaName = GeoDatabaseHelper.GetAreaName( settings.ActiveVariant );

            ButtonBarContents buttonContents = new ButtonBarContents( true, true, true );
            BaseForm form = new BaseForm( Baseline_UI.DlgBatchActions_Title, buttonContents, "dest_3_6" );

            // Keuze variant
            variantControl = form.AddFolderControl( Baseline_UI.LblSelectVariant, settings.ActiveVariant );
            form.AddButtonControl( Baseline_UI.LblAdd, OnAddClick );

            //Keuze batchlist
            if( GeoDatabaseHelper.ReadVariantBatchFile( settings.ActiveVariant, variantNames ) )
            {
                List<string> recentvariants = new List<string>();
                foreach( string variant in variantNames )
                {
                    recentvariants.Add( string.Format( @"{0} - {1}", areaName, variant ) );
                    variantsExecuted.Add( variant, false );
                }
                variantsControl = form.AddListControl( recentvariants );
            }
            else
            {
                variantsControl = form.AddListControl();
            }
            form.AddButtonControl( Baseline_UI.LblConfigureBatch, OnConfigureBatchClick );
            form.AddButtonControl( Baseline_UI.LblDelete, OnDeleteClick );

            // Options
            bool saveDefault = false;
            // TryParse leaves saveDefault false when the setting is missing or is not "true" or
            // "false" text.
            bool.TryParse( settings.SaveBatchSettingsDefault, out saveDefault );
            CheckBoxControl onlySaveSettingsControl = form.AddCheckBoxControl( Baseline_UI.LblOnlySaveSettings, saveDefault );

            // The button handlers run during this modal call and change variantNames and
            // variantsExecuted before the result is read below.
            form.ShowDialog();

            if( form.DialogResult == DialogResult.OK )
            {
                // The order is areaPath, areaName, the same variantNames instance the handlers
                // edited, and the checkbox value. The method returns null when the dialog is
                // cancelled.
                returnList = new List<object>();
                returnList.Add( areaPath );
                returnList.Add( areaName );

                returnList.Add( variantNames );

                returnList.Add( onlySaveSettingsControl.ReturnValue );
            }
            form.Dispose();
            return returnList;
        }

        private void OnAddClick( object source, EventArgs e )
        {
            // Anything other than a recognised variant directory falls through to the "no variant
            // selected" message.
            if( GeoDatabaseHelper.CheckStateVariantDir( (string)variantControl.ReturnValue ) == VariantDirState.VariantDir )
            {
                string variantpath = (string)variantControl.ReturnValue;
                string variantname = GeoDatabaseHelper.GetVariantName( variantpath );
                // First variant
                if( variantsControl.ItemCount() == 0 )
                {
                    // The first variant fixes the area for the whole batch. If the user deletes
                    // every entry, the next variant added can come from a different area.
                    areaPath = GeoDatabaseHelper.GetAreaDir( variantpath );
                    areaName = GeoDatabaseHelper.GetAreaName( variantpath );
                    variantNames.Add( variantname );
                    variantsControl.AddItem( string.Format( @"{0} - {1}", areaName, variantname ) );
                    variantsControl.SelectedIndex = 0;
                    variantsExecuted.Add( variantname, false );
                }
                else if( variantNames.Contains( variantname ) )
                {
                    BaselineMessageBox.ShowMessage( Baseline_UI.MessageVariantAlreadyAddedToBatchList );
                }
                // Different directory
                else if( string.Compare( GeoDatabaseHelper.GetAreaDir( variantpath ), areaPath, true ) != 0 )
                {
                    BaselineMessageBox.ShowMessage( Baseline_UI.MessageVariantSelectedFromDifferentArea );
                }
                // Variant not selected
                else
                {
                    variantNames.Add( variantname );
                    variantsControl.AddItem( string.Format( @"{0} - {1}", areaName, variantname ) );
                    variantsExecuted.Add( variantname, false );
                }

            }
            else
            {
                BaselineMessageBox.ShowMessage( Baseline_UI.MessageNoVariantSelected );
            }
        }

        private void OnConfigureBatchClick( object source, EventArgs e )
        {
            // -1 means no row is selected in the batch list.
            if( variantsControl.SelectedIndex == -1 )
            {
                BaselineMessageBox.ShowMessage( Baseline_UI.MessageNoVariantSelectedFromBatchList );
            }
            else
            {
                Progressor progressor = null;
                BaselineSystem baseline = BaselineSystem.GetInstance();
                string activeVariant = baseline.Settings.ActiveVariant;
                try
                {
                    baseline.Log.Info( EnumLogType.GUI, "Configure Batch activated" );

                    FunctionBatchVariantUI variantui = new FunctionBatchVariantUI();
                    // The active variant is pointed at the selected variant temporarily, so the
                    // variant dialog and the batch work on it. For example, areaPath C:\area and
                    // name v1 give C:\area\v1. The finally block restores the previous value.
                    baseline.Settings.ActiveVariant = Path.Combine( areaPath, variantNames[variantsControl.SelectedIndex] );
                    // haal waarden op
                    object configureList = variantui.Execute();

                    if( configureList != null )
                    {
                        FunctionBatchVariant batch = new FunctionBatchVariant( configureList );
                        // Settings are written before validation, so they are saved even when
                        // validation then reports errors.
                        batch.WriteToBatchFile();

                        string finishedMessage = string.Empty;

                        // Any nonzero result counts as failure. finishedMessage then carries the
                        // error text into WriteFinishedToLog; on success it stays empty.
                        if( batch.Validate() != 0 )
                        {
                            BaselineMessageBox.ShowMessage( string.Format( Baseline_UI.DlgBatchValidationNOK, "FunctionBatch.log" ) );
                            finishedMessage = @"Errors found during validation";
                        }
                        else if( batch.OnlySaveSettings )
                        {
                            BaselineMessageBox.ShowMessage( Baseline_UI.DlgBatchValidationOK );
                        }
                        else
                        {
                            DialogResult result = BaselineMessageBox.ShowYesNo( string.Format( "{0}\n{1}", Baseline_UI.DlgBatchValidationOK, Baseline_UI.DlgBatchStart ) );

                            if( result == DialogResult.Yes )
                            {
                                progressor = new Progressor( false );
                                progressor.Title = @"Baseline";
                                string progressVariantNameStr = string.Format( @"{0} - {1}", batch.AreaName, batch.VariantName );
                                progressor.Message = string.Format( Baseline_UI.ProgressMessageBatch, progressVariantNameStr );
                                progressor.MaxCount = batch.ProgressSteps;
                                progressor.Show( new ApplicationWindow( application.hWnd ) );

                                // The batch reports progress through this callback, which sets the
                                // progressor's count. MaxCount was set from ProgressSteps just
                                // above.
                                batch.ProgressUpdate = delegate( int count )
                                {
                                    progressor.Count = count;
                                };

                                batch.Execute();
                                // The variant is marked as executed only when batch.Execute
                                // returns without throwing.
                                variantsExecuted[variantNames[variantsControl.SelectedIndex]] = true;
                            }
                        }
                        batch.WriteFinishedToLog( finishedMessage );
                    }
                    else
                    {
                        baseline.Log.Info( EnumLogType.GUI, "Function cancelled" );
                    }
                }
                catch( BaselineException bE )
                {
                    BaselineMessageBox.ShowError( bE.Message );
                    baseline.Log.Error( EnumLogType.ArcMap, bE.Message );
                    baseline.Log.Error( EnumLogType.GUI, bE.Message );
                }
                catch( Exception ex )
                {
                    MessageBox.Show( ex.Message );
                    baseline.Log.Error( EnumLogType.ArcMap, ex.Message );
                    baseline.Log.Error( EnumLogType.ArcMap, ex.StackTrace );
                    baseline.Log.Error( EnumLogType.GUI, ex.Message );
                    baseline.Log.Error( EnumLogType.GUI, ex.StackTrace );
                }
                finally
                {
                    // This runs on success, cancel and exceptions alike, so the global active
                    // variant never stays switched to a batch entry.
                    baseline.Settings.ActiveVariant = activeVariant;
                    baseline.Log.Info( EnumLogType.GUI, "Configure Batch finished" );
                    if( progressor != null ) progressor.Hide();
                }
            }
        }

        private void OnDeleteClick( object source, EventArgs e )
        {
            if( variantsControl.SelectedIndex == -1 )
            {
                BaselineMessageBox.ShowMessage( Baseline_UI.MessageNoVariantSelectedFromBatchList );
            }
            else
            {
                // The name is read before RemoveAt so that the matching variantsExecuted entry can
                // still be removed afterwards.
                string variantName = variantNames[variantsControl.SelectedIndex];
                variantNames.RemoveAt( variantsControl.SelectedIndex );

                int index = variantsControl.SelectedIndex;

                variantsControl.DeleteItem( index );
                if( variantsControl.ItemCount() > 0 )
                    variantsControl.SelectedIndex = ( index < variantsControl.ItemCount() ) ? index : index - 1;

                variantsExecuted.Remove( variantName );
            }
        }
    }
}
