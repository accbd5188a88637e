/*
 * Moves the camera toward the player while their colliders are apart, so the player can roam
 * inside the camera's collider without the camera moving.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Collider2D cameraCollider;
    public Collider2D playerCollider;
    public float camSpeed;
    Transform cameraTransform;
    // Start is called before the first frame update
    void Start()
    {
        cameraTransform = GetComponent<Transform>();
    }

    // Update is called once per frame
    void Update()
    {
        ColliderDistance2D colliderDistance = cameraCollider.Distance(playerCollider);

        if (colliderDistance.distance > 0) {
            Vector3 vecTranslation = colliderDistance.pointB - colliderDistance.pointA;
            Vector3 vecTranslationMax = vecTranslation.normalized * camSpeed;
            // The gap vector is capped at camSpeed per frame, not scaled by time: a gap of (3,0)
            // with camSpeed 1 moves the camera by (1,0).
            if (vecTranslation.sqrMagnitude > vecTranslationMax.sqrMagnitude) {
                cameraTransform.Translate(vecTranslationMax);
            } else {
                cameraTransform.Translate(vecTranslation);
            }
        }
    }
}
