/*
 * A slot shows one of its child displays at a time and tints all of them. It finds its owning
 * armature among its ancestors and can follow another transform each frame.
 */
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
                // The search starts at the parent, so an Armature on the slot itself is ignored.
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Armature a = t.GetComponent<Armature>();
                    if (a)
                        return a;
                }
                return null;
            }
        }

        List<GameObject> m_Displays;

        // The displays are the children the slot holds when it wakes; a child added later (such as
        // a display's flying copy) is not one.
        void Awake()
        {
            m_Displays = new List<GameObject>();
            foreach (Transform child in transform)
            {
                // Collider children are hit areas, not displays.
                if (!child.GetComponent<Collider2D>())
                    m_Displays.Add(child.gameObject);
            }
        }

        // A slot that inherits a transform follows its world position and rotation, keeping its own z.
        void Update()
        {
            if (inheritSlot)
            {
                transform.position = new Vector3(inheritSlot.position.x, inheritSlot.position.y, transform.position.z);
                transform.rotation = inheritSlot.rotation;
            }
        }

        List<GameObject> displays
        {
            get
            {
                // Fills the list when displays are read before Awake has run, such as on an
                // inactive object.
                if (m_Displays == null)
                    Awake();
                return m_Displays;
            }
        }

        public int displayIndex
        {
            // Returns -1 when no display is active.
            get { return displays.FindIndex(d => d.activeSelf); }
            set
            {
                List<GameObject> list = displays;
                for (int i = 0; i < list.Count; i++)
                {
                    // An index out of range hides every display.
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
                    // Inactive renderers are included, so a display shown later already has the
                    // colour.
                    foreach (SpriteRenderer render in display.GetComponentsInChildren<SpriteRenderer>(true))
                    {
                        render.color = value;
                    }
                }
            }
        }
    }
}
