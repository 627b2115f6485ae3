using System.IO;
using System.Security.AccessControl;

namespace Intel.SBA.Utils
{
    public static class FileSystemAccessControl
    {
        /// <summary>
        /// Removes the folder's own access rules, so that it takes only those inherited from its
        /// parent (the product's files there are read by other accounts).
        /// </summary>
        public static void ClearFolderAcls(string folder)
        {
            DirectorySecurity security = Directory.GetAccessControl(folder);
            security.SetAccessRuleProtection(false, false);
            foreach (FileSystemAccessRule rule in security.GetAccessRules(true, false, typeof(System.Security.Principal.SecurityIdentifier)))
            {
                security.RemoveAccessRuleSpecific(rule);
            }
            Directory.SetAccessControl(folder, security);
        }
    }
}
