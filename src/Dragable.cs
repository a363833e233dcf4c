/*
 * Makes a scene object draggable by touch and drops it onto whatever lies below it when released.
 * OnTouch drives the drag. On Began it detaches the item from its holder, scales and rotates it,
 * and registers it with the parent Moving manager. Each Moved or Stationary pass clamps the item
 * into its move area, casts a ray down, tests overlaps to choose a target holder, and stores the
 * result in destinationObject, destinationHolder and destinationPoint. On release, Drop reads
 * those fields and either hands the item to the holder or tweens it down, after which CompleteDrop
 * plays the sound and raises OnThisDropEnded. Update keeps attached followers in step and can ease
 * the item toward newPos.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;

/// <summary>
/// Parameterless callback shared by the pick-up, drop-start and drop-end events below.
/// </summary>
public delegate void ThisMoved();

/* 
 * Script for dragable objects 
 * 
 * Items could be set as dragable by adding this script to them.
 * Each dragable object must have this script in it.
 */
public class Dragable : MonoBehaviour
{
    /*
     * Triger for when object drop was started
     */
    public event ThisMoved OnThisDroped;

    /*
     * Triger for when object drop was ended
     */
    public event ThisMoved OnThisDropEnded;

    /*
     * Triger for when object was picked up
     */
    public event ThisMoved OnThisPickedUp;
      
    /*
     * ID of object
     * Know about same type
     */
    public string id = string.Empty;

    /*
     * Point, from where object was clicked
     */
    public Vector3 holdpoint;

    /*
     * How much object will be rotated, when it was clicked
     */
    public float rotationOnPress;

    /*
     * How much object will be scaled, when it was clicked
     */
    public float scaleOnPress = 1;

    /*
     * Is object dragable from central point or from where it was clicked
     */
    public bool IsFixedDragPosition;

    /*
     * Offset from the object position used when dragging from a fixed point
     */
    public Vector2 fixedDragPosition;
    /// <summary>
    /// Area the item may be dragged in, from movingManager.GetArea; its x and y are offsets from
    /// the manager's position, which the drag clamp adds back.
    /// </summary>
    internal Rect moveArea;

    /*
     * Object boundroids
     */
    public Rect bounds;
    
    /*
     * Is object clickable after pickup or it must be moved to be putted
     */
    public bool clickAble;
    
    /*
     * Object color, for moving highlight
     */
    public Color color;

    /// <summary>
    /// When set, a release hands the object to this PortalManager's sendObject instead of calling
    /// Drop.
    /// </summary>
    internal GameObject portal;


    /*
     * Can object be dropped
     */
    public bool _active = true;

    /// <summary>
    /// Vertical offset from the transform position to the item's base. The drop ray starts here,
    /// and Drop subtracts it again so the base, not the pivot, lands on the found point.
    /// </summary>
    public float bottom;

    /// <summary>
    /// Set in Awake from whether a Box component is present; the Inspector value is overwritten.
    /// </summary>
    public bool isBox = false;

    /// <summary>
    /// Enables the character-only targets (sitting places, character tables, beds) and the extra
    /// downward drag allowance from movingManager.addVertical.
    /// </summary>
    public bool isCharacter = false;


    /*
     * Tags for identify object
     */
    public ItemTag[] tags;

    /*
     * Parent holder of object
     */
    public IHolder holder;

    /// <summary>
    /// Follower that gets Move and SetFloor calls alongside imoveable wherever the item moves.
    /// </summary>
    public Box imoveableChild;

    public IHolder[] imoveableChildList;

    /*
     * Gameobject of image
     */
    internal GameObject image;

    /*
     * To what movement layer this object belongs, becouse object can be on different layers
     */
    internal int layer;

    // Side sise from what object must be moved to right or left
    float sideSize = 200;

    /// <summary>
    /// Caches sibling components here, before Start, so that Start and the touch code can rely on
    /// them being looked up.
    /// </summary>
    private void Awake()
    {
        // change module parent back to level
        defParent = transform.parent;

        // isBox always follows the component's presence, whatever was serialized.
        if (gameObject.GetComponent<Box>())
        {
            isBox = true;
        }
        else
        {
            isBox = false;
        }
        imoveable = GetComponent<IMoveable>();
        ifillable = GetComponent<IFillable>();
        iholder = GetComponent<IHolder>();
        charakter = GetComponent<Character>();
    }

    /// <summary>
    /// Target position. During a drag it is written and applied at once; when moveItself is set and
    /// no drag is running, Update eases toward it.
    /// </summary>
    internal Vector3 newPos;
    internal Vector3 possitionInTheBox;
    /// <summary>
    /// True while the item follows the finger; clickable items become moving only after
    /// OnTouchBegin's delay.
    /// </summary>
    internal bool moving = false;
    /// <summary>
    /// Holder picked during the latest Moved pass and used by Drop; it is reset at the start of
    /// every pass.
    /// </summary>
    internal IHolder destinationHolder;

    internal Character charakter;
    /// <summary>
    /// When set, Destroy returns the item to this box before the object is removed.
    /// </summary>
    internal BoxWithItems creatorBox;

    public IHolder defHolder;
    internal Vector3 defPosition;

    internal Transform defParent;

    internal IMoveable imoveable;
    internal IFillable ifillable;
    internal IHolder iholder;
    /// <summary>
    /// Scale captured in Start; pressing scales to startScale times scaleOnPress and releasing
    /// tweens back to it.
    /// </summary>
    internal Vector3 startScale;
    /// <summary>
    /// Cleared whenever the item is being dragged, so a drag always overrides the easing in Update.
    /// </summary>
    internal bool moveItself = false;
    internal List<Dragable> currentList;
    public AudioClip pickupSound;
    public AudioClip dropSound;
    /// <summary>
    /// Suppresses the pick-up sound on Began only; drop sounds are unaffected.
    /// </summary>
    public bool noPickUpSound = false;


    /// <summary>
    /// When true, overlaps are tested at transform position plus ActivePoint rather than at the
    /// centre or activeZone.
    /// </summary>
    public bool useActivePoint = false;
    public Vector3 ActivePoint;

    /// <summary>
    /// Circle used for the overlap test when useActivePoint is false; its world centre is its
    /// transform position plus its offset.
    /// </summary>
    public CircleCollider2D activeZone;

    private AudioSource sourse;

    /// <summary>
    /// Fills unassigned sound slots from Resources, finds the Moving manager in the parents and
    /// records the item's starting state.
    /// </summary>
    void Start()
    {
        if (dropSound == null)
        {
            dropSound = (AudioClip)Resources.Load("sounds/Padejimas_03_w");
        }
        if (pickupSound == null)
        {
            pickupSound = (AudioClip)Resources.Load("sounds/Paemimas_01");
        }



        image = gameObject;
        cameraInstance = Camera.main;
        // The Moving manager is required: Start (when no holder is set), OnTouch, Drop and Destroy
        // all use it without checks.
        movingManager = gameObject.GetComponentInParent<Moving>();
        if (movingManager)
        {
            moveArea = movingManager.GetArea(transform.position);
        }

        startScale = transform.localScale;
        newPos = transform.position;
        if (charakter != null)
        {
            charakter.isTakingItems = true;
        }
        // An item that starts outside any holder is registered with the manager's sort utility at
        // its current position.
        if (holder == null)
        {
            movingManager.sortUtil.setChild(this, transform.position);
        }

        // Initial Move calls bring attached followers to the item's starting position.
        if (imoveable != null)
        {
            imoveable.Move();
        }
        if (imoveableChild != null)
        {
            imoveableChild.Move();
        }
        
        // Makes sure every dragable carries an ObjectType, which the raycast and overlap code
        // reads from colliders.
        ObjectType ob = gameObject.GetComponent<ObjectType>();
        if (ob == null) {gameObject.AddComponent<ObjectType>();}
    }

    /// <summary>
    /// While dragging, OnTouch sets the position directly, so Update only keeps followers in step;
    /// otherwise it runs the optional ease toward newPos.
    /// </summary>
    void Update()
    {
        if (moving)
        {
            moveItself = false;
            if (imoveable != null)
            {
                imoveable.Move();
            }
            if (imoveableChild != null)
            {
                imoveableChild.Move();
            }
        }
        else
        {
            if (moveItself)
            {
                Vector3 gap = newPos - transform.position;
                // Closes 40% of the remaining gap each frame (not each second). A gap of 1 unit
                // becomes 0.6, then 0.36, and drops under 0.01 after 10 frames, which ends the
                // ease.
                transform.position = transform.position + gap * 0.4f;
                if (imoveable != null)
                {
                    imoveable.Move();
                }
                if (imoveableChild != null)
                {
                    imoveableChild.Move();
                }

                if (gap.magnitude < 0.01f)
                {
                    moveItself = false;
                }
            }
        }
    }

    /// <summary>
    /// Set on release and read by OnTouchBegin, so a quick tap never turns into a drag.
    /// </summary>
    bool clicked;
        
    /// <summary>
    /// For clickable items, starts the drag after the delay only if no release came first. Like the
    /// direct path, it lowers localposs.y by 0.3, which raises the item 0.3 units above the finger.
    /// </summary>
    IEnumerator OnTouchBegin(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        if (!clicked)
        {
            moving = true;
            localposs += new Vector2(0, -0.3f);
        }
        yield break;

    }

    /// <summary>
    /// Insertion sort of the colliders by ascending world z, in place. The overlap loop relies on
    /// this order when it weighs holders by depth.
    /// </summary>
    public void SortColls(Collider2D[] colls)
    {
        for (int i = 1; i < colls.Length; i++)
        {
            for (int k = i; k > 0; k--)
            {
                if (colls[k - 1].gameObject.transform.position.z > colls[k].gameObject.transform.position.z)
                {
                    var temp = colls[k - 1];
                    colls[k - 1] = colls[k];
                    colls[k] = temp;
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Besides the flag, it enables or disables the Collider2D and passes the state to the item's
    /// own IHolder.
    /// </summary>
    public bool active {
        get {
            return _active;
        }
        set {
            _active = value;
            gameObject.GetComponent<Collider2D>().enabled = value;
            if (iholder != null)
            {
                iholder.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Same as the active setter, except that it can leave the item's own holder untouched and
    /// returns the value it set.
    /// </summary>
    public bool SetActive(bool value, bool includeChilds = true)
    {
        _active = value;
        gameObject.GetComponent<Collider2D>().enabled = value;
        if (includeChilds && iholder != null)
        {
            iholder.SetActive(value);
        }
        return value;
    }

    /// <summary>
    /// Multiplier on the drop tween's time: 1 keeps the computed time, 2 doubles it.
    /// </summary>
    internal float dropSpeed = 1;

    /// <summary>
    /// Touch handler. Began sets up the drag and then runs the Moved code. Moved and Stationary
    /// clamp the position and choose a drop target. Any other phase ends the drag. Nothing happens
    /// while _active is false.
    /// </summary>
    public void OnTouch(TouchInfo touchInfo)
    {
        if (!_active)
        {
            return;
        }
        cameraInstance = Camera.main;
        switch (touchInfo.phase)
        {
            case TouchPhase.Began:

                // Running scale, rotate or drop tweens are removed so they don't fight the new
                // drag.
                RemoveAllTweens();
                clicked = false;
                if (image)
                {
                    if (IsFixedDragPosition)
                    {
                        // localposs is the grip offset from the item to the finger. For example, a
                        // touch at (3,2) on an item at (2.5,1.5) gives (0.5,0.5), so the item
                        // keeps the same spot under the finger.
                        localposs = fixedDragPosition;

                    }
                    else
                    {
                        localposs = touchInfo.position2D - new Vector2(transform.position.x, transform.position.y);
                    }
                    // Non-clickable items start following at once; clickable ones wait 0.2 s, so a
                    // tap counts as a click rather than a drag.
                    if (!clickAble)
                    {
                        moving = true;
                        localposs += new Vector2(0, -0.3f);
                    }
                    else
                    {
                        StartCoroutine(OnTouchBegin(0.2f));
                    }
                    // Reattaches to the parent recorded in Awake, which takes the item out of any
                    // holder's hierarchy.
                    transform.parent = defParent;

                    // Recomputes the allowed area for where the item is picked up, since areas
                    // depend on position.
                    moveArea = movingManager.GetArea(transform.position);
                    iTween.ScaleTo(image, startScale * scaleOnPress, 0.3f);

                    // Items tagged rotateVerticalOnPickup turn to -90 and rotateCCForSpill items
                    // to 120 degrees; rotationOnPress is added in all three cases.
                    if (TagUtil.hasTag(ItemTag.rotateVerticalOnPickup, tags))
                    {
                        iTween.RotateTo(gameObject, new Vector3(0, 0, -90 + rotationOnPress), 0.5f);
                    }
                    else if (TagUtil.hasTag(ItemTag.rotateCCForSpill, tags))
                    {
                        iTween.RotateTo(gameObject, new Vector3(0, 0, 120 + rotationOnPress), 0.5f);
                    }
                    else
                    {
                        iTween.RotateTo(gameObject, new Vector3(0, 0, rotationOnPress), 0.5f);
                    }
                    // z is set to -5 for the whole drag; the Moved pass repeats this.
                    newPos = new Vector3(touchInfo.position.x - localposs.x, touchInfo.position.y - localposs.y, -5);
                }

                if (charakter != null)
                {
                    charakter.ResetPoss();
                    charakter.animateMovement = true;
                    charakter.isTakingItems = true;
                }

                // Detaches from the current holder before the event fires; Drop later sets holder
                // again only if a new Add succeeds.
                if (holder != null)
                {
                    holder.Remove(this);
                    holder = null;
                }
                if (OnThisPickedUp != null)
                {
                    OnThisPickedUp();
                }
                // The item's own holder is turned off while carried; Drop turns it back on.
                if (iholder != null)
                {
                    iholder.SetActive(false);
                }
                // Arms the release path. DropIt clears this flag, so a drop done from code is not
                // repeated on release.
                enabledrop = true;

                // dragCount and dragableMovingObjects are undone on release or in DropIt, but only
                // while enabledrop is still set.
                movingManager.sortUtil.removeFromList(this);
                movingManager.dragCount++;
                movingManager.dragableMovingObjects.Add(this);

                if (!noPickUpSound)
                {
                    Moving.PlaySound(pickupSound, 1f);
                }

                // The drop point is looked for at once, so a release without a move drops the item
                // below where it is held.
                goto case TouchPhase.Moved;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                // Edge scrolling. Within sideSize (200) pixels of a screen edge, dragMove.x grows
                // toward 3 as the finger nears the edge. On a 1000-pixel-wide screen, x = 950
                // gives -(1-50/200)*3 = -2.25, x = 100 gives +1.5, and the middle gives 0.
                if (cameraInstance.pixelWidth - touchInfo.touchPosition.x < sideSize)
                {
                    movingManager.dragMove.x = -(1 - (cameraInstance.pixelWidth - touchInfo.touchPosition.x) / sideSize) * 3;
                }
                else if (touchInfo.touchPosition.x < sideSize)
                {
                    movingManager.dragMove.x = (1 - touchInfo.touchPosition.x / sideSize) * 3;
                }
                else
                {
                    movingManager.dragMove.x = 0;
                }

                newPos = new Vector3(touchInfo.position.x - localposs.x, touchInfo.position.y - localposs.y, -5);
                float dy = 0;
                // For characters only the lower limit moves down by addVertical.y divided by
                // cameraScale; the other three limits are unchanged.
                if (isCharacter)
                {
                    dy = movingManager.addVertical.y;
                }

                // Clamps the item's bounds rectangle, offset from newPos, inside moveArea in world
                // terms. With moveArea.x = -5, manager at x 0, bounds.x = -0.5 and newPos.x = -6,
                // the left edge -6.5 is out, so newPos.x becomes -4.5. The maximum checks run
                // last, so they win when the item is wider than the area.
                if (newPos.x + bounds.x < moveArea.x + movingManager.transform.position.x)
                {
                    newPos.x = moveArea.x + movingManager.transform.position.x - bounds.x;
                }
                if (newPos.y + bounds.y < moveArea.y + movingManager.transform.position.y - dy / movingManager.cameraScale)
                {
                    newPos.y = moveArea.y + movingManager.transform.position.y - bounds.y - dy / movingManager.cameraScale;
                }

                if (newPos.x + bounds.x + bounds.width > moveArea.x + moveArea.width + movingManager.transform.position.x)
                {
                    newPos.x = moveArea.x + moveArea.width + movingManager.transform.position.x - bounds.width - bounds.x;
                }
                if (newPos.y + bounds.y + bounds.height > moveArea.y + moveArea.height + movingManager.transform.position.y)
                {
                    newPos.y = moveArea.y + moveArea.height + movingManager.transform.position.y - bounds.height - bounds.y;
                }
                transform.position = newPos;
                if (imoveable != null)
                {
                    imoveable.Move();
                }
                if (imoveableChild != null)
                {
                    imoveableChild.Move();
                }
                

                // The search starts at the item's base. Moving items start it 0.05 lower; the
                // gizmo code draws it from raystart.
                raystart = new Vector2(transform.position.x, transform.position.y + bottom);
                // Both the ray length and the best distance so far. If nothing qualifies, the drop
                // point ends 5 units below the base.
                float distance = 5;
                Vector3 rayOrigin = raystart;
                if (moving)
                {
                    rayOrigin.y -= 0.05f;
                }

                // Targets are cleared on every pass, so nothing from an earlier frame survives if
                // the item is now over empty space.
                destinationObject = null;

                Collider2D colliderD = null;

                destinationHolder = null;
                // Ray candidates keep the hit nearest the base vertically. Overlap candidates then
                // override them, setting distance to 0.
                RaycastHit2D[] hits = Physics2D.RaycastAll(rayOrigin, -Vector2.up, 5);

                Collider2D[] overlaps;
                if (useActivePoint)
                {
                    overlaps = Physics2D.OverlapPointAll(new Vector2(transform.position.x + ActivePoint.x, transform.position.y + ActivePoint.y));
                }
                else
                {
                    if (activeZone != null)
                    {
                        overlaps = Physics2D.OverlapCircleAll(new Vector2(activeZone.transform.position.x + activeZone.offset.x, activeZone.transform.position.y + activeZone.offset.y), activeZone.radius);
                    }
                    else
                    {
                        overlaps = Physics2D.OverlapPointAll(new Vector2(transform.position.x, transform.position.y));
                    }
                }
                SortColls(overlaps);
                
                // Hits are taken in the order RaycastAll returns them. A hit is accepted only if
                // it is closer to the base than the best so far, so each better Holder candidate
                // gets its own Activate call within one pass.
                if (hits.Length > 0)
                {
                    foreach (var hit in hits)
                    {
                        if (hit.collider.gameObject != gameObject)
                        {
                            // DropArea colliders give only a destinationObject; Drop resolves the
                            // holder from it or its parent.
                            if (hit.collider.gameObject.CompareTag("DropArea"))
                            {
                                float currentDistance = Mathf.Abs(hit.point.y - transform.position.y - bottom);
                                if (currentDistance < distance)
                                {
                                    destinationObject = hit.collider.gameObject;
                                    distance = currentDistance;
                                    colliderD = hit.collider;
                                }
                            }
                            else
                            {
                                ObjectType type = hit.collider.gameObject.GetComponent<ObjectType>();
                                ColliderType colliderType = ColliderType.Undefined;
                                if (type != null)
                                {
                                    colliderType = type.type;
                                }
                                
                                switch (colliderType)
                                {
                                    case ColliderType.Holder:
                                        {
                                            float currentDistance = Mathf.Abs(hit.point.y - transform.position.y - bottom);
                                            if (currentDistance < distance)
                                            {
                                                IHolder futurePlace = hit.collider.gameObject.GetComponentInParent<IHolder>();
                                                bool stillNeedToCheck = futurePlace.CompareTag(tags,
                                                    id, hit.collider);
                                                // Only holders that don't ask for overlap are taken
                                                // from the ray; holders that do are handled in the
                                                // overlap loop.
                                                if (stillNeedToCheck && !futurePlace.NeedOverlap())
                                                {
                                                    destinationObject = hit.collider.gameObject;
                                                    distance = currentDistance;
                                                    colliderD = hit.collider;
                                                    destinationHolder = futurePlace;
                                                    destinationHolder.Activate(colliderD, this);
                                                }
                                            }
                                        }
                                        break;
                                    case ColliderType.SittingPlace:
                                {
                                        if (isCharacter)
                                        {
                                            float currentDistance = Mathf.Abs(hit.point.y - transform.position.y - bottom);
                                            // Sitting places and character tables must also lie
                                            // within 0.5 units below the base.
                                            if (currentDistance < distance && currentDistance < 0.5f)
                                            {
                                                Chair futurePlace = hit.collider.gameObject.GetComponentInParent<Chair>();
                                                bool stillNeedToCheck = futurePlace.CompareTag(tags, id, null);
                                                if (stillNeedToCheck)
                                                {
                                                    destinationObject = hit.collider.gameObject;
                                                    distance = currentDistance;
                                                    colliderD = hit.collider;
                                                    destinationHolder = futurePlace;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                    // A table sets the target object but not the holder, so Drop
                                    // looks for an IHolder on it or its parent.
                                    case ColliderType.CharactersTable:
                                        {
                                            if (isCharacter)
                                            {
                                                float currentDistance = Mathf.Abs(hit.point.y - transform.position.y - bottom);
                                                if (currentDistance < distance && currentDistance < 0.5f)
                                                {
                                                    destinationObject = hit.collider.gameObject;
                                                    distance = currentDistance;
                                                    colliderD = hit.collider;
                                                }
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                // Overlap effects act on every Moved or Stationary pass, so they keep working
                // while the item is held still over a target.
                if (overlaps.Length > 0)
                {
                    foreach (var overlap in overlaps)
                    {
                        if (overlap.gameObject != gameObject)
                        {
                            ObjectType type = overlap.gameObject.GetComponent<ObjectType>();
                            ColliderType colliderType = ColliderType.Undefined;
                            if (type != null)
                            {
                                colliderType = type.type;
                            }
                            switch (colliderType)
                            {
                                case ColliderType.Car:
                                    // The spray moves the car's colour 0.5*deltaTime of the way
                                    // toward its own colour each pass; at 60 fps that is about
                                    // 0.8% per frame.
                                    if (id == "colorspray")
                                    {
                                        Car car = overlap.gameObject.GetComponentInParent<Car>();
                                        car.SetColor(Color.Lerp(car.color, gameObject.GetComponent<ColorSpray>().color, 0.5f * Time.deltaTime));
                                    }
                                    break;
                                case ColliderType.Glass:
                                    // Over glass, this item's fillable is passed to the glass;
                                    // over water, the water's fillable is passed to this item.
                                    // Each case requires the item itself to be fillable.
                                    if (ifillable != null)
                                    {
                                        IFillable iObjFillable = overlap.gameObject.GetComponentInParent<IFillable>();
                                        iObjFillable.FillObject(ifillable);
                                    }
                                    break;
                                case ColliderType.Water:
                                    if (ifillable != null)
                                    {
                                        ifillable.FillObject(overlap.gameObject.GetComponentInParent<IFillable>());
                                    }
                                    break;
                                case ColliderType.Bed:
                                    {
                                        if (isCharacter)
                                        {
                                            IHolder futurePlace = overlap.gameObject.GetComponent<IHolder>();
                                            bool stillNeedToCheck = futurePlace.CompareTag(tags, id, overlap);
                                            if (stillNeedToCheck)
                                            {
                                                destinationObject = overlap.gameObject;
                                                // Distance 0 makes the drop point the item's own
                                                // base, so the character drops where it is.
                                                distance = 0;
                                                colliderD = overlap;
                                                destinationHolder = futurePlace;
                                                destinationHolder.Activate(colliderD, this);
                                            }
                                        }
                                    }

                                    break;
                                case ColliderType.Holder:
                                    {
                                        IHolder futurePlace = overlap.gameObject.GetComponentInParent<IHolder>();
                                        bool stillNeedToCheck = futurePlace.CompareTag(tags, id, overlap);
                                        
                                        if (stillNeedToCheck)
                                        {
                                            stillNeedToCheck = futurePlace.NeedOverlap();
                                        }
                                        // Because the list is sorted by ascending z, a holder
                                        // farther back in z than the current choice is refused;
                                        // holders at equal or lower z replace it, including one
                                        // found by the ray.
                                        if (stillNeedToCheck && destinationHolder != null)
                                        {
                                            if (destinationHolder.GetGameObject().transform.position.z < futurePlace.GetGameObject().transform.position.z) {
                                                stillNeedToCheck = false;
                                            }
                                        }

                                        if (stillNeedToCheck)
                                        {
                                            destinationObject = overlap.gameObject;
                                            distance = 0;
                                            colliderD = overlap;
                                            destinationHolder = futurePlace;
                                            destinationHolder.Activate(colliderD, this);
                                        }
                                    }
                                    break;
                                // Trigger areas are notified on every pass, not once on entry.
                                case ColliderType.TriggerArea:
                                    TrigerArea triggerArea = overlap.gameObject.GetComponentInParent<TrigerArea>();
                                    triggerArea.Trig(this);
                                    break;
                                default:
                                break;
                            }
                        }
                    }
                }
                // Drop point at the base level. For example, a base at y 2 with a best distance of
                // 1.3 gives y 0.7.
                rayend = raystart;
                rayend.y -= distance;
                destinationPoint = rayend;
                break;

            // Ended or Canceled: undo the press scale and finish the drag.
            default:
                if (image)
                {
                    iTween.ScaleTo(image, startScale, 0.2f);
                }
                moving = false;
                // A release before OnTouchBegin's delay makes it a click, so the item doesn't start moving.
                clicked = true;
                if (enabledrop)
                {
                    if (portal != null)
                    {
                        portal.GetComponent<PortalManager>().sendObject(gameObject);
                    }
                    else
                    {
                        Drop(0f);
                    }
                    // Matches the increment made on Began.
                    movingManager.dragCount--;
                    movingManager.dragableMovingObjects.Remove(this);
                }
                break;
        }
    }

    int CompareX(Collider2D itemA, Collider2D itemB)
    {
        return 0;
    }

    /// <summary>
    /// One-shot flag. DropIt can clear it for the next drop sound, and MakeDropSound sets it back
    /// to true.
    /// </summary>
    bool needSoundOnDrop = true;
    /// <summary>
    /// Ends a drag from code. It clears enabledrop first, so the later touch release neither drops
    /// again nor decrements dragCount a second time. The sound choice is stored for the
    /// CompleteDrop that follows.
    /// </summary>
    public void DropIt(bool needSoud)
    {

        if (image)
        {
            iTween.ScaleTo(image, startScale, 0.2f);
        }
        print("clickAble" + name);

        if (enabledrop)
        {
            enabledrop = false;
            if (portal != null)
            {
                portal.GetComponent<PortalManager>().sendObject(gameObject);
            }
            else
            {
                print("Drop" + name);
                Drop(0f);
            }
            movingManager.dragCount--;
            movingManager.dragableMovingObjects.Remove(this);
        }
        needSoundOnDrop = needSoud;
    }
    
    /// <summary>
    /// Editor gizmos: the base line, the hold point, the active point, the drop ray while moving,
    /// and the bounds rectangle in world space.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.DrawLine(new Vector3(transform.position.x - 0.2f, transform.position.y + bottom, transform.position.z), new Vector3(transform.position.x + 0.2f, transform.position.y + bottom, transform.position.z));
        Gizmos.DrawSphere(transform.position + holdpoint, 0.05f);
        Gizmos.color = Color.green;
        if (useActivePoint)
        {
            Gizmos.DrawSphere((transform.position + ActivePoint), 0.05f);
        }
        if (moving)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(raystart, rayend);

            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(new Vector3(transform.position.x + 0.04f, transform.position.y + bottom, transform.position.z), new Vector3(transform.position.x + 0.04f, transform.position.y + bottom - 5, transform.position.z));
        }

        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(new Vector3(bounds.center.x, bounds.center.y) + new Vector3(transform.position.x, transform.position.y, transform.position.z), bounds.size);
    }
    

    /// <summary>
    /// Places the item at the target chosen by the last Moved pass. The fall time is
    /// sqrt(distance)/6, so a fall of 4 units takes 0.33 s before dropSpeed. OnThisDroped fires on
    /// both paths before any tween ends. The delay argument is not read.
    /// </summary>
    public void Drop(float delay)
    {
        bool added = false;
        // destinationPoint is changed in place, turning the base-level point into a pivot
        // position.
        destinationPoint.y -= bottom;
        float distance = Mathf.Abs(destinationPoint.y - transform.position.y);
        float time = Mathf.Sqrt(distance) / 6;

        // Holder lookup order: the one chosen by the search, then an IHolder on the target object,
        // then one on its parent.
        if (destinationObject != null)
        {
            if (destinationHolder == null)
            {
                destinationHolder = destinationObject.GetComponent<IHolder>();
            }
            if (destinationHolder == null)
            {
                destinationHolder = destinationObject.transform.parent.gameObject.GetComponent<IHolder>();
            }
        }
        if (destinationHolder != null)
        {
            added = destinationHolder.Add(this, destinationPoint);
            if (imoveable != null)
            {
                imoveable.Move();
            }
            // holder is kept only when Add accepts the item; otherwise it falls freely to the
            // point below.
            if (added)
            {
                holder = destinationHolder;
            }
        }

        if (!added)
        {
            // A free drop registers the item with the sort utility at its landing point, then
            // tweens down with easeInQuad. Droping runs on each tween update and CompleteDrop at
            // the end, and the rotation returns to 0.
            movingManager.sortUtil.setChild(this, destinationPoint);
            if (imoveable != null)
            {
                imoveable.Move();
            }
            iTween.MoveTo(gameObject, iTween.Hash("x", destinationPoint.x, "y", destinationPoint.y, "time", time * dropSpeed, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "CompleteDrop", "oncompletetarget", gameObject, "onupdate", "Droping"));

            iTween.RotateTo(gameObject, new Vector3(0, 0, 0), 0.5f);
        }
        
        if (OnThisDroped != null)
        {
            OnThisDroped();
        }
              
        // Turns the item's own holder back on after it was disabled on pick-up.
        if (iholder != null)
        {
            iholder.SetActive(true);
        }
    }

    /// <summary>
    /// Tween update callback that keeps followers in step with the falling item.
    /// </summary>
    public void Droping()
    {
        if (imoveable != null)
        {
            imoveable.Move();
        }
        if (imoveableChild != null)
        {
            imoveableChild.Move();
        }
    }

    /// <summary>
    /// Armed on pick-up; while set, a release or DropIt performs the drop and undoes the drag
    /// bookkeeping.
    /// </summary>
    public bool enabledrop = true;

    /// <summary>
    /// Second half of NewPosition. It jumps to the local destination, resets newPos and moveArea
    /// there, and grows back to scale 1 (not startScale) over 0.5 s. The Invoke delay matches the
    /// grow, so Drop starts as the grow ends.
    /// </summary>
    public void NewPositionComplete(Vector3 destination)
    {
        transform.localPosition = destination;
        newPos = transform.localPosition;
        moveArea = movingManager.GetArea(transform.localPosition);
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", .5f, "easetype", iTween.EaseType.easeOutBack));
        Invoke("DropDelayed", 0.5f);
    }

    void DropDelayed()
    {
        Drop(0f);
    }

    /// <summary>
    /// Moves the item with a shrink-to-0.1 effect; destination is a local position, passed on
    /// through oncompleteparams.
    /// </summary>
    public void NewPosition(Vector3 destination)
    {
        iTween.ScaleTo(gameObject, iTween.Hash("x", 0.1f, "y", 0.1f, "z", 0.1f, "time", .5f, "easetype", iTween.EaseType.easeInBack, "oncomplete", "NewPositionComplete", "oncompleteparams", destination));
    }

    /// <summary>
    /// A custom clip plays only if dropSound is also set; characters with disableSounds stay
    /// silent. Every call resets needSoundOnDrop.
    /// </summary>
    public void MakeDropSound(AudioClip dropClip = null)
    {
        bool needSound = true;
        if (isCharacter && charakter.disableSounds)
        {
            needSound = false;
        }

        if (needSoundOnDrop && needSound && dropSound != null)
        {
            if (dropClip)
            {
                Moving.PlaySound(dropClip, 1f);
            } else{
                Moving.PlaySound(dropSound, 1f);
            }
        }
        
        needSoundOnDrop = true;
    }


    /// <summary>
    /// Completion callback of the free-drop tween in Drop. Syncing newPos stops Update's easing
    /// from pulling the item back. A holder, if present, is told through a DropInBox message that
    /// needs no receiver.
    /// </summary>
    void CompleteDrop()
    {
        MakeDropSound();
        if (imoveable != null)
        {
            imoveable.Move();
        }

        newPos = transform.position;
        if (holder != null)
        {
            holder.GetGameObject().SendMessage("DropInBox", this, SendMessageOptions.DontRequireReceiver);
        }
        if (OnThisDropEnded != null)
        {
            OnThisDropEnded();
        }
    }

    internal Moving movingManager;
    /// <summary>
    /// The next two fields are written by the Moved pass and read by Drop.
    /// </summary>
    internal GameObject destinationObject;
    internal Vector3 destinationPoint;
    /// <summary>
    /// Recomputes the area for the current position and passes it to the followers through
    /// SetFloor.
    /// </summary>
    public void SetupNewFool()
    {
        moveArea = movingManager.GetArea(transform.position);
        SetFloor(moveArea);
    }

    /// <summary>
    /// Grip offset between the finger and the item, set on Began and read by every Moved pass.
    /// </summary>
    Vector2 localposs = new Vector2(0, 0);
    internal Camera cameraInstance;
    /// <summary>
    /// The last drop ray, kept for the gizmo drawing.
    /// </summary>
    Vector3 raystart;
    Vector3 rayend;

    /// <summary>
    /// DestroyImmediate removes the tweens at once, before the tweens started later in the same
    /// Began call are added.
    /// </summary>
    void RemoveAllTweens()
    {
        iTween[] tweens = gameObject.GetComponents<iTween>();
        if (tweens.Length > 0)
        {
            foreach (var tween in tweens)
            {
                DestroyImmediate(tween);
            }
        }
    }

    /// <summary>
    /// Unhooks the item from its holder, the sort list and collisions, fades alpha to 0 over the
    /// given time, returns it to its creator box, and destroys the object when that time is up.
    /// </summary>
    public void Destroy(float time = 0)
    {
        if (holder != null)
        {
            holder.Remove(this);
        }
        movingManager.sortUtil.removeFromList(this);
        active = false;
        iTween.ColorTo(gameObject, new Color(1, 1, 1, 0), time);
        if (creatorBox)
        {
            creatorBox.Return(this);
        }
        DestroyObject(gameObject, time);
    }

    /*
     * Set area for moving
     * 
     * Moving area, where item can be moved
     */
    internal void SetFloor(Rect moveArea)
    {
        // The followers receive the same area, so they stay inside the same limits as the item.
        this.moveArea = moveArea;
        if (imoveable != null)
        {
            imoveable.SetFloor(moveArea);
        }
        if (imoveableChild != null)
        {
            imoveableChild.SetFloor(moveArea);
        }
    }

    /// <summary>
    /// Inspector button that derives bounds and bottom from the collider's world box. It pads by
    /// 0.02 on each side: a collider 0.6 wide gives width 0.64, and bottom sits 0.02 above the
    /// collider's lowest edge. It also reports when no Moving parent exists, which the drag code
    /// requires.
    /// </summary>
    [Inspect]
    public void AutoSetup()
    {
        Collider2D oldCollider = GetComponent<Collider2D>();
        if (oldCollider)
        {
            bounds.x = oldCollider.bounds.min.x - transform.position.x - 0.02f;
            bounds.y = oldCollider.bounds.min.y - transform.position.y - 0.02f;
            bounds.width = oldCollider.bounds.extents.x * 2 + 0.04f;
            bounds.height = oldCollider.bounds.extents.y * 2 + 0.04f;
            bottom = oldCollider.bounds.center.y - transform.position.y - oldCollider.bounds.extents.y + 0.02f;
        }
        else
        {
            Debug.LogWarning("Can't find Collider2D component");
        }
        if (gameObject.GetComponentInParent<Moving>() == null)
        {
            Debug.LogError("Put Object in [AllObjects] ");
        }
    }
}
