/*
 * Shows the BaselineAboutBox modally, then returns null once it closes.
 */
using System.Windows.Forms;

namespace Baseline
{
    public class FunctionInfoUI
    {
        public object Execute()
        {
            BaselineAboutBox about = new BaselineAboutBox();
            about.ShowDialog();
            return null;
        }
    }
}
