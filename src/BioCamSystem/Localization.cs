/*
 * Looks up localized display names by GUID in an XML sheet that is read on first use into a static
 * dictionary. TryFindName triggers that load, converts the GUID to its string form and returns a
 * status along with the name, giving an empty name when none is found.
 */
using UnityEngine;
using System.Xml;

using System.Collections.Generic;

namespace BioCamSystem {
	public static class Localization {
		public enum Status {
			LOCALIZED,
			NOT_IN_SHEET,
			MISSING_GUID,
			INVALID_GUID
		}



		public const string BIOCAM_FILE_DIRECTORY = "Xml/BioCamNames";
		private static Dictionary<string, string> localizedNameDictionary;

		public static Status TryFindName(GUID guid, out string name) {
			LoadLocalizedNames();

			Status status;

			// A null GUID gives MISSING_GUID; any non-null GUID not in the sheet gives
			// NOT_IN_SHEET with an empty name.
			if (guid != null) {
				string stringGuid = GUID.StringRepresentation (guid.GuidAsIntArray);

				bool loadSuccess = localizedNameDictionary.TryGetValue (stringGuid, out name);

				if (loadSuccess) {
					status = Status.LOCALIZED;
				} else if (!guid.IsValid ()) {
					status = Status.NOT_IN_SHEET;
					name = string.Empty;
				} else {
					status = Status.NOT_IN_SHEET;
					name = string.Empty;
				}
			} else {
				status = Status.MISSING_GUID;
				name = string.Empty;
			}

			return status;
		}

		public static void LoadLocalizedNames() {
			// Loads only while the dictionary is null, so the sheet is read once and later calls
			// reuse it.
			if (localizedNameDictionary == null) {
				TextAsset textAsset = LocalizationSerializationUtil.LoadLocalizedTextAsset (BIOCAM_FILE_DIRECTORY);

				XmlDocument xmlDoc = new XmlDocument (); // xmlDoc is the new xml document.
				// With no resolver, the parser does not fetch external DTDs or entities referenced
				// by the sheet.
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml (textAsset.text); // load the file.
				XmlNode rootNode = xmlDoc.DocumentElement; // root node of the file.
				XmlNodeList xnl = rootNode.ChildNodes;
				int numChildren = xnl.Count;

				localizedNameDictionary = new Dictionary<string, string> (numChildren);

				for (int i = 0; i < numChildren; ++i) {
					XmlNode node = xnl [i];
					// Each child element with an attribute becomes an entry, with the first
					// attribute's value as the key and the element's text as the name; children
					// without attributes are skipped.
					if (node.Attributes != null && node.Attributes.Count > 0) {
						string nodeGUID = node.Attributes [0].Value;
						try {
							// Add throws on a repeated key, so the first entry for a GUID wins.
							localizedNameDictionary.Add (nodeGUID, node.InnerText);
						}catch (System.ArgumentException) {
							// ignore duplicates
						}
					}
				}
			}
		}
	}
}
