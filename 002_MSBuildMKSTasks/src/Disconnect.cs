/*
 * Drops the client's server connection by running one batch-mode disconnect command and logging
 * its output. It needs no inputs, because the command carries no host or credentials.
 */
using System;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    public class Disconnect : Task
    {
        #region Task Procedures

        public override bool Execute()
        {
            try
            {
                var commands = new MksCommands
                                        {
                                            Log = Log
                                        };
                // A nonzero exit code or a timeout fails the task.
                commands.Disconnect();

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
