/*
 * Opens the client's server connection from build inputs: host, port, user and password are copied
 * onto an MksCommands instance, which runs one batch-mode connect command and logs its output. No
 * other task here passes host or credentials, so this is the only place they are supplied.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    /// <summary>
    /// Connects the client in batch mode. The password goes on the command line, and only the
    /// timeout and failure messages mask it.
    /// </summary>
    public class Connect : Task
    {
        #region Task Inputs

        [Required]
        public string Hostname { get; set; }

        [Required]
        public string HostPort { get; set; }

        [Required]
        public string UserName { get; set; }

        [Required]
        public string Password { get; set; }

        #endregion

        #region Task Procedures

        public override bool Execute()
        {
            try
            {
                var commands = new MksCommands
                                        {
                                            HostName = Hostname,
                                            HostPort = HostPort,
                                            User = UserName,
                                            Password = Password,
                                            Log = Log
                                        };
                // The connect output is logged unparsed. A nonzero exit code, or a run longer than
                // RunProc's default wait, ends in the catch below and the task returns false.
                commands.Connect();

                return true;
            }
            catch (Exception exp)
            {
                Log.LogError("Exception during {0} procedure: {1}", GetType().Name, exp.GetType().Name);
                Log.LogError("Exception details: {0}", exp.Message);
                return false;
            }
        }

        #endregion
    }
}
