using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Baseline.Logic.Data;
using log4net;

namespace Baseline.Logic.Helpers;

/// <summary>
/// Runs external commands and collects their stdout and stderr line by line.
/// </summary>
public static class CommandHelper
{
    /// <summary>
    /// Starts a new process with given arguments and working directory.
    /// </summary>
    ///<param name="command">The path to the command that should be started.</param>
    ///<param name="arguments">Arguments the command should be started with.</param>
    ///<param name="workingDirectory">The directory in which the command should be executed.</param>
    ///<param name="log">Optional logging object to log command output to the application logs.</param>
    /// <returns>Returns a CommandOutput object containing the exitcode of the process, the std output of the process and the feedback of the process.</returns>
    public static async Task<CommandOutput> RunCommand(string command, string arguments = "", string workingDirectory = "", ILog? log = null)
    {
        // Setup up a new process
        var processStartInfo = new ProcessStartInfo
        {
            FileName = command,
            Arguments = arguments,

            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = workingDirectory
        };

        // Start process
        using var process = Process.Start(processStartInfo);
        // Process.Start can return null without throwing. Exit code -1 then marks that the process
        // never started.
        if (process == null)
        {
            log?.Error($"Failed to start command {command} with arguments {arguments}");
            return new CommandOutput(-1, new List<string>(), new List<string> { "Failed to start the process" });
        }
        
        // Retrieve process feedback
        var output = new List<string>();
        var errors = new List<string>();
        // Handlers run on pool threads, and each writes only to its own list. Both lists are
        // complete once WaitForExitAsync returns.
        process.OutputDataReceived += (_, args) =>
        {
            if (args.Data != null)
            {
                output.Add(args.Data);
                log?.Info(args.Data);
            }
        };
        process.ErrorDataReceived += (_, args) =>
        {
            if (args.Data != null)
            {
                errors.Add(args.Data);
                // Stderr is logged at Info, the same as stdout, so tool messages don't show up as
                // errors.
                log?.Info(args.Data);
            }
        };
        //Call asynchronous with help of these method call to prevent deadlocks.
        process.BeginOutputReadLine();
        // Reading both streams asynchronously keeps a full stderr buffer from blocking the child
        // while stdout is read.
        process.BeginErrorReadLine();

        // Wait for process to exit and return feedback
        await process.WaitForExitAsync();
        return new CommandOutput(process.ExitCode, output, errors);
    }
}
