/*
 * Holds a multi-line text note on a scene object, edited in the inspector.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    [TextArea]
    public string Text;
}
