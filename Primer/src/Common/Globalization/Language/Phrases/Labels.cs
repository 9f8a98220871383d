/*
 * Declares the label, menu and command phrases of category 4, one static Phrase per text with IDs
 * 1 to 42 in declaration order. Each phrase is built when the class is first used and adds its
 * default row to the shared phrase tables. Text then returns the loaded language text when a row
 * with the same IDs exists, and otherwise the default shown here.
 */
namespace Primer.Common.Globalization.Language.Phrases
{
    abstract public class Labels
    {
        #region ClassManagement
        /// <summary>
        /// Must stay above the phrases, since static fields initialize in text order and a later
        /// declaration would leave each phrase with category 0.
        /// </summary>
        private static int intPrimerLabelsCategoryID = 4;

        /// <summary>Phrase ID=1 "User:"</summary>
        public static Phrase USER_NAME = new Phrase(intPrimerLabelsCategoryID, 1, "User:");

        /// <summary>Phrase ID=2 "Password:"</summary>
        public static Phrase PASSWORD = new Phrase(intPrimerLabelsCategoryID, 2, "Password:");

        /// <summary>Phrase ID=3 "Logon"</summary>
        public static Phrase TITLE_LOGIN = new Phrase(intPrimerLabelsCategoryID, 3, "Logon");

        /// <summary>Phrase ID=4 "Enter username and password"</summary>
        public static Phrase TITLE_LOGIN_DESCRIPTION = new Phrase(intPrimerLabelsCategoryID, 4, "Enter username and password");

        /// <summary>
        /// IDs run on without gaps, so a new label takes 43. Reusing an ID breaks the table's key:
        /// the duplicate is only traced, and its Text would show the other phrase's text.
        /// </summary>
        public static Phrase PRIVILEGE = new Phrase(intPrimerLabelsCategoryID, 5, "User Management");

        public static Phrase ROLE = new Phrase(intPrimerLabelsCategoryID, 6, "Role");

        public static Phrase FUNCTION = new Phrase(intPrimerLabelsCategoryID, 7, "Function");

        public static Phrase ACTIVE = new Phrase(intPrimerLabelsCategoryID, 8, "Active");

        /// <summary>
        /// Same text as the Dialogs phrase of this name, but the key (category 4, ID 9) differs, so
        /// each is translated separately.
        /// </summary>
        public static Phrase DESCRIPTION = new Phrase(intPrimerLabelsCategoryID, 9, "Description");

        /// <summary>
        /// The &amp; marks the keyboard access key when the text is shown on a WinForms menu or
        /// button, so &amp;Archive underlines A.
        /// </summary>
        public static Phrase MNU_ARCHIVE = new Phrase(intPrimerLabelsCategoryID, 10, "&Archive");

        public static Phrase MNU_LOGIN_AS = new Phrase(intPrimerLabelsCategoryID, 11, "&Log in as...");

        /// <summary>
        /// Here the access key is t, unlike the &amp;Print text of the print button phrase.
        /// </summary>
        public static Phrase MNU_PRINT = new Phrase(intPrimerLabelsCategoryID, 12, "Prin&t");

        public static Phrase MNU_QUIT = new Phrase(intPrimerLabelsCategoryID, 13, "&Quit");

        public static Phrase MNU_HELP = new Phrase(intPrimerLabelsCategoryID, 14, "&Help");

        public static Phrase MNU_WINDOWS = new Phrase(intPrimerLabelsCategoryID, 15, "&Windows");

        public static Phrase MNU_SHOWLASTERROR = new Phrase(intPrimerLabelsCategoryID, 16, "Show last error...");

        public static Phrase MNU_ABOUT = new Phrase(intPrimerLabelsCategoryID, 17, "&About");

        public static Phrase MNU_VIEW = new Phrase(intPrimerLabelsCategoryID, 18, "&View");

        public static Phrase TOPMOST = new Phrase(intPrimerLabelsCategoryID, 19, "Topmost");

        public static Phrase REBALANCE = new Phrase(intPrimerLabelsCategoryID, 20, "Rebalance");

        public static Phrase NEW_VERTICAL_GROUP = new Phrase(intPrimerLabelsCategoryID, 21, "New vertical group");

        public static Phrase NEW_HORIZONTAL_GROUP = new Phrase(intPrimerLabelsCategoryID, 22, "New horizontal group");

        public static Phrase MOVE_TO_PREVIOUS_GROUP = new Phrase(intPrimerLabelsCategoryID, 23, "Move to previous group");

        public static Phrase MOVE_TO_NEXT_GROUP = new Phrase(intPrimerLabelsCategoryID, 24, "Move to next group");

        public static Phrase HIDEALL = new Phrase(intPrimerLabelsCategoryID, 25, "Hide all");

        public static Phrase SHOWALL = new Phrase(intPrimerLabelsCategoryID, 26, "Show all");

        public static Phrase MNU_CLOSE = new Phrase(intPrimerLabelsCategoryID, 27, "&Close");

        public static Phrase MNU_FONT = new Phrase(intPrimerLabelsCategoryID, 28, "&Font");

        public static Phrase FILTER = new Phrase(intPrimerLabelsCategoryID, 29, "Filter");

        public static Phrase FILTER_SELECTION = new Phrase(intPrimerLabelsCategoryID, 30, "Filter selection");

        public static Phrase FILTER_REMOVESELECTION = new Phrase(intPrimerLabelsCategoryID, 31, "Remove Filter selection");

        public static Phrase FILTER_REMOVEFILTERANDSORT = new Phrase(intPrimerLabelsCategoryID, 32, "Remove sort and selection filter");

        /// <summary>
        /// IDs follow declaration order, not meaning: the descending sort counterpart is ID 42.
        /// </summary>
        public static Phrase SORT_ASCENDING = new Phrase(intPrimerLabelsCategoryID, 33, "Sort ascending");

        public static Phrase FREEZE = new Phrase(intPrimerLabelsCategoryID, 34, "Freeze");

        public static Phrase ROW = new Phrase(intPrimerLabelsCategoryID, 35, "Row");

        public static Phrase COLUMN = new Phrase(intPrimerLabelsCategoryID, 36, "Column");

        public static Phrase SETTINGS = new Phrase(intPrimerLabelsCategoryID, 37, "Settings");

        /// <summary>
        /// Separate from MNU_PRINT (ID 12), so the menu item and this label can be translated
        /// differently.
        /// </summary>
        public static Phrase PRINT = new Phrase(intPrimerLabelsCategoryID, 38, "Print");

        public static Phrase PREVIEW = new Phrase(intPrimerLabelsCategoryID, 39, "Preview");

        public static Phrase DELETE_ITEM = new Phrase(intPrimerLabelsCategoryID, 40, "Delete item");

        /// <summary>
        /// DELETE and DELETE_ITEM are two keys, so translating one leaves the other with its
        /// default text.
        /// </summary>
        public static Phrase DELETE = new Phrase(intPrimerLabelsCategoryID, 41, "Delete");

        public static Phrase SORT_DESCENDING = new Phrase(intPrimerLabelsCategoryID, 42, "Sort descending");
        #endregion
    }
}
