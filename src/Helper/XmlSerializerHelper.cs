/*
 * Turns XML text into typed objects and reuses one XmlSerializer per target type. Serializers are
 * kept in a process-wide cache keyed by the type's full name. A lock guards creation so that
 * concurrent callers build each serializer only once.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace VELLAREX.Helper
{
    public static class XmlSerializerHelper
    {
        static readonly ConcurrentDictionary<string, XmlSerializer> serializerCache = new ConcurrentDictionary<string, XmlSerializer>();
        static readonly object syncRoot = new object();

        /// <summary>
        /// XML到OBJECT
        /// </summary>
        public static TReturn ToObj<TReturn>(string xml)
        {
            // Null or empty input returns default(TReturn) without parsing.
            if (string.IsNullOrEmpty(xml))
                return default(TReturn);

            XmlSerializer serializer = GetXmlSerializer(typeof(TReturn));
            // The string is encoded as UTF-8 bytes before it is passed to the serializer.
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return (TReturn)serializer.Deserialize(ms);
            }
        }

        static XmlSerializer GetXmlSerializer(Type type)
        {
            XmlSerializer serializer;
            // The first lookup takes no lock; on a miss the lookup is repeated under the lock, so
            // two threads racing on a new type build only one serializer.
            if (!serializerCache.TryGetValue(type.FullName, out serializer))
            {
                lock (syncRoot)
                {
                    if (!serializerCache.TryGetValue(type.FullName, out serializer))
                    {
                        serializer = new XmlSerializer(type);
                        serializerCache.TryAdd(type.FullName, serializer);
                    }
                }
            }

            return serializer;
        }
    }
}
