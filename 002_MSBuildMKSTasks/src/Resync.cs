/*
 * Resynchronizes the workspace recursively, overwriting local changes and including dropped
 * members, in one client run whose wait limit comes from the Timeout input.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    public class Resync : Task
    {
        #region Task Inputs

        [Required]
        public int Timeout { get; set; }

        #endregion

        #region Task Procedures

        public override bool Execute()
        {
            try
            {
                var commands = new MksCommands
                                        {
                                            Log = Log
                                        };
                // Timeout is in milliseconds and goes straight to Process.WaitForExit. When it
                // runs out, the process is killed and the task fails.
                commands.Resync(Timeout);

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
