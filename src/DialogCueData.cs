using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A dialog cue as a dialog cue sheet describes it: its name, its takes and the order they play in.
/// </summary>
public class DialogCueData
{
    public enum DialogsOrder
    {
        SequentialClamp,
        SequentialLoop,
        RandomOrder
    }

    [XmlAttribute]
    public string Name;

    [XmlAttribute]
    public DialogsOrder Order = DialogsOrder.RandomOrder;

    public List<DialogVarientData> Varients = new List<DialogVarientData>();
}
