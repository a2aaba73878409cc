using System.Xml.Serialization;

/// <summary>
/// One recorded take of a dialog cue: the audio cue that plays it.
/// </summary>
public class DialogVarientData
{
    [XmlAttribute]
    public bool Enabled = true;

    [XmlAttribute]
    public string AudioCueName;
}
