using UnityEngine;

/// <summary>
/// One entry of a UIListOfT, filled from its datum.
/// </summary>
public abstract class UIListItem<T> : MonoBehaviour
{
    public abstract void Init(T data);
}
