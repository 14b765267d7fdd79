using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace UpdaterX
{
    static class Module1
    {
        private static string NitroPath;
        private static string tempPath;
        private static string SysRawPath;
        [STAThread()]
        public static void Main() // Entry Point, first function.
        {
            // NitroPath is the path to the nitro directory passed as an argument for this program invocation.
            string[] args = Environment.GetCommandLineArgs();
            NitroPath = args.Length > 1 ? args.ElementAt(1) : Path.GetDirectoryName(args.ElementAt(0));
            getManifestConfig();
        }

        public static void getManifestConfig() // Begins process after Main has been called. This function gathers the manifest list.
        {
             tempPath = Path.GetTempPath() + "/" + "NitroUpdater";   // need to access later to erase temp folder.
            SysRawPath = @"https://updates.example/dev/Nitro/SysRaw";  // use this link to download manifest and sys files.
            // first download the Manifest list. - - - - - -
            System.IO.Directory.CreateDirectory(tempPath); // this will create the folder since it wont exist on first try.
            File.Delete(tempPath + "/" + "mConfig.txt"); // left behind by a run that stopped on a failed download.
            My.MyProject.Computer.Network.DownloadFile(SysRawPath + "/" + "mConfig.txt", tempPath + "/" + "mConfig.txt");
            // then read the Mconfig.txt file list to determine which files need to be downloded and updated. - - - - - -
            StreamReader sr = new StreamReader(tempPath + "/" + "mConfig.txt"); // access temp directory.
            List<string> fList = new List<string>(); // Use a herder list function. - - - - - -
            fList.AddRange(sr.ReadToEnd().Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));// gets list names.
            sr.Close(); // close once list get all file name for downloading.
            // open mConfig.txt, analysis file list, get rid of blank spaces and assign each file to a string
            for (int i = 0; i <= fList.Count - 1; i += 1)
            {
                downloadFile(fList[i]);
            }
            fList.Clear(); // Dispose of list.
            cleanUp_End();
        }

        public static void downloadFile(string fName) // Called by getManifestConfig for each file in the manifest list.
        {
            string target = resolveTarget(fName);
            if (target == null)
            {
                return; // entry points outside the nitro directory, leave it alone.
            }
            string tempFile = tempPath + "/" + Path.GetFileName(target); // download into the temp folder first, a failed download leaves the old file.
            My.MyProject.Computer.Network.DownloadFile(SysRawPath + "/" + fName, tempFile);
            File.Delete(target); // delete file before moving the new copy in
            File.Move(tempFile, target);
        }

        private static string resolveTarget(string fName) // Full path of a manifest entry, or null if it lies outside the nitro directory.
        {
            if (Path.IsPathRooted(fName))
            {
                return null;
            }
            string basePath = Path.GetFullPath(NitroPath + "/");
            string target = Path.GetFullPath(NitroPath + "/" + fName);
            if (!target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || target.Length == basePath.Length)
            {
                return null;
            }
            return target;
        }

        public static void cleanUp_End() // Ends process. This will remove the systemTempfolder/NitroUpdater and the manifest inside.
        {
            // After all downloads are complete, we need to clean up any file and folders downloaded:
            File.Delete(tempPath + "/" + "mConfig.txt"); // delete file before closing program
            System.IO.Directory.Delete(tempPath); // Deletes the now empty folder.
        }
    }
}
