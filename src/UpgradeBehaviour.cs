/*
 * A pickup that, when the player enters its trigger, grants its upgrade type, fires
 * upgradeCollectedEvent and deactivates itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class UpgradeBehaviour : MonoBehaviour
{
    public enum UpgradeType
    {
        AirJump,
        Dash,
        HighJump
    }

    public UpgradeType type;

    public UnityEvent upgradeCollectedEvent;

    bool gotUpgrade;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D other) {
        // gotUpgrade stops a second trigger entry from granting the upgrade twice.
        if(gotUpgrade) {
            return;
        }
        PlayerBehaviour player = other.GetComponent<PlayerBehaviour>();
        if (player != null) {
            gotUpgrade = true;
            player.GetUpgrade(type);
            
            upgradeCollectedEvent.Invoke();
            gameObject.SetActive(false);
        }
    }
}
