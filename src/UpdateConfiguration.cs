namespace UpdatePackage
{
   using System;
   using System.Collections;

   /// <summary>Static class to collect all update configuration.</summary>
   public static class UpdateConfiguration
   {
      /// <summary>List of all files to backup from the LanteRa installation dir.</summary>
      public static ArrayList alFilesToBackupFromNcInstallDir = new ArrayList();

      /// <summary>List of all files to backup from the LanteRa config dir.</summary>
      public static ArrayList alFilesToBackupFromNcConfigDir = new ArrayList();

      /// <summary>The update files to copy.</summary>
      public static ArrayList alUpdateItems = new ArrayList();

      /// <summary>The update files for the ngen tool.</summary>
      public static ArrayList alNGenItems = new ArrayList();

      /// <summary>The date and time the update was started as DateTime.</summary>
      public static DateTime dtUpdateWizardWasCalled = DateTime.Now;

      /// <summary>The version of the executable NC60.exe was given at the begin.</summary>
      public static Version versionOldNcExe = null;

      #region Attributes

      /// <summary>Create a backup of existing files on the system?</summary>
      public static bool CreateBackup = true;

      /// <summary>The directory the backup has to saved in.</summary>
      public static string BackupDirectory = string.Empty;

      /// <summary>The update date.</summary>
      public static string UpdateDate = string.Empty;

      /// <summary>The german description.</summary>
      public static string UpdateDescription_de = string.Empty;

      /// <summary>The english description.</summary>
      public static string UpdateDescription_en = string.Empty;

      /// <summary>The directory of the old LanteRa software package.</summary>
      public static string UpdateDirectory = string.Empty;

      /// <summary>The update version.</summary>
      public static string UpdateVersion = string.Empty;

      /// <summary>The smallest NC version the update was generated for.</summary>
      public static string MinimumVersion = string.Empty;

      #endregion Attributes
   }
}
