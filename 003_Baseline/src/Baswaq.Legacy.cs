using System.IO;

namespace Baseline
{
    /// <summary>
    /// Bed-level run of baswaq for the elevation model: the template input file
    /// (Settings.BaswaqBodemhoogteInputFileFullName) couples lijnpunt_l.gen/lijnpunt_p.gen in the working folder into
    /// xyz_line.gentt3/xyz_pnt.gentt3. Like the model conversion, its log stays in the working folder.
    /// </summary>
    public partial class Baswaq
    {
        public Baswaq(BaselineSystem baselineSystem, string activeVariant, string workingPath)
        {
            _codeTable = null;
            _processType = ProcessType.ConversionWaqua;
            _baseline = baselineSystem;
            _settings = baselineSystem.Settings;
            _activeVariant = activeVariant;
            _sourcePath = workingPath;
            _workingPath = workingPath;
            _baswaqLogFileFullName = Path.Combine(workingPath, _settings.BaswaqLogFile);
        }

        public void CreateBodemhoogteInputFile()
        {
            _inputFileFullName = Path.Combine(_workingPath, Path.GetFileName(_settings.BaswaqBodemhoogteInputFileFullName));
            File.Copy(_settings.BaswaqBodemhoogteInputFileFullName, _inputFileFullName, true);
            _baseline.Log.Info(EnumLogType.ArcGis, @"Created baswaq input file " + _inputFileFullName + @" for the bed level lines and points");
        }
    }
}
