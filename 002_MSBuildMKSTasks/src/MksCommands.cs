/*
 * Drives the si.exe command-line client for the build tasks. Each public procedure builds a fresh
 * process with GetSiCommand, sets its arguments from the instance's properties, and runs it
 * through RunProc. RunProc turns a timeout or a nonzero exit into an exception and returns
 * standard output, which an optional handler parses from the --xmlapi XML into log text.
 * Properties are read at call time, so callers set the ones a procedure needs before calling it.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using MSBuild.MKS.Tasks.Exceptions;

namespace MSBuild.MKS.Tasks
{
    public class MksCommands
    {
        #region Construction

        public MksCommands()
        {
        }

        /// <summary>
        /// Sets only the logger, build label and task ID. Connection and change package values
        /// still have to be assigned through the properties.
        /// </summary>
        public MksCommands(string taskID, string buildLabel, TaskLoggingHelper logger)
        {
            Log = logger;

            BuildLabel = buildLabel;
            TaskID = taskID;
        }

        #endregion

        #region Public Properties

        public string BuildLabel { get; set; }

        public string ChangePackageDescription { get; set; }

        public string ChangePackageID { get; set; }

        public string ChangePackageSummary { get; set; }

        public string CheckinComments { get; set; }

        public string HostName { get; set; }

        public string HostPort { get; set; }

        /// <summary>
        /// Every public procedure writes to this after its command has run. It must be set first,
        /// or the call throws after the client has already acted.
        /// </summary>
        public TaskLoggingHelper Log { get; set; }

        public string Password { get; set; }

        public string TaskID { get; set; }

        public string User { get; set; }

        #endregion

        #region Public Procedures

        /// <summary>
        /// Adds one file under ChangePackageID with CheckinComments as its description. The path
        /// and both text values are escaped and quoted, and ParseAddResult turns the reply into one
        /// line per added item.
        /// </summary>
        public void Add(string file)
        {
            var proc = GetSiCommand();
            proc.StartInfo.Arguments = string.Format("add --retainWorkingFile --saveTimestamp --changePackageId=\"{0}\" --description=\"{1}\" --xmlapi \"{2}\"", EscapeQuoted(ChangePackageID), EscapeQuoted(CheckinComments), EscapeQuoted(file));

            var result = RunProc(proc, ParseAddResult);
            Log.LogMessage(MessageImportance.Normal, result);
        }

        /// <summary>
        /// Checks in one file under ChangePackageID. The flags ask the client not to defer or
        /// branch, to check the file in even when unchanged, and to leave the change package open.
        /// </summary>
        public void Checkin(string file)
        {
            var proc = GetSiCommand();
            proc.StartInfo.Arguments = string.Format("ci --nodefer --nobranch --changePackageId=\"{0}\" --checkinUnchanged --nocloseCP --description=\"{1}\" --xmlapi \"{2}\"", EscapeQuoted(ChangePackageID), EscapeQuoted(CheckinComments), EscapeQuoted(file));

            var result = RunProc(proc, ParseCheckinResult);
            Log.LogMessage(MessageImportance.Normal, result);
        }

        /// <summary>
        /// Checks out one file under ChangePackageID without merging or overwriting changed working
        /// files, then logs the per-item messages from ParseCheckoutResult.
        /// </summary>
        public void Checkout(string file)
        {
            var proc = GetSiCommand();
            proc.StartInfo.Arguments = string.Format("co --changePackageId=\"{0}\" --nomerge --nooverwritechanged --xmlapi \"{1}\"", EscapeQuoted(ChangePackageID), EscapeQuoted(file));

            var result = RunProc(proc, ParseCheckoutResult);
            Log.LogMessage(MessageImportance.Normal, result);
        }

        /// <summary>
        /// Closes ChangePackageID and releases its locks without prompting. The ID is the command's
        /// bare argument after --xmlapi.
        /// </summary>
        public void CloseChangePackage()
        {
            var proc = GetSiCommand();
            proc.StartInfo.Arguments = string.Format("closecp --noconfirm --releaselocks --xmlapi {0}", ChangePackageID);

            var result = RunProc(proc, ParseCloseChangePackageResult);
            Log.LogMessage(MessageImportance.Normal, result);
        }

        /// <summary>
        /// Connects in batch mode with the host, port, user and password properties, none of them
        /// quoted. The raw output is logged because no handler is given.
        /// </summary>
        public void Connect()
        {
            var proc = GetSiCommand();
            proc.StartInfo.Arguments = string.Format("connect --batch --hostname={0} --port={1} --user={2} --password={3}", HostName, HostPort, User, Password);

            var result = RunProc(proc);
            Log.LogMessage(MessageImportance.Normal, result);
        }

        /// <summary>
        /// Runs the batch disconnect and logs its raw output; no properties are read.
        /// </summary>
        public void Disconnect()
        {
            var proc = GetSiCommand();
            proc.StartInfo.Arguments = "disconnect --batch";

            var result = RunProc(proc);
            Log.LogMessage(MessageImportance.Normal, result);
        }

        /// <summary>
        /// Shuts the client down in batch mode with --abort and logs its raw output.
        /// </summary>
        public void Exit()
        {
            var proc = GetSiCommand();
            proc.StartInfo.Arguments = "exit --batch --shutdown --abort";

            var result = RunProc(proc);
            Log.LogMessage(MessageImportance.Normal, result);
        }

        /// <summary>
        /// Creates a change package for TaskID, passed unquoted as --issueId. The ID parsed by
        /// GetChangePackageId replaces any earlier ChangePackageID; a failed parse throws before
        /// the property changes.
        /// </summary>
        public void CreateChangePackage()
        {
            var proc = GetSiCommand();
            proc.StartInfo.Arguments = string.Format("createcp --description=\"{0}\" --issueId={1} --summary=\"{2}\" --xmlapi", EscapeQuoted(ChangePackageDescription), TaskID, EscapeQuoted(ChangePackageSummary));

            ChangePackageID = RunProc(proc, GetChangePackageId);
            Log.LogMessage(MessageImportance.Normal, string.Format("Create Change Package: {0}", ChangePackageID));
        }

        /// <summary>
        /// The timeout is in milliseconds. Passing an int selects the RunProc overload that takes a
        /// timeout, so the output is logged unparsed.
        /// </summary>
        public void Resync(int timeout)
        {
            var proc = GetSiCommand();
            proc.StartInfo.Arguments = "resync -R --overwriteChanged --restoreTimestamp --forceConfirm=yes --includeDropped";

            var result = RunProc(proc, timeout);
            Log.LogMessage(MessageImportance.Normal, result);
        }
        #endregion

        #region Parsing Procedures

        /// <summary>
        /// Reads the new package ID from the id attribute of the Item under the Field named
        /// resultant, anywhere in the reply. Its own exception messages do not reach callers,
        /// because RunProc replaces any handler exception with a generic one.
        /// </summary>
        private static string GetChangePackageId(string xmlResult)
        {
            if (xmlResult == null)
            {
                throw new ArgumentNullException("xmlResult");
            }
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlResult);

            var xmlNode = xmlDoc.SelectSingleNode("//Field[@name='resultant']/Item/@id");

            if (xmlNode != null)
            {
                return xmlNode.Value;
            }

            throw new MksCommandResponseParseException("The response names no resultant change package.");
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Builds, without starting it, a process for si.exe with no window and no shell.
        /// UseShellExecute must be false for standard output to be redirected, and only standard
        /// output is captured.
        /// </summary>
        private static Process GetSiCommand()
        {
            return new Process
                            {
                                StartInfo = new ProcessStartInfo
                                                {
                                                    UseShellExecute = false,
                                                    CreateNoWindow = true,
                                                    FileName = "si.exe",
                                                    RedirectStandardOutput = true
                                                }
                            };
        }

        /// <summary>
        /// Escapes a value for use inside double quotes on a Windows command line. Backslashes
        /// before a quote are doubled and the quote becomes \", so a"b becomes a\"b. Trailing
        /// backslashes are doubled because a closing quote follows, so C:\dir\ becomes C:\dir\\ and
        /// still reads back as C:\dir\.
        /// </summary>
        private static string EscapeQuoted(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

        /// <summary>
        /// Masks passwords for messages: each --password= and the non-space run after it becomes
        /// --password=****. For example, --user=u --password=p1 turns into --user=u
        /// --password=****; null passes through.
        /// </summary>
        private static string HidePassword(string arguments)
        {
            if (arguments == null)
            {
                return null;
            }
            return Regex.Replace(arguments, @"--password=\S*", "--password=****");
        }

        /// <summary>
        /// Builds one log line per WorkItem that has both an id attribute and a resultant Item with
        /// a context attribute. Work items missing either are skipped, and a reply with none yields
        /// an empty string.
        /// </summary>
        private static string ParseAddResult(string xml)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            var workItems = xmlDoc.SelectNodes("//WorkItem");
            var sb = new StringBuilder();
            if (workItems != null)
            {
                foreach (XmlNode workItem in workItems)
                {
                    var targetNode = workItem.SelectSingleNode("Result/Field[@name='resultant']/Item/@context");
                    if (targetNode != null)
                    {
                        var target = targetNode.Value;
                        var sourceNode = workItem.SelectSingleNode("@id");
                        if (sourceNode != null)
                        {
                            var source = sourceNode.Value;
                            sb.AppendLine(string.Format("Add Item: {0} added to {1}", source, target));
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds one line per WorkItem, pairing its id with the text of Result/Message. Items
        /// lacking either are skipped, so a reply with no messages logs an empty string.
        /// </summary>
        private static string ParseCheckinResult(string xml)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            var workItems = xmlDoc.SelectNodes("//WorkItem");
            var sb = new StringBuilder();
            if (workItems != null)
            {
                foreach (XmlNode workItem in workItems)
                {
                    var resultNode = workItem.SelectSingleNode("Result/Message/text()");
                    if (resultNode != null)
                    {
                        var result = resultNode.Value;
                        var fileNode = workItem.SelectSingleNode("@id");
                        if (fileNode != null)
                        {
                            var file = fileNode.Value;
                            sb.AppendLine(string.Format("Check In: {0}. MKS Response: {1}", file, result));
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Formats checkout replies the same way as ParseCheckinResult; only the line prefix
        /// differs.
        /// </summary>
        private static string ParseCheckoutResult(string xml)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            var workItems = xmlDoc.SelectNodes("//WorkItem");
            var sb = new StringBuilder();
            if (workItems != null)
            {
                foreach (XmlNode workItem in workItems)
                {
                    var resultNode = workItem.SelectSingleNode("Result/Message/text()");
                    if (resultNode != null)
                    {
                        var result = resultNode.Value;
                        var fileNode = workItem.SelectSingleNode("@id");
                        if (fileNode != null)
                        {
                            var file = fileNode.Value;
                            sb.AppendLine(string.Format("Check Out: {0}. MKS Response: {1}", file, result));
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same extraction as ParseCheckinResult, with a close-package prefix on each
        /// line.
        /// </summary>
        private static string ParseCloseChangePackageResult(string xml)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            var workItems = xmlDoc.SelectNodes("//WorkItem");
            var sb = new StringBuilder();
            if (workItems != null)
            {
                foreach (XmlNode workItem in workItems)
                {
                    var resultNode = workItem.SelectSingleNode("Result/Message/text()");
                    if (resultNode != null)
                    {
                        var result = resultNode.Value;
                        var itemNode = workItem.SelectSingleNode("@id");
                        if (itemNode != null)
                        {
                            var item = itemNode.Value;
                            sb.AppendLine(string.Format("Close Change Package: {0}. MKS Response: {1}", item, result));
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The default timeout is 10000 ms. A command that exits with a code other than 0 fails
        /// with MksCommandException.
        /// </summary>
        private static string RunProc(Process proc, int timeout = 10000)
        {
            proc.Start();
            // Standard output is drained on a separate task while waiting. Reading only after exit
            // could block forever once the child fills the pipe buffer and stalls.
            var outputReader = System.Threading.Tasks.Task.Factory.StartNew(() => proc.StandardOutput.ReadToEnd());
            var exited = proc.WaitForExit(timeout);
            if (!exited)
            {
                // The process is killed before throwing, so a hung client does not outlive the
                // build step.
                proc.Kill();
                throw new TaskTimeoutException(string.Format("Task Timed Out. Task Info: {0} {1}", proc.StartInfo.FileName, HidePassword(proc.StartInfo.Arguments)));
            }
            if (proc.ExitCode != 0)
            {
                throw new MksCommandException(string.Format("Task Failed with exit code {0}. Task Info: {1} {2}", proc.ExitCode, proc.StartInfo.FileName, HidePassword(proc.StartInfo.Arguments)));
            }
            // Result waits for the reader task to finish, so the whole output is returned.
            return outputReader.Result;
        }

        /// <summary>
        /// Runs with the default timeout and hands the output to the handler. Timeout and exit-code
        /// exceptions pass through unwrapped, because they occur outside the try. Any handler
        /// exception, including an XML load error, becomes MksCommandResponseParseException naming
        /// the masked command.
        /// </summary>
        private static string RunProc(Process proc, Func<string, string> resultHandler)
        {
            var result = RunProc(proc);
            try
            {
                return resultHandler(result);
            }
            catch (Exception)
            {
                throw new MksCommandResponseParseException(string.Format("Task Result Parsing Exception. Task Info: {0} {1}", proc.StartInfo.FileName, HidePassword(proc.StartInfo.Arguments)));
            }
        }

        #endregion
    }
}
