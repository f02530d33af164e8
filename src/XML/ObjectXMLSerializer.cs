/*
 * Each call builds a new XmlSerializer for T and holds the file open only for that one read or
 * write.
 */
using System.IO;
using System.Xml.Serialization;

namespace MW3.XML
{
    /// <summary>
    /// Reads and writes one object as an XML file with XmlSerializer.
    /// </summary>
    public static class ObjectXMLSerializer<T> where T : class
    {
        public static T Load(string path)
        {
            // FileShare.Read lets other readers open the file while it is being loaded.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void Save(T obj, string path)
        {
            // FileMode.Create truncates an existing file, so a save replaces all of its earlier
            // content.
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
            }
        }
    }
}
