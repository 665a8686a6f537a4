/*
 * Trash target that counts registered items and animates thrown sprites into itself. RegistTarget
 * adds to the list and updates the count label. ThrowItem copies a sprite onto the ThrowItem
 * layer, tweens it to the target collider, then hands it to physics, plays the child particle
 * effects, and unregisters the original.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class Trashcan : MonoBehaviour
{
    public Transform content;

    public Collider2D target;
    public Text displayText;

    /// <summary>
    /// Duplicates are allowed; Remove in ThrowItem drops only the first match, so registering one
    /// transform twice leaves a count of 1 after a single throw.
    /// </summary>
    public  List<Transform> registedTarget = new List<Transform>();
    
	// Use this for initialization
	void Start () {
	
	}

    public void RegistTarget(Transform target)
    {
        registedTarget.Add(target);

        RefreshDisplay();
    }

    void RefreshDisplay()
    {
        if (displayText)
        {
            displayText.text = registedTarget.Count.ToString();

            if (registedTarget.Count == 0)
            {
                // A count of zero hides the label by making it transparent, not by disabling it.
                displayText.color = Color.clear;
            }
            else
            {
                displayText.color = Color.white;
            }
        }
    }

    public void ThrowItem(SpriteRenderer sprRender, Vector2 scale)
    {
		AudioManager.Instance.PlaySoundEffect ("tossed");
        GameObject newGameObject = new GameObject("item");
        newGameObject.layer = LayerMask.NameToLayer("ThrowItem");

        newGameObject.transform.SetParent(content);
        SpriteRenderer render = newGameObject.AddComponent<SpriteRenderer>();

        render.sprite = sprRender.sprite;
        render.transform.position = sprRender.transform.position;

        // The world position is copied first, then local z is zeroed so the copy lies on the
        // content's plane.
        Vector3 position = render.transform.localPosition;
        position.z = 0f;
        render.transform.localPosition = position;

        render.transform.rotation = sprRender.transform.rotation;
        render.transform.localScale = scale;
        render.transform.DOScale(render.transform.localScale * 1.1F, 0.5f);
        // X and Y are tweened separately over the same 0.2 seconds, so z is left untouched.
        newGameObject.transform.DOMoveX(target.transform.position.x, 0.2f);
        newGameObject.transform.DOMoveY(target.transform.position.y, 0.2f).OnComplete(() =>
        {
            // Collider and body are added only on arrival so physics does not fight the tween. The
            // integer Random.Range gives a spin from 200 to 299 degrees per second.
            newGameObject.AddComponent<PolygonCollider2D>();
            Rigidbody2D body = newGameObject.AddComponent<Rigidbody2D>();

            body.angularVelocity = Random.Range(200, 300);
        });

        foreach (var particle in transform.GetComponentsInChildren<ParticleSystem>())
        {
            if (particle)
            {
                particle.Play();
                    // One shiny sound plays per particle system, so three systems play it three
                    // times.
                    AudioManager.Instance.PlaySoundEffect("UI/shiny");
            }
        }

        
        registedTarget.Remove(sprRender.transform);
        RefreshDisplay();

    }


	// Update is called once per frame
	void Update () {
	
	}
}
