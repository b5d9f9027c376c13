/*
 * WizardFixture gives each test a new working folder under the temp path and points both the
 * current directory and COMMON_DOCUMENTS_DIR at it. It also resets the static UpdateConfiguration,
 * LocalizationHelper and Globals values the wizard reads, since statics would otherwise carry over
 * from test to test. WizardTests drives the wizard page by page through Ui step lists, or calls
 * Main through Ui.RunMain, and checks the start page, language switching, printing, the directory
 * page's version rules and the backup page's lists. Printed pages are caught as bitmaps by a
 * custom PrintController. The refusals of Main are provoked by acting as user nobody through
 * seteuid and by holding the application's global mutex.
 */
namespace UpdatePackage.Tests
{
   using System;
   using System.Collections.Generic;
   using System.Drawing;
   using System.Drawing.Printing;
   using System.Globalization;
   using System.IO;
   using System.Linq;
   using System.Runtime.InteropServices;
   using System.Threading;
   using System.Windows.Forms;
   using NUnit.Framework;

   /// <summary>Each test runs in a new working folder, so the directory page's default folder
   /// (the one UpdateDirectoryPageUC names, inside it) and the shell32 stand-in's common documents folder are its own.</summary>
   public abstract class WizardFixture
   {
      /// <summary>
      /// Empty answer array for runs where the test supplies no message box results.
      /// </summary>
      protected static readonly DialogResult[] NoAnswers = new DialogResult[0];
      protected string m_Folder;
      protected string m_InstallDir;
      protected string m_ConfigDir;
      private string m_PreviousFolder;

      [SetUp]
      public void CreateFolder()
      {
         // The Guid in "N" format is 32 hex digits without dashes, so each test's folder is unique
         // and can be deleted whole.
         m_Folder = Path.Combine(Path.GetTempPath(), "UpdatePackage.Tests", Guid.NewGuid().ToString("N"));
         // The install folder takes the default name inside the working folder, so the directory
         // page finds it without anything typed in.
         m_InstallDir = Path.Combine(m_Folder, "LanteRa 6.0");
         // Lies under the Documents folder that COMMON_DOCUMENTS_DIR names.
         m_ConfigDir = Path.Combine(m_Folder, "Documents", "Application", "6.0");
         Directory.CreateDirectory(m_Folder);
         // Saved so that TearDown can return to it before deleting the test folder.
         m_PreviousFolder = Environment.CurrentDirectory;
         Environment.CurrentDirectory = m_Folder;
         Environment.SetEnvironmentVariable("COMMON_DOCUMENTS_DIR", Path.Combine(m_Folder, "Documents"));
         // Each test starts in English; a test that needs another language sets the culture
         // itself.
         Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
         LocalizationHelper.WizardLanguage = WizardLanguageInfo.English;
         // Resets the backup and directory choices and the collected lists that earlier pages or
         // tests filled.
         UpdateConfiguration.CreateBackup = true;
         UpdateConfiguration.BackupDirectory = string.Empty;
         UpdateConfiguration.UpdateDirectory = string.Empty;
         UpdateConfiguration.versionOldNcExe = null;
         UpdateConfiguration.alFilesToBackupFromNcInstallDir.Clear();
         UpdateConfiguration.alFilesToBackupFromNcConfigDir.Clear();
         Globals.m_AllUsersProfileDir = null;
         Globals.m_AskForSystemRestart = false;
      }

      [TearDown]
      public void RemoveFolder()
      {
         Environment.CurrentDirectory = m_PreviousFolder;
         // Recursive delete, which also removes installations, backups and captured files.
         Directory.Delete(m_Folder, true);
      }

      /// <summary>An installation with the given version in the default folder and a configuration file.</summary>
      protected void MakeInstallation(string version)
      {
         // The "config" text written here is what the backup checks later read back.
         Ui.MakeInstallation(m_InstallDir, version);
         Directory.CreateDirectory(Path.Combine(m_ConfigDir, "Settings"));
         File.WriteAllText(Path.Combine(m_ConfigDir, "Settings", "user.cfg"), "config");
      }
   }

   [TestFixture]
   public class WizardTests : WizardFixture
   {
      /// <summary>
      /// Changes the effective user id; the process must be root to switch back.
      /// </summary>
      [DllImport("libc")]
      private static extern int seteuid(int uid);

      /// <summary>Keeps every printed page as a picture, so no printout is made.</summary>
      private sealed class PageKeeper : PrintController
      {
         /// <summary>
         /// One bitmap per started page, in print order.
         /// </summary>
         public readonly List<Bitmap> Pages = new List<Bitmap>();
         /// <summary>
         /// Margin rectangle of the last started page, which the printing test checks ink against.
         /// </summary>
         public Rectangle MarginBounds;

         public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
         {
            // A new Bitmap starts fully transparent, so any pixel with non-zero alpha was drawn by
            // the print code.
            Bitmap page = new Bitmap(e.PageBounds.Width, e.PageBounds.Height);
            Pages.Add(page);
            MarginBounds = e.MarginBounds;
            // The print document draws the page onto this Graphics.
            return Graphics.FromImage(page);
         }
      }

      private static object Page(string name)
      {
         // Fetches a wizard page by its field name.
         return Ui.Field(Ui.Wizard, name);
      }

      [Test]
      public void MainOpensTheWizardOnTheStartPageInTheUiLanguage()
      {
         // Main picks the wizard language from this UI culture, so German is expected.
         Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
         string caption = null;
         Ui ui = Ui.RunMain(NoAnswers,
            Ui.WaitForPage(0),
            Ui.Do(() => caption = Ui.Wizard.Text),
            Ui.Click("m_btnCancel"));
         Assert.AreEqual(WizardLanguageInfo.German, LocalizationHelper.WizardLanguage);
         Assert.AreEqual(Ui.Text("UpdateWizardFormResources", "strWizardCaption_de"), caption);
         CollectionAssert.IsEmpty(ui.Messages);
      }

      [Test]
      public void MainRefusesAUserWithoutAdminRights()
      {
         using( Form form = new Form() )
         {
            // The display is opened while the process still runs as root.
            Assert.AreNotEqual(IntPtr.Zero, form.Handle);
         }
         // From here on, until seteuid(0), the process does not act as root.
         Assert.AreEqual(0, seteuid(65534), "the tests run as root and act as the user nobody here");
         Ui ui;
         try
         {
            ui = Ui.RunMain(NoAnswers);
         }
         finally
         {
            // Back to root in finally, so TearDown and later tests keep their rights.
            seteuid(0);
         }
         // The expected second paragraph depends on the OS major version: 5 or lower selects the
         // XP text, anything higher the Vista one. Both are joined to the not-admin text by a
         // blank line.
         string runAs = (Environment.OSVersion.Version.Major <= 5) ? "strRunAsAdminXPOrLower_en" : "strRunAsAdminVistaOrHigher_en";
         CollectionAssert.AreEqual(new[] { Ui.Text("UpdateWizardFormResources", "strNotAdminUser_en") + "\r\n\r\n" +
                                           Ui.Text("UpdateWizardFormResources", runAs) }, ui.Messages);
      }

      [Test]
      public void MainRefusesWhileTheApplicationRuns()
      {
         bool created;
         // Owned from creation; created confirms no other process holds it, so Main sees it as
         // held by the running application.
         using( Mutex running = new Mutex(true, "Global\\LanteRa6App", out created) )
         {
            Assert.IsTrue(created);
            Ui ui = Ui.RunMain(NoAnswers);
            // Released before Dispose, because disposing a mutex that is still owned would leave
            // it abandoned.
            running.ReleaseMutex();
            CollectionAssert.AreEqual(new[] { Ui.Text("UpdateWizardFormResources", "strCloseLanteRa_en") }, ui.Messages);
         }
      }

      [Test]
      public void TheStartPageShowsTheUpdatesDescription()
      {
         string shown = null;
         Ui.RunWizard(NoAnswers,
            Ui.WaitForPage(0),
            Ui.Do(() => shown = Ui.Control<TextBox>(Page("m_StartPageUC"), "m_txtUpdateDescription").Text),
            Ui.Click("m_btnCancel"));
         // After the run, the configuration holds the update's version, date, minimum version and
         // both descriptions.
         Assert.AreEqual("6.0.45", UpdateConfiguration.UpdateVersion);
         Assert.AreEqual("2026-12-01", UpdateConfiguration.UpdateDate);
         Assert.AreEqual("6.0.38", UpdateConfiguration.MinimumVersion);
         StringAssert.StartsWith("Dieses Update", UpdateConfiguration.UpdateDescription_de);
         StringAssert.StartsWith("This update", UpdateConfiguration.UpdateDescription_en);
         // The text box shows each "\n" of the description as Environment.NewLine.
         Assert.AreEqual(UpdateConfiguration.UpdateDescription_en.Replace("\n", Environment.NewLine), shown);
      }

      [Test]
      public void TheFlagsSwitchTheLanguageOfEveryPage()
      {
         int raised = 0;
         List<string> texts = new List<string>();
         Ui.RunWizard(NoAnswers,
            Ui.WaitForPage(0),
            Ui.Do(() =>
            {
               StartPageUC start = (StartPageUC) Page("m_StartPageUC");
               // Subscribed once the page is shown, so the two flag clicks below raise exactly two
               // events.
               start.LanguageChaged += () => raised++;
               Ui.Control<Button>(start, "m_btnFlagDe").PerformClick();
               texts.Add(Ui.Wizard.Text);
               texts.Add(Ui.Control<Button>(Ui.Wizard, "m_btnNext").Text);
               texts.Add(Ui.Control<TextBox>(start, "m_txtUpdateDescription").Text);
               texts.Add(Ui.Control<Label>(Page("m_UpdateDirectoryPageUC"), "m_lblSelectDirectory").Text);
               texts.Add(Ui.Control<CheckBox>(Page("m_CreateBackupPageUC"), "m_chkCreateBackup").Text);
               texts.Add(Ui.Control<Label>(Page("m_UpdateProgressPageUC"), "m_lblUpdateProgress").Text);
               // Switching back proves the caption follows the language both ways.
               Ui.Control<Button>(start, "m_btnFlagEn").PerformClick();
               texts.Add(Ui.Wizard.Text);
            }),
            Ui.Click("m_btnCancel"));
         Assert.AreEqual(2, raised);
         CollectionAssert.AreEqual(new[] {
            Ui.Text("UpdateWizardFormResources", "strWizardCaption_de"),
            Ui.Text("UpdateWizardFormResources", "strBtnNext_de"),
            UpdateConfiguration.UpdateDescription_de.Replace("\n", Environment.NewLine),
            Ui.Text("UpdateDirectoryPageResources", "strSelectDirectory_de"),
            Ui.Text("CreateBackupPageResources", "strCreateBackup_de"),
            Ui.Text("UpdateProgressPageResources", "strUpdateProgress_de"),
            Ui.Text("UpdateWizardFormResources", "strWizardCaption_en") }, texts);
         Assert.AreEqual(WizardLanguageInfo.English, LocalizationHelper.WizardLanguage);
      }

      [Test]
      public void PrintingPrintsTheDescriptionOfTheCurrentLanguageWrappedWithinTheMargins()
      {
         PageKeeper german = new PageKeeper();
         PageKeeper english = new PageKeeper();
         Ui.RunWizard(NoAnswers,
            Ui.WaitForPage(0),
            Ui.Do(() =>
            {
               PrintDocument document = (PrintDocument) Ui.Field(Page("m_StartPageUC"), "m_PrintDocument");
               // One paragraph of 2000 words, far longer than a page, so the German printout must
               // run over several pages.
               UpdateConfiguration.UpdateDescription_de = string.Join(" ", Enumerable.Repeat("Aktualisierung", 2000));
               // The language is set before each Print, because the printed description is taken
               // from the current language.
               LocalizationHelper.WizardLanguage = WizardLanguageInfo.German;
               document.PrintController = german;
               document.Print();
               LocalizationHelper.WizardLanguage = WizardLanguageInfo.English;
               document.PrintController = english;
               document.Print();
            }),
            Ui.Click("m_btnCancel"));
         Assert.Greater(german.Pages.Count, 1, "one long paragraph goes on over several pages");
         Assert.AreEqual(1, english.Pages.Count);
         Bitmap page = german.Pages[0];
         Rectangle margins = german.MarginBounds;
         bool inked = false;
         // Stepping by two pixels each way samples a quarter of the page, which is enough to catch
         // stray ink.
         for( int y = 0; y < page.Height; y += 2 )
         {
            for( int x = 0; x < page.Width; x += 2 )
            {
               if( 0 != page.GetPixel(x, y).A )
               {
                  Assert.IsTrue(margins.Contains(x, y), "ink outside the margins at " + x + "," + y);
                  inked = true;
               }
            }
         }
         // Guards against a blank page passing the margin check.
         Assert.IsTrue(inked);
      }

      [Test]
      public void TheDirectoryPageAcceptsASuitableInstallation()
      {
         MakeInstallation("6.0.40");
         string[] shown = null;
         Ui.RunWizard(NoAnswers,
            Ui.WaitForPage(0), Ui.Click("m_btnNext"), Ui.WaitForPage(1),
            Ui.Do(() =>
            {
               object page = Page("m_UpdateDirectoryPageUC");
               shown = new[] { Ui.Control<Label>(page, "m_lblCurrentVersionVersion").Text,
                               Ui.Control<Label>(page, "m_lblUpdateVersionVersion").Text,
                               Ui.Control<Label>(page, "m_lblUpdateVersionDate").Text,
                               Ui.Control<Button>(Ui.Wizard, "m_btnNext").Enabled.ToString(),
                               Ui.Control<Label>(page, "m_lblError").Visible.ToString() };
            }),
            Ui.Click("m_btnCancel"));
         // The versions and date are shown, Next is enabled and the error label is hidden.
         CollectionAssert.AreEqual(new[] { "6.0.40", "6.0.45", "2026-12-01", "True", "False" }, shown);
         // Relative to the working folder, with a trailing separator.
         Assert.AreEqual("LanteRa 6.0" + Path.DirectorySeparatorChar, UpdateConfiguration.UpdateDirectory);
         Assert.AreEqual(new Version(6, 0, 40), UpdateConfiguration.versionOldNcExe);
      }

      [TestCase(null, "strNoDestinationDirDefined_en", Description = "no folder")]
      [TestCase("", "strNoNcExeFileFound_en", Description = "a folder without the executable")]
      [TestCase("7.0.0", "strUpdateOlderThanSelectedVersion_en", Description = "another major version, newer than the update")]
      [TestCase("5.9.0", "strUpdateNotForSelectedVersion_en", Description = "another major version, older than the update")]
      [TestCase("6.1.0", "strUpdateNotForSelectedVersion_en", Description = "a newer minor version")]
      [TestCase("6.0.30", "strUpdateNotForSelectedVersion_en", Description = "below the minimum version")]
      [TestCase("6.0.50", "strUpdateNotForSelectedVersion_en", Description = "a newer build than the update")]
      public void TheDirectoryPageRefusesAnUnsuitableInstallation(string version, string message)
      {
         // null leaves no folder at all, "" leaves an empty folder, and any other value makes a
         // full installation of that version.
         if( null != version )
         {
            Directory.CreateDirectory(m_InstallDir);
         }
         if( !string.IsNullOrEmpty(version) )
         {
            MakeInstallation(version);
         }
         bool nextEnabled = true;
         Label error = null;
         Ui.RunWizard(NoAnswers,
            Ui.WaitForPage(0), Ui.Click("m_btnNext"), Ui.WaitForPage(1),
            Ui.Do(() =>
            {
               nextEnabled = Ui.Control<Button>(Ui.Wizard, "m_btnNext").Enabled;
               error = Ui.Control<Label>(Page("m_UpdateDirectoryPageUC"), "m_lblError");
               Assert.IsTrue(error.Visible);
            }),
            Ui.Click("m_btnCancel"));
         Assert.IsFalse(nextEnabled);
         // The text is formatted with the minimum version; a text without a placeholder comes back
         // unchanged.
         Assert.AreEqual(string.Format(Ui.Text("UpdateDirectoryPageResources", message), "6.0.38"), error.Text);
      }

      [TestCase("6.0.50", Description = "an older minor version with a newer build than the update")]
      [TestCase("6.1.5", Description = "a newer minor version than the minimum version, with an older build")]
      public void TheDirectoryPageComparesWholeVersionsForAnUpdateOfANewerMinorVersion(string version)
      {
         MakeInstallation(version);
         bool nextEnabled = false;
         // The update version is raised to 6.1.10 on the start page, before Next, so the directory
         // page compares against it. 6.0.50 is below 6.1.10 as a whole even though build 50
         // exceeds 10, and 6.1.5 is below 6.1.10, so both are accepted.
         Ui.RunWizard(NoAnswers,
            Ui.WaitForPage(0), Ui.Do(() => UpdateConfiguration.UpdateVersion = "6.1.10"), Ui.Click("m_btnNext"), Ui.WaitForPage(1),
            Ui.Do(() => nextEnabled = Ui.Control<Button>(Ui.Wizard, "m_btnNext").Enabled),
            Ui.Click("m_btnCancel"));
         Assert.IsTrue(nextEnabled);
      }

      [Test]
      public void TheBackupPageProposesAFolderAndListsWhatToBackUp()
      {
         MakeInstallation("6.0.40");
         bool[] nextEnabled = new bool[2];
         Ui.RunWizard(NoAnswers,
            Ui.WaitForPage(0), Ui.Click("m_btnNext"), Ui.WaitForPage(1), Ui.Click("m_btnNext"), Ui.WaitForPage(2),
            Ui.Do(() =>
            {
               // Next stays enabled both with the backup on and with it off.
               nextEnabled[0] = Ui.Control<Button>(Ui.Wizard, "m_btnNext").Enabled;
               Ui.Control<CheckBox>(Page("m_CreateBackupPageUC"), "m_chkCreateBackup").Checked = false;
               nextEnabled[1] = Ui.Control<Button>(Ui.Wizard, "m_btnNext").Enabled;
            }),
            Ui.Click("m_btnCancel"));
         CollectionAssert.AreEqual(new[] { true, true }, nextEnabled);
         // Unchecking the box wrote false back into the configuration.
         Assert.IsFalse(UpdateConfiguration.CreateBackup);
         // The backup folder name is built from the old version and the time the wizard was
         // called.
         Assert.AreEqual("Backup_6.0.40_" + UpdateConfiguration.dtUpdateWizardWasCalled.ToString("yyyy-MM-dd_HH-mm-ss"),
                         UpdateConfiguration.BackupDirectory);
         string install = "LanteRa 6.0" + Path.DirectorySeparatorChar;
         // The install list holds files, subfolders and nested files as paths relative to the
         // working folder, while the configuration list holds absolute paths.
         CollectionAssert.AreEquivalent(new[] { install + "CaldeTec.exe", install + "NcFbVirt.exe", install + "lib",
                                                Path.Combine(install + "lib", "old.dll") },
                                        UpdateConfiguration.alFilesToBackupFromNcInstallDir);
         CollectionAssert.AreEquivalent(new[] { Path.Combine(m_ConfigDir, "Settings"), Path.Combine(m_ConfigDir, "Settings", "user.cfg") },
                                        UpdateConfiguration.alFilesToBackupFromNcConfigDir);
      }

      [Test]
      public void TheBackupListsFollowTheChosenInstallationAndSkipAMissingConfigurationFolder()
      {
         MakeInstallation("6.0.40");
         string other = Path.Combine(m_Folder, "Other");
         Directory.CreateDirectory(other);
         File.WriteAllText(Path.Combine(other, "a.txt"), "a");
         // The page is made outside the wizard, and its handler is called directly with null
         // sender and arguments.
         CreateBackupPageUC page = new CreateBackupPageUC();
         UpdateConfiguration.UpdateDirectory = m_InstallDir + Path.DirectorySeparatorChar;
         Globals.m_AllUsersProfileDir = m_ConfigDir + Path.DirectorySeparatorChar;
         page.NcInstallationDirectoryChanged(null, null);
         // Four entries: the two executables, the lib folder and old.dll. Two entries: Settings
         // and user.cfg.
         Assert.AreEqual(4, UpdateConfiguration.alFilesToBackupFromNcInstallDir.Count);
         Assert.AreEqual(2, UpdateConfiguration.alFilesToBackupFromNcConfigDir.Count);

         UpdateConfiguration.UpdateDirectory = other + Path.DirectorySeparatorChar;
         Globals.m_AllUsersProfileDir = Path.Combine(m_Folder, "Missing") + Path.DirectorySeparatorChar;
         page.NcInstallationDirectoryChanged(null, null);
         // The lists are replaced, not extended, and a missing configuration folder leaves its
         // list empty.
         CollectionAssert.AreEqual(new[] { Path.Combine(other, "a.txt") }, UpdateConfiguration.alFilesToBackupFromNcInstallDir);
         CollectionAssert.IsEmpty(UpdateConfiguration.alFilesToBackupFromNcConfigDir);
         // The backup folder is placed in the parent of the chosen installation, here the test
         // folder.
         Assert.AreEqual(m_Folder, Path.GetDirectoryName(UpdateConfiguration.BackupDirectory), "beside the installation, outside both folders");
      }
   }
}
