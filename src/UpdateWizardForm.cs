/*
 * Runs a four-page update wizard and, once the user starts the update, unpacks new files into a
 * staging folder, optionally backs up existing items, copies the staged tree over the install
 * folder, imports registry keys and runs NGen on the program's assemblies. Navigation goes through
 * ShowPage, which lets each page refuse to hide or show, while SetWizardButtons records the button
 * state that OnWizardNext checks before calling StartUpdate. StartUpdate prepares on the UI
 * thread, building the update and NGen lists and summing their counts into the progress maximum,
 * then hands off to a BackgroundWorker. DoWork runs backup, copy and finalize in that order,
 * sending one shared ProgressData object through ReportProgress, and RunWorkerCompleted re-enables
 * closing and deletes the _Temp_ folder. The flags m_UpdateStarted and m_UpdateFinished let the
 * closing handler refuse user closes while the work runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace UpdatePackage
{
    public class UpdateWizardForm : Form
    {
        #region Constants

        /// <summary>
        /// These values are passed to EnableMenuItem with the system menu handle; with MF_BYCOMMAND
        /// being zero, a grey or enable flag passed alone still names SC_CLOSE as a command, not a
        /// menu position.
        /// </summary>
        private const int MF_BYCOMMAND = 0;
        private const int MF_ENABLED = 0;
        private const int MF_GRAYED = 1;
        private const int SC_CLOSE = 61536;

        #endregion

        #region Fields

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Panel m_pnlButtons;
        private Button m_btnCancel;
        private Button m_btnNext;
        private Button m_btnBack;
        private Panel m_pnlPages;
        private PictureBox pictureBox1;
        private BackgroundWorker m_backgroundWorker;
        /// <summary>
        /// Set by ShowPage: the page last asked to hide, and below it the page last asked to show.
        /// </summary>
        private BasePageUC m_CurrentPage;
        private BasePageUC m_NextPage;
        private CreateBackupPageUC m_CreateBackupPageUC;
        /// <summary>
        /// One object filled on the worker thread and passed to every ReportProgress call;
        /// StartUpdate replaces it with a new instance just before the worker starts.
        /// </summary>
        private ProgressData m_ProgressData;
        private StartPageUC m_StartPageUC;
        private UpdateDirectoryPageUC m_UpdateDirectoryPageUC;
        private UpdateProgressPageUC m_UpdateProgressPageUC;
        /// <summary>
        /// The last value passed to SetWizardButtons, stored even when no case matched;
        /// OnWizardNext starts the update only while this is BackStartUpdateCancel.
        /// </summary>
        private WizardButtonsInfo m_WizardButtons;
        /// <summary>
        /// Set true on every path that ends an update, early exits in StartUpdate and
        /// RunWorkerCompleted alike; from then on the user may close the form again.
        /// </summary>
        private bool m_UpdateFinished;
        /// <summary>
        /// Result of the latest worker step; DoWork returns early when backup or copy leaves it
        /// false.
        /// </summary>
        private bool m_UpdateResult;
        /// <summary>
        /// Set at the start of StartUpdate and never cleared here; together with m_UpdateFinished
        /// it decides whether user closes are refused.
        /// </summary>
        private bool m_UpdateStarted;
        /// <summary>
        /// Index into m_colWizardPages of the page shown; -1 until the first successful ShowPage.
        /// </summary>
        private int m_CurrentPageIndex;
        /// <summary>
        /// Running counter raised once per reported item by CreateBackup, CopyAll and
        /// FinalizeUpdate and copied into ProgressData.ProgressValue; reset to zero just before the
        /// worker starts.
        /// </summary>
        private int m_CurrentProgressValue;
        /// <summary>
        /// Progress bar maximum, built up in StartUpdate from the backup, update and NGen item
        /// counts.
        /// </summary>
        private int m_FilesAndFoldersToProceed;
        /// <summary>
        /// Holds the target path of the file CopyAll copied most recently.
        /// </summary>
        private string m_TempFileName;
        /// <summary>
        /// Page order in this collection is the navigation order; Back and Next move one index at a
        /// time through it.
        /// </summary>
        public Collection<BasePageUC> m_colWizardPages;

        #endregion

        #region Imports

        /// <summary>
        /// With bRevert false, GetSystemMenu returns the window's own system menu handle, which
        /// StartUpdate and RunWorkerCompleted pass to EnableMenuItem to grey and re-enable its
        /// close command.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")] 
        public static extern int EnableMenuItem(IntPtr hWnd, int nIndex, int enable);

        #endregion

        #region Constructor

        public UpdateWizardForm()
        {
            // Must come first, because CreateWizardPages adds the pages into m_pnlPages, which
            // InitializeComponent creates.
            InitializeComponent();

            if (!DesignMode)
            {
                Icon = Properties.UpdateWizardFormResources.icoLanteRa;
                Globals.DetectAllUsersNcDir();
                // -1 means no page is shown, so the first ShowPage(0) skips the hide step and
                // cannot hit its equal-index early return.
                m_CurrentPageIndex = -1;
                CreateWizardPages();
                // Must follow CreateWizardPages, since both page fields are null before it; the
                // directory page then holds the backup page's NcInstallationDirectoryChanged
                // member.
                m_UpdateDirectoryPageUC.NcInstallationDirectoryChanged = m_CreateBackupPageUC.NcInstallationDirectoryChanged;
            }
        }

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a fixed 540 by 440 client area: a 50-pixel button strip docked at the bottom
        /// with a 1-pixel dark separator along its top, and a page panel filling the remaining 390
        /// pixels. Back starts hidden, and the worker is set to report progress with its three
        /// events wired to the handlers in the BackgroundWorker region.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_pnlButtons = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnNext = new System.Windows.Forms.Button();
            this.m_btnBack = new System.Windows.Forms.Button();
            this.m_pnlPages = new System.Windows.Forms.Panel();
            this.m_backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.m_pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // m_pnlButtons
            // 
            this.m_pnlButtons.BackColor = System.Drawing.Color.WhiteSmoke;
            this.m_pnlButtons.Controls.Add(this.pictureBox1);
            this.m_pnlButtons.Controls.Add(this.m_btnCancel);
            this.m_pnlButtons.Controls.Add(this.m_btnNext);
            this.m_pnlButtons.Controls.Add(this.m_btnBack);
            this.m_pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_pnlButtons.Location = new System.Drawing.Point(0, 390);
            this.m_pnlButtons.Name = "m_pnlButtons";
            this.m_pnlButtons.Size = new System.Drawing.Size(540, 50);
            this.m_pnlButtons.TabIndex = 1;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(540, 1);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(443, 15);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(85, 23);
            this.m_btnCancel.TabIndex = 2;
            this.m_btnCancel.Text = "&Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_btnNext
            // 
            this.m_btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnNext.Location = new System.Drawing.Point(352, 15);
            this.m_btnNext.Name = "m_btnNext";
            this.m_btnNext.Size = new System.Drawing.Size(85, 23);
            this.m_btnNext.TabIndex = 1;
            this.m_btnNext.Text = "&Next >";
            this.m_btnNext.UseVisualStyleBackColor = true;
            this.m_btnNext.Click += new System.EventHandler(this.m_btnNext_Click);
            // 
            // m_btnBack
            // 
            this.m_btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnBack.Location = new System.Drawing.Point(261, 15);
            this.m_btnBack.Name = "m_btnBack";
            this.m_btnBack.Size = new System.Drawing.Size(85, 23);
            this.m_btnBack.TabIndex = 0;
            this.m_btnBack.Text = "< &Back";
            this.m_btnBack.UseVisualStyleBackColor = true;
            this.m_btnBack.Visible = false;
            this.m_btnBack.Click += new System.EventHandler(this.m_btnBack_Click);
            // 
            // m_pnlPages
            // 
            this.m_pnlPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlPages.Location = new System.Drawing.Point(0, 0);
            this.m_pnlPages.Name = "m_pnlPages";
            this.m_pnlPages.Size = new System.Drawing.Size(540, 390);
            this.m_pnlPages.TabIndex = 0;
            // 
            // m_backgroundWorker
            // 
            this.m_backgroundWorker.WorkerReportsProgress = true;
            this.m_backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.m_backgroundWorker_DoWork);
            this.m_backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.m_backgroundWorker_ProgressChanged);
            this.m_backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.m_backgroundWorker_RunWorkerCompleted);
            // 
            // UpdateWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(540, 440);
            this.Controls.Add(this.m_pnlPages);
            this.Controls.Add(this.m_pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "LanteRa - Software Update Wizard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdateWizard_FormClosing);
            this.Load += new System.EventHandler(this.UpdateWizard_Load);
            this.m_pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Collection

        /// <summary>
        /// Exposes the same collection as m_colWizardPages; assigning a new one changes what
        /// ShowPage and the Back and Next bounds use, while the page fields keep the original page
        /// objects.
        /// </summary>
        public Collection<BasePageUC> colWizardPages
        {
            get { return m_colWizardPages; }
            set { m_colWizardPages = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Applies one of six button layouts and remembers it in m_WizardButtons. Each case changes
        /// only the properties it names, so earlier settings carry over: BackStartUpdateCancel
        /// relabels Next but leaves Back's visibility and Next's enabled state as they were, and
        /// Close keeps whatever caption Cancel already has. On the update path OnWizardNext sets
        /// CloseDisabled first, which gives Cancel the finish caption, and the later Close only
        /// re-enables it.
        /// </summary>
        public void SetWizardButtons(WizardButtonsInfo wizardButtons)
        {
            switch (wizardButtons)
            {
                case WizardButtonsInfo.NextCancel:
                    {
                        m_btnBack.Visible = false;
                        m_btnNext.Enabled = true;
                    }
                    break;
                case WizardButtonsInfo.BackNextDisabledCancel:
                    {
                        m_btnBack.Visible = true;
                        m_btnNext.Enabled = false;
                    }
                    break;
                case WizardButtonsInfo.BackNextCancel:
                    {
                        m_btnBack.Visible = true;
                        m_btnNext.Enabled = true;

                        // Only WizardLanguageInfo.German picks the German resource; every other
                        // language falls through to the English text, the same pattern each
                        // language switch in this class follows.
                        switch (LocalizationHelper.WizardLanguage)
                        {
                            case (WizardLanguageInfo.German):
                                {
                                    m_btnNext.Text = Properties.UpdateWizardFormResources.strBtnNext_de;
                                    break;
                                }
                            default:
                                {
                                    m_btnNext.Text = Properties.UpdateWizardFormResources.strBtnNext_en;
                                    break;
                                }
                        }
                    }
                    break;
                case WizardButtonsInfo.BackStartUpdateCancel:
                    {
                        switch (LocalizationHelper.WizardLanguage)
                        {
                            case (WizardLanguageInfo.German):
                                {
                                    m_btnNext.Text = Properties.UpdateWizardFormResources.strBtnStartUpdate_de;
                                    break;
                                }
                            default:
                                {
                                    m_btnNext.Text = Properties.UpdateWizardFormResources.strBtnStartUpdate_en;
                                    break;
                                }
                        }
                    }
                    break;
                case WizardButtonsInfo.Close:
                    {
                        m_btnBack.Visible = false;
                        m_btnNext.Visible = false;
                        m_btnCancel.Enabled = true;
                    }
                    break;
                case WizardButtonsInfo.CloseDisabled:
                    {
                        m_btnBack.Visible = false;
                        m_btnNext.Visible = false;
                        // Cancel stays disabled while the update runs; the Close layout re-enables
                        // it when the work ends or a preparation step fails.
                        m_btnCancel.Enabled = false;

                        switch (LocalizationHelper.WizardLanguage)
                        {
                            case (WizardLanguageInfo.German):
                                {
                                    m_btnCancel.Text = Properties.UpdateWizardFormResources.strBtnFinish_de;
                                    break;
                                }
                            default:
                                {
                                    m_btnCancel.Text = Properties.UpdateWizardFormResources.strBtnFinish_en;
                                    break;
                                }
                        }
                    }
                    break;
                default: break;
            }

            // Stored after the switch, so even a value matching no case becomes the remembered
            // state.
            m_WizardButtons = wizardButtons;
        }

        /// <summary>
        /// Switches to the page at index and returns true only when the old page's OnHide and the
        /// new page's OnShown both return true. Asking for the page already shown returns false
        /// without calling either. The old page is hidden as soon as its OnHide agrees, before the
        /// new page's OnShown is asked, and m_CurrentPageIndex moves only after OnShown agrees.
        /// </summary>
        public bool ShowPage(int index)
        {
            bool bMethodResult = false;

            // Equal index: no page is asked anything and the result is false.
            if (m_CurrentPageIndex.Equals(index))
            {
                return bMethodResult;
            }
            if (0 <= index && index - 1 <= m_colWizardPages.Count)
            {
                // With no page shown yet, there is nothing to hide and the hide step counts as
                // agreed.
                if (m_CurrentPageIndex != -1)
                {
                    m_CurrentPage = m_colWizardPages[m_CurrentPageIndex];
                    bMethodResult = m_CurrentPage.OnHide();

                    if (bMethodResult)
                    {
                        m_CurrentPage.Visible = false;
                    }
                }
                else
                {
                    bMethodResult = true;
                }

                if (bMethodResult)
                {
                    m_NextPage = m_colWizardPages[index];
                    // The new page may refuse here; it then stays invisible and m_CurrentPageIndex
                    // keeps its old value.
                    bMethodResult = m_NextPage.OnShown();

                    if (bMethodResult)
                    {
                        m_NextPage.Visible = true;
                        m_CurrentPageIndex = index;
                    }
                }
            }

            return bMethodResult;
        }

        /// <summary>
        /// Copies the whole source tree into targetDir, overwriting files of the same name, and
        /// does nothing when the two path strings are equal. File system exceptions pass through to
        /// CopyNewFiles, which turns them into false.
        /// </summary>
        void Copy(string sourceDir, string targetDir)
        {
            if (targetDir == sourceDir)
                return;

            DirectoryInfo sDir = new DirectoryInfo(sourceDir);
            DirectoryInfo tDir = new DirectoryInfo(targetDir);
            CopyAll(sDir, tDir);

        }

        /// <summary>
        /// Recursive worker for Copy: creates the target folder if absent, copies this folder's
        /// files, then descends into each subfolder. Only files raise the progress counter, so a
        /// tree of 3 files spread over 2 folders adds 3 to it. The FullName comparison repeats
        /// Copy's equality check at every level.
        /// </summary>
        void CopyAll(DirectoryInfo sourceDir, DirectoryInfo targetDir)
        {
            if (targetDir.FullName == sourceDir.FullName)
                return;

            if (!Directory.Exists(targetDir.FullName))
                Directory.CreateDirectory(targetDir.FullName);

            FileInfo[] files = sourceDir.GetFiles();
            for (int i = 0; i < files.Length; ++i)
            {
                // The counter rises and the report goes out before the copy, so the page names the
                // file about to be copied; with the 50 ms pause after each report, 100 files add
                // at least 5 seconds.
                m_CurrentProgressValue++;
                m_ProgressData.CurrentFile = files[i].FullName;
                m_ProgressData.ProgressValue = m_CurrentProgressValue;
                m_backgroundWorker.ReportProgress(0, m_ProgressData);
                System.Threading.Thread.Sleep(50);

                m_TempFileName = Path.Combine(targetDir.ToString(), files[i].Name);

                // Overwrite is true, so existing files in the install tree are replaced.
                files[i].CopyTo(m_TempFileName, true);
            }


            DirectoryInfo[] dirs = sourceDir.GetDirectories();
            for (int i = 0; i < dirs.Length; ++i)
            {
                DirectoryInfo diSourceSubDir = dirs[i];
                // CreateSubdirectory also succeeds when the folder already exists and returns it,
                // so repeated runs into the same tree keep working.
                DirectoryInfo nextTargetSubDir = targetDir.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        /// <summary>
        /// Copies the staging folder _Temp_\UpdateFiles over UpdateDirectory. Any exception stops
        /// the copy where it was and returns false; files copied up to then stay in place.
        /// </summary>
        private bool CopyNewFiles()
        {
            try
            {
                Copy(Path.Combine(UpdateConfiguration.UpdateDirectory, "_Temp_", "UpdateFiles"), UpdateConfiguration.UpdateDirectory);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on the worker thread. Creates the backup folder if needed, then mirrors two item
        /// lists into a program subfolder and a configuration subfolder below it. Each list item
        /// raises the progress counter once, whether it is a file, a folder or neither, so the
        /// steps match the counts StartUpdate added. Any exception shows a message box and returns
        /// false, and DoWork then stops before copying.
        /// </summary>
        private bool CreateBackup()
        {
            try
            {
                if (!Directory.Exists(UpdateConfiguration.BackupDirectory))
                {
                    // This extra step happens only when the folder is new, the same condition
                    // under which StartUpdate added one to the maximum.
                    m_CurrentProgressValue ++;
                    m_ProgressData.CurrentFile = UpdateConfiguration.BackupDirectory;
                    m_ProgressData.ProgressValue = m_CurrentProgressValue;
                    m_backgroundWorker.ReportProgress(0, m_ProgressData);
                    System.Threading.Thread.Sleep(50);

                    Directory.CreateDirectory(UpdateConfiguration.BackupDirectory);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            string strDestFile = string.Empty;
            string strDestDir = string.Empty;

            try
            {
                // Backup NC 6.0 Installationsverzeichnis (C:\Program Files\LanteRa 6.0)

                strDestDir = Path.Combine(UpdateConfiguration.BackupDirectory, Properties.UpdateWizardFormResources.strBackupDirProgram);
                Directory.CreateDirectory(strDestDir);

                foreach (string strSourceItem in UpdateConfiguration.alFilesToBackupFromNcInstallDir)
                {
                    if (File.Exists(strSourceItem))
                    {
                        // Removing the UpdateDirectory text leaves the item's path relative to the
                        // install folder, which is then placed below the program backup folder.
                        strDestFile = strSourceItem.Replace(UpdateConfiguration.UpdateDirectory, string.Empty);
                        strDestFile = Path.Combine(strDestDir, strDestFile);

                        // Parent folders of nested files are created first, because File.Copy
                        // requires the destination folder to exist.
                        string strDestDirTmp = Path.GetDirectoryName(strDestFile);

                        if (!Directory.Exists(strDestDirTmp))
                        {
                            Directory.CreateDirectory(strDestDirTmp);
                        }

                        // Overwrite is true, so a backup into a folder used before replaces older
                        // copies.
                        File.Copy(strSourceItem, strDestFile, true);
                    }
                    else if (Directory.Exists(strSourceItem))
                    {
                        // A listed folder is recreated empty; its contents are backed up only if
                        // they appear in the list themselves.
                        strDestFile = strSourceItem.Replace(UpdateConfiguration.UpdateDirectory, string.Empty);
                        strDestFile = Path.Combine(strDestDir, strDestFile);
                        Directory.CreateDirectory(strDestFile);
                    }

                    // Counted for every list item, including one that exists neither as file nor
                    // folder, so the count stays equal to the list length.
                    m_CurrentProgressValue++;
                    m_ProgressData.CurrentFile = strSourceItem;
                    m_ProgressData.ProgressValue = m_CurrentProgressValue;
                    m_backgroundWorker.ReportProgress(0, m_ProgressData);
                    System.Threading.Thread.Sleep(50);
                }

                // Backup AllUsers-Installationsverzeichnis (C:\Dokumente und Einstellungen\All Users\Anwendungsdaten\LanteRa 6.0)

                strDestDir = Path.Combine(UpdateConfiguration.BackupDirectory, Properties.UpdateWizardFormResources.strBackupDirConfigurations);
                Directory.CreateDirectory(strDestDir);

                foreach (string strSourceItem in UpdateConfiguration.alFilesToBackupFromNcConfigDir)
                {
                    if (File.Exists(strSourceItem))
                    {
                        // Configuration items are made relative to Globals.m_AllUsersProfileDir
                        // instead of the install folder, then handled like the program items
                        // above.
                        strDestFile = strSourceItem.Replace(Globals.m_AllUsersProfileDir, string.Empty);
                        strDestFile = Path.Combine(strDestDir, strDestFile);

                        string strDestDirTmp = Path.GetDirectoryName(strDestFile);

                        if (!Directory.Exists(strDestDirTmp))
                        {
                            Directory.CreateDirectory(strDestDirTmp);
                        }

                        File.Copy(strSourceItem, strDestFile, true);
                    }
                    else if (Directory.Exists(strSourceItem))
                    {
                        strDestFile = strSourceItem.Replace(Globals.m_AllUsersProfileDir, string.Empty);
                        strDestFile = Path.Combine(strDestDir, strDestFile);
                        Directory.CreateDirectory(strDestFile);
                    }

                    m_CurrentProgressValue++;
                    m_ProgressData.CurrentFile = strSourceItem;
                    m_ProgressData.ProgressValue = m_CurrentProgressValue;
                    m_backgroundWorker.ReportProgress(0, m_ProgressData);
                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the four pages in navigation order, so index 0 is the start page and index 3 the
        /// progress page; OnWizardNext treats the last index as the point where Next starts the
        /// update. Each page fills the page panel and starts hidden, and ShowPage makes one visible
        /// at a time.
        /// </summary>
        private void CreateWizardPages()
        {
            m_colWizardPages = new Collection<BasePageUC>();

            m_StartPageUC = new StartPageUC();
            // When the start page raises this event, UpdateLanguage recaptions the form and all
            // four pages.
            m_StartPageUC.LanguageChaged += new LanguageChagedDelegate(UpdateLanguage);
            m_StartPageUC.Dock = DockStyle.Fill;
            m_StartPageUC.Visible = false;
            m_colWizardPages.Add(m_StartPageUC);
            m_pnlPages.Controls.Add(m_StartPageUC);

            m_UpdateDirectoryPageUC = new UpdateDirectoryPageUC();
            m_UpdateDirectoryPageUC.Dock = DockStyle.Fill;
            m_UpdateDirectoryPageUC.Visible = false;
            m_colWizardPages.Add(m_UpdateDirectoryPageUC);
            m_pnlPages.Controls.Add(m_UpdateDirectoryPageUC);

            m_CreateBackupPageUC = new CreateBackupPageUC();
            m_CreateBackupPageUC.Dock = DockStyle.Fill;
            m_CreateBackupPageUC.Visible = false;
            m_colWizardPages.Add(m_CreateBackupPageUC);
            m_pnlPages.Controls.Add(m_CreateBackupPageUC);

            m_UpdateProgressPageUC = new UpdateProgressPageUC();
            m_UpdateProgressPageUC.Dock = DockStyle.Fill;
            m_UpdateProgressPageUC.Visible = false;
            m_colWizardPages.Add(m_UpdateProgressPageUC);
            m_pnlPages.Controls.Add(m_UpdateProgressPageUC);
        }

        /// <summary>
        /// Runs NGen once per entry of alNGenItems in list order, with the argument install
        /// followed by the quoted path, waiting for each run to end before the next. One Process
        /// object is reused for every start. Any exception returns false; otherwise the result is
        /// true.
        /// </summary>
        private bool FinalizeUpdate()
        {
            Process ngenExec = default(Process);

            try
            {
                ngenExec = new Process();
                ngenExec.StartInfo.CreateNoWindow = true;
                ngenExec.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // The NGen path comes from Globals.m_NGenFileLocation, which StartUpdate checks
                // through FindOutNgenExe; the user may still go on when that check fails.
                ngenExec.StartInfo.FileName = Globals.m_NGenFileLocation;
                ngenExec.StartInfo.UseShellExecute = false;

                foreach (string NGenItem in UpdateConfiguration.alNGenItems)
                {
                    // Reported before the run, so the page names the assembly NGen is working on.
                    m_CurrentProgressValue++;
                    m_ProgressData.CurrentFile = NGenItem;
                    m_ProgressData.ProgressValue = m_CurrentProgressValue;
                    m_backgroundWorker.ReportProgress(0, m_ProgressData);
                    System.Threading.Thread.Sleep(50);

                    // For an item C:\App\x.dll the arguments are install "C:\App\x.dll"; the
                    // quotes keep a path with spaces as one argument.
                    ngenExec.StartInfo.Arguments = @"install """ + NGenItem + @"""";
                    ngenExec.Start();
                    ngenExec.WaitForExit();
                }

                ngenExec.Close();
                ngenExec.Dispose();
            }
            catch
            {
                if (default(Process) != ngenExec)
                {
                    ngenExec.Close();
                    ngenExec.Dispose();
                }

                return false;
            }

            if (default(Process) != ngenExec)
            {
                ngenExec.Close();
                ngenExec.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Does nothing on the first page or while no page is shown.
        /// </summary>
        private void OnWizardBack()
        {
            if (0 < m_CurrentPageIndex)
            {
                ShowPage(m_CurrentPageIndex - 1);
            }
        }

        /// <summary>
        /// Before the last page, Next moves forward one page. On the last page it starts the update
        /// only while the button state is BackStartUpdateCancel, switching to CloseDisabled first
        /// so Back, Next and Cancel are out of reach while StartUpdate runs.
        /// </summary>
        private void OnWizardNext()
        {
            if (m_CurrentPageIndex < (m_colWizardPages.Count - 1))
            {
                ShowPage(m_CurrentPageIndex + 1);
            }
            else
            {
                if (WizardButtonsInfo.BackStartUpdateCancel == m_WizardButtons)
                {
                    SetWizardButtons(WizardButtonsInfo.CloseDisabled);

                    // The hourglass covers the part of StartUpdate that runs on the UI thread,
                    // including the wait for the unpacking process; StartUpdate sets the wait
                    // cursor itself after starting the worker.
                    using (HourglassCursor Hourglass = new HourglassCursor())
                    {
                        StartUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the update on the UI thread and then starts the background worker. Every early
        /// exit shows a message, switches to the Close layout, sets m_UpdateFinished and re-enables
        /// the system close command, leaving the same state RunWorkerCompleted leaves. Only the
        /// NGen check lets the user choose to go on instead of stopping.
        /// </summary>
        private void StartUpdate()
        {
            m_UpdateStarted = true;
            m_UpdateProgressPageUC.HideUpdatingTheSoftwareLabel();
            // Greys the close command on the system menu; the closing handler separately refuses
            // user closes while m_UpdateStarted is set and m_UpdateFinished is not.
            IntPtr hMenu = GetSystemMenu(Handle, false);
            EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);

            // Prüfen ob NGen.exe vorhanden ist!

            if (!Globals.FindOutNgenExe())
            {
                string strMsg;

                switch (LocalizationHelper.WizardLanguage)
                {
                    case (WizardLanguageInfo.German):
                        {
                            strMsg = string.Format(Properties.UpdateWizardFormResources.strNGenNotFound_de, Globals.m_NGenFileLocation);
                            break;
                        }
                    default:
                        {
                            strMsg = string.Format(Properties.UpdateWizardFormResources.strNGenNotFound_en, Globals.m_NGenFileLocation);
                            break;
                        }
                }

                // Yes continues the update even though NGen was not found; No ends it here.
                DialogResult msgBoxResult = MessageBox.Show(strMsg, Program.MsgBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

                if (DialogResult.No == msgBoxResult)
                {
                    SetWizardButtons(WizardButtonsInfo.Close);
                    m_UpdateFinished = true;
                    hMenu = GetSystemMenu(Handle, false);
                    EnableMenuItem(hMenu, SC_CLOSE, MF_ENABLED);
                    return;
                }
            }

            // Anzahl der zu bearbeitenen Ordner und Dateien ermitteln

            if (UpdateConfiguration.CreateBackup)
            {
                // Backup items are counted only when a backup is chosen, matching the steps
                // CreateBackup reports, including its step for creating a new backup folder.
                m_FilesAndFoldersToProceed = m_FilesAndFoldersToProceed + UpdateConfiguration.alFilesToBackupFromNcInstallDir.Count;
                m_FilesAndFoldersToProceed = m_FilesAndFoldersToProceed + UpdateConfiguration.alFilesToBackupFromNcConfigDir.Count;
                if (!Directory.Exists(UpdateConfiguration.BackupDirectory))
                    m_FilesAndFoldersToProceed++;
            }

            // Temporäres Verzeichnis "_Temp_" erstellen (wenn nicht existent)

            string strStartUpdateDir = Path.Combine(UpdateConfiguration.UpdateDirectory, "_Temp_", "UpdateFiles");

            // The staging folder is created if missing; a failure ends the update before anything
            // is unpacked.
            if (!Directory.Exists(strStartUpdateDir))
            {
                try
                {
                    Directory.CreateDirectory(strStartUpdateDir);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    SetWizardButtons(WizardButtonsInfo.Close);
                    m_UpdateFinished = true;
                    hMenu = GetSystemMenu(Handle, false);
                    EnableMenuItem(hMenu, SC_CLOSE, MF_ENABLED);
                    return;
                }
            }

            // UpdateFiles starten, um Dateien für das später stattfindendeUpdate vorzubereiten

            try
            {
                // The embedded UpdateFiles bytes are written to _Temp_\UpdateFiles.exe,
                // FileMode.Create replacing any earlier file, and that program is run hidden with
                // _Temp_ as its working folder; the file list built next reads whatever ends up in
                // _Temp_\UpdateFiles.
                string strCompressedFile = Path.Combine(UpdateConfiguration.UpdateDirectory, "_Temp_", "UpdateFiles.exe");

                using (FileStream fs = new FileStream(strCompressedFile, FileMode.Create))
                {
                    fs.Write(Properties.UpdateWizardFormResources.UpdateFiles, 0, Properties.UpdateWizardFormResources.UpdateFiles.Length);
                    fs.Flush();
                }

                Process UpdateFilesProcess = new Process();
                UpdateFilesProcess.StartInfo.FileName = Path.GetFullPath(strCompressedFile);
                UpdateFilesProcess.StartInfo.UseShellExecute = true;
                UpdateFilesProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                UpdateFilesProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(strCompressedFile) + Path.DirectorySeparatorChar;
                UpdateFilesProcess.Start();

                // Waits at most 600000 ms, which is 10 minutes; a process still running after that
                // is killed and the update ends.
                UpdateFilesProcess.WaitForExit(600000);

                if (!UpdateFilesProcess.HasExited)
                {
                    UpdateFilesProcess.Kill();
                    // Shows the default message text of a new OperationCanceledException.
                    MessageBox.Show(new OperationCanceledException().Message, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    SetWizardButtons(WizardButtonsInfo.Close);
                    m_UpdateFinished = true;
                    hMenu = GetSystemMenu(Handle, false);
                    EnableMenuItem(hMenu, SC_CLOSE, MF_ENABLED);
                    return;
                }

                UpdateFilesProcess.Close();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                SetWizardButtons(WizardButtonsInfo.Close);
                m_UpdateFinished = true;
                hMenu = GetSystemMenu(Handle, false);
                EnableMenuItem(hMenu, SC_CLOSE, MF_ENABLED);
                return;
            }

            // Dateiliste erstellen (zu aktualisierende Dateien)

            try
            {
                // Cleared first, so the list holds only items found in this staging tree.
                UpdateConfiguration.alUpdateItems.Clear();

                ArrayList alUpdateFolders = new ArrayList();
                alUpdateFolders.Add(strStartUpdateDir);
                // AllDirectories returns every nested folder, so together with the root added
                // first every folder of the staging tree is visited.
                string[] strUpdateSubFolders = Directory.GetDirectories(strStartUpdateDir, "*.*", SearchOption.AllDirectories);

                foreach (string strUpdateItem in strUpdateSubFolders)
                {
                    alUpdateFolders.Add(strUpdateItem);
                }

                string[] strTempUpdateFiles = null;

                foreach (string strUpdateFolders in alUpdateFolders)
                {
                    strTempUpdateFiles = Directory.GetFiles(strUpdateFolders);

                    // A folder with no entries at all is listed itself; otherwise only its own
                    // files are listed. A folder holding only subfolders adds nothing of its own,
                    // since those subfolders are visited separately. Example: a root with 2 files,
                    // an empty subfolder B and a subfolder C holding only subfolder D with 1 file
                    // gives 2 + 1 + 0 + 1 = 4 items.
                    if (0 == Directory.GetFileSystemEntries(strUpdateFolders).Length)
                    {
                        UpdateConfiguration.alUpdateItems.Add(strUpdateFolders);
                    }
                    else
                    {
                        foreach (string strTempUpdateItem in strTempUpdateFiles)
                        {
                            UpdateConfiguration.alUpdateItems.Add(strTempUpdateItem);
                        }
                    }
                }

                UpdateConfiguration.alUpdateItems.Sort();
                // The item count joins the backup count in the progress maximum.
                m_FilesAndFoldersToProceed = m_FilesAndFoldersToProceed + UpdateConfiguration.alUpdateItems.Count;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                SetWizardButtons(WizardButtonsInfo.Close);
                m_UpdateFinished = true;
                hMenu = GetSystemMenu(Handle, false);
                EnableMenuItem(hMenu, SC_CLOSE, MF_ENABLED);
                return;
            }

            // Dateiliste erstellen (Für NGen.exe)

            UpdateConfiguration.alNGenItems.Clear();
            // The NGen list is built from five file patterns, each matched twice: first in the
            // install folder, then in the top level of the staging folder. GetFiles without a
            // search option looks only at the folder itself, not at its subfolders.
            string strFileType = string.Empty;
            string strTempVar = string.Empty;

            try
            {
                // LanteRa.exe

                strFileType = @"LanteRa*.exe";
                string[] strLanteRaExe = Directory.GetFiles(UpdateConfiguration.UpdateDirectory, strFileType);

                // Matches of the first executable pattern in the install folder are taken only
                // when there are exactly two; any other count adds none from there, though staged
                // matches are still added below.
                if (2 == strLanteRaExe.Length)
                {
                    for (int i = 0; i < strLanteRaExe.Length; i++)
                    {
                        UpdateConfiguration.alNGenItems.Add(strLanteRaExe[i]);
                    }
                }

                strLanteRaExe = Directory.GetFiles(strStartUpdateDir, strFileType);

                for (int i = 0; i < strLanteRaExe.Length; i++)
                {
                    // A staged file _Temp_\UpdateFiles\X.exe maps to UpdateDirectory\X.exe, the
                    // path it will have after copying, and is added only if that path is not
                    // listed yet.
                    strTempVar = Path.Combine(UpdateConfiguration.UpdateDirectory, Path.GetFileName(strLanteRaExe[i]));

                    if (!UpdateConfiguration.alNGenItems.Contains(strTempVar))
                    {
                        UpdateConfiguration.alNGenItems.Add(strTempVar);
                    }
                }

                // NcFbVirt.exe

                strFileType = @"NcFbVirt*.exe";
                string[] strNcFbVirtExe = Directory.GetFiles(UpdateConfiguration.UpdateDirectory, strFileType);

                // These two executables are taken from the install folder only when exactly one
                // file matches.
                if (1 == strNcFbVirtExe.Length)
                {
                    UpdateConfiguration.alNGenItems.Add(strNcFbVirtExe[0]);
                }

                strNcFbVirtExe = Directory.GetFiles(strStartUpdateDir, strFileType);

                for (int i = 0; i < strNcFbVirtExe.Length; i++)
                {
                    strTempVar = Path.Combine(UpdateConfiguration.UpdateDirectory, Path.GetFileName(strNcFbVirtExe[i]));

                    if (!UpdateConfiguration.alNGenItems.Contains(strTempVar))
                    {
                        UpdateConfiguration.alNGenItems.Add(strTempVar);
                    }
                }

                // NcIoVirt.exe

                strFileType = @"NcIoVirt*.exe";
                string[] strNcIoVirtExe = Directory.GetFiles(UpdateConfiguration.UpdateDirectory, strFileType);

                if (1 == strNcIoVirtExe.Length)
                {
                    UpdateConfiguration.alNGenItems.Add(strNcIoVirtExe[0]);
                }

                strNcIoVirtExe = Directory.GetFiles(strStartUpdateDir, strFileType);

                for (int i = 0; i < strNcIoVirtExe.Length; i++)
                {
                    strTempVar = Path.Combine(UpdateConfiguration.UpdateDirectory, Path.GetFileName(strNcIoVirtExe[i]));

                    if (!UpdateConfiguration.alNGenItems.Contains(strTempVar))
                    {
                        UpdateConfiguration.alNGenItems.Add(strTempVar);
                    }
                }

                // LanteRa*.dll

                strFileType = @"LanteRa*.dll";
                // For the library patterns every match in the install folder is taken.
                string[] strLanteRaDll = Directory.GetFiles(UpdateConfiguration.UpdateDirectory, strFileType);

                if (0 < strLanteRaDll.Length)
                {
                    for (int i = 0; i < strLanteRaDll.Length; i++)
                    {
                        UpdateConfiguration.alNGenItems.Add(strLanteRaDll[i]);
                    }
                }

                strLanteRaDll = Directory.GetFiles(strStartUpdateDir, strFileType);

                for (int i = 0; i < strLanteRaDll.Length; i++)
                {
                    strTempVar = Path.Combine(UpdateConfiguration.UpdateDirectory, Path.GetFileName(strLanteRaDll[i]));

                    if (!UpdateConfiguration.alNGenItems.Contains(strTempVar))
                    {
                        UpdateConfiguration.alNGenItems.Add(strTempVar);
                    }
                }

                // Nc*UI.NET.dll

                strFileType = @"Nc*UI.NET.dll";
                string[] strNcxxUiDll = Directory.GetFiles(UpdateConfiguration.UpdateDirectory, strFileType);

                if (0 < strNcxxUiDll.Length)
                {
                    for (int i = 0; i < strNcxxUiDll.Length; i++)
                    {
                        UpdateConfiguration.alNGenItems.Add(strNcxxUiDll[i]);
                    }
                }

                strNcxxUiDll = Directory.GetFiles(strStartUpdateDir, strFileType);

                for (int i = 0; i < strNcxxUiDll.Length; i++)
                {
                    strTempVar = Path.Combine(UpdateConfiguration.UpdateDirectory, Path.GetFileName(strNcxxUiDll[i]));

                    if (!UpdateConfiguration.alNGenItems.Contains(strTempVar))
                    {
                        UpdateConfiguration.alNGenItems.Add(strTempVar);
                    }
                }

                // Sorted, so FinalizeUpdate processes the paths in sorted order.
                UpdateConfiguration.alNGenItems.Sort();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                SetWizardButtons(WizardButtonsInfo.Close);
                m_UpdateFinished = true;
                hMenu = GetSystemMenu(Handle, false);
                EnableMenuItem(hMenu, SC_CLOSE, MF_ENABLED);
                return;
            }

            // The progress maximum is the sum of backup items (only when a backup was chosen, with one
            // more for a new backup folder),
            // update items and NGen items. For example, 10 + 5 backup items, 122 update items and
            // 8 NGen items give 145.
            m_FilesAndFoldersToProceed = m_FilesAndFoldersToProceed + UpdateConfiguration.alNGenItems.Count;

            // Update-Vorgang starten (Backup, Kopieren, Abschließen)

            m_UpdateProgressPageUC.m_pbarUpdateProgress.Maximum = m_FilesAndFoldersToProceed;
            // The counter and a fresh ProgressData start from zero for this run, after the maximum
            // is set.
            m_CurrentProgressValue = 0;
            m_ProgressData = new ProgressData();

            // RunWorkerAsync returns at once; DoWork runs on a pool thread, while ProgressChanged
            // and RunWorkerCompleted are raised back on the UI thread that started it.
            m_backgroundWorker.RunWorkerAsync();

            // Stays the wait cursor until RunWorkerCompleted restores the default.
            Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// Sets the window caption and the three button captions for the current language, then
        /// asks each page to recaption itself. Runs from Load and whenever the start page raises
        /// its language event; Next always gets the plain next caption here.
        /// </summary>
        private void UpdateLanguage()
        {
            switch (LocalizationHelper.WizardLanguage)
            {
                case (WizardLanguageInfo.German):
                    {
                        Text = Properties.UpdateWizardFormResources.strWizardCaption_de;
                        m_btnBack.Text = Properties.UpdateWizardFormResources.strBtnBack_de;
                        m_btnNext.Text = Properties.UpdateWizardFormResources.strBtnNext_de;
                        m_btnCancel.Text = Properties.UpdateWizardFormResources.strBtnCancel_de;
                        break;
                    }
                default:
                    {
                        Text = Properties.UpdateWizardFormResources.strWizardCaption_en;
                        m_btnBack.Text = Properties.UpdateWizardFormResources.strBtnBack_en;
                        m_btnNext.Text = Properties.UpdateWizardFormResources.strBtnNext_en;
                        m_btnCancel.Text = Properties.UpdateWizardFormResources.strBtnCancel_en;
                        break;
                    }
            }

            m_StartPageUC.UpdateLanguage();
            m_UpdateDirectoryPageUC.UpdateLanguage();
            m_CreateBackupPageUC.UpdateLanguage();
            m_UpdateProgressPageUC.UpdateLanguage();
        }

        /// <summary>
        /// Writes the embedded AllRegistryKeys bytes to _Temp_\AllRegistryKeys.reg and runs
        /// regedt32.exe from the system folder with /s and the quoted file path, waiting at most
        /// 5000 ms. Any exception is swallowed, so this step never changes the update result;
        /// DoWork calls it only after a successful copy and before finalizing.
        /// </summary>
        private void UpdateRegistryKeys()
        {
            string strSourceDir = Path.Combine(UpdateConfiguration.UpdateDirectory, "_Temp_");
            string strSourceFile = Path.Combine(strSourceDir, @"AllRegistryKeys.reg");
            Process regEditExec = default(Process);

            try
            {
                using (FileStream fs = new FileStream(strSourceFile, FileMode.Create))
                {
                    fs.Write(Properties.UpdateWizardFormResources.AllRegistryKeys, 0, Properties.UpdateWizardFormResources.AllRegistryKeys.Length);
                    fs.Flush();
                }

                regEditExec = new Process();

                regEditExec.StartInfo.Arguments = string.Format(@"/s ""{0}""", strSourceFile);
                regEditExec.StartInfo.CreateNoWindow = true;
                regEditExec.StartInfo.FileName = Path.Combine(Environment.SystemDirectory, @"regedt32.exe");
                regEditExec.StartInfo.UseShellExecute = false;
                regEditExec.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                regEditExec.Start();

                // Returns after 5 seconds even if the process is still running; the finally block
                // then closes the handle without ending the process.
                regEditExec.WaitForExit(5000);
            }
            catch
            {
                // Do nothing!
            }
            finally
            {
                if (default(Process) != regEditExec)
                {
                    regEditExec.Close();
                    regEditExec.Dispose();
                }
            }
        }

        #endregion

        #region Events
        #region Form

        private void UpdateWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            switch (e.CloseReason)
            {
                // Application.Exit is always allowed to close the form.
                case CloseReason.ApplicationExitCall:
                    break;
                case CloseReason.UserClosing:
                case CloseReason.TaskManagerClosing:
                    {
                        // User and Task Manager closes are refused only between the start and the
                        // end of an update.
                        if (m_UpdateStarted && !m_UpdateFinished)
                        {
                            e.Cancel = true;
                        }
                    }
                    break;
                // A Windows shutdown closes the form even while an update runs.
                case CloseReason.WindowsShutDown:
                    // Do nothing!
                    break;
                default:
                    {
                        // Every other close reason, such as an owner or MDI parent closing, is
                        // always refused.
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Both about-update documents must use the "nc" namespace with the root element
        /// lantera_update.
        /// </summary>
        private void UpdateWizard_Load(object sender, EventArgs e)
        {
            // Parses the German and English about-update documents from embedded resources,
            // binding the prefix to the same namespace URI in both. Minimum version, update
            // version and date come from the German document only, while each description comes
            // from its own document. A missing node makes SelectSingleNode return null, so reading
            // InnerText throws, and the exception is rethrown out of Load.
            using (HourglassCursor Hourglass = new HourglassCursor())
            {
                try
                {
                    XmlDocument xmldocAboutUpdateDE = new XmlDocument();
                    XmlDocument xmldocAboutUpdateEN = new XmlDocument();
                    xmldocAboutUpdateDE.LoadXml(Properties.UpdateWizardFormResources.AboutUpdate_de);
                    xmldocAboutUpdateEN.LoadXml(Properties.UpdateWizardFormResources.AboutUpdate_en);

                    XmlNamespaceManager nsmgr_de = new XmlNamespaceManager(xmldocAboutUpdateDE.NameTable);
                    XmlNamespaceManager nsmgr_en = new XmlNamespaceManager(xmldocAboutUpdateEN.NameTable);
                    string strPrefix = "nc";
                    nsmgr_de.AddNamespace(strPrefix, "http://www.lantera.com/xml");
                    nsmgr_en.AddNamespace(strPrefix, "http://www.lantera.com/xml");

                    XmlNode rootNode_de = xmldocAboutUpdateDE.SelectSingleNode(strPrefix + ":lantera_update", nsmgr_de);
                    XmlNode rootNode_en = xmldocAboutUpdateEN.SelectSingleNode(strPrefix + ":lantera_update", nsmgr_en);

                    XmlNode minVersionNode = rootNode_de.SelectSingleNode(strPrefix + ":minimum_version", nsmgr_de);
                    UpdateConfiguration.MinimumVersion = minVersionNode.InnerText;

                    XmlNode updVersionNode = rootNode_de.SelectSingleNode(strPrefix + ":update_version", nsmgr_de);
                    UpdateConfiguration.UpdateVersion = updVersionNode.InnerText;

                    XmlNode updDateNode = rootNode_de.SelectSingleNode(strPrefix + ":update_date", nsmgr_de);
                    UpdateConfiguration.UpdateDate = updDateNode.InnerText;

                    XmlNode updDescDENode = rootNode_de.SelectSingleNode(strPrefix + ":update_description", nsmgr_de);
                    XmlNode updDescENNode = rootNode_en.SelectSingleNode(strPrefix + ":update_description", nsmgr_en);

                    UpdateConfiguration.UpdateDescription_de = updDescDENode.InnerText;
                    UpdateConfiguration.UpdateDescription_en = updDescENNode.InnerText;

                    // Captions are set after the descriptions are stored and before the first page
                    // is shown.
                    UpdateLanguage();
                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }

            // Runs after the hourglass is released and only when parsing succeeded; with
            // m_CurrentPageIndex at -1, it shows the start page.
            ShowPage(0);
        }

        #endregion
        #region BackgroundWorker

        /// <summary>
        /// Runs on the worker thread through three steps, each shown on the progress page by an
        /// icon and a label: square while waiting, right arrow while running, then an ok or failed
        /// icon. Every change is sent through ReportProgress with the same ProgressData object,
        /// followed by a 50 ms pause. A failed backup or copy returns at once, leaving later rows
        /// in their waiting state; a failed finalize still ends normally but without setting the
        /// restart flag.
        /// </summary>
        private void m_backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Initialize ProgressPage

            m_ProgressData.imgPicCreatingBackup = Properties.UpdateWizardFormResources.SquareEnabled16;
            m_ProgressData.imgPicCopyingNewFiles = Properties.UpdateWizardFormResources.SquareEnabled16;
            m_ProgressData.imgPicFinalizingUpdate = Properties.UpdateWizardFormResources.SquareEnabled16;

            switch (LocalizationHelper.WizardLanguage)
            {
                case (WizardLanguageInfo.German):
                    {
                        // The initial labels come from the progress page's resources; the running
                        // and result labels below come from the form's resources.
                        m_ProgressData.strLblCreatingBackup = Properties.UpdateProgressPageResources.strCreateBackup_de;
                        m_ProgressData.strLblCopyingNewFiles = Properties.UpdateProgressPageResources.strCopyNewFiles_de;
                        m_ProgressData.strLblFinalizingUpdate = Properties.UpdateProgressPageResources.strFinalizeUpdate_de;
                        break;
                    }
                default:
                    {
                        m_ProgressData.strLblCreatingBackup = Properties.UpdateProgressPageResources.strCreateBackup_en;
                        m_ProgressData.strLblCopyingNewFiles = Properties.UpdateProgressPageResources.strCopyNewFiles_en;
                        m_ProgressData.strLblFinalizingUpdate = Properties.UpdateProgressPageResources.strFinalizeUpdate_en;
                        break;
                    }
            }

            m_backgroundWorker.ReportProgress(0, m_ProgressData);
            System.Threading.Thread.Sleep(50);

            #region Create Backup

            // The backup choice is read from UpdateConfiguration.CreateBackup, the same flag
            // StartUpdate used when counting backup items.
            if (UpdateConfiguration.CreateBackup)
            {
                m_ProgressData.imgPicCreatingBackup = Properties.UpdateWizardFormResources.ArrowRightEnabled16;

                switch (LocalizationHelper.WizardLanguage)
                {
                    case (WizardLanguageInfo.German):
                        {
                            m_ProgressData.strLblCreatingBackup = Properties.UpdateWizardFormResources.strCreatingBackup_de;
                            break;
                        }
                    default:
                        {
                            m_ProgressData.strLblCreatingBackup = Properties.UpdateWizardFormResources.strCreatingBackup_en;
                            break;
                        }
                }

                m_backgroundWorker.ReportProgress(0, m_ProgressData);
                System.Threading.Thread.Sleep(50);

                m_UpdateResult = CreateBackup();

                if (m_UpdateResult)
                {
                    m_ProgressData.imgPicCreatingBackup = Properties.UpdateWizardFormResources.EventResultOkEnabled16;

                    switch (LocalizationHelper.WizardLanguage)
                    {
                        case (WizardLanguageInfo.German):
                            {
                                m_ProgressData.strLblCreatingBackup = Properties.UpdateWizardFormResources.strCreatingBackupSuccess_de;
                                break;
                            }
                        default:
                            {
                                m_ProgressData.strLblCreatingBackup = Properties.UpdateWizardFormResources.strCreatingBackupSuccess_en;
                                break;
                            }
                    }

                    m_backgroundWorker.ReportProgress(0, m_ProgressData);
                    System.Threading.Thread.Sleep(50);
                }
                else
                {
                    m_ProgressData.imgPicCreatingBackup = Properties.UpdateWizardFormResources.EventResultNokEnabled16;

                    switch (LocalizationHelper.WizardLanguage)
                    {
                        case (WizardLanguageInfo.German):
                            {
                                m_ProgressData.strLblCreatingBackup = Properties.UpdateWizardFormResources.strCreatingBackupFailed_de;
                                break;
                            }
                        default:
                            {
                                m_ProgressData.strLblCreatingBackup = Properties.UpdateWizardFormResources.strCreatingBackupFailed_en;
                                break;
                            }
                    }

                    m_backgroundWorker.ReportProgress(0, m_ProgressData);
                    System.Threading.Thread.Sleep(50);

                    // Returning here skips copying and finalizing; RunWorkerCompleted still runs.
                    return;
                }
            }
            else
            {
                // A skipped backup still shows the ok icon, with the skipped label.
                m_ProgressData.imgPicCreatingBackup = Properties.UpdateWizardFormResources.EventResultOkEnabled16;

                switch (LocalizationHelper.WizardLanguage)
                {
                    case (WizardLanguageInfo.German):
                        {
                            m_ProgressData.strLblCreatingBackup = Properties.UpdateWizardFormResources.strCreatingBackupSkipped_de;
                            break;
                        }
                    default:
                        {
                            m_ProgressData.strLblCreatingBackup = Properties.UpdateWizardFormResources.strCreatingBackupSkipped_en;
                            break;
                        }
                }

                m_backgroundWorker.ReportProgress(0, m_ProgressData);
                System.Threading.Thread.Sleep(50);
            }

            #endregion
            #region Copy New Files

            m_ProgressData.imgPicCopyingNewFiles = Properties.UpdateWizardFormResources.ArrowRightEnabled16;

            switch (LocalizationHelper.WizardLanguage)
            {
                case (WizardLanguageInfo.German):
                    {
                        m_ProgressData.strLblCopyingNewFiles = Properties.UpdateWizardFormResources.strCopyingNewFiles_de;
                        break;
                    }
                default:
                    {
                        m_ProgressData.strLblCopyingNewFiles = Properties.UpdateWizardFormResources.strCopyingNewFiles_en;
                        break;
                    }
            }

            m_backgroundWorker.ReportProgress(0, m_ProgressData);
            System.Threading.Thread.Sleep(50);

            // Copies the staged tree over the install folder.
            m_UpdateResult = CopyNewFiles();

            if (m_UpdateResult)
            {
                m_ProgressData.imgPicCopyingNewFiles = Properties.UpdateWizardFormResources.EventResultOkEnabled16;

                switch (LocalizationHelper.WizardLanguage)
                {
                    case (WizardLanguageInfo.German):
                        {
                            m_ProgressData.strLblCopyingNewFiles = Properties.UpdateWizardFormResources.strCopyingNewFilesSuccess_de;
                            break;
                        }
                    default:
                        {
                            m_ProgressData.strLblCopyingNewFiles = Properties.UpdateWizardFormResources.strCopyingNewFilesSuccess_en;
                            break;
                        }
                }

                m_backgroundWorker.ReportProgress(0, m_ProgressData);
                System.Threading.Thread.Sleep(50);
            }
            else
            {
                m_ProgressData.imgPicCopyingNewFiles = Properties.UpdateWizardFormResources.EventResultNokEnabled16;

                switch (LocalizationHelper.WizardLanguage)
                {
                    case (WizardLanguageInfo.German):
                        {
                            m_ProgressData.strLblCopyingNewFiles = Properties.UpdateWizardFormResources.strCopyingNewFilesFailed_de;
                            break;
                        }
                    default:
                        {
                            m_ProgressData.strLblCopyingNewFiles = Properties.UpdateWizardFormResources.strCopyingNewFilesFailed_en;
                            break;
                        }
                }

                m_backgroundWorker.ReportProgress(0, m_ProgressData);
                System.Threading.Thread.Sleep(50);

                return;
            }

            // The registry import runs only after a successful copy, and its outcome does not
            // affect m_UpdateResult.
            UpdateRegistryKeys();

           #endregion
            #region Finalize the Update

            m_ProgressData.imgPicFinalizingUpdate = Properties.UpdateWizardFormResources.ArrowRightEnabled16;

            switch (LocalizationHelper.WizardLanguage)
            {
                case (WizardLanguageInfo.German):
                    {
                        m_ProgressData.strLblFinalizingUpdate = Properties.UpdateWizardFormResources.strFinalizingUpdate_de;
                        break;
                    }
                default:
                    {
                        m_ProgressData.strLblFinalizingUpdate = Properties.UpdateWizardFormResources.strFinalizingUpdate_en;
                        break;
                    }
            }

            m_backgroundWorker.ReportProgress(0, m_ProgressData);
            System.Threading.Thread.Sleep(50);

            // Runs NGen over alNGenItems.
            m_UpdateResult = FinalizeUpdate();

            if (m_UpdateResult)
            {
                m_ProgressData.imgPicFinalizingUpdate = Properties.UpdateWizardFormResources.EventResultOkEnabled16;

                switch (LocalizationHelper.WizardLanguage)
                {
                    case (WizardLanguageInfo.German):
                        {
                            m_ProgressData.strLblFinalizingUpdate = Properties.UpdateWizardFormResources.strFinalizingUpdateSuccess_de;
                            break;
                        }
                    default:
                        {
                            m_ProgressData.strLblFinalizingUpdate = Properties.UpdateWizardFormResources.strFinalizingUpdateSuccess_en;
                            break;
                        }
                }

                m_backgroundWorker.ReportProgress(0, m_ProgressData);
                System.Threading.Thread.Sleep(50);

                // The restart flag is set only when finalizing succeeded.
                Globals.m_AskForSystemRestart = true;
            }
            else
            {
                m_ProgressData.imgPicFinalizingUpdate = Properties.UpdateWizardFormResources.EventResultNokEnabled16;

                switch (LocalizationHelper.WizardLanguage)
                {
                    case (WizardLanguageInfo.German):
                        {
                            m_ProgressData.strLblFinalizingUpdate = Properties.UpdateWizardFormResources.strFinalizingUpdateFailed_de;
                            break;
                        }
                    default:
                        {
                            m_ProgressData.strLblFinalizingUpdate = Properties.UpdateWizardFormResources.strFinalizingUpdateFailed_en;
                            break;
                        }
                }

                m_backgroundWorker.ReportProgress(0, m_ProgressData);
                System.Threading.Thread.Sleep(50);
            }

            #endregion
        }

        /// <summary>
        /// Runs on the UI thread and copies all eight ProgressData fields into the progress page's
        /// controls. ProgressValue must stay within the bar's range, whose maximum StartUpdate set,
        /// or the ProgressBar.Value setter throws ArgumentOutOfRangeException.
        /// </summary>
        private void m_backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            m_ProgressData = (ProgressData)e.UserState;

            m_UpdateProgressPageUC.m_picCreatingBackup.Image = m_ProgressData.imgPicCreatingBackup;
            m_UpdateProgressPageUC.m_lblCreatingBackup.Text = m_ProgressData.strLblCreatingBackup;
            m_UpdateProgressPageUC.m_picCopyingNewFiles.Image = m_ProgressData.imgPicCopyingNewFiles;
            m_UpdateProgressPageUC.m_lblCopyingNewFiles.Text = m_ProgressData.strLblCopyingNewFiles;
            m_UpdateProgressPageUC.m_picFinalizingUpdate.Image = m_ProgressData.imgPicFinalizingUpdate;
            m_UpdateProgressPageUC.m_lblFinalizingUpdate.Text = m_ProgressData.strLblFinalizingUpdate;
            m_UpdateProgressPageUC.m_lblCurrentFileInProgressValue.Text = m_ProgressData.CurrentFile;
            m_UpdateProgressPageUC.m_pbarUpdateProgress.Value = m_ProgressData.ProgressValue;
        }

        /// <summary>
        /// Runs after DoWork returns by any path, whether a step failed or not. It restores the
        /// cursor, fills the bar, switches to the Close layout, sets m_UpdateFinished and
        /// re-enables the system close command, after which the user may close the form. It then
        /// deletes the whole _Temp_ folder, with the staged files, the unpacker and the registry
        /// file, ignoring any error, and shows the finished message.
        /// </summary>
        private void m_backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Cursor = Cursors.Default;
            m_UpdateProgressPageUC.m_lblCurrentFileInProgressValue.Text = @"- - -";
            // The bar is filled to its maximum whatever value the counter reached.
            m_UpdateProgressPageUC.m_pbarUpdateProgress.Value = m_UpdateProgressPageUC.m_pbarUpdateProgress.Maximum;

            SetWizardButtons(WizardButtonsInfo.Close);
            m_UpdateFinished = true;
            IntPtr hMenu = GetSystemMenu(Handle, false);
            EnableMenuItem(hMenu, SC_CLOSE, MF_ENABLED);

            string strTempDir = Path.Combine(UpdateConfiguration.UpdateDirectory, @"_Temp_");

            try
            {
                if (Directory.Exists(strTempDir))
                {
                    Directory.Delete(strTempDir, true);
                }
            }
            catch
            {
                // Do nothing!
            }

            string strMsg;

            switch (LocalizationHelper.WizardLanguage)
            {
                case (WizardLanguageInfo.German):
                    {
                        strMsg = Properties.UpdateWizardFormResources.strUpdateFinished_de;
                        break;
                    }
                default:
                    {
                        strMsg = Properties.UpdateWizardFormResources.strUpdateFinished_en;
                        break;
                    }
            }

            MessageBox.Show(strMsg, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        #endregion
        #region Buttons

        private void m_btnCancel_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing with UserClosing, which is refused while an update runs.
            Close();
        }

        private void m_btnNext_Click(object sender, EventArgs e)
        {
            // Moves forward or, on the last page, may start the update.
            OnWizardNext();
        }

        private void m_btnBack_Click(object sender, EventArgs e)
        {
            OnWizardBack();
        }

        #endregion
        #endregion
    }
}
