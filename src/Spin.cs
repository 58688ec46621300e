/*
 * Rotates the object about the z axis by Speed degrees per elapsed second of game time.
 */
using UnityEngine;



public class Spin: MonoBehaviour
{
    public float Speed = 1f;


    private void Update()
    {
        transform.rotation = Quaternion.AngleAxis(Time.time * Speed, Vector3.back);
    }
}
