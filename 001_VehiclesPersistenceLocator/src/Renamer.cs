using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace VehiclesPersistenceLocator
{
    public static class Renamer
    {
        /// <summary>
        /// Reads a renamings file (&lt;Renaming ID=".." VehicleName=".."/&gt; entries) into ID -> name.
        /// A later entry for the same ID wins. Returns null when the file doesn't exist yet.
        /// </summary>
        public static Dictionary<long, string> GetDataFromXml(string p_xml_path)
        {
            if (!File.Exists(p_xml_path))
                return null;

            XmlDocument doc = new XmlDocument();
            doc.Load(p_xml_path);

            Dictionary<long, string> renamings = new Dictionary<long, string>();
            foreach (XmlElement renaming in doc.DocumentElement.GetElementsByTagName("Renaming"))
            {
                renamings[long.Parse(renaming.GetAttribute("ID"))] = renaming.GetAttribute("VehicleName");
            }

            return renamings;
        }
    }
}
