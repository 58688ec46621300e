/*
 * Drives a left/right option selector whose label shows the current option. While this object is
 * the selected UI element, the UI left and right actions move through the options. Each valid
 * selection stores the index and raises OnIndexChanged; out-of-range requests are ignored. The
 * arrows appear only on sides that have another option.
 */
using System;
using System.Collections.Generic;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class FancyLeftRightList : MonoBehaviour
{
    [Serializable]
    public class IndexEvent : UnityEngine.Events.UnityEvent<int> { }

    public TMP_Text Label;
    public GameObject RightArrow;
    public GameObject LeftArrow;

    /// <summary>
    /// Starts with one placeholder so SelectedText works before SetOptions is called.
    /// </summary>
    private List<string> Options = new List<string> {"empty"};
    private int Index;

    public IndexEvent OnIndexChanged = new IndexEvent();

    /// <summary>
    /// Keeps a reference to the caller's list rather than a copy.
    /// </summary>
    public void SetOptions(List<string> options, int selectedIndex = 0)
    {
        Options = options;
        SelectIndex(selectedIndex);
    }

    public string SelectedText()
    {
        return Options[Index];
    }

    public int SelectedIndex()
    {
        return this.Index;
    }

    public void SelectIndex(int index)
    {
        // Ignored silently, so SelectNext at the last option changes nothing and raises no event.
        if (index < 0 || index >= Options.Count) { return; }
        Label.text = Options[index];
        Index = index;
        OnIndexChanged.Invoke(index);
    }

    public void SelectNext()
    {
        SelectIndex(Index + 1);
    }

    public void SelectPrev()
    {
        SelectIndex(Index - 1);
    }

    void Update()
    {
        // Manage the left and right options
        if (EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            if (Singleton<UIManager>.Instance.Controls.Left.WasPressed && Index > 0)
            {
                SelectIndex(Index - 1);
            }
            if (Singleton<UIManager>.Instance.Controls.Right.WasPressed && Index < Options.Count - 1)
            {
                SelectIndex(Index + 1);
            }
            LeftArrow.SetActive(Index > 0);
            RightArrow.SetActive(Index < Options.Count - 1);
        }
        else
        {
            LeftArrow.SetActive(false);
            RightArrow.SetActive(false);
        }
    }
}
