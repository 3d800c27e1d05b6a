/*
 * Drives a single-window installer: the user enters a license key, and a background task validates
 * it through the API communicator, picks the newest build not above the version the license's
 * database expects, downloads and extracts it into a fresh folder under C:\cc4000, writes
 * Connection.dat, registers the license, adds desktop shortcuts, starts CC4000.exe and exits the
 * process. InstallPress captures the key and a Progress<int> on the UI thread, then runs DoWork on
 * the thread pool. DoWork reports step numbers through that progress object and sets CurrentStep,
 * which marshals label updates back with Invoke. ControllLoadingItems switches between the compact
 * idle form and the taller progress view, and DoWork's catch switches back to idle and shows the
 * error so the user can retry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using CC4000Loader.Communicators;
using CC4000Loader.Extensions;
using CC4000Loader.Identity;
using CC4000Loader.Models;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using File = System.IO.File;

namespace CC4000Loader
{
    public partial class Cc4Loader : Form
    {
        /// <summary>
        /// Form heights in pixels: MinSize fits only the license row and buttons, while MaxSize
        /// adds room for the step label and progress bar the designer places below them.
        /// </summary>
        private const int MinSize = 110;
        private const int MaxSize = 170;

        /// <summary>
        /// Created once in the constructor; DoWork uses it for the license check, the build list,
        /// the download and license registration.
        /// </summary>
        private readonly IApiCommunicator _apiCommunicator;

        /// <summary>
        /// Native export that produces the password form written to Connection.dat; the caller
        /// supplies a pre-sized string as the output buffer plus its length, and a false return
        /// aborts the install.
        /// </summary>
        [DllImport("OfficeConnectionCreator.dll")]
        public static extern bool GetCryptedPassword(string inputString, int outputStringBufferSize,
            ref string outputStringBuffer);

        /// <summary>
        /// Write-only; the text reaches the label only through a synchronous Invoke, which happens
        /// when the setter is called off the UI thread, as DoWork is under Task.Run.
        /// </summary>
        public string CurrentStep
        {
            set
            {
                if (!LblSteps.InvokeRequired) return;
                LblSteps.Invoke((MethodInvoker) delegate
                {
                    LblSteps.Text = value;
                });
            }
        }

        /// <summary>
        /// Write-only; null or blank messages are ignored, and anything else is shown in a modal
        /// error box.
        /// </summary>
        public string ErrorMessage {
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                    MessageBox.Show(value, "Loading error", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
            }
        }

        public Cc4Loader()
        {
            InitializeComponent();
            // Start in the idle layout: short form with the progress controls hidden, and Install
            // shown but disabled until TbLicense gets text.
            ControllLoadingItems(false);

            ITokenDownloader tokenDownloader = new TokenDownloader();
            _apiCommunicator = new ApiCommunicator(tokenDownloader);
        }

        private void BtnInstall_Click(object sender, EventArgs e)
        {
            InstallPress();
        }

        /// <summary>
        /// Shared by the Install button and Enter in the license box. The key is read and trimmed
        /// here on the UI thread because the worker must not touch TbLicense. Maximum 14 matches
        /// DoWork's reports, which are thirteen incrementing reports from 1 to 13 plus a final
        /// report of 14.
        /// </summary>
        private void InstallPress()
        {
            ControllLoadingItems(true);
            var licenseKey = TbLicense.Text.Trim();
            PbSteps.Maximum = 14;
            PbSteps.Step = 1;

            // Progress<int> is created on the UI thread, so each Report from the worker runs this
            // callback there, where writing PbSteps is allowed.
            var progress = new Progress<int>(v => {
                PbSteps.Value = v;
            });

            // Fire-and-forget: the task is not awaited, so DoWork has to handle its own failures
            // in its catch.
            Task.Run(async () =>
            {
                await DoWork(progress, licenseKey);
            });
        }

        /// <summary>
        /// Runs the install steps strictly in order, each announced through CurrentStep and
        /// progress before it runs. An exception from any step lands in the outer catch. On success
        /// the process ends with Environment.Exit, so the method never returns normally.
        /// </summary>
        public async Task DoWork(IProgress<int> progress, string licenseKey)
        {
            try
            {
                int steps = 1;

                CurrentStep = "Started";
                progress?.Report(steps++);

                CurrentStep = "Checking if license is valid";
                progress?.Report(steps++);
                var dbInfo = await _apiCommunicator.CheckIfLicenseIsValidAsync(licenseKey);

                CurrentStep = "Getting all possible versions info";
                progress?.Report(steps++);
                var builds = await _apiCommunicator.GetBuildsAsync();

                CurrentStep = "Finding out a closest possible version";
                progress?.Report(steps++);
                // dbInfo.ExpectedBuildId is the ceiling: the newest build at or below it is
                // chosen.
                var build = GetClosestPossibleBuild(builds, dbInfo.ExpectedBuildId);

                CurrentStep = "Creating folder where to install";
                progress?.Report(steps++);
                var directoryName = GetFolderLocation(dbInfo);

                CurrentStep = "Validating database password";
                progress?.Report(steps++);
                // Output buffer for the native call: 1024 null characters, with the same length
                // passed as its size.
                var outputString = new string('\0', 1024);
                // DatabasePassword is first passed through DatabaseConnectionHelper.Decrypt, and
                // that result is what goes to the native routine.
                if (!GetCryptedPassword(DatabaseConnectionHelper.Decrypt(dbInfo.DatabasePassword), 1024, ref outputString))
                    throw new Exception("Database password could not be crypted");

                CurrentStep = $"Downloading to {directoryName}. This can take a bit.";
                progress?.Report(steps++);
                var zipLocation = await _apiCommunicator.DownloadZipFromCentralAsync(build, directoryName);

                CurrentStep = "Extracting...";
                progress?.Report(steps++);
                ExtractZip(zipLocation);

                CurrentStep = "Deleting ZIP file";
                progress?.Report(steps++);
                // The archive is removed only after extraction succeeded; if extraction throws, it
                // stays in place.
                if(File.Exists(zipLocation))
                    File.Delete(zipLocation);

                CurrentStep = "Creating connection data";
                progress?.Report(steps++);

                // exeLocation expects CC4000.exe to lie directly inside directoryName after
                // extraction; the shortcut and the launch both use it.
                var exeLocation = $"{directoryName}{Path.DirectorySeparatorChar}CC4000.exe";
                var connectionDatLocation = Path.Combine($"{directoryName}{Path.DirectorySeparatorChar}", "Connection.dat");
                // Four lines in fixed order: database name, server location, user name, then the
                // password from the native call.
                using (StreamWriter sw = new StreamWriter(connectionDatLocation))
                {
                    sw.WriteLine(dbInfo.DatabaseName);
                    sw.WriteLine(dbInfo.ServerLocation);
                    sw.WriteLine(dbInfo.UserName);
                    sw.WriteLine(outputString);
                }
                
                // If registering the license fails, Connection.dat is deleted before the exception
                // is rethrown to the outer catch, so no connection data is left for a license that
                // was not marked used.
                try
                {
                    CurrentStep = "Registering License";
                    progress?.Report(steps++);

                    await _apiCommunicator.MarkLicenseUsedAsync(licenseKey);
                }
                catch (Exception)
                {
                    if(File.Exists(connectionDatLocation))
                        File.Delete(connectionDatLocation);
                    throw;
                }

                CurrentStep = "Creating shortcut";
                progress?.Report(steps++);
                MakeShortcutsToDesktop(exeLocation);

                CurrentStep = "Launching new Kontor";
                progress?.Report(steps++);
                Process.Start(exeLocation);

                CurrentStep = "Closing program";
                // The final report uses steps without incrementing, giving 14, which fills the
                // bar.
                progress?.Report(steps);
                // Ends the whole process right after starting CC4000.exe.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                // Runs on the worker thread, so each control change inside goes through
                // BeginInvoke.
                ControllLoadingItems(false);
                ErrorMessage = ex.Message;
            }
        }
        
        /// <summary>
        /// Creates up to three desktop links. One is named after the install folder and points at
        /// the exe, e.g. C:\cc4000\Kontor_Acme\CC4000.exe gives Kontor_Acme.lnk. The other two have
        /// fixed names and point at tools under its Data subfolder. CreateShortcut skips any link
        /// whose target file is missing.
        /// </summary>
        private void MakeShortcutsToDesktop(string pathToExe)
        {
            var target = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var parentFolder = Path.GetDirectoryName(pathToExe);
            // A path with no parent folder yields no shortcuts at all.
            if (string.IsNullOrWhiteSpace(parentFolder))
                return;
            var shortName = new DirectoryInfo(parentFolder).Name;

            var path = $"{target}{Path.DirectorySeparatorChar}{shortName}.lnk";
            var secondShortcutPath = $"{target}{Path.DirectorySeparatorChar}Kaughooldus.lnk";
            var secondFileTarget = $"{parentFolder}{Path.DirectorySeparatorChar}Data{Path.DirectorySeparatorChar}ShareDesktop.exe";
            var thirdShortcutPath = $"{target}{Path.DirectorySeparatorChar}WelvenexQS.lnk";
            var thirdFileTarget = $"{parentFolder}{Path.DirectorySeparatorChar}Data{Path.DirectorySeparatorChar}WelvenexQS.exe";

            CreateShortcut(path, pathToExe);
            CreateShortcut(secondShortcutPath, secondFileTarget);
            CreateShortcut(thirdShortcutPath, thirdFileTarget);
        }

        /// <summary>
        /// Uses the Windows Script Host COM shell; nothing is written to disk until Save, so
        /// returning early for a missing target leaves no link file.
        /// </summary>
        private void CreateShortcut(string linkPath, string targetPath)
        {
            var shell = new WshShell();
            var shortcut = shell.CreateShortcut(linkPath) as IWshShortcut;
            if (shortcut == null) return;

            if (!File.Exists(targetPath)) return;
            
            shortcut.TargetPath = targetPath;
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
            shortcut.Save();
        }

        /// <summary>
        /// True switches to the working layout: tall form, Close disabled, Install hidden, step
        /// label and progress bar shown, and license box disabled. False reverses every item. Off
        /// the UI thread each change is queued with BeginInvoke, so it may apply after this method
        /// returns.
        /// </summary>
        private void ControllLoadingItems(bool isVisible)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker) delegate ()
                {
                    Height = isVisible ? MaxSize : MinSize;
                });
            }
            else
            {
                Height = isVisible ? MaxSize : MinSize;
            }

            if (BtnClose.InvokeRequired)
            {
                BtnClose.BeginInvoke((MethodInvoker) delegate()
                {
                    BtnClose.Enabled = !isVisible;
                });
            }
            else
            {
                BtnClose.Enabled = !isVisible;
            }

            if (BtnInstall.InvokeRequired)
            {
                BtnInstall.BeginInvoke((MethodInvoker)delegate ()
                {
                    BtnInstall.Visible = !isVisible;
                });
            }
            else
            { 
                BtnInstall.Visible = !isVisible;
            }
            
            if (LblSteps.InvokeRequired)
            {
                LblSteps.BeginInvoke((MethodInvoker)delegate ()
                {
                    LblSteps.Visible = isVisible;
                });
            }
            else
            { 
                LblSteps.Visible = isVisible;
            }
            
            if (PbSteps.InvokeRequired)
            {
                PbSteps.BeginInvoke((MethodInvoker)delegate ()
                {
                    PbSteps.Visible = isVisible;
                });
            }
            else
            { 
                PbSteps.Visible = isVisible;
            }

            if (TbLicense.InvokeRequired)
            {
                TbLicense.BeginInvoke((MethodInvoker)delegate ()
                {
                    TbLicense.Enabled = !isVisible;
                });
            }
            else
            {
                TbLicense.Enabled = !isVisible;
            }
        }
        
        /// <summary>
        /// Creates an install folder under C:\cc4000 and returns its location
        /// </summary>
        /// <returns>C:\cc4000\Kontor if it did not exist yet, otherwise a new folder named after the company, the database or a random id</returns>
        private string GetFolderLocation(DatabaseConnectionInfo dbInfo)
        {
            // The first install takes this fixed folder; later installs get a sibling with a
            // suffix, trying company name, then database name, then a random id.
            var rootFolderLocation = "C:\\cc4000\\Kontor";

            if (!Directory.Exists(rootFolderLocation))
            {
                Directory.CreateDirectory(rootFolderLocation);
                return rootFolderLocation;
            }
            
            // The company suffix is used only if it is non-empty, made only of ASCII letters, and
            // not taken yet. A name still containing a digit, a hyphen or a letter like é fails
            // the regex and falls through to the database name.
            var validFolderName = FormatCompanyName(dbInfo.CompanyName);
            var withCompanyName = rootFolderLocation + "_" + validFolderName;
            if (!Directory.Exists(withCompanyName) && !string.IsNullOrWhiteSpace(validFolderName) && Regex.IsMatch(validFolderName, "^[a-zA-Z]+$"))
            {
                Directory.CreateDirectory(withCompanyName);
                return withCompanyName;
            }

            // DatabaseName is used as it stands, with no character check.
            var withDatabaseName = rootFolderLocation + "_" + dbInfo.DatabaseName;
            if (!Directory.Exists(withDatabaseName) && !string.IsNullOrWhiteSpace(dbInfo.DatabaseName))
            {
                Directory.CreateDirectory(withDatabaseName);
                return withDatabaseName;
            }

            // The first 8 characters of a GUID string are hex digits before its first hyphen,
            // giving for example Kontor_3f2a9c1b.
            var withGuid = rootFolderLocation + "_" + Guid.NewGuid().ToString().Substring(0, 8);
            Directory.CreateDirectory(withGuid);
            return withGuid;
        }

        /// <summary>
        /// Passes each legal-form token below to the TrimLeft/TrimRight extensions, maps upper-case
        /// Ü, Ö, Ä and Õ to plain letters and drops all spaces; e.g. "Õun Ait" becomes "OunAit".
        /// Lower-case ü stays as it is and later fails the letter-only check.
        /// </summary>
        private string FormatCompanyName(string companyName)
        {
            if (string.IsNullOrWhiteSpace(companyName)) return string.Empty;
            companyName = companyName.TrimLeft("OÜ ").TrimRight(" OÜ").TrimLeft("SA ").TrimRight(" SA").TrimLeft("AS ").TrimRight(" AS")
                .TrimLeft("FIE ").TrimRight(" FIE");
            companyName = companyName.Replace("Ü", "U").Replace("Ö", "O").Replace("Ä", "A").Replace("Õ", "O")
                .Replace(" ", "");
            return companyName;
        }

        /// <summary>
        /// Unpacks into the folder that contains the archive.
        /// </summary>
        private void ExtractZip(string fullFilePath)
        {
            var path = Path.GetDirectoryName(fullFilePath);
            ZipFile.ExtractToDirectory(fullFilePath, path);
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // Ends the process directly; Close is disabled while an install runs.
            Environment.Exit(0);
        }

        private void TbLicense_TextChanged(object sender, EventArgs e)
        {
            // Install is enabled only while the license box holds non-whitespace text.
            BtnInstall.Enabled = !string.IsNullOrWhiteSpace(TbLicense.Text);
        }

        /// <summary>
        /// Returns the build with the highest ProgramVersion not above expectedVersion; e.g.
        /// versions 5, 8 and 12 with expected 10 give 8. On equal versions the first one found is
        /// kept. If no build qualifies, the freshly constructed Build is returned rather than an
        /// error.
        /// </summary>
        private Build GetClosestPossibleBuild(ICollection<Build> builds, int expectedVersion)
        {
            if(builds == null || builds.Count == 0)
                throw new Exception("API Did not return any data");

            Build closestBuild = new Build();
            foreach (var build in builds)
            {
                // if the build is lower or equal to the database version and above the closest build found so far
                if (build.ProgramVersion <= expectedVersion && closestBuild.ProgramVersion < build.ProgramVersion)
                    closestBuild = build;
            }

            return closestBuild;
        }

        /// <summary>
        /// Enter starts the install the same way the Install button does.
        /// </summary>
        private void TbLicense_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                InstallPress();
            }
        }
    }
}
