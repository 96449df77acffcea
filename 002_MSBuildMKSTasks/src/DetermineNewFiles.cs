/*
 * Filters Files down to the items whose ItemSpec appears nowhere in OriginalFiles and returns them
 * as NewFiles, without running any client command. For example, Files a, b, c against
 * OriginalFiles b gives NewFiles a, c.
 */
using System;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace MSBuild.MKS.Tasks
{
    public class DetermineNewFiles : Task
    {
        #region Task Inputs

        [Required]
        public ITaskItem[] Files { get; set; }

        [Output]
        public ITaskItem[] NewFiles { get; set; }

        [Required]
        public ITaskItem[] OriginalFiles { get; set; }

        #endregion

        #region Task Procedures

        public override bool Execute()
        {
            try
            {
                FindNewFiles();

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

        #region Procedures

        /// <summary>
        /// Order and duplicates in Files are kept. NewFiles becomes an empty array, not null, when
        /// every file is already in the original set.
        /// </summary>
        private void FindNewFiles()
        {
            var newFiles = Files.Where(x => !IsInOriginalSet(x.ItemSpec));

            if (newFiles.Count() > 0)
            {
                NewFiles = newFiles.ToArray();
            }
            else
            {
                NewFiles = new ITaskItem[0];
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// The match is an exact, case-sensitive string comparison of item specs, scanning all of
        /// OriginalFiles for each file.
        /// </summary>
        private bool IsInOriginalSet(string itemSpec)
        {
            return OriginalFiles.Where(x => x.ItemSpec == itemSpec).Count() > 0;
        }

        #endregion
    }
}
