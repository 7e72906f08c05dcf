/*
 * Decides whether a protocol check or content check succeeded. It reads the last line of that
 * check's log file in the variant's log folder and looks for a fixed success phrase. The
 * constructor picks the log file and the phrase from the check type.
 */
using Baseline.Localization;
using System.IO;

namespace Baseline
{
    public class CheckScript
    {
        private const string ProtocolCheckSuccessfullSearchFrase = "ProtocolCheck succeeded";
        private const string ContentCheckSuccessfullSearchFrase = "ContentCheck succeeded";

        private readonly string _logFileFullName;
        private readonly string _successfullSearchFrase;

        #region Constructor
        public CheckScript(CheckScriptType checkScriptType, VariantType variantTypeVariantOrMeasure, string variantPath)
        {
            switch (checkScriptType)
            {
                case CheckScriptType.ProtocolCheck:
                    _logFileFullName = Path.Combine(VariantDataHelper.LogPath(variantPath), DataProtocol.Files.ProtocolCheckLogFile);
                    _successfullSearchFrase = ProtocolCheckSuccessfullSearchFrase;
                    break;
                case CheckScriptType.ContentCheck:
                    _logFileFullName = Path.Combine(VariantDataHelper.LogPath(variantPath), DataProtocol.Files.ContentCheckLogFile);
                    _successfullSearchFrase = ContentCheckSuccessfullSearchFrase;
                    break;
            }
        }
        #endregion Constructor

        #region Methods
        public bool IsExecutionSuccessfull()
        {
            // Both sides are lowered with the invariant culture, so a last line such as
            // 'PROTOCOLCHECK SUCCEEDED at end' still counts; the phrase may sit anywhere within
            // that line.
            return IOHelper.LastLine(_logFileFullName).ToLowerInvariant().Contains(_successfullSearchFrase.ToLowerInvariant());
        }
        #endregion Methods
    }
}
