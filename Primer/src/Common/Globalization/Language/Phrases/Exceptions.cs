/*
 * Declares the error message phrases of category 3, one static Phrase per text with IDs 1 to 11.
 * Each phrase is built when the class is first used and adds its default row to the shared phrase
 * tables. Texts with #1? or #2? are templates filled in by position through Text or FormatText.
 */
using System;

namespace Primer.Common.Globalization.Language.Phrases
{
    abstract public class Exceptions
    {
        #region ClassManagement
        /// <summary>
        /// Declared before the phrases because static fields initialize in text order; placed below
        /// them, each phrase would get category 0.
        /// </summary>
        private static int intPrimerExceptionsCategoryID = 3;

        /// <summary>
        /// The first value given to Text or FormatText replaces #1?.
        /// </summary>
        public static Phrase PLUGIN_LOAD_FAILED = new Phrase(intPrimerExceptionsCategoryID, 1, "Failed to load the following component: #1?.");
        public static Phrase FILE_MISSING = new Phrase(intPrimerExceptionsCategoryID, 2, "The file does not exist and/or is not accessible, verify that the file exists and access rights.");
        public static Phrase EXCEPTION_CAPTION = new Phrase(intPrimerExceptionsCategoryID, 3, "Error...");
        public static Phrase LOGASSEMBLY_LOAD_FAILED = new Phrase(intPrimerExceptionsCategoryID, 4, "Failed to load log component #1?.");
        public static Phrase LOGIN_FAILED = new Phrase(intPrimerExceptionsCategoryID, 5, "Logon failed, check username and password and retry the operation.");
        public static Phrase SYSTEM_DATABASE_ACCESS_ERROR = new Phrase(intPrimerExceptionsCategoryID, 6, "The database is not accessible or user authority is missing, please contact your administrator");
        public static Phrase NOT_NUMERIC = new Phrase(intPrimerExceptionsCategoryID, 7, "Enter a numeric value.");
        public static Phrase GETACCESSRIGHTS_FAILED = new Phrase(intPrimerExceptionsCategoryID, 8, "Ett eller flera problem uppstod med att hämta tillåtna funktioner för användare #1?");
        public static Phrase USERMANAGER_ASSEMBLY_LOAD_FAILED = new Phrase(intPrimerExceptionsCategoryID, 9, "Failed to load custom UserManager Plugin #1?.");
        public static Phrase ERROR_STANDARD_MESSAGE = new Phrase(intPrimerExceptionsCategoryID, 10, "An unhandled exception has occured, Click on the 'OK'-button to proceed or click on the 'Details'-button to view more information about the exception.");
        /// <summary>
        /// With Text(12, "Timeout") this reads "Exception 12: (Timeout)".
        /// </summary>
        public static Phrase ERROR_TEXT_SUBST2 = new Phrase(intPrimerExceptionsCategoryID, 11, "Exception #1?: (#2?)");
        #endregion
    }
}
