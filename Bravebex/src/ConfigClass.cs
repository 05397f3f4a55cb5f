/*
 * Reads and writes flat key/value settings stored as child elements of one root element. Reads use
 * the document passed to the constructor. Writes reload the encrypted file named by strFileName,
 * change it and save it back, so SaveConfig never touches the in-memory document that ReadConfig
 * searches.
 */
using System;
using System.Xml;

public class ConfigClass
{
	private XmlDocument m_xmlDoc;
	public string strFileName;
	public ConfigClass(XmlDocument xmlDoc)
	{
		this.m_xmlDoc = xmlDoc;
	}
	public string ReadConfig(string configKey)
	{
		string result = string.Empty;
		// Only the document's first child is searched, so a key under any other node is not found
		// and comes back as the empty string.
		XmlNode xmlNode = this.m_xmlDoc.ChildNodes.Item(0);
		if (xmlNode == null)
		{
			return result;
		}
		foreach (XmlNode childNode in xmlNode.ChildNodes)
		{
			if (childNode.Name.Equals(configKey))
			{
				result = childNode.InnerText;
				break;
			}
		}
		return result;
	}
	public bool ReadBool(string key)
	{
		string s = this.ReadConfig(key);
		// The float is truncated toward zero before the test, so a stored value between 0 and 1
		// reads as false.
		return (int)Utility.StringToFloat(s) > 0;
	}
	public void SaveConfig(string configKey, string configValue)
	{
		XmlDocument xmlDocument = EncryptXMLDocument.Load(this.strFileName, false);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("Config");
		bool flag = false;
		if (xmlNode != null)
		{
			foreach (XmlNode childNode in xmlNode.ChildNodes)
			{
				if (childNode.Name == configKey)
				{
					childNode.InnerXml = configValue;
					flag = true;
					break;
				}
			}
		}
		// When no child has the key, a new element is appended so later reads of the saved file
		// find it.
		if (!flag)
		{
			XmlNode newNode = xmlDocument.CreateElement(configKey);
			newNode.InnerText = configValue;
			xmlNode.AppendChild(newNode);
		}
		EncryptXMLDocument.SaveToEncryptXML(xmlDocument, this.strFileName);
	}
}
