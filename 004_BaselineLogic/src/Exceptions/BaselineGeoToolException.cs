/*
 * Exceptions for a failed geoprocessing tool. The message is built from the tool name and a value
 * taken from the tool result, and the tool's own messages are shown to the user in an error
 * message box.
 */
using System;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Logic.Properties;

namespace Baseline.Logic.Exceptions;

public class BaselineGeoToolException : BaselineException
{
    public BaselineGeoToolException(IGPResult result, string tool) : base(string.Format(Messages.ErrorGeoproccesingOperation, tool, result.ErrorCode))
    {
        Geoprocessing.ShowMessageBox(result.Messages, "Error", GPMessageBoxStyle.Error);
    }

    public BaselineGeoToolException(IGPResult result, string tool, Exception innerException) : base(string.Format(Messages.ErrorGeoproccesingOperation, tool, result.ReturnValue))
    {
        Geoprocessing.ShowMessageBox(result.Messages, "Error", GPMessageBoxStyle.Error);
    }


}
