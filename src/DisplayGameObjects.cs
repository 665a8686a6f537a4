/*
 * Shows one child at a time by index, as Slot does for its displays.
 */
using UnityEngine;

public class DisplayGameObjects : MonoBehaviour
{
    public int displayIndex
    {
        get
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                    return i;
            }
            // Returns -1 when no child is active.
            return -1;
        }
        set { ChangeDisplayWithIndex(value); }
    }

    public void ChangeDisplayWithIndex(int index)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // An out-of-range index hides every child.
            transform.GetChild(i).gameObject.SetActive(i == index);
        }
    }

    public static int GetIndexInParent(GameObject go)
    {
        return go.transform.GetSiblingIndex();
    }
}
