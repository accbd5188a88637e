using UnityEngine;

public class WinningMessage : MonoBehaviour
{
    /// <summary>
    /// The object deactivates itself timeShown seconds after Start and does not count down again on
    /// re-enable.
    /// </summary>
    float timeLeft;
    float timeShown = 3f;
    // Start is called before the first frame update
    void Start()
    {
        timeLeft = timeShown;
    }

    // Update is called once per frame
    void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0) {
            gameObject.SetActive(false);
        }
    }
}
