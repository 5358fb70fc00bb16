/*
 * Moves a physics-driven 2D car along axis-aligned straights, swings it around drift points while
 * the pointer is held, and paces it so it reaches coins when the music reaches each coin's time.
 * Update reads the pointer. Holding near the current drift point joins the car to it with a spring
 * joint and drives a tangential velocity, and releasing frees it, picks an exit axis and runs
 * DriftVelocity. That coroutine bends the velocity over 20 steps, then leaves a looping DOTween
 * sequence that keeps the car centred on the nearest straight. Every drift path shares the static
 * speed, carDirection, pointDrift, the wayPass cursor and two tween loops. The first release
 * starts the run, CarCrashed freezes everything, and RevivePlayer, raised by GameManager, rewinds
 * the car and waits for another release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour
{
    private float speedRotate = 10f;

    [SerializeField]
    private float speedThroughSection = 3f;

    public const float speedDefault = 7f;
    /// <summary>
    /// Static, so every instance shares it. Start puts it back to speedDefault, and SetSpeed scales
    /// it cumulatively.
    /// </summary>
    public static float speed = speedDefault;
    /// <summary>
    /// The axis the car runs along. Releasing a drift sets it from the drift point or the
    /// roundabout exit, and revive sets it from driftFoundDir, and every velocity reset and clamp
    /// uses it.
    /// </summary>
    public Vector2 carDirection = Vector2.up; 
    public Transform waysContain;

    [SerializeField]
    private DriftPoint pointDrift;
    /// <summary>
    /// True from the first held drag frame until the release is handled, and while it is set
    /// RaycastDriftPoint does not swap the target point.
    /// </summary>
    private bool isDrifting;

    private Rigidbody2D carRigid;
    private SpringJoint2D springJoint;
    /// <summary>
    /// False until OnTouchDrift accepts the approach, so a held press calls OnTouchDrift each frame
    /// until it joins the spring and OnDragDrift after that.
    /// </summary>
    private bool canDrift;
    private LineRenderer _lineRender;
    [SerializeField]
    private CarView _carView;
    [SerializeField]
    private CarSound _carSound;


    private bool afterDrift;
    private bool isStarted;
    private bool endGame;
    private bool isReviving;

    private System.Collections.IEnumerator afterDriftCorotine;

    /// <summary>
    /// The last point whose release actions ran, so touching or releasing it again does not repeat
    /// firstTouchAction, endTouchAction or the roundabout exit logic until revive clears it.
    /// </summary>
    private DriftPoint driftPointPass;
    /// <summary>
    /// The point last taken by RaycastDriftPoint, so the same point is not taken again each frame.
    /// </summary>
    private DriftPoint driftFound;
    /// <summary>
    /// Where the car was and the point's directionCome when that point was found, which
    /// RevivePlayer uses to rewind the car.
    /// </summary>
    Vector2 driftFoundPos;
    Vector2 driftFoundDir;

    [SerializeField]
    private float t_firstDrift = .02f;
    [SerializeField]
    private float t_secondDrift = .05f;
    [SerializeField]
    private float d_driftOffset = .2f;
    Vector3 vPrevPos = Vector3.zero;
    [SerializeField]
    float timeInertia = 0.5f;

    private bool startTouch;
    private float reviveTimeLine;

    Sequence centerSequence;

    private float totalDistance;

    Vector2 staticVec = new Vector2(0.860000f,3.630000f);
    /// <summary>
    /// The radius at which drift speed is 1.1 times speed, and drift speed grows in proportion to
    /// the radius.
    /// </summary>
    const float halfCurve = 2.75f;
    bool isThroughSpeed;

    float speedUpNextSection = 0.1f;

    private float roundAboutDriftDist;
    private Vector2 roundAboutFirstPos;
    private float roundAboutRadius;

    private Vector2 carPosi;
    private float curveDistanceAdd;

    Sequence searchCoinGetCoin;
    /// <summary>
    /// A forward-only cursor into waysContain's children where SearchingStraight starts its window,
    /// and RevivePlayer moves it back.
    /// </summary>
    int wayPass;
    Vector3 gizmosDraw;
    

    void Awake()
    {
        carRigid = GetComponent<Rigidbody2D>();
        springJoint = GetComponent<SpringJoint2D>();
        _lineRender = GetComponent<LineRenderer>();
    }
    void Start()
    {
        // Subscribing here makes a GameManager revive call RevivePlayer.
        if (GameManager.instance)
        {
            GameManager.instance.revivedAction += RevivePlayer;
        }
        if(waysContain == null){
            if(GameObject.FindGameObjectWithTag("level")){
                waysContain = GameObject.FindGameObjectWithTag("level").transform;
            }
        }
        speed = speedDefault;
    }

    void OnDestroy()
    {
        // The pacing loops end with the car.
        searchCoinGetCoin.Kill();
        centerSequence.Kill();
    }

    void Update()
    {
        if (!endGame)
        {
            // A press over any UI element never sets startTouch, so it neither drifts nor starts
            // the run.
            if (Input.GetMouseButtonDown(0) && !IsPointerOverUIObject())
            {
                startTouch = true;
            }
            if (Input.GetMouseButton(0) && startTouch && pointDrift && isStarted)
            {
                // The reach within which the held pointer acts on the drift point is 4 units, or
                // 2.4 for a roundabout, and the car just coasts while it is farther.
                float distanceToMove = 4;
                if(pointDrift.type == DriftType.roundAbout){
                    distanceToMove = 2.4f;
                }
                float dis = Vector2.Distance(transform.position, pointDrift.transform.position);
                if (dis <= distanceToMove)
                {
                    afterDrift = false;
                    _lineRender.enabled = true;
                    // The sling line runs from the car at z = -1 to the point at z = 0.
                    Vector3[] point = { new Vector3(transform.position.x, transform.position.y, -1), new Vector3(pointDrift.transform.position.x, pointDrift.transform.position.y, 0) };
                    _lineRender.SetPositions(point);
                    if (!canDrift)
                    {
                        OnTouchDrift();
                    }
                    else
                    {
                        OnDragDrift();
                    }
                }

            }
            // When a TutorialManager exists, the tutorial drives releases itself, so only the line
            // is hidden here.
            if (Input.GetMouseButtonUp(0) && startTouch)
            {
                if (!isReviving)
                {
                    if (_lineRender.enabled)
                    {
                        _lineRender.enabled = false;
                    }
                    if(!TutorialManager.instance){
                        OnEndDragDrift();
                    }
                }
                // The first release after a spawn or revive starts the run. A revive resumes the
                // music at reviveTimeLine and skips the new-song and start-running calls.
                if (!isStarted)
                {
                    if (isReviving)
                    {
                        isReviving = false;
                        SoundManager.instance.PlayMusicAt(reviveTimeLine);
                    }
                    else
                    {
                        if (SoundManager.instance)
                        {
                            SoundManager.instance.PlayNextSong();
                        }
                        if (GameManager.instance)
                        {
                            GameManager.instance.OnCarStartRunning();
                        }
                    }
                    carRigid.velocity = carDirection * speed;
                    carRigid.isKinematic = false;
                    isStarted = true;
                    // Resetting vPrevPos here keeps a revive teleport out of totalDistance.
                    vPrevPos = transform.position;
                    if(UIManager.instance){
                        UIManager.instance.WhenStart();
                    }
                    if (GameManager.instance)
                    {
                        GameManager.instance.OnTouchStart();
                    }
                }
                startTouch = false;
            }
            if (!isDrifting) {
                RaycastDriftPoint();
            }
            if (!afterDrift && isStarted )
            {
                Vector2 v = carRigid.velocity;
                // Atan2 measures from +x, and 90 is taken off because the car faces +y at zero
                // rotation. Velocity (1,0) gives -90, which turns the nose from up to right.
                var targetRotation = Mathf.Atan2(v.y, v.x) * 180 / Mathf.PI - 90;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.AngleAxis(targetRotation, Vector3.forward), Time.deltaTime * speedRotate);
            }
            if (isStarted )
            {               
                totalDistance += (transform.position - vPrevPos).magnitude;
                vPrevPos = transform.position;
            }
        }

    }
    /// <summary>
    /// A zero-direction circle cast of radius 4 works as an overlap test around the car. The first
    /// DriftPoint hit that differs from driftFound becomes pointDrift, and that moment is kept for
    /// revive.
    /// </summary>
    void RaycastDriftPoint()
    {
        var hits = Physics2D.CircleCastAll(transform.position,4f,Vector2.zero);
        foreach (RaycastHit2D hitDrift in hits) {
            DriftPoint _drift = hitDrift.transform.GetComponent<DriftPoint>();
            if (_drift && _drift != driftFound)
            {
                SetDriftPoint(_drift);
                driftFound = _drift;
                driftFoundPos = transform.position;
                driftFoundDir = _drift.directionCome;               
                break;
            }
        }
    }

    /// <summary>
    /// Joins the car to pointDrift only if the car lies within 90° of the point's directionCome,
    /// seen from the point, or the point is a roundabout. Otherwise canDrift stays false and the
    /// next held frame tries again.
    /// </summary>
    void OnTouchDrift() {
        if (TutorialManager.instance){
            if(TutorialManager.instance.inputType != InputType.touch){
                return;
            }
        }
        if (Vector2.Angle(transform.position - pointDrift.transform.position, pointDrift.directionCome)<90 || pointDrift.type == DriftType.roundAbout)
        {
            _carSound.PlayDriftSound();
            // The pacing loops are stopped so they do not overwrite the velocity the drift sets
            // each frame.
            searchCoinGetCoin.Kill();
            centerSequence.Kill();
            float distance = Vector2.Distance(transform.position, pointDrift.transform.position);
            canDrift = true;
            springJoint.connectedBody = pointDrift.GetComponent<Rigidbody2D>();
            springJoint.autoConfigureDistance = false;
            // Holding the joint at the current distance keeps the car on a circle of that radius
            // around the point.
            springJoint.distance = distance;
            springJoint.enabled = true;
            if(driftPointPass != pointDrift){
                if(pointDrift.firstTouchAction != null)
                    pointDrift.firstTouchAction();
            }
            roundAboutDriftDist = 0;
            roundAboutFirstPos = transform.position;
            roundAboutRadius = Vector2.Distance(transform.position, pointDrift.transform.position);
        }
    }
    /// <summary>
    /// Runs each held frame after the spring is joined. It sets the velocity along the circle's
    /// tangent, scaled by radius / halfCurve * 1.1 so angular speed stays about the same whatever
    /// the radius.
    /// </summary>
    void OnDragDrift() {
        isDrifting = true;
        curveDistanceAdd += Vector2.Distance(transform.position , carPosi);
        carPosi = transform.position;
        Vector2 dirTemp = pointDrift.transform.position - transform.position;
        // Turning the car-to-centre vector 90° counter-clockwise gives a clockwise tangent. With
        // the centre at +x, the car moves +y, which circles the centre clockwise.
        Vector2 dirRotated = new Vector2(-dirTemp.y, dirTemp.x).normalized;       
        float radiusRatio = dirTemp.magnitude/halfCurve;
        // With radius 2.75 the ratio is 1 and drift speed is 1.1 × 7 = 7.7. With radius 4 it is
        // 1.6 × 7 = 11.2.
        float speedDrift = 1.1f*radiusRatio;
        if (pointDrift.clockwise)
        {
            carRigid.velocity = dirRotated * speed * speedDrift;
        }
        else
        {
            carRigid.velocity = (-dirRotated)*speed* speedDrift;
        } 
        if(pointDrift.type == DriftType.roundAbout){
            roundAboutDriftDist += Vector2.Distance(roundAboutFirstPos,transform.position);
            roundAboutFirstPos = transform.position;
        }  
        _carView.WheelRimWhenDrift();      
    }
    /// <summary>
    /// Frees the car from the spring and chooses the direction to leave in. It does nothing unless
    /// a drift is in progress, the game has not ended, and any tutorial expects an end drag.
    /// </summary>
    void OnEndDragDrift() {
        if (TutorialManager.instance){
            if(TutorialManager.instance.inputType != InputType.endDrag){
                return;
            }
        }
        if (isDrifting && !endGame)
        {
            
            _carView.HideSling();
            springJoint.autoConfigureDistance = true;
            springJoint.enabled = false;
            carRigid.angularVelocity = 0;
            carDirection = pointDrift.direction;
            _carView.DeleteWheelRims();
            _carSound.StopDriftSound();
            // The velocity is read before anything below changes it, and it becomes the starting
            // vector for AfterDrift.
            Vector2 velocityNormal = carRigid.velocity.normalized;
            Vector2 continueDirect = pointDrift.direction;
            if (driftPointPass != pointDrift){
                var hasRoundAbout = pointDrift.type == DriftType.roundAbout;
                if(hasRoundAbout){
                        Debug.Log("round about bug");
                    // SignedAngle is positive counter-clockwise from the velocity. Each test picks
                    // an axis lying 0–90° clockwise of the velocity, and later tests override
                    // earlier ones in the order down, right, up, with left when none match.
                    // Velocity at 45° gives -45 to right, so the exit is right.
                    float angle1 = Vector2.SignedAngle(velocityNormal,Vector2.right);
                    float angle2 = Vector2.SignedAngle(velocityNormal,Vector2.up);
                    float angle3 = Vector2.SignedAngle(velocityNormal,Vector2.down);
                    continueDirect = Vector2.left;
                    carDirection = Vector2.left;
                    if(angle3 < 0 && angle3 > -90 ){
                        continueDirect = Vector2.down;
                        carDirection = Vector2.down;
                    }
                    if(angle1 < 0 && angle1 > -90){
                        continueDirect = Vector2.right;
                        carDirection = Vector2.right;
                    }
                    if(-90< angle2 && angle2 < 0){
                        continueDirect = Vector2.up;
                        carDirection = Vector2.up;
                    }
                    RoundAbout _roundAbout = pointDrift.GetComponentInParent<RoundAbout>();
                    // Enables the collider of the way opposite the side the car came from. Coming
                    // from the left enables rightWay.
                    if(pointDrift.directionCome == Vector2.left){
                        _roundAbout.rightWay.GetComponent<BoxCollider2D>().enabled = true;
                    }else if(pointDrift.directionCome == Vector2.right){
                        _roundAbout.leftWay.GetComponent<BoxCollider2D>().enabled = true;
                    }else if(pointDrift.directionCome == Vector2.up){
                        _roundAbout.downWay.GetComponent<BoxCollider2D>().enabled = true;
                    }else if(pointDrift.directionCome == Vector2.down){
                        _roundAbout.upWay.GetComponent<BoxCollider2D>().enabled = true;
                    }
                }
                if(pointDrift.endTouchAction != null)
                    pointDrift.endTouchAction();
                driftPointPass = pointDrift;
            }
            // This runs even for an already passed point, using that point's direction.
            AfterDrift(continueDirect, velocityNormal, pointDrift.clockwise);                  
            isDrifting = false;
            canDrift = false;
        }
    }
    IEnumerator delayDrift() {
        yield return null;
        canDrift = true;
    }


    /// <summary>
    /// Starts DriftVelocity only if the exit axis is less than 75° from the release velocity. The
    /// angle is sign-flipped for counter-clockwise drifts so both turn senses share one test. At
    /// 75° or more the velocity is left as it is.
    /// </summary>
    void AfterDrift(Vector2 direct, Vector2 vecContinue, bool clockwise) {

        int drift = clockwise ? 1 : -1;
        float defaultRight = 75;
        float defaultLeft = -75;
        float angle_1 = AngleBetweenVector2(vecContinue, direct);
        angle_1 *= drift;
        if (angle_1 < 0)
        {
            // angle turn left
            if (angle_1 > defaultLeft)
            {
                StopAfterDrift();
                afterDriftCorotine = DriftVelocity(direct, vecContinue);
                StartCoroutine(afterDriftCorotine);
            }
        }
        else
        {
            // angle turn Right
            if (angle_1 < defaultRight)
            {
                StopAfterDrift();
                afterDriftCorotine = DriftVelocity(direct, vecContinue);

                StartCoroutine(afterDriftCorotine);
            }
        }
    }

    void StopAfterDrift()
    {
        if(afterDriftCorotine != null){
            StopCoroutine(afterDriftCorotine);
        }
    }

    /// <summary>
    /// Returns the unsigned angle, made negative when vec2 lies clockwise of vec1. The sign comes
    /// from the dot product with vec1 turned 90° counter-clockwise, so vec1 right gives +90 for up
    /// and -90 for down.
    /// </summary>
    float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
    {
        float val = (Vector2.Dot(new Vector2(-vec1.y, vec1.x), vec2) < 0) ? -1 : 1;
        return Vector2.Angle(vec1, vec2) * val;
    }
    /// <summary>
    /// Over 20 steps of at least 0.015 s, moves the cross-axis velocity from v to -0.25 v. Each
    /// step adds one twentieth of the gap times speed. With vecContinue (0.6, 0.8) on a horizontal
    /// exit, each step adds (0, -0.35) at speed 7.
    /// </summary>
    IEnumerator DriftVelocity(Vector2 direct, Vector2 vecContinue)
    {
        int count = 20;
        Vector2 vecOffset;
        if (direct == Vector2.right || direct == Vector2.left){
            vecOffset = (new Vector2(vecContinue.x, -vecContinue.y*0.25f)-vecContinue)/count;
        }else{
            vecOffset = (new Vector2(-vecContinue.x*0.25f, vecContinue.y)-vecContinue)/count;
        }
        for (int i = 0; i < count; i++)
        {
            
            yield return new WaitForSeconds(0.015f);
            // Searched before the step is added, so the coin pacing below may replace the added
            // component.
            var wayT = SearchingStraight();
            
            carRigid.velocity += vecOffset*speed;
            var coin = SearchingCoin(wayT);
            if(coin != null && wayT != null){
                var currentTime = SoundManager.instance.GetMusic().time;
                var diff = Vector2.Distance(coin.position, transform.position);
                var timeRequire = coin.GetComponent<Coin>().timeLine - currentTime;
                // The along-axis speed that reaches the coin when the music reaches its time. A
                // coin 3.5 units away with 0.5 s left gives 7 units/s, used only if the straight
                // lies ahead on that axis.
                var motorDrift = diff/timeRequire;
                if(timeRequire > 0){
                    
                        if(direct == Vector2.right && wayT.position.x - transform.position.x > 0 ){
                            carRigid.velocity = new Vector2(motorDrift, carRigid.velocity.y);
                        }else if(direct == Vector2.left && transform.position.x - wayT.position.x > 0){
                            carRigid.velocity = new Vector2(-motorDrift, carRigid.velocity.y);
                        }else if(direct == Vector2.up&& wayT.position.y -transform.position.y > 0){
                            carRigid.velocity = new Vector2(carRigid.velocity.x, motorDrift);
                        }else if(direct == Vector2.down && transform.position.y -wayT.position.y > 0){
                            carRigid.velocity = new Vector2(carRigid.velocity.x, -motorDrift);
                        }
                    
                    
                }else{
                    carRigid.velocity = carDirection * speed;
                }
                // Speed is kept within 0.5–1.5 × speed, 3.5–10.5 at speed 7. Any value outside is
                // replaced by carDirection at the limit, which also snaps the direction onto the
                // axis.
                if(carRigid.velocity.magnitude > speed* 1.5f){
                    carRigid.velocity = carDirection * speed*1.5f;
                }
                if(carRigid.velocity.magnitude < speed * 0.5f){
                    carRigid.velocity = carDirection * speed* 0.5f;
                }
            }
        }

        carRigid.velocity = carDirection * speed;

        float timeOnStraight  = 0;
        Transform prevCoin = null;

        // This loops every 0.01 s until it is killed here, by a new drift touch, by ResetVelocity,
        // by a crash or with the car.
        centerSequence = DOTween.Sequence().AppendInterval(0.01f).AppendCallback(()=>{
            var wayT = SearchingStraight();
            if(wayT!=null){
                timeOnStraight +=0.01f;
                Vector2 motorT = Vector2.zero;
                if(direct == Vector2.right || direct == Vector2.left){
                    // The cross-axis speed is the offset from the straight's centre divided by
                    // 0.2, so the gap closes in proportion: 0.1 units off gives 0.5 units/s toward
                    // it.
                    motorT.y = (wayT.position.y - transform.position.y) / 0.2f;
                    carRigid.velocity = new Vector2(carRigid.velocity.x, motorT.y);
                }else{
                    motorT.x = (wayT.position.x - transform.position.x) / 0.2f;
                    carRigid.velocity = new Vector2(motorT.x, carRigid.velocity.y);
                }
                var coin = SearchingCoin(wayT);
                if(coin){
                    // timeOnStraight only grows while a straight is found, so coin pacing runs
                    // only on the first such tick. Later ticks keep whatever along-axis speed they
                    // already have.
                    if(timeOnStraight < 0.02f){
                        prevCoin = coin;
                        var currentTime = SoundManager.instance.GetMusic().time;
                        var diff = Vector2.Distance(coin.position, transform.position);
                        var timeRequire = coin.GetComponent<Coin>().timeLine - currentTime;
                        var motorDrift = diff/timeRequire;
                        if(timeRequire > 0){                        
                            if(direct == Vector2.right && wayT.position.x - transform.position.x > 0 ){
                                carRigid.velocity = new Vector2(motorDrift, carRigid.velocity.y);
                            }else if(direct == Vector2.left && transform.position.x - wayT.position.x > 0){
                                carRigid.velocity = new Vector2(-motorDrift, carRigid.velocity.y);
                            }else if(direct == Vector2.up&& wayT.position.y -transform.position.y > 0){
                                carRigid.velocity = new Vector2(carRigid.velocity.x, motorDrift);
                            }else if(direct == Vector2.down && transform.position.y -wayT.position.y > 0){
                                carRigid.velocity = new Vector2(carRigid.velocity.x, -motorDrift);
                            }                            
                        }                       
                    }                          
                }else{
                    // With no coin on the straight, the along-axis speed goes back to the base
                    // speed while the centring goes on.
                    if(direct == Vector2.right || direct == Vector2.left){
                        carRigid.velocity = new Vector2(carDirection.x * speed, carRigid.velocity.y);
                    }else{
                        carRigid.velocity = new Vector2(carRigid.velocity.x, carDirection.y * speed);
                    }
                }
            }else{
                // Once no straight is found ahead, the car goes back to the base velocity and the
                // loop ends itself.
                carRigid.velocity = carDirection*speed;
                centerSequence.Kill();
            }
            
            if(carRigid.velocity.magnitude > speed* 1.5f){
                carRigid.velocity = carDirection * speed*1.5f;
            }
            if(carRigid.velocity.magnitude < speed * 0.5f){
                carRigid.velocity = carDirection* speed* 0.5f;
            }
        }).SetLoops(-1);
     }

    /// <summary>
    /// Restarts a loop that every 0.01 s paces the car along carDirection to the nearest coin on
    /// the nearest straight. Unlike the post-drift loop it does no centring, never ends itself, and
    /// clamps only when a coin is found.
    /// </summary>
    void SearchCoinForMoving(){
  
        searchCoinGetCoin.Kill();
        searchCoinGetCoin = DOTween.Sequence().AppendInterval(0.01f).AppendCallback(()=>{
            var wayT = SearchingStraight();
            var coin = SearchingCoin(wayT);
            if(coin != null && wayT != null){
                var currentTime = SoundManager.instance.GetMusic().time;
                var diff = Vector2.Distance(coin.position, transform.position);
                var timeRequire = coin.GetComponent<Coin>().timeLine - currentTime;
                var motorDrift = diff/timeRequire;
                if(timeRequire > 0){
                    if(carDirection == Vector2.right && wayT.position.x - transform.position.x > 0 ){
                        carRigid.velocity = new Vector2(motorDrift, carRigid.velocity.y);
                    }else if(carDirection == Vector2.left && transform.position.x - wayT.position.x > 0){
                        carRigid.velocity = new Vector2(-motorDrift, carRigid.velocity.y);
                    }else if(carDirection == Vector2.up&& wayT.position.y -transform.position.y > 0){
                        carRigid.velocity = new Vector2(carRigid.velocity.x, motorDrift);
                    }else if(carDirection == Vector2.down && transform.position.y -wayT.position.y > 0){
                        carRigid.velocity = new Vector2(carRigid.velocity.x, -motorDrift);
                    }
                }
                if(carRigid.velocity.magnitude > speed* 1.5f){
                    carRigid.velocity = carDirection * speed*1.5f;
                }
                if(carRigid.velocity.magnitude < speed * 0.5f){
                    carRigid.velocity = carDirection * speed* 0.5f;
                }               
            }         
        }).SetLoops(-1);
    }

    public void OnEatCoin(int onTime){
        // Pacing starts only for onTime == -1, and never during a through-section boost.
        if(!isThroughSpeed && onTime == -1){
            SearchCoinForMoving();
        }        
    }

    /// <summary>
    /// Stops only the centring loop, so a running coin pacing loop goes on.
    /// </summary>
    public void ResetVelocity() {
        centerSequence.Kill();
        carRigid.velocity = carDirection * speed;
    }

    /// <summary>
    /// Returns the nearest WALL-tagged child with z greater than the car's among the ten starting
    /// at wayPass, or null when none qualifies. With wayPass 5 and 8 children it checks indices
    /// 5–7. Each closer hit moves wayPass, so later searches start at the chosen straight.
    /// </summary>
    Transform SearchingStraight() {
        Transform _ways = null;
        float distan = 1000;
        for ( var j =wayPass; j < wayPass+10;++j)
        {
            if(j > waysContain.childCount -1){
                break;
            }
            Transform road = waysContain.GetChild(j);
            if (road.tag.Equals(StringClass.WALL))
            {
                if((road.position - transform.position).magnitude < distan && road.position.z > transform.position.z){
                        distan = (road.position - transform.position).magnitude;
                        _ways = road;
                        wayPass = j;
                }
                                
            }
        }
        return _ways;
    }

    /// <summary>
    /// Uses the given straight, or if null the nearest grandchild of waysContain that has children.
    /// Distances include z, and anything 1000 units or more away is never chosen.
    /// </summary>
    Transform SearchingCoin(Transform parentStraight) {
        float distan = 1000;
        Transform _ways = null;
        if(parentStraight != null){
            _ways = parentStraight;
        }else{
            int totalChild = waysContain.childCount;
            for (int i = 0; i < totalChild;++i)
            {
                Transform road = waysContain.GetChild(i);
                for (int j = 0; j < road.childCount; ++j)
                {
                    Transform way = road.GetChild(j);
                    if (way.childCount > 0)
                    {
                        if ((way.position - transform.position).magnitude < distan)
                        {
                            distan = (way.position - transform.position).magnitude;
                            _ways = way;
                        }
                    }
                }

            }
        }
        Transform closestCoin = null;
        distan = 1000;
        // Only children carrying a Coin count. The result is null when no way was found or it has
        // none.
        for (int i = 0; _ways != null && i < _ways.childCount; ++i){
            Transform child = _ways.GetChild(i);
            if((child.position - transform.position).magnitude < distan && child.GetComponent<Coin>()) {
                distan = (child.position - transform.position).magnitude;
                closestCoin = child;
            }
        }
        return closestCoin;
    }

    /// <summary>
    /// Rewinds the car to where the current drift point was found, or to the nearest earlier
    /// straight, then holds it still until the next release. Later input is ignored until endGame
    /// clears 0.5 s later.
    /// </summary>
    private void RevivePlayer()
    {
        _carView.CarRevive();
        transform.position = new Vector3(driftFoundPos.x, driftFoundPos.y, -1);

        // The parent's index among its siblings is used as an index into waysContain. The loop
        // walks back to the first earlier child with a Way, so parent index 6 with a Way at 3
        // checks 5, 4 and 3 and picks 3.
        var findStraight = pointDrift.transform.parent.GetSiblingIndex();
        for (; findStraight > 0; --findStraight) {
            if (waysContain.GetChild(findStraight-1).GetComponent<Way>()) {
                break;
            }
        }
        Transform preStraight = findStraight > 0 ? waysContain.GetChild(findStraight-1) : null;
        if (preStraight != null) {
            Debug.Log("Revive by straight");
            // The straight search starts again from here, as the car is moved back.
            wayPass = findStraight-1;
            Vector3 pos = preStraight.position;
            pos.z = transform.position.z;
            transform.position = pos;
            if(preStraight.GetComponent<Way>()){
                var musicCoin = preStraight.GetComponent<Way>().musicCoinMark;
                // Dividing the mark by the default speed gives the music time to resume at, so a
                // mark of 70 resumes at 10 s.
                reviveTimeLine = musicCoin / speedDefault;
            }
                
        }
        Debug.Log("transform.position " + transform.position);
        try
        {
            StopAfterDrift();
        }
        catch{}
        
        // With canDrift cleared, the next held press has to pass OnTouchDrift's check again.
        canDrift = false;

        carDirection = driftFoundDir;
        carRigid.velocity = Vector2.zero;
        carRigid.angularVelocity = 0;
        isReviving = true;
        // reset effect
        if(pointDrift && pointDrift.reviveAction!=null){
            pointDrift.reviveAction();
        }     
        GameManager.instance.cameraFollow.active = true;
        Debug.Log("driftPointPass = null;");
        // Clearing it lets the drift point run its touch and release actions again.
        driftPointPass = null;
        // Backs the car off against driftFoundDir so it starts short of the spot and faces along
        // that direction.
        transform.position -= (Vector3)driftFoundDir;

        //rotate car direct
        float targetRotation = Mathf.Atan2(driftFoundDir.y, driftFoundDir.x) * 180 / Mathf.PI - 90;
        transform.rotation = Quaternion.AngleAxis(targetRotation, Vector3.forward);
        // With isStarted false, Update's start branch runs on the next release, and because
        // isReviving is set it takes the resume-music path.
        isStarted = false;
        StartCoroutine(DependAction(0.5f, ()=>{
            endGame = false;
        }));
    }

    /// <summary>
    /// Boosts the car to speedThroughSection times speed, which is 3 × 7 = 21 by default, while a
    /// coroutine slides it onto wayPos's line. isThroughSpeed keeps OnEatCoin from starting pacing
    /// until GoBeginSection.
    /// </summary>
    public void GoThroughSection(Vector2 wayPos){
        searchCoinGetCoin.Kill();
        StopAfterDrift();
        carRigid.velocity = carDirection * speed * speedThroughSection;
        StartCoroutine(IEGoThroughSection(wayPos));
        isThroughSpeed = true;
        _carSound.PlaySpeedUpSound();
    }
    /// <summary>
    /// Each frame moves the cross-axis coordinate toward wayPos at 1 unit/s by starting a fresh
    /// copy of itself, and stops when the coordinate equals the target. MoveTowards returns the
    /// target exactly once it is within reach, so 0.5 units off takes about 0.5 s.
    /// </summary>
    IEnumerator IEGoThroughSection(Vector2 wayPos){
        if(carDirection == Vector2.left || carDirection == Vector2.right){
            if(transform.position.y != wayPos.y){
                yield return null;
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, wayPos.y, transform.position.z),Time.deltaTime);
                StartCoroutine(IEGoThroughSection(wayPos));
            }
        }else{
            if(transform.position.x != wayPos.x){
                yield return null;
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(wayPos.x, transform.position.y, transform.position.z),Time.deltaTime);
                StartCoroutine(IEGoThroughSection(wayPos));
            }
        }        
    }
    public void GoBeginSection(){
        isThroughSpeed = false;
        carRigid.velocity = carDirection * speed;
    }

    /// <summary>
    /// With null it deactivates the current point and clears it, so pointDrift must already be set
    /// in that case.
    /// </summary>
    void SetDriftPoint(DriftPoint drift) {
        if (drift)
        {
            pointDrift = drift;         
        }
        else
        {
            pointDrift.gameObject.SetActive(false);
            pointDrift = null;
        }
    }

    /// <summary>
    /// Stops every coroutine on this component, including pending DependAction and through-section
    /// slides, freezes the body and sets endGame so Update ignores input until a revive clears it.
    /// </summary>
    public void CarCrashed()
    {
        Debug.Log("velocity " + carRigid.velocity);
        StopAllCoroutines();
        TurnOffString();
        carRigid.velocity = Vector2.zero;
        carRigid.angularVelocity = 0;
        carRigid.isKinematic = true;
        springJoint.enabled = false;
        endGame = true;
        searchCoinGetCoin.Kill();
        if(centerSequence != null){
            centerSequence.Kill();
        }
    }

    public void SetSpeed(float newSpeed)
    {
        // Multiplies rather than sets, so calling it with 1.2 twice gives 7 × 1.44 = 10.08. The
        // rotation speed is scaled the same way so turning keeps up.
        speed *= newSpeed;
        speedRotate *= newSpeed;
        carRigid.velocity = carDirection * speed;
    }

    public void SetDirection(Vector2 direction)
    {
        carRigid.velocity = direction * speed;
        // Also runs the release logic, which only acts during a drift and may then change
        // carDirection and start DriftVelocity.
        OnEndDragDrift();
    }

    public void TurnOffString() {
        _lineRender.enabled = false;
    }

    IEnumerator DependAction(float time, System.Action action) {
        yield return new WaitForSeconds(time);
        action();
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        if(pointDrift){
            Gizmos.DrawLine(transform.position, transform.position + gizmosDraw);
        }
    }

    /// <summary>
    /// Any hit from any EventSystem raycaster at the pointer counts as over UI, and it needs
    /// EventSystem.current to exist.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    public Vector2 GetCarVelocity(){
        return carRigid.velocity;
    }
}
