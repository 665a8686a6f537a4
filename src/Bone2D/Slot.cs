using System.Collections.Generic;
using UnityEngine;

namespace Bone2D
{
    public class Slot : MonoBehaviour
    {
        public Transform inheritSlot;

        [SerializeField]
        Color m_Color = Color.white;

        public Armature armature
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Armature a = t.GetComponent<Armature>();
                    if (a)
                        return a;
                }
                return null;
            }
        }

        List<GameObject> displays
        {
            get
            {
                List<GameObject> list = new List<GameObject>();
                foreach (Transform child in transform)
                {
                    if (!child.GetComponent<Collider2D>())
                        list.Add(child.gameObject);
                }
                return list;
            }
        }

        public int displayIndex
        {
            get { return displays.FindIndex(d => d.activeSelf); }
            set
            {
                List<GameObject> list = displays;
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].SetActive(i == value);
                }
            }
        }

        public GameObject currentDisplay
        {
            get { return displays.Find(d => d.activeSelf); }
        }

        public Color color
        {
            get { return m_Color; }
            set
            {
                m_Color = value;
                foreach (GameObject display in displays)
                {
                    foreach (SpriteRenderer render in display.GetComponentsInChildren<SpriteRenderer>(true))
                    {
                        render.color = value;
                    }
                }
            }
        }
    }
}
