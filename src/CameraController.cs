using System.Collections;
using UnityEngine;

/// <summary>
/// This class is the camera controller that moves based on which trigger box player goes in
/// </summary>
public class CameraController : MonoBehaviour
{
    // At which position camera already exist
    Transform currentPos;

    /// <summary>
    /// If the target equals the last reached target, the coroutine ends after one frame without
    /// moving the camera.
    /// </summary>
    public IEnumerator MoveToPos(Transform targetPos, float transitionDuration)
    {
        float elapsedTime = 0f;
        var positionOfCamera = transform.position;
        if (currentPos != targetPos)
        {
            // A duration of zero or less skips the loop and snaps straight to the target.
            while (elapsedTime < transitionDuration)
            {
                transform.position = Vector3.Lerp(positionOfCamera, targetPos.position,
                    (elapsedTime / transitionDuration));
                elapsedTime += Time.deltaTime;
                // Set inside the loop, so re-entering the same trigger mid-transition is ignored
                // from the first frame on.
                currentPos = targetPos;
                yield return null;
                // A newer transition to another target has taken the camera.
                if (currentPos != targetPos) yield break;
            }

            transform.position = targetPos.position;
            yield return null;
        }
        else yield return null;
    }
}
