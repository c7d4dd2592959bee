using UnityEngine;

/// <summary>
/// This class represents the trigger box that kills player.
/// </summary>
public class DeathTriggerBox : MonoBehaviour
{
    // Particle effect after player died
    [SerializeField] private GameObject deathParticleEffect;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // The particle effect and respawn are handled by GameManager, which must exist in the
            // scene.
            GameManager.gm.Death();
        }
    }
}
