using System.IO;
using System.Xml;

/// <summary>
/// 读写 XML 配置，加密时经 EncryptHelper 的 RC2
/// </summary>
public static class EncryptXMLDocument
{
    public static XmlDocument Load(string path, bool isEncrypt)
    {
        string text = File.ReadAllText(path);
        XmlDocument doc = new XmlDocument();
        // With no resolver, external entities and DTDs named in the XML are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml(isEncrypt ? EncryptHelper.DecryptRC2(text) : text);
        return doc;
    }

    /// <summary>
    /// Always writes encrypted, so read the file back with isEncrypt set to true.
    /// </summary>
    public static void SaveToEncryptXML(XmlDocument doc, string path)
    {
        File.WriteAllText(path, EncryptHelper.EncryptRC2(doc.OuterXml));
    }
}
