using UnityEngine;

public class GameSpeedController : MonoBehaviour
{
    void Start()
    {
        // This overrides the Inspector value, so the game always starts at 3x speed.
        speed = 3.0f;
    }

    [Range(0.25f, 10f)]
    public float speed = 1.0f;

    // Update is called once per frame
    void Update()
    {
        // Time.timeScale is global, so this scales all scaled time in the game every frame.
        Time.timeScale = speed;
    }
}
