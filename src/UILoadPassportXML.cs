/*
 * Reads a character's passport fields from an XML text asset into a tag-name-to-text dictionary.
 * Initialize passes that dictionary to UIPassportPanel.SetInit; GetXmlItems is static and shares
 * one parsed document across callers.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

[RequireComponent(typeof(UIInventory))]
public class UILoadPassportXML : MonoBehaviour {

        public const string xmlFileDirectory = "xml/characters";
        public const string hopePassportXmlName = "hope";
        /// <summary>
        /// Parsed once during play and reparsed on every call outside play mode; the localize flag
        /// only matters on the call that parses.
        /// </summary>
        private static XmlDocument xmlDoc;

        [SerializeField]
        UIPassportPanel passportPanel;

        public void Initialize(string actorName)
        {
            if (passportPanel != null)
            {
                Dictionary<string, string> dict = GetXmlItems(actorName);
                passportPanel.SetInit(dict);
            }
        }

        public static Dictionary<string, string> GetXmlItems(string actorName, bool localize = true)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(actorName))
            {
                if (xmlDoc == null || !Application.isPlaying)
                {
                    xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    TextAsset textAsset;
                    if (localize) {
                        textAsset = LocalizationSerializationUtil.LoadLocalizedTextAsset(xmlFileDirectory);
                    } else {
                        textAsset = (TextAsset)Resources.Load(xmlFileDirectory);
                    }
                    xmlDoc.LoadXml(textAsset.text);
                }
                XmlNodeList elemList = xmlDoc.GetElementsByTagName(actorName);
                if (elemList.Count > 0)
                {
                    // interact only the first one node into passportPanel
                    XmlNodeList elemNodes = elemList[0].ChildNodes;
                    for (int i = 0; i < elemNodes.Count; i++)
                    {
                        // Each child of the first matching element becomes one entry:
                        // <actor><id>7</id></actor> gives id mapped to 7; a repeated child tag
                        // makes Dictionary.Add throw.
                        dict.Add(elemNodes[i].Name, elemNodes[i].InnerText);
                    }
                }
            }
            return dict;
        }
}
