namespace UpdatePackage
{
   using System;
   using System.Drawing;
   using System.IO;
   using System.Windows.Forms;

   /// <summary>The backup page: whether and where to back up the installation before it is updated.</summary>
   public class CreateBackupPageUC : BasePageUC
   {
      private Label    m_lblCreateBackupInfo;
      private CheckBox m_chkCreateBackup;
      private Label    m_lblBackupDirLabel;
      private Label    m_lblBackupDirValue;
      private Button   m_btnBrowse;
      private FolderBrowserDialog m_FolderBrowserDialog;

      #region Designer generated

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         m_lblCreateBackupInfo = new System.Windows.Forms.Label();
         m_chkCreateBackup = new System.Windows.Forms.CheckBox();
         m_lblBackupDirLabel = new System.Windows.Forms.Label();
         m_lblBackupDirValue = new System.Windows.Forms.Label();
         m_btnBrowse = new System.Windows.Forms.Button();
         m_FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
         this.SuspendLayout();
         // 
         // m_lblCreateBackupInfo
         // 
         this.m_lblCreateBackupInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblCreateBackupInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.m_lblCreateBackupInfo.Location = new System.Drawing.Point(25, 115);
         this.m_lblCreateBackupInfo.Name = "m_lblCreateBackupInfo";
         this.m_lblCreateBackupInfo.Size = new System.Drawing.Size(489, 36);
         this.m_lblCreateBackupInfo.TabIndex = 0;
         this.m_lblCreateBackupInfo.Text = "A backup lets you undo the update later.";
         // 
         // m_chkCreateBackup
         // 
         this.m_chkCreateBackup.AutoSize = true;
         this.m_chkCreateBackup.Checked = true;
         this.m_chkCreateBackup.CheckState = System.Windows.Forms.CheckState.Checked;
         this.m_chkCreateBackup.Location = new System.Drawing.Point(30, 158);
         this.m_chkCreateBackup.Name = "m_chkCreateBackup";
         this.m_chkCreateBackup.Size = new System.Drawing.Size(98, 17);
         this.m_chkCreateBackup.TabIndex = 1;
         this.m_chkCreateBackup.Text = "Create a backup";
         this.m_chkCreateBackup.UseVisualStyleBackColor = true;
         this.m_chkCreateBackup.CheckedChanged += new System.EventHandler(this.m_chkCreateBackup_CheckedChanged);
         // 
         // m_lblBackupDirLabel
         // 
         this.m_lblBackupDirLabel.AutoSize = true;
         this.m_lblBackupDirLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblBackupDirLabel.Location = new System.Drawing.Point(27, 190);
         this.m_lblBackupDirLabel.Name = "m_lblBackupDirLabel";
         this.m_lblBackupDirLabel.Size = new System.Drawing.Size(90, 13);
         this.m_lblBackupDirLabel.TabIndex = 2;
         this.m_lblBackupDirLabel.Text = "Backup directory:";
         // 
         // m_lblBackupDirValue
         // 
         this.m_lblBackupDirValue.BackColor = System.Drawing.Color.WhiteSmoke;
         this.m_lblBackupDirValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this.m_lblBackupDirValue.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblBackupDirValue.Location = new System.Drawing.Point(28, 207);
         this.m_lblBackupDirValue.Name = "m_lblBackupDirValue";
         this.m_lblBackupDirValue.Size = new System.Drawing.Size(395, 32);
         this.m_lblBackupDirValue.TabIndex = 3;
         // 
         // m_btnBrowse
         // 
         this.m_btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_btnBrowse.Location = new System.Drawing.Point(429, 206);
         this.m_btnBrowse.Name = "m_btnBrowse";
         this.m_btnBrowse.Size = new System.Drawing.Size(85, 23);
         this.m_btnBrowse.TabIndex = 4;
         this.m_btnBrowse.Text = "B&rowse...";
         this.m_btnBrowse.UseVisualStyleBackColor = true;
         this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
         // 
         // CreateBackupPageUC
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.m_btnBrowse);
         this.Controls.Add(this.m_lblBackupDirValue);
         this.Controls.Add(this.m_lblBackupDirLabel);
         this.Controls.Add(this.m_chkCreateBackup);
         this.Controls.Add(this.m_lblCreateBackupInfo);
         this.Name = "CreateBackupPageUC";
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion Designer generated

      /// <summary>The default constructor.</summary>
      public CreateBackupPageUC()
      {
         // Required for Windows Form Designer support

         InitializeComponent();

         if( !DesignMode )
         {
            m_chkCreateBackup.Checked = UpdateConfiguration.CreateBackup;
         }
      }

      /// <summary>Called if the page is shown.</summary>
      /// <returns>True, if the page can be shown.</returns>
      public override bool OnShown()
      {
         UpdateWizardButtons();
         return true;
      }

      /// <summary>Called to update the language of all labels.</summary>
      public void UpdateLanguage()
      {
         switch( LocalizationHelper.WizardLanguage )
         {
            case WizardLanguageInfo.German:
               m_lblCreateBackupInfo.Text = Properties.CreateBackupPageResources.strCreateBackupInfo_de;
               m_chkCreateBackup.Text     = Properties.CreateBackupPageResources.strCreateBackup_de;
               m_lblBackupDirLabel.Text   = Properties.CreateBackupPageResources.strBackupDirLabel_de;
               m_btnBrowse.Text           = Properties.CreateBackupPageResources.strBrowse_de;
               m_FolderBrowserDialog.Description = Properties.CreateBackupPageResources.strSelectBackupDir_de;
               break;
            default: // English
               m_lblCreateBackupInfo.Text = Properties.CreateBackupPageResources.strCreateBackupInfo_en;
               m_chkCreateBackup.Text     = Properties.CreateBackupPageResources.strCreateBackup_en;
               m_lblBackupDirLabel.Text   = Properties.CreateBackupPageResources.strBackupDirLabel_en;
               m_btnBrowse.Text           = Properties.CreateBackupPageResources.strBrowse_en;
               m_FolderBrowserDialog.Description = Properties.CreateBackupPageResources.strSelectBackupDir_en;
               break;
         }
      }

      /// <summary>Called by the directory page when an installation directory was chosen.<br/>
      /// Proposes a backup directory beside the installation and lists everything to back up.</summary>
      public void NcInstallationDirectoryChanged(object sender, EventArgs e)
      {
         string strInstallDir = UpdateConfiguration.UpdateDirectory.TrimEnd(Path.DirectorySeparatorChar);
         string strBackupDirName = String.Format("{0}{1}_{2:yyyy-MM-dd_HH-mm-ss}",
                                                 Properties.UpdateWizardFormResources.strBackupDirPrefix,
                                                 UpdateConfiguration.versionOldNcExe,
                                                 UpdateConfiguration.dtUpdateWizardWasCalled);
         ShowBackupDirectory(Path.Combine(Path.GetDirectoryName(strInstallDir), strBackupDirName));

         UpdateConfiguration.alFilesToBackupFromNcInstallDir.Clear();
         UpdateConfiguration.alFilesToBackupFromNcInstallDir.AddRange(
            Directory.GetFileSystemEntries(UpdateConfiguration.UpdateDirectory, "*", SearchOption.AllDirectories));
         UpdateConfiguration.alFilesToBackupFromNcConfigDir.Clear();
         if( null != Globals.m_AllUsersProfileDir && Directory.Exists(Globals.m_AllUsersProfileDir) )
         {
            UpdateConfiguration.alFilesToBackupFromNcConfigDir.AddRange(
               Directory.GetFileSystemEntries(Globals.m_AllUsersProfileDir, "*", SearchOption.AllDirectories));
         }
      }

      /// <summary>Lets the user choose whether to create a backup.</summary>
      private void m_chkCreateBackup_CheckedChanged(object sender, EventArgs e)
      {
         UpdateConfiguration.CreateBackup = m_chkCreateBackup.Checked;
         m_lblBackupDirLabel.Enabled = m_chkCreateBackup.Checked;
         m_lblBackupDirValue.Enabled = m_chkCreateBackup.Checked;
         m_btnBrowse.Enabled         = m_chkCreateBackup.Checked;
         UpdateWizardButtons();
      }

      /// <summary>Lets the user select the backup directory.</summary>
      private void m_btnBrowse_Click(object sender, EventArgs e)
      {
         // The dialog opens at the directory chosen so far.
         m_FolderBrowserDialog.SelectedPath = UpdateConfiguration.BackupDirectory;
         if( DialogResult.OK == m_FolderBrowserDialog.ShowDialog() )
         {
            ShowBackupDirectory(m_FolderBrowserDialog.SelectedPath);
            UpdateWizardButtons();
         }
      }

      /// <summary>Keeps the backup directory and shows it shortened to the width of its label.</summary>
      private void ShowBackupDirectory(string strBackupDirectory)
      {
         UpdateConfiguration.BackupDirectory = strBackupDirectory;
         string displayPath = String.Copy(strBackupDirectory);
         TextRenderer.MeasureText(displayPath, m_lblBackupDirValue.Font,
                                  new Size(m_lblBackupDirValue.Width - 1, 0),
                                  TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);
         m_lblBackupDirValue.Text = displayPath;
      }

      /// <summary>Next is enabled while no backup is wanted or a backup directory is set.</summary>
      private void UpdateWizardButtons()
      {
         if( !UpdateConfiguration.CreateBackup || 0 < UpdateConfiguration.BackupDirectory.Length )
         {
            SetWizardButtons(WizardButtonsInfo.BackNextCancel);
         }
         else
         {
            SetWizardButtons(WizardButtonsInfo.BackNextDisabledCancel);
         }
      }
   }
}
