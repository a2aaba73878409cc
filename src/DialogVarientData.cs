using System.Xml.Serialization;

/// <summary>
/// One recorded take of a dialog cue: the audio cue that plays it and its subtitle, if it has one.
/// </summary>
public class DialogVarientData
{
    [XmlAttribute]
    public bool Enabled = true;

    [XmlAttribute]
    public string AudioCueName;

    public Subtitle Subtitle;
}
