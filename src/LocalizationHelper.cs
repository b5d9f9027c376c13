using System;
using System.Threading;
using System.Resources;
using System.Windows.Forms;

namespace UpdatePackage
{
    /// <summary>
    /// Defines the different languages used by the update wizard.
    /// </summary>
    public enum WizardLanguageInfo : int { English= 0, German };

    /// <summary>
    /// Provides static access to localization methods and properties.
    /// </summary>
    public static class LocalizationHelper
    {
        /// <summary>
        /// English until Initialize runs.
        /// </summary>
        static private WizardLanguageInfo m_WizardLanguage = WizardLanguageInfo.English;

        #region Label strings to localize the EXE

        /// <summary>
        /// Gets or sets the currently used langugage for the UI parts.
        /// </summary>
        static public WizardLanguageInfo WizardLanguage
        {
            get
            {
                return LocalizationHelper.m_WizardLanguage;
            }
            // Setting raises no notification. Readers see the new value on their next read.
            set
            {
                LocalizationHelper.m_WizardLanguage = value;
            }
        }

        /// <summary>
        /// Initializes the localization mechanism.
        /// </summary>
        /// <remarks>
        /// If the userinterface language is german then we switch to german.
        /// </remarks>
        static public void Initialize()
        {
            // Any German UI culture, such as de-DE, de-AT or de-CH, yields German. Every other
            // language, including the invariant culture, falls back to English.
            if ("de" == Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant())
                LocalizationHelper.m_WizardLanguage = WizardLanguageInfo.German;
            else
                LocalizationHelper.m_WizardLanguage = WizardLanguageInfo.English;
        }
        #endregion
    }
}
