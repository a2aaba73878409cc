/*
 * Scans the project's C# sources for comment lines tagged as localizable, gives tags that lack an
 * id a generated one, and writes every tagged string to an XML resource grouped by file. At
 * runtime it looks strings up by id in that resource and caches the results. A tag is a comment
 * starting with //LOC or // LOC that holds quoted text, optionally followed by the id prefix and
 * an id. The update runs in passes: find tagged files, collect the ids in use, rewrite lines
 * missing ids, convert those files to LF endings, then build and save the XML. Lookups share one
 * lazily loaded document and one dictionary, and TriggerReload drops both.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Text;

public static class HardcodedLocalizedTextManager
{

	private const string LOC_STRING_ELEMENT_NAME = "LOCString";
    /// <summary>
    /// Separates a tag's quoted text from its id, as in // LOC "Play" LOCID: Menu42. Everything
    /// after the prefix to the end of the line is the id.
    /// </summary>
    private const string LOC_STRING_ID_PREFIX = " LOCID: ";

	public const string HARDCODED_STRINGS_XML_FILE_NAME = "Xml/HardcodedStrings";
	
	/// <summary>
	/// Maps each id to its resolved text, misses included as the not-found marker, so each id
	/// reaches the XML at most once until TriggerReload.
	/// </summary>
	private static Dictionary<string, string> cachedStrings = new Dictionary<string, string>();
	
    private static XmlDocument xmlDocument = null;
	
	/// <summary>
	/// This is the function that will update the hardcoded string database from all existing C# classes
    /// You should set a breakpoint in VS right after this function is called, check the outputted file
    /// then continue execution (F5). When that is done, in Unity3D it will show as changed files
    /// (because we manually edit the files sometimes). Don't only commit the HardcodedStrings.xml
    /// but also all other C# files that were changed, so when people will pull, they won't have
    /// to redo the process.
    /// </summary>
    public static void UpdateHardcodedStringDatabase()
	{
		// The file is saved under Assets/Resources so it can be loaded as a Resources asset.
		string savePath = Application.dataPath + "/Resources/" + HARDCODED_STRINGS_XML_FILE_NAME + ".xml";
		
		if (!Directory.Exists(Path.GetDirectoryName(savePath)))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(savePath));
		}
		if (File.Exists(savePath)){
            // Resetting the attributes first lets Delete succeed on a read-only file.
            File.SetAttributes(savePath, FileAttributes.Normal);
            File.Delete(savePath);
		}
		
		List<string> filesContainingLOCTags = new List<string>();
        List<string> filesMissingClassIDs = new List<string>();
        foreach (string csFilePath in GetAllCSFiles())
        {
            if (Path.GetFileName(csFilePath) == "HardcodedLocalizedTextManager.cs")
            {
                //Skip this file
                continue;
            }
            string line;
            using (StreamReader sr = new StreamReader(csFilePath))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    if (isLineLOCTag(line))
                    {
                        if (!filesContainingLOCTags.Contains(csFilePath))
                        {
                            filesContainingLOCTags.Add(csFilePath);
                        }

                        // A file is listed once for rewriting when at least one of its tag lines
                        // lacks the id prefix.
                        if (!filesMissingClassIDs.Contains(csFilePath) && !LOCLineHasID(line))
                        {
                            filesMissingClassIDs.Add(csFilePath);
                        }
                    }
                }
            }
        }

        // Ids are gathered from every line containing the prefix in all tagged files before any
        // rewrite, so generated ids avoid ids in other files too.
        List<string> idsUsed = new List<string>();
        foreach (string filePath in filesContainingLOCTags) {
            using (StreamReader sr = new StreamReader(filePath,Encoding.UTF8)){
                string line;
                while ((line = sr.ReadLine()) != null) {
                    if (LOCLineHasID(line))
                    {
                        idsUsed.Add(getLOCLineID(line));
                    }
                }
            }
        }

        foreach (string missingIDFilePath in filesMissingClassIDs) {

            FileInfo tempfileInfo = new FileInfo(missingIDFilePath);
            bool tempIsReadOnly = tempfileInfo.IsReadOnly;
            // Read-only is lifted for the delete and move below and restored on the replacement
            // file afterwards.
            tempfileInfo.IsReadOnly = false;

            // The rewritten copy goes to a temp file that then replaces the source, so the source
            // is never read and written at the same time.
            string tempFile = Path.GetTempFileName();

            using (StreamWriter sw = new StreamWriter(tempFile,false,Encoding.UTF8)){
                using (StreamReader sr = new StreamReader(missingIDFilePath, Encoding.UTF8)) {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        string editedLine = line;
                        if (isLineLOCTag(line) && !LOCLineHasID(line))
                        {
                            // Keeps the line's leading whitespace, so two tabs before the tag stay
                            // two tabs.
                            string tabs = line.Substring(0, line.Length - line.TrimStart().Length);

                            string idToInsert = GetOriginalID(idsUsed, Path.GetFileName(missingIDFilePath));

                            editedLine = tabs;

                            // The line is rebuilt in one form, so //LOC becomes // LOC and
                            // anything after the last quote is dropped before the id is appended.
                            editedLine +=  "// LOC \"" + getLOCLineText(line) + "\"";

                            editedLine += LOC_STRING_ID_PREFIX + idToInsert;
                        }
                        sw.WriteLine(editedLine);
                    }
                }
            }
            File.Delete(missingIDFilePath);
            File.Move(tempFile, missingIDFilePath);

            tempfileInfo = new FileInfo(missingIDFilePath);
            tempfileInfo.IsReadOnly = tempIsReadOnly;
        }

        //Need to fix Windows Line Endings, otherwise to will fuck up the UI translations and you will have to change
        //Your localization file manually
        foreach (string missingIDFilePath in filesMissingClassIDs)
        {
            FileInfo tempfileInfo = new FileInfo(missingIDFilePath);
            bool tempIsReadOnly = tempfileInfo.IsReadOnly;
            tempfileInfo.IsReadOnly = false;

            string tempFile = Path.GetTempFileName();

            using (StreamWriter sw = new StreamWriter(tempFile, false, Encoding.UTF8))
            {
                using (StreamReader sr = new StreamReader(missingIDFilePath, Encoding.UTF8))
                {
                    // This separate pass runs only after every id insertion has been written, and
                    // it reads each file whole.
                    string wholeText = sr.ReadToEnd();
                    wholeText = wholeText.Replace("\r\n", "\n");
                    sw.Write(wholeText);
                }
            }
            File.Delete(missingIDFilePath);
            File.Move(tempFile, missingIDFilePath);

            tempfileInfo = new FileInfo(missingIDFilePath);
            tempfileInfo.IsReadOnly = tempIsReadOnly;
        }
		
		
		XmlDocument xmlDoc = new XmlDocument();
		
		// Document shape: a HardcodedStrings root, one child per tagged file named after its file
		// name, and one LOCString per tag holding an ID attribute and the quoted text.
		XmlElement rootXmlElement = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("HardcodedStrings"));
		
		//Collect all Text Instances
		foreach (string filePath in filesContainingLOCTags) {
			
			XmlElement fileXmlElement = null;
			
			using (StreamReader sr = new StreamReader(filePath,Encoding.UTF8)){
                string line;
                while ((line = sr.ReadLine()) != null) {
                    if (isLineLOCTag(line)) {
                        //Create a file node when you find the first text instance
                        if (fileXmlElement == null) {
                            // A file gets an element only once its first tag is found.
                            fileXmlElement = (XmlElement)rootXmlElement.AppendChild(xmlDoc.CreateElement(Path.GetFileName(filePath)));
                        }
									
						XmlAttribute xIDAtt = xmlDoc.CreateAttribute("ID");
                        // getLOCLineID gives an empty string when a tag has no prefix.
                        xIDAtt.Value = (getLOCLineID(line));

                        XmlElement locStringElement = (XmlElement)fileXmlElement.AppendChild(xmlDoc.CreateElement(LOC_STRING_ELEMENT_NAME));
                        locStringElement.Attributes.Append(xIDAtt);

						locStringElement.InnerText = getLOCLineText(line);
					}
				}
			}
		}
		
		xmlDoc.Save(savePath);
	}

	/// <summary>
	/// This function will return the text that is assigned to the given id
	/// in the localized strings file, and if it does not find it, returns "LOCALIZED NOT FOUND"
	/// </summary>
	/// <param name="id">The id of a text instance in Assets/Resources/Xml/HardcodedStrings.xml</para></param>
	/// <returns>The string assigned to the text instance, or "LOCALIZED NOT FOUND"</returns>
    public static string getLocalizedString(string id)
    {
        // A miss returns the not-found marker text itself; only the bool overload separates a miss
        // from a hit.
        string returnString;
        getLocalizedString(id, out returnString);
        return returnString;
    }

    /// <summary>
    /// Uses the fallback whenever the lookup reports a miss, which includes a null or empty id.
    /// </summary>
    public static string getLocalizedString(string id, string fallback)
    {
        string returnString;
        if (!getLocalizedString(id, out returnString))
        {
            returnString = fallback;
        }
        return returnString;
    }

    /// <summary>
    /// The next lookup reloads the document from whatever path LocalizationManager gives at that
    /// time and resolves every id again.
    /// </summary>
    public static void TriggerReload()
    {
        xmlDocument = null;
        cachedStrings.Clear();
    }

    public static bool getLocalizedString(string id, out string xmlString)
    {
        if (string.IsNullOrEmpty(id))
        {
            xmlString = "LOCALIZED NOT FOUND";
            return false;
        }

        // True when the id is not yet cached; only then is the XML searched.
        bool doesCacheContainString = !cachedStrings.ContainsKey(id);
        if (doesCacheContainString)
        {
            if (xmlDocument == null)
            {
                // The document is loaded once, from the path LocalizationManager returns, and
                // shared by all later misses.
                string locDir = LocalizationManager.GetLocalizedVersionOfFileDirectory(HARDCODED_STRINGS_XML_FILE_NAME);

                TextAsset xmlText = (TextAsset)Resources.Load(locDir);
                xmlDocument = new XmlDocument();
                // With a null XmlResolver, external references in the XML are not fetched.
                xmlDocument.XmlResolver = null;
                // If the resource is missing, the document stays empty and its DocumentElement is
                // null. Every id is then cached as not found until TriggerReload.
                if (xmlText != null)
                {
                    xmlDocument.LoadXml(xmlText.text);
                }
            }



            XmlNode rootNode = xmlDocument.DocumentElement;

            bool found = false;

            if (rootNode != null)
            {
                // Searches two levels under the root, file elements and then their string
                // elements. Any attribute whose value equals the id counts as a match, and the
                // first match in document order wins.
                foreach (XmlNode classNode in rootNode.ChildNodes)
                {
                    foreach (XmlNode stringNode in classNode.ChildNodes)
                    {
                        foreach (XmlAttribute attribute in stringNode.Attributes)
                        {
                            if (attribute.Value == id)
                            {
                                found = true;
                                // Turns the literal two-character sequences backslash-n and
                                // backslash-quote into a real newline and a real quote.
                                string foundString = stringNode.InnerText.Replace("\\n", "\n");
                                foundString = foundString.Replace("\\\"", "\"");
                                // Empty text is stored as the not-found marker, so the method
                                // reports a miss for it.
                                if (string.IsNullOrEmpty(foundString))
                                {
                                    foundString = "LOCALIZED NOT FOUND";
                                }
                                cachedStrings.Add(id, foundString);
                                break;
                            }
                        }
                        if (found) break;
                    }
                    if (found) break;
                }
            }

            if (!found)
            {
                cachedStrings.Add(id, "LOCALIZED NOT FOUND");
            }
		}
		
		xmlString = cachedStrings[id];

		// Success is judged by comparing with the marker, so stored text equal to the marker also
		// reports false.
		return cachedStrings[id] != "LOCALIZED NOT FOUND";
	}
	
	/// <summary>
	/// Returns the text between the first and last double quote. For // LOC "Hi" LOCID: A1 the
	/// quotes sit at 7 and 10: the first Substring gives "Hi, and the second drops the opening
	/// quote, leaving Hi.
	/// </summary>
	private static string getLOCLineText(string line) {
        int firstIndexOfQuote = line.IndexOf("\"");
        int lastIndexOfQuote = line.LastIndexOf("\"");
	
		line = line.Substring(firstIndexOfQuote,lastIndexOfQuote - firstIndexOfQuote);
		line = line.Substring(1,line.Length -1 );
		
		return line;
	}
	
	private static string getLOCLineID(string line) {
		if (LOCLineHasID(line)) {
            // The id runs from just after the first prefix to the end of the line, trailing spaces
            // included.
            int firstIndexOfID = line.IndexOf(LOC_STRING_ID_PREFIX) + LOC_STRING_ID_PREFIX.Length;
            line = line.Substring(firstIndexOfID, line.Length - firstIndexOfID);
            return line;
        }
        return string.Empty;
	}

    private static bool LOCLineHasID(string line) {
        return line.Contains(LOC_STRING_ID_PREFIX);
    }

	
	/// <summary>
	/// Appends a random whole number from 0 to 100000000 to the file name without its extension, so
	/// Menu.cs might give Menu4213377. It retries until the id is not in takenIDs.
	/// </summary>
	private static string GetOriginalID(List<string> takenIDs, string fileName) {
        while (true) {

            string newID = Path.GetFileNameWithoutExtension(fileName) + Mathf.FloorToInt(Random.value * 100000000);
            if (!takenIDs.Contains(newID)) {
                return newID;
            }
        }
	}
	
	private static bool isLineLOCTag(string line) {
        line = line.TrimStart();
        // Both spacings are accepted, and the quote check keeps a //LOC comment without quoted
        // text from counting as a tag.
        return ((line.StartsWith("//LOC") || line.StartsWith("// LOC")) && line.Contains("\""));
	}

    private static IEnumerable<string> RecusiveDirectorySearch(string directory)
    {
        // Yields files from subdirectories only, listing each subdirectory's own files before
        // recursing into it; files directly in the starting directory are not yielded.
        foreach (string subdir in Directory.GetDirectories(directory))
        {
            foreach (string fileName in Directory.GetFiles(subdir))
            {
                yield return fileName.Replace("\\","/");
            }
            foreach (string subDirFile in RecusiveDirectorySearch(subdir))
            {
                yield return subDirFile;
            }
        }
    }

    private static IEnumerable<string> GetAllCSFiles()
    {
        string directory = Application.dataPath;
        foreach(string filePath in RecusiveDirectorySearch(directory))
        {
            // The extension match is case-sensitive, so only files ending in lowercase .cs are
            // scanned.
            if (Path.GetExtension(filePath) == ".cs") {
                yield return filePath;
            }
        }
    }


}
