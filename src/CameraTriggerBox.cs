using UnityEngine;

/// <summary>
/// This class represents the field within the camera's trigger area.
/// </summary>
public class CameraTriggerBox : MonoBehaviour
{
    // Script that is a camera controller
    [SerializeField] CameraController cc;

    // Position of the where camera will be follow
    [SerializeField] Transform target_pos;

    // Total duration of the camera's animation
    [SerializeField] float transitionDuration;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Each entry starts a new coroutine; one for another target ends the running one.
            StartCoroutine(cc.MoveToPos(target_pos, this.transitionDuration));
        }
    }
}
