using System;
using System.Collections.Generic;
using System.Xml;

namespace Primer.Common.FlatFileParser
{
    /// <summary>
    /// Holder class for the input and mapping constant values.
    /// </summary>
    public static class HelperClass
    {
        /// <summary>
        /// Parse flat file given the input file on disk containing the data and the mappinffile that contains the information on how the content of the flat file is defined.
        /// The method is taking all elements in the the &gt;Fields&lt; element and treates each of hem as a column in a datatable.
        /// </summary>
        /// <param name="inputFile">Flat file residing on disc.</param>
        /// <param name="mappingFileName">XML file on disc that contain a data definition of the flat file in the format defined below:
        /// <Record>
        ///   <Field Name="ClockNumber" Length="9" Start="0"/>
        /// </Record>
        /// </param> 
        /// <returns>a List&lt;List&lt;Field&gt;&gt; data-structure. The union of data created stands for the number of rows in a corresponding datatable and the elements in the 
        /// inner List&lt;Field&gt; data structure are set of columns that will be added to that row.</returns>
        public static List<List<Field>> ParseFile(string inputFile, string mappingFileName)
        {
            // The mapping is read once and applied to every line of the input.
            List<Field> fieldDefinitions = GetFieldsDefinition(mappingFileName);

            //Iterate through all lines in the input file and apply the field definition on the row
            List<List<Field>> dataRows = new List<List<Field>>();

            using (System.IO.StreamReader sr = new System.IO.StreamReader(inputFile))
            {
                string row = sr.ReadLine();
                while (row != null)
                {
                    List<Field> dataRow = new List<Field>();

                    foreach (Field f in fieldDefinitions)
                    {
                        Field dataField = new Field();
                        // Substring throws when a line is shorter than Start + Length; for example
                        // Start=0, Length=9 needs at least 9 characters, so an empty trailing line
                        // fails.
                        dataField.Value = row.Substring(f.Start, f.Length);
                        dataField.Name = f.Name;
                        dataRow.Add(dataField);
                    }

                    // One inner list per line, including blank lines, with fields in mapping-file
                    // order.
                    dataRows.Add(dataRow);
                    row = sr.ReadLine();
                }
            }

            return dataRows;
        }

        /// <summary>
        /// XML file containing all attribute definitions that are defined on right hand side of the XML structure below.
        /// <Record>
        ///     <Field Name="ClockNumber" Length="9" Start="0"/>
        /// </Record>
        /// </summary>
        private static List<Field> GetFieldsDefinition(string mappingFile)
        {
            List<Field> fieldDefinitions = new List<Field>();
            XmlDocument doc = new XmlDocument();
            // A null resolver stops external entities and DTDs in the mapping file from being
            // fetched.
            doc.XmlResolver = null;
            doc.Load(mappingFile);

            foreach (XmlNode fieldNode in doc.SelectNodes("/Record/Field"))
            {
                Field field = new Field();
                // Name, Length and Start are all required; a missing attribute throws
                // NullReferenceException and a non-numeric value throws FormatException.
                field.Name = fieldNode.Attributes["Name"].Value;
                field.Length = Convert.ToInt32(fieldNode.Attributes["Length"].Value);
                field.Start = Convert.ToInt32(fieldNode.Attributes["Start"].Value);

                fieldDefinitions.Add(field);
            }

            return fieldDefinitions;
        }
    }

    /// <summary>
    /// Helper class in combination with HelperClass above.
    /// This one stores the content of each column that will be mapped into a new row in a non-existant datatable.
    /// </summary>
    public class Field
    {
        #region Private Members

        /// <summary>
        /// Serves as a definition (Name, Start, Length) for the mapping and as a parsed cell (Name,
        /// Value) for each line.
        /// </summary>
        private string _name;
        private int _start;
        private int _length;
        private string _value;

        #endregion Private Members

        #region Constructors
        #endregion Constructors

        #region Public Properties

        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }
        public int Start
        {
            get { return _start; }
            set { _start = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        #endregion Public Properties

        #region Protected/Internal/Private Methods
        #endregion Protected/Internal/Private Methods
    }
}
