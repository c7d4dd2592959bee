/*
 * Each frame this checks for any collider on the interact layer within 0.5 units of the button.
 * While one is there, it hides the connected object and the optional second one, and shows them
 * again once it leaves.
 */
using UnityEngine;

/// <summary>
/// Basic Button Machanic Class.
/// </summary>
public class Button : MonoBehaviour
{
    [SerializeField] private LayerMask interact_layer;
    [SerializeField] private GameObject connected_obj;
    [SerializeField] private GameObject connected_obj2;

    private bool buttonActive;

    private void Update()
    {
        // This runs before the overlap check, so the Animator gets the previous frame's pressed
        // state.
        HandleAnimations();
        buttonActive = Physics2D.OverlapCircle(transform.position, 0.5f, interact_layer);
        connected_obj.SetActive(!buttonActive);
        if (connected_obj2 != null) { connected_obj2.SetActive(!buttonActive); }
    }

    private void HandleAnimations()
    {
        Animator animator = GetComponent<Animator>();

        if (animator != null)
        {
            animator.SetBool("ButtonActive", buttonActive);
        }
    }
}
