/*
 * Runs a wizard that collects a SQL Server instance name and sa password, validates them, and then
 * runs an installer embedded in the assembly without user interaction. Six page flags tell the
 * bound view which page to show, and each page change leaves exactly one of them true; the
 * constructor starts on the intro page. The installing step calls SilentInstall, which extracts
 * the embedded executable to the temp folder and starts it elevated with arguments built from the
 * entered values. It then blocks behind a modal progress dialog while a background worker polls
 * installer-related processes. Success is judged afterwards by whether a registry key named after
 * the instance exists.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Windows;
using System.ComponentModel;
using System.Threading;

namespace Agilent.Aria.SQLServerInstallWrapper
{
    /// <summary>
    /// Represents the main window view model.
    /// </summary>
    public class MainWindowViewModel : ObservableBase
    {
        /// <summary>
        /// m_isIntroPageOpen
        /// </summary>
        private bool m_isIntroPageOpen;

        /// <summary>
        /// m_isLicensePageOpen
        /// </summary>
        private bool m_isLicensePageOpen;

        /// <summary>
        /// m_isInsertInfoPageOpen
        /// </summary>
        private bool m_isInsertInfoPageOpen;

        /// <summary>
        /// m_isInstallPageOpen
        /// </summary>
        private bool m_isInstallPageOpen;

        /// <summary>
        /// m_isInstallingPageOpen
        /// </summary>
        private bool m_isInstallingPageOpen;

        /// <summary>
        /// m_isInstalledPageOpen
        /// </summary>
        private bool m_isInstalledPageOpen;

        /// <summary>
        /// m_isInstallationSuccessful
        /// </summary>
        private bool m_isInstallationSuccessful;

        /// <summary>
        /// m_isInstalledPageSuccessfulTextOpen
        /// </summary>
        private bool m_isInstalledPageSuccessfulTextOpen;

        /// <summary>
        /// m_isInstalledPageFailedTextOpen
        /// </summary>
        private bool m_isInstalledPageFailedTextOpen;

        /// <summary>
        /// m_instanceName
        /// </summary>
        private string m_instanceName;

        /// <summary>
        /// m_enterPasswordText
        /// </summary>
        private string m_enterPasswordText;

        /// <summary>
        /// m_confirmPasswordText
        /// </summary>
        private string m_confirmPasswordText;

        /// <summary>
        /// m_openIntroPageCommand
        /// </summary>
        private RelayCommand m_openIntroPageCommand;

        /// <summary>
        /// m_openLicensePageCommand
        /// </summary>
        private RelayCommand m_openLicensePageCommand;

        /// <summary>
        /// m_openInsertInfoPageCommand
        /// </summary>
        private RelayCommand m_openInsertInfoPageCommand;

        /// <summary>
        /// m_openInstallPageCommand
        /// </summary>
        private RelayCommand m_openInstallPageCommand;

        /// <summary>
        /// m_openInstallingPageCommand
        /// </summary>
        private RelayCommand m_openInstallingPageCommand;

        /// <summary>
        /// m_bgWorker
        /// </summary>
        private BackgroundWorker m_bgWorker;

        /// <summary>
        /// m_prgDialog
        /// </summary>
        ProgressDialog m_prgDialog;

        /// <summary>
        /// PASSWORD_REGEXPRESSION.
        /// </summary>
        public const string PASSWORD_REGEXPRESSION = @"^.*(?=.*[A-Z])(?=.{8,})(?=.*[a-z])(?=.*[\d]).*$";

        /// <summary>
        /// INSTANCENAME_REGEXPRESSION.
        /// </summary>
        public const string INSTANCENAME_REGEXPRESSION = @"^[A-Za-z][A-Za-z0-9_-]*(?:_[A-Za-z0-9]+)*$";

        /// <summary>
        /// MainWindowViewModel
        /// </summary>
        public MainWindowViewModel()
        {
            // Puts the wizard on its first page: the intro flag becomes true and the other five
            // page flags stay false.
            this.OpenIntroPageExecute();

            // Default instance name shown in the textbox; it already matches
            // INSTANCENAME_REGEXPRESSION, so the user can accept it unchanged.
            this.InstanceName = "AriaDatabase";
        }

        /// <summary>
        /// IsIntroPageOpen
        /// </summary>
        public bool IsIntroPageOpen
        {
            get { return this.m_isIntroPageOpen; }
            // This setter and the other setters below share one pattern: an equal value returns
            // early, so bindings are notified only on a real change.
            set
            {
                if (value == this.m_isIntroPageOpen)
                {
                    return;
                }

                this.m_isIntroPageOpen = value;

                // Passes a lambda instead of a string, and the base class turns it into the
                // property name before raising PropertyChanged, so renaming the property keeps the
                // notification correct.
                this.RaisePropertyChanged(() => this.IsIntroPageOpen);
            }
        }

        /// <summary>
        /// IsLicensePageOpen
        /// </summary>
        public bool IsLicensePageOpen
        {
            get { return this.m_isLicensePageOpen; }
            set
            {
                if (value == this.m_isLicensePageOpen)
                {
                    return;
                }

                this.m_isLicensePageOpen = value;

                this.RaisePropertyChanged(() => this.IsLicensePageOpen);
            }
        }

        /// <summary>
        /// IsInsertInfoPageOpen
        /// </summary>
        public bool IsInsertInfoPageOpen
        {
            get { return this.m_isInsertInfoPageOpen; }
            set
            {
                if (value == this.m_isInsertInfoPageOpen)
                {
                    return;
                }

                this.m_isInsertInfoPageOpen = value;

                this.RaisePropertyChanged(() => this.IsInsertInfoPageOpen);
            }
        }

        /// <summary>
        /// IsInstallPageOpen
        /// </summary>
        public bool IsInstallPageOpen
        {
            get { return this.m_isInstallPageOpen; }
            set
            {
                if (value == this.m_isInstallPageOpen)
                {
                    return;
                }

                this.m_isInstallPageOpen = value;

                this.RaisePropertyChanged(() => this.IsInstallPageOpen);
            }
        }

        /// <summary>
        /// IsInstallingPageOpen
        /// </summary>
        public bool IsInstallingPageOpen
        {
            get { return this.m_isInstallingPageOpen; }
            set
            {
                if (value == this.m_isInstallingPageOpen)
                {
                    return;
                }

                this.m_isInstallingPageOpen = value;

                this.RaisePropertyChanged(() => this.IsInstallingPageOpen);
            }
        }

        /// <summary>
        /// IsInstalledPageOpen
        /// </summary>
        public bool IsInstalledPageOpen
        {
            get { return this.m_isInstalledPageOpen; }
            set
            {
                if (value == this.m_isInstalledPageOpen)
                {
                    return;
                }

                this.m_isInstalledPageOpen = value;

                this.RaisePropertyChanged(() => this.IsInstalledPageOpen);
            }
        }

        /// <summary>
        /// IsInstalledPageSuccessfulTextOpen
        /// </summary>
        public bool IsInstalledPageSuccessfulTextOpen
        {
            get { return this.m_isInstalledPageSuccessfulTextOpen; }
            set
            {
                if (value == this.m_isInstalledPageSuccessfulTextOpen)
                {
                    return;
                }

                this.m_isInstalledPageSuccessfulTextOpen = value;

                this.RaisePropertyChanged(() => this.IsInstalledPageSuccessfulTextOpen);
            }
        }

        /// <summary>
        /// IsInstalledPageFailedTextOpen
        /// </summary>
        public bool IsInstalledPageFailedTextOpen
        {
            get { return this.m_isInstalledPageFailedTextOpen; }
            set
            {
                if (value == this.m_isInstalledPageFailedTextOpen)
                {
                    return;
                }

                this.m_isInstalledPageFailedTextOpen = value;

                this.RaisePropertyChanged(() => this.IsInstalledPageFailedTextOpen);
            }
        }

        /// <summary>
        /// InstanceName
        /// </summary>
        public string InstanceName
        {
            // The value is not checked here; OpenInstallPageExecute validates it against
            // INSTANCENAME_REGEXPRESSION and the registry before the install can proceed.
            get
            {
                return this.m_instanceName;
            }

            set
            {
                if (value == this.m_instanceName)
                {
                    return;
                }

                this.m_instanceName = value;

                this.RaisePropertyChanged(() => this.InstanceName);
            }
        }

        /// <summary>
        /// EnterPasswordText
        /// </summary>
        public string EnterPasswordText
        {
            get
            {
                return this.m_enterPasswordText;
            }

            // Holds the first password entry; it is compared to ConfirmPasswordText only when the
            // install page is requested, not on every change.
            set
            {
                if (value == this.m_enterPasswordText)
                {
                    return;
                }

                this.m_enterPasswordText = value;

                this.RaisePropertyChanged(() => this.EnterPasswordText);
            }
        }

        /// <summary>
        /// ConfirmPasswordText
        /// </summary>
        public string ConfirmPasswordText
        {
            get
            {
                return this.m_confirmPasswordText;
            }

            // ConfirmPasswordText is the value that is checked against the strength rule and then
            // passed to the installer as the sa password.
            set
            {
                if (value == this.m_confirmPasswordText)
                {
                    return;
                }

                this.m_confirmPasswordText = value;

                this.RaisePropertyChanged(() => this.ConfirmPasswordText);
            }
        }

        /// <summary>
        /// ExtractSqlServerEmbeddedResource
        /// </summary>
        /// <returns>extractedSqlServerExeFullName</returns>
        private string ExtractSqlServerEmbeddedResource()
        {
            // Looks through all manifest resources of this assembly and writes each one ending in
            // ".exe" into the temp folder.
            Assembly assembly = Assembly.GetExecutingAssembly();
            string[] resourceNames = assembly.GetManifestResourceNames();

            // Returned unchanged when no resource name ends in ".exe"; the caller then tries to
            // start and later delete a file of this name.
            string extractedSqlServerExeFullName = "dummy";

            foreach (string name in resourceNames)
            {
                if (name.EndsWith(".exe"))
                {
                    string[] sqlServerResourceArray = name.Split('.');

                    // Keeps only the last two dot-separated parts of the resource name, e.g.
                    // "Some.Namespace.SQLEXPR_x64_ENU.exe" becomes "SQLEXPR_x64_ENU.exe", dropping
                    // the namespace prefix.
                    string sqlServerExeName = string.Format("{0}.{1}", sqlServerResourceArray[sqlServerResourceArray.Length - 2], sqlServerResourceArray[sqlServerResourceArray.Length - 1]);

                    string pathToTempExeLocation = Path.GetTempPath();

                    extractedSqlServerExeFullName = Path.Combine(pathToTempExeLocation, sqlServerExeName);

                    FileInfo fileInfo = new FileInfo(extractedSqlServerExeFullName);

                    // A copy left in the temp folder from an earlier run is removed first; a
                    // failed delete is ignored and the write below goes ahead.
                    if (fileInfo.Exists)
                    {
                        try
                        {
                            fileInfo.Delete();
                        }
                        catch
                        {
                        }
                    }

                    var outFile = fileInfo.OpenWrite();

                    var inStream = assembly.GetManifestResourceStream(name);

                    // 4K buffer to stream from resource to file to avoid OutOfMemoryExceptions
                    // such as might be thrown if you used a File.WriteAllBytes for large files
                    byte[] buf = new byte[4096];
                    int bytesInStream;
                    // Read returns 0 only at the end of the resource stream, so the loop copies
                    // one chunk of up to 4096 bytes per pass until the whole executable is
                    // written.
                    while ((bytesInStream = inStream.Read(buf, 0, buf.Length)) > 0)
                    {
                        outFile.Write(buf, 0, bytesInStream);
                    }

                    // Closing the output file before returning releases it so the installer can be
                    // started from this path.
                    outFile.Close();

                    inStream.Close();
                }
            }

            // If several resources end in ".exe", each is extracted, but only the path of the last
            // one is returned and later started.
            return extractedSqlServerExeFullName;
        }

        /// <summary>
        /// CleanExtractedSqlServer
        /// </summary>
        /// <param name="extractedSqlServerInstallerFullName">extractedSqlServerInstallerFullName</param>
        private void CleanExtractedSqlServer(string extractedSqlServerInstallerFullName)
        {
            FileInfo fileInfo = new FileInfo(extractedSqlServerInstallerFullName);

            // Deletion is attempted only if the file exists, and any failure is swallowed, so
            // cleanup never interrupts the install flow.
            if (fileInfo.Exists)
            {
                try
                {
                    fileInfo.Delete();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// CleanExtractedSqlFolder
        /// </summary>
        /// <param name="extractedSQLServerFolderPath">extractedSQLServerFolderPath</param>
        private void CleanExtractedSqlFolder(string extractedSQLServerFolderPath)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(extractedSQLServerFolderPath);

            if (directoryInfo.Exists)
            {
                try
                {
                    // Recursive delete removes the folder together with everything in it.
                    directoryInfo.Delete(true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// OpenIntroPageCommand
        /// </summary>
        public ICommand OpenIntroPageCommand
        {
            get
            {
                if (this.m_openIntroPageCommand == null)
                {
                    // Created on first access and cached, so every binding gets the same command
                    // instance; the second delegate returns true for any parameter.
                    this.m_openIntroPageCommand = new RelayCommand(param => this.OpenIntroPageExecute(), param => true);
                }

                return this.m_openIntroPageCommand;
            }
        }

        /// <summary>
        /// OpenIntroPageExecute
        /// </summary>
        private void OpenIntroPageExecute()
        {
            // Each Open*Execute method assigns all six page flags, so no earlier page stays
            // visible whichever page the wizard came from.
            this.IsIntroPageOpen = true;
            this.IsLicensePageOpen = false;
            this.IsInsertInfoPageOpen = false;
            this.IsInstallPageOpen = false;
            this.IsInstallingPageOpen = false;
            this.IsInstalledPageOpen = false;
        }

        /// <summary>
        /// OpenLicensePageCommand
        /// </summary>
        public ICommand OpenLicensePageCommand
        {
            get
            {
                if (this.m_openLicensePageCommand == null)
                {
                    this.m_openLicensePageCommand = new RelayCommand(param => this.OpenLicensePageExecute(), param => true);
                }

                return this.m_openLicensePageCommand;
            }
        }

        /// <summary>
        /// OpenLicensePageExecute
        /// </summary>
        private void OpenLicensePageExecute()
        {
            this.IsIntroPageOpen = false;
            this.IsLicensePageOpen = true;
            this.IsInsertInfoPageOpen = false;
            this.IsInstallPageOpen = false;
            this.IsInstallingPageOpen = false;
            this.IsInstalledPageOpen = false;
        }

        /// <summary>
        /// OpenInsertInfoPageCommand
        /// </summary>
        public ICommand OpenInsertInfoPageCommand
        {
            get
            {
                if (this.m_openInsertInfoPageCommand == null)
                {
                    this.m_openInsertInfoPageCommand = new RelayCommand(param => this.OpenInsertInfoPageExecute(), param => true);
                }

                return this.m_openInsertInfoPageCommand;
            }
        }

        /// <summary>
        /// OpenInsertInfoPageExecute
        /// </summary>
        private void OpenInsertInfoPageExecute()
        {
            this.IsIntroPageOpen = false;
            this.IsLicensePageOpen = false;
            this.IsInsertInfoPageOpen = true;
            this.IsInstallPageOpen = false;
            this.IsInstallingPageOpen = false;
            this.IsInstalledPageOpen = false;
        }

        /// <summary>
        /// OpenInstallPageCommand
        /// </summary>
        public ICommand OpenInstallPageCommand
        {
            get
            {
                if (this.m_openInstallPageCommand == null)
                {
                    this.m_openInstallPageCommand = new RelayCommand(param => this.OpenInstallPageExecute(), param => true);
                }

                return this.m_openInstallPageCommand;
            }
        }

        /// <summary>
        /// OpenInstallPageExecute
        /// </summary>
        private void OpenInstallPageExecute()
        {
            // check for severals conditions, first whether left textbox run empty or not
            if (string.IsNullOrEmpty(this.InstanceName) || string.IsNullOrEmpty(this.EnterPasswordText) || string.IsNullOrEmpty(this.ConfirmPasswordText))
            {
                // First check: any null or empty entry stops here and the wizard stays on the
                // current page.
                MessageBox.Show("Some of the textboxes are empty!", "SQL Server 2019 Installation", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return;
            }

            // second, check whether the instance name does not satisfy the format
            Regex instanceNameRegex = new Regex(INSTANCENAME_REGEXPRESSION);

            // The name must start with a letter and may contain only letters, digits, underscores
            // and hyphens; e.g. "AriaDatabase" passes, while "1Aria" or "Aria DB" fail.
            bool isMatchInstanceName = instanceNameRegex.IsMatch(this.InstanceName);

            if (!isMatchInstanceName)
            {
                MessageBox.Show("The specified instance name is invalid", "SQL Server 2019 Installation", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return;
            }

            // third, check whether the specified insatance name is already exited - we only compare the upper part due to registry case-insensitive node names
            string instanceNameInUpperCase = this.InstanceName.ToUpper(CultureInfo.InvariantCulture);

            // A returned key means a SQL Server key with this instance name already exists under
            // HKLM; a null return means it is free.
            var sqlServerInstanceRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MICROSOFT\MICROSOFT SQL SERVER\" + instanceNameInUpperCase);

            if (sqlServerInstanceRegistryKey != null)
            {
                // The key is needed only to prove that it exists, so it is closed at once.
                sqlServerInstanceRegistryKey.Close();

                MessageBox.Show("The instance name you entered already exist.\n\nEnter new instance name.", "SQL Server 2019 Installation", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return;
            }

            // fourth, check whether the password and confirmed password is different

            if (!this.ConfirmPasswordText.Equals(this.EnterPasswordText))
            {
                // Equals is case-sensitive, so "Passw0rd" and "passw0rd" count as different.
                MessageBox.Show("The passwords you entered did not match. Retype the passwords.", "SQL Server 2019 Installation", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return;
            }

            // finally, check whether the password and confirmed password meet strong password requirements
            Regex passwordRegex = new Regex(PASSWORD_REGEXPRESSION);

            // The pattern needs at least 8 characters with an uppercase letter, a lowercase letter
            // and a digit somewhere in the text; e.g. "Passw0rd" passes, "password1" fails with no
            // uppercase letter.
            bool isMatchPassword = passwordRegex.IsMatch(this.ConfirmPasswordText);

            if (!isMatchPassword)
            {
                MessageBox.Show("The specified sa password does not meet strong password requirements.", "SQL Server 2019 Installation", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return;
            }

            // Reached only after all five checks pass; every failed check returns earlier and
            // leaves the page flags unchanged.
            this.IsIntroPageOpen = false;
            this.IsLicensePageOpen = false;
            this.IsInsertInfoPageOpen = false;
            this.IsInstallPageOpen = true;
            this.IsInstallingPageOpen = false;
            this.IsInstalledPageOpen = false;
        }

        /// <summary>
        /// OpenInstallingPageCommand
        /// </summary>
        public ICommand OpenInstallingPageCommand
        {
            get
            {
                if (this.m_openInstallingPageCommand == null)
                {
                    this.m_openInstallingPageCommand = new RelayCommand(param => this.OpenInstallingPageExecute(), param => true);
                }

                return this.m_openInstallingPageCommand;
            }
        }

        /// <summary>
        /// OpenInstallingPageExecute
        /// </summary>
        private void OpenInstallingPageExecute()
        {
            this.IsIntroPageOpen = false;
            this.IsLicensePageOpen = false;
            this.IsInsertInfoPageOpen = false;
            this.IsInstallPageOpen = false;
            // Shows the installing page before the install starts; SilentInstall below runs on
            // this same thread and returns only after the progress dialog closes.
            this.IsInstallingPageOpen = true;
            this.IsInstalledPageOpen = false;

            try
            {
                // Stored so the result is kept on the view model; the flags below choose the
                // installed page text from the same value.
                this.m_isInstallationSuccessful = this.SilentInstall();

                if (this.m_isInstallationSuccessful)
                {
                    this.IsIntroPageOpen = false;
                    this.IsLicensePageOpen = false;
                    this.IsInsertInfoPageOpen = false;
                    this.IsInstallPageOpen = false;
                    this.IsInstallingPageOpen = false;
                    // Success and failure both end on the installed page; only the two text flags
                    // below differ.
                    this.IsInstalledPageOpen = true;

                    this.IsInstalledPageSuccessfulTextOpen = true;
                    this.IsInstalledPageFailedTextOpen = false;
                }
                else
                {
                    this.IsIntroPageOpen = false;
                    this.IsLicensePageOpen = false;
                    this.IsInsertInfoPageOpen = false;
                    this.IsInstallPageOpen = false;
                    this.IsInstallingPageOpen = false;
                    this.IsInstalledPageOpen = true;
                    this.IsInstalledPageSuccessfulTextOpen = false;
                    this.IsInstalledPageFailedTextOpen = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the install path, such as a failed extraction, is shown in
                // full and then treated like a failed install.
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                this.IsIntroPageOpen = false;
                this.IsLicensePageOpen = false;
                this.IsInsertInfoPageOpen = false;
                this.IsInstallPageOpen = false;
                this.IsInstallingPageOpen = false;
                this.IsInstalledPageOpen = true;

                this.IsInstalledPageSuccessfulTextOpen = false;
                this.IsInstalledPageFailedTextOpen = true;
            }
        }

        /// <summary>
        /// SilentInstall
        /// </summary>
        /// <returns>true or false</returns>
        public bool SilentInstall()
        {
            bool silentInstallResult = false;

            // proceed the SQL server installation
            this.ProcessTheSQLServerInstallation();

            // at the end, make sure that we find the same instance name added under "SOFTWARE\\Microsoft\\Microsoft SQL Server\\" key
            string instanceNameInUpperCase = this.InstanceName.ToUpper(CultureInfo.InvariantCulture);

            // Uses the same uppercased key path as the pre-install check; a key that was missing
            // before and is present now marks success.
            var sqlInstanceRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + instanceNameInUpperCase);

            if (sqlInstanceRegistryKey != null)
            {
                sqlInstanceRegistryKey.Close();

                silentInstallResult = true;
            }
            else
            {
                silentInstallResult = false;
            }

            // False if the key is absent, e.g. when the installer could not start or failed before
            // creating the instance.
            return silentInstallResult;
        }

        /// <summary>
        /// InitializeProgressBar
        /// </summary>
        public void InitializeProgressBar()
        {
            // A new dialog and worker are created on every call, so the handlers below always
            // refer to the current pair.
            this.m_prgDialog = new ProgressDialog();
            this.m_bgWorker = new BackgroundWorker();
            this.m_bgWorker.DoWork += this.BgWorker_DoWork;
            this.m_bgWorker.RunWorkerCompleted += this.BgWorker_RunWorkerCompleted;
            // The worker must start before ShowDialog, because ShowDialog does not return until
            // RunWorkerCompleted closes the dialog.
            this.m_bgWorker.RunWorkerAsync();
            // Modal: this call, and so ProcessTheSQLServerInstallation, stays here until the
            // worker has finished polling.
            this.m_prgDialog.ShowDialog();
        }

        /// <summary>
        /// BgWorker_DoWork
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // first sleep for one second to allow the other both "scenarion engine" and "mofcomp" processes get launched
            Thread.Sleep(1000);

            // The installer is looked up by its process name, the extracted file name without
            // ".exe"; this snapshot is taken once, after the one-second delay.
            Process[] processArraySQLServerInstaller = Process.GetProcessesByName("SQLEXPR_x64_ENU");

            Process[] processArrayScenarioEngine = Process.GetProcessesByName("ScenarioEngine");

            // Waits until ScenarioEngine appears, or until the installer has exited without
            // starting it, so that the progress dialog closes either way.
            while (processArrayScenarioEngine.Length == 0 && Process.GetProcessesByName("SQLEXPR_x64_ENU").Length > 0)
            {
                // sleep for one second before checking again whether the scenario engine is launched
                Thread.Sleep(1000);

                processArrayScenarioEngine = Process.GetProcessesByName("ScenarioEngine");
            }

            // at this stage we know that the scenario engine process is luanched

            Process[] processArrayMOFComp = Process.GetProcessesByName("mofcomp");

            // wait until the sql install process finished
            if (processArraySQLServerInstaller.Length > 0)
            {
                // Only the first process found is waited on; if the snapshot was empty, this wait
                // is skipped.
                processArraySQLServerInstaller[0].WaitForExit();
            }

            // wait until the mofcomp process finished
            if (processArrayMOFComp.Length > 0)
            {
                // mofcomp is looked up only once, right after the loop above, so a process that
                // starts later is not waited on.
                processArrayMOFComp[0].WaitForExit();
            }

            // After the installer exits, waits until no ScenarioEngine process remains, checking
            // every three seconds; if none was ever found, the loop is skipped.
            while (processArrayScenarioEngine.Length > 0)
            {
                // sleep for 3 seconds - this is to reduce the cpu cycles

                Thread.Sleep(3000);

                processArrayScenarioEngine = Process.GetProcessesByName("ScenarioEngine");
            }
        }

        /// <summary>
        /// BgWorker_RunWorkerCompleted
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised after DoWork returns; closing the dialog lets ShowDialog in
            // InitializeProgressBar return.
            this.m_prgDialog.Close();
        }

        /// <summary>
        /// ProcessTheSQLServerInstallation
        /// </summary>
        public void ProcessTheSQLServerInstallation()
        {
            // first of all, extract the embedded resource SQL server installer
            string extractedSqlServerInstallerFullName = this.ExtractSqlServerEmbeddedResource();

            // set the SQL server service account to NT AUTHORITY\SYSTEM
            string sqlServiceAccount = string.Concat("\"", "NT AUTHORITY\\SYSTEM", "\"");

            // set the SQL server system administrator account - we only add builtin administrators account here
            string sqlSystemAdminAccount = string.Concat("\"", "BUILTIN\\administrators", "\"");

            // set the SQL Server Agent service account to NT AUTHORITY\Network Service
            string sqlAgentServiceAccount = string.Concat("\"", "NT AUTHORITY\\Network Service", "\"");

            // escape quotes and trailing backslashes so the password stays a single argument
            string escapedPassword = Regex.Replace(this.ConfirmPasswordText ?? string.Empty, @"(\\*)""", @"$1$1\""");
            // Together with the line above, this follows the Windows command-line quoting rules:
            // backslashes before a quote are doubled and the quote is escaped, e.g. a"b becomes
            // a\"b and a\"b becomes a\\\"b. Trailing backslashes are doubled so they cannot escape
            // the closing quote, e.g. ab\ becomes ab\\.
            escapedPassword = Regex.Replace(escapedPassword, @"(\\+)$", @"$1$1");

            // Wrapping in quotes keeps a password with spaces as one /SAPWD value.
            string sqlInstancePassword = "\"" + escapedPassword + "\"";

            // Splitting on both backslash and dot makes the second-to-last part the bare file
            // name, e.g. "...\Temp\SQLEXPR_x64_ENU.exe" gives "SQLEXPR_x64_ENU", the folder name
            // used below.
            string[] extractedSqlServerExtractionFolderArray = extractedSqlServerInstallerFullName.Split('\\', '.');

            // set the extraction folder name of the extracted sql server installer
            string extractedSQLServerFolderPath = Path.Combine(Path.GetTempPath(), extractedSqlServerExtractionFolderArray[extractedSqlServerExtractionFolderArray.Length - 2]);

            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = extractedSqlServerInstallerFullName;
            processStartInfo.CreateNoWindow = false;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Shell execution is needed for the "runas" verb below, which asks Windows to start
            // the installer elevated.
            processStartInfo.UseShellExecute = true;
            processStartInfo.WorkingDirectory = Path.GetTempPath();

            // /Q runs the installer with no UI; the instance name is quoted inline, while the
            // password and accounts arrive already quoted from the strings built above.
            processStartInfo.Arguments = string.Format("/Q /SUPPRESSPRIVACYSTATEMENTNOTICE /ACTION=Install /FEATURES=SQLEngine /INSTANCENAME=\"{0}\" /SECURITYMODE=SQL /SAPWD={1} /TCPENABLED=1 /NPENABLED=1 /IACCEPTSQLSERVERLICENSETERMS /SkipRules=RebootRequiredCheck /SQLSVCACCOUNT={2} /SQLSYSADMINACCOUNTS={3} /AGTSVCACCOUNT={4}", this.InstanceName, sqlInstancePassword, sqlServiceAccount, sqlSystemAdminAccount, sqlAgentServiceAccount);

            processStartInfo.Verb = "runas";

            // Removes any folder left from an earlier run before the installer starts.
            this.CleanExtractedSqlFolder(extractedSQLServerFolderPath);

            try
            {
                // A null result means no new process was started, so no progress dialog is shown
                // and the method goes straight to cleanup.
                if (Process.Start(processStartInfo) != null)
                {
                    this.InitializeProgressBar();
                }
            }
            catch (Exception ex)
            {
                // Start errors, e.g. a refused elevation, are reported here and not rethrown, so
                // SilentInstall still runs its registry check and returns false.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs after the progress dialog has closed or after a failed start, deleting the
                // extracted executable whatever the outcome.
                this.CleanExtractedSqlServer(extractedSqlServerInstallerFullName);

                // Deletes the extraction folder again, this time removing anything the installer
                // unpacked there during the install.
                this.CleanExtractedSqlFolder(extractedSQLServerFolderPath);
            }
        }
    }
}
