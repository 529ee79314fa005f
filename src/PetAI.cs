/*
 * Runs one pet's behaviour. Update picks a new action whenever the pet is free, FixedUpdate moves
 * it toward petDest and steers its eyes, and the collision and trigger callbacks handle landings,
 * walls, plank edges and bumps with other pets. Actions run as chains of coroutines that end in
 * doneAction, which restores canAct and clears doingAction and haveDestination so Update can
 * choose again. Many entry points call StopAllCoroutines first and then reset blinked, wagging and
 * isLosingWeight, because those flags mark pending coroutines that would otherwise never be
 * restarted. Toys, bowls and treats are found by tag and name, carried by reparenting, and
 * contested with other PetAI instances through public calls such as FightMeForToy, WinToy and
 * LoseToy, while energy, fullness and fatness drift with each action and feed back into speed,
 * animation choice and body scale.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PetAI : MonoBehaviour
{
    /// <summary>
    /// Read only by spawnCoin, which compares its CurrentOwner with the signed-in user id; while it
    /// is null no coin is spawned.
    /// </summary>
    public PetInfo petInfo;
    /// <summary>
    /// spawnCoin clones this under the pet's parent; a null prefab means no coins are spawned.
    /// </summary>
    public GameObject CoinPrefab;
    [Header("Holder")]
    public RectTransform EyeballRHolder;
    public RectTransform EyeballLHolder;
    /// <summary>
    /// Rewritten by the look logic in FixedUpdate on any physics step whose eye move is large
    /// enough.
    /// </summary>
    public RectTransform eyeL;
    public RectTransform eyeR;
    public RectTransform EarRHolder;
    public RectTransform EarLHolder;
    public RectTransform HeadHolder;
    public RectTransform FaceHolder;
    public RectTransform MouthHolder;
    public RectTransform BodyHolder;
    public RectTransform LegRHolder;
    public RectTransform LegLHolder;
    public RectTransform ArmRHolder;
    public RectTransform ArmLHolder;
    public RectTransform TailHolder;
    /// <summary>
    /// Scales captured in Start and used by updateWeight as the fixed base, so repeated weight
    /// changes are applied to these values rather than piled onto the current scale.
    /// </summary>
    Vector3 FaceHolderOrig;
    Vector3 BodyHolderOrig;
    Vector3 LegRHolderOrig;
    Vector3 ArmRHolderOrig;

    public Text Displayname;

    private Animator anim;
    /// <summary>
    /// Filled by wait4clip; doAction reads animClip[0].clip.name, so doAction only runs safely
    /// after wait4clip has found a clip.
    /// </summary>
    private AnimatorClipInfo[] animClip;

    /// <summary>
    /// Assigned from outside this class, unlike the private clips below, which Start loads from
    /// Resources.
    /// </summary>
    public AudioClip sfxDogWhine;
    public AudioClip sfxDogBark;
    public AudioClip sfxDogQuestion;
    public AudioClip sfxDogOw;
    public AudioClip sfxDogGrowl;

    private AudioClip sfxDropland;
    private AudioClip sfxDroplandsoft;
    private AudioClip sfxWhineshort;
    private AudioClip sfxWhinelong;
    private AudioClip sfxBurp;
    private AudioClip sfxGrowl1;
    private AudioClip sfxGrowl2;
    private AudioClip sfxShock;
    private AudioClip sfxEmptyChomp;
    private AudioClip sfxOoh;
    private AudioClip sfxSpawnCoin;

    /// <summary>
    /// Each is true while its blink or wag coroutine is pending; Update starts a new one as soon as
    /// the flag is back to false.
    /// </summary>
    private bool blinked;
    private bool wagging;
    /// <summary>
    /// Update chooses a new action only when canAct is true, doingAction is false, there is no
    /// destination and rollingState is 0.
    /// </summary>
    private bool doingAction;
    private bool canAct;
    /// <summary>
    /// Set by comeHere and by the droptoyToPlayer action; when the pet reaches its destination
    /// still carrying a toy, it drops it and the flag is cleared.
    /// </summary>
    private bool userDoubleClicked;
    /// <summary>
    /// FixedUpdate walks the pet toward petDest only while haveDestination and canAct are both
    /// true.
    /// </summary>
    private bool haveDestination;
    private Vector3 petDest;
    /// <summary>
    /// Position at the previous physics step, compared with the current one to count stuck steps.
    /// </summary>
    private Vector3 petLastPos = Vector3.zero;
    private float moveSpeed = 5f;
    /// <summary>
    /// Largest z any destination may take; the smallest is 0.5 throughout.
    /// </summary>
    private float wallZ = 9f;
    private int petStuckCount;
    /// <summary>
    /// When followMoving is set, petDest is re-read from moveObjDest on every physics step, so the
    /// pet chases a moving object.
    /// </summary>
    private bool followMoving;
    private GameObject moveObjDest;

    /// pointer is enabled
    public bool pettingMode;

    /// Whether the pet was picked up by the user using OnPickUp
    public bool didPickUp;

    /// Whether the pet was released by the user using OnDrop
    private bool didRelease;

    /// Whether the pet is currently falling
    private bool isFalling;

    /// holding state; 0 is neutral, 1 is snapping back, 2 is lying down on back
    public int rollingState;

    public bool isSitting;
    public bool isLyingDown;
    public bool isSleeping;
    public bool isScared;
    public bool isEating;

    /// <summary>
    /// statFullness and statFatness are kept between 0 and 100 wherever they are raised or lowered;
    /// statEnergy is floored at 0 in Update.
    /// </summary>
    public float statEnergy = 100f;
    public float statFullness = 60f;
    public float statFatness = 50f;

    /// <summary>
    /// Set when the pet lands on a pillow or bed; a later upward contact with anything else makes
    /// it drop off.
    /// </summary>
    private bool onPillow;

    /// <summary>
    /// These flags choose which coroutine FixedUpdate starts when the pet reaches its target.
    /// </summary>
    private bool wantToy;
    private bool wantFood;
    private bool wantPlay;
    private bool wantTreat;
    /// <summary>
    /// Guards the loseWeight coroutine so only one runs at a time.
    /// </summary>
    private bool isLosingWeight;

    /// <summary>
    /// True while pickToy is parented under the pet and its visible child sits in the mouth.
    /// </summary>
    private bool haveToy;
    /// <summary>
    /// The current target, which may be a toy, bowl, treat or another pet; interestToy is the
    /// object the owner last held.
    /// </summary>
    private GameObject pickToy;
    private GameObject interestToy;

    private bool holdingBrush;
    /// <summary>
    /// wasChallenged is set on a holder by a challenger and stops a second pet from challenging the
    /// same holder until it is cleared.
    /// </summary>
    public bool isFighting;
    public bool wasChallenged;

    /// look at the next AI destination or the look0bj
    private bool lookAtObject;
    /// <summary>
    /// Gaze target used when lookAtObject is false or lookObj is gone.
    /// </summary>
    private Vector3 lookPos= Vector3.zero;
    private GameObject lookObj;
    private bool doLook = true;
    /// <summary>
    /// Tracks the eyelid pose so the layer-1 eyelid animations play only when the state changes.
    /// </summary>
    private bool eyelidsOpen;
    /// <summary>
    /// Every PlayOneShot in this class is guarded by this flag.
    /// </summary>
    private bool canPlaySFX;
    public GameObject sfxHolder;

    void Start()
    {
        sfxDropland = (AudioClip)Resources.Load("Sound/sfxdroplandpet", typeof(AudioClip));
        sfxDroplandsoft = (AudioClip)Resources.Load("Sound/sfxdroplandpetsoft", typeof(AudioClip));
        sfxWhineshort = (AudioClip)Resources.Load("Sound/dogsfx/sfxdogwhineshort", typeof(AudioClip));
        sfxWhinelong = (AudioClip)Resources.Load("Sound/dogsfx/sfxdogwhine", typeof(AudioClip));
        sfxBurp = (AudioClip)Resources.Load("Sound/dogsfx/sfxburpquick", typeof(AudioClip));
        sfxGrowl1 = (AudioClip)Resources.Load("Sound/dogsfx/sfxgrowl1", typeof(AudioClip));
        sfxGrowl2 = (AudioClip)Resources.Load("Sound/dogsfx/sfxgrowl2", typeof(AudioClip));
        sfxShock = (AudioClip)Resources.Load("Sound/dogsfx/sfxdogshock", typeof(AudioClip));
        sfxEmptyChomp = (AudioClip)Resources.Load("Sound/dogsfx/sfxemptychomp", typeof(AudioClip));
        sfxOoh = (AudioClip)Resources.Load("Sound/dogsfx/sfxdogooh", typeof(AudioClip));
        sfxSpawnCoin = (AudioClip)Resources.Load("Sound/dogsfx/sfxspawncoin", typeof(AudioClip));

        // The first Animator found on this object or its children drives all animation here.
        anim = gameObject.GetComponentInChildren<Animator>();
        canAct = true;
        doingAction = false;
        
        // Looking at the pet's own object gives a zero view vector, so the eyes settle to their
        // resting spot; the comments' "look at the owner" means this.
        lookObj = gameObject;
        lookAtObject = true;
        pettingMode = false;
        startSFX();

        // These must be captured before any call to updateWeight, since that method scales from
        // them.
        FaceHolderOrig = FaceHolder.localScale;
        BodyHolderOrig = BodyHolder.localScale;
        LegRHolderOrig = LegRHolder.localScale;
        ArmRHolderOrig = ArmRHolder.localScale;
    }

    private void startSFX()
    {
        // Only checks that the shared AudioManager has an AudioSource; Update clears and restores
        // the flag as muting changes.
        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            canPlaySFX = true;
        }
    }

    private void Update()
    {
        // When AudioSource1 is muted, sfxHolder is hidden and sound is disabled; once it is
        // unmuted and an AudioSource is present, sfxHolder is shown again and startSFX re-enables
        // sound.
        if (canPlaySFX == true && AudioManager.Instance.AudioSource1.mute)
        {
            sfxHolder.SetActive(false);
            canPlaySFX = false;
        }
        else if (canPlaySFX == false && AudioManager.Instance.GetComponent<AudioSource>() != null && AudioManager.Instance.AudioSource1.mute == false && AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            sfxHolder.SetActive(true);
            startSFX();
        }

        // While the pet has somewhere to go, a loseWeight coroutine takes 1 fatness every 5 s; the
        // flag stops a second one from starting.
        if (haveDestination && !isLosingWeight)
        {
            isLosingWeight = true;
            StartCoroutine(loseWeight(5f));
        }

        // didRelease is set by doDrop, so didPickUp is cleared one frame after a release and the
        // collision callbacks start reacting again.
        if (didRelease)
        {
            didRelease = false;
            didPickUp = false;
        }

        if (blinked == false)
        {
            blinked = true;
            // Random.Range on ints excludes the top, so randomInt is 1, 2 or 3: the next blink
            // comes 1 to 3 s later, and on 1 or 2 the eyes turn to the owner's held item if there
            // is one.
            var randomInt = Random.Range(1, 4);
            if (randomInt < 3 && interestToy != null)
            {
                lookObj = interestToy;
                lookAtObject = true;
            }
            StartCoroutine(blink(randomInt));
        }
        if (wagging == false && canAct)
        {
            wagging = true;
            // A wag is scheduled 0 to 3 whole seconds ahead, and only while the pet can act.
            var randomInt = Random.Range(0, 4);
            StartCoroutine(wag(randomInt));
        }
        if ((rollingState != 0) || !canAct || doingAction || haveDestination)
        {
            return;
        }

        // Stats fall once per decision, not once per frame, because doingAction is set just below
        // and holds this code back until doneAction clears it; from the default 60 fullness,
        // twenty decisions bring it to 0, where it stays.
        statEnergy -= 1;
        statFullness -= 3f;
        if (statFullness < 0)
        {
            statFullness = 0;
        }
        if (statEnergy < 0)
        {
            statEnergy = 0;
        }

        doingAction = true;
        // Layer 1 carries the eyelid animations played from FixedUpdate and blink.
        anim.SetLayerWeight(1, 1);

        // Scared pet after landing on a high platform
        if (isScared && Random.value <= 0.35)
        {
            // Going through wait4clip makes sure animClip holds a clip before doAction reads it.
            StartCoroutine(wait4clip(() =>
            {
                doAction("isScared");
            }));
            return;
        }


        // Pick an action while the pet is in view; go for a treat first if there is one
        if (Camera.main.WorldToViewportPoint(transform.position).x > 0 && Camera.main.WorldToViewportPoint(transform.position).x < 1 && Camera.main.WorldToViewportPoint(transform.position).y > 0 && Camera.main.WorldToViewportPoint(transform.position).y < 1 && Camera.main.WorldToViewportPoint(transform.position).z > 18)
        {
            if (pickToy == null)
            {
                var treatZ = GameObject.FindGameObjectsWithTag("Treatz");
                if (treatZ.Length > 0)
                {
                    // The -1 sentinel lets the first treat win; with treats at 4, 2.5 and 6 units,
                    // 2.5 replaces 4, 6 does not, and the 2.5 one becomes pickToy.
                    float shortestDistance = -1;
                    wantTreat = true;
                    for (int i = 0; i < treatZ.Length; i++)
                    {
                        float dist = Vector3.Distance(treatZ[i].transform.position, transform.position);

                        if (dist < shortestDistance || shortestDistance < 0)
                        {
                            shortestDistance = dist;
                            pickToy = treatZ[i];
                        }
                    }
                }
            }

            if (pickToy != null && haveToy == false)
            {
                // A target above y 2 is given up on 82% of checks, so high items are only
                // sometimes pursued from here.
                if (pickToy.transform.position.y > 2f && Random.value <= 0.82)
                {
                    Debug.Log("treat too high in Update DoAction");
                    pickToy = null;
                    wantTreat = false;
                }
            }
            
            
            // Entries are picked uniformly: with no treat, no toy and no roll entry the list is
            // idle, walk, sit, run, liedown and gettoy, one chance in six each; rollaround joins
            // on 30% of decisions while not scared.
            var actionList = new System.Collections.Generic.List<string>();
            if (pickToy != null && pickToy.tag == "Treatz")
            {
                actionList.Add("gettoy");
            }
            else
            {
                actionList.Add("idle");
                actionList.Add("walk");
                actionList.Add("sit");
                actionList.Add("run");
                actionList.Add("liedown");
                if ((Random.value <= 0.3) && !isScared)
                {
                    actionList.Add("rollaround");
                }

                if (haveToy && !wantFood)
                {
                    actionList.Add("droptoyToPlayer");
                    actionList.Add("chewtoy");
                    actionList.Add("shaketoy");
                }
                if (haveToy == false)
                {
                    actionList.Add("gettoy");
                }
            }

            StartCoroutine(wait4clip(() =>
            {
                doAction(actionList[Random.Range(0, actionList.Count)]);
            }));
            return;
        }

        // Go about normal walk / run direction

        petDest = Camera.main.WorldToViewportPoint(transform.position);
        var randomFloat = Random.Range(0.2f, 0.8f);
        petDest.x = randomFloat;
        randomFloat = Random.Range(23f, 25f);
        petDest.z = randomFloat;
        petDest = Camera.main.ViewportToWorldPoint(petDest);
        petDest.y = 0.5f;

        // Blink, wag and loseWeight are stopped here too, so their flags are reset and Update
        // restarts them on the next frame.
        StopAllCoroutines();
        isLosingWeight = false;
        blinked = false;
        wagging = false;
        // When fatness is over 80, 40% run at 1.2 and the rest walk at 0.5; otherwise the pet runs
        // at 5.
        if (statFatness > 80)
        {
            if (Random.value <= 0.4f)
            {
                anim.CrossFade("runfat", 0.25f);
                moveSpeed = 1.2f;
            }
            else
            {
                anim.CrossFade("walkfat", 0.25f);
                moveSpeed = 0.5f;
            }
        }
        else
        {
            anim.CrossFade("run", 0.25f);
            moveSpeed = 5f;
        }

        haveDestination = true;
    }

    void spawnCoin()
    {
        // A coin appears only when the prefab and petInfo exist and the signed-in user id is
        // non-empty and equals the pet's CurrentOwner.
        if (CoinPrefab != null && petInfo != null && !string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId))
        {
            if (DBUserMgr.Instance.SelfUserId == petInfo.CurrentOwner)
            {
                // The coin starts 1.5 above the pet and 0.5 lower in z, parented to the pet's
                // parent so it stays where it fell as the pet moves on.
                Vector3 pos = transform.position;
                pos.y = transform.position.y + 1.5f;
                pos.z = transform.position.z - 0.5f;
                GameObject newCoin = Instantiate(CoinPrefab, pos, Quaternion.identity, transform.parent);
                newCoin.name = CoinPrefab.name;
                newCoin.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Called with the object the owner holds. When it is the pet's own target, an eating pet lets
    /// go after 0.1 s with proudpuff, while a carrying pet starts a tug at once through
    /// fightForItem.
    /// </summary>
    public void holdingObject(GameObject obj)
    {
        if (obj == pickToy)
        {
            if (haveToy || isEating)
            {
                Debug.Log("oh no my owner wants the toy I have! fight for it!");
                if (isEating)
                {
                    StartCoroutine(dropItem(0.1f, "proudpuff"));
                }
                else
                {
                    isFighting = true;
                    fightForItem();
                }
            }
        }

        // A held Toyz or Treatz becomes interestToy and the eyes follow it; droppedObject later
        // lets huntInterestToy send the pet after it.
        if (obj.tag == "Toyz" || obj.tag == "Treatz")
        {
            Debug.Log("owner is holding " + obj.tag + ", that's my interest now");
            if (obj.tag == "Treatz")
            {
                wantTreat = true;
            }
            else
            {
                wantTreat = false;
            }
            interestToy = obj;
            lookObj = interestToy;
            lookAtObject = true;
            // 12% to point at toy standing
            if (Random.value <= 0.12 && canAct && rollingState == 0)
            {
                // Clearing haveDestination and followMoving halts movement in FixedUpdate;
                // doneAction after 0.35 to 2 s hands control back to Update.
                StopAllCoroutines();
                isLosingWeight = false;
                haveDestination = false;
                followMoving = false;
                doingAction = true;
                anim.CrossFade("pointpaw", 0.15f);
                if (canPlaySFX)
                {
                    if (Random.value <= 0.7)
                    {
                        // 70% bark, the rest a short whine.
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogBark, 1.5f);
                    }
                    else
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxWhineshort, 0.5f);
                    }
                }
                float doneActionWait = Random.Range(0.35f, 2f);
                StartCoroutine(doneAction(doneActionWait));
            }
            // 73% for sit
            else if (Random.value <= 0.73 && canAct && isSitting)
            {
                // This branch keeps any destination. Because it draws a new Random.value, a
                // sitting pet that can act reaches it on about 0.88 × 0.73 ≈ 64% of calls.
                StopAllCoroutines();
                isLosingWeight = false;
                doingAction = true;
                anim.CrossFade("sitpointpaw", 0.15f);
                if (canPlaySFX)
                {
                    // Each test draws anew: 60% bark, 0.4 × 0.5 = 20% short whine, 20% long whine.
                    if (Random.value <= 0.6)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogBark, 1.5f);
                    }
                    else if (Random.value <= 0.5)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxWhineshort, 0.5f);
                    }
                    else
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxWhinelong, 0.5f);
                    }
                }
                float doneActionWait = Random.Range(0.8f, 3.2f);
                StartCoroutine(doneAction(doneActionWait));
            }
        }

        if (obj.name == "BrushCube")
        {
            // While set, FixedUpdate raycasts from the pointer each step to start or stop
            // brushing.
            holdingBrush = true;
        }
    }

    /// <summary>
    /// Called when the owner lets go of a held object. A tug in progress ends with the pet winning;
    /// otherwise a carried toy is dropped and the pet may chase the released item 0.05 to 1 s
    /// later. Brushing stops either way.
    /// </summary>
    public void droppedObject()
    {
        if (isFighting)
        {
            isFighting = false;
            wasChallenged = false;
            // winItem stops all coroutines, including the pending loseItem from fightForItem, so
            // the pet keeps what it was tugging.
            StartCoroutine(winItem(0.2f));
        }
        else
        {
            if (haveToy)
            {
                StartCoroutine(dropItem(0.2f, "pickupitem"));
                Debug.Log("try to drop it");
            }
            lookObj = gameObject;
            lookAtObject = true;
            float chaseTime = Random.Range(0.05f, 1f);
            StartCoroutine(huntInterestToy(chaseTime));
        }

        if (holdingBrush)
        {
            holdingBrush = false;
            stopBrushPet();
        }
    }

    /// <summary>
    /// Acts only if the pet still has no target, carries nothing and can act when the wait ends;
    /// items at y 2 or higher are ignored and remain the interest.
    /// </summary>
    System.Collections.IEnumerator huntInterestToy(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        if (interestToy != null && pickToy == null && canAct && !haveToy)
        {
            if (interestToy.transform.position.y < 2f)
            {
                // The item moves from interestToy to pickToy before the 70% roll that decides
                // whether the pet actually sets off.
                pickToy = interestToy;
                interestToy = null;
                if ( Random.value <= 0.7 && canAct && rollingState == 0)
                {
                    StopAllCoroutines();
                    isLosingWeight = false;
		            doingAction = true;
                    findItem();
                }
            }
        }
    }

    /// <summary>
    /// Chooses a target and sets off toward it. An existing pickToy is kept; otherwise the nearest
    /// Treatz wins, then a random Toyz that is out of view or very near the camera, then any Toyz.
    /// A carried toy is dropped after 0.15 s.
    /// </summary>
    void findItem()
    {
        wantFood = false;
        if (haveToy)
        {
            StartCoroutine(dropItem(0.15f, "pickupitem"));
        }
        if (pickToy == null)
        {
            var treatZ = GameObject.FindGameObjectsWithTag("Treatz");
            // Go for the closest treatz first, since those are special
            if (treatZ.Length > 0)
            {
                // Same nearest-treat search as in Update, using -1 as the "none yet" marker.
                float shortestDistance = -1;
                wantTreat = true;
                for (int i = 0; i < treatZ.Length; i++)
                {
                    float dist = Vector3.Distance(treatZ[i].transform.position, transform.position);

                    if (dist < shortestDistance || shortestDistance < 0)
                    {
                        shortestDistance = dist;
                        pickToy = treatZ[i];
                    }
                }
            }
            // Go after the items that are away from the camera so that the pet doesn't just walk through the camera whilst going for an item
            else
            {
                var allToys = GameObject.FindGameObjectsWithTag("Toyz");
                var nonViewToys = new System.Collections.Generic.List<GameObject>();
                for (int i = 0; i < allToys.Length; i++)
                {
                    Vector3 toyViewportPos = Camera.main.WorldToViewportPoint(allToys[i].transform.position);
                    bool isAway = false;
                    // A Toyz counts as away when its viewport x falls outside 0 to 1 or its depth
                    // is under 0.2, which also covers items behind the camera with negative depth.
                    if (toyViewportPos.x < 0 || toyViewportPos.x > 1 || toyViewportPos.z < 0.2f)
                    {
                        isAway = true;
                    }
                    if (isAway)
                    {
                        nonViewToys.Add(allToys[i]);
                    }
                }
                if (nonViewToys.Count > 0)
                {
                    pickToy = nonViewToys[Random.Range(0, nonViewToys.Count)];
                }
                else if (allToys.Length > 0)
                {
                    pickToy = allToys[Random.Range(0, allToys.Length)];
                }
            }
        }

        // A target that another pet is already eating from or drinking from is let go, and the
        // action ends.
        if (pickToy != null && pickToy.tag != "Using")
        {
            // Example: a toy at (3, 0.3, 8.7) gives z 9.5, clamped to wallZ 9, so the pet aims for
            // (3, 0.3, 9); x is held within ±12.5.
            petDest = pickToy.transform.position;
            petDest.z += 0.8f;
            petDest.z = Mathf.Clamp(petDest.z, 0.5f, wallZ);
            petDest.x = Mathf.Clamp(petDest.x, -12.5f, 12.5f);
            // For a target above y 2 the pet walks to 1.8 short of it in z at its own height, e.g.
            // z 4 becomes 4 + 0.8 − 1.8 = 3, and looks up at it. wantToy stays false, so on
            // arrival it points if it is still looking at the item.
            if (petDest.y > 2f)
            {
                lookObj = pickToy;
                lookAtObject = true;
                petDest.z -= 1.8f;
                petDest.y = transform.position.y;
                if (statFatness > 80)
                {
                    anim.CrossFade("walkfat", 0.35f);
                    moveSpeed = 0.35f;
                }
                else
                {
                    anim.CrossFade("walk", 0.25f);
                    moveSpeed = 1f;
                }
                haveDestination = true;
                return;
            }
            // A FoodCube is claimed on 30% of tries, or always at fullness 60 or less, and a
            // WaterCube on 75%. Claiming retags it Using so other pets' findItem lets it go, and
            // wantFood routes the arrival to eatItem; an unclaimed bowl is handled like a toy.
            if (pickToy.name == "FoodCube" && (Random.value <= 0.3 || statFullness <= 60))
            {
                pickToy.tag = "Using";
                wantFood = true;
            }
            else if (pickToy.name == "WaterCube" && Random.value <= 0.75)
            {
                pickToy.tag = "Using";
                wantFood = true;
            }
            else if (pickToy.tag == "Treatz")
            {
                wantTreat = true;
            }
            wantToy = true;
            
            // The eyes switch to the destination point while running there.
            lookPos = petDest;
            lookAtObject = false;
            if (statFatness > 80)
            {
                if (Random.value <= 0.4f)
                {
                    anim.CrossFade("runfat", 0.25f);
                    moveSpeed = 1.2f;
                }
                else
                {
                    anim.CrossFade("walkfat", 0.25f);
                    moveSpeed = 0.5f;
                }
            }
            else
            {
                anim.CrossFade("run", 0.25f);
                moveSpeed = 5f;
            }
            haveDestination = true;
        }
        else
        {
            // A target tagged Using, or no target at all, ends the action after 0.5 s.
            pickToy = null;
            StartCoroutine(doneAction(0.5f));
        }
    }

    System.Collections.IEnumerator doBurp(float time2wait)
    {// Wait before burping once finished eating
        yield return new WaitForSeconds(time2wait);
        // quickbark is played at once rather than blended, along with the burp sound.
        anim.Play("quickbark");
        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxBurp, 0.8f);
        }
        StartCoroutine(doneAction(0.5f));
    }

    System.Collections.IEnumerator finishEating(float time2wait)
    {
        // Runs first 2.2 s after eating starts and then every 1 to 2.5 s for as long as wantFood
        // holds; clearing wantFood, as doneAction and dropItem do, ends the loop on its next
        // check.
        yield return new WaitForSeconds(time2wait);
        if (wantFood)
        {
            // Full
            if (statFullness > 90f && Random.value <= 0.35f)
            {
                // Stopping retags the bowl Toyz so any pet can claim it again.
                wantFood = false;
                isEating = false;
                pickToy.tag = "Toyz";
                pickToy = null;
                anim.CrossFade("idle", 0.15f);
                if (Random.value <= 0.74)
                {
                    StartCoroutine(doBurp(0.35f));
                }
                else
                {
                    StartCoroutine(doneAction(0.5f));
                }
                
            }
            // Done drinking
            else if (pickToy.name == "WaterCube" && Random.value <= 0.4f)
            {
                wantFood = false;
                isEating = false;
                pickToy.tag = "Toyz";
                pickToy = null;
                anim.CrossFade("idle", 0.15f);
                StartCoroutine(doneAction(0.3f));
            }
            else
            {
                // Neither stop condition was met, so another check is scheduled.
                float doneActionWait = Random.Range(1f, 2.5f);
                StartCoroutine(finishEating(doneActionWait));
            }
        }
    }

    System.Collections.IEnumerator depleteFood(float time2wait)
    {
        // Ticks every 1.55 s while wantFood holds and calls minusFood on the bowl's FoodAI or
        // WaterAI component each time.
        yield return new WaitForSeconds(time2wait);
        if (wantFood)
        {
            // A coin may drop on each tick while fullness is 65 or less and energy is 75 or more.
            if (statFullness <= 65f && statEnergy >= 75f)
            {
                spawnCoin();
            }
            
            if (pickToy.name == "FoodCube")
            {
                // Example: from 40 fullness, three food ticks give 60, 80 and 100, with fatness +3
                // each time up to 100 and the body rescaled after each; water changes no stat
                // here.
                statFullness += 20f;
                if (statFullness > 100f)
                {
                    statFullness = 100f;
                }
                statFatness += 3f;
                if (statFatness > 100f)
                {
                    statFatness = 100f;
                }
                updateWeight();
                pickToy.transform.GetComponent<FoodAI>().minusFood();
            }
            else if (pickToy.name == "WaterCube")
            {
                pickToy.transform.GetComponent<WaterAI>().minusFood();
            }
            StartCoroutine(depleteFood(1.55f));
        }
    }

    System.Collections.IEnumerator initiatePlay(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        // Runs on arrival when wantPlay routed it; the target must be tagged Petz.
        wantPlay = false;
        if (canAct && pickToy != null && pickToy.tag == "Petz")
        {
            // 25% of the time the pet only points and barks; otherwise both pets enter the play
            // fight.
            canAct = false;
            // bark instead
            if (Random.value <= 0.25f)
            {
                anim.CrossFade("pointpaw", 0.15f);
                if (canPlaySFX)
                {
                    AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogBark, 1.5f);
                }
            }
            else
            {
                anim.CrossFade("playfighttop", 0.15f);
                // Notify the other pet so it starts the fight too
                pickToy.GetComponent<PetAI>().FightForFun();
                // The result is settled 0.8 to 3.5 s later by FightForToyResult.
                var doActionWait = Random.Range(0.8f, 3.5f);
                StartCoroutine(FightForToyResult(doActionWait));
            }
        }
    }

    System.Collections.IEnumerator eatTreat(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        // Every path ends in doneAction after 0.5 s.
        wantTreat = false;
        Debug.Log("eating treat, canact " + canAct + ", picktoy is " + pickToy + ", have toy " + haveToy);
        if (canAct && pickToy != null && haveToy == false)
        {
            // The treat must still be tagged Treatz, lie within 2.2 units and share the pet's
            // parent; a treat carried in a pet's mouth has that pet as parent and fails this test.
            if (pickToy.transform.parent == transform.parent && pickToy.tag == "Treatz" && Vector3.Distance(pickToy.transform.position, transform.position) < 2.2f)
            {
                Debug.Log("do destroy that thing, gonna eat it");
                Destroy(pickToy.gameObject);
                pickToy = null;
                // The coin check uses fatness before the treat's 6 points are added, so a pet at
                // 78 still earns one and ends at 84.
                if (statFatness <= 78f)
                {
                    spawnCoin();
                }
                if (canPlaySFX)
                {
                    AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxEmptyChomp, 0.5f);
                }
                anim.CrossFade("pickupitem", 0.1f);
                statFatness += 6f;
                if (statFatness > 100f)
                {
                    statFatness = 100f;
                }
                updateWeight();
                StartCoroutine(doneAction(0.5f));
            }
            else
            {
                StartCoroutine(doneAction(0.5f));
            }
        }
        else
        {
            StartCoroutine(doneAction(0.5f));
        }
    }

    System.Collections.IEnumerator eatItem(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        wantToy = false;
        if (canAct && pickToy != null && haveToy == false && isEating == false)
        {
            // The bowl must be on layer 0, share the pet's parent and lie within 2.2 units.
            if (pickToy.transform.parent == transform.parent && pickToy.layer == 0 && Vector3.Distance(pickToy.transform.position, transform.position) < 2.2f)
            {
                isEating = true;
                if (pickToy.name == "FoodCube")
                {
                    anim.CrossFade("eatfood", 0.15f);
                }
                else if (pickToy.name == "WaterCube")
                {
                    anim.CrossFade("drinkwater", 0.15f);
                }
                
                // The two loops run side by side: depleteFood feeds every 1.55 s, while
                // finishEating decides when to stop.
                StartCoroutine(depleteFood(1.55f));
                StartCoroutine(finishEating(2.2f));
            }
            else
            {
                // The bowl this pet took is let go.
                pickToy.tag = "Toyz";
                StartCoroutine(doneAction(0.5f));
            }
        }
        else
        {
            StartCoroutine(doneAction(0.5f));
        }
    }

    System.Collections.IEnumerator pickupItem(float time2wait, string pickupAnim)
    {
        yield return new WaitForSeconds(time2wait);
        wantToy = false;
        Debug.Log("wantToy in pickupitem " + wantToy);
        if (canAct && pickToy != null && haveToy == false)
        {
            // Succeeds only for a loose Toyz on layer 0 beside the pet (same parent, within 2.2
            // units).
            if (pickToy.transform.parent == transform.parent && pickToy.tag == "Toyz" && pickToy.layer == 0 && Vector3.Distance(pickToy.transform.position, transform.position) < 2.2f)
            {    
                if (canPlaySFX)
                {
                    AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxEmptyChomp, 0.5f);
                }
                anim.CrossFade(pickupAnim, 0.1f);
                haveToy = true;
                // The toy turns kinematic so physics leaves it in place, is parented to the pet at
                // a fixed offset, and its first child moves under MouthHolder's second child with
                // its position zeroed; dropItem moves that child back.
                pickToy.GetComponent<Rigidbody>().isKinematic = true;
	            pickToy.transform.parent = transform;
	            pickToy.transform.localPosition = new Vector3(-0.4f, 0.5f, -0.8f);  
	            pickToy.transform.GetChild(0).transform.parent = MouthHolder.transform.GetChild(1).transform;
                MouthHolder.transform.GetChild(1).transform.GetChild(0).transform.localPosition = new Vector3(0, 0, 0);
                
                StartCoroutine(doneAction(0.5f));
            }
            // 35% go after another pet's toy instead
            else if (pickToy.transform.parent.tag == "Petz" && !pickToy.transform.parent.GetComponent<PetAI>().wasChallenged && Random.value <= 0.35)
            {
                Debug.Log("hey, another pet has the toy I wanted! FIGHT");
                // Marking the holder stops other pets from challenging it at the same time.
                pickToy.transform.parent.GetComponent<PetAI>().wasChallenged = true;
                isFighting = true;
                doingAction = true;
                if (statFatness > 80)
                {
                    if (Random.value <= 0.4f)
                    {
                        anim.CrossFade("runfat", 0.25f);
                        moveSpeed = 1.2f;
                    }
                    else
                    {
                        anim.CrossFade("walkfat", 0.25f);
                        moveSpeed = 0.5f;
                    }
                }
                else
                {
                    anim.CrossFade("run", 0.15f);
                    moveSpeed = 5f;
                }
                // followMoving keeps petDest on the toy, and so on its holder, every step; on
                // arrival FixedUpdate reaches its isFighting check, because wantToy was cleared at
                // the top of this coroutine, and starts initiateFight.
                moveObjDest = pickToy;
                followMoving = true;
                haveDestination = true;
                if (statFatness > 80)
                {// too fat to really run, but you're a good boy for trying
                    // Overrides the fat speeds chosen above, so a fat challenger always chases at
                    // 2.
                    moveSpeed = 2f;
                }
            }
            else
            {
                StartCoroutine(doneAction(0.5f));
            }
        }
        else
        {
            StartCoroutine(doneAction(0.5f));
        }
    }

    System.Collections.IEnumerator initiateFight(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);

        // When the toy is no longer under a Petz holder, the pet tries an ordinary pickup instead.
        if (pickToy.transform.parent.tag == "Petz")
        {
            if (canPlaySFX)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxGrowl1, 0.6f);
            }
            // This pet takes the negated x scale of the holder, so the two face opposite ways: a
            // holder at 1 makes this pet -1.
            Vector3 temp = new Vector3(pickToy.transform.parent.transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            transform.localScale = temp;

            Vector3 alignPos = pickToy.transform.parent.transform.position;
            // stand opposite the other pet, facing it
            if (temp.x > 0)
            {
                // Example: at x scale -1 the pet is placed 1.2 units toward smaller x from the
                // holder and 0.2 further in z.
                alignPos.x += 1.2f;
            }
            else if (temp.x < 0)
            {
                alignPos.x -= 1.2f;
            }

            // The joint ties this pet to the toy's rigidbody; a pull above 1250 snaps it and Unity
            // calls OnJointBreak, otherwise FightForToyResult settles the tug.
            FixedJoint fj = gameObject.AddComponent<FixedJoint>();
            fj.connectedBody = pickToy.GetComponent<Rigidbody>();
            fj.breakForce = 1250f;

            alignPos.z += 0.2f;
            transform.localPosition = alignPos;

            Debug.Log("old dog transform at " + pickToy.transform.parent.transform.position + ", alignPos should be " + alignPos + ", rigibody pos is " + GetComponent<Rigidbody>().position);
            Debug.Log("added joint, rigidbody pos is at " + GetComponent<Rigidbody>().position + " and transform is " + transform.position);
            pickToy.transform.parent.GetComponent<PetAI>().FightMeForToy();
            anim.CrossFade("fightforitem", 0.15f);

            var doActionWait = Random.Range(0.8f, 3.5f);
            StartCoroutine(FightForToyResult(doActionWait));
        }
        else
        {
            StartCoroutine(pickupItem(0.2f, "pickupitem"));
        }
    }

    void OnJointBreak(float breakForce)
    {
	    Debug.Log("A joint has just been broken!, force: " + breakForce);
        // If the joint snaps during a fight, the holder wins and its challenge mark is cleared;
        // this pet ends its action after 0.5 s either way.
        if (isFighting)
        {
            isFighting = false;
            if (pickToy.transform.parent.tag == "Petz")
            {
                pickToy.transform.parent.GetComponent<PetAI>().WinToy();
                pickToy.transform.parent.GetComponent<PetAI>().wasChallenged = false;
            }
        }
        StartCoroutine(doneAction(0.5f));
    }

    System.Collections.IEnumerator FightForToyResult(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);

        if (isFighting)
        {
            // The joint is removed first so the pets are no longer tied together while the outcome
            // animations play.
            FixedJoint fj = GetComponent<FixedJoint>();
            if (fj != null)
            {
                Destroy(fj);
            }

            // 45% this pet wins
            if (Random.value <= 0.45)
            {
                WinToy();
                pickToy.transform.parent.GetComponent<PetAI>().LoseToy();
            }
            // otherwise 55% the other pet wins
            else if (Random.value <= 0.55)
            {
                LoseToy();
                pickToy.transform.parent.GetComponent<PetAI>().WinToy();
            }
            // otherwise 35% the other pet gives up
            else if (Random.value <= 0.35)
            {
                SurpriseWinToy();
                pickToy.transform.parent.GetComponent<PetAI>().GiveUpToy();
            }
            // otherwise this pet gives up
            else
            {
                GiveUpToy();
                pickToy.transform.parent.GetComponent<PetAI>().SurpriseWinToy();
            }
        }
    }

    /// <summary>
    /// This and the next three outcome methods all clear isFighting and end with doneAction after
    /// 1.5 s. Here a holder drops the toy after 0.05 s, while a non-holder only plays pickupitem.
    /// </summary>
    public void GiveUpToy()
    {
        // This dog may already have the toy in its mouth
        if (haveToy)
        {
            StartCoroutine(dropItem(0.05f, "pickupitem"));
        }
        else
        {
            anim.CrossFade("pickupitem", 0.1f);
        }
        isFighting = false;
        StartCoroutine(doneAction(1.5f));
    }

    /// <summary>
    /// A holder just plays winitem; a non-holder tries pickupItem with winitem after 0.2 s, which
    /// succeeds only if the toy now lies loose nearby.
    /// </summary>
    public void SurpriseWinToy()
    {
        // This dog may already have the toy in its mouth
        if (haveToy)
        {
            anim.CrossFade("winitem", 0.15f);
        }
        else
        {
            StartCoroutine(pickupItem(0.2f, "winitem"));
        }
        isFighting = false;
        StartCoroutine(doneAction(1.5f));
    }

    /// <summary>
    /// A holder puffs up proudly; a non-holder tries an ordinary pickup after 0.2 s.
    /// </summary>
    public void WinToy()
    {
        if (haveToy)
        {
            anim.CrossFade("proudpuff", 0.1f);
        }
        else
        {
            StartCoroutine(pickupItem(0.2f, "pickupitem"));
        }
        isFighting = false;
        StartCoroutine(doneAction(1.5f));
    }

    /// <summary>
    /// A holder drops the toy after 0.05 s with winitem; a non-holder just plays winitem.
    /// </summary>
    public void LoseToy()
    {
        if (haveToy)
        {
            StartCoroutine(dropItem(0.05f, "winitem"));
        }
        else
        {
            anim.CrossFade("winitem", 0.15f);
        }
        isFighting = false;
        StartCoroutine(doneAction(1.5f));
    }

    /// <summary>
    /// Called on the holder by the challenger's initiateFight. It halts the holder's coroutines and
    /// movement and keeps it unable to act until the challenger's outcome call or the joint break
    /// gives it a doneAction.
    /// </summary>
    public void FightMeForToy()
    {
        StopAllCoroutines();
        isLosingWeight = false;
        haveDestination = false;
        followMoving = false;
        isFighting = true;
        doingAction = true;
        canAct = false;
        userDoubleClicked = false;
        blinked = false;
        wagging = false;
        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxGrowl2, 0.6f);
        }
        anim.CrossFade("fightforitem", 0.35f);
    }

    /// <summary>
    /// Called on the target pet by initiatePlay; it halts everything and marks this pet as fighting
    /// and unable to act.
    /// </summary>
    public void FightForFun()
    {
        StopAllCoroutines();
        haveDestination = false;
        followMoving = false;
        isFighting = true;
        doingAction = true;
        canAct = false;
        userDoubleClicked = false;
        blinked = false;
        wagging = false;
        // 72% join the play fight
        if (Random.value <= 0.72f)
        {
            anim.CrossFade("fightforitem", 0.35f);
        }
        // otherwise win at once and the other pet gives up
        else
        {
            // On the remaining 28%, this pet ends the fight at once: any joint is removed, it
            // takes the surprise-win path, and the pet its own pickToy is parented to is told to
            // give up.
            FixedJoint fj = GetComponent<FixedJoint>();
            if (fj != null)
            {
                Destroy(fj);
            }
            isFighting = false;
            SurpriseWinToy();
            pickToy.transform.parent.GetComponent<PetAI>().GiveUpToy();
        }
    }

    System.Collections.IEnumerator dropItem(float time2wait, string dropAnim)
    {
        yield return new WaitForSeconds(time2wait);
        Debug.Log("dropitem, picktoy is " + pickToy + ", iseating " + isEating + ", haveToy " + haveToy);
        // Does nothing unless the pet is carrying or eating when the delay ends.
        if (haveToy || isEating)
        {
            wasChallenged = false;
            Debug.Log("drop item, wantfood " + wantFood);
            if (isEating)
            {
                wantFood = false;
                isEating = false;
                // The bowl goes back to Toyz. 65% of the time the pet puffs up, and 30% of those
                // also bark, ending after 1.5 s; otherwise it looks at the owner and barks, ending
                // sooner at 0.25 s.
                pickToy.tag = "Toyz";
                if (Random.value <= 0.65)
                {
                    anim.CrossFade("proudpuff", 0.1f);
                    if (Random.value <= 0.3)
                    {
                        anim.Play("quickbark");
                        if (canPlaySFX)
                        {
                            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogBark, 1.5f);
                        }
                    }
                    StartCoroutine(doneAction(1.5f));
                }
                else
                {// peek again at the owner to taunt 
                    anim.CrossFade("payattention", 0.1f);
                    anim.Play("quickbark");
                    if (canPlaySFX)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogBark, 1.5f);
                    }
                    StartCoroutine(doneAction(0.25f));
                }
            }
            else
            {
                // "none" skips the animation, as when a toy is dropped in mid-air on landing.
                if (dropAnim != "none")
                {
                    anim.CrossFade(dropAnim, 0.1f);
                }
                // Reverses the pickup: the visible child leaves the mouth with its position and
                // scale reset, the toy's offset is set while still under the pet, and reassigning
                // the parent keeps that world spot beside the mouth before physics resumes.
                MouthHolder.transform.GetChild(1).transform.GetChild(0).transform.parent =pickToy.transform;
	            pickToy.transform.GetChild(0).transform.localPosition = new Vector3(0, 0, 0);
	            pickToy.transform.GetChild(0).transform.localScale = new Vector3(1, 1, 1);  
	            pickToy.transform.localPosition = new Vector3(-0.4f, 0.5f, -0.8f);
	            pickToy.transform.parent = transform.parent;
	            pickToy.GetComponent<Rigidbody>().isKinematic = false;
            }
            
            pickToy = null;
            haveToy = false; // Do it last so nothing has weird parent references
        }
    }

    private void FixedUpdate()
    {
        // look at things of interest
        if (doLook)
        {
            // With lookAtObject and a live lookObj the target is that object, otherwise lookPos;
            // when lookObj is the pet's own object the vector is zero, so dist is 0 and the eyes
            // only ease back to rest.
            Vector3 viewDir = lookPos - transform.position;
            if (lookAtObject && lookObj != null)
            {
                viewDir = lookObj.transform.position - transform.position;
            }
            float dist = viewDir.magnitude;
            // More than 1.5 units of height is folded into depth; depth plus 1 then becomes the
            // vertical eye offset and depth is dropped. Example: an item 3 up and 2 behind gives z
            // 5, so y becomes 6 before normalising.
            if (viewDir.y > 1.5)
            {
                viewDir.z += viewDir.y;
            }
            viewDir.y = viewDir.z + 1;
            viewDir.z = 0;
            float dir = 1;
            if (transform.localScale.x < 0)
            {
                dir = -1;
            }
            // x is mirrored by the facing sign so the eyes move the right way on a flipped body.
            viewDir.x *= dir;

            // The base is read from eyeR and the results are written back crossed below, newEyeL
            // to eyeR and newEyeR to eyeL, so each eye keeps its own base.
            Vector3 origEyeL = eyeR.localPosition;
            Vector3 newEyeL = origEyeL;
            Vector3 newEyeR = newEyeL;
            // Each step the base eases 0.1 toward x -1.5 and y 0, e.g. x -1.2 becomes -1.3; the
            // other eye sits 3 to its right, at x 1.5 when at rest.
            if (newEyeL.x > -1.5)
            {
                newEyeL.x -= 0.1f;
            }
            else if (newEyeL.x < -1.5f)
            {
                newEyeL.x += 0.1f;
            }
            if (newEyeL.y > 0)
            {
                newEyeL.y -= 0.1f;
            }
            else if (newEyeL.y < 0)
            {
                newEyeL.y += 0.1f;
            }
            newEyeR = newEyeL;
            newEyeR.x += 3f;

            // Targets within 1.6 units add no offset; farther ones shift the eye by up to 1/3.5 ≈
            // 0.29 along the direction.
            if (dist > 1.6)
            {
                newEyeL += viewDir.normalized/3.5f;
                newEyeR = newEyeL;
                // The second eye's gap narrows as the gaze turns sideways: normalised x -0.8 gives
                // 3.5 − 2.8 = 0.7, clamped up to 2, while any positive x keeps the full 3.
                float rightOffset = 3.5f - Mathf.Abs(viewDir.normalized.x)*3.5f;
                if (viewDir.normalized.x <= 0)
                {
                    rightOffset = Mathf.Clamp(rightOffset, 2f, 3f);
                }
                else
                {
                    rightOffset = 3f;
                }
                newEyeR.x += rightOffset;
            }
            // clamp positions so the dog doesn't look weird
            newEyeL.y = Mathf.Clamp(newEyeL.y, -1f, 1f);
            newEyeL.x = Mathf.Clamp(newEyeL.x, -2f, 0f);
            newEyeR.y = Mathf.Clamp(newEyeR.y, -1f, 1f);
            newEyeR.x = Mathf.Clamp(newEyeR.x, 0f, 2f);
            // Moves smaller than 0.026 are not applied, so tiny corrections leave both the eyes
            // and the eyelids untouched.
            float lookDelta = (newEyeL - origEyeL).magnitude;
            if (lookDelta > 0.026f)
            {
                // Eyelids open above y 0.65 and return below 0.35; between those values the
                // current state is kept, and eyelidsOpen makes each animation play only on a
                // change.
                if (newEyeL.y > 0.65f && !eyelidsOpen)
                {
                    eyelidsOpen = true;
                    anim.Play("eyelidsOpen", 1);
                }
                else if (newEyeL.y < 0.35f && eyelidsOpen)
                {
                    eyelidsOpen = false;
                    anim.Play("eyenormal", 1);
                }
                eyeL.localPosition = newEyeR;
                eyeR.localPosition = newEyeL;
            }
        }

        // Brush pet logic while the brush is held
        RaycastHit hit;
        // A pointer hit within 1.5 of the pet brushes and one beyond 2.5 stops; between the two
        // nothing changes. brushPet only runs while canAct is true and then sets it false, so
        // holding the brush over the pet does not restart it each step.
        if (holdingBrush && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f))
        {
            if (Vector3.Distance(hit.point, transform.position) < 1.5f)
            {
                brushPet();
            }
            else if (Vector3.Distance(hit.point, transform.position) > 2.5f)
            {
                stopBrushPet();
            }
        }

        // Physical movement to petDest logic
        if (haveDestination && canAct)
        {
            // A step that moved less than 0.002 counts as stuck; 35 stuck steps in a row give up
            // the destination, go idle and end the action after 0.4 s, while any real move resets
            // the count.
            if (Vector3.Distance(transform.position, petLastPos) < 0.002f)
            {
                petStuckCount++;
                petLastPos = transform.position;
                if (petStuckCount >= 35) // 35 frames average pet is stuck
                {
                    petStuckCount = 0;
                    Debug.Log(transform.name + " no longer has a destination, stuck too long");
                    haveDestination = false;
                    anim.CrossFade("idle", 0.05f);
                    StartCoroutine(doneAction(0.4f));
                }
            }
            else
            {
                petStuckCount = 0;
                petLastPos = transform.position;
            }

            if (followMoving)
            {
                // petDest's height is always flattened to the pet's own, so the pet moves level.
                petDest = moveObjDest.transform.position;
            }
            petDest.y = transform.position.y;
            // If on the swing or something, falls off coming down
            if (transform.position.y > 2.5f)
            {
                // Above y 2.5 there is a 1% chance per step to jump down; otherwise z and height
                // are pinned so the pet only moves along x.
                if (Random.value <= 0.01)
                {
                    doJumpDown();
                }
                else
                {
                    petDest.z = transform.position.z;
                    petDest.y = transform.position.y;
                }
            }
            /// Check if the petDest.x is on the same side of the screen the pet X position is; refresh rotation
            if ((petDest.x > transform.position.x && transform.localScale.x > 0) || (petDest.x < transform.position.x && transform.localScale.x < 0 && Vector3.Distance(transform.position, petDest) >= 0.5f))
            {
                // Turns when petDest lies on the side the current x scale faces away from; &&
                // binds tighter than ||, so the 0.5 minimum distance only applies to the second
                // case.
                doTurn();
            }
            /// Move to petDest using RigidBody MovePosition; end destination if adequately close to it
            Vector3 normalDest = (petDest - transform.position).normalized;
            // Time.deltaTime inside FixedUpdate is the fixed step, so with the common 0.02 s step
            // a moveSpeed of 5 covers 0.1 units per step.
            GetComponent<Rigidbody>().MovePosition(transform.position + normalDest * moveSpeed * Time.deltaTime);
            // The 0.1 to 1 band handles arrival at a target; once under 0.1 the plain-destination
            // ending below runs instead.
            if (Vector3.Distance(transform.position, petDest) < 1f && Vector3.Distance(transform.position, petDest) >= 0.1f)
            {
                if (wantToy && pickToy != null)
                {
                    // The pet hops onto the item: halfway there in x, 0.2 to 1.2 beyond the item
                    // in z (0.85 more for a treat off layer 0), clamped like other destinations
                    // and set directly on the transform.
                    haveDestination = false;
                    followMoving = false;
                    anim.CrossFade("smalljump", 0.15f);
                    petDest.x = transform.position.x + (petDest.x - transform.position.x) / 2;
                    petDest.y = transform.position.y;
                    float zGoto = Random.Range(0.2f, 1.2f);
                    petDest.z = pickToy.transform.position.z + zGoto;
                    // move back a little farther for the treat
                    if (pickToy.layer != 0 && pickToy.tag == "Treatz")
                    {
                        petDest.z += 0.85f;
                    }
                    petDest.z = Mathf.Clamp(petDest.z, 0.5f, wallZ);
                    petDest.x = Mathf.Clamp(petDest.x, -12.5f, 12.5f);
                    transform.position = petDest;
                    // Arrival picks, in this order, eating or drinking, eating a treat, play, or
                    // an ordinary pickup, each after 0.8 s.
                    if (wantFood)
                    {
                        StartCoroutine(eatItem(0.8f));
                    }
                    else if (wantTreat)
                    {
                        StartCoroutine(eatTreat(0.8f));
                    }
                    else if (wantPlay)
                    {
                        StartCoroutine(initiatePlay(0.8f));
                    }
                    else
                    {
                        StartCoroutine(pickupItem(0.8f, "pickupitem"));
                    }
                    return;
                }
                // A challenger following a carried toy reaches this point because pickupItem
                // already cleared wantToy.
                if (isFighting)
                {
                    haveDestination = false;
                    followMoving = false;
                    StartCoroutine(initiateFight(0.8f));
                    return;
                }
                // On 70% of steps inside the band, a pet at speed 1.2 or more slows to a walk for
                // the last stretch; the walk speeds are below 1.2, so this happens at most once.
                if (Random.value <= 0.7f && moveSpeed >= 1.2f)
                {
                    if (statFatness > 80)
                    {
                        anim.CrossFade("walkfat", 0.15f);
                        moveSpeed = 0.35f;
                    }
                    else
                    {
                        anim.CrossFade("walk", 0.15f);
                        moveSpeed = 1f;
                    }
                }
            }
            else if (Vector3.Distance(transform.position, petDest) < 0.1f)
            {
                // A pet sent by the owner, through comeHere or droptoyToPlayer, that carries a toy
                // drops it here; otherwise it points if still looking at its target, or idles; the
                // action ends after 0.5 s in every case.
                if (userDoubleClicked && haveToy)
                {
                    userDoubleClicked = false;
                    StartCoroutine(dropItem(0.2f, "pickupitem"));
                }
                else if (lookObj == pickToy)
                {

                    anim.CrossFade("pointpaw", 0.15f);
                }
                else
                {
                    anim.CrossFade("idle", 0.15f);
                }
                followMoving = false;
                haveDestination = false;
                StartCoroutine(doneAction(0.5f));
            }
        }
    }

    /// Move to the point under the pointer
    public void comeHere()
    {
        // Sends the pet to the spot under the pointer, but only while it can act; a missed raycast
        // ends the action after 0.5 s.
        if (canAct)
        {
            doingAction = true;
            StopAllCoroutines();
            isLosingWeight = false;
            haveDestination = false;
            blinked = false;
            wagging = false;
            userDoubleClicked = true;
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f))
            {
                Vector3 hitPos = hit.point;
                // The target is jittered by up to ±1.44 in x and ±1.2 in z, then clamped. Example:
                // a hit at (11.5, 0, 8.8) with +1 x and +0.5 z jitter becomes (12, 0.5, 9).
                hitPos.y = 0.5f;
                float runRand = 1.2f;
                hitPos.x += Random.Range(-runRand*1.2f, runRand*1.2f);
                hitPos.z += Random.Range(-runRand, runRand);
                hitPos.x = Mathf.Clamp(hitPos.x, -12f, 12f);
                hitPos.z = Mathf.Clamp(hitPos.z, 0.5f, wallZ);
                petDest = hitPos;
                // Look at the player for 75% of the time, and look at the forward position only for the other 25%
                if (Random.value <= 0.75)
                {
                    var distToWait = Random.Range(0.01f, 0.55f);
                    // A pet on its back first plays finishroll; rollingState stays 1 until
                    // reallyFinishRoll clears it 0.25 s later, and the walk waits an extra 0.1 s.
                    if (rollingState == 2)
                    {// Finish rolling first
                        rollingState = 1;
                        StartCoroutine(reallyFinishRoll());
                        anim.CrossFade("finishroll", 0.01f);
                        distToWait += 0.1f;
                    }
                    StartCoroutine(lookAtPlayer(distToWait));
                    return;
                }
                // The other 25% skip payattention and start moving after 0.11 to 0.95 s.
                var playerLookWaitTime = Random.Range(0.11f, 0.95f);
                if (rollingState == 2)
                {// Finish rolling first
                    rollingState = 1;
                    StartCoroutine(reallyFinishRoll());
                    anim.CrossFade("finishroll", 0.01f);
                }
                StartCoroutine(goToPos(playerLookWaitTime));
            }
            else
            {
                StartCoroutine(doneAction(0.5f));
            }
        }
    }

    /// <summary>
    /// Clears the half-finished roll state once the finishroll blend has had time to start.
    /// </summary>
    System.Collections.IEnumerator reallyFinishRoll()
    {
        yield return new WaitForSeconds(0.25f);
        rollingState = 0;
    }

    System.Collections.IEnumerator lookAtPlayer(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        // The pet looks toward the owner for 0.3 to 1.2 s before moving.
        anim.CrossFade("payattention", 0.15f);
        float distWait = Random.Range(0.3f, 1.2f);
        StartCoroutine(goToPos(distWait));
    }

    System.Collections.IEnumerator goToPos(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        // Starts movement toward the petDest set earlier and turns the eyes to it; the pet runs at
        // 5, or when fatness is over 80, 40% run at 1.2 and the rest walk at 0.5.
        if (statFatness > 80)
        {
            if (Random.value <= 0.4f)
            {
                anim.CrossFade("runfat", 0.25f);
                moveSpeed = 1.2f;
            }
            else
            {// Slow walk when fat
                anim.CrossFade("walkfat", 0.25f);
                moveSpeed = 0.5f;
            }
        }
        else
        {
            anim.CrossFade("run", 0.25f);
            moveSpeed = 5f;
        }

        haveDestination = true;
        lookPos = petDest;
        lookAtObject = false;
    }

    /// Called when the user picks up the pet.
    public void doPickUp(GameObject obj)
    {
        // didPickUp makes the collision and trigger callbacks return at once while the pet is
        // held.
        didPickUp = true;
        pickUpPet();
    }

    /// <summary>
    /// Halts every coroutine and resets all action, pose and fight state, choosing the held
    /// animation from where the pointer grabbed.
    /// </summary>
    void pickUpPet()
    {
        StopAllCoroutines();
        isLosingWeight = false;
        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f))
        {
            Debug.Log("hit transform position distance " +  Vector3.Distance(hit.point, transform.position));
            // A grab more than 1.18 from the pet's origin lifts it by the tail with a whine, a
            // closer one by the scruff; a rolling pet switches at once with Play instead of a
            // blend.
            if (Vector3.Distance(hit.point, transform.position) > 1.18f)
            {
                if (rollingState > 0)
                {
                    anim.Play("pickuptail");
                }
                else
                {
                    anim.CrossFade("pickuptail", 0.25f);
                }
                if (canPlaySFX)
                {
                    AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogWhine, 2f);
                }
            }
            else
            {
                if (rollingState > 0)
                {
                    anim.Play("pickupscruff");
                }
                else
                {
                    anim.CrossFade("pickupscruff", 0.25f);
                }
                if (canPlaySFX)
                {
                    AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogQuestion, 2f);
                }
            }
        }

        // Every action, pose and fight flag is cleared so no earlier action carries on after the
        // drop; canAct stays false until doDrop sets it back.
        canAct = false;
        doingAction = false;
        userDoubleClicked = false;
        haveDestination = false;
        followMoving = false;
        isFighting = false;
        onPillow = false;
        wasChallenged = false;

        blinked = false;
        wagging = false;

        rollingState = 0;
        isLyingDown = false;
        isSitting = false;
        isScared = false;
        isEating = false;
        isSleeping = false;
        isLosingWeight = false;

        // Layer 2 is the weight the wag coroutine sets, so this stops any wag.
        anim.SetLayerWeight(2, 0);
    }

    /// <summary>
    /// A tug with the owner over what the pet holds or eats: it growls, looks back, and once the
    /// wait ends loseItem makes it let go, unless the owner lets go first and droppedObject starts
    /// winItem.
    /// </summary>
    void fightForItem()
    {
        StopAllCoroutines();
        blinked = false;
        wagging = false;
        isLosingWeight = false;
        anim.SetLayerWeight(1, 0);
        anim.CrossFade("fightforitem", 0.15f);
        if (canPlaySFX)
        {
            // Each test draws anew: 30% the public growl, 0.7 × 0.35 = 24.5% the first loaded
            // growl, and 45.5% the second.
            if (Random.value <= 0.3f)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogGrowl, 1.5f);
            }
            else if (Random.value <= 0.35f)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxGrowl1, 0.8f);
            }
            else
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxGrowl2, 0.8f);
            }
        }
        // Look at owner at first
        lookObj = gameObject;
        lookAtObject= true;

        canAct = false;
        doingAction = true;
        // the fight always ends with loseItem() in the coroutine
        float fightWait = Random.Range(0.2f, 7f);
        int loseResultRandInt = Random.Range(1, 4);
        if (loseResultRandInt <= 3)
        {
            fightWait = Mathf.Clamp(fightWait, 0.2f, 1.2f);
        }
        StartCoroutine(loseItem(fightWait));
    }

    System.Collections.IEnumerator loseItem(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        // The pet gives up: isFighting and the challenge mark are cleared and it drops the item
        // with winitem after 0.1 s.
        isFighting = false;
        wasChallenged = false;
        StartCoroutine(dropItem(0.1f, "winitem"));
        // order doneAction to wait for the winItem animation
        StartCoroutine(doneAction(1.5f));
    }

    System.Collections.IEnumerator winItem(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        // The toy is first put back at the carry offset, then the pet celebrates with the shock
        // sound 40% of the time and a whine otherwise.
        if (pickToy != null)
        {
            pickToy.transform.localPosition = new Vector3(-0.4f, 0.5f, -0.8f);
        }
        StopAllCoroutines();
        isLosingWeight = false;
        blinked = false;
        wagging = false;

        anim.CrossFade("winitem", 0.15f);

        if (canPlaySFX)
        {
            if (Random.value <= 0.4f)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxShock, 0.85f);
            }
            else
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogWhine, 2f);
            }
        }
        // order doneAction to wait for the winItem animation
        StartCoroutine(doneAction(2.4f));
    }

    /// Called when the user releases the pet.
    public void doDrop(GameObject obj)
    {
        // didRelease lets Update clear didPickUp on the next frame; isFalling sends the next
        // upward contact to the landing code.
        didRelease = true;

        isFalling = true;
        doingAction = true;
        canAct = true;

        anim.CrossFade("falling", 0.01f);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (didPickUp) return;
        if (isFalling == false)
        {
            // Only the first contact point is read; a normal with positive y counts as landing on
            // top of something.
            if (collision.contacts[0].normal.y > 0)
            {
                // A sleeping pet hit from above wakes with a shock; a pet on a pillow that touches
                // anything other than the pillow, dog pillow or dog bed drops off it. The landing
                // sound plays on any upward contact.
                if (isSleeping)
                {// sleeping, interrupt by landing on the same platform
                    isSleeping = false;
                    if (canPlaySFX)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxShock, 0.85f);
                    }
                    anim.CrossFade("shock", 0.1f);
                    StartCoroutine(doneAction(1.6f));
                }
                else if (onPillow && collision.gameObject.name != "DogPillowCube" && collision.gameObject.name != "DogBedCube" && collision.gameObject.name != "PillowCube")
                {// left the pillow
                    onPillow = false;
                    anim.Play("drop");
                    StartCoroutine(doneAction(0.6f));
                }
                if (canPlaySFX)
                {
                    AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDropland, 0.22f);
                }
            }
        }
        if (isFalling)
        {
            // falling
            if (collision.contacts[0].normal.y > 0)
            {// Pet dog is falling and has fell onto ground
                isFalling = false;
                isScared = false;
                AudioClip sfxLand = sfxDropland;
                Debug.Log("fell on " + collision.gameObject.tag);
                // Ground gives a plain drop for 0.6 s. Platform and HighPlatform give dropface for
                // 1.6 s, a carried toy falls away after 0.1 s, and HighPlatform also sets
                // isScared, which Update later turns into the scared action on 35% of decisions.
                if (collision.gameObject.tag == "Ground")
                {
                    if (canPlaySFX)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxLand, 0.22f);
                    }
                    anim.CrossFade("drop", 0.1f);
                    StartCoroutine(doneAction(0.6f));
                }
                else if (collision.gameObject.tag == "Platform" || collision.gameObject.tag == "HighPlatform")
                {
                    haveDestination = false;
                    sfxLand = sfxDroplandsoft;
                    if (collision.gameObject.tag == "HighPlatform")
                    {
                        isScared = true;
                        sfxLand = sfxDropland;
                    }
                    anim.CrossFade("dropface", 0.1f);
                    StartCoroutine(doneAction(1.6f));
                    if (haveToy)
                    {   // Drop item immediately while in air
                        StartCoroutine(dropItem(0.1f, "none"));
                    }
                    if (canPlaySFX)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxLand, 0.22f);
                    }
                }
                else
                {
                    anim.CrossFade("drop", 0.1f);
                    
                    // fall on a pillow
                    if ((Random.value <= 0.35 && doingAction == false && collision.gameObject.name == "DogPillowCube") || collision.gameObject.name == "DogBedCube" || collision.gameObject.name == "PillowCube")
                    {
                        // && binds tighter than ||, so a DogBedCube or PillowCube always counts as
                        // a pillow, while a DogPillowCube counts only on 35% of landings and only
                        // when doingAction is false.
                        sfxLand = sfxDroplandsoft;
                        onPillow = true;

                        if (canPlaySFX)
                        {
                            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxLand, 0.22f);
                        }

                        doingAction = true;
                        // 72% get comfy and spend 20 energy, 0.28 × 0.75 = 21% roll around, and
                        // the last 7% just end after 0.6 s.
                        if (Random.value <= 0.72)
                        {// Usually get comfy on the cushions right away
                            statEnergy -= 20;
                            StartCoroutine(doActionWithDelay("comfyground", 0.2f));
                        }
                        else if (Random.value <= 0.75)
                        {// otherwise mostly roll around
                            StartCoroutine(doActionWithDelay("rollaround", 0.2f));
                        }
                        else
                        {
                            StartCoroutine(doneAction(0.6f));
                        }
                    }
                    else
                    {
                        StartCoroutine(doneAction(0.6f));
                    }
                }
                // Returning here keeps a landing from also running the pet-bump code below.
                return;
            }
        } // falling

        // bumps with other dog: chance to play one of the short Idle actions (~35%)
        if (collision.gameObject.tag == "Petz")
        {
            // A pet moving faster than 3 toward a destination stops on 35% of bumps with winitem.
            // Otherwise, when it can act and is not rolling, 35% bark with full wag weight and
            // about 0.65 × 0.25 ≈ 16% puff up.
            if (moveSpeed > 3f && haveDestination && Random.value <= 0.35)
            {
                haveDestination = false;
                anim.CrossFade("winitem", 0.15f);
                StartCoroutine(doneAction(1.5f));
                return;
            }
            if (rollingState == 0 && canAct && Random.value <= 0.35)
            {
                haveDestination = false;
                canAct = false;
                anim.SetLayerWeight(2, 1);
                wagging = false;
                anim.Play("quickbark");
                if (canPlaySFX)
                {
                    AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogBark, 1.5f);
                }
                StartCoroutine(doneAction(0.5f));
            }
            else if (rollingState == 0 && canAct && Random.value <= 0.25)
            {
                haveDestination = false;
                anim.CrossFade("proudpuff", 0.1f);
                StartCoroutine(doneAction(1.5f));
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (didPickUp) return;
        
        if (haveDestination)
        {
            if (collision.contacts[0].normal.y <= 0)
            {// Push back if the pet stays on walls or objects of the room
                float pushBack = Random.Range(0.01f, 0.05f); // how far pet dog is pushed towards the center of the room
                // Side contacts with a normal component beyond 0.6 nudge petDest 0.01 to 0.05
                // along that normal each physics step for as long as the contact lasts; a wall
                // with normal (0, 0, 1) moves the target toward larger z.
                if (collision.contacts[0].normal.z > 0.6)
                {
                    petDest.z += pushBack;
                }
                else if (collision.contacts[0].normal.z < -0.6)
                {
                    petDest.z -= pushBack;
                }

                if (collision.contacts[0].normal.x > 0.6)
                {
                    petDest.x += pushBack;
                }
                else if (collision.contacts[0].normal.x < -0.6)
                {
                    petDest.x -= pushBack;
                }
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (didPickUp) return;

        // Is near EdgeCubeRight/Left when given a destination
        if (haveDestination && (other.name == "EdgeCubeRight" && transform.localScale.x < 0 || other.name == "EdgeCubeLeft" && transform.localScale.x > 0))
        {// Reached the end of the plank. Stop, turn around or jump down
            Debug.Log("reached end of the line, stop moving");
            // Only fires when the pet is heading toward that edge, judged by its x scale sign.
            // Overall 24% stop, 56% turn and walk 0.45 to 1.8 back, and 20% jump down.
            if (Random.value <= 0.8)
            {
                if (Random.value <= 0.3)
                {
                    haveDestination = false;
                    StartCoroutine(doneAction(0.5f));
                }
                else
                {
                    doTurn();
                    float walkTowards = Random.Range(0.45f, 1.8f);
                    // After doTurn a positive x scale means walking toward smaller x, so the
                    // distance is negated.
                    if (transform.localScale.x > 0)
                    {
                        walkTowards *= -1;
                    }
                    petDest.x = transform.position.x + walkTowards;
                }
            }
            else
            {// Jump down from the dog plank
                doJumpDown();
            }
        }
    }

    void brushPet()
    {
        // Brushing halts all other activity and keeps the pet unable to act until stopBrushPet; it
        // shows hearts, then the petting pose for the current posture.
        if (canAct)
        {
            if (rollingState == 2)
            {// Finish rolling first
                rollingState = 1;
                StartCoroutine(reallyFinishRoll());
                anim.Play("finishroll");
            }
            StopAllCoroutines();
            isLosingWeight = false;
            haveDestination = false;
            followMoving = false;
            blinked = false;
            wagging = false;

            canAct = false;
            doingAction = true;

            lookObj = gameObject;
            lookAtObject = true;

            // Spawn a coin when energy is high
            if (statEnergy >= 68f)
            {
                spawnCoin();
            }

            anim.CrossFade("displayhearts", 0.25f);
            var doActionWait = 0.01f;
            if (rollingState == 2)
            {// Finish rolling first
                rollingState = 1;
                StartCoroutine(reallyFinishRoll());
                anim.Play("finishroll");
                doActionWait += 0.15f;
            }
            // The petting pose starts after 0.01 s, or 0.16 s when the roll was finished in the
            // second check.
            StartCoroutine(doPetAnimation(doActionWait));
        }
    }

    void stopBrushPet()
    {
        // Acts only while brushing has made canAct false; it fires the EndPet trigger and returns
        // control after 0.8 s.
        if (canAct == false)
        {
            StopAllCoroutines();
            isLosingWeight = false;
            blinked = false;
            wagging = false;

            anim.SetTrigger("EndPet");
            StartCoroutine(doneAction(0.8f));
        }
    }

    public void tapPet()
    {
        // A tap gives a quick bark with full wag weight; stopSniff restores canAct after 0.35 s
        // without touching doingAction, so an action in progress carries on.
        if (canAct)
        {
            canAct = false;

            anim.SetLayerWeight(2, 1);
            wagging = false;

            anim.Play("quickbark");
            if (canPlaySFX)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogBark, 1.5f);
            }
            anim.SetTrigger("ClickPet");
            StartCoroutine(stopSniff(0.35f));
        }
    }

    System.Collections.IEnumerator doPetAnimation(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxOoh, 0.6f);
        }
        // Picks sitpet or liedownpet to match the pose flags, otherwise idlepet.
        string petAnim = "idlepet";
        if (isSitting)
        {
            petAnim = "sitpet";
        }
        else if (isLyingDown)
        {
            petAnim = "liedownpet";
        }
        anim.CrossFade(petAnim, 0.25f);
    }

    System.Collections.IEnumerator wait4clip(System.Action callback)
    {
        // The clip info is read again each frame until there is a clip.
        animClip = anim.GetCurrentAnimatorClipInfo(0);
        // The callback runs in the first frame where layer 0 reports a named clip, which may be
        // the frame the coroutine starts.
        while (animClip == null || animClip.Length == 0 || animClip[0].clip == null || animClip[0].clip.name == null)
        {
            yield return null;
            animClip = anim.GetCurrentAnimatorClipInfo(0);
        }

        callback();
    }

    void doAction(string action)
    {
        // Energy under 5, or a current clip named chewtoy, turns any choice into liedown; lying on
        // the back is checked after that and overrides it with rollaround.
        if (statEnergy < 5 || animClip[0].clip.name == "chewtoy")
        {// Low energy or done chewing: stop and lie down
            haveDestination = false;
            action = "liedown";
        }
        if (rollingState == 2)
        {// lying on back; keep rolling
            action = "rollaround";
        }

        // Look at the owner as usual unless looking at a toy or item of interest
        if (action == "idle")
        {
            isLyingDown = false;
            isSitting = false;
            lookObj = gameObject;
            lookAtObject = true;
            // Blends to idle only if not already idling, then waits 0.25 to 5 s.
            if (animClip[0].clip.name != "idle")
            {
                anim.CrossFade("idle", 0.25f);
            }
            var doActionWait = Random.Range(0.25f, 5f);
            StartCoroutine(doneAction(doActionWait));
        }
        else if (action == "walk")
        {
            isLyingDown = false;
            isSitting = false;
            // Walking costs 2 energy and running 5; no floor is applied here, and Update floors
            // energy at its next decision.
            statEnergy -= 2;
            doWalk();
        }
        else if (action == "sit")
        {
            isLyingDown = false;
            isSitting = true;
            // A pet already sitting just ends the action after 0.25 s.
            if (animClip[0].clip.name != "sit")
            {
                doSit();
            }
            else
            {
                StartCoroutine(doneAction(0.25f));
            }
        }
        else if (action == "run")
        {
            isLyingDown = false;
            isSitting = false;
            statEnergy -= 5;
            doRun();
        }
        else if (action == "liedown")
        {
            isLyingDown = true;
            isSitting = false;
            if (animClip[0].clip.name != "liedown")
            {
                if (Random.value <= 0.35 || statEnergy < 35)
                {// Lie down and decide again later, always when energy is low
                    anim.CrossFade("liedown", 0.25f);
                    // The pet reconsiders 1 to 6 s later; if the clip is liedown by then, it rolls
                    // or sleeps.
                    var doActionWait = Random.Range(1f, 6f);
                    StartCoroutine(doActionWithDelay("liedown", doActionWait));
                }
                else
                {
                    doLieDown();
                }
            }
            else
            {// Already lying down: roll around or fall asleep
                // Already lying down, 25% roll around after 2 to 6 s, otherwise it falls asleep at
                // once.
                if (rollingState == 0  && Random.value <= 0.25f)
                {// 25% to roll around
                    var doActionWait = Random.Range(2f, 6f);
                    StartCoroutine(doActionWithDelay("rollaround", doActionWait));
                }
                else
                {
                    doSleep();
                }
            }
        }
        else if (action == "droptoyToPlayer")
        {
            isLyingDown = false;
            isSitting = false;
            statEnergy -= 5;
            // The pet heads for viewport x 0.4 to 0.6 at depth 24 to 24.8, near the middle of the
            // view, and userDoubleClicked makes it drop the toy on arrival.
            userDoubleClicked = true;
            petDest = Camera.main.WorldToViewportPoint(transform.position);
            var randomFloat = Random.Range(0.4f, 0.6f);
            petDest.x = randomFloat;
            randomFloat = Random.Range(24f, 24.8f);
            petDest.z = randomFloat;
            petDest = Camera.main.ViewportToWorldPoint(petDest);
            if (statFatness > 80)
            {
                if (Random.value <= 0.4f)
                {
                    anim.CrossFade("runfat", 0.25f);
                    moveSpeed = 1.2f;
                }
                else
                {// Slow walk when fat
                    anim.CrossFade("walkfat", 0.25f);
                    moveSpeed = 0.5f;
                }
            }
            else
            {
                anim.CrossFade("run", 0.25f);
                moveSpeed = 5f;
            }
            haveDestination = true;
        }
        else if (action == "chewtoy")
        {
            isLyingDown = true;
            isSitting = false;
            anim.CrossFade("chewtoy", 0.25f);
            // Chewing lasts 4 to 24 s; when the next decision still finds chewtoy as the clip,
            // doAction switches to liedown.
            var doActionWait = Random.Range(4f, 24f);
            StartCoroutine(doneAction(doActionWait));
        }
        else if (action == "shaketoy")
        {
            if (canPlaySFX)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDogGrowl, 1.5f);
            }

            if (animClip[0].clip.name == "sit" || animClip[0].clip.name == "liedown")
            {// sit or liedown are the only poses where dog should continue sitting or lying afterwards
                // Builds shaketoysit or shaketoyliedown from the current clip name so the pet
                // keeps its pose.
                string shaketoyIdle = "shaketoy" + animClip[0].clip.name;
                anim.CrossFade(shaketoyIdle, 0.15f);
            }
            else
            {
                anim.CrossFade("shaketoyidle", 0.15f);
            }
            var doActionWait = Random.Range(2f, 6f);
            StartCoroutine(doneAction(doActionWait));
        }
        else if (action == "gettoy")
        {
            isLyingDown = false;
            isSitting = false;
            // Clearing the pose flags before findItem sets off, as the pet will be moving.
            findItem();
        }
        else if (action == "comfyground")
        {
            isLyingDown = false;
            isSitting = false;
            anim.CrossFade("comfyground", 0.15f);
            haveDestination = false;
            var doActionWait = Random.Range(0.5f, 2f);
            // With energy above 35 the pet rolls 60% of the time after 0.5 to 2 s, otherwise it
            // lies down.
            if (Random.value <= 0.6f && statEnergy > 35f)
            {
                StartCoroutine(doActionWithDelay("rollaround", doActionWait));
            }
            else
            {
                StartCoroutine(doActionWithDelay("liedown", doActionWait));
            }
        }
        else if (action == "rollaround")
        {
            isLyingDown = true;
            isSitting = false;
            // Starting sets rollingState 2, which holds Update back and forces rollaround on any
            // later decision; finishRoll ends it 2 to 6.3 s later.
            if (rollingState == 0)
            {
                anim.CrossFade("startroll", 0.1f);
                rollingState = 2;
                haveDestination = false;
                var doActionWait = Random.Range(2f, 6.3f);
                StartCoroutine(finishRoll(doActionWait));
            }
            else
            {
                var doActionWait = Random.Range(2f, 6.3f);
                StartCoroutine(finishRoll(doActionWait));
            }
        }
        else if (action == "isScared")
        {
            isLyingDown = false;
            isSitting = false;
            // The eyes aim at a point 5 units closer in z than the last destination at height 0.5
            // for 3 to 4.3 s.
            lookPos = petDest;
            lookPos.y = 0.5f;
            lookPos.z -= 5f;
            lookAtObject = false;
            anim.CrossFade("isScared", 0.5f); 
            var doActionWait = Random.Range(3f, 4.3f);
            StartCoroutine(doneAction(doActionWait));
        }
    }

    System.Collections.IEnumerator doActionWithDelay(string delayAction, float time2delay)
    {
        yield return new WaitForSeconds(time2delay);
        // After the delay the named action still waits for a readable clip through wait4clip.
        StartCoroutine(wait4clip(() =>
        {
            doAction(delayAction);
        }));
    }

    System.Collections.IEnumerator finishRoll(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        // Stopping every coroutine also ends blink, wag and loseWeight, so their flags are reset
        // for Update to restart them.
        StopAllCoroutines();
        isLosingWeight = false;
        blinked = false;
        wagging = false;
        anim.CrossFade("finishroll", 0.1f);
        var doActionWait = Random.Range(1.4f, 4.3f);
        StartCoroutine(doneAction(doActionWait));
    }

    System.Collections.IEnumerator destroyItem(float time2Wait)
    {
        // Waits the given time and does nothing else.
        yield return new WaitForSeconds(time2Wait);
    }

    System.Collections.IEnumerator doneAction(float time2Wait)
    {
        // Hands control back to Update. Clearing wantFood ends the eating loops on their next
        // check; isEating, haveToy and pickToy are left as they are.
        yield return new WaitForSeconds(time2Wait);
        canAct = true;
        doingAction = false;
        haveDestination = false;
        wantFood = false;
        isSleeping = false;
        rollingState = 0;
    }

    System.Collections.IEnumerator stopSniff(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        // Restores only canAct, as used by tapPet.
        canAct = true;
    }

    System.Collections.IEnumerator returnIdle(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        // Blends to idle, then frees the pet 0.1 to 2 s later.
        anim.CrossFade("idle", 0.25f);
        var doActionWait = Random.Range(0.1f, 2f);
        StartCoroutine(doneAction(doActionWait));
    }

    void doTurn()
    {
        // Always look at the owner when turning around
        lookObj = gameObject;
        // Flips the body by negating x scale; Update and FixedUpdate read that sign as the facing.
        lookAtObject = true;
        // Change scale from 1.0 to -1.0 and back to properly flip playing pet
        Vector3 temp = transform.localScale;
        temp.x *= -1;
        transform.localScale = temp;
        // The display name needs to be flipped again as well
        temp *= 0.125f; // scale of the name
        // The name label gets the new scale times 0.125, so its x sign follows the body's, e.g. a
        // body at -1 gives -0.125.
        Displayname.GetComponent<RectTransform>().localScale = temp;
    }

    void doWalk()
    {
        if (statFatness > 80)
         {
                anim.CrossFade("walkfat", 0.35f);
                moveSpeed = 0.25f;
         }
         else
         {
                anim.CrossFade("walk", 0.25f);
                moveSpeed = 0.6f;
         }
        // A short wander within ±5 in x and ±2 in z, held inside x ±6 and z 1 to 7. Example: from
        // (5, y, 6.5), +4 x and +1.5 z give (6, y, 7).
        petDest = transform.position;
        float randomFloat = Random.Range(-5f, 5f);
        float randomFloat2 = Random.Range(-2f, 2f);
        petDest.x += randomFloat;
        petDest.z += randomFloat2;
        petDest.x = Mathf.Clamp(petDest.x, -6f, 6f);
        petDest.z = Mathf.Clamp(petDest.z, 1f, 7f);
        haveDestination = true;
    }

    void doRun()
    {
        if (statFatness > 80)
        {
            if (Random.value <= 0.4f)
            {
                anim.CrossFade("runfat", 0.25f);
                moveSpeed = 1.2f;
            }
            else
            {// Slow walk when fat
                anim.CrossFade("walkfat", 0.25f);
                moveSpeed = 0.5f;
            }
        }
        else
        {
            anim.CrossFade("run", 0.25f);
            moveSpeed = 5f;
        }
        // The same box as doWalk, but z may move ±5 before clamping.
        petDest = transform.position;
        float randomFloat = Random.Range(-5f, 5f);
        float randomFloat2 = Random.Range(-5f, 5f);
        petDest.x += randomFloat;
        petDest.z += randomFloat2;
        petDest.x = Mathf.Clamp(petDest.x, -6f, 6f);
        petDest.z = Mathf.Clamp(petDest.z, 1f, 7f);
        haveDestination = true;
    }

    void doJumpDown()
    {
        // Lifts the pet 1 up and 0.8 toward smaller z, aims 0.35 further at y 0.5 with speed 28,
        // and sets isFalling. Because canAct is false, FixedUpdate does not move it; the landing
        // branch of OnCollisionEnter restores control through doneAction.
        anim.Play("jumpdown");
        isFalling = true;
        canAct = false;
        Vector3 temp = transform.position;
        temp.z -= 0.8f;
        temp.y += 1;
        transform.position = temp;
        petDest.x = transform.position.x;
        petDest.z = transform.position.z - 0.35f;
        petDest.y = 0.5f;
        moveSpeed = 28f;
    }

    void doSit()
    {
        // Sits for 0.25 to 5 s before freeing the pet.
        isSitting = true;
        anim.CrossFade("sit", 0.25f);
        var sitWaitTime = Random.Range(0.25f, 5f);
        StartCoroutine(doneAction(sitWaitTime));
    }

    void doLieDown()
    {
        anim.CrossFade("liedown", 0.25f);
        // Random.Range on ints excludes the top, so the pet stays down for 5 to 11 whole seconds.
        var lieDownIdleTime = Random.Range(5, 12);
        StartCoroutine(doneAction(lieDownIdleTime));
    }

    void doSleep()
    {
        // canAct false keeps Update out, and the blink and wag layers are zeroed; gainEnergy then
        // loops until it calls doLieDown.
        canAct = false;
        isSleeping = true;
        anim.CrossFade("sleep", 0.25f);
        anim.SetLayerWeight(1, 0);
        anim.SetLayerWeight(2, 0);
        StartCoroutine(gainEnergy(0.25f));
    }

    // Update the fatness of the pet when it ate a lot
    void updateWeight()
    {
        // Scales grow linearly from the Start values by distance from 50 fatness. Example: at 80,
        // face and limb x scales gain 30 × 0.003 = 0.09 and body y gains 30 × 0.0024 = 0.072;
        // below 50 they shrink.
        Vector3 facePos = FaceHolderOrig;
        facePos.x += (statFatness - 50f) * 0.003f;
        FaceHolder.localScale = facePos;
        Vector3 bodyPos = BodyHolderOrig;
        Vector3 legPos = LegRHolderOrig;
        bodyPos.y += (statFatness - 50f) * 0.0024f;
        legPos.x += (statFatness - 50f) * 0.003f;
        BodyHolder.localScale = bodyPos;
        LegRHolder.localScale = legPos;
        LegLHolder.localScale = legPos;
        ArmRHolder.localScale = legPos;
        ArmLHolder.localScale = legPos;
    }

    // Regain energy while sleeping; wake up at random once full
    System.Collections.IEnumerator gainEnergy(float time2wait)
    {
        // Adds 1 energy every 0.25 s, 4 per second, so waking needs at least 25 s from 0; after
        // 100, each tick has a 20% chance to wake and lie down.
        yield return new WaitForSeconds(time2wait);
        statEnergy += 1;
        if (statEnergy >= 100 && Random.value <= 0.2f)
        {// Stop sleeping with a 20% chance once energy is full
            statEnergy = 100;
            doLieDown();
        }
        else
        {
            StartCoroutine(gainEnergy(0.25f));
        }
    }

    System.Collections.IEnumerator blink(float time2Wait)
    {
        // Waits the 1 to 3 s given by Update. Clearing blinked lets Update schedule the next
        // blink, and eyelidsOpen is reset for the look logic; 2 in 3 times the eyes return to the
        // owner.
        yield return new WaitForSeconds(time2Wait);
        anim.SetTrigger("Blink");
        blinked = false;
        eyelidsOpen = false;
        // sometimes look back at the owner
        var randomint = Random.Range(1, 4);
        if (randomint <= 2)
        {
            lookObj = gameObject;
            lookAtObject= true;
        }
    }

    System.Collections.IEnumerator wag(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        // Sets a random wag weight from 0 to 1 on layer 2 and clears wagging so Update schedules
        // the next one.
        var wagIntensity = Random.Range(0f, 1f);
        anim.SetLayerWeight(2, wagIntensity);
        wagging = false;
    }

    System.Collections.IEnumerator loseWeight(float time2wait)
    {
	// Takes 1 fatness, floored at 0, rescales the body and clears the guard so Update can start
	// another while the pet is still moving.
	yield return new WaitForSeconds(time2wait);
	statFatness -= 1;
	if (statFatness < 0)
	{
	    statFatness = 0;
	}
	updateWeight();
    isLosingWeight = false;
    }
}
