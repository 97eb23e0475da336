/*
 * Writes any object to an XML file and reads one back as T, with XmlSerializer built from the
 * object's runtime type or from T.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Common.Utils
{
    public class XMLOp
    {
        public static void Serialize(object item, string path)
        {
            XmlSerializer mySerializer = new XmlSerializer(item.GetType());
            System.IO.StreamWriter xmlStream = new System.IO.StreamWriter(path);
            mySerializer.Serialize(xmlStream.BaseStream, item);
            xmlStream.Close();
        }

        public static T Deserialize<T>(string path)
        {
            XmlSerializer s = new XmlSerializer(typeof(T));
            System.IO.StreamReader r = new System.IO.StreamReader(path);
            // With DTDs prohibited and no resolver, the reader rejects document type declarations
            // and fetches no external entities.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            T data = (T)s.Deserialize(XmlReader.Create(r.BaseStream, settings));
            r.Close();
            return data;
        }
    }
}
