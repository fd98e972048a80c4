using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Reads and writes the game's XML data over System.Xml.Serialization: from an XML string, from
/// a TextAsset under Resources, and to a file. With a key other than NO_ENCRYPTION the text is
/// encrypted as Base64 by Usefull.Crypto. Input that cannot be read gives null.
/// </summary>
public static class XMLSerializer
{
    public static T DeserializeFromXMLString<T>(string xml, Usefull.Crypto.ECryptoKey key) where T : class
    {
        if (string.IsNullOrEmpty(xml))
        {
            return null;
        }

        if (key != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION)
        {
            string decrypted;
            if (!Usefull.Crypto.TryDecryptFromBase64String(xml, key, out decrypted))
            {
                return null;
            }
            xml = decrypted;
        }

        // A byte order mark left at the start of the text would stop the XML reader.
        xml = xml.TrimStart('\uFEFF');
        if (xml.Trim().Length == 0)
        {
            return null;
        }

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return serializer.Deserialize(reader) as T;
            }
        }
        catch (InvalidOperationException)
        {
            return null;
        }
        catch (XmlException)
        {
            return null;
        }
    }

    /// <summary>
    /// resourcesPath is a path under Resources without extension, e.g. "XML/Config/config".
    /// </summary>
    public static T DeserializeFromXMLTextAsset<T>(string resourcesPath, Usefull.Crypto.ECryptoKey key) where T : class
    {
        TextAsset textAsset = Resources.Load<TextAsset>(resourcesPath);
        if (textAsset == null)
        {
            DebugUtils.LogError("XMLSerializer: no TextAsset at " + resourcesPath);
            return null;
        }
        return DeserializeFromXMLString<T>(textAsset.text, key);
    }

    /// <summary>
    /// Writes UTF-8 XML to filePath, replacing the file; encrypted first unless NO_ENCRYPTION.
    /// </summary>
    public static void SerializeToXML<T>(T obj, string filePath, Usefull.Crypto.ECryptoKey key) where T : class
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = new UTF8Encoding(false);
        settings.Indent = true;

        string xml;
        using (MemoryStream stream = new MemoryStream())
        {
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                serializer.Serialize(writer, obj);
            }
            xml = Encoding.UTF8.GetString(stream.ToArray());
        }

        string text;
        Usefull.Crypto.TryEncryptToBase64String(xml, key, out text);
        File.WriteAllText(filePath, text, new UTF8Encoding(false));
    }
}
