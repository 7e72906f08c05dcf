/*
 * Shows the about box modally, then returns null once it is closed.
 */
namespace Baseline
{

    public class FunctionInfoUI
    {
        public object Execute()
        {
            BaselineAboutBox form = new BaselineAboutBox();
            form.ShowDialog();
            return null;
        }
    }
}
