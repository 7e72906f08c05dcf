using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Baseline
{
    /// <summary>
    /// Conversion of the active variant to SWAN model input, with the parameters of the SWAN dialog
    /// (FunctionConversionModelUI): [0] variant folder, [1] model name, [2] folder of the SWAN input
    /// file, [3] SWAN input file, [4] datasets to convert, [5] elevation model name, [6] elevation
    /// interpolation, [7] clip feature class or null. The datasets go through baswaq, as in the
    /// other grid conversions.
    /// </summary>
    public class FunctionConversionModel : BaselineFunction
    {
        /// <summary>Key of the weirs ("overlaten") in the dataset selection.</summary>
        public const string Overlaten = "overlaten";

        private readonly string _variant;
        private readonly string _modelName;
        private readonly string _swanFolder;
        private readonly string _swanFile;
        private readonly Dictionary<string, bool> _datasets;
        private readonly string _elevationModel;
        private readonly IFeatureClass _clipFeatureClass;

        public FunctionConversionModel(ModelType modelType, object parameters)
            : base(modelType, 4)
        {
            var list = (List<object>)parameters;
            _variant = (string)list[0];
            _modelName = (string)list[1];
            _swanFolder = (string)list[2];
            _swanFile = (string)list[3];
            _datasets = (Dictionary<string, bool>)list[4];
            _elevationModel = (string)list[5];
            _clipFeatureClass = (IFeatureClass)list[7];
        }

        public void Validate()
        {
            VariantDataHelper.CheckActiveVariant(_variant);
            if (!File.Exists(_swanFile) || !new SwanData(_swanFile).IsValid())
                throw new BaselineException("The SWAN input file " + _swanFile + " is not valid.");
        }

        public override void Execute()
        {
            ReportProgress();
            var swanData = new SwanData(_swanFile);
            string workingPath = string.IsNullOrEmpty(_modelName) ? _swanFolder : Path.Combine(_swanFolder, _modelName);
            Directory.CreateDirectory(workingPath);

            // As in the RGF conversion, only the first geometry of the clipping feature class is used.
            IGeometry clippingGeometry = null;
            if (_clipFeatureClass != null)
                clippingGeometry = FeatureClassHelper.ReadFirstGeoemtryFromFeatureClass(_clipFeatureClass);

            var baswaq = new Baswaq(Baseline, _variant, _swanFolder, workingPath, workingPath, swanData.GridFilenameRgf, _swanFile);
            baswaq.GenerateInputFeatureClasses(VariantDataHelper.IsSeaVariant(_variant), clippingGeometry);
            ReportProgress();
            baswaq.CreateModelInputFile(_modelName, _elevationModel);
            ReportProgress();
            string error = baswaq.Execute();
            if (!string.IsNullOrEmpty(error))
                throw new BaselineException(error);
            ReportProgress();
        }

        private void ReportProgress()
        {
            Progress++;
            if (ProgressUpdate != null)
                ProgressUpdate(Progress);
        }
    }
}
