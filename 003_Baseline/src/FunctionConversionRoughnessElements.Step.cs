namespace Baseline
{
    public partial class FunctionConversionRoughnessElements
    {
        /// <summary>The two steps of the SOBEK roughness conversion, as the two commands pass them to the dialog.</summary>
        public enum Step
        {
            Step1 = 1,
            Step2 = 2
        }
    }
}
