/*
 * Loads key-to-text pairs once, on first use of Instance, from the /strings/string nodes of the
 * "strings" resource, and returns them by key. A key listed twice keeps its last text. An unknown
 * key comes back unchanged, so a missing entry shows the key itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class Localization
{
	private static Localization instance;
	
	private string xmlText;
	private IDictionary<string, string> texts = new Dictionary<string, string>();
	
	private Localization()
	{
		xmlText = Resources.Load<TextAsset>("strings").text;
		
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(xmlText);
		foreach(XmlNode node in xml.SelectNodes("/strings/string"))
		{
			texts[node.Attributes["key"].Value] = node.InnerText;
		}
	}
	
	public static Localization Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new Localization();
			}
			
			return instance;
		}
	}
	
	public string GetText(string key)
	{
		string text;
		if(texts.TryGetValue(key, out text))
			return text;
		return key;
	}
	
	public string getXMLText()
	{
		return xmlText;
	}
}
