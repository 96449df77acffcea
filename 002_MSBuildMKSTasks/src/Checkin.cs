/*
 * Checks in each listed file against an existing change package, passing --nocloseCP so the
 * package stays open for CloseChangePackage. Each file is a separate client run through one
 * MksCommands instance that carries the package ID, the comments and the task's logger.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    public class Checkin : Task
    {
        #region Task Inputs

        [Required]
        public string ChangePackageID { get; set; }

        [Required]
        public string CheckinComments { get; set; }

        [Required]
        public ITaskItem[] Files { get; set; }

        #endregion

        #region Task Procedures

        public override bool Execute()
        {
            try
            {
                var commands = new MksCommands
                                            {
                                                ChangePackageID = ChangePackageID,
                                                CheckinComments = CheckinComments,
                                                Log = Log
                                            };
                // The first failing file ends the loop and fails the task. Files checked in before
                // it are not undone.
                foreach (var file in Files)
                {
                    commands.Checkin(file.ItemSpec);
                }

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
