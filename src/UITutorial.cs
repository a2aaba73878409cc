/*
 * Gives named access to a fixed set of tutorial GameObjects set up in the inspector. Awake indexes
 * them by ObjectID and hides them all, and DisplayTutorial then shows or hides one by ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITutorial : MonoBehaviour
{
    [System.Serializable]
    public class UITutorialObject
    {
        [SerializeField]
        private GameObject _tutorialObject;
        [SerializeField]
        private string _objectID;

        public GameObject TutorialObject { get { return _tutorialObject; } }
        public string ObjectID { get { return _objectID; } }
    }

    [SerializeField]
    private List<UITutorialObject> _tutorialObjects;
    private Dictionary<string, GameObject> _objectDictionary;

    private void Awake()
    {
        _objectDictionary = new Dictionary<string, GameObject>();
        foreach(UITutorialObject tutorial in _tutorialObjects)
        {
            // A duplicate or null ObjectID makes Dictionary.Add throw, which stops Awake before
            // the remaining objects are hidden.
            _objectDictionary.Add(tutorial.ObjectID, tutorial.TutorialObject);
            tutorial.TutorialObject.SetActive(false);
        }
    }

    /// <summary>
    /// An ID with no entry is ignored without error.
    /// </summary>
    public void DisplayTutorial(string tutorialName, bool newState)
    {
        GameObject tutorialObject = GetGameObjectByID(tutorialName);
        if(tutorialObject != null)
        {
            tutorialObject.SetActive(newState);
        }
    }

    private GameObject GetGameObjectByID(string id)
    {
        GameObject tutorialObject;
        _objectDictionary.TryGetValue(id, out tutorialObject);
        return tutorialObject;
    }
}
