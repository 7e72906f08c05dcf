namespace Baseline
{
    /// <summary>
    /// The older functions name the shared system and settings in lower case.
    /// </summary>
    public partial class BaselineFunction
    {
        protected BaselineSystem baseline => Baseline;
        protected Settings settings => Settings;
    }
}
