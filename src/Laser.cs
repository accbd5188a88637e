using UnityEngine;

public class Laser : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Knockback points along the separation normal from this laser to the player's collider.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other) {
        PlayerBehaviour player = other.GetComponent<PlayerBehaviour>();
        if (player != null) {
            Collider2D collider = GetComponent<Collider2D>();
            // The hit collider is passed on so the player can ignore hits on colliders other than
            // its main one.
            player.GetDamaged(collider.Distance(other).normal, other);
        }
    }
}
