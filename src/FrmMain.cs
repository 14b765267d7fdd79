/*
 * Updates another program from a remote folder. On load it reads two command-line arguments: the
 * program's file name and a folder name. It then kills the program's running processes and shows a
 * confirmation panel. Clicking Ok lists the remote Sources folder over FTP and starts one
 * asynchronous HTTP download per listed name into a tmp subfolder of the current directory. The
 * counter TelechargementsEnCours rises before each download starts and falls as each one
 * completes; the completion that brings it to zero moves the tmp files over the local ones,
 * restarts the program and exits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading.Tasks;

namespace UpdaterX
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Set from the first command-line argument in FrmMain_Load; it is used both to find the
        /// processes to kill and as the file started once the update is done.
        /// </summary>
        public static string ProgrammeAppelant = "";
        /// <summary>
        /// Set from the second argument; it is inserted between the host and "/Sources/" in every
        /// download address.
        /// </summary>
        public static string RepertoireFtp = "";
        // Chemins de fichiers
        public static string ExecutablePath = Application.ExecutablePath;
        // Téléchargements lancés et pas encore terminés
        private int TelechargementsEnCours = 0;

        public FrmMain()
        {
            InitializeComponent();
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            // GetCommandLineArgs puts the executable path at index 0, so GetUpperBound(0) equals
            // the number of user arguments, e.g. "UpdaterX App.exe Client" gives length 3 and
            // upper bound 2, the only accepted case.
            string[] argv = Environment.GetCommandLineArgs();
            string NomProgramme;
            switch (argv.GetUpperBound(0))
            {
                case 0:
                    MessageBox.Show("Arguments de ligne de commande manquants....", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Application.Exit does not stop this handler, so the return is needed to skip
                    // the setup below.
                    Application.Exit();
                    return;
                case 2:
                    // UpdaterX 1er param Programme
                    ProgrammeAppelant = argv[1];
                    RepertoireFtp = argv[2];
                    break;
                default:
                    MessageBox.Show("Nombre d'arguments de ligne de commande trop élevé....", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Application.Exit();
                    return;
            }

            // Drops the last four characters, e.g. "App.exe" becomes "App", because
            // GetProcessesByName expects a name without extension; a name shorter than four
            // characters makes Substring throw.
            NomProgramme = ProgrammeAppelant.Substring(0, ProgrammeAppelant.Length - 4);
            // Every running instance is killed, so its files can be overwritten later without
            // being in use.
            foreach (Process ipProcess in Process.GetProcessesByName(NomProgramme))
            {
                ipProcess.Kill();
            }
            // Confirmation layout with a larger window, hidden progress widgets and an enlarged
            // centred message; BtnOk_Click switches to the compact download layout.
            this.Size = new Size(895, 180);
            this.LblDownloading.Visible = false;
            this.PBar.Visible = false;
            this.PbTdgroup.Visible = false;
            this.LblMessage.Location = new Point(180, 24);
            this.LblMessage.Size = new Size(544, 100);
            this.BtnOk.Location = new Point(this.Width - 250, 127);
            this.BtnOk.Visible = true;
            this.BackColor = Color.LightGray;
            PBar.Minimum = 0;
            PBar.Maximum = 100;
            PBar.Value = 0;
            this.LblMessage.Text = "Une mise a jour est présente pour votre application. Votre poste va être mis a jour.";
            this.Refresh();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            this.Size = new Size(895, 125);
            this.LblDownloading.Visible = true;
            this.PBar.Visible = true;
            this.PbTdgroup.Visible = true;
            this.LblMessage.Location = new Point(146, 1);
            this.LblMessage.Size = new Size(748, 21);
            this.BtnOk.Visible = false;
            this.BackColor = Color.Black;
            this.LblMessage.ForeColor = Color.White;
            this.Refresh();

            // Moves the window to the top-left corner of the screen before the downloads begin.
            this.Location = new Point(1, 1);
            // Blocks until CopyFilesToMachine returns, but that method only starts the downloads,
            // so the replacement and restart happen later in wc_DownloadFileCompleted.
            CopyFilesToMachine().GetAwaiter().GetResult();
        }

        private async Task<int> CopyFilesToMachine()
        {
            List<string> ListeFilesFtp = ListeFileFtp();
            // An empty listing starts no download, so no file is replaced and the window stays
            // open.
            if (ListeFilesFtp.Count == 0)
            {
                return 0;
            }

            PBar.Value = 20;
            foreach (string utilFile in ListeFilesFtp)
            {
                this.LblMessage.Text = utilFile;
                this.LblMessage.Refresh();
                // The returned bool is ignored; a rejected name is simply not downloaded.
                DownloadFiles(utilFile);
            }

            return 0;
        }

        private bool DownloadFiles(string FileNameToDownload)
        {
            // Get the object used to communicate with the server.
            string address = "https://updates.example/" + RepertoireFtp + "/Sources/";
            WebClient client = new WebClient();
            // Specify a progress notification handler.
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
            client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wc_DownloadFileCompleted);
            try
            {
                // CreateDirectory does nothing if tmp already exists.
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\tmp");
                string tmpDirectory = Path.GetFullPath(Environment.CurrentDirectory + "\\tmp");
                string destination = Path.GetFullPath(Path.Combine(tmpDirectory, FileNameToDownload));
                // Resolving the combined path and comparing its parent with tmp keeps only names
                // that land directly in tmp, e.g. "a.dll" passes while "..\a.dll" or "sub\a.dll"
                // returns false.
                if (!string.Equals(Path.GetDirectoryName(destination), tmpDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                Uri fileUri = new Uri(address + FileNameToDownload);
                // A listing entry named "Help" gets no download but still returns true.
                if (FileNameToDownload != "Help")
                {
                    // Counted before the download starts; wc_DownloadFileCompleted lowers it and
                    // acts only when it reaches zero.
                    TelechargementsEnCours = TelechargementsEnCours + 1;
                    client.DownloadFileAsync(fileUri, destination);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions caught here come from the setup above or from starting the download;
                // transfer errors arrive later in wc_DownloadFileCompleted.
                MessageBox.Show(ex.ToString() + " ,FileNameToDownload : " + FileNameToDownload);
                return false;
            }
        }

        /// <summary>
        /// Runs once, after the last successful download.
        /// </summary>
        private void DeletePreviousFilesAndTmpDirectory()
        {
            DirectoryInfo diDossier = new DirectoryInfo(Environment.CurrentDirectory);
            // Keeps .pdf files and any file whose name contains "MAJ.bat" or "UpdaterX";
            // subfolders, including tmp, are not touched here.
            foreach (var fi in diDossier.GetFiles())
            {
                // Effacer tous les fichiers sauf les pdf et le dossier tmp que l'on utilise;
                if (Path.GetExtension(fi.Name) != ".pdf")
                {
                    if (!fi.Name.Contains("MAJ.bat") && !fi.Name.Contains("UpdaterX"))
                        fi.Delete();
                }
            }

            DirectoryInfo di = new DirectoryInfo(Environment.CurrentDirectory + "\\tmp");
            foreach (var fi in di.GetFiles())
            {
                // CopyTo with overwrite true replaces any same-named file. Deleting each tmp copy
                // empties the folder for Directory.Delete, which throws on a non-empty folder when
                // called without the recursive flag.
                fi.CopyTo(Environment.CurrentDirectory + "\\" + fi.Name, true);
                fi.Delete();
            }
            Directory.Delete(Environment.CurrentDirectory + "\\tmp");
        }

        /// <summary>
        /// Returns the names from an FTP directory listing, one trimmed entry per response line.
        /// </summary>
        private List<string> ListeFileFtp()
        {
            // FTP Site
            List<string> result = new List<string>();

            // The first attempt uses port 22 and the default passive mode.
            string ftpServer = "ftp://ftp.example:22/Sources";
            try
            {
                FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(ftpServer);
                // Account login credentials
                reqFTP.Credentials = new NetworkCredential("FTP_USER_PLACEHOLDER", "FTP_PASSWORD_PLACEHOLDER");
                // Choice of commands
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;
                StreamReader responseReader = new StreamReader(reqFTP.GetResponse().GetResponseStream());
                string line = responseReader.ReadLine();
                while (line != null)
                {
                    result.Add(line.Trim());
                    line = responseReader.ReadLine();
                }
                responseReader.Close();

                return result;
            }
            catch (Exception)
            {
                // Any exception from the first attempt triggers a second one without the port and
                // in active mode.
                ftpServer = "ftp://ftp.example/Sources";
                try
                {
                    FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(ftpServer);
                    // Account login credentials
                    reqFTP.Credentials = new NetworkCredential("FTP_USER_PLACEHOLDER", "FTP_PASSWORD_PLACEHOLDER");
                    // По умолчанию всегда задано значение true!!!
                    reqFTP.UsePassive = false;

                    // Choice of commands
                    reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;
                    StreamReader responseReader = new StreamReader(reqFTP.GetResponse().GetResponseStream());
                    string line = responseReader.ReadLine();
                    while (line != null)
                    {
                        result.Add(line.Trim());
                        line = responseReader.ReadLine();
                    }
                    responseReader.Close();
                    return result;
                }
                catch (Exception ex2)
                {
                    MessageBox.Show("Acces au serveur impossible:  \n\r" + ftpServer + "\n\r" + ex2.ToString());
                    // Environment.Exit ends the process here, so a listing failure never returns
                    // to the caller.
                    Environment.Exit(0);
                }
            }
            return result;
        }

        /// <summary>
        /// Receives progress from every active download, so the bar follows whichever file reported
        /// last; reaching Maximum (100) sets it back to 0.
        /// </summary>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            PBar.Value = e.ProgressPercentage;
            if (PBar.Value == PBar.Maximum)
            {
                PBar.Value = 0;
            }
        }

        /// <summary>
        /// DownloadFiles creates a new WebClient per file, so each one is disposed in its own
        /// completion.
        /// </summary>
        private void wc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            // Only a success lowers the counter; with three downloads it goes 3, 2, 1, 0, and only
            // the completion that reaches 0 runs the replacement and restart.
            if (e.Error == null)
            {
                TelechargementsEnCours = TelechargementsEnCours - 1;
                if (TelechargementsEnCours > 0)
                {
                    return; // d'autres fichiers sont encore en cours de téléchargement
                }
                DeletePreviousFilesAndTmpDirectory();

                MessageBox.Show("Téléchargement terminé, lancement de l'application", "Téléchargement terminé");
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = ProgrammeAppelant,
                    UseShellExecute = true
                };

                // Restarts the updated program from the name passed as the first argument, then
                // closes the updater.
                Process.Start(startInfo);
                Application.Exit();
            }
            else
            {
                // This path does not move files out of tmp; it shows the error and exits.
                MessageBox.Show("Des erreurs sont survenus pendant la copie....\n\r" + e.Error.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }
    }
}
