/*
 * Adds priority requests to music streams while an actor is inside this object's trigger collider,
 * removes them on exit, and has the controller replan music each time. Requests are held only
 * while this object's ProgressionRestrictions, if any, are satisfied. With
 * checkEveryEventSatisfied, the trigger listens to ProgressionMgr events while occupied and
 * re-checks. hopeActivatedPriority records whether requests are held, so every add is paired with
 * one remove, including in OnDestroy. With no assigned streams, the request goes to Silence
 * instead.
 */
using UnityEngine;

public class AudioStreamTrigger : MonoBehaviour 
{
    [SerializeField]
    private AudioStream.PriorityType    priority     = AudioStream.PriorityType.Medium;
    [SerializeField]
    private AudioStream[]               _assignedStreams;

    private ProgressionRestrictions progressionRestrictions;
    
	/// <summary>
	/// Set on the first qualifying enter and cleared on exit; further enters while it is set are
	/// ignored.
	/// </summary>
	private bool hopeInside;
	private bool hopeActivatedPriority;
    [SerializeField]
	private bool checkEveryEventSatisfied;
	private bool subsribedForEventIDSatisfied;

    void Awake()
    {
        this.progressionRestrictions = this.GetComponent<ProgressionRestrictions>();
    }

    void Start()
    {
        
    }

	void OnDestroy()
	{
		// Requests still held at destruction are removed so they do not keep the streams ranked.
		if (this.hopeActivatedPriority)
		{
			this.hopeActivatedPriority = false;
			InformStreamController(false);
		}

		if (this.subsribedForEventIDSatisfied && GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
		{
			GlobalSingletonWrapper<ProgressionMgr>.Instance.OnEventSatisfied -= OnEventSatisfied;
			this.subsribedForEventIDSatisfied = false;
		}
	}

    void OnTriggerEnter(Collider other)
    {
        if (Actor.GetActorFromCollider(other, true) != null)
        {
            if (!this.hopeInside)
            {
                this.hopeInside = true;
                // An unrestricted trigger requests at once; a restricted one waits until its
                // restrictions are satisfied.
                this.hopeActivatedPriority = this.progressionRestrictions == null || this.progressionRestrictions.IsSatisfied();
                if (this.hopeActivatedPriority)
                {
					InformStreamController(true);
                }

				if (this.checkEveryEventSatisfied && this.subsribedForEventIDSatisfied == false && GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
				{
					GlobalSingletonWrapper<ProgressionMgr>.Instance.OnEventSatisfied += OnEventSatisfied;
					this.subsribedForEventIDSatisfied = true;
				}
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (Actor.GetActorFromCollider(other, true) != null)
        {
            if (this.hopeInside)
            {
                this.hopeInside = false;
                if (this.hopeActivatedPriority)
                {
                    this.hopeActivatedPriority = false;
					InformStreamController(false);
                }

				if (this.subsribedForEventIDSatisfied && GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
				{
					GlobalSingletonWrapper<ProgressionMgr>.Instance.OnEventSatisfied -= OnEventSatisfied;
					this.subsribedForEventIDSatisfied = false;
				}
            }
        }
    }

	/// <summary>
	/// Any satisfied event causes a re-check; the event ID itself is not used.
	/// </summary>
	private void OnEventSatisfied(string eventID)
	{
		CheckForSatisfied();
	}

	/// <summary>
	/// Acts only while occupied and only when the satisfied state has flipped, so requests are
	/// added or removed once per change.
	/// </summary>
	public void CheckForSatisfied()
	{
		if (this.hopeInside)
		{
			bool newPriority = this.progressionRestrictions == null || this.progressionRestrictions.IsSatisfied();

			if (newPriority != this.hopeActivatedPriority)
			{
				this.hopeActivatedPriority = newPriority;
				InformStreamController(this.hopeActivatedPriority);
			}
		}
    }

	/// <summary>
	/// With enter true, adds the priority value on every assigned music stream; with false, removes
	/// it. Music is then replanned once. Null or non-music entries are logged and skipped.
	/// </summary>
	private void InformStreamController(bool enter)
	{
		if (AudioStreamController.Instance != null)
		{
			int priorityValue = (int)this.priority;
			
			if (_assignedStreams != null && _assignedStreams.Length > 0)
			{
				for (int i = 0; i < _assignedStreams.Length; i++)
				{
					AudioStream stream = _assignedStreams[i];

					if (stream != null)
					{
						if (stream.IsMusic)
						{
							if (enter)
								stream.AddRequest(priorityValue);
							else
								stream.RemoveRequest(priorityValue);
						}
						else
						{
							Debug.LogError("[Audio] Stream trigger trying to start bg stream. The stream is probably marked incorrectly as bg.", this);
						}
					}
					else
					{
						Debug.LogError("[Audio] null assigned stream assigned to stream trigger", this);
					}
				}

				AudioStreamController.Instance.ReplanMusic();
			}
			else
			{
				// With no assigned streams, Silence is requested, so while held it outranks any
				// music with a larger value.
				AudioStreamController.RequestStream(AudioStreamController.Silence, true, priorityValue, enter);
				AudioStreamController.Instance.ReplanMusic();
			}
		}
	}
}
