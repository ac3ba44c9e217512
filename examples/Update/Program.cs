using System;
using UpdateUtil;

namespace UpdateExample
{
    /// <summary>
    /// The host's part of an update: check, download, apply and record the new version of the folder
    /// given as the argument, with the settings of the updateConfig.xml beside this program.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: UpdateExample.exe <folder to update>");
                return 2;
            }
            AppStartupInfo.AppBasePath = args[0];
            try
            {
                bool mustUpdate;
                if (!DownloadUpdateInfo.DownLoad(out mustUpdate))
                {
                    Console.WriteLine("Already current: version " + UpdateConfig.CurVersioin);
                    return 0;
                }
                UpdateFileList list = new UpdateFileList();
                Console.WriteLine("Updating " + UpdateConfig.CurVersioin + " to " + list.LatestVersion
                    + (mustUpdate ? " (required)" : "") + ": " + list.LatestVersionDesc);
                new DownloadFiles(list.UpdateFiles).DownLoad();
                Update update = new Update();
                update.UpdateFiles(list);
                UpdateConfig.CurVersioin = list.LatestVersion;
                foreach (UpdateFile file in update.UpdatedFiles)
                    Console.WriteLine("  updated " + file.Path + file.Name);
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine(UpdateLog.ErrorHandler("Update failed", e));
                return 1;
            }
        }
    }
}
