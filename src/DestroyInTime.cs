/*
 * Destroys its object Duration seconds after it is enabled, optionally spawning a prefab in its
 * place, and does not count time spent paused.
 */
using UnityEngine;

public class DestroyInTime : MonoBehaviour
{
    private float StartTime;

    public float Duration = 1;

    public GameObject SpawnOnDestroy;

    void OnEnable()
    {
        StartTime = Time.time;
    }

    void Update()
    {
        // Pushing the start time forward by each paused frame freezes the elapsed time while
        // paused.
        if (GameManager.IsPaused)
            StartTime += Time.deltaTime;

        if (Time.time >= StartTime + Duration)
        {
            if (SpawnOnDestroy != null)
            {
                Instantiate(SpawnOnDestroy, transform.position, transform.rotation);
            }

            Destroy(gameObject);

        }
    }
}
