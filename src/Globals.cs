using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

namespace UpdatePackage
{
    /// <summary>
    /// This Part of the class contains the shared directory constants and functions.
    /// </summary>
    public static class Globals
    {
        #region all users profile Dir
        [DllImport("shell32.dll", SetLastError = false)]
        private static extern Int32 SHGetFolderPath(
            IntPtr ptr1,
            Int32 flags,
            IntPtr ptr2,
            UInt32 val,
            StringBuilder path);

        // Filled by DetectAllUsersNcDir().
        public static string m_AllUsersProfileDir = null;
        //------------------------------------------------------------------
        /// <summary>
        /// Detect the current location of the folder where the NC executable has been installed now and later.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        //CSIDL_COMMON_DOCUMENTS	=46,
        //(1 << 15);	// combine with CSIDL_ value to force create on SHGetFolderPath -> SHGFP_TYPE_DEFAULT
        //0:SHGFP_TYPE_CURRENT, 1:SHGFP_TYPE_DEFAULT
        /// </remarks>
        public static void DetectAllUsersNcDir()
        {
            int CSIDL_COMMON_DOCUMENTS = 46;
            // Makes the shell create the folder if it does not exist yet.
            int CSIDL_FLAG_CREATE = 0x8000; // (1 << 15);
            UInt32 SHGFP_TYPE_CURRENT = 0; // value for  flags parameter

            StringBuilder path = new StringBuilder(256);

            int hResult = SHGetFolderPath(IntPtr.Zero,
                                            CSIDL_COMMON_DOCUMENTS | CSIDL_FLAG_CREATE,
                                            IntPtr.Zero, SHGFP_TYPE_CURRENT, path);
            // 0 is S_OK. On any failure m_AllUsersProfileDir keeps its previous value, which is
            // null at start.
            if (0 == hResult)
            {
                // The result ends with a separator: "<common documents>\<name>\<version>\".
                path.AppendFormat("{2}{0}{2}{1}{2}", 
                    UpdatePackage.Properties.UpdateWizardFormResources.strDefaultNcDirName, 
                    UpdatePackage.Properties.UpdateWizardFormResources.strDefaultNcMajorMinorVersionString, Path.DirectorySeparatorChar);
                m_AllUsersProfileDir = path.ToString();
            }
        }
        #endregion all users profile Dir
        #region NGen
        // Global variables filled by FindOutNgenExe().
        public static string m_NGenFileLocation = "ngen.exe"; // set default value
        //--------------------------------------------------------------------
        // Global variables.
        public static bool m_AskForSystemRestart = false;
        //--------------------------------------------------------------
        [DllImport("mscoree.dll")]
        private static extern int GetCORSystemDirectory([MarshalAs(UnmanagedType.LPWStr)] StringBuilder pbuffer, int cchBuffer, ref int dwlength); 
        //------------------------------------------------------------------
        /// <summary>
        /// Detect the current location of the folder where the NGen.exe installation utility resides.
        /// </summary>
        /// <returns></returns>
        public static bool FindOutNgenExe()
        {
            // Returns false on any exception or when ngen.exe is missing. When the file is
            // missing, m_NGenFileLocation already holds the combined path, not the default.
            try{
                // NGen.exe - it exists in the directory that holds the CLR installation.
                const int cchBuffer = 260;
                StringBuilder pbuffer = new StringBuilder(cchBuffer);
                int dwlength = cchBuffer;
                // Gives the directory of the runtime loaded into this process, so the bitness of
                // this process decides which ngen.exe is found.
                GetCORSystemDirectory(pbuffer, cchBuffer, ref dwlength);
                string strCommonLanguageRuntimeInstallationDir = pbuffer.ToString();
                // Path.Combine works whether or not the returned directory ends with a separator.
                m_NGenFileLocation = System.IO.Path.Combine(strCommonLanguageRuntimeInstallationDir, "ngen.exe");
                if (!System.IO.File.Exists(m_NGenFileLocation))
                    return false;
            }
            catch{
                return false;
            }
            return true;
        }
        #endregion NGen
    }
}
