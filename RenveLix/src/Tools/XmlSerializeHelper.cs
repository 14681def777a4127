using System;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.CompilerServices;

namespace RenveLix.Tools
{
    /// <summary>
    /// XML序列化與反序列化
    /// </summary>
    public static class XmlSerializeHelper
    {
        /// <summary>
        /// xml反序列化物件(Deserialize xml which is bound to object or structure.)
        /// </summary>
        /// <param name="type">物件類別</param>
        /// <param name="xml">xml</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object Deserialize(Type type, string xml)
        {
            // Throws on null xml; malformed xml raises InvalidOperationException from
            // XmlSerializer.
            using (StringReader sr = new StringReader(xml))
            {
                XmlSerializer serializer = new XmlSerializer(type);
                return serializer.Deserialize(sr);
            }
        }

        /// <summary>
        /// xml反序列化物件(Deserialize xml which is bound to object or structure.)
        /// </summary>
        /// <typeparam name="T">物件類別</typeparam>
        /// <param name="xml">xml</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Deserialize<T>(string xml)
        {
            Type type = typeof(T);
            object result = Deserialize(type, xml);
            if (result == null)
            {
                return default(T);
            }
            // Guards against the serializer returning a different type, returning the default
            // instead of throwing.
            if (result is T)
            {
                return (T)result;
            }
            return default(T);
        }

        /// <summary>
        /// xml反序列化物件(Deserialize xml which is bound to object or structure.)
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object Deserialize(Type type, Stream stream)
        {
            // The stream is read from its current position and not disposed here; the caller owns
            // it.
            var xmlSerializer = new XmlSerializer(type);
            return xmlSerializer.Deserialize(stream);
        }

        /// <summary>
        /// 物件序列化為 XML 字串(Serialized object as a XML string)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Serializer(Type type, object obj)
        {
            // The XML is written with the serializer's default UTF-8 encoding and read back with
            // detected encoding, so the declaration and text round-trip.
            MemoryStream memoryStream = new MemoryStream();
            XmlSerializer xmlSerializer = new XmlSerializer(type);
            xmlSerializer.Serialize(memoryStream, obj);
            // Rewinds so the reader starts at the written XML instead of the end of the stream.
            memoryStream.Position = 0;
            StreamReader sr = new StreamReader(memoryStream);
            string str = sr.ReadToEnd();

            sr.Dispose();
            memoryStream.Dispose();
            return str;
        }
    }
}
