using UnityEngine;

public class SoundMute : MonoBehaviour
{
    public GameObject mutedIcon;
    public UIButton[] muteDependents;

    // Use this for initialization
    private void Start()
    {
    }

    private void OnClick()
    {
        SoundManager.Mute();
    }

    // Update is called once per frame
    private void Update()
    {
        // read from sound manager (migh be changed)
        var muteStatus = SoundManager.IsMuted();
        mutedIcon.SetActive(muteStatus);
        // Copied into settings every frame, so a mute changed elsewhere still ends up in settings.
        AppState.Instance.settings.mute = muteStatus;

        // disable/enable etc
        foreach (var dependent in muteDependents)
        {
            // The sound controls stay greyed out for as long as sound is muted.
            dependent.isEnabled = !muteStatus;
        }
    }
}
