namespace Primer.Common.Globalization.Language.Phrases
{
    /// <summary>Phrase IDs for dialog texts, never localize this, use SPEAK!</summary>
    /// <example>Phrases.Dialogs.QUESTION.Text()</example>
    public abstract class Dialogs
    {
        #region ClassManagement
        /// <summary>
        /// Category 2; phrase IDs here must not repeat, or the later one is only traced and
        /// dropped.
        /// </summary>
        private static int intPrimerDialogCategoryID = 2;

        /// <summary>Phrase ID=1 "Do you want to quit the application?"</summary>
        public static Phrase QUIT_APPLICATION_QUERY = new Phrase(intPrimerDialogCategoryID, 1, "Do you want to quit the application?");

        /// <summary>Phrase ID=2 "Question..."</summary>
        public static Phrase QUERY = new Phrase(intPrimerDialogCategoryID, 2, "Question...");

        /// <summary>Phrase ID=3 "Warning..."</summary>
        public static Phrase WARNING = new Phrase(intPrimerDialogCategoryID, 3, "Warning...");

        /// <summary>Phrase ID=4 "Logon..."</summary>
        public static Phrase LOGIN = new Phrase(intPrimerDialogCategoryID, 4, "Logon...");

        /// <summary>Phrase ID=5 "An Error occured..."</summary>
        public static Phrase UNHANDLED_EXCEPTION = new Phrase(intPrimerDialogCategoryID, 5, "An error occured. Click 'OK' to continue or click 'Details' for more information about the error.");

        /// <summary>Phrase ID=6 "Det finns inga roller upplagda, åtgärda i systemunderhåll/grunddata!"</summary>
        public static Phrase ROLE_MISSSING = new Phrase(intPrimerDialogCategoryID, 6, "Det finns inga roller upplagda, åtgärda i systemunderhåll/grunddata!");

        /// <summary>Phrase ID=7 "1 of 2?" </summary>
        public static Phrase OF_ITEM = new Phrase(intPrimerDialogCategoryID, 7, "of #1?");

        /// <summary>Phrase ID=8 "Cancel pending changes?" </summary>
        public static Phrase CANCEL_UNDO = new Phrase(intPrimerDialogCategoryID, 8, "Cancel pending changes?");

        /// <summary>Phrase ID=9 "The field cannot be empty" </summary>
        public static Phrase SAVE_ERROR_EMPTY = new Phrase(intPrimerDialogCategoryID, 9, "The field cannot be empty");

        /// <summary>Phrase ID=10 "Client time" </summary>
        public static Phrase CLIENT_DATETIME = new Phrase(intPrimerDialogCategoryID, 10, "Client time");

        /// <summary>Phrase ID=11 "Client name" </summary>
        public static Phrase CLIENT_COMPUTERNAME = new Phrase(intPrimerDialogCategoryID, 11, "Client name");

        /// <summary>Phrase ID=12 ": " </summary>
        public static Phrase MORE_INFO_FOLLOWS_DELIMITER = new Phrase(intPrimerDialogCategoryID, 12, ": ");

        /// <summary>
        /// IDs keep counting from 12; a new phrase takes the next free ID, 16.
        /// </summary>
        public static Phrase NUMBER_OF_ERRORS = new Phrase(intPrimerDialogCategoryID, 13, "Number of Exceptions");

        public static Phrase DESCRIPTION = new Phrase(intPrimerDialogCategoryID, 14, "Description");

        public static Phrase ERROR_NUMBER = new Phrase(intPrimerDialogCategoryID, 15, "Error number");
        #endregion
    }
}
