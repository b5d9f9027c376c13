using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace UpdatePackage
{
    internal static class Program
    {
        #region helpers to restart the computer
        /// <summary>
        /// PInvokes the funtion AllocConsole().
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AllocConsole();

        /// <summary>
        /// PInvokes the funtion FreeConsole().
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeConsole();

        /// <summary>
        /// Access rights and attribute used to enable SeShutdownPrivilege on this process's token,
        /// which ExitWindowsEx needs to reboot.
        /// </summary>
        private const int SE_PRIVILEGE_ENABLED = 0x00000002;
        private const int TOKEN_QUERY = 0x00000008;
        private const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll")]
        private static extern bool OpenProcessToken(IntPtr ProcessHandle, int DesiredAccess, ref IntPtr TokenHandle);

        [DllImport("advapi32.dll")]
        private static extern bool LookupPrivilegeValue(
            string lpSystemName, string lpName, ref LUID lpLuid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(
            IntPtr TokenHandle, bool DisableAllPrivileges,
            ref TOKEN_PRIVILEGES NewState,
            Byte BufferLength, ref TOKEN_PRIVILEGES PreviousState,
            ref Byte ReturnLength);

        // --------------------- ExitWindowsEx -----------------------

        private const int EWX_REBOOT = 2;

        /// <summary>
        /// Reboot computer.
        /// </summary>
        /// <param name="uFlags"></param>
        /// <param name="dwReserved"></param>
        /// <returns></returns>
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ExitWindowsEx(int uFlags, int dwReserved);

        // Flag used by the dwReason paramter of the ExitWindowsEx() function. 
        // This flag indicates that the reason for restarting or shutting down is planned.
        private const uint SHTDN_REASON_FLAG_PLANNED = 0x80000000; 
 
        // Define major reason codes that explain why the process is initiating 
        // the restart or shutdown.
        private const uint SHTDN_REASON_MAJOR_APPLICATION = 0x00040000;
        // Define minor reason codes that explain why the process is initiating 
        // the restart or shutdown.
        // Maintenance (Adding or removing drivers and such)
        private const uint SHTDN_REASON_MINOR_MAINTENANCE = 0x00000001;

        #endregion

        /// <summary>
        /// Empty until Main picks the localized caption.
        /// </summary>
        private static string m_MsgBoxCaption = "";        

        /// <summary>
        /// Returns the caption to use for message boxes. Includes version info.
        /// </summary>
        public static string MsgBoxCaption
        {
            get { return Program.m_MsgBoxCaption; }
        }
        
        /// <summary>
        /// Determines whether the user is an admin user or not.
        /// </summary>
        /// <returns>True, is user has admin privileges, False otherwise.</returns>
        private static bool IsAdminUser()
        {
            // A null identity, or any exception while checking the role, counts as not admin.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();

            if (null != identity)
            {
                try
                {
                    WindowsPrincipal principal = new WindowsPrincipal(identity);
                    return principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
                catch { }
            }

            return false;
        }

        public static bool Is64bitOS
        {
            // True only when this process runs as 64-bit. A 32-bit process on 64-bit Windows gets
            // false.
            get { return (8 == IntPtr.Size); }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Used as the caption wherever MsgBoxCaption may still be empty, for example when
            // Initialize throws.
            string sUpdatePackageFileName = System.IO.Path.GetFileName(
                Assembly.GetExecutingAssembly().Location);
            string strMessage = string.Empty;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            /*
             * Idea of this.
             * We use a Mutex to asure that only one UpdatePackage is running at a time.
             * We also need to asure that no other process is running that is accessing files we need to update.
             * For this, we try to get a Mutex on the same object LanteRa6.exe would use.
             * If this mutex can't be obtained it's most likely that LanteRa6.exe is running right now.
             */

            try
            {
                // Must run first, because the caption and every message below choose the German or
                // English resource by the language set here.
                LocalizationHelper.Initialize();

                //Determine correct caption to use for message boxes and windows.
                if (WizardLanguageInfo.German == LocalizationHelper.WizardLanguage)
                    Program.m_MsgBoxCaption = UpdatePackage.Properties.UpdateWizardFormResources.strWizardCaption_de;
                else
                    Program.m_MsgBoxCaption = UpdatePackage.Properties.UpdateWizardFormResources.strWizardCaption_en;

                bool bResultCreatingNewMutex;
                // Initial ownership applies only when this call creates the mutex. In that case
                // bResultCreatingNewMutex is true and this thread owns it. The "Global\" prefix
                // shares the name across all sessions on the machine.
                Mutex mutexAppRunning = new Mutex(true, "Global\\LanteRa6App", out bResultCreatingNewMutex);

                if (bResultCreatingNewMutex)
                {
                    if (IsAdminUser())
                    {
                        // Blocks until the wizard form closes. The mutex stays owned for the whole
                        // update, so the application cannot start meanwhile.
                        Application.Run(new UpdateWizardForm());

                        // Released on the owning thread before the restart question, because the
                        // update is finished by now.
                        mutexAppRunning.ReleaseMutex();

                        // Stays false unless it was set while the wizard ran.
                        if (Globals.m_AskForSystemRestart){
                            if (WizardLanguageInfo.German == LocalizationHelper.WizardLanguage)
                                strMessage = UpdatePackage.Properties.UpdateWizardFormResources.strRestartSystemQuestion_de;
                            else
                                strMessage = UpdatePackage.Properties.UpdateWizardFormResources.strRestartSystemQuestion_en;

                            DialogResult dlgResult = MessageBox.Show(strMessage, MsgBoxCaption,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                            if (DialogResult.Yes == dlgResult){
                                #region Restart computer
                                Byte tkpLength = 0;
                                Byte tkpReturnLength = 0;
                                TOKEN_PRIVILEGES tkpNew = new TOKEN_PRIVILEGES();
                                TOKEN_PRIVILEGES tkpPrevious = new TOKEN_PRIVILEGES();
                                bool result = false;

                                IntPtr Token = GetCurrentProcess();
                                IntPtr hToken = IntPtr.Zero;

                                OpenProcessToken(Token, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref hToken);

                                tkpNew.PrivilegeCount = 1;
                                tkpNew.Luid.HighPart = 0;
                                tkpNew.Luid.LowPart = 0;
                                tkpNew.Attributes = SE_PRIVILEGE_ENABLED;

                                // A null system name looks the privilege up on the local machine.
                                LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tkpNew.Luid);

                                // Marshal.SizeOf(TOKEN_PRIVILEGES) is 4 + 8 + 4 = 16 bytes, so the
                                // Byte casts cannot overflow while the struct holds one privilege.
                                tkpLength = (Byte)Marshal.SizeOf(tkpPrevious);
                                tkpReturnLength = (Byte)Marshal.SizeOf(tkpPrevious);

                                result = AdjustTokenPrivileges(hToken, false, ref tkpNew, tkpLength,
                                    ref tkpPrevious, ref tkpReturnLength);

                                // The reboot is attempted only when the shutdown privilege was
                                // enabled. ExitWindowsEx only starts the shutdown and returns, so
                                // execution still reaches the final Close.
                                if (result)
                                {
                                    mutexAppRunning.Close();
                                    // 0x00040000 | 0x00000001 | 0x80000000 = 0x80040001. The cast
                                    // to int below keeps the bits and gives -2147221503.
                                    UInt32 value = SHTDN_REASON_MAJOR_APPLICATION |
                                        SHTDN_REASON_MINOR_MAINTENANCE | SHTDN_REASON_FLAG_PLANNED;
                                    ExitWindowsEx(EWX_REBOOT, (int)value);
                                }
                                #endregion Restart computer
                            }
                        }                    
                    }
                    else
                    {
                        //
                        // The current Windows user is not administrator and therefore can't write access and write to C:\ and C:\Windows\Assembly of this machine.
                        // 1. For Windows Vista or higher tell the user to use our shortcut that launches the application with administrator privileges in any case or 
                        //      use right mouse button and "Run as Administrator"
                        // 2. For all other Windows versions this error message would be only informal - for the sake of completeness
                        //
                        if (WizardLanguageInfo.German == LocalizationHelper.WizardLanguage)
                            strMessage = UpdatePackage.Properties.UpdateWizardFormResources.strNotAdminUser_de;
                        else
                            strMessage = UpdatePackage.Properties.UpdateWizardFormResources.strNotAdminUser_en;

                        strMessage += "\r\n\r\n";

                        //
                        // 1. No admin but Windows XP or lower
                        //
                        if (Environment.OSVersion.Version.Major <= 5)
                        {
                            if (WizardLanguageInfo.German == LocalizationHelper.WizardLanguage)
                                strMessage += UpdatePackage.Properties.UpdateWizardFormResources.strRunAsAdminXPOrLower_de;
                            else
                                strMessage += UpdatePackage.Properties.UpdateWizardFormResources.strRunAsAdminXPOrLower_en;
                        }
                        //
                        // 2. No admin but Windows Vista or higher
                        //
                        else
                        {
                            if (WizardLanguageInfo.German == LocalizationHelper.WizardLanguage)
                                strMessage += UpdatePackage.Properties.UpdateWizardFormResources.strRunAsAdminVistaOrHigher_de;
                            else
                                strMessage += UpdatePackage.Properties.UpdateWizardFormResources.strRunAsAdminVistaOrHigher_en;
                        }

                        MessageBox.Show(strMessage, sUpdatePackageFileName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // This process owns the mutex here, so it is released before closing. The
                        // return skips the final Close.
                        mutexAppRunning.ReleaseMutex();
                        mutexAppRunning.Close();

                        return;
                    }
                }
                else
                {
                    // The mutex already existed, so this process does not own it. Calling
                    // ReleaseMutex would throw, so the mutex is only closed below.
                    if (WizardLanguageInfo.German == LocalizationHelper.WizardLanguage)
                        strMessage = UpdatePackage.Properties.UpdateWizardFormResources.strCloseLanteRa_de;
                    else
                        strMessage = UpdatePackage.Properties.UpdateWizardFormResources.strCloseLanteRa_en;

                    MessageBox.Show(strMessage, sUpdatePackageFileName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                //
                // All done - close mutex.
                //
                mutexAppRunning.Close();
            }
            catch (Exception e)
            { 
                // Any exception, including one from localization or mutex creation, ends the
                // program with its message shown under the file name.
                MessageBox.Show(e.Message, sUpdatePackageFileName, MessageBoxButtons.OK, MessageBoxIcon.Error); 
            }
        }
    }
}
