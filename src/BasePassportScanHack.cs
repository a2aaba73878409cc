/*
 * Base for body-scan hacks that link a hack widget to a passport entry. Subclasses supply the
 * passport name. The scanned state is whether the progression manager has triggered the event ID
 * made of EVENT_PREFIX plus that name, and it drives the widget's alpha and icon color. LabelName
 * holds a display label that subclasses set; each non-empty assignment raises LabelNameChanged.
 */
using System;
using UnityEngine;

[DoNotSerializePublic()]
[RequireComponent(typeof(BioObject))]
public abstract class BasePassportScanHack : BioHack
{
    public const string EVENT_PREFIX = "BodyScan_";

    public abstract string PassportXmlName
    {
        get;
    }

    private string labelName = "???";

    public event System.Action LabelNameChanged;

    public string LabelName
    {
        get { return labelName;}
        protected set
        {
            // Null or empty values are ignored, so the label keeps its last value (initially
            // "???") and no event fires.
            if(string.IsNullOrEmpty(value) == false)
            {
                labelName = value;
                
                if(LabelNameChanged != null)
                {
                    LabelNameChanged();
                }
            }
        }
    }

    protected override void InitCustom()
    {
        hackType = hackTypes.BodyScan;

        if(overrideIcons == false)
        {
            unlockedIcon = UIHackWidget.HackIcon.bodyscan;
            lockedIcon = UIHackWidget.HackIcon.bodyscan;
        }
    }

    public override float GetAlphaFactor()
    {
        float result = 0.0f;

        // Unlike IsScannedOnce, this tolerates a missing progression manager and then uses the
        // base alpha. E.g. with PassportXmlName "X" the event checked is "BodyScan_X", and a
        // triggered event gives alpha 0.5.
        if(GlobalSingletonWrapper<ProgressionMgr>.Instance != null && GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(EVENT_PREFIX + PassportXmlName))
        {
            // Scanned mode
            result = 0.5f;
        }
        else
        {
            result = base.GetAlphaFactor();
        }

        return result;
    }

    public bool IsScannedOnce()
    {
        return GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(EVENT_PREFIX + PassportXmlName);
    }

    public override void GetHackIcon(out UIHackWidget.HackIcon icon, out Color color)
    {
        icon = UIHackWidget.HackIcon.bodyscan;
        // A scanned passport uses the default bio-object color and an unscanned one the body-scan
        // widget color; GetHackIconColor makes the same choice.
        color = IsScannedOnce() ? WorldProperties.Instance.colorBioObjectDefault : WorldProperties.Instance.colorBodyscanWidget;
    }

    public override Color GetHackIconColor()
    {
        return IsScannedOnce() ? WorldProperties.Instance.colorBioObjectDefault : WorldProperties.Instance.colorBodyscanWidget;
    }
}
