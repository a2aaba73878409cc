using UnityEngine;

public class BackgroundAssigner : MonoBehaviour
{
    [SerializeField]
    private AudioStream streamToAssign;

    [SerializeField]
    private bool silentBackground = false;

    [SerializeField]
    private AudioStream musicToAssign;

    [SerializeField]
    private AudioStream[] musicsToAssign;

    [SerializeField]
    private bool silentMusic = false;

    [SerializeField]
    private string busSnapShotToAssign;

    void Start()
    {
#if !RENDER_IN_EDITOR
        Debug.LogError("[EditorTools] Editor object in build! BackgroundAssigner should be tagged as EditorOnly!", this);

        Destroy(gameObject);
#endif
    }

    public static void AssignBackgroundsToBioCams()
    {
        BioCam[] biocams = FindObjectsOfType(typeof (BioCam)) as BioCam[];

        BackgroundAssigner[] assigners = FindObjectsOfType(typeof(BackgroundAssigner)) as BackgroundAssigner[];
        if (assigners != null)
        {
            for (int i = 0; i < assigners.Length; ++i)
            {
                assigners[i].AssignStreamsToBioCams(biocams);
            }
        }
    } 

    private void AssignStreamsToBioCams(BioCam[] biocams)
    {
        if (GetComponent<Collider>() != null && biocams != null)
        {
            for (int i = 0; i < biocams.Length; ++i)
            {
                if (GetComponent<Collider>().bounds.Contains(biocams[i].transform.position))
                {
                    if (streamToAssign != null)
                    {
                        biocams[i].BackgroundSoundscape = streamToAssign.EventName;
                    }
                    else if (silentBackground)
                    {
                        biocams[i].BackgroundSoundscape = "Silence";
                    }
                    else
                    {
                        biocams[i].BackgroundSoundscape = null;
                    }
                    
                    if (musicToAssign != null)
                    {
                        biocams[i].MusicToPlay = musicToAssign.EventName;
                    }
                    else if (silentMusic)
                    {
                        biocams[i].MusicToPlay = "Silence";
                    }
                    else
                    {
                        biocams[i].MusicToPlay = null;
                    }

                    if (musicsToAssign != null)
                    {
                        string[] musicEventNames = new string[musicsToAssign.Length];
                        for (int j = 0; j < musicsToAssign.Length; ++j)
                        {
                            musicEventNames[j] = musicsToAssign[j].EventName;
                        }
                        biocams[i].MusicsToPlay = musicEventNames;
                    }
                    else
                    {
                        biocams[i].MusicsToPlay = null;
                    }

                    biocams[i].AudioBusSnapshot = busSnapShotToAssign;
                }
            }
        }
    }
}
