/*
 * Lets a pickup pulse in size and heal a player by one when the player enters its trigger. Every
 * enabled pickup is tracked in a static list.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class HeartPickup : MonoBehaviour
{
    public static List<HeartPickup> AllHeartPickups = new List<HeartPickup>();

    public AudioClip SFX;

    private void OnEnable()
    {
        // The list holds only enabled pickups, because OnDisable removes them. Destroying a pickup
        // runs OnDisable as well.
        AllHeartPickups.Add(this);
    }

    private void OnDisable()
    {
        AllHeartPickups.Remove(this);
    }
    void Start()
    {
        // Loops -1 makes the scale pulse between its base size and 1.4 forever.
        transform.DOScale(1.4f, 0.6f).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only colliders carrying a TwinstickPlayer collect the heart.
        TwinstickPlayer player = collision.GetComponent<TwinstickPlayer>();
        if (player)
        {
            Singleton<AudioPlayer>.Instance.Play(SFX, transform.position);
            player.Heal(1, null);
            Object.Destroy(gameObject);
        }
    }
}
