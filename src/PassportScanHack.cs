/*
 * Opens a passport inventory view for a named XML entry and labels the hack from that entry. Init
 * fills in a default entry name when none is set, reads the entry's "labelname" field and uses it
 * for the lower label text, falling back to a fixed string when the field is missing or empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassportScanHack : BasePassportScanHack
{
    [SerializeField]
    private string passportXmlName = "guard_sample";

    public override string PassportXmlName { get { return this.passportXmlName; } }

    protected override void InitCustom()
    {
        base.InitCustom();

        // A blank inspector value is replaced, so the lookup below always has a name.
        if (string.IsNullOrEmpty(passportXmlName))
        {
            passportXmlName = "guard_sample";
        }
        // Loading runs before UpdateHackLabelText so the label refresh sees the loaded text.
        LoadPassportData();
        UpdateHackLabelText();
    }

    private void LoadPassportData()
    {
        Dictionary<string, string> character = UILoadPassportXML.GetXmlItems(passportXmlName, true);
        string labelName;
        if (!character.TryGetValue("labelname", out labelName))
        {
            labelName = null;
        }
        
        if (!string.IsNullOrEmpty(labelName))
        {
            hackLowerText = labelName;
            // LabelName is only set when the entry provides a non-empty name; the fallback path
            // leaves it unchanged.
            this.LabelName = labelName;
        }
        else
        {
            hackLowerText = "Me, Change";
        }
    }

    protected override void HandleActivateHack()
    {
        InventoryUIInstantiator.InstantiateInventoryUI(null, passportXmlName);
    }
}
