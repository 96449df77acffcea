/*
 * Shuts the client down by running a batch exit command with shutdown and abort options, then logs
 * the output. Like Disconnect, it needs nothing but the task's logger.
 */
using System;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    public class Exit : Task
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
                // A nonzero exit code or a timeout ends in the catch below.
                commands.Exit();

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
