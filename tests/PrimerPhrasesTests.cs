/*
 * Exercises the phrase store through its static data sets. Rows are found by the pair of phrase id
 * and category id, and placeholders are filled from arguments. A translation is also written to
 * XML, edited, and read back into the language data set. The last test replaces the language data
 * set for the whole process, so it restores a copy of the default table in finally and later tests
 * see the default phrases.
 */
using System.Data;
using System.IO;
using Primer.Common.Globalization.Language;
using Xunit;
using Phrases = Primer.Common.Globalization.Language.Phrases;

namespace Tests
{
    /// <summary>
    /// The phrase store: lookup by id within a category, placeholders, XML export and a
    /// translation read back.
    /// </summary>
    public class PrimerPhrasesTests
    {
        [Fact]
        public void PhraseIsFoundByIdInItsCategory()
        {
            Phrase details = Phrases.Buttons.BTN_DETAILS;
            // The key is the pair (phrase id, category id) in that order, so the table's primary
            // key spans both columns.
            DataRow row = PhraseBase.PhraseDataSet.Tables[0].Rows.Find(new object[] { details.PhraseId(), details.CategoryId() });

            Assert.Equal("&Details", row["Phrase"]);
            // The same id in another category is another phrase.
            Phrase quit = Phrases.Dialogs.QUIT_APPLICATION_QUERY;
            Assert.Equal("Do you want to quit the application?", PhraseBase.PhraseDataSet.Tables[0].Rows.Find(new object[] { quit.PhraseId(), quit.CategoryId() })["Phrase"]);
            // The quit query shares its id with the OK button, which is why the category has to be
            // part of the key.
            Assert.Equal(Phrases.Buttons.BTN_OK.PhraseId(), quit.PhraseId());
        }

        [Fact]
        public void PlaceholdersAreFilledInOrder()
        {
            // Arguments fill the placeholders in order: 3 goes into the first and the string into
            // the second. Text with arguments gives the same result as FormatText.
            Assert.Equal("Exception 3: (Timeout)", Phrases.Exceptions.ERROR_TEXT_SUBST2.FormatText(3, "Timeout"));
            Assert.Equal("Exception 3: (Timeout)", Phrases.Exceptions.ERROR_TEXT_SUBST2.Text(3, "Timeout"));
            // With no arguments the placeholder markers stay in the returned text.
            Assert.Equal("Exception #1?: (#2?)", Phrases.Exceptions.ERROR_TEXT_SUBST2.FormatText());
        }

        [Fact]
        public void TranslationWrittenToXmlAndReadBackIsShown()
        {
            string file = Path.GetTempFileName();
            try
            {
                Phrases.Buttons.BTN_OK.WriteToXML(file);
                // The file written through BTN_OK also holds the Cancel phrase, so the whole set
                // is written. The ampersand appears escaped as &amp; in XML, so the replace
                // targets the escaped form.
                File.WriteAllText(file, File.ReadAllText(file).Replace(">&amp;Cancel<", ">&amp;Avbryt<"));
                Phrases.Buttons.BTN_OK.ReadFromXML(file);

                // Text now comes from the language data set, while DefaultPhrase still reads the
                // default table.
                Assert.Equal("&Avbryt", Phrases.Buttons.BTN_CANCEL.Text());
                Assert.Equal("&Cancel", Phrases.Buttons.BTN_CANCEL.DefaultPhrase());
            }
            finally
            {
                DataSet original = new DataSet();
                // A copy is added because a DataTable can belong to only one DataSet.
                original.Tables.Add(PhraseBase.DefaultPhrasesDataTable.Copy());
                PhraseBase.LanguageDataSet = original;
                File.Delete(file);
            }
            Assert.Equal("&Cancel", Phrases.Buttons.BTN_CANCEL.Text());
        }
    }
}
