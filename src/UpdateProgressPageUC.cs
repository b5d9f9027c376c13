/*
 * Shows update progress as three labelled steps with icons, the current file, and a progress bar
 * with a percentage label. OnShown resets the page each time it appears: step icons, step texts
 * chosen by backup setting and language, file text, bar value and wizard buttons. The percentage
 * label follows the bar through its ValueChanged handler, wired in the constructor. UpdateLanguage
 * rewrites the static label texts in German or English, and any language other than German gets
 * English.
 */
namespace UpdatePackage {
    using System;
    using System.Windows.Forms;
    using UpdatePackage.Properties;

    public partial class UpdateProgressPageUC : BasePageUC {
        public UpdateProgressPageUC() {
            this.InitializeComponent();
            
            // Hooks the bar so that each change of its value refreshes the percentage label.
            if ( !this.DesignMode ) {
                this.m_pbarUpdateProgress.ValueChanged += this.m_pbarUpdateProgress_ValueChanged;
            } 

        }

        /// <summary>
        /// Only the label's visibility changes; UpdateLanguage still sets its text.
        /// </summary>
        public void HideUpdatingTheSoftwareLabel() {
                this.m_lblUpdatingTheSoftware.Visible = false;
        }

        /// <summary>
        /// Leaving this page is never refused.
        /// </summary>
        public override bool OnHide() {
            return true;
        }

        public override bool OnShown() {
            // Resets all three step icons to the same image each time the page is shown.
            this.m_picCreatingBackup.Image   = UpdateWizardFormResources.SquareEnabled16;
            this.m_picCopyingNewFiles.Image  = UpdateWizardFormResources.SquareEnabled16;
            this.m_picFinalizingUpdate.Image = UpdateWizardFormResources.SquareEnabled16;

            // The first step's text states whether a backup will be made, in German for German and
            // in English otherwise.
            if(UpdateConfiguration.CreateBackup)
            {
                switch (LocalizationHelper.WizardLanguage)
                {
                    case WizardLanguageInfo.German:
                        this.m_lblCreatingBackup.Text = UpdateProgressPageResources.strCreateBackup_de;
                        break;
                    default:
                        this.m_lblCreatingBackup.Text = UpdateProgressPageResources.strCreateBackup_en;
                        break;
                }
            }
            else
            {
                switch (LocalizationHelper.WizardLanguage)
                {
                    case WizardLanguageInfo.German:
                        this.m_lblCreatingBackup.Text = UpdateProgressPageResources.strDontCreateBackup_de;
                        break;
                    default:
                        this.m_lblCreatingBackup.Text = UpdateProgressPageResources.strDontCreateBackup_en;
                        break;
                }
            }
            switch (LocalizationHelper.WizardLanguage)
            {
                case WizardLanguageInfo.German:
                    this.m_lblCopyingNewFiles.Text = UpdateProgressPageResources.strCopyNewFiles_de;
                    this.m_lblFinalizingUpdate.Text = UpdateProgressPageResources.strFinalizeUpdate_de;
                    break;
                default:
                    this.m_lblCopyingNewFiles.Text = UpdateProgressPageResources.strCopyNewFiles_en;
                    this.m_lblFinalizingUpdate.Text = UpdateProgressPageResources.strFinalizeUpdate_en;
                    break;
            }
            
            // Clears what a previous run left behind: placeholder text for the file and an empty
            // bar.
            this.m_lblCurrentFileInProgressValue.Text = "- - -";
            this.m_pbarUpdateProgress.Value = 0;

            // Offers Back, Start Update and Cancel through the parent wizard form.
            this.SetWizardButtons(WizardButtonsInfo.BackStartUpdateCancel);

            return true;
        }

        private void m_pbarUpdateProgress_ValueChanged(object sender, EventArgs e) {
            // Worked example: Value 37 with Maximum 120 gives 30.83, and the int cast truncates
            // this to "30%".
            double percentage      = (double) this.m_pbarUpdateProgress.Value
                                     / (double) this.m_pbarUpdateProgress.Maximum * 100.0;
            this.m_lblUpdateProgressPercentage.Text = ((int) percentage) + "%";
        }
        /// <summary>
        /// Sets the six static texts for the current language. The backup step always gets the
        /// create-backup wording, so calling this after OnShown replaces the no-backup wording that
        /// OnShown picks when backups are off.
        /// </summary>
        public void UpdateLanguage()
        {
            switch (LocalizationHelper.WizardLanguage)

            {
                case WizardLanguageInfo.German:
                    this.m_lblUpdatingTheSoftware.Text        = UpdateProgressPageResources.strUpdatingSoftware_de;
                    this.m_lblCreatingBackup.Text             = UpdateProgressPageResources.strCreateBackup_de;
                    this.m_lblCopyingNewFiles.Text            = UpdateProgressPageResources.strCopyNewFiles_de;
                    this.m_lblFinalizingUpdate.Text           = UpdateProgressPageResources.strFinalizeUpdate_de;
                    this.m_lblCurrentFileInProgressLabel.Text = UpdateProgressPageResources.strCurrentFile_de;
                    this.m_lblUpdateProgress.Text             = UpdateProgressPageResources.strUpdateProgress_de;
                    break;

                default:
                    this.m_lblUpdatingTheSoftware.Text        = UpdateProgressPageResources.strUpdatingSoftware_en;
                    this.m_lblCreatingBackup.Text             = UpdateProgressPageResources.strCreateBackup_en;
                    this.m_lblCopyingNewFiles.Text            = UpdateProgressPageResources.strCopyNewFiles_en;
                    this.m_lblFinalizingUpdate.Text           = UpdateProgressPageResources.strFinalizeUpdate_en;
                    this.m_lblCurrentFileInProgressLabel.Text = UpdateProgressPageResources.strCurrentFile_en;
                    this.m_lblUpdateProgress.Text             = UpdateProgressPageResources.strUpdateProgress_en;
                    break;
            }
        }
    }
}
