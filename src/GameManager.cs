using System;
using UnityEngine;

/// <summary>
/// This class represents the General manager of the scene
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is the last GameManager to wake; callers need one present before they
    /// trigger a death.
    /// </summary>
    public static GameManager gm;

    /// <summary>
    /// Spell Magician box Object that magician favorite.
    /// </summary>
    [SerializeField] GameObject box;

    // Default position of gm box.
    private Vector3 locationOfBox;

    // The location when player respawn after death.
    [SerializeField] private Transform spawnLocation;

    [SerializeField] private GameObject deathParticleEffect;

    private void Awake()
    {
        gm = this;
    }

    void Start()
    {
        // Recorded in Start, so the box returns to its scene position, not wherever it was before
        // death.
        locationOfBox = box.transform.position;
    }

    /// <summary>
    /// This method is called when player dead.
    /// </summary>
    public void Death()
    {
        // Needs an object tagged Player; the effect spawns at the death point before the player is
        // moved.
        var player = GameObject.FindGameObjectWithTag("Player").transform;
        Instantiate(deathParticleEffect, player.position, Quaternion.identity);
        player.position = spawnLocation.position;
        box.transform.position = locationOfBox;
    }
}
