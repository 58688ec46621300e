using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list built from a template item, one active clone per datum under this transform.
/// </summary>
public class UIListOfT<TItem, TData> : MonoBehaviour where TItem : UIListItem<TData>
{
    public TItem Template;
    protected List<TItem> instances = new List<TItem>();

    /// <summary>
    /// Replaces the items with new ones for the given data.
    /// </summary>
    public void Init(List<TData> data)
    {
        instances.ForEach(item => Destroy(item.gameObject));
        instances.Clear();

        foreach (TData datum in data)
        {
            TItem item = Instantiate(Template, transform);
            item.gameObject.SetActive(true);
            item.Init(datum);
            instances.Add(item);
        }
    }
}
