/*
 * Toggles mute on a linked audio source with each click. It shows the state through the colour of
 * the label and the bell and through the visibility of the cross icon.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MuteButton : MonoBehaviour, IPointerClickHandler
{

    public TMP_Text text;
    public Image bell;
    public Image cross;
    public AudioSource audioSource;

    public Color mutedColor;
    public Color unmutedColor;

    private bool muted = false;

    void Start()
    {
        // Applying the initial unmuted state at start keeps the visuals and the audio source in
        // agreement from the first frame.
        UpdateDisplay();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        this.muted = !this.muted;
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        if (this.muted)
        {
            this.text.color = mutedColor;
            this.bell.color = mutedColor;
            this.cross.gameObject.SetActive(true);
            this.audioSource.mute = true;
            return;
        }
        this.text.color = unmutedColor;
        this.bell.color = unmutedColor;
        this.cross.gameObject.SetActive(false);
        this.audioSource.mute = false;

    }
}
