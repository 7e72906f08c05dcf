/*
 * Batch-mode base for functions. Each BatchValidate overload logs a start line with the function's
 * name, calls the matching Validate override and logs OK or Error from the ValidationResult flag.
 * It then returns that flag. A BaselineException thrown during validation is logged as a
 * validation error and returned as false instead of propagating. Other exception types still
 * propagate.
 */
namespace Baseline
{
    public class BatchFunction : BaselineFunction
    {
        /// <summary>
        /// Stays false unless a Validate override assigns it, so a subclass that never sets it
        /// reports a validation error on every run.
        /// </summary>
        protected bool ValidationResult;

        protected BaselineLogger Log { get { return Baseline.Log; } }

        /// <summary>
        /// The constructors without a step count pass -1 as ProgressSteps.
        /// </summary>
        public BatchFunction(string name) : base(name, -1)
        {
        }

        public BatchFunction(ModelType modelType) : base(modelType, -1)
        {
        }

        public BatchFunction(string name, int progressSteps) : base(name, progressSteps)
        {
        }

        public BatchFunction(ModelType modelType, int progressSteps) : base(modelType, progressSteps)
        {
        }

        public bool BatchValidate()
        {
            Baseline.Log.Info(EnumLogType.Validation, "Validation started for " + Name);
            try
            {
                Validate();
                Baseline.Log.Info(EnumLogType.Validation, ValidationResult ? "Validation OK" : "Validation Error");
                return ValidationResult;
            }
            catch (BaselineException ex)
            {
                Baseline.Log.Error(EnumLogType.Validation, ex.Message);
                return false;
            }
        }

        public bool BatchValidate(bool creatingFunctionActivated)
        {
            Baseline.Log.Info(EnumLogType.Validation, "Validation started for " + Name);
            try
            {
                Validate(creatingFunctionActivated);
                Baseline.Log.Info(EnumLogType.Validation, ValidationResult ? "Validation OK" : "Validation Error");
                return ValidationResult;
            }
            catch (BaselineException ex)
            {
                Baseline.Log.Error(EnumLogType.Validation, ex.Message);
                return false;
            }
        }

        public virtual void Validate()
        {
        }

        public virtual void Validate(bool creatingFunctionActivated)
        {
        }

        /// <summary>
        /// The four-flag overload is not reached through BatchValidate; only the parameterless and
        /// single-flag overloads are called there.
        /// </summary>
        public virtual void Validate(bool functionConvertRgfActivated, bool functionAddWeirsActivated, bool functionCreateRoughnessElementsActivated, bool functionComputeElevationModelActivated)
        {
        }
    }
}
