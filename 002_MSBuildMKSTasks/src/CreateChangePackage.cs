/*
 * Creates a change package for a task, with the given summary and description as its text. The new
 * package's ID is read from the client's XML reply and returned through the ChangePackageID
 * output, which Add, Checkin, Checkout and CloseChangePackage take as input.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    public class CreateChangePackage : Task
    {
        #region Task Inputs

        [Required]
        public string ChangePackageDescription { get; set; }

        [Output]
        public string ChangePackageID { get; set; }

        [Required]
        public string ChangePackageSummary { get; set; }

        [Required]
        public string TaskID { get; set; }

        #endregion

        #region Task Procedures

        public override bool Execute()
        {
            try
            {
                var commands = new MksCommands
                                    {
                                        TaskID = TaskID,
                                        Log = Log,
                                        ChangePackageSummary = ChangePackageSummary,
                                        ChangePackageDescription = ChangePackageDescription,
                                    };
                commands.CreateChangePackage();

                // This is copied back only after CreateChangePackage returns. A failed create or
                // an unreadable reply therefore leaves the output untouched and the task returns
                // false.
                ChangePackageID = commands.ChangePackageID;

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
