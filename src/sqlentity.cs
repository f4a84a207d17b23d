/*
 * Carries to OnRunSql handlers a snapshot of an executed command, its parameters serialized to
 * XML, and the stored-procedure flag.
 */
using System.Collections;
using System.Xml;

namespace DBUtility.Data
{
    public class SqlEntity
    {
        private string _command = null;
        private string _params = null;
        private bool _isStoredProcedure = false;
        
        public string Command
        {
            get { return _command; }
            set { _command = value; }
        }

        public string Params
        {
            get { return _params; }
            set { _params = value; }
        }

        public bool IsStoredProcedure
        {
            get { return _isStoredProcedure; }
            set { _isStoredProcedure = value; }
        }

        /// <summary>
        /// Returns an empty string for null. Otherwise it writes one add element per key under a
        /// Params root, in Hashtable enumeration order, so key id with value 5 becomes an add
        /// element with key "id" and value "5". An empty table gives a root with no children.
        /// </summary>
        public static string HashTable2Xml(Hashtable ht)
        {
            if (ht != null)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml("<?xml version=\"1.0\" ?><Params></Params>");
                // The root element is the document's only element, so this name lookup always
                // finds it.
                XmlElement rootElement = xmlDoc.SelectSingleNode("Params") as XmlElement;
                foreach (object k in ht.Keys)
                {
                    XmlElement tmpElement = xmlDoc.CreateElement("add");
                    tmpElement.SetAttribute("key", k.ToString());
                    // A null value gives an empty attribute, as DBNull does.
                    tmpElement.SetAttribute("value", System.Convert.ToString(ht[k]));
                    rootElement.AppendChild(tmpElement);
                }
                return xmlDoc.OuterXml;
            }
            return string.Empty;
        }
    }
}
