/*
 * Adds each listed file to source control under an existing change package, using CheckinComments
 * as the description. Each file gets its own client run through one shared MksCommands instance,
 * which parses the reply and logs it.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    public class Add : Task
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

                // Files are added in order. An exception on one file stops the loop, so later
                // files are skipped, earlier ones stay added, and the task returns false.
                foreach (var file in Files)
                {
                    commands.Add(file.ItemSpec);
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
