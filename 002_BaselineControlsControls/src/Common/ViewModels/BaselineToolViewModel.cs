using ArcGIS.Desktop.Framework.Contracts;

namespace Baseline.Controls.Common.ViewModels
{
    /// <summary>
    /// Base of the add-in's dock panes: the pane's heading and the named destination in the help
    /// file that its Help button opens.
    /// </summary>
    public class BaselineToolViewModel : DockPane
    {
        private string heading = string.Empty;
        private string helpId = string.Empty;

        protected BaselineToolViewModel()
        {
        }

        public string Heading { get => heading; set => SetProperty(ref heading, value); }

        public string HelpId { get => helpId; set => SetProperty(ref helpId, value); }
    }
}
