/*
 * Checks out each listed file under a change package, one client run per file. Unlike Add and
 * Checkin it takes no comments, so CheckinComments stays unset on the MksCommands instance.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    public class Checkout : Task
    {
        #region Task Inputs

        [Required]
        public string ChangePackageID { get; set; }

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
                                       Log = Log
                                   };
                // A failure on any file stops the loop and fails the task, and earlier checkouts
                // remain in place.
                foreach (var file in Files)
                {
                    commands.Checkout(file.ItemSpec);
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
