using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using UnityEngine;

// Converts saved audio Xml files to new file formats and updates the original Xml file.
public class AudioXmlFormatConverter : MonoBehaviour
{
    // Relative path to the conversion XSL file that converts Xml file Version 1 to Version 2,
    // starting in the application's data folder.
    private const string RELATIVE_TRANSFORM_PATH_1_TO_2 = @"\Xml\AudioXmlConversionTransform.xsl";
	
    // Attempts to convert the given original file. The original file is updated if the conversion is successful.
    // Returns true if the file is in a valid format. Returns false if the conversion was unsuccessful, and any
    // rollback best effort will be done to leave the orginal file untouched.
    public bool ConvertAudioXmlFile(string originalFile)
    {
        // Load the xml doc to see if it has a Version element
        XmlDocument document = new XmlDocument();
        // A null resolver keeps external entities and DTDs from being fetched while loading.
        document.XmlResolver = null;
        document.Load(originalFile);
        XmlNodeList versionNodes = document.GetElementsByTagName("Version");
        if (versionNodes.Count > 0)
        {
            // Found the Version element, so check its value
            string versionNumber = versionNodes[0].InnerXml;
            byte version;
            // Text that is not a number from 0 to 255 fails to parse; only version 2 is accepted
            // without conversion.
            if (Byte.TryParse(versionNumber, out version))
            {
                if (version == 2)
                {
                    // Doc is Version 2, no conversion necessary
                    return true;
                }
                else
                {
                    // Unknown version -- shouldn't happen
                    return false;
                }
            }
            else
            {
                // Bad format of Version element
                return false;
            }
        }
        else
        {
            return Convert(originalFile, RELATIVE_TRANSFORM_PATH_1_TO_2);
        }
    }

    private bool Convert(string originalFile, string converterToUse)
    {
        // Read the original file
        XmlTextReader reader = new XmlTextReader(originalFile);
        reader.XmlResolver = null;

        // Create the output file and xml writer
        XmlWriterSettings writerSettings = new XmlWriterSettings();
        writerSettings.Indent = true;
        writerSettings.IndentChars = "\t";
        writerSettings.OmitXmlDeclaration = false;

        // The temp file gets a unique GUID name in the same folder, so the original stays
        // untouched until the final copy.
        string tempFileLocation = Path.GetDirectoryName(originalFile) + @"\" + Guid.NewGuid().ToString() + ".xml";
        XmlWriter xmlWriter = XmlWriter.Create(tempFileLocation, writerSettings);

        // Load the XSL file that describes the transformation
        XslCompiledTransform transform = new XslCompiledTransform();
        transform.Load(Application.dataPath + converterToUse);

        bool result;
        try
        {
            // Transform
            transform.Transform(reader, xmlWriter);
            result = true;
        }
        catch (XsltException)
        {
            result = false;
        }

        // Both are closed before the copy so the temp file is flushed and no longer locked.
        reader.Close();
        xmlWriter.Close();

        if (result)
        {
            // Copy the file over the original
            File.Copy(tempFileLocation, originalFile, true);
        }

        // Delete the temp file
        File.Delete(tempFileLocation);

        return result;
    }
}
