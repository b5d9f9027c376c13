namespace UpdatePackage
{
   using System;
   using System.Drawing;
   using System.Drawing.Printing;
   using System.Windows.Forms;

   /// <summary>The start page of the update: welcome texts, the update's description, printing and the language flags.</summary>
   public class StartPageUC : BasePageUC
   {
      private Label   m_lblWelcome;
      private Label   m_lblUpdateTime;
      private Label   m_lblUpdateWarning;
      private Label   m_lblAboutUpdate;
      private TextBox m_txtUpdateDescription;
      private Button  m_btnPrint;
      private Button  m_btnFlagDe;
      private Button  m_btnFlagEn;
      private PrintDocument m_PrintDocument;
      private PrintDialog   m_PrintDialog;

      /// <summary>Happens when the user chooses another wizard language.</summary>
      public event LanguageChagedDelegate LanguageChaged;

      /// <summary>The description being printed and the position the next page starts at.</summary>
      private string m_strPrintText = string.Empty;
      private int    m_iPrintCharIndex;

      #region Designer generated

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         m_lblWelcome = new System.Windows.Forms.Label();
         m_lblUpdateTime = new System.Windows.Forms.Label();
         m_lblUpdateWarning = new System.Windows.Forms.Label();
         m_lblAboutUpdate = new System.Windows.Forms.Label();
         m_txtUpdateDescription = new System.Windows.Forms.TextBox();
         m_btnPrint = new System.Windows.Forms.Button();
         m_btnFlagDe = new System.Windows.Forms.Button();
         m_btnFlagEn = new System.Windows.Forms.Button();
         m_PrintDocument = new System.Drawing.Printing.PrintDocument();
         m_PrintDialog = new System.Windows.Forms.PrintDialog();
         this.SuspendLayout();
         // 
         // m_lblWelcome
         // 
         this.m_lblWelcome.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblWelcome.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.m_lblWelcome.Location = new System.Drawing.Point(25, 100);
         this.m_lblWelcome.Name = "m_lblWelcome";
         this.m_lblWelcome.Size = new System.Drawing.Size(489, 64);
         this.m_lblWelcome.TabIndex = 0;
         this.m_lblWelcome.Text = "With this update wizard you can update the application.";
         // 
         // m_lblUpdateTime
         // 
         this.m_lblUpdateTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblUpdateTime.Location = new System.Drawing.Point(27, 168);
         this.m_lblUpdateTime.Name = "m_lblUpdateTime";
         this.m_lblUpdateTime.Size = new System.Drawing.Size(487, 28);
         this.m_lblUpdateTime.TabIndex = 1;
         this.m_lblUpdateTime.Text = "Depending on the size of the update pack, the update process may take a few minutes...";
         // 
         // m_lblUpdateWarning
         // 
         this.m_lblUpdateWarning.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblUpdateWarning.ForeColor = System.Drawing.Color.Red;
         this.m_lblUpdateWarning.Location = new System.Drawing.Point(27, 198);
         this.m_lblUpdateWarning.Name = "m_lblUpdateWarning";
         this.m_lblUpdateWarning.Size = new System.Drawing.Size(487, 28);
         this.m_lblUpdateWarning.TabIndex = 2;
         this.m_lblUpdateWarning.Text = "It is always recommended to back up the software versions to be updated.";
         // 
         // m_lblAboutUpdate
         // 
         this.m_lblAboutUpdate.AutoSize = true;
         this.m_lblAboutUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_lblAboutUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.m_lblAboutUpdate.Location = new System.Drawing.Point(27, 232);
         this.m_lblAboutUpdate.Name = "m_lblAboutUpdate";
         this.m_lblAboutUpdate.Size = new System.Drawing.Size(110, 13);
         this.m_lblAboutUpdate.TabIndex = 3;
         this.m_lblAboutUpdate.Text = "About this update";
         // 
         // m_txtUpdateDescription
         // 
         this.m_txtUpdateDescription.BackColor = System.Drawing.Color.WhiteSmoke;
         this.m_txtUpdateDescription.Location = new System.Drawing.Point(28, 250);
         this.m_txtUpdateDescription.Multiline = true;
         this.m_txtUpdateDescription.Name = "m_txtUpdateDescription";
         this.m_txtUpdateDescription.ReadOnly = true;
         this.m_txtUpdateDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
         this.m_txtUpdateDescription.Size = new System.Drawing.Size(486, 98);
         this.m_txtUpdateDescription.TabIndex = 4;
         this.m_txtUpdateDescription.TabStop = false;
         // 
         // m_btnPrint
         // 
         this.m_btnPrint.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.m_btnPrint.Location = new System.Drawing.Point(28, 356);
         this.m_btnPrint.Name = "m_btnPrint";
         this.m_btnPrint.Size = new System.Drawing.Size(160, 23);
         this.m_btnPrint.TabIndex = 5;
         this.m_btnPrint.Text = "&Print update script";
         this.m_btnPrint.UseVisualStyleBackColor = true;
         this.m_btnPrint.Click += new System.EventHandler(this.m_btnPrint_Click);
         // 
         // m_btnFlagDe
         // 
         this.m_btnFlagDe.Location = new System.Drawing.Point(448, 356);
         this.m_btnFlagDe.Name = "m_btnFlagDe";
         this.m_btnFlagDe.Size = new System.Drawing.Size(30, 23);
         this.m_btnFlagDe.TabIndex = 6;
         this.m_btnFlagDe.UseVisualStyleBackColor = true;
         this.m_btnFlagDe.Click += new System.EventHandler(this.m_btnFlag_Click);
         // 
         // m_btnFlagEn
         // 
         this.m_btnFlagEn.Location = new System.Drawing.Point(484, 356);
         this.m_btnFlagEn.Name = "m_btnFlagEn";
         this.m_btnFlagEn.Size = new System.Drawing.Size(30, 23);
         this.m_btnFlagEn.TabIndex = 7;
         this.m_btnFlagEn.UseVisualStyleBackColor = true;
         this.m_btnFlagEn.Click += new System.EventHandler(this.m_btnFlag_Click);
         // 
         // m_PrintDocument
         // 
         this.m_PrintDocument.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.m_PrintDocument_BeginPrint);
         this.m_PrintDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.m_PrintDocument_PrintPage);
         // 
         // m_PrintDialog
         // 
         this.m_PrintDialog.Document = this.m_PrintDocument;
         // 
         // StartPageUC
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.m_btnFlagEn);
         this.Controls.Add(this.m_btnFlagDe);
         this.Controls.Add(this.m_btnPrint);
         this.Controls.Add(this.m_txtUpdateDescription);
         this.Controls.Add(this.m_lblAboutUpdate);
         this.Controls.Add(this.m_lblUpdateWarning);
         this.Controls.Add(this.m_lblUpdateTime);
         this.Controls.Add(this.m_lblWelcome);
         this.Name = "StartPageUC";
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion Designer generated

      /// <summary>The default constructor.</summary>
      public StartPageUC()
      {
         // Required for Windows Form Designer support

         InitializeComponent();

         if( !DesignMode )
         {
            m_btnFlagDe.Image = Properties.StartPageResources.imgFlag_de;
            m_btnFlagEn.Image = Properties.StartPageResources.imgFlag_en;
         }
      }

      /// <summary>Called if the page is shown.</summary>
      /// <returns>True, if the page can be shown.</returns>
      public override bool OnShown()
      {
         SetWizardButtons(WizardButtonsInfo.NextCancel);
         return true;
      }

      /// <summary>Called to update the language of all labels and of the update's description.</summary>
      public void UpdateLanguage()
      {
         switch( LocalizationHelper.WizardLanguage )
         {
            case WizardLanguageInfo.German:
               m_lblWelcome.Text       = Properties.StartPageResources.strWelcome_de;
               m_lblUpdateTime.Text    = Properties.StartPageResources.strUpdateTime_de;
               m_lblUpdateWarning.Text = Properties.StartPageResources.strUpdateWarning_de;
               m_lblAboutUpdate.Text   = Properties.StartPageResources.strAboutUpdate_de;
               m_btnPrint.Text         = Properties.StartPageResources.strBtnPrint_de;
               m_txtUpdateDescription.Lines = UpdateConfiguration.UpdateDescription_de.Split('\n');
               break;
            default: // English
               m_lblWelcome.Text       = Properties.StartPageResources.strWelcome_en;
               m_lblUpdateTime.Text    = Properties.StartPageResources.strUpdateTime_en;
               m_lblUpdateWarning.Text = Properties.StartPageResources.strUpdateWarning_en;
               m_lblAboutUpdate.Text   = Properties.StartPageResources.strAboutUpdate_en;
               m_btnPrint.Text         = Properties.StartPageResources.strBtnPrint_en;
               m_txtUpdateDescription.Lines = UpdateConfiguration.UpdateDescription_en.Split('\n');
               break;
         }
      }

      /// <summary>Switches the wizard to the language of the flag that was clicked.</summary>
      private void m_btnFlag_Click(object sender, EventArgs e)
      {
         LocalizationHelper.WizardLanguage = (sender == m_btnFlagDe) ? WizardLanguageInfo.German : WizardLanguageInfo.English;
         if( null != LanguageChaged )
         {
            LanguageChaged();
         }
      }

      /// <summary>Prints the update's description on the printer the user chooses.</summary>
      private void m_btnPrint_Click(object sender, EventArgs e)
      {
         if( DialogResult.OK == m_PrintDialog.ShowDialog() )
         {
            m_PrintDocument.Print();
         }
      }

      /// <summary>Takes the description of the current language and starts at its beginning.</summary>
      private void m_PrintDocument_BeginPrint(object sender, PrintEventArgs e)
      {
         if( WizardLanguageInfo.German == LocalizationHelper.WizardLanguage )
         {
            m_strPrintText = UpdateConfiguration.UpdateDescription_de;
         }
         else
         {
            m_strPrintText = UpdateConfiguration.UpdateDescription_en;
         }
         m_iPrintCharIndex = 0;
      }

      /// <summary>Prints as much of the rest of the description as fits within the page's margins, word-wrapped.</summary>
      private void m_PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
      {
         int iCharsFitted;
         int iLinesFilled;
         string strRest = m_strPrintText.Substring(m_iPrintCharIndex);
         using( StringFormat format = new StringFormat(StringFormatFlags.LineLimit) )
         {
            e.Graphics.MeasureString(strRest, m_txtUpdateDescription.Font, e.MarginBounds.Size, format, out iCharsFitted, out iLinesFilled);
            e.Graphics.DrawString(strRest, m_txtUpdateDescription.Font, Brushes.Black, e.MarginBounds, format);
         }
         m_iPrintCharIndex += iCharsFitted;
         e.HasMorePages = m_iPrintCharIndex < m_strPrintText.Length;
      }
   }
}
