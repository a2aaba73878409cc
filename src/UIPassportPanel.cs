/*
 * Fills the passport view from a dictionary of field names to text, as built by
 * UILoadPassportXML.GetXmlItems. SetInit writes the name, localized section headers and profile
 * values into NGUI labels using BBCode color and bold tags. It also loads the photo, flag and
 * stamp textures from Resources under UI/Passport. Missing text fields show ERROR; missing or
 * unloadable images hide their texture object.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPassportPanel : MonoBehaviour {
   [SerializeField] private UITexture photo;
   [SerializeField] private UILabel nameField;
   [SerializeField] private UILabel profile1, profile2;

    [SerializeField]
    private UILabel profileHeightLabel;
    [SerializeField]
    private UILabel profileHeightValueLabel;

    [SerializeField]
    private UILabel profileWeightLabel;
    [SerializeField]
    private UILabel profileWeightValueLabel;

    [SerializeField]
    private UILabel profileEyeLabel;
    [SerializeField]
    private UILabel profileEyeValueLabel;

    [SerializeField]
    private UILabel profileIDLabel;
    [SerializeField]
    private UILabel profileIDValueLabel;

    [SerializeField]
    private UILabel profileAliasesLabel;
    [SerializeField]
    private UILabel profileAliasesValueLabel;

    [SerializeField]
    private UILabel profileMedicalLabel;
    [SerializeField]
    private UILabel profileMedicalValueLabel;

    [SerializeField]
    private UILabel profileChargesLabel;
    [SerializeField]
    private UILabel profileChargesValueLabel;

    [SerializeField]
    private UITexture flag;
   [SerializeField]
   private UITexture specialstamp;
    [SerializeField]
    private UITexture recalibration;
   [SerializeField]
   private UITexture guardtype;
    [SerializeField]
    private UITexture metamorphosisStamp;
    [SerializeField]
    private GameObject closeButton;


    //transitions
    private const float fadeInDuration = .5f;
    private const float fadeOutDuration = .400f;

    /// <summary>
    /// NGUI BBCode: [RRGGBB] starts a color, [-] ends it, and [b] with [/b] bolds; headers are gray
    /// and bold.
    /// </summary>
    private const string BBCode_TextColor_Begin_Default = "[000000]";
    private const string BBCode_TextColor_Begin_Header = "[808080]";
    private const string BBCode_TextColor_End = "[-]";
    private const string BBCode_TextStyle_Bold_Begin = "[b]";
    private const string BBCode_TextStyle_Bold_End = "[/b]";
    private const string BBCode_Header_Begin = "[808080][b]";
    private const string BBCode_Header_End = "[/b][-]";

    /// <summary>
    /// closeButton must be assigned before this is called.
    /// </summary>
    public void ActivateCloseButton(bool activate) { closeButton.SetActive(activate); }

    public void SetInit(Dictionary<string, string> character)
   {
      LoadImage(character, photo, "photo", string.Empty);

      // In chapter CH4 the metamorphosis stamp is hidden; nothing here turns it back on, so it
      // stays hidden on later calls to this panel.
      if (GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter == ProgressionDatabase.EChapter.CH4)
      {
         metamorphosisStamp.enabled = false;
      }

      // FULL NAME
      nameField.text = BBCode_TextStyle_Bold_Begin + GetValueOrDefault(character, "passportname") + BBCode_TextStyle_Bold_End;

      // PROFILE HEIGHT
      profileHeightLabel.text = BBCode_TextColor_Begin_Default + CreateHeader("UIPassportPanel19377640");
      profileWeightLabel.text = BBCode_TextColor_Begin_Default + CreateHeader("UIPassportPanel87560704");
      profileEyeLabel.text = BBCode_TextColor_Begin_Default + CreateHeader("UIPassportPanel49582760");

      // Values may hold a backslash followed by n, taken literally from the XML, which becomes a
      // real line break, so a height written that way across two units shows on two lines.
      profileHeightValueLabel.text = BBCode_TextColor_Begin_Default + GetValueOrDefault(character, "height").Replace("\\n", "\n");
      profileWeightValueLabel.text = BBCode_TextColor_Begin_Default + GetValueOrDefault(character, "weight").Replace("\\n", "\n");
      profileEyeValueLabel.text = BBCode_TextColor_Begin_Default + GetValueOrDefault(character, "eye").Replace("\\n", "\n");

      //  PROFILE CONTENT1
      profileIDLabel.text = BBCode_TextColor_Begin_Default + CreateHeader("UIPassportPanel84806440");
      profileAliasesLabel.text = BBCode_TextColor_Begin_Default + CreateHeader("UIPassportPanel49078876");
      profileMedicalLabel.text = BBCode_TextColor_Begin_Default + CreateHeader("UIPassportPanel3285849");
      profileChargesLabel.text = BBCode_TextColor_Begin_Default + CreateHeader("UIPassportPanel85160616");

      profileIDValueLabel.text = BBCode_TextColor_Begin_Default + GetValueOrDefault(character, "id").Replace("\\n", "\n");
      profileAliasesValueLabel.text = BBCode_TextColor_Begin_Default + GetValueOrDefault(character, "aliases").Replace("\\n", "\n");
      profileMedicalValueLabel.text = BBCode_TextColor_Begin_Default + GetValueOrDefault(character, "medicalhistory").Replace("\\n", "\n");
      profileChargesValueLabel.text = BBCode_TextColor_Begin_Default + GetValueOrDefault(character, "charges").Replace("\\n", "\n");

      // IMAGES
      LoadImage(character, flag, "flag", "flag_");
      LoadImage(character, specialstamp, "specialstamp", "stamp_");
      LoadImage(character, recalibration, "recalibration", "stamp_");
      LoadImage(character, guardtype, "guardtype", "stamp_");
   }

   /// <summary>
   /// Fields missing from the dictionary display as ERROR.
   /// </summary>
   private string GetValueOrDefault(Dictionary<string, string> character, string id)
   {
      return GetValueOrDefault(character, id, "ERROR");
   }

   /// <summary>
   /// Returns def only when the key is absent; a present key with empty text returns the empty
   /// string.
   /// </summary>
   private string GetValueOrDefault(Dictionary<string, string> character, string id, string def)
   {
      string result;
      if (!character.TryGetValue(id, out result))
      {
         result = def;
      }
      return result;
   }

    private string CreateHeader(string locid)
    {
        return BBCode_Header_Begin + HardcodedLocalizedTextManager.getLocalizedString(locid) + BBCode_Header_End;
    }

    /// <summary>
    /// Example: key flag with value xyz loads UI/Passport/flag_xyz; the object is shown only if a
    /// texture comes back, and hidden when the key is missing or empty.
    /// </summary>
    private void LoadImage(Dictionary<string, string> character, UITexture uiTexture, string xmlId, string filePrefix)
   {
      string fileName;
      if (character.TryGetValue(xmlId, out fileName) && !string.IsNullOrEmpty(fileName))
      {
         uiTexture.mainTexture = (Texture)Resources.Load("UI/Passport/" + filePrefix + fileName, typeof(Texture));
            uiTexture.gameObject.SetActive(uiTexture.mainTexture != null);
        if (uiTexture.mainTexture == null)
        {
            uiTexture.gameObject.SetActive(false);
        }
        
      }
      else
      {
         uiTexture.gameObject.SetActive(false);
      }
   }
}
