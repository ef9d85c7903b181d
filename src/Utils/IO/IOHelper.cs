/*
 * Thin wrappers over XmlSerializer: each call makes a new serializer for typeof(T), and reads from
 * a path or an open reader or writes to a path.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace DalnoVan.Utils.IO
{
    /// <summary>
    /// Reads and writes objects as XML through XmlSerializer.
    /// </summary>
    public static class IOHelper
    {
        public static T LoadSerialized<T>(string path)
        {
            // A null resolver keeps the reader from fetching external resources the file refers
            // to, and the reader is closed when done.
            using (var reader = XmlReader.Create(path, new XmlReaderSettings { XmlResolver = null }))
                return LoadSerialized<T>(reader);
        }

        public static T LoadSerialized<T>(XmlReader reader)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public static void SaveSerialized<T>(T value, string path)
        {
            // StreamWriter creates or overwrites the file and writes UTF-8.
            using (var writer = new StreamWriter(path))
                new XmlSerializer(typeof(T)).Serialize(writer, value);
        }
    }
}
