/*
 * Settings page whose commit and initialization do nothing and finish at once; its one bound
 * property reads and writes slot zero of the page's Data array, and shows a non-string as empty.
 */
using System.Threading.Tasks;
using ArcGIS.Desktop.Framework.Contracts;

namespace Baseline.AddIn.Panels;
internal class ApplicationSettingsViewModel : Page
{
    protected override Task CommitAsync()
    {
        return Task.FromResult(0);
    }

    protected override Task InitializeAsync()
    {
        return Task.FromResult(true);
    }

    public string DataUIContent
    {
        get
        {
            return ((object[])Data)[0] as string ?? string.Empty;
        }
        set
        {
            SetProperty(ref ((object[])Data)[0], value, nameof(DataUIContent));
        }
    }
}
