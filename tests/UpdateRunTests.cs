/*
 * Drives the update wizard end to end through Ui step lists and checks what a run leaves behind:
 * the progress rows, the progress counters, the copied and backed-up files, the registry values
 * and the restart flag. RunUpdate builds the shared path from the start page to the start of the
 * update. Each test appends its own steps, usually waiting for one message box and reading the
 * progress page before clicking Cancel. The per-user key under SampleKey is removed before each
 * test, so every check of registry writes starts from nothing. One test points standard error at a
 * file through libc dup and dup2 to capture what a restart request prints.
 */
namespace UpdatePackage.Tests
{
   using System;
   using System.IO;
   using System.Runtime.InteropServices;
   using System.Windows.Forms;
   using Microsoft.Win32;
   using NUnit.Framework;

   [TestFixture]
   public class UpdateRunTests : WizardFixture
   {
      /// <summary>
      /// Per-user registry key the update writes to; after a successful run its Application subkey
      /// holds UpdateVersion and UpdateBuild.
      /// </summary>
      private const string SampleKey = @"Software\UpdateWizardSample";

      /// <summary>
      /// dup and dup2 duplicate file descriptors; descriptor 2 is standard error, which one test
      /// redirects to a file and then restores.
      /// </summary>
      [DllImport("libc")]
      private static extern int dup(int fd);

      [DllImport("libc")]
      private static extern int dup2(int fd, int fd2);

      [SetUp]
      public void DeleteSampleKey()
      {
         // Passing false means a missing key is not an error, so the first run on a clean machine
         // passes; the whole tree goes, Application subkey included.
         Registry.CurrentUser.DeleteSubKeyTree(SampleKey, false);
      }

      /// <summary>Steps from the start page through the backup page, where onBackupPage runs, to
      /// Start Update; the steps afterwards follow.</summary>
      private static Ui RunUpdate(DialogResult[] answers, Func<bool> onBackupPage, params Func<bool>[] afterwards)
      {
         // Nine fixed steps wait for pages 0 to 3 with Next in between. onBackupPage runs while
         // page 2 is shown, before its Next, so it can still change the backup settings. The last
         // Next, on page 3, starts the update.
         Func<bool>[] steps = {
            Ui.WaitForPage(0), Ui.Click("m_btnNext"), Ui.WaitForPage(1), Ui.Click("m_btnNext"), Ui.WaitForPage(2),
            onBackupPage, Ui.Click("m_btnNext"), Ui.WaitForPage(3), Ui.Click("m_btnNext") };
         // The fixed prefix comes first and afterwards follows it; with three afterwards steps the
         // array holds twelve entries.
         Func<bool>[] all = new Func<bool>[steps.Length + afterwards.Length];
         steps.CopyTo(all, 0);
         afterwards.CopyTo(all, steps.Length);
         return Ui.RunWizard(answers, all);
      }

      private static string Row(string label)
      {
         // Reads the text of a label on the progress page, which is fetched from the wizard by its
         // field name.
         return Ui.Control<Label>(Ui.Field(Ui.Wizard, "m_UpdateProgressPageUC"), label).Text;
      }

      private static int[] Progress()
      {
         // The progress bar lives inside the progress page, so it takes two field lookups to reach
         // it.
         CustomProgressBar bar = (CustomProgressBar) Ui.Field(Ui.Field(Ui.Wizard, "m_UpdateProgressPageUC"), "m_pbarUpdateProgress");
         // Three numbers: the shared ProgressData.ProgressValue, the bar's Value and its Maximum.
         // When every counted step was reported, all three are equal.
         return new[] { ((ProgressData) Ui.Field(Ui.Wizard, "m_ProgressData")).ProgressValue, bar.Value, bar.Maximum };
      }

      [Test]
      public void StartUpdateUpdatesTheInstallation()
      {
         // 6.0.40 lies between the minimum version and the update version, so the directory page
         // accepts it.
         MakeInstallation("6.0.40");
         string[] rows = null;
         int[] progress = null;
         // The backup page is left as it is, so a backup is made. The progress page is read after
         // the first message box, while the wizard is still open.
         Ui ui = RunUpdate(NoAnswers, Ui.Do(() => { }),
            Ui.WaitForMessages(1),
            Ui.Do(() =>
            {
               rows = new[] { Row("m_lblCreatingBackup"), Row("m_lblCopyingNewFiles"), Row("m_lblFinalizingUpdate") };
               progress = Progress();
            }),
            Ui.Click("m_btnCancel"));
         // Exactly one message box, the finished message, is shown during a successful run.
         CollectionAssert.AreEqual(new[] { Ui.Text("UpdateWizardFormResources", "strUpdateFinished_en") }, ui.Messages);
         CollectionAssert.AreEqual(new[] { Ui.Text("UpdateWizardFormResources", "strCreatingBackupSuccess_en"),
                                           Ui.Text("UpdateWizardFormResources", "strCopyingNewFilesSuccess_en"),
                                           Ui.Text("UpdateWizardFormResources", "strFinalizingUpdateSuccess_en") }, rows);
         // every step counted in the maximum was reported: 6 backup items, the new backup folder,
         // 4 update files and 3 NGen items
         CollectionAssert.AreEqual(new[] { 14, 14, 14 }, progress);
         // The executable now holds the update's copy, while the backup keeps the "old" text
         // MakeInstallation wrote.
         StringAssert.StartsWith("Sample update file NcFbVirt.exe", File.ReadAllText(Path.Combine(m_InstallDir, "NcFbVirt.exe")));
         Assert.IsTrue(File.Exists(Path.Combine(m_InstallDir, "Data", "UpdateNotes.txt")));
         // The backup mirrors the install folder under Program and the configuration folder under
         // Configurations, with subfolders such as lib and Settings kept.
         string backup = UpdateConfiguration.BackupDirectory;
         Assert.AreEqual("old", File.ReadAllText(Path.Combine(backup, "Program", "NcFbVirt.exe")));
         Assert.AreEqual("old", File.ReadAllText(Path.Combine(backup, "Program", "lib", "old.dll")));
         Assert.AreEqual("config", File.ReadAllText(Path.Combine(backup, "Configurations", "Settings", "user.cfg")));
         using( RegistryKey key = Registry.CurrentUser.OpenSubKey(SampleKey + @"\Application") )
         {
            // The version is stored as a string and the build as a number: 45 is the last part of
            // 6.0.45.
            Assert.AreEqual("6.0.45", key.GetValue("UpdateVersion"));
            Assert.AreEqual(45, key.GetValue("UpdateBuild"));
         }
         // The _Temp_ work folder is removed once the run is over.
         Assert.IsFalse(Directory.Exists(Path.Combine(m_InstallDir, "_Temp_")));
         Assert.IsTrue(Globals.m_AskForSystemRestart);
      }

      [Test]
      public void MainRestartsTheSystemWhenTheUserAgrees()
      {
         // As a successful NGen stage leaves it.
         Globals.m_AskForSystemRestart = true;
         // Lies inside the test folder, so TearDown deletes it.
         string report = Path.Combine(m_Folder, "stderr.txt");
         // Keeps a second descriptor for the real standard error so it can be put back afterwards.
         int standardError = dup(2);
         Ui ui;
         using( FileStream capture = File.Create(report) )
         {
            // On Unix the file handle is the descriptor number, so dup2 makes descriptor 2 write
            // into the capture file for the duration of RunMain.
            dup2(capture.SafeFileHandle.DangerousGetHandle().ToInt32(), 2);
            try
            {
               ui = Ui.RunMain(new[] { DialogResult.Yes }, Ui.WaitForPage(0), Ui.Click("m_btnCancel"));
            }
            finally
            {
               // Restored in finally, before the using block closes the file, so later tests and
               // the runner keep their standard error even if RunMain throws.
               dup2(standardError, 2);
            }
         }
         CollectionAssert.AreEqual(new[] { Ui.Text("UpdateWizardFormResources", "strRestartSystemQuestion_en") }, ui.Messages);
         // Read only after the capture file is closed and standard error is restored.
         StringAssert.Contains("ExitWindowsEx: restart requested (flags 0x2, reason 0x80040001)", File.ReadAllText(report));
      }

      [Test]
      public void TheWindowCannotBeClosedWhileTheUpdateRuns()
      {
         MakeInstallation("6.0.40");
         bool openWhileRunning = false;
         // Close is called right after the update started; openWhileRunning records whether
         // Ui.Wizard still refers to a form after that call.
         RunUpdate(NoAnswers, Ui.Do(() => { }),
            Ui.Do(() => { Ui.Wizard.Close(); openWhileRunning = null != Ui.Wizard; }),
            Ui.WaitForMessages(1),
            Ui.Click("m_btnCancel"));
         Assert.IsTrue(openWhileRunning);
      }

      [Test]
      public void WithoutABackupTheRunSkipsItsRowAndItsSteps()
      {
         MakeInstallation("6.0.40");
         string row = null;
         int[] progress = null;
         // Unchecking the box while page 2 is shown, before its Next, turns the backup off for
         // this run.
         RunUpdate(NoAnswers, Ui.Do(() => Ui.Control<CheckBox>(Ui.Field(Ui.Wizard, "m_CreateBackupPageUC"), "m_chkCreateBackup").Checked = false),
            Ui.WaitForMessages(1),
            Ui.Do(() => { row = Row("m_lblCreatingBackup"); progress = Progress(); }),
            Ui.Click("m_btnCancel"));
         // The backup row shows the skipped text instead of a result.
         Assert.AreEqual(Ui.Text("UpdateWizardFormResources", "strCreatingBackupSkipped_en"), row);
         // 4 update files and 3 NGen items
         CollectionAssert.AreEqual(new[] { 7, 7, 7 }, progress);
         // No backup folder is created at all.
         Assert.IsFalse(Directory.Exists(UpdateConfiguration.BackupDirectory));
         StringAssert.StartsWith("Sample update file", File.ReadAllText(Path.Combine(m_InstallDir, "NcFbVirt.exe")));
      }

      [Test]
      public void AMissingNGenAnsweredNoEndsTheRunBeforeAnythingChanges()
      {
         MakeInstallation("6.0.40");
         // ngen.exe is looked for beside the wizard's assembly; renaming it makes it missing for
         // this run.
         string ngen = Path.Combine(Path.GetDirectoryName(typeof(UpdateWizardForm).Assembly.Location), "ngen.exe");
         bool[] buttons = null;
         File.Move(ngen, ngen + ".away");
         Ui ui;
         try
         {
            // No answers the single question about the missing ngen.exe.
            ui = RunUpdate(new[] { DialogResult.No }, Ui.Do(() => { }),
               Ui.WaitForMessages(1),
               Ui.Do(() => buttons = new[] { Ui.Control<Button>(Ui.Wizard, "m_btnNext").Visible,
                                             Ui.Control<Button>(Ui.Wizard, "m_btnCancel").Enabled }),
               Ui.Click("m_btnCancel"));
         }
         finally
         {
            // Put back in finally, so later tests find ngen.exe even if the run fails.
            File.Move(ngen + ".away", ngen);
         }
         // The message names the full path that was looked for.
         CollectionAssert.AreEqual(new[] { string.Format(Ui.Text("UpdateWizardFormResources", "strNGenNotFound_en"), ngen) }, ui.Messages);
         // The Next button is hidden while Cancel stays enabled, so the only way left is out.
         CollectionAssert.AreEqual(new[] { false, true }, buttons);
         // Neither a work folder nor a backup was made, and the installed executable still holds
         // "old".
         Assert.IsFalse(Directory.Exists(Path.Combine(m_InstallDir, "_Temp_")));
         Assert.IsFalse(Directory.Exists(UpdateConfiguration.BackupDirectory));
         Assert.AreEqual("old", File.ReadAllText(Path.Combine(m_InstallDir, "NcFbVirt.exe")));
      }

      [Test]
      public void AFailingCopyStopsTheRunBeforeTheRegistryAndNGen()
      {
         MakeInstallation("6.0.40");
         // A file where the update brings a folder: the copy stage fails there.
         File.WriteAllText(Path.Combine(m_InstallDir, "Data"), "a file");
         string[] rows = null;
         Ui ui = RunUpdate(NoAnswers, Ui.Do(() => { }),
            Ui.WaitForMessages(1),
            Ui.Do(() => rows = new[] { Row("m_lblCopyingNewFiles"), Row("m_lblFinalizingUpdate") }),
            Ui.Click("m_btnCancel"));
         // The copy row reports failure, while the finalize row still shows its initial page text,
         // so finalizing never ran.
         CollectionAssert.AreEqual(new[] { Ui.Text("UpdateWizardFormResources", "strCopyingNewFilesFailed_en"),
                                           Ui.Text("UpdateProgressPageResources", "strFinalizeUpdate_en") }, rows);
         CollectionAssert.AreEqual(new[] { Ui.Text("UpdateWizardFormResources", "strUpdateFinished_en") }, ui.Messages);
         // The registry key was never created, and the restart flag stayed false because the NGen
         // stage never ran.
         Assert.IsNull(Registry.CurrentUser.OpenSubKey(SampleKey));
         Assert.IsFalse(Globals.m_AskForSystemRestart);
         // The work folder is removed even after a failed copy.
         Assert.IsFalse(Directory.Exists(Path.Combine(m_InstallDir, "_Temp_")));
      }
   }
}
