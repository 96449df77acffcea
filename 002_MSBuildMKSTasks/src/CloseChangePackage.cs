/*
 * Closes one change package, named by ChangePackageID, in a single client run. Any failure,
 * timeout or unreadable reply is logged as two errors and the task returns false.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    public class CloseChangePackage : Task
    {
        #region Task Inputs

        [Required]
        public string ChangePackageID { get; set; }

        #endregion

        #region Task Procedures

        public override bool Execute()
        {
            try
            {
                var commands = new MksCommands
                                        {
                                            Log = Log,
                                            ChangePackageID = ChangePackageID
                                        };
                // The ID goes onto the command line as given, without the quoting that file paths
                // receive.
                commands.CloseChangePackage();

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
