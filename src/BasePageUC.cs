/*
 * Base wizard page: a white user control with a top logo, show and hide hooks for subclasses, and
 * a helper that passes button choices to the hosting wizard form.
 */
namespace UpdatePackage {
    using System.ComponentModel;
    using System.Windows.Forms;
    using UpdatePackage.Properties;

    public partial class BasePageUC : UserControl {
        public PictureBox picLogo {
            get { return this.m_picLogo; }
        }

        public BasePageUC() {
            this.InitializeComponent();

            // Outside the designer, this loads the logo image and starts the page hidden.
            if ( LicenseManager.UsageMode != LicenseUsageMode.Designtime ) {
                this.m_picLogo.Image = UpdateWizardFormResources.LanteRaUpdate_Logo;
             
                this.Visible = false;
            }
        }

        public virtual bool OnHide() {
            // nothing here yet
            return true;
        }

        public virtual bool OnShown() {
            // nothing here yet
            return true;
        }

        public void SetWizardButtons(WizardButtonsInfo wizardButtons) {
            // Does nothing when there is no parent form; a parent of any type other than
            // UpdateWizardForm fails the cast.
            if (null != this.ParentForm) {
                ((UpdateWizardForm) this.ParentForm).SetWizardButtons(wizardButtons);
            } 
        }
    }
}
