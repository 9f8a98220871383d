/*
 * Holds the phrase data shared by every Phrase in static fields. A default table keyed on PhraseID
 * and CategoryID collects each phrase's built-in text, and the Phrase objects read the first table
 * of a data set through filtered DataViews. Setting LanguageDataSet empties that first table,
 * merges the defaults back in and then merges the loaded table. Loaded text therefore replaces
 * default text for matching keys, and unmatched defaults remain. WriteToXML and ReadFromXML save
 * and reload the set with its schema.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;

namespace Primer.Common.Globalization.Language
{
    /// <summary>
    /// Summary description for PhraseBase.
    /// </summary>
    public abstract class PhraseBase
    {
        #region ClassManagement

        protected static DataSet _dsPhrases = new DataSet();
        protected static DataTable _dtDefaultPhrases = new DataTable("Language");

        protected PhraseBase()
        {
            CreateColumnsForDefaultPhraseDataTable();
        }

        #endregion

        #region Statics

        protected static void CreateColumnsForDefaultPhraseDataTable()
        {
            // The column check makes this run only once, although every constructor calls it; the
            // merge then gives the set a first table with the same columns and key.
            if (_dtDefaultPhrases.Columns.Count == 0)
            {
                _dtDefaultPhrases.Columns.Add("PhraseID", System.Type.GetType("System.Int32"));
                _dtDefaultPhrases.Columns.Add("CategoryID", System.Type.GetType("System.Int32"));
                _dtDefaultPhrases.Columns.Add("LanguageID", System.Type.GetType("System.Int32"));
                _dtDefaultPhrases.Columns.Add("Phrase", System.Type.GetType("System.String"));
                _dtDefaultPhrases.PrimaryKey = new DataColumn[] { _dtDefaultPhrases.Columns["PhraseID"], _dtDefaultPhrases.Columns["CategoryID"] };

                _dsPhrases.Merge(_dtDefaultPhrases);
            }
        }

        public static DataTable DefaultPhrasesDataTable
        {
            get { return _dtDefaultPhrases; }
            set { _dtDefaultPhrases = value; }
        }

        public static DataSet PhraseDataSet
        {
            get { return _dsPhrases; }
            set { _dsPhrases = value; }
        }

        /// <summary>Sets the the DataSet property with datatable holding all phrases</summary>
        public static DataSet LanguageDataSet
        {
            set
            {
                // The incoming table must have PhraseID and CategoryID columns; keying it the same
                // way lets Merge replace matching rows instead of adding duplicates.
                value.Tables[0].PrimaryKey = new DataColumn[] { value.Tables[0].Columns["PhraseID"], value.Tables[0].Columns["CategoryID"] };
                // The table is emptied rather than replaced, so DataViews that Phrase objects
                // built on it keep working and see the merged rows.
                _dsPhrases.Tables[0].Clear();
                _dtDefaultPhrases.AcceptChanges();
                _dsPhrases.Merge(_dtDefaultPhrases);
                _dsPhrases.Merge(value.Tables[0]);
                _dsPhrases.AcceptChanges();
            }
        }

        public void WriteToXML(string fileName)
        {
            _dsPhrases.WriteXml(fileName, XmlWriteMode.WriteSchema);
        }

        public void ReadFromXML(string fileName)
        {
            // ReadSchema restores the key written by WriteToXML; the reader closes the stream
            // also if ReadXml throws.
            XmlTextReader xtr = new XmlTextReader(new FileStream(fileName, FileMode.Open));
            xtr.XmlResolver = null;
            DataSet ds = new DataSet();
            try
            {
                ds.ReadXml(xtr, XmlReadMode.ReadSchema);
            }
            finally
            {
                xtr.Close();
            }
            // Merged as LanguageDataSet does, so the DataViews of existing Phrase objects see it.
            LanguageDataSet = ds;
        }
        #endregion
    }
}
