/*
 * Body-scan hack bound to an Actor. The actor's passport XML name keys the scan state and the
 * label, and the label is reloaded from the passport XML's "labelname" item whenever the owner or
 * the passport name changes. Activation toggles the actor's inventory menu.
 */
using System.Collections.Generic;


public class BodyScanHack : BasePassportScanHack
{
    private Actor _actor = null;


    public Actor Actor
    {
        get { return _actor; }
    }

    public override string PassportXmlName
    {
        // Null until SetOwner assigns an actor.
        get { return _actor != null ? _actor.PassportXMLName : null; }
    }

    public void SetOwner(Actor owner)
    {
        _actor = owner;

        TryLoadLabelName();
    }

    protected override void InitCustom()
    {
        base.InitCustom();

        UpdateHackLabelText();
    }

    public void UpdatePassportName(string passportName)
    {
        hackLowerText = passportName;
        UpdateHackLabelText();

        TryLoadLabelName();
    }

    protected override void HandleActivateHack()
    {
        if(_actor != null)
        {
            _actor.ToggleInventoryMenu();          
        }
    }

    private void TryLoadLabelName()
    {        
        // If the items are missing or have no "labelname" entry, LabelName stays unchanged.
        Dictionary<string, string> items = UILoadPassportXML.GetXmlItems(PassportXmlName, true);

        if(items != null)
        {
            string val = null;

            if(items.TryGetValue("labelname", out val))
            {
                LabelName = val;
            }
        }
    }

    protected override string GetDefaultSuccessCue()
    {
		return string.Empty;
    }
}
