/*
 * Shared wizard types: interop structs that Program passes by reference to LookupPrivilegeValue
 * and AdjustTokenPrivileges to enable the shutdown privilege before rebooting, plus UI enum,
 * delegate and progress data.
 */
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace UpdatePackage
{
    public enum WizardButtonsInfo : int { NextCancel  = 0, BackNextDisabledCancel, BackNextCancel, BackStartUpdateCancel, Close, CloseDisabled };


    public delegate void LanguageChagedDelegate();

    /// <summary>
    /// Sequential layout keeps the field order as declared, which the native calls rely on when
    /// they read the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LUID
    {
        public uint LowPart;
        public int HighPart;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TOKEN_PRIVILEGES
    {
        /// <summary>
        /// Program sets this to 1, matching the single Luid and Attributes pair that follows.
        /// </summary>
        public uint PrivilegeCount;
        public LUID Luid;
        public uint Attributes;
    }

    public struct ProgressData
    {
        public Image imgPicCopyingNewFiles;
        public Image imgPicCreatingBackup;
        public Image imgPicFinalizingUpdate;
        public string strLblCopyingNewFiles;
        public string strLblCreatingBackup;
        public string strLblFinalizingUpdate;
        public bool DisplayProgressBarControls;
        public int ProgressValue;
        public string CurrentFile;
    }
}
