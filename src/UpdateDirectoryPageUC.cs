/*
 * A wizard page where the user chooses the installation folder to update, reads the version of
 * CaldeTec.exe found there, and enables Next only when the update package suits that version. Load
 * preselects Program Files\LanteRa 6.0 if that folder exists, and the Browse button replaces it.
 * Both paths write UpdateConfiguration.UpdateDirectory, keep the full path in the directory
 * label's Tag and a shortened copy in its Text, and call UpdateFileVersionInfo to fill m_fviNcExe
 * and UpdateConfiguration.versionOldNcExe. They then raise NcInstallationDirectoryChanged and call
 * UpdateWizardButtons. UpdateWizardButtons runs IsConfigurationValid against
 * UpdateConfiguration.UpdateVersion and MinimumVersion, which must be set before the page loads.
 */
namespace UpdatePackage
{
   using System;
   using System.Diagnostics;
   using System.Drawing;
   using System.IO;
   using System.Text.RegularExpressions;
   using System.Windows.Forms;

   /// <summary>The update directory page used at the update.</summary>
   public class UpdateDirectoryPageUC : BasePageUC
   {
      private Label   m_lblSelectDirectory;
      private Button  m_btnBrowse;
      private Label   m_lblCurrentVersionLabel;
      private Label   m_lblCurrentVersionVersion;
      private Label   m_lblCurrentVersionDate;
      private Label   m_lblUpdateVersionLabel;
      private Label   m_lblUpdateVersionVersion;
      private Label   m_lblUpdateVersionDate;
      private Label   m_lblDirectoryLabel;
      private FolderBrowserDialog m_FolderBrowserDialog;
      private PictureBox m_picError;
      private Label m_lblError;
      /// <summary>
      /// Text shows the path shortened to the label width; Tag holds the full path, which
      /// IsConfigurationValid reads.
      /// </summary>
      private Label m_lblDirectoryValue;

      /// <summary>Happens if the NC installation directory has changed.</summary>
      public EventHandler NcInstallationDirectoryChanged;

      /// <summary>The file version info of the NC executable.</summary>
      private FileVersionInfo m_fviNcExe;

      /// <summary>The regular expression to evalute the LanteRa main version.</summary>
      private Regex m_RegExVersionNumber;
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if( disposing && (components != null) )
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Designer generated

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         m_lblSelectDirectory = new System.Windows.Forms.Label();
         m_btnBrowse = new System.Windows.Forms.Button();
         m_lblCurrentVersionLabel = new System.Windows.Forms.Label();
         m_lblCurrentVersionVersion = new System.Windows.Forms.Label();
         m_lblCurrentVersionDate = new System.Windows.Forms.Label();
         m_lblUpdateVersionLabel = new System.Windows.Forms.Label();
         m_lblUpdateVersionVersion = new System.Windows.Forms.Label();
         m_lblUpdateVersionDate = new System.Windows.Forms.Label();
         m_lblDirectoryLabel = new System.Windows.Forms.Label();
         m_FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
         m_picError = new System.Windows.Forms.PictureBox();
         m_lblError = new System.Windows.Forms.Label();
         m_lblDirectoryValue = new System.Windows.Forms.Label();
         ((System.ComponentModel.ISupportInitialize)(m_picError)).BeginInit();
         this.SuspendLayout();
         // 
         // m_lblSelectDirectory
         // 
         this.m_lblSelectDirectory.AutoSize = true;
         this.m_lblSelectDirectory.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblSelectDirectory.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.m_lblSelectDirectory.Location = new System.Drawing.Point(25, 115);
         this.m_lblSelectDirectory.Name = "m_lblSelectDirectory";
         this.m_lblSelectDirectory.Size = new System.Drawing.Size(372, 16);
         this.m_lblSelectDirectory.TabIndex = 0;
         this.m_lblSelectDirectory.Text = "Please select the LanteRa installation you want to update.";
         // 
         // m_btnBrowse
         // 
         this.m_btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.m_btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_btnBrowse.Location = new System.Drawing.Point(429, 166);
         this.m_btnBrowse.Name = "m_btnBrowse";
         this.m_btnBrowse.Size = new System.Drawing.Size(85, 23);
         this.m_btnBrowse.TabIndex = 3;
         this.m_btnBrowse.Text = "B&rowse...";
         this.m_btnBrowse.UseVisualStyleBackColor = true;
         this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
         // 
         // m_lblCurrentVersionLabel
         // 
         this.m_lblCurrentVersionLabel.AutoSize = true;
         this.m_lblCurrentVersionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblCurrentVersionLabel.Location = new System.Drawing.Point(29, 212);
         this.m_lblCurrentVersionLabel.Name = "m_lblCurrentVersionLabel";
         this.m_lblCurrentVersionLabel.Size = new System.Drawing.Size(81, 13);
         this.m_lblCurrentVersionLabel.TabIndex = 4;
         this.m_lblCurrentVersionLabel.Text = "Current version:";
         // 
         // m_lblCurrentVersionVersion
         // 
         this.m_lblCurrentVersionVersion.AutoSize = true;
         this.m_lblCurrentVersionVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblCurrentVersionVersion.Location = new System.Drawing.Point(144, 212);
         this.m_lblCurrentVersionVersion.Name = "m_lblCurrentVersionVersion";
         this.m_lblCurrentVersionVersion.Size = new System.Drawing.Size(22, 13);
         this.m_lblCurrentVersionVersion.TabIndex = 5;
         this.m_lblCurrentVersionVersion.Text = "- - -";
         // 
         // m_lblCurrentVersionDate
         // 
         this.m_lblCurrentVersionDate.AutoSize = true;
         this.m_lblCurrentVersionDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblCurrentVersionDate.Location = new System.Drawing.Point(204, 212);
         this.m_lblCurrentVersionDate.Name = "m_lblCurrentVersionDate";
         this.m_lblCurrentVersionDate.Size = new System.Drawing.Size(22, 13);
         this.m_lblCurrentVersionDate.TabIndex = 6;
         this.m_lblCurrentVersionDate.Text = "- - -";
         // 
         // m_lblUpdateVersionLabel
         // 
         this.m_lblUpdateVersionLabel.AutoSize = true;
         this.m_lblUpdateVersionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblUpdateVersionLabel.ForeColor = System.Drawing.Color.Blue;
         this.m_lblUpdateVersionLabel.Location = new System.Drawing.Point(29, 232);
         this.m_lblUpdateVersionLabel.Name = "m_lblUpdateVersionLabel";
         this.m_lblUpdateVersionLabel.Size = new System.Drawing.Size(82, 13);
         this.m_lblUpdateVersionLabel.TabIndex = 7;
         this.m_lblUpdateVersionLabel.Text = "Update version:";
         // 
         // m_lblUpdateVersionVersion
         // 
         this.m_lblUpdateVersionVersion.AutoSize = true;
         this.m_lblUpdateVersionVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblUpdateVersionVersion.ForeColor = System.Drawing.Color.Blue;
         this.m_lblUpdateVersionVersion.Location = new System.Drawing.Point(144, 232);
         this.m_lblUpdateVersionVersion.Name = "m_lblUpdateVersionVersion";
         this.m_lblUpdateVersionVersion.Size = new System.Drawing.Size(22, 13);
         this.m_lblUpdateVersionVersion.TabIndex = 8;
         this.m_lblUpdateVersionVersion.Text = "- - -";
         // 
         // m_lblUpdateVersionDate
         // 
         this.m_lblUpdateVersionDate.AutoSize = true;
         this.m_lblUpdateVersionDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblUpdateVersionDate.ForeColor = System.Drawing.Color.Blue;
         this.m_lblUpdateVersionDate.Location = new System.Drawing.Point(204, 232);
         this.m_lblUpdateVersionDate.Name = "m_lblUpdateVersionDate";
         this.m_lblUpdateVersionDate.Size = new System.Drawing.Size(22, 13);
         this.m_lblUpdateVersionDate.TabIndex = 9;
         this.m_lblUpdateVersionDate.Text = "- - -";
         // 
         // m_lblDirectoryLabel
         // 
         this.m_lblDirectoryLabel.AutoSize = true;
         this.m_lblDirectoryLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblDirectoryLabel.Location = new System.Drawing.Point(27, 150);
         this.m_lblDirectoryLabel.Name = "m_lblDirectoryLabel";
         this.m_lblDirectoryLabel.Size = new System.Drawing.Size(103, 13);
         this.m_lblDirectoryLabel.TabIndex = 1;
         this.m_lblDirectoryLabel.Text = "Installation directory:";
         // 
         // m_FolderBrowserDialog
         // 
         this.m_FolderBrowserDialog.ShowNewFolderButton = false;
         // 
         // m_picError
         // 
         this.m_picError.Location = new System.Drawing.Point(30, 271);
         this.m_picError.Name = "m_picError";
         this.m_picError.Size = new System.Drawing.Size(32, 32);
         this.m_picError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
         this.m_picError.TabIndex = 10;
         this.m_picError.TabStop = false;
         // 
         // m_lblError
         // 
         this.m_lblError.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblError.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.m_lblError.Location = new System.Drawing.Point(68, 278);
         this.m_lblError.Name = "m_lblError";
         this.m_lblError.Size = new System.Drawing.Size(446, 52);
         this.m_lblError.TabIndex = 10;
         this.m_lblError.Text = "This update is not suitable for the selected LanteRa installation,\r\nit require" +
             "s at least LanteRa version 6.0.38 (Service Pack 1).";
         // 
         // m_lblDirectoryValue
         // 
         this.m_lblDirectoryValue.BackColor = System.Drawing.Color.WhiteSmoke;
         this.m_lblDirectoryValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this.m_lblDirectoryValue.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblDirectoryValue.Location = new System.Drawing.Point(28, 167);
         this.m_lblDirectoryValue.Name = "m_lblDirectoryValue";
         this.m_lblDirectoryValue.Size = new System.Drawing.Size(395, 32);
         this.m_lblDirectoryValue.TabIndex = 2;
         this.m_lblDirectoryValue.Text = "";
         // 
         // UpdateDirectoryPageUC
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.m_lblDirectoryValue);
         this.Controls.Add(this.m_lblError);
         this.Controls.Add(this.m_picError);
         this.Controls.Add(this.m_lblDirectoryLabel);
         this.Controls.Add(this.m_lblUpdateVersionDate);
         this.Controls.Add(this.m_lblUpdateVersionVersion);
         this.Controls.Add(this.m_lblUpdateVersionLabel);
         this.Controls.Add(this.m_lblCurrentVersionDate);
         this.Controls.Add(this.m_lblCurrentVersionVersion);
         this.Controls.Add(this.m_lblCurrentVersionLabel);
         this.Controls.Add(this.m_lblSelectDirectory);
         this.Controls.Add(this.m_btnBrowse);
         this.Name = "UpdateDirectoryPageUC";
         this.Load += new System.EventHandler(this.UpdateDirectoryPageUC_Load);
         this.Controls.SetChildIndex(this.m_btnBrowse, 0);
         this.Controls.SetChildIndex(this.m_lblSelectDirectory, 0);
         this.Controls.SetChildIndex(this.m_lblCurrentVersionLabel, 0);
         this.Controls.SetChildIndex(this.m_lblCurrentVersionVersion, 0);
         this.Controls.SetChildIndex(this.m_lblCurrentVersionDate, 0);
         this.Controls.SetChildIndex(this.m_lblUpdateVersionLabel, 0);
         this.Controls.SetChildIndex(this.m_lblUpdateVersionVersion, 0);
         this.Controls.SetChildIndex(this.m_lblUpdateVersionDate, 0);
         this.Controls.SetChildIndex(this.m_lblDirectoryLabel, 0);
         this.Controls.SetChildIndex(this.m_picError, 0);
         this.Controls.SetChildIndex(this.m_lblError, 0);
         this.Controls.SetChildIndex(this.m_lblDirectoryValue, 0);
         ((System.ComponentModel.ISupportInitialize)(this.m_picError)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion Designer generated

      /// <summary>Called if the page is loaded.<br/>
      /// Shows the update version and preselects the default installation directory.</summary>
      private void UpdateDirectoryPageUC_Load(object sender, EventArgs e)
      {
         string sMainVersion_Update = m_RegExVersionNumber.Match(UpdateConfiguration.UpdateVersion).Value;
         m_lblUpdateVersionVersion.Text = sMainVersion_Update;
         m_lblUpdateVersionDate.Text    = UpdateConfiguration.UpdateDate;
         string defaultDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "LanteRa 6.0");
         m_FolderBrowserDialog.SelectedPath = defaultDirectory;
         if( Directory.Exists(defaultDirectory) )
         {
            // UpdateDirectory gets a trailing separator while Tag keeps the path without one; both
            // are later passed to Path.Combine, so either form resolves to the same file.
            UpdateConfiguration.UpdateDirectory = defaultDirectory + Path.DirectorySeparatorChar;
            m_lblDirectoryValue.Tag = defaultDirectory;
            // shorten the path to the width of the label
            string displayPath = String.Copy(UpdateConfiguration.UpdateDirectory);
            // With ModifyString, TextRenderer rewrites the passed string in place to the
            // ellipsized form, so it measures a copy and leaves
            // UpdateConfiguration.UpdateDirectory intact.
            TextRenderer.MeasureText(displayPath, m_lblDirectoryValue.Font,
                                     new Size(m_lblDirectoryValue.Width - 1, 0),
                                     TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);
            m_lblDirectoryValue.Text = displayPath;
            UpdateFileVersionInfo(false);
            // Raised here even when no version info could be read, unlike the Browse path, which
            // raises it only when UpdateFileVersionInfo returns true.
            NcInstallationDirectoryChanged(null, null);
         }
         // Runs even when the default folder is missing, so the Next button starts disabled and
         // the empty-directory error is shown.
         UpdateWizardButtons();
      }

      /// <summary>Lets the user select the installation directory.</summary>
      private void m_btnBrowse_Click(object sender, EventArgs e)
      {
         // Opens the dialog at the current selection rather than at the default folder.
         m_FolderBrowserDialog.SelectedPath = UpdateConfiguration.UpdateDirectory;
         if( DialogResult.OK == m_FolderBrowserDialog.ShowDialog() )
         {
            if( UpdateConfiguration.UpdateDirectory != m_FolderBrowserDialog.SelectedPath )
            {
               // Appending the separator keeps UpdateDirectory in the same trailing-separator form
               // that Load stores.
               if( !m_FolderBrowserDialog.SelectedPath.EndsWith(Path.DirectorySeparatorChar.ToString()) )
               {
                  m_FolderBrowserDialog.SelectedPath = m_FolderBrowserDialog.SelectedPath + Path.DirectorySeparatorChar.ToString();
               }
               UpdateConfiguration.UpdateDirectory = m_FolderBrowserDialog.SelectedPath;
               m_lblDirectoryValue.Tag = UpdateConfiguration.UpdateDirectory;
               // shorten the path to the width of the label
               string displayPath = String.Copy(UpdateConfiguration.UpdateDirectory);
               TextRenderer.MeasureText(displayPath, m_lblDirectoryValue.Font,
                                        new Size(m_lblDirectoryValue.Width - 1, 0),
                                        TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);
               m_lblDirectoryValue.Text = displayPath;
               // Errors are shown in message boxes here, and the change event fires only if the
               // executable was found and read.
               if( UpdateFileVersionInfo(true) )
               {
                  NcInstallationDirectoryChanged(null, null);
               }
            }
            // Buttons and the error display are refreshed after any confirmed dialog, even if the
            // path did not change.
            UpdateWizardButtons();
            // Moves focus forward from the Browse button, then once more from whichever control
            // became active.
            this.ParentForm.SelectNextControl(m_btnBrowse, true, true, true, true);
            this.ParentForm.SelectNextControl(this.ParentForm.ActiveControl, true, true, true, true);
         }
      }

      private System.ComponentModel.IContainer components = null;

      /// <summary>The default constructor.</summary>
      public UpdateDirectoryPageUC()
      {
         // Required for Windows Form Designer support

         InitializeComponent();

         if( !DesignMode )
         {
            m_picError.Image = UpdatePackage.Properties.UpdateWizardFormResources.EventResultNokEnabled32;
            // Takes the first run of three or four dot-separated digit groups. For example,
            // "LanteRa 6.0.40 SP2" gives "6.0.40".
            m_RegExVersionNumber = new Regex("[0-9]+[.][0-9]+[.][0-9]+([.][0-9]+)?");
         }
      }

      /// <summary>Called if the page is hidden.</summary>
      /// <returns>True, if the page can be hidden.</returns>
      public override bool OnHide()
      {
         return true;
      }

      /// <summary>Called if the page is shown.</summary>
      /// <returns>True, if the page can be shown.</returns>
      public override bool OnShown()
      {
         UpdateWizardButtons();
         // With no directory chosen yet, for example when the default folder is missing, focus
         // goes to Browse.
         if( 0 == m_lblDirectoryValue.Text.Length )
         {
            m_btnBrowse.Select();
         }
         return true;
      }

      /// <summary>Called to update the language of all labels.</summary>
      public void UpdateLanguage()
      {
         // Any language other than German falls through to the English texts.
         switch( LocalizationHelper.WizardLanguage )
         {
            case WizardLanguageInfo.German:
               m_lblSelectDirectory.Text     = Properties.UpdateDirectoryPageResources.strSelectDirectory_de;
               m_lblDirectoryLabel.Text      = Properties.UpdateDirectoryPageResources.strDirectoryLabel_de;
               m_btnBrowse.Text              = Properties.UpdateDirectoryPageResources.strBrowse_de;
               // the version info
               m_lblCurrentVersionLabel.Text = Properties.UpdateDirectoryPageResources.strCurrentVersionLabel_de;
               m_lblUpdateVersionLabel.Text  = Properties.UpdateDirectoryPageResources.strUpdateVersionLabel_de;
               // This sets the unformatted template; IsConfigurationValid rewrites the error text
               // with MinimumVersion on its next run.
               m_lblError.Text               = Properties.UpdateDirectoryPageResources.strUpdateNotForSelectedVersion_de;
               m_FolderBrowserDialog.Description = Properties.UpdateDirectoryPageResources.strSelectDirectory_de;
               break;
            default: // English
               m_lblSelectDirectory.Text     = Properties.UpdateDirectoryPageResources.strSelectDirectory_en;
               m_lblDirectoryLabel.Text      = Properties.UpdateDirectoryPageResources.strDirectoryLabel_en;
               m_btnBrowse.Text              = Properties.UpdateDirectoryPageResources.strBrowse_en;
               // the version info
               m_lblCurrentVersionLabel.Text = Properties.UpdateDirectoryPageResources.strCurrentVersionLabel_en;
               m_lblUpdateVersionLabel.Text  = Properties.UpdateDirectoryPageResources.strUpdateVersionLabel_en;
               m_lblError.Text               = Properties.UpdateDirectoryPageResources.strUpdateNotForSelectedVersion_en;
               m_FolderBrowserDialog.Description = Properties.UpdateDirectoryPageResources.strSelectDirectory_en;
               break;
         }
      }

      /// <summary>Checks if all necessary data are valid.</summary>
      private bool IsConfigurationValid()
      {
         // A null or empty Tag means no folder has been chosen yet.
         if( (null == m_lblDirectoryValue.Tag) || (0 == ((string)m_lblDirectoryValue.Tag).Length) )
         {
            switch( LocalizationHelper.WizardLanguage )
            {
               case WizardLanguageInfo.German:
                  m_lblError.Text = Properties.UpdateDirectoryPageResources.strNoDestinationDirDefined_de;
                  break;
               default: // English
                  m_lblError.Text = Properties.UpdateDirectoryPageResources.strNoDestinationDirDefined_en;
                  break;
            }
            m_picError.Visible = true;
            m_lblError.Visible = true;
            return false;
         }
         // The executable is looked up again because the file may have been removed after
         // UpdateFileVersionInfo read it.
         if( !File.Exists(Path.Combine((string)m_lblDirectoryValue.Tag, "CaldeTec.exe")) )
         {
            switch( LocalizationHelper.WizardLanguage )
            {
               case WizardLanguageInfo.German:
                  m_lblError.Text = Properties.UpdateDirectoryPageResources.strNoNcExeFileFound_de;
                  break;
               default: // English
                  m_lblError.Text = Properties.UpdateDirectoryPageResources.strNoNcExeFileFound_en;
                  break;
            }
            m_picError.Visible = true;
            m_lblError.Visible = true;
            return false;
         }
         // Fails without touching the error text or its visibility, so whatever was shown before
         // stays.
         if( null == m_fviNcExe)
         {
            return false;
         }
         // Default error text for every version check below; only the older-than branch replaces
         // it.
         switch( LocalizationHelper.WizardLanguage )
         {
            case WizardLanguageInfo.German:
               m_lblError.Text = String.Format(Properties.UpdateDirectoryPageResources.strUpdateNotForSelectedVersion_de, UpdateConfiguration.MinimumVersion);
               break;
            default: // English
               m_lblError.Text = String.Format(Properties.UpdateDirectoryPageResources.strUpdateNotForSelectedVersion_en, UpdateConfiguration.MinimumVersion);
               break;
         }
         // The installed version is taken from the product version parts of the executable.
         int fvi_Nc_MajorPartVersion = m_fviNcExe.ProductMajorPart;
         int fvi_Nc_MinorPartVersion = m_fviNcExe.ProductMinorPart;
         int fvi_Nc_BuildPartVersion = m_fviNcExe.ProductBuildPart;
         // UpdateVersion, and MinimumVersion below, must contain a three- or four-part dotted
         // number; otherwise Match yields an empty string and the Version constructor throws.
         string sMainVersion_Update   = m_RegExVersionNumber.Match(UpdateConfiguration.UpdateVersion).Value;
         Version MainVersionUpdate = new Version(sMainVersion_Update);
         // On the first used digits we must be equal ...
         if( MainVersionUpdate.Major != fvi_Nc_MajorPartVersion )
         {
            // ... except that the new update is older than the version on the system.
            if( MainVersionUpdate < new Version(m_fviNcExe.FileMajorPart, m_fviNcExe.FileMinorPart, m_fviNcExe.FileBuildPart) )
            {
               switch( LocalizationHelper.WizardLanguage )
               {
                  case WizardLanguageInfo.German:
                     m_lblError.Text = String.Format(Properties.UpdateDirectoryPageResources.strUpdateOlderThanSelectedVersion_de, UpdateConfiguration.MinimumVersion);
                     break;
                  default: // English
                     m_lblError.Text = String.Format(Properties.UpdateDirectoryPageResources.strUpdateOlderThanSelectedVersion_en, UpdateConfiguration.MinimumVersion);
                     break;
               }
            }
            // A major mismatch always fails; the branch above only chooses which message is shown.
            m_picError.Visible = true;
            m_lblError.Visible = true;
            return false;
         }
         // The update may not target an older minor line, e.g. update 6.0.x on installed 6.1.y is
         // rejected.
         if( MainVersionUpdate.Minor < fvi_Nc_MinorPartVersion )
         {
            m_picError.Visible = true;
            m_lblError.Visible = true;
            return false;
         }
         //// BUILD
         string sMainVersion_MinUpdate   = m_RegExVersionNumber.Match(UpdateConfiguration.MinimumVersion).Value;
         // Only major, minor and build of MinimumVersion are compared; a fourth part is ignored.
         Version MinMainVersionUpdate = new Version(sMainVersion_MinUpdate);
         // The installed version must be at least MinimumVersion. For example, with minimum
         // 6.0.38, an installed 6.0.30 is rejected and 6.0.40 or 6.1.10 passes.
         if( new Version(fvi_Nc_MajorPartVersion, fvi_Nc_MinorPartVersion, fvi_Nc_BuildPartVersion) < new Version(MinMainVersionUpdate.Major, MinMainVersionUpdate.Minor, MinMainVersionUpdate.Build) )
         {
            m_picError.Visible = true;
            m_lblError.Visible = true;
            return false;
         }
         // With equal minor parts, the update build must not be below the installed build. For
         // example, installed 6.0.40 with update 6.0.45 passes, installed 6.0.50 with update
         // 6.0.45 is rejected, and installed 6.0.50 with update 6.1.10 passes.
         if( (MainVersionUpdate.Minor == fvi_Nc_MinorPartVersion) && (MainVersionUpdate.Build < fvi_Nc_BuildPartVersion) )
         {
            m_picError.Visible = true;
            m_lblError.Visible = true;
            return false;
         }
         // All checks passed, so the error icon and text are hidden.
         m_picError.Visible = false;
         m_lblError.Visible = false;
         return true;
      }

      /// <summary>Updates the file version info.</summary>
      /// <param name="showErrors">Show error messages if this is wanted.</param>
      private bool UpdateFileVersionInfo(bool showErrors)
      {
         // Cleared first so info from a previously selected folder cannot survive a failed read.
         m_fviNcExe = null;
         string filename = Path.Combine(UpdateConfiguration.UpdateDirectory, "CaldeTec.exe");
         if( !File.Exists(filename) )
         {
            if( showErrors )
            {
               string error;
               switch( LocalizationHelper.WizardLanguage )
               {
                  case WizardLanguageInfo.German:
                     error = Properties.UpdateDirectoryPageResources.strNoNcExeFileFound_de;
                     break;
                  default: // English
                     error = Properties.UpdateDirectoryPageResources.strNoNcExeFileFound_en;
                     break;
               }
               MessageBox.Show(error, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // versionOldNcExe is not reset on this path and keeps any earlier value.
            m_lblCurrentVersionVersion.Text = "- - -";
            m_lblCurrentVersionDate.Text    = "- - -";
            return false;
         }
         else
         {
            try
            {
               m_fviNcExe = FileVersionInfo.GetVersionInfo(filename);
               m_lblCurrentVersionVersion.Text = String.Format("{0}.{1}.{2}",
                                                               m_fviNcExe.ProductMajorPart,
                                                               m_fviNcExe.ProductMinorPart,
                                                               m_fviNcExe.ProductBuildPart);
               // The date is the file's last write time, not a field of the version resource.
               m_lblCurrentVersionDate.Text = File.GetLastWriteTime(filename).ToString("yyyy-MM-dd");
               UpdateConfiguration.versionOldNcExe = new Version(m_fviNcExe.ProductMajorPart,
                                                                 m_fviNcExe.ProductMinorPart,
                                                                 m_fviNcExe.ProductBuildPart);
            }
            catch( Exception ex )
            {
               // With showErrors false the exception is swallowed and the method still returns
               // true, leaving m_fviNcExe null if GetVersionInfo itself failed.
               if( showErrors )
               {
                  MessageBox.Show(ex.Message, Program.MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                  return false;
               }
            }
         }
         return true;
      }

      /// <summary>Updates the buttons on the button panel.</summary>
      private void UpdateWizardButtons()
      {
         // IsConfigurationValid also shows or hides the error icon and text, so each button
         // refresh updates the error display as well.
         if( IsConfigurationValid() )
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
