/*
 * Asks the user, in a modal dialog, for a folder and an area name, and hands both back as strings.
 * Execute prefills the folder with the data directory from settings and blocks on ShowDialog. On
 * OK it returns a two-item list of folder then name. Any other result gives null.
 * AreaTextInputChanged is passed to the name control as its input callback.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Baseline
{
    public class FunctionAddAreaUI
    {
        public object Execute()
        {
            List<string> parameters = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgAddArea_Title, content, "dest_2_3");
            FolderControl folderControl = form.AddFolderControl(Baseline.Localization.Baseline_UI.DlgAddArea_Description, settings.DataDirectory);
            StringControl stringControl = form.AddStringControl(Baseline.Localization.Baseline_UI.LblAreaName, "", false, AreaTextInputChanged);

            form.ShowDialog();

            switch (form.DialogResult)
            {
                case DialogResult.OK:
                    parameters = new List<string>();
                    parameters.Add(folderControl.ReturnValue.ToString());
                    parameters.Add(stringControl.ReturnValue.ToString());
                    
                    break;
                case DialogResult.Cancel:
                    break;
              
            }
            form.Dispose();
            return parameters;
        }

        /// <summary>
        /// Removes only the space character, so "North Sea" becomes "NorthSea" while tabs stay;
        /// null passes through as null.
        /// </summary>
        public string AreaTextInputChanged(string value)
        {
            if (value != null)
            {
                return value.Replace(" ", "");
            }
            return null;
        }
    }
}
