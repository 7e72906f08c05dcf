/*
 * Ribbon button that opens the help PDF "Baseline7_Dataprotocol.pdf" through HelpLogic, without
 * any pre-open check.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic.Logic;

namespace Baseline.AddIn.Toolbar.Help
{
    internal class ButtonDataProtocol : Button
    {
        protected override void OnClick()
        {
            HelpLogic.OpenHelpPdf("Baseline7_Dataprotocol.pdf");
        }
    }
}
