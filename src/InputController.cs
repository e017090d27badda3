/*
 * Keeps a list of registered InputChild widgets and moves the NGUI selection
 * (UICamera.selectedObject) among them. Children join and leave through Add and Remove. Tab
 * navigation orders them by TabIndex, and arrow navigation orders them by Col within the same Row
 * or by Row within the same Col; every direction wraps around to the far end when nothing lies
 * beyond the current child. When nothing active is selected, the first child by TabIndex gets the
 * selection, both shortly after the component is enabled and on the next arrow or Tab key press.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("MainUI/Presentation/InputController")]
public class InputController : MonoBehaviour
{

    /// <summary>
    /// Insertion order is irrelevant, because every lookup sorts this list again by TabIndex, Row
    /// or Col.
    /// </summary>
    protected readonly List<InputChild> Children = new List<InputChild>();

    public bool DisableOnPause = true;
    public bool SelectOnAwake = true;

    private void OnEnable()
    {
        // Invoke calls SelectDefault by name after 0.25 seconds, so this string must stay in step
        // with that method's name.
        Invoke("SelectDefault", 0.25f);
    }


    public void Add(InputChild child)
    {
        Children.Add(child);
    }

    public void Remove(InputChild child)
    {
        Children.Remove(child);
    }



    public void GoInvoke(InputChild child)
    {
        // BroadcastMessage reaches the child's GameObject and all of its descendants, simulating a
        // press on them.
        child.gameObject.BroadcastMessage("OnPress", true);
    }

    public void GoNext(InputChild child) {
        Debug.Log("Next are " + Children.Count + " tab index is " + child.TabIndex);

        // Only a strictly greater TabIndex counts as next, so children that share the current
        // TabIndex are skipped; with none greater it wraps to the lowest, e.g. indices 1, 3, 5
        // from 5 gives 1.
        var ordered = Children.OrderBy(o => o.TabIndex); 
        var next = ordered.FirstOrDefault(o => o.TabIndex > child.TabIndex) ??
                       ordered.FirstOrDefault();
        Debug.Log("Next is " + next.name);
        UICamera.selectedObject = next == null ? null : next.gameObject;
    }

    public void GoBack(InputChild child)
    {
        var ordered = Children.OrderBy(o => o.TabIndex);
        // Mirror of GoNext: the nearest smaller TabIndex, otherwise wrap to the highest, e.g.
        // indices 1, 3, 5 from 1 gives 5.
        var next = ordered.LastOrDefault(o => o.TabIndex < child.TabIndex) ??
                       ordered.LastOrDefault();
        UICamera.selectedObject = next == null ? null : next.gameObject;
    }



    public void GoLeft(InputChild child)
    {
        // Only children on the same Row are candidates; the nearest smaller Col wins, otherwise it
        // wraps to the largest Col in that row.
        var ordered = Children.Where(o => o.Row == child.Row).OrderBy(o => o.Col);
        var next = ordered.LastOrDefault(o => o.Col < child.Col) ??
                       ordered.LastOrDefault();
        UICamera.selectedObject = next == null ? null : next.gameObject;
    }

    public void GoRight(InputChild child)
    {
        var ordered = Children.Where(o => o.Row == child.Row).OrderBy(o => o.Col);
        var next = ordered.FirstOrDefault(o => o.Col > child.Col) ??
                       ordered.FirstOrDefault();
        UICamera.selectedObject = next == null ? null : next.gameObject;
    }

    public void GoUp(InputChild child)
    {
        var ordered = Children.Where(o => o.Col == child.Col).OrderBy(o => o.Row);
        // Same Col only; the nearest smaller Row, otherwise it wraps to the bottom-most Row.
        var next = ordered.LastOrDefault(o => o.Row < child.Row) ??
                       ordered.LastOrDefault();
        UICamera.selectedObject = next == null ? null : next.gameObject; 
    }

    public void GoDown(InputChild child)
    {
        var ordered = Children.Where(o => o.Col == child.Col).OrderBy(o => o.Row);
        var next = ordered.FirstOrDefault(o => o.Row > child.Row) ??
                       ordered.FirstOrDefault();
        UICamera.selectedObject = next == null ? null : next.gameObject;
    }

    void Update()
    {
        // Arrow and Tab keys only recover focus when the selection is missing or inactive;
        // otherwise the selected child handles navigation itself.
        if (UICamera.selectedObject == null || !NGUITools.GetActive(UICamera.selectedObject))
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow)
                || Input.GetKeyDown(KeyCode.RightArrow)
                || Input.GetKeyDown(KeyCode.UpArrow)
                || Input.GetKeyDown(KeyCode.DownArrow)
                || Input.GetKeyDown(KeyCode.Tab))
            {
                var first = Children.OrderBy(o => o.TabIndex).FirstOrDefault();
                if (first != null)
                {
                    UICamera.selectedObject = first.gameObject;
                }
            }
        }
    }


    void SelectDefault()
    {
        // Runs on every enable, not just at Awake, and never replaces an active selection.
        if (SelectOnAwake)
        {
            if (UICamera.selectedObject == null || !NGUITools.GetActive(UICamera.selectedObject))
            {
                var target = Children.OrderBy(o => o.TabIndex).FirstOrDefault();

                if (target != null)
                {
                    UICamera.selectedObject = target.gameObject;
                }
            }
        }
    }
}
