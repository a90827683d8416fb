/*
 * Controls the visibility of seven UI buttons, each paired with a public enabled flag. Update
 * reapplies every flag to its button on every frame, so the flags, not the objects, decide what is
 * shown. The Enable methods first clear all buttons and flags and then turn on one, leaving a
 * single button visible. Setting resetAll clears every flag once, on the next update.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ButtonController : MonoBehaviour
{
    /// <summary>
    /// One-shot request that UpdateButtonsEnabled consumes and sets back to false.
    /// </summary>
    public bool resetAll;
    //parent on the lobby canvas
    public Button undoButton;
    public bool undoEnabled;

    public Button submitRankingButton;
    public bool submitRankingEnabled;

    public Button showAnimationButton;
    public bool showAnimationEnabled;
    
    public Button getStartedButton;
    public bool getStartedEnabled;

    public Button seeGroupButton;
    public bool seeGroupEnabled;

    // parent on the profile canvas
    public Button beginButton;
    public bool beginEnabled;

    public Button submitButton;
    public bool submitEnabled;

    void Update()
    {
        UpdateButtonsEnabled();
    }

    public void UpdateButtonsEnabled()
    {
        if (resetAll)
        {
            undoEnabled = false;
            submitRankingEnabled = false;
            showAnimationEnabled = false;
            getStartedEnabled = false;
            seeGroupEnabled = false;
            beginEnabled = false;
            submitEnabled = false;
            resetAll = false;
        }
        undoButton.gameObject.SetActive(undoEnabled);
        submitRankingButton.gameObject.SetActive(submitRankingEnabled);
        showAnimationButton.gameObject.SetActive(showAnimationEnabled);
        getStartedButton.gameObject.SetActive(getStartedEnabled);
        seeGroupButton.gameObject.SetActive(seeGroupEnabled);
        beginButton.gameObject.SetActive(beginEnabled);
        submitButton.gameObject.SetActive(submitEnabled);
    }

    /// <summary>
    /// Clears the flags as well as hiding the objects, because hiding alone would be undone on the
    /// next frame by UpdateButtonsEnabled.
    /// </summary>
    public void DisableAllButtons()
    {
        undoButton.gameObject.SetActive(false);
        submitRankingButton.gameObject.SetActive(false);
        getStartedButton.gameObject.SetActive(false);
        seeGroupButton.gameObject.SetActive(false);
        beginButton.gameObject.SetActive(false);
        submitButton.gameObject.SetActive(false);
        showAnimationButton.gameObject.SetActive(false);
        undoEnabled = false;
        submitRankingEnabled = false;
        showAnimationEnabled = false;
        getStartedEnabled = false;
        seeGroupEnabled = false;
        beginEnabled = false;
        submitEnabled = false;
    }

    /// <summary>
    /// Shows only the get-started button. Passing interactable as false leaves it visible but
    /// unclickable.
    /// </summary>
    public void EnableGetStartedButton(bool interactable = true)
    {
        DisableAllButtons();
        getStartedButton.gameObject.SetActive(true);
        getStartedButton.interactable = interactable;
        getStartedEnabled = true;
    }

    /// <summary>
    /// The begin button appears but cannot be clicked until its interactable property is set to
    /// true.
    /// </summary>
    public void EnableBeginButton()
    {
        DisableAllButtons();
        beginButton.gameObject.SetActive(true);
        beginButton.interactable = false;
        beginEnabled = true;
    }

    public void EnableSeeGroupButton()
    {
        DisableAllButtons();
        seeGroupButton.gameObject.SetActive(true);
        seeGroupEnabled = true;
    }

    /// <summary>
    /// Changes only the undo button's interactable state. Visibility and flags are untouched, so
    /// the buttons currently shown stay as they are.
    /// </summary>
    public void EnableControlButtons()
    {
        undoButton.interactable = false;
    }

    public void EnableSubmitButton()
    {
        DisableAllButtons();
        submitButton.gameObject.SetActive(true);
        submitEnabled = true;
    }

    /// <summary>
    /// Same pattern as the begin button: shown but not interactable.
    /// </summary>
    public void EnableShowAnimationButton()
    {
        DisableAllButtons();
        showAnimationButton.gameObject.SetActive(true);
        showAnimationButton.interactable = false;
        showAnimationEnabled = true;
    }
}
