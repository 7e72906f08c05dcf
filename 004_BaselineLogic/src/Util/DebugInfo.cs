/*
 * Times and measures memory for one named operation, writing to the log4net logger it is given.
 * The constructor records the start time and the process's private memory in MB, then logs the
 * start. LogMemory, GetDuration and GetMemory report against those start values at any time, and
 * Stop logs end time, duration and memory change.
 */
using log4net;

namespace Baseline.Logic.Util;
public class DebugInfo
{
	private ILog Log { get; set; }
	private string FunctionName { get; }
	private DateTime StartTime { get; }
	private double StartMemory { get; }
	public DebugInfo(ILog log, string functionName)
	{
		this.Log = log;
		FunctionName = functionName;
		StartTime = DateTime.Now;
		StartMemory = SystemLogic.GetMemoryProcessMb();
		Log.Info($"Started {functionName} at {StartTime.ToLongTimeString()}");
		Log.Debug($"Current memory: {StartMemory}MB");
	}
	public void LogMemory() => Log.Debug($"Current memory: {SystemLogic.GetMemoryProcessMb()}MB; Start memory: {StartMemory}");
	/// <summary>
	/// The elapsed TimeSpan's default text, so 1.5 seconds reads "00:00:01.5000000".
	/// </summary>
	public string GetDuration() => (DateTime.Now - StartTime).ToString();
	public string GetMemory() => $"Current: {SystemLogic.GetMemoryProcessMb()}MB, Start: {StartMemory}MB";
	public void Stop()
	{
		var endMemory = SystemLogic.GetMemoryProcessMb();
		var endTime = DateTime.Now;
		Log.Info($"Finished {FunctionName}; Start time: {StartTime}'; End time: {endTime}; Duration: {(endTime - StartTime)}");
		// The difference can be negative if private memory shrank, e.g. a start of 200.5 and an
		// end of 180.0 logs -20.5MB.
		Log.Debug($"Total memory used: {endMemory - StartMemory}MB; Current memory: {endMemory}MB");
	}
}
