/*
 * Hack that starts a serialized DynamicEvent when activated and uses a serialized label as its
 * name; nothing happens when no event is assigned.
 */
using UnityEngine;


public class DynamicEventHack : BioHack
{
    [SerializeField]
    DynamicEvent dynamicEvent;

    [SerializeField]
    private string labelName = "Hack";
    public string LabelName { get{ return labelName;} }

    protected override void InitCustom()
    {
		hackType = hackTypes.DynamicEvent;
        hackName = labelName;
    }

    protected override void HandleActivateHack()
    {
        if(dynamicEvent != null)
        {
            dynamicEvent.StartEvent();
		}
    }
    
}
