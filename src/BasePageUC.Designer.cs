namespace UpdatePackage
{
    using System.Windows.Forms;

    public partial class BasePageUC {
        private PictureBox m_picLogo;

        #region Component Designer generated code

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_picLogo = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize) (this.m_picLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // m_picLogo
            // 
            this.m_picLogo.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_picLogo.Location = new System.Drawing.Point(0, 0);
            this.m_picLogo.Name = "m_picLogo";
            this.m_picLogo.Size = new System.Drawing.Size(540, 90);
            this.m_picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.m_picLogo.TabIndex = 0;
            this.m_picLogo.TabStop = false;
            // 
            // BasePageUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.m_picLogo);
            this.Name = "BasePageUC";
            this.Size = new System.Drawing.Size(540, 390);
            ((System.ComponentModel.ISupportInitialize) (this.m_picLogo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
