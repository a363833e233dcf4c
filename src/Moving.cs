/*
 * Keeps one persistent camera controller that turns touches, or the mouse when there are no
 * touches, into camera panning, floor switching and input sent to draggable and clickable
 * colliders. Every LateUpdate that has a camera first moves the camera toward destPos, a negated
 * pixel-space target. It then rebuilds touchesList and passes every touch to HandleTouch, which
 * either starts a camera drag, forwards OnTouch to the collider a finger drags, or calls Press and
 * Release on an IClickable. Floors are indexed 0 to 3 and map to a target Y of (3 - floor) * step,
 * so floor 3 sits at camera Y 0 and lower indices sit lower. GoToFloor blocks input through
 * ChangingFloor and enableMovement and waits before setting the new target; LateUpdate clears the
 * block once the camera arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//! \file
//! top level camera position controller / touch dispatcher
//! Move the level around by dragging touch event, move elevator and trackroom action metrics

public class Moving : MonoBehaviour
{

    /// <summary>
    /// Checked only in the floor-aligned drag branch; the unaligned branch starts vertical movement
    /// whatever this says.
    /// </summary>
    public bool ableMoveVert = true;              //! can player move the level vertically
    /// <summary>
    /// When false, HandleTouch uses the horizontal-only branch, which pins Y to the current floor
    /// and clamps X to MinXHouse..MaxXHouse.
    /// </summary>
    public bool VerticalMovement = true;          //! level can move vertically

    public SortUtil sortUtil;
    /// <summary>
    /// Rebuilt from scratch every LateUpdate, so it holds only the current frame's touches.
    /// </summary>
    internal List<TouchInfo> touchesList = new List<TouchInfo>();
    /// <summary>
    /// ReleaseAllObjects drops entries from the front until this list is empty.
    /// </summary>
    internal List<Dragable> dragableMovingObjects = new List<Dragable>();

    public TouchManager  hudtouchManager;         //!  used to cancel touch possibilities and listen ui panels are open or not    
 
    /// <summary>
    /// Maps finger id to the Collider2D that finger drags; indexing a missing id yields null, which
    /// the callers test for.
    /// </summary>
    private Hashtable dragObjects;                //!  dragable objects list
    /// <summary>
    /// Maps finger id to the Collider2D whose IClickable that finger pressed, kept until the
    /// finger's Ended phase.
    /// </summary>
    private Hashtable clickObjects;               //!  clickable objects list

    public float toStartVertical = 0.5f;          //! touch displacement to start vertical movement instead of horizontal
    public float toEndVertical = 1.0f;            //! touch displacement to complete vertical movement to floor

    public Vector3 startPos;                      //! touch begin position
    /// <summary>
    /// Holds the camera target negated and in pixels: LateUpdate places the camera at -(destPos +
    /// addVertical) / cameraScale, so raising destPos.x by 100 at a scale of 100 moves the camera
    /// one unit left.
    /// </summary>
    public Vector3 destPos;                       //! current camera position
    public int currentFloor;                      //! current floor

    private bool movingVert;                      //! is in vertical moving state

    /// <summary>
    /// Tied to the floor index by currentFloorY = (3 - currentFloor) * step, e.g. floor 1 gives
    /// 13.6 with the default step; the camera Y is its negative.
    /// </summary>
    public float currentFloorY;                   //! required floor Y position

    public float currentFloorId;

    public float step = 6.8f;                     //! vertical step to the level in world units


    /// <summary>
    /// minimumV and maximumV clamp currentFloorY when a vertical drag ends; with the defaults 0 and
    /// 13.6 that range covers floors 3 down to 1.
    /// </summary>
    public float minimumV;                        //! minimum vertical position in world units
    public float maximumV = 13.6f;                //! maximum vertical position in world units

    /// <summary>
    /// minimumH and maximumH bound the camera X in world units when a drag ends and when GotoPoint
    /// runs, and they gate dragMove scrolling.
    /// </summary>
    public float minimumH = -10.4f;               //! minimum horizontal position in world units
    public float maximumH;

    private Collider2D coll;
    /// <summary>
    /// Recomputed in Start and Zoom as pixelHeight / (2 * orthographicSize); e.g. 1080 pixels and
    /// size 5 give 108.
    /// </summary>
    public float cameraScale = 1f;                //!pixels per world unit

    /// <summary>
    /// LateUpdate adds it each frame, scaled by time and cameraScale, only while the camera is
    /// inside the horizontal bounds; any Ended touch resets its X to 0.
    /// </summary>
    public Vector3 dragMove;                      //! normalized vector where drag move is to 

    public Camera cameraInstance;                 //! current camera instance to access ui units in it

    public bool moving = false;                   //! currently drags
    public bool draging = false;                  //! dragged object is dragable


    private Vector3 startHousePos;                //! camera touch begin position
    public int dragCount = 0;                     //! dragged objects counter

    /// <summary>
    /// Floor areas in world units, searched by GetArea and drawn by OnDrawGizmos.
    /// </summary>
    public Rect[] floorDimensions = new Rect[3];

    public AudioSource commonAudioSource;
    /// <summary>
    /// Static copy of commonAudioSource so PlaySound works without an instance; Awake and Restart
    /// assign it.
    /// </summary>
    public static AudioSource globalAudio;
    /// <summary>
    /// The first Moving to wake; later ones destroy their game objects in Awake.
    /// </summary>
    public static Moving instance = null;

    /// <summary>
    /// Vertical drag distance in world units from the last Moved or Stationary phase; Ended
    /// compares it with toEndVertical.
    /// </summary>
    private float deltY;
    private float moveVerticalAdd;                //! extra vertical movemen addian in units
    private Vector3 dp;                           //! destination point
    private int startMoveFingerId;                //! movements are done checking the first / current touched finger

    public bool alignToFloor = true;              //! level can align verically to some predefined floor
    /// <summary>
    /// Set when a camera drag begins to the gap between the camera Y and its target Y; above 0.1
    /// the drag starts already in vertical mode.
    /// </summary>
    private float addY;                           //! vertical shift to load a level from
    /// <summary>
    /// Added to destPos only when LateUpdate computes the camera position.
    /// </summary>
    public Vector3 addVertical = new Vector3();   //! vertical shift from alignment


    public Button upButton;                       //! up button used to show where we can go up
    public Button downButton;                     //! where we can go down
    public bool enableMovement = true;

    private LiftasManager elevator;               //! elevator used to animate the level going to requested floor and cabling doors    
    public GameObject CharsTable;                 //! characters ui panel

    public float MaxXHouse = 10;                  //! border of the level x+ which can be reached by camera scroll movements
    public float MinXHouse = 0f;                  //! border of the level x- if x is negative

    /// <summary>
    /// 0 when idle, 1 while GoToFloor waits before moving, 2 while the camera travels to the new
    /// floor; HandleTouch ignores input while it is above 0.
    /// </summary>
    public int ChangingFloor = 0;
    public float leveltime = 0;                   //! time since the floor was entered, used for room tracking
    public int levelState = 0;                    //! room tracking state on the current floor

    /// <summary>
    /// Built in Start so that the Began raycast skips layers 10 and 12.
    /// </summary>
    int layerMask;

    /// <summary>
    /// SmoothDamp velocity state, which has to persist across frames.
    /// </summary>
    private Vector3 yVelocity;                    //!  velocitiy to eventually slow camera down
    public bool m_CameraEnable = true;            //!  used in ingame level

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A duplicate destroys itself and stops here, keeping the first one's audio source.
            Destroy(gameObject);
            return;
        }
        // Keeps the controller across scene loads; only the first instance reaches this.
        DontDestroyOnLoad(gameObject);

        sortUtil = new SortUtil();

        // The camera is looked up here and again in Start.
        GameObject obj = GameObject.Find("Root/Main Camera");

        if (obj)
        {
            cameraInstance = obj.GetComponent<Camera>();
        }
        globalAudio = commonAudioSource;
    }
    public void Restart()
    {
        // Rerunning Start resets the position, re-creates both hashtables so all drag and click
        // records are dropped, and rereads ApplicationModel.nextFloor; the buttons are not
        // subscribed twice because upButton is already set.
        Start();
        // Moves the elevator to the floor Start has just read.
        elevator.chageFloor(currentFloor);
        globalAudio = commonAudioSource;
    }

    void Start()
    {

        // Sets bits 10 and 12, then inverts the mask so the Began raycast hits every layer except
        // those two.
        layerMask = 1 << 10;
        layerMask += 1 << 12;
        layerMask = ~layerMask;

        hudtouchManager = GameObject.Find("Root/Hud Camera").GetComponent<TouchManager>();
        transform.position = new Vector3(0, 0, 0);
        GameObject obj = GameObject.Find("Root/Main Camera");

        if (obj)
        {
            cameraInstance = obj.GetComponent<Camera>();
        }
        dragObjects = new Hashtable();
        clickObjects = new Hashtable();
        dragMove = new Vector3();
        elevator = GetComponentInChildren<LiftasManager>();
        // Pixels per world unit; destPos and touch deltas are in pixels, so every conversion
        // multiplies or divides by it.
        cameraScale = cameraInstance.pixelHeight / (cameraInstance.orthographicSize * 2.0f);
        
        
        currentFloor = ApplicationModel.nextFloor;
        trackFloor(currentFloor);

        // Floor index to target Y: e.g. floor 1 with step 6.8 gives 13.6, and the camera Y becomes
        // -13.6.
        currentFloorY = (-currentFloor + 3) * step;

        destPos.y = currentFloorY * cameraScale;
        // Converts ApplicationModel.floorX to a pixel target; e.g. floorX 2.4 gives -17 *
        // cameraScale, which places the camera at X 17.
        destPos.x = -(ApplicationModel.floorX + 2.4f) / 4.8f * 17f * cameraScale;


        // Places the camera at once instead of letting LateUpdate glide there, with the same Z of
        // -10 that LateUpdate uses.
        Vector3 fp = -destPos / cameraScale;

        fp.z = -10;

        cameraInstance.transform.position = fp;

        // Subscribing only when upButton is unset keeps a Restart from adding the handlers a
        // second time.
        if (!upButton)
        {            
            upButton = GameObject.Find("up_button").GetComponent<Button>();
            downButton = GameObject.Find("down_button").GetComponent<Button>();            

            upButton.OnRelease += UpButton_OnRelease;

            downButton.OnRelease += DownButton_OnRelease;
        }
    }
    public static void PlaySound(AudioClip clip, float volume = 1.0f)
    {
        // Changes the volume of the shared source before playing the clip.
        globalAudio.volume = volume;
        globalAudio.PlayOneShot(clip);
    }
    public void ReleaseAllObjects()
    {
        dragObjects.Clear();

        // Each DropIt(true) call has to remove its object from dragableMovingObjects, or this loop
        // never ends; dragCount is not changed here.
        if (dragCount > 0)
        {
            while (dragableMovingObjects.Count > 0)
            {
                dragableMovingObjects[0].DropIt(true);
            }
        }
    }

    //navigation buttons handling next floor select
    private void DownButton_OnRelease(TouchInfo touchInfo)
    {

        print("press DownButton_OnRelease");
        // Floor indices run 0 to 3, so down stops at 0 and up stops at 3.
        if (currentFloor - 1 > -1)
        {
            GoToFloor(currentFloor - 1);
        }
    }

    private void UpButton_OnRelease(TouchInfo touchInfo)
    {
        if (currentFloor + 1 < 4)
        {
            GoToFloor(currentFloor + 1);
        }
    }

    public TouchInfo GetTouchInfoById(int touchFingerId)
    {
        // Returns null when no touch with that finger was recorded this frame.
        return touchesList.Find(x => x.fingerId == touchFingerId);
    }

    public void Zoom()
    {
        // After the orthographic size changes, the scale is recomputed and destPos is re-derived
        // from the camera's current position, so LateUpdate keeps the camera where it is instead
        // of moving it to a target in the old scale.
        cameraScale = cameraInstance.pixelHeight / (cameraInstance.orthographicSize * 2.0f);
        destPos = -cameraInstance.transform.position * cameraScale;
    }

    //! move camera for next frame
    void LateUpdate()
    {
        if(!cameraInstance)
        {
            return;
        }

        Vector3 p = Vector3.zero;

        if (m_CameraEnable)
        {

           
            // Auto-scroll: a negative dragMove.x lowers destPos.x and moves the camera right,
            // allowed only while the camera X is at most maximumH; a positive one moves it left
            // while X is at least minimumH.
            if (dragMove.x < 0)
            {
                if (cameraInstance.transform.position.x <= maximumH)
                {
                    destPos += dragMove * Time.deltaTime * cameraScale;
                }
            }
            if (dragMove.x > 0)
            {
                if (cameraInstance.transform.position.x >= minimumH)
                {
                    destPos += dragMove * Time.deltaTime * cameraScale;
                }
            }
            // During a camera drag the camera follows the target exactly; otherwise SmoothDamp
            // eases toward it with a smooth time of ten frames' worth, about 0.17 s at 60 fps.
            if (moving==true)
            {
                p = -(destPos + addVertical) / cameraScale;
            }
            else
            {
                 p = Vector3.SmoothDamp(cameraInstance.transform.position, -(destPos + addVertical) / cameraScale, ref yVelocity, 10 * Time.deltaTime);
            }
            p.z = -10;

            // Ends a floor change once the camera Y is within 0.1 of the target Y, -destPos.y /
            // cameraScale; setting ChangingFloor to 0 lets HandleTouch accept input again.
            if (ChangingFloor==2)
            {
                if (Mathf.Abs(cameraInstance.transform.position.y+destPos.y/cameraScale)<0.1f)
                {
                    cameraInstance.transform.position=destPos;
                    ChangingFloor=0;
                }
            }

            cameraInstance.transform.position = p; 
        }


        // When m_CameraEnable is false, p stays zero and the panel sits at (0, 0, 6).
        CharsTable.transform.position = p + new Vector3(0.0f, 0.0f, 6.0f); //characters move with the background


        // Touches are converted to world points with the camera position just set, then handled
        // and stored for GetTouchInfoById.
        touchesList.Clear();

        TouchInfo touchInfo;        
        foreach (Touch i in Input.touches)
        {
            touchInfo = new TouchInfo();
            touchInfo.create(i.fingerId, cameraInstance.ScreenToWorldPoint(i.position), i.phase);
            touchInfo.touchPosition = i.position;
            HandleTouch(touchInfo);
            touchesList.Add(touchInfo);
        }

        // Mouse support for editor
        if (Input.touchCount == 0)
        {
            // The mouse stands in as finger 0; on the press frame GetMouseButton is also true, so
            // both Began and Moved are handled in that frame.
            if (Input.GetMouseButtonDown(0))
            {
                touchInfo = new TouchInfo();
                touchInfo.create(0, cameraInstance.ScreenToWorldPoint(Input.mousePosition), TouchPhase.Began);
                touchInfo.touchPosition = Input.mousePosition;
                HandleTouch(touchInfo);
                touchesList.Add(touchInfo);
            }

            if (Input.GetMouseButton(0))
            {
                touchInfo = new TouchInfo();
                touchInfo.create(0, cameraInstance.ScreenToWorldPoint(Input.mousePosition), TouchPhase.Moved);
                touchInfo.touchPosition = Input.mousePosition;
                HandleTouch(touchInfo);
                touchesList.Add(touchInfo);
            }

            if (Input.GetMouseButtonUp(0))
            {
                touchInfo = new TouchInfo();
                touchInfo.create(0, cameraInstance.ScreenToWorldPoint(Input.mousePosition), TouchPhase.Ended);
                touchInfo.touchPosition = Input.mousePosition;
                HandleTouch(touchInfo);
                touchesList.Add(touchInfo);
            }
        }



        // A camera X below 8.5 counts as side 0, anything else as side 1.
        int left = 0;
        if (p.x < 8.5f)
        {
            left = 0;
        }
        else
        {
            left = 1;
        }

        // A side change is reported only after a first side has been recorded, because left starts
        // at -1.
        if (left != this.left)
        {
            if (this.left > -1)  // if not a first state
            {
                trackroom(left);
            }

            this.left = left;
        }

        // Once 0.1 s has passed since trackFloor reset the timer, the current side is reported
        // once; levelState then blocks further reports until the next floor change.
        leveltime += Time.deltaTime;
        if (levelState == 0 & leveltime >= 0.1f)
        {
            levelState = 1; 
            trackroom(left);
        }      
    }

    /// <summary>
    /// Stays -1 until LateUpdate records the first side.
    /// </summary>
    public int left = -1;
    private void trackroom(int left)
    {
        // The floor number is reported 1-based.
        print("FLOOR TRACKED Floor_" + (currentFloor + 1) + "_" + left);
    }

    public void trackFloor(int gotToFloorId)
    {
        print("FLOOR>>" + gotToFloorId);

        // Resetting the timer and state makes LateUpdate report the room again 0.1 s after the
        // floor is entered.
        leveltime = 0;
        levelState = 0;
    }

    public IEnumerator startMoveItem(GameObject gmo, Collider2D coll, TouchInfo ti)
    {
        // Waits until the end of the current frame before registering the drag.
        yield return new WaitForEndOfFrame();

        moving = false;
        draging = true;
        // Uses the object's own position as the grab point instead of the touch point.
        ti.position2D = gmo.transform.position;
        coll.gameObject.SendMessage("OnTouch", ti, SendMessageOptions.DontRequireReceiver);
        // Hashtable.Add throws if this finger id already has an entry, so the finger must not
        // already be dragging something.
        dragObjects.Add(ti.fingerId, coll);
    }

    //! touch handling
    void HandleTouch(TouchInfo touchInfo)
    {
        // Input is dropped while movement is disabled, during a floor change, or while the HUD has
        // a touch.
        if (!enableMovement || ChangingFloor > 0)
        {
            return;
        }

        if (hudtouchManager.isTouching)
        {
            return; 
        }


        switch (touchInfo.phase)
        {

            case TouchPhase.Began:                      //! finger touch event

                bool allowMove = true;


                // A zero direction makes this a point test at the touch position, skipping layers
                // 10 and 12 through layerMask.
                RaycastHit2D hit = Physics2D.Raycast(touchInfo.position, new Vector2(0, 0), 20f, layerMask);


                if (hit.collider)
                {
                    Dragable dr = hit.collider.gameObject.GetComponent<Dragable>();

                    if (dr != null)   // cannot drag and start moving level simultaneously
                    {

                        draging = true;
                        allowMove = false;

                        // A collider another finger already holds is not handed to a second
                        // finger.
                        if (!dragObjects.ContainsValue(hit.collider))
                        {
                            touchInfo.position2D = hit.point;
                            hit.collider.gameObject.SendMessage("OnTouch", touchInfo, SendMessageOptions.DontRequireReceiver);
                            dragObjects.Add(touchInfo.fingerId, hit.collider);
                        }
                    }
                    else
                    {
                        //prepare click

                        coll = (Collider2D)clickObjects[touchInfo.fingerId];
                        // A leftover entry for this finger is removed first, because Hashtable.Add
                        // below throws on a duplicate key.
                        if (coll != null)
                        {
                            clickObjects.Remove(touchInfo.fingerId);
                        }

                        IClickable click = hit.collider.gameObject.GetComponent<IClickable>();
                        if (click != null)
                        {
                            allowMove = false;
                            click.Press(touchInfo);
                            clickObjects.Add(touchInfo.fingerId, hit.collider);
                        }
                    }
                }


                // Begins a camera drag: startPos is in screen pixels and startHousePos is the
                // negated camera position in world units.
                if (allowMove)
                {
                    moving = true;
                    addY = cameraInstance.transform.position.y + destPos.y / cameraScale;
                    startPos = touchInfo.touchPosition;
                    startHousePos = -cameraInstance.transform.position;
                    startMoveFingerId = touchInfo.fingerId;
                    // touchPosition equals startPos here, so destPos becomes the camera's current
                    // position in pixels, which stops any SmoothDamp glide in progress.
                    destPos = startHousePos * cameraScale + touchInfo.touchPosition - startPos;

                    // If the camera is still more than 0.1 units off its target Y, the drag starts
                    // in vertical mode.
                    if (Mathf.Abs(addY) > 0.1)
                    {
                        movingVert = true;
                    }

                }
                break;
            case TouchPhase.Moved:                      //! finger is moving
            case TouchPhase.Stationary:                 
                if (VerticalMovement)                   //! vertical movements allowed
                {
                    // Only the finger that started the camera drag moves the camera, and only
                    // while no object is dragged; the moves of other fingers go to the colliders
                    // they drag.
                    if (moving && dragCount == 0 
                        && touchInfo.fingerId == startMoveFingerId)
                    {
                        if (alignToFloor)               //! can move only vertically on strict floor levels
                        {
                            // The finger's pixel delta is added to the start position: a 100-pixel
                            // drag to the right raises dp.x by 100 and moves the camera left, so
                            // the level follows the finger.
                            dp = startHousePos * cameraScale + touchInfo.touchPosition - startPos;
                            // Vertical drag in world units; e.g. 60 pixels down at a scale of 108
                            // gives about -0.56, past the 0.5 threshold.
                            deltY = (touchInfo.touchPosition.y - startPos.y) / cameraScale;

                            if (!movingVert && ableMoveVert)
                            {
                                // A downward drag gets a positive offset and an upward drag a
                                // negative one, cancelling the threshold distance already
                                // travelled so the camera does not jump when vertical mode begins.
                                if (deltY < -toStartVertical)
                                {
                                    movingVert = true;
                                    moveVerticalAdd = toStartVertical;
                                }
                                else if (deltY > toStartVertical)
                                {
                                    movingVert = true;
                                    moveVerticalAdd = -toStartVertical;
                                }
                            }

                            // Until vertical mode starts, Y stays on the current floor; once it
                            // starts, X is locked to the camera's current X.
                            if (!movingVert)
                            {
                                dp.y = currentFloorY * cameraScale;
                            }
                            else
                            {
                                dp.y += moveVerticalAdd * cameraScale;
                                dp.x = -cameraInstance.transform.position.x * cameraScale;
                            }
                        }
                        else
                        {
                            // Without floor alignment, vertical mode starts regardless of
                            // ableMoveVert, and X is always held at the camera's current X.
                            dp = startHousePos * cameraScale + touchInfo.touchPosition - startPos;


                            deltY = (touchInfo.touchPosition.y - startPos.y) / cameraScale;

                            if (!movingVert)
                            {
                                if (deltY < -toStartVertical)
                                {
                                    movingVert = true;
                                    moveVerticalAdd = toStartVertical;
                                }
                                else if (deltY > toStartVertical)
                                {
                                    movingVert = true;
                                    moveVerticalAdd = -toStartVertical;
                                }
                            }

                            if (!movingVert)
                            {
                                // Before vertical mode, Y stays where the drag began.
                                dp.y = startHousePos.y * cameraScale;
                            }
                            else
                            {
                                dp.y += moveVerticalAdd * cameraScale;
                            }

                            dp.x = -cameraInstance.transform.position.x * cameraScale;
                        }
                        destPos = dp;

                    }
                    else
                    {
                        if (dragObjects == null)
                        {
                            print("Error" + dragObjects);
                        }
                        // The moves of any other finger go to the collider that finger drags, if
                        // there is one.
                        coll = (Collider2D)dragObjects[touchInfo.fingerId];
                        if (coll != null)
                        {
                            coll.gameObject.SendMessage("OnTouch", touchInfo, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }//! only horizontal movements are allowed
                else if (moving && touchInfo.fingerId == startMoveFingerId)
                {
                    // Horizontal-only mode: X follows the finger and Y is pinned to the current
                    // floor.
                    dp = startHousePos * cameraScale + touchInfo.touchPosition - startPos;
                    dp.y = currentFloorY * cameraScale;

                    // In horizontal-only mode the camera X is clamped to MinXHouse..MaxXHouse,
                    // converted to pixels; dp.x holds it negated.
                    if (-dp.x < MinXHouse * cameraScale)
                    {
                        dp.x = -MinXHouse * cameraScale;
                    }
                    if (-dp.x > MaxXHouse * cameraScale)
                    {
                        dp.x = -MaxXHouse * cameraScale;
                    }
                    destPos = dp;
                }
                else
                {
                    if (dragObjects == null)
                    {
                        print("Error" + dragObjects);
                    }
                    coll = (Collider2D)dragObjects[touchInfo.fingerId];
                    if (coll != null)
                    {
                        coll.gameObject.SendMessage("OnTouch", touchInfo, SendMessageOptions.DontRequireReceiver);
                    }
                }
                break;
            case TouchPhase.Ended:                      //! finger touch is released

                if (moving && startMoveFingerId == touchInfo.fingerId)
                {
                    if (movingVert)
                    {
                        if (alignToFloor)
                        {
                            // A vertical drag past toEndVertical moves one step: dragging up
                            // raises currentFloorY and lowers the floor index, e.g. 6.8 becomes
                            // 13.6, floor 2 to floor 1; shorter drags snap back to the current
                            // floor.
                            if (deltY > toEndVertical)
                            {
                                currentFloorY = currentFloorY + step;

                                if (currentFloorY > maximumV)
                                {
                                    currentFloorY = maximumV;
                                }

                                destPos.y = currentFloorY * cameraScale;
                            }
                            else if (deltY < -toEndVertical)
                            {
                                currentFloorY = currentFloorY - step;

                                if (currentFloorY < minimumV)
                                {
                                    currentFloorY = minimumV;
                                }

                                destPos.y = currentFloorY * cameraScale;
                            }
                            else
                            {
                                destPos.y = currentFloorY * cameraScale;
                            }


                            // Inverse of the floor-to-Y mapping, rounded; the elevator and buttons
                            // are then updated to match.
                            currentFloor = Mathf.RoundToInt(3 - currentFloorY / step);
                            elevator.chageFloor(currentFloor);
                            downButton.SetActive(currentFloor > 0);
                            upButton.SetActive(currentFloor < 3);
                        }
                    }
                    else if (alignToFloor)
                    {
                        destPos.y = currentFloorY * cameraScale;                        
                    }

                    // Clamps the negated pixel X so that the camera X ends within
                    // minimumH..maximumH.
                    if (alignToFloor)
                    {
                        if (-destPos.x > maximumH * cameraScale)
                        {
                            destPos.x = -maximumH * cameraScale;
                        }

                        if (-destPos.x < minimumH * cameraScale)
                        {
                            destPos.x = -minimumH * cameraScale;
                        }
                    }
                    movingVert = false;
                    moving = false;
                    moveVerticalAdd = 0;
                }
                else
                {

                    // A finger that was not the camera-drag finger releases its dragged collider,
                    // which receives the Ended touch after its entry is removed.
                    coll = (Collider2D)dragObjects[touchInfo.fingerId];

                    if (coll != null)
                    {

                        dragObjects.Remove(touchInfo.fingerId);
                        coll.gameObject.SendMessage("OnTouch", touchInfo, SendMessageOptions.DontRequireReceiver);
                        draging = false;
                    }
                }


                // Unlike the Began raycast, this one uses no layer mask.
                hit = Physics2D.Raycast(touchInfo.position, new Vector2(0, 0));

                // Any release stops dragMove scrolling.
                dragMove.x = 0;

                if (hit.collider)
                {
                    if (hit.collider.gameObject.CompareTag("Over"))
                    {
                        // Counts as a tap on an Over area only if the camera moved less than 0.3
                        // units vertically since startHousePos was last recorded.
                        if (Mathf.Abs((-startHousePos-cameraInstance.transform.position).y) < 0.3f)
                        {
                            // Rounds the touch Y to the nearest floor line: e.g. Y -9 gives
                            // floor(-5.6 / 6.8) = -1, so -6.8, and currentFloorY then becomes 6.8.
                            float nextFloor = Mathf.Floor((touchInfo.position.y + step / 2.0f) / step) * step;

                            FindObjectOfType<ZoomManager>().Zoom(true, nextFloor);


                            // MOve camera direction
                            currentFloorY=-nextFloor;
                        }
                    }
                    else
                    {
                        IClickable click = hit.collider.gameObject.GetComponent<IClickable>();

                        Collider2D coll2 = (Collider2D)clickObjects[touchInfo.fingerId];

                        // Release goes to the pressed object only if the finger ends on it, and a
                        // collider stored at press time had an IClickable, so click is set here;
                        // otherwise the pressed object gets ReleaseOutside.
                        if (coll2 == hit.collider)
                        {
                            click.Release(touchInfo);
                        }
                        else if (coll2)
                        {
                            IClickable click2 = coll2.gameObject.GetComponent<IClickable>();

                            if (click2 != null)
                            {
                                click2.ReleaseOutside(touchInfo);
                            }
                        }
                    }
                }
                else
                {
                    // Ending over nothing counts as a release outside for the pressed object.
                    Collider2D coll2 = (Collider2D)clickObjects[touchInfo.fingerId];

                    if (coll2 != null)
                    {
                        IClickable click2 = coll2.gameObject.GetComponent<IClickable>();
                        click2.ReleaseOutside(touchInfo);
                    }
                }

                // Hashtable.Remove does nothing when the finger has no entry.
                clickObjects.Remove(touchInfo.fingerId);

                break;
        }


    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        foreach (Rect rect in floorDimensions)
        {
            // The rects are offset by this object's position for drawing.
            Gizmos.DrawWireCube(rect.center + new Vector2(transform.position.x, transform.position.y), rect.size);
        }
    }

    public Rect GetArea(Vector3 pos)
    {

        // Returns the first rect containing the X and Y of pos, or a zero-sized Rect; unlike the
        // gizmos, no transform offset is applied.
        foreach (Rect rect in floorDimensions)
        {
            if (rect.Contains(pos))
            {
                return rect;
            }
        }
        return new Rect();
    }

    internal float getFloorUnderPoint(Vector3 pos)
    {
        // Rounds Y to the nearest floor line and shifts by 3: Y 0 gives 3, and Y -6.8 gives
        // floor(-0.5) + 3 = 2.
        return 3 + (int)Mathf.Floor((pos.y + step / 2.0f) / step);
    }

    internal float getFloorUnderView()
    {
        // E.g. camera Y -13 gives floor(-9.6 / 6.8) = -2; as a side effect currentFloorY is set to
        // 13.6, and -13.6 is returned.
        int nextFloor = (int)Mathf.Floor((cameraInstance.transform.position.y + step / 2.0f) / step); //! 0 - upper to n-...

        currentFloorY = -nextFloor * step;
        return nextFloor * step;

    }

    public void GoUp()
    {
        // Unlike the button handlers, GoUp and GoDown pass the index on without checking the 0..3
        // range.
        GoToFloor(currentFloor + 1);
    }

    public void GoDown()
    {
        GoToFloor(currentFloor - 1);
    }

    //! tween camera to the current destination while switching to the specified floor
    public void GoToFloorTween(int gotToFloorId)
    {
        // Moves the camera toward the current destPos; the floor index and Y are only stored here
        // and do not change where the tween goes. ChangingFloor 2 lets LateUpdate accept touches
        // again once the camera is there.
        ChangingFloor = 2;
        currentFloor = gotToFloorId;
        currentFloorY = (3 - gotToFloorId) * step;

        // Targets the current destPos with the same negation LateUpdate uses, but without
        // addVertical.
        Vector3 fp = -destPos / cameraScale;
        fp.z = -10;

        iTween.MoveTo(cameraInstance.gameObject, fp, 1.0f);
    }

    //! animate camera pos to the specified floor
    public void GoToFloor(int gotToFloorId)
    {        
        // Resets room tracking for the new floor.
        trackFloor(gotToFloorId);

        // ChangingFloor 1 and enableMovement false block touches; the cabin closes, and after 0.5
        // s MoveOnDelay sets the new target Y, then LateUpdate glides there and clears
        // ChangingFloor.
        ChangingFloor = 1;
        moving = false;
        int old = currentFloor;
        currentFloor = gotToFloorId;
        currentFloorY = (3 - gotToFloorId) * step;
        enableMovement = false;
        elevator.CloseCurrentCabin();
        StartCoroutine(MoveOnDelay(currentFloorY * cameraScale, 0.5f, gotToFloorId));

        // The button is hidden at an end floor; when leaving an end floor it reappears after 1 s,
        // e.g. going from 0 to 1 re-enables down.
        if (currentFloor == 0)
        {
            downButton.SetActive(false);
        }
        else if (old == 0)
        {
            Invoke("EnableDownButton", 1.0f);
        }

        if (currentFloor == 3)
        {
            upButton.SetActive(false);
        }
        else if (old == 3)
        {
            Invoke("EnableUpButton", 1.0f);
        }

        CharsTable.GetComponent<CharacterSelect>().Close();
    }

    private void EnableDownButton()
    {
        downButton.SetActive(true);
    }

    private void EnableUpButton()
    {
        upButton.SetActive(true);
    }

    private IEnumerator MoveOnDelay(float ypos, float delay, int floorid)
    {
        yield return new WaitForSeconds(delay);
        // Only the target Y changes, so the camera keeps its X; ChangingFloor 2 lets LateUpdate
        // end the change when the camera arrives.
        ChangingFloor = 2;
        destPos.y = ypos;
        elevator.chageFloor(floorid);
        enableMovement = true;
    }

    //! animate camera to sepcified cooridinates and move to next floor
    public void GotoPoint(Vector3 destination)
    {
        StartCoroutine(GotoPointDelay(destination, 0.5f));
    }

    private IEnumerator GotoPointDelay(Vector3 destination, float delay)
    {
        yield return new WaitForSeconds(delay);

        // E.g. destination Y -14 gives floor(-10.6 / 6.8) = -2, so nextFloor is 2 and
        // currentFloorY 13.6; currentFloor and the elevator are left unchanged.
        int nextFloor = -(int)Mathf.Floor((destination.y + step / 2.0f) / step);
        currentFloorY = nextFloor * step;

        destPos.x = -destination.x * cameraScale;
        destPos.y = currentFloorY * cameraScale;

        // The same minimumH..maximumH clamp applied at the end of a drag.
        if (-destPos.x > maximumH * cameraScale)
        {
            destPos.x = -maximumH * cameraScale;
        }

        if (-destPos.x < minimumH * cameraScale)
        {
            destPos.x = -minimumH * cameraScale;
        }
    }
}
