using System;
using System.Xml;
using System.Windows.Forms;

using Primer.Common;
using Primer.Common.DataSource;
using Primer.Common.DataSource.DataSet;

namespace Primer.Common.DataSource
{
	/// <summary>
	/// Class that will help us find stored connection string in systemconfiguration.xml
	/// &lt;PrimerSystemConfiguration&gt;
	/// 	&lt;Systems&gt;
	///			&lt;System&gt;
	///				&lt;SystemID&gt;1&lt;/SystemID&gt;
	///				&lt;DataBaseEntries&gt;
	///					&lt;DataBaseEntry&gt;
	///						&lt;DatabaseID&gt;Primer&lt;/DatabaseID&gt;
	///						&lt;ConnectionString&gt;user id=primer1;&lt;/ConnectionString&gt;
	///						&lt;Info&gt;Primer Test&lt;/Info&gt;
	///					&lt;/DataBaseEntry&gt;
	///					&lt;DataBaseEntry&gt;
	///						&lt;DatabaseID&gt;Primer1&lt;/DatabaseID&gt;
	///						&lt;ConnectionString&gt;user id=primer2;&lt;/ConnectionString&gt;
	///						&lt;Info&gt;Primer Test 1&lt;/Info&gt;
	///					&lt;/DataBaseEntry&gt;
	///				&lt;/DataBaseEntries&gt;
	///				&lt;ModuleName&gt;TestModule&lt;/ModuleName&gt;
	///			&lt;/System&gt;
	///			&lt;System&gt;
	///				&lt;SystemID&gt;2&lt;/SystemID&gt;
	///				&lt;DataBaseEntries&gt;
	///					&lt;DataBaseEntry&gt;
	///						&lt;DatabaseID&gt;Primer&lt;/DatabaseID&gt;
	///						&lt;ConnectionString&gt;user id=primer1;&lt;/ConnectionString&gt;
	///						&lt;Info&gt;Primer Test&lt;/Info&gt;
	///					&lt;/DataBaseEntry&gt;
	///					&lt;DataBaseEntry&gt;
	///						&lt;DatabaseID&gt;Primer1&lt;/DatabaseID&gt;
	///						&lt;ConnectionString&gt;user id=primer2;&lt;/ConnectionString&gt;
	///						&lt;Info&gt;Primer Test 1&lt;/Info&gt;
	///					&lt;/DataBaseEntry&gt;
	///				&lt;/DataBaseEntries&gt;
	///				&lt;ModuleName&gt;TestModule 2&lt;/ModuleName&gt;
	///			&lt;/System&gt;
	///		&lt;/Systems&gt;
	///	&lt;/PrimerSystemConfiguration&gt;
	/// </summary>
	public class ConnectionHelper
	{
		/// <summary>
		/// Returns a set of DatabaseEntry elements held in a DataBaseEntryCollection container.
		/// </summary>
		/// <param name="SystemID">Key value in the set that represent a set of databaseentries and modulename.</param>
		/// <param name="fileName">XML file on disc that contains the data.</param>
		/// <returns>A set of DataBaseEntry objects contained in a collection.</returns>
		public static DataBaseEntryCollection DataBaseEntryCollection(int SystemID, string fileName)
		{
		
			DataBaseEntryCollection objDataBaseEntryCollection = new	DataBaseEntryCollection();
			// The XPath constant selects the System elements themselves, since each match is
			// indexed below by its SystemID child.
			XmlNodeList xnlSystems = Primer.Common.DataSource.DataSet.XMLHandler.FetchNodeListFromXMLFile(Constants.XPATH_PRIMER_SYSTEMCONFIGURATION_SYSTEMS_SYSTEM_SYSTEMID, fileName);

			if(xnlSystems!=null && xnlSystems.Count>0)
			{
				for(int i=0; i<= xnlSystems.Count-1; i++)
				{
					//check here whether the selected system equals that of the input parameter
					if(xnlSystems[i]["SystemID"].InnerText.ToLower()==SystemID.ToString().ToLower())
					{
						// Relies on DataBaseEntries being the element directly after SystemID;
						// reordering the XML elements makes this read the wrong children.
						XmlNodeList xnlDataBaseEntries = xnlSystems[i]["SystemID"].NextSibling.ChildNodes;
						for(int j=0; j<=xnlDataBaseEntries.Count-1; j++)
						{
							// Each entry needs DatabaseID, ConnectionString and Info children,
							// otherwise the indexer returns null and this throws.
							objDataBaseEntryCollection.Add(new DataBaseEntry(xnlDataBaseEntries[j]["DatabaseID"].InnerText,
							xnlDataBaseEntries[j]["ConnectionString"].InnerText,
							false,
							xnlDataBaseEntries[j]["Info"].InnerText)
							);
						}
					}
				}
			}

			// An unknown SystemID, or a file with no systems, yields an empty collection rather
			// than null.
			return objDataBaseEntryCollection;

		}

		/// <summary>
		/// Gets all aliases defined i the input XML file containing system definitions.
		/// </summary>
		/// <param name="fileName">XML file on disc that contains the data.</param>
		/// <returns>An array of integers holding each Alias/SystemID value.</returns>
		public static int[] SystemAliases(string fileName)
		{
			int[] arrSystemAliases = new int[0];
			XmlNodeList xnlSystemIDs = Primer.Common.DataSource.DataSet.XMLHandler.FetchNodeListFromXMLFile(Constants.XPATH_PRIMER_SYSTEMCONFIGURATION_SYSTEMS_SYSTEM_SYSTEMID, fileName);

			//check parameterset in xml config file for primer database connection string
			if(xnlSystemIDs!=null && xnlSystemIDs.Count>0)
			{
				// One slot per System element; duplicate SystemID values are kept as they are, not
				// merged.
				arrSystemAliases = new int [xnlSystemIDs.Count];
				for(int i=0; i<xnlSystemIDs.Count; i++)
				{
					//add the systemid to the list if it does not exist in the set
					arrSystemAliases[i] = Convert.ToInt32(xnlSystemIDs[i]["SystemID"].InnerText);
				}
			}
			return arrSystemAliases;
		}
	}
}
