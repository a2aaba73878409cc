/*
 * Imports a save exported as an XML-serialized array of three strings into the save system. The
 * strings go to StatTracker, PlayerSaveData and WorldStateSaveData in that order, all through one
 * ES2Writer from SaveLoadMgr, which is then passed to ProcessSaveWriter. Start downloads the XML
 * when the component starts, then resumes the checkpoint. LoadLocalFileIntoSlot reads a file from
 * disk into a chosen slot and does not resume.
 */
using System.Collections;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class XMLSaveImporter : MonoBehaviour
{
    public XMLSaveImporter()
    {

    }

    /// <summary>
    /// Runs as a coroutine. Yielding the WWW suspends until the download completes, and only then
    /// are its bytes parsed.
    /// </summary>
    private IEnumerator Start()
    {
        WWW www = new WWW("https://saves.example/SaveXML/EmailedSavedData.xml");
        yield return www;

        using (MemoryStream assetStream = new MemoryStream(www.bytes))
        {
            using (XmlTextReader reader = new XmlTextReader(assetStream))
            {
                // A null resolver stops the reader from fetching external DTDs or entities
                // referenced by the document.
                reader.XmlResolver = null;

                XmlSerializer serializer = new XmlSerializer(typeof(string[]));

                string[] saveData = (string[])serializer.Deserialize(reader);
                if (saveData != null)
                {
                    // Exactly three elements are required. Any other count is logged and nothing
                    // is written.
                    if (saveData.Length == 3)
                    {
                        // ProcessSaveWriter runs inside the using block, so it receives the writer
                        // before disposal.
                        using (ES2Writer writer = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveWriter())
                        {
                            StatTracker.Save_RawDataString_Debug(saveData[0], writer);
                            PlayerSaveData.Save_RawDataString_Debug(saveData[1], writer);
                            WorldStateSaveData.Save_RawDataString_Debug(saveData[2], writer);

                            GlobalSingletonWrapper<SaveLoadMgr>.Instance.ProcessSaveWriter(writer);
                        } // disposes ES2 writer

                        // Resuming happens only after the writer block has closed. The component
                        // then destroys its own GameObject, so the import runs once per instance.
                        GlobalSingletonWrapper<SaveLoadMgr>.Instance.ResumeCheckpoint(null, true, false);

                        if (gameObject != null) Destroy(gameObject);
                    }
                    else
                    {
                        Debug.LogError("[SaveLoadDebugMenu] Save data does not have 3 elements, has " + saveData.Length);
                    }
                }
                else
                {
                    Debug.LogError("[SaveLoadDebugMenu] Save data is null");
                }
            }

        }
    }
    
    /// <summary>
    /// Static, so it needs no component instance. It selects the given slot before requesting the
    /// writer. An empty path or a missing file is only logged.
    /// </summary>
    public static void LoadLocalFileIntoSlot (uint slot, string path)
    {
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
        {
            using (StreamReader reader = new StreamReader(path))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(string[]));

                // The StreamReader is handed straight to the serializer, so this path does not
                // apply the null XmlResolver that Start sets.
                string[] saveData = (string[])serializer.Deserialize(reader);

                if (saveData != null)
                {
                    if (saveData.Length == 3)
                    {
                        Debug.Log(string.Format("Loading Local file from '{0}' ito slot {1}", path, slot));
                        GlobalSingletonWrapper<SaveLoadMgr>.Instance.SelectUserSlot(slot, false);
                        using (ES2Writer writer = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveWriter())
                        {
                            StatTracker.Save_RawDataString_Debug(saveData[0], writer);
                            PlayerSaveData.Save_RawDataString_Debug(saveData[1], writer);
                            WorldStateSaveData.Save_RawDataString_Debug(saveData[2], writer);

                            GlobalSingletonWrapper<SaveLoadMgr>.Instance.ProcessSaveWriter(writer);
                        } // disposes ES2 writer
                    }
                    else
                    {
                        Debug.LogError("[SaveLoadDebugMenu] Save data does not have 3 elements, has " + saveData.Length);
                    }
                }
                else
                {
                    Debug.LogError("[SaveLoadDebugMenu] Save data is null");
                }
            }
        }
        else
        {
            Debug.LogError("[SaveLoadDebugMenu] Path or file is incorrect!");
        }
    }
}
