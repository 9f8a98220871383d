namespace Primer.Common.Globalization.Language.Phrases
{
    /// <summary>Phrase IDs for button text, never localize this, use SPEAK!</summary>
    /// <example>Phrases.Buttons.BTN_OK.Text()</example>
    public abstract class Buttons
    {
        #region ClassManagement
        /// <summary>
        /// Category 1; phrase IDs must stay unique within this category because of the table key.
        /// </summary>
        private static int intPrimerButtonsCategoryID = 1;
        /// <summary>Phrase ID=1 &OK"</summary>
        public static Phrase BTN_OK = new Phrase(intPrimerButtonsCategoryID, 1, "&OK");
        /// <summary>Phrase ID=2 &Quit"</summary>
        public static Phrase BTN_QUIT = new Phrase(intPrimerButtonsCategoryID, 2, "&Quit");
        /// <summary>Phrase ID=3 &Mail"</summary>
        public static Phrase BTN_MAIL = new Phrase(intPrimerButtonsCategoryID, 3, "&Mail");
        /// <summary>Phrase ID=4 &Print"</summary>
        public static Phrase BTN_PRINT = new Phrase(intPrimerButtonsCategoryID, 4, "&Print");
        /// <summary>Phrase ID=5 &Details"</summary>
        public static Phrase BTN_DETAILS = new Phrase(intPrimerButtonsCategoryID, 5, "&Details");
        /// <summary>Phrase ID=6 &Cancel"</summary>
        public static Phrase BTN_CANCEL = new Phrase(intPrimerButtonsCategoryID, 6, "&Cancel");
        /// <summary>Phrase ID=7 &Save"</summary>
        public static Phrase BTN_SAVE = new Phrase(intPrimerButtonsCategoryID, 7, "&Save");
        #endregion
    }
}
