/*
 * Shows a dialog for checking a variant. On OK it returns three strings: the chosen folder and the
 * protocol and content checkbox values as text. On cancel it returns null.
 */
namespace Baseline
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Baseline.Localization;

    public class FunctionCheckVariantUI
    {
        public object Execute()
        {
            List<string> list = null;
            Settings settings = BaselineSystem.GetInstance().Settings;

            ButtonBarContents bb = new ButtonBarContents( true, true, true );
            BaseForm bf = new BaseForm( Baseline_UI.DlgCheckVariant_Title, bb, "dest_3_9" );

            FolderControl fc = bf.AddFolderControl( Baseline_UI.LblSelectVariantMeasure, settings.ActiveVariant );
            CheckBoxControl cbc = bf.AddCheckBoxControl( Baseline_UI.LblCheckProtocol, true );
            CheckBoxControl cbi = bf.AddCheckBoxControl( Baseline_UI.LblCheckContent, true );

            bf.ShowDialog();
            if( bf.DialogResult == DialogResult.OK )
            {
                list = new List<string>();
                // The checkbox values are returned with ToString, so the caller receives bool text
                // rather than bool values.
                list.Add( fc.ReturnValue.ToString() );
                list.Add( cbc.ReturnValue.ToString() );
                list.Add( cbi.ReturnValue.ToString() );
            }
            bf.Dispose();
            return list;
        }
    }
}
