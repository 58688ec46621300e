/*
 * Keeps the attached 2D rigidbody moving along its local up direction at Speed.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class RigidMover : MonoBehaviour
{
    public float Speed = 1f;

    Rigidbody2D PhysicsBody;

    void Start()
    {
        PhysicsBody = gameObject.GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // Reassigned every frame, so velocity changes from collisions or forces do not persist.
        PhysicsBody.velocity = transform.up * Speed;
    }
}
