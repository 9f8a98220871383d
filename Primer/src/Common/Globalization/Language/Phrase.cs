using System;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

namespace Primer.Common.Globalization.Language
{
    /// <summary>
    /// Summary description for Phrase.
    /// </summary>
    public class Phrase : PhraseBase
    {
        #region ClassManagement

        protected DataView _dv;
        protected int _phraseIdInteger;
        /// <summary>
        /// -1 for a phrase with no category.
        /// </summary>
        protected int _categoryIdInteger = -1;
        protected string _phraseString;

        public Phrase(int categoryId, int phraseId, string phrase)
        {
            _phraseIdInteger = phraseId;
            _phraseString = phrase;
            _categoryIdInteger = categoryId;

            // Registers this phrase's default text in both the default table and the shared set.
            if (PhraseDataSet != null)
            {
                DataRow dr = DefaultPhrasesDataTable.NewRow();
                dr["PhraseId"] = phraseId;
                dr["CategoryId"] = categoryId;
                // -1 marks the entry as the built-in default text rather than a translation.
                dr["LanguageId"] = -1;
                dr["Phrase"] = phrase;

                try
                {
                    // The view is filtered to this phrase's key, so later translations merged into
                    // the table appear through it.
                    _dv = new DataView(PhraseDataSet.Tables[0]);
                    _dv.RowFilter = "PhraseID=" + phraseId.ToString() + " And CategoryID=" + categoryId.ToString();
                    _dv.Sort = "PhraseID ASC";

                    // A duplicate PhraseID/CategoryID throws ConstraintException here; it is only
                    // traced and the existing text stays in effect.
                    DefaultPhrasesDataTable.Rows.Add(dr);
                    PhraseDataSet.Tables[0].ImportRow(dr);
                }
                catch (Exception exception)
                {
                    string message = "An error occured while creating the following phrase: Phrase='" + phrase + "', PhraseID=" + phraseId.ToString() +
                        ", CategoryID=" + categoryId.ToString() + Environment.NewLine;

                    if (exception.GetType() == typeof(System.Data.ConstraintException) && _dv != null && _dv.Count > 0)
                    {
                        message += "A phrase defined as Phrase='" + _dv[0]["Phrase"].ToString() + "' already exists." + Environment.NewLine;
                    }

                    Trace.WriteLine(message);
                }
            }
        }

        /// <summary>
        /// Special method that will create a string (as Text method does), but will also substitute special tags #<number>?.
        /// The method will iterate the values array and replace the special tags #<number>? with the corresponding value, #1? will be substituted for the first value in the value array for example.
        /// </summary>
        /// <remarks>Note that #<number>? is a special string identifier within the text that was created with Text. It is NOT an argument # of the FormatText method.</remarks>
        /// <param name="values">One or many substitution values for the corresponding string identifiers.</param>
        /// <returns>A string built ready to use.</returns>
        public virtual String FormatText(params Object[] values)
        {
            if (values == null || values.Length == 0)
            {
                // Without values, placeholders such as #1? are left in the text.
                return this.Text();
            }
            else
            {
                String tempText = this.Text();

                for (int i = 1; i <= values.Length; i++)
                {
                    String stringIdentifier = "#" + i.ToString() + "?";
                    // Placeholder numbers start at 1: #1? takes values[0]. A null value throws
                    // NullReferenceException.
                    tempText = tempText.Replace(stringIdentifier, values[(i - 1)].ToString());
                }

                return tempText;
            }
        }

        public virtual int CategoryId()
        {
            return _categoryIdInteger;
        }

        public virtual int PhraseId()
        {
            return _phraseIdInteger;
        }

        public virtual DataView DataView()
        {
            return _dv;
        }

        /// <summary>
        /// Binds to the filtered view, so the control follows changes to the phrase table.
        /// </summary>
        public virtual void DataBinding(Control control, string bindingPropertyName)
        {
            control.DataBindings.Clear();
            control.DataBindings.Add(new Binding(bindingPropertyName, _dv, "Phrase"));
        }

        public virtual void DataBinding(Control control)
        {
            DataBinding(control, "Text");
        }

        public virtual string DefaultPhrase()
        {
            return _phraseString;
        }

        public virtual string Text()
        {
            if (_dv == null || _dv.Count == 0)
            {
                return _phraseString;
            }
            // Shows the first match from the shared table, falling back to the constructor text
            // when there is none.
            return _dv[0]["phrase"].ToString();
        }

        /// <summary>Normal string identifier, if no formats arguments are defined, or formatted string identifier if any params are defined.</summary>
        /// <param name="Values">Formats argument(s) that will be filled in the string identifier as defined by #1?, #2? #and so fourth.</param>
        public virtual String Text(params Object[] Values)
        {
            if (Values == null || Values.Length == 0)
            {
                return this.Text();
            }
            else
            {
                String tempText = this.Text();
                for (int i = 0; i < Values.Length; i++)
                {
                    String stringIdentifier = "#" + (i + 1).ToString() + "?";
                    tempText = tempText.Replace(stringIdentifier, Values[i].ToString());
                }

                return tempText;
            }
        }

        #endregion
    }
}
