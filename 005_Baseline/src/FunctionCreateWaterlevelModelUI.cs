/*
 * Shows a dialog for creating a water level model. It asks for a water-free area file, a WAQUA
 * grid folder and a model name. On OK it checks the ArcGIS version and the 3D Analyst license, and
 * asks before replacing an existing terrain of the same name. It returns the three values as
 * strings only when the user ends at Yes; otherwise it returns null.
 */
namespace Baseline
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Baseline.Localization;

    public class FunctionCreateWaterlevelModelUI
    {
        public object Execute()
        {
            List<string> list = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            ButtonBarContents bb = new ButtonBarContents( true, true, true );
            BaseForm bf = new BaseForm( Baseline_UI.DlgWaterlevelModel_Title, bb, "dest_4_6" );

            bf.AddStringControl( Baseline_UI.LblActiveVariant, settings.ActiveVariant, true);
            bf.AddLabelControl( Baseline_UI.DlgWaterlevelModel_Description );

            string waqPath = GeoDatabaseHelper.WaquaPath( settings.ActiveVariant );
            FileControl ov = bf.AddFileControl( Baseline_UI.LblWaterFreeArea, waqPath, "All Files|*.*" );
            FolderControl wg = bf.AddFolderControl( Baseline_UI.LblSelectWaquaGrid, waqPath );
            StringControl lc = bf.AddStringControl( Baseline_UI.LblModelName, "" );

            bf.ShowDialog();
            if( bf.DialogResult == DialogResult.OK )
            {
                DialogResult result = DialogResult.Yes;
                // When this version check returns true, a warning is shown and the request is
                // aborted.
                if( LicenseManager.CheckArcGISVersion( "9.2", null ) )
                {
                    BaselineMessageBox.ShowWarning( Baseline_UI.MessageTerrainNotSupported );
                    result = DialogResult.Abort;
                }
                if( !LicenseManager.Check3DAnalystLicense )
                {
                    BaselineMessageBox.ShowWarning( Baseline_UI.Message3DAnalystNotActivated );
                    result = DialogResult.Abort;
                }
                // The existence check is skipped once the request is aborted. The terrain name is
                // the water level prefix followed by the model name. For example, model name "A"
                // gives prefix+"A". The Yes/No answer replaces result.
                if( result != DialogResult.Abort 
                    && FeatureClassHelper.ExistsTerrain(GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant)
                    , GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname
                    , GeoDatabaseHelper.DataProtocol.Elevationmodels.WaterLevelModelPrefix + lc.ReturnValue.ToString() ) )
                {
                    result = BaselineMessageBox.ShowYesNo( Baseline_UI.MessageTerrainExists );
                }
                // Abort, or No to replacing the existing terrain, leaves list null, so the caller
                // treats it as cancelled.
                if( result == DialogResult.Yes )
                {
                    list = new List<string>();
                    list.Add( ov.ReturnValue.ToString() );
                    list.Add( wg.ReturnValue.ToString() );
                    list.Add( lc.ReturnValue.ToString() );
                }
            }
            bf.Dispose();
            return list;
        }
    }
}
