using UnityEngine;

/// <summary>
/// Keeps the camera's offset to the player; switched off when the player falls.
/// </summary>
public class CameraFollowScript : MonoBehaviour
{
    [SerializeField] Transform target = null;
    Vector3 offset;

    void Start()
    {
        offset = transform.position - target.position;
    }

    void LateUpdate()
    {
        transform.position = target.position + offset;
    }
}
