/*
 * Turns touch input into button behaviour. OnTouch ignores input while isActive is false. It
 * forwards press and move phases to the GameObject as SendMessage calls. On release it raycasts at
 * the touch to choose between an inside and an outside release, and notifies both message
 * receivers and event subscribers.
 */
using UnityEngine.UI;
using UnityEngine;

public class Button : MonoBehaviour
{
    public GameObject image;
    private float scale;
    public string id;
    public Sprite ActiveSprite;
    public Sprite InactiveSprite;

    public bool isActive = true;

    public delegate void ButtonAction (TouchInfo touchInfo);
    public event ButtonAction OnRelease;
    public event ButtonAction OnReleaseOutside;

    public void SetActive (bool value)
    {
        isActive = value;
        // Sprites swap only when both are assigned; otherwise only the flag changes.
        if (ActiveSprite && InactiveSprite)
        {
            SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            if (value)
            {
                spriteRenderer.sprite = ActiveSprite;
            }
            else
            {
                spriteRenderer.sprite = InactiveSprite;
            }
        }
    }

    public void OnTouch (TouchInfo touchInfo)
    {
        if (!isActive) 
            return;

        switch (touchInfo.phase)
        {
            case TouchPhase.Began:
                gameObject.SendMessage("OnPress", touchInfo, SendMessageOptions.DontRequireReceiver);
                
                break;
            // Held touches also send OnMove.
            case TouchPhase.Stationary:
            case TouchPhase.Moved:
                gameObject.SendMessage("OnMove", touchInfo, SendMessageOptions.DontRequireReceiver);
                break;
            // Any other phase is treated as a release.
            case TouchPhase.Canceled:
            case TouchPhase.Ended:
            default:
                bool isInside = false;

                // Reset so an outside release carries a zero point.
                touchInfo.position2D = Vector2.zero;
                // A zero direction tests only colliders at the touch point.
                RaycastHit2D hit = Physics2D.Raycast(touchInfo.position, new Vector2(0, 0));
                // Only the first collider hit counts, so another collider reported first there
                // makes the release outside.
                if (hit.collider && hit.collider.gameObject == gameObject)
                {
                    touchInfo.position2D = hit.point;
                    isInside = true;
                }

                if (isInside)
                {
                    gameObject.SendMessage("OnRelease", touchInfo, SendMessageOptions.DontRequireReceiver);
                    // Invoking an event with no subscribers would throw.
                    if (OnRelease != null)
                        OnRelease(touchInfo);
                }
                else
                {
                    gameObject.SendMessage("OnReleaseOutside", touchInfo, SendMessageOptions.DontRequireReceiver);
                    if (OnReleaseOutside != null)
                        OnReleaseOutside(touchInfo); 

                }   

                break;
        }
    }
}
