/*
 * Base class for runnable functions. Each instance takes the shared BaselineSystem singleton and
 * its Settings when it is constructed, and keeps a display name and a step count. Callers get
 * progress, maximum-count and message updates through optional delegate properties. Subclasses
 * override one of the two Execute overloads, both empty here, and advance Progress themselves.
 * ResetProgress sets Progress back to zero so the same instance can run again.
 */
using Baseline.Localization;

namespace Baseline
{
    public partial class BaselineFunction
    {
        public delegate void MessageHandler(string message);

        public delegate void ProgressHandler(int count);

        public delegate void MaxCountHandler(int count);

        /// <summary>
        /// Both callbacks may be left null; the subclasses shown invoke them with ?.Invoke.
        /// </summary>
        public ProgressHandler ProgressUpdate { get; set; }
        public MaxCountHandler MaxCountUpdate { get; set; }

        public MessageHandler MessageUpdate { get; set; }
        public MessageHandler Message2Update { get; set; }

        /// <summary>
        /// Count of steps done so far. Subclasses post-increment it when reporting, so a fresh
        /// instance's first report sends 0.
        /// </summary>
        internal int Progress { get; set; }

        /// <summary>
        /// Constructors of batch-style functions pass -1 here.
        /// </summary>
        public int ProgressSteps { get; set; }

        public string Name { get; }

        protected BaselineSystem Baseline;
        protected Settings Settings;

        public BaselineFunction(string name, int progressSteps)
        {
            Baseline = BaselineSystem.GetInstance();
            Settings = Baseline.Settings;
            Name = name;
            ProgressSteps = progressSteps;
            Progress = 0;
        }

        public void ResetProgress()
        {
            Progress = 0;
        }

        /// <summary>
        /// The Swan, Waqua and Delft3D model types have a function name; every other model type throws.
        /// </summary>
        public BaselineFunction(ModelType modelType, int progressSteps)
        {
            Baseline = BaselineSystem.GetInstance();
            Settings = Baseline.Settings;
            switch (modelType)
            {
                case ModelType.Swan:
                    Name = "Conversion Swan";
                    break;
                case ModelType.Waqua:
                    Name = "Conversion Waqua";
                    break;
                case ModelType.Delft3D:
                    Name = "Conversion Delft3D";
                    break;
                default:
                    throw new BaselineException(Baseline_Core.ErrorCannotCreateFunction);
            }
            ProgressSteps = progressSteps;
            Progress = 0;
        }

        public virtual void Execute(object uiResult)
        {
        }

        public virtual void Execute()
        {
        }
    }
}
