/*
 * Drives one tile of the ranking list. It shows the tile's name, rank and optional point value,
 * animates a flip when its rank changes, and draws arrows for how far it sits from its starting
 * rank. Each frame it also tints its background from error, parent and moved state. ListController
 * calls Init once and UpdateRank after every reorder, while Update calls UpdateColor. Timer
 * measures elapsed Time.time for the error fade, and ListElementSettings carries the per-list
 * display flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Timer
{
    float startTime;
    float numSeconds;
    public Timer(float _seconds)
    {
        startTime = Time.time;
        numSeconds = _seconds;
    }

    public float GetPercentComplete()
    {
        // Goes past 1 once the time has elapsed, so callers check IsFinished first.
        return (Time.time - startTime) / numSeconds;
    }

    public bool IsFinished()
    {
        return Time.time - startTime > numSeconds;
    }
}

public class ListElementSettings
{
    public bool showPoints;
    public bool useFlipsNotMoves;

    /// <summary>
    /// Flip mode is the default when only showPoints is given.
    /// </summary>
    public ListElementSettings(bool _showPoints, bool _useFlipsNotMoves = true)
    {
        showPoints = _showPoints;
        useFlipsNotMoves = _useFlipsNotMoves;
    }
}

public class ListElement : MonoBehaviour
{
    private Timer errorDecayTimer;

    private List<GameObject> drawnArrows = new List<GameObject>();

    [Header("Settings")]

    public bool useReadout;

    [Header("Objects")]
    public string name;
    public int rank;
    public bool useRankID;
    public TMP_Text frontLabel;
    public TMP_Text backLabel;
    public TMP_Text frontRank;
    public TMP_Text backRank;
    public RectTransform arrowParent;
    public TMP_Text effectLabel;
    public TMP_Text arrowReadout;
    public int startRank;

    public Color upArrowColor;
    public Color downArrowColor;

    public AudioClip flipSound;
    AudioSource audioSource;

    public ListElementSettings settings;
    private Image background;
    private ElementState state;
    public Color selectedColor;
    public Color unselectedColor;
    public Color errorColor;
    public Color movedColor;
    public Animation flipAnimations;

    /// <summary>
    /// Parent at Init; while the current parent differs from it, UpdateColor shows selectedColor.
    /// </summary>
    private Transform originalParent;
    /// <summary>
    /// Set by ListController from the move history in move mode.
    /// </summary>
    public bool hasBeenMoved = false;
    private GameObject arrow;

    /* 
     * Creates list element.
     * _name = text in element.
     * _startRank = initial rank, stays constant through the game.
     * rank = current rank, used for determining flips and other calculations.
     */

    public void Init(string _name, int _startRank, ListElementSettings _settings)
    {
        originalParent = transform.parent;
        name = _name;
        startRank = _startRank;
        rank = _startRank;
        settings = _settings;
        UpdateLabels();
        // The arrow prefab comes from Resources, and UpdateArrows copies it into arrowParent as
        // needed.
        arrow = Resources.Load<GameObject>("Arrow");
        background = GetComponentInChildren<Image>();

        // Needs a scene object named exactly "Audio Source" that has an AudioSource; otherwise
        // GetComponent is called on null and Init throws.
        audioSource = GameObject.Find("Audio Source").GetComponent<AudioSource>();
    }

    public void UpdateRank(int newRank, bool showArrows, bool animate = false)
    {
        // A smaller rank means the tile moved up. The animation runs before rank is overwritten
        // because it writes the old rank on the front label.
        if (newRank < rank & animate)
        {
            AnimateFlipDown(newRank);
        }

        if (newRank > rank & animate)
        {
            AnimateFlipUp(newRank);
        }

        rank = newRank;

        UpdateLabels();
        if (showArrows)
        {
            UpdateArrows();
        }
    }
    private void AnimateFlipUp(int newRank)
    {
        frontLabel.text = rank + ") " + name;
        backLabel.text = newRank + ") " + name;

        if (flipAnimations.isPlaying)
        {
            flipAnimations.Stop();
        }

        // Speed is fixed at four times normal, and a flip that is still playing is stopped first
        // so the new one restarts.
        flipAnimations["Flip Up"].speed = 4f;
        flipAnimations.Play("Flip Up");
        if (settings.showPoints)
        {
            // Same point formula as UpdateLabels, applied to the new rank.
            int points = 120 - 20 * newRank;
            if (points < 0)
            {
                effectLabel.text = String.Format("Lose {0} Pts", -points);
            }
            else
            {
                effectLabel.text = String.Format("Win {0} Pts", points);
            }
        }
        else
        {
            effectLabel.text = "";
        }


        // The sound plays only when the tile's direct parent has this exact name.
        if (transform.parent.name == "FlipChart Scroll View")
        {
            audioSource.PlayOneShot(flipSound);
        }
    }

    private void AnimateFlipDown(int newRank)
    {

        frontLabel.text = rank + ") " + name;
        backLabel.text = newRank + ") " + name;

        if (flipAnimations.isPlaying)
        {
            flipAnimations.Stop();
        }
        flipAnimations["Flip Down"].speed = 4f;
        flipAnimations.Play("Flip Down");

        if (settings.showPoints)
        {
            int points = 120 - 20 * newRank;
            if (points < 0)
            {
                effectLabel.text = String.Format("Lose {0} Pts", -points);
            }
            else
            {
                effectLabel.text = String.Format("Win {0} Pts", points);
            }
        }
        else
        {
            effectLabel.text = "";
        }

        if (transform.parent.name == "FlipChart Scroll View")
        {
            audioSource.PlayOneShot(flipSound);
        }
    }
    

    private void UpdateOffset()
    {
    }

    private void UpdateLabels()
    {
        // With useRankID the rank goes into its own text fields; otherwise it is written as a
        // prefix, as "N) name".
        if(useRankID)
        {
            frontRank.text = rank.ToString();
            backRank.text = rank.ToString();
            frontLabel.text = name;
            backLabel.text = name;
        } else
        {
            frontLabel.text = rank + ") " + name;
            backLabel.text = rank + ") " + name;
        }

        if (settings.showPoints)
        {
            // Points fall by 20 per rank: rank 1 gives 100, rank 6 gives 0 (shown as Win 0 Pts),
            // and rank 8 gives -40 (shown as Lose 40 Pts).
            int points = 120 - 20 * rank;
            if (points < 0)
            {
                effectLabel.text = String.Format("Lose {0} Pts", -points);
            }
            else
            {
                effectLabel.text = String.Format("Win {0} Pts", points);
            }
        }
        else
        {
            effectLabel.text = "";
        }
        
    }

    private void UpdateArrows()
    {
        // A negative value means the tile is above its start rank and gets the up colour with the
        // arrow unrotated; a positive value gets the down colour rotated 180 degrees. Example:
        // start 5 and now 2 gives -3.
        int arrowsNeeded = rank - startRank;
        if (useReadout)
        {
            // Readout mode uses a single arrow plus a number, so the example above shows one up
            // arrow and 3.
            if(drawnArrows.Count < 1)
            {
                GameObject newArrow = Instantiate(arrow, arrowParent, false);
                drawnArrows.Add(newArrow);
            }
            if (arrowsNeeded != 0)
            {
                arrowReadout.text = Mathf.Abs(arrowsNeeded).ToString();
                arrowReadout.color = arrowsNeeded <0 ? upArrowColor : downArrowColor;
                drawnArrows[0].SetActive(true);
                drawnArrows[0].GetComponent<Image>().color = arrowsNeeded < 0 ? upArrowColor : downArrowColor;
                drawnArrows[0].GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, arrowsNeeded < 0 ? 0 : 180f); 

            } else
            {
                arrowReadout.text = "";
                drawnArrows[0].SetActive(false);
            }
            
        } else
        {
            // The arrow pool only grows; surplus arrows are hidden rather than destroyed, so -3
            // followed by 1 keeps three arrows and shows one.
            while (drawnArrows.Count < Mathf.Abs(arrowsNeeded))
            {
                GameObject newArrow = Instantiate(arrow, arrowParent, false);
                drawnArrows.Add(newArrow);
            }

            foreach (GameObject o in drawnArrows)
            {
                o.SetActive(false);
            }
            for (int i = 0; i < Mathf.Abs(arrowsNeeded); i++)
            {
                drawnArrows[i].SetActive(true);
                drawnArrows[i].GetComponent<Image>().color = arrowsNeeded < 0 ? upArrowColor : downArrowColor;
                drawnArrows[i].GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, arrowsNeeded < 0 ? 0 : 180f);
            }
        }
    }


    /// <summary>
    /// Errors are up here to split them off into an enum class type, descibing if
    /// its in a bad state or moved.
    /// </summary>
    /// <param name="errorPresent"></param>
    /// 
    public void SetError(bool errorPresent)
    {
        state = errorPresent ? ElementState.error : ElementState.noError;
        if (errorPresent)
        {
            // Each new error restarts the 1.5 second fade.
            errorDecayTimer = new Timer(1.5f);
        }
    }

    private void UpdateColor()
    {
        if (state == ElementState.error)
        {
            if (errorDecayTimer.IsFinished())
            {
                state = ElementState.noError;
            }
            else
            {
                // Fades from errorColor to unselectedColor, halfway there at 0.75 seconds.
                background.color = Color.Lerp(errorColor, unselectedColor, errorDecayTimer.GetPercentComplete());
            }
        }
        else if (state == ElementState.noError)
        {
            // Flip mode tints by parent only; move mode also marks moved tiles with movedColor.
            if (settings.useFlipsNotMoves)
            {
                background.color = transform.parent == originalParent ? unselectedColor : selectedColor;
            }
            else
            {

                if (transform.parent != originalParent)
                {
                    background.color = selectedColor;
                }
                else if (hasBeenMoved)
                {
                    background.color = movedColor;
                }
                else
                {
                    background.color = unselectedColor;
                }

            }
        }
    }

    /// <summary>
    /// Coroutine: both labels turn bold at once. After delayToStart the roll animation plays and
    /// the back label returns to normal, and the front label follows after 2/speed seconds (1
    /// second at speed 2).
    /// </summary>
    public IEnumerator AnimateChange(float delayToStart, float delayToUnColor, float speed)
    {
        GetComponent<Animation>()["RollOverTile2"].speed = speed;
        frontLabel.fontStyle = FontStyles.Bold;
        backLabel.fontStyle = FontStyles.Bold;

        yield return new WaitForSeconds(delayToStart);
        GetComponent<Animation>().Play("RollOverTile2");
        backLabel.fontStyle = FontStyles.Normal;
        yield return new WaitForSeconds(2f / speed);
        frontLabel.fontStyle = FontStyles.Normal;

    }

    // Update is called once per frame
    void Update()
    {
        UpdateColor();
    }
}

public enum ElementState { noError, error }
