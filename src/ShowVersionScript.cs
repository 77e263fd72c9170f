/*
 * Fills a UI label with the build version, formatted through TextConstants.VersionDisplay, when
 * the object starts.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

public class ShowVersionScript : MonoBehaviour
{
    [SerializeField]
    private Text versionLabel;

    void Awake()
    {
    }

	// Use this for initialization
	void Start()
    {
        versionLabel.text = string.Format(TextConstants.VersionDisplay, ConfigUtils.VersionNumber);
	}
}
