using System;
using UnityEngine;

/// <summary>
/// A document read from the world (an email, a news page...): it shows the title and body of the
/// data point that opened it, and tells when its close button is clicked.
/// </summary>
public class UIEnvDataReadable : MonoBehaviour
{
    public event Action OnClose;

    [SerializeField]
    private UILabel titleLabel = null;
    [SerializeField]
    private UILabel bodyLabel = null;
    [SerializeField]
    private UIEnvDataCloseButton closeButton = null;

    void Awake()
    {
        EnvDataStringDatabase.OnPopulateEnvDataString += Populate;
        if (closeButton != null)
        {
            closeButton.OnCloseButtonTap += Close;
        }
    }

    void OnDestroy()
    {
        EnvDataStringDatabase.OnPopulateEnvDataString -= Populate;
        if (closeButton != null)
        {
            closeButton.OnCloseButtonTap -= Close;
        }
    }

    private void Populate(EnvDataStringDatabase.EnvDataString envDataString)
    {
        if (titleLabel != null)
        {
            titleLabel.text = envDataString.Title;
        }
        if (bodyLabel != null)
        {
            bodyLabel.text = envDataString.Body;
        }
    }

    public void Close()
    {
        if (OnClose != null)
        {
            OnClose();
        }
    }
}
