/*
 * Runs a pet's idle behaviour and its reactions to taps and petting through one Animator found in
 * its children. Update is the hub: it keeps blink and wag timers running, turns a tap into a bark,
 * a shock or a pet, and starts a random action whenever the pet is free. Each step ends through a
 * delayed coroutine, and doneAction frees the pet by setting canAct and clearing doingAction,
 * which lets Update choose again. Several paths call StopAllCoroutines and then clear blinked and
 * wagging, because the cancelled timers would otherwise leave those flags set and stall both
 * loops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PetAIFixed : MonoBehaviour
{    
    /// <summary>
    /// Found in Start, so it stays null until Start has run, and every other method relies on it.
    /// </summary>
    Animator anim;
    /// <summary>
    /// True while a blink is pending; Update schedules a new blink only when this is false.
    /// </summary>
    bool blinked;
    /// <summary>
    /// True while a wag change is pending; Update schedules a new one only when this is false and
    /// canAct is true.
    /// </summary>
    bool wagging;
    /// <summary>
    /// Set when an action is chosen and cleared by doneAction, so Update runs at most one chosen
    /// action at a time.
    /// </summary>
    bool doingAction;

    bool isLyingDown;
    bool isSitting;

    /// <summary>
    /// 2 while rolling, 1 from the start of the finish until reallyFinishRoll clears it 0.25 s
    /// later, and 0 otherwise; doAction and doPet test for 2.
    /// </summary>
    int rollingState;
    /// <summary>
    /// Handle of the roll's scheduled finish, kept so doPet can cancel it.
    /// </summary>
    Coroutine rollFinish;

    bool startTap;
    /// <summary>
    /// Counts presses after tapPet; each press's TickDown clears it 0.25 s later, so a release
    /// counts as a tap only within that window.
    /// </summary>
    int clickCount;

    public AudioClip sfxDogBark;

    bool canAct = true;
    /// <summary>
    /// Starts true, so the first mouse release reaches stopBrushPet even before any pet.
    /// </summary>
    bool isPetting = true;
    
    void Start()
    {
        anim = gameObject.GetComponentInChildren<Animator>();
    }

    void OnEnable()
    {
        blinked = false;
        wagging = false;
        doingAction = false;

        canAct = true;

        isLyingDown = false;

        // Half the time the pet appears mirrored, by negating the x scale.
        if (Random.value <= 0.5f)
        {
            Vector3 temp = transform.localScale;
            temp.x *= -1;
            transform.localScale = temp;
        }
    }

    /// <summary>
    /// If the button is still held when the timer ends, the press becomes a pet; because clickCount
    /// is already cleared, the later release does not bark.
    /// </summary>
    IEnumerator TickDown(float timer)
    {
        yield return new WaitForSeconds(timer);
        clickCount = 0;
        if(Input.GetMouseButton(0)) {

            doPet();

        }
    }

    void Update()
    {
        if(!blinked) {
            blinked = true;
            // The int overload excludes the upper bound, so a blink comes every 1, 2 or 3 whole
            // seconds.
            int wait = Random.Range(1, 4);
            StartCoroutine(blink(wait));
        }
        
        if(startTap && Input.GetMouseButtonDown(0)) {
            clickCount++;
            StartCoroutine(TickDown(0.25f));
        }

        if(startTap && Input.GetMouseButtonUp(0)) {
            startTap = false;
            
            // Example: a release 0.1 s after the press finds clickCount at 1 and barks, while a
            // release after 0.3 s finds it cleared by TickDown and does nothing here.
            if(clickCount > 0) {
                clickCount = 0;
                bark();
                // The else branch draws a new random value. The outcomes are a quick reset 40% of
                // the time, a shock 0.6 × 0.8 = 48%, and the bark alone 12%, in which case
                // stopSniff frees the pet after 0.35 s.
                if(Random.value <= 0.4f) {
                    // StopAllCoroutines also cancels pending blink, wag and stopSniff, so the blink
                    // and wag flags are cleared to restart them.
                    StopAllCoroutines();
                    blinked = false;
                    wagging = false;
                    StartCoroutine(doneAction(0.1f));

                } else if(Random.value <= 0.8f) {
                    StopAllCoroutines();
                    blinked = false;
                    wagging = false;
                    doAction("shock");
                }
            }
        }

        if(!wagging) {
            if(canAct) {
                wagging = true;
                // Waits 0 to 3 whole seconds; wags start only while canAct is true, so barks and
                // pets pause them.
                int wait2 = Random.Range(0, 4);
                StartCoroutine(wag(wait2));
            }
        }

        // isPetting is set again by doPet, so releasing the button after a pet ends it through
        // stopBrushPet.
        if(Input.GetMouseButtonUp(0) && isPetting) {
            isPetting = false;
           stopBrushPet();
        }

        if(canAct) {
            if (!doingAction) {
                doingAction = true;
                anim.SetLayerWeight(1, 1);
                // The four base actions are always offered, with jump added 40% of the time and
                // roll 35%; the index is uniform, e.g. 1/6 each when both extras are added.
                List<string> allPossibleActs = new List<string> {
                    "idle", "sit", "liedown", "proudpuff"
                };
                if(Random.value <= 0.4f) {
                    allPossibleActs.Add("jump");
                }
                if(Random.value <= 0.35f) {
                    allPossibleActs.Add("rollaround");
                }
                doAction(allPossibleActs[Random.Range(0, allPossibleActs.Count)]);
            }
        }
    }

    void stopBrushPet()
    {
        // Acts only while canAct is false: it cancels every timer, plays EndPet and frees the pet
        // 0.8 s later.
        if(canAct == false) {
            StopAllCoroutines();
            blinked = false;
            wagging = false;

            anim.SetTrigger("EndPet");

            StartCoroutine(doneAction(0.8f));
        }
    }

    public void tapPet()
    {
        // Arms Update's tap handling for the next press and release.
        startTap = true;
    }

    void bark()
    {
        // Ignored while canAct is false, for example during a pet or another bark, but Update's
        // random follow-up still runs after the call.
        if(canAct) {
            canAct = false;

            anim.SetLayerWeight(2, 1);

            // With canAct false, the wag loop stays paused until stopSniff restores canAct.
            wagging = false;

            if(Random.value <= 0.35f) {
                anim.CrossFade("payattention", .1f);
            }
            
            anim.Play("quickbark");

            // The sound plays through the AudioManager singleton's AudioSource at volume scale
            // 1.5.
            if(AudioManager.Instance.GetComponent<AudioSource>() != null) {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(
                    sfxDogBark, 1.5f
                );    
            }
            StartCoroutine(stopSniff(0.35f));
        }
    }

    /// <summary>
    /// Frees input after the bark but leaves doingAction untouched, so the current action carries
    /// on.
    /// </summary>
    IEnumerator stopSniff(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        canAct = true;
    }

    public void doPet()
    {
        // Petting while rolling only cuts the roll short in place of the scheduled finish;
        // finishRoll then frees the dog through doneAction, and the pet itself is not started.
        if(rollingState == 2) {
            //abort rolling
            StopCoroutine(rollFinish);
            rollingState = 1;
            StartCoroutine(finishRoll(0.1f));
        } else {
            // A pet starts only when the pet is free. It cancels all timers and keeps canAct false
            // until a button release reaches stopBrushPet.
            if (canAct) {
                StopAllCoroutines();
                isPetting = true;
                canAct = false;
                blinked = false;
                wagging = false;

                doingAction = true;
                anim.CrossFade("displayhearts", 0.25f);
                // The pet pose follows the last posture: sitting takes priority over lying down,
                // and idle is the fallback.
                string nextAct = "idlepet";
                if (isSitting) {
                    nextAct = "sitpet";
                } else if(isLyingDown) {
                    nextAct = "liedownpet";
                }

                anim.CrossFade(nextAct, 0.25f);
            }
        }
    }

    void doAction(string action)
    {
        // Any request during a roll ends the roll after 0.1 s, and the requested action is
        // dropped.
        if(rollingState == 2) {

            rollingState = 1;
            StartCoroutine(finishRoll(0.1f));


        } else if(action == "idle") {

            isSitting = false;
            isLyingDown = false;
            anim.CrossFade("idle", 0.25f);
            
            // Idle lasts 0.25 to 5 s before doneAction frees the pet.
            float next = Random.Range(0.25f, 5f);
            StartCoroutine(doneAction(next));

        } else if(action == "proudpuff") {

            isSitting = false;
            isLyingDown = false;
            anim.CrossFade("proudpuff", 0.1f);

            StartCoroutine(doneAction(1.5f));

        } else if(action == "shock") {
            
            isSitting = false;
            isLyingDown = false;
            anim.CrossFade("shock", 0.1f);
            StartCoroutine(doneAction(0.5f));

        } else if(action == "flip") {

            float next = Random.Range(2f, 5f);
            // The pet flips only when the wait falls between 2 and 3 s, about a third of the 2 to
            // 5 s range.
            if(next <= 3f) {
                
                Vector3 temp = transform.localScale;
                temp.x *= -1;
                transform.localScale = temp;
            }
            StartCoroutine(doneAction(next));

        } else if(action == "sit") {

            // Sitting again while already seated plays a paw gesture and keeps the posture.
            if(isSitting) {
                anim.CrossFade("sitpointpaw", .25f);
            } else {
                isLyingDown = false;
                isSitting = true;
                anim.CrossFade("sit", 0.25f);
            }

            float next = Random.Range(0.25f, 5f);
            StartCoroutine(doneAction(next));

        } else if(action == "liedown") {

            isLyingDown = true;
            isSitting = false;
            doLieDown();

        } else if(action == "rollaround") {

            anim.CrossFade("startroll", 0.1f);

            // doingAction stays true until finishRoll's doneAction fires, so Update starts nothing
            // else during the roll.
            rollingState = 2;

            float next = Random.Range(2f, 6.3f);
            rollFinish = StartCoroutine(finishRoll(next));
            
        } else if (action == "jump") {
            anim.CrossFade("smalljump", 0.15f);

            StartCoroutine(doneAction(0.5f));
        }
    }

    IEnumerator finishRoll(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);

        // Starts the finish animation, clears rollingState 0.25 s later, and frees the pet 1.4 to
        // 4.3 s later.
        anim.CrossFade("finishroll", 0.1f);

        StartCoroutine(reallyFinishRoll());

        float next = Random.Range(1.4f, 4.3f);
        StartCoroutine(doneAction(next));
    }

    IEnumerator reallyFinishRoll()
    {
        yield return new WaitForSeconds(0.25f);
        rollingState = 0;
    }

    void doLieDown()
    {
        anim.CrossFade("liedown", 0.25f);
        
        // The int overload gives 5 to 11 whole seconds of lying down.
        float next = Random.Range(5,12);
        StartCoroutine(doneAction(next));
    }

    IEnumerator gainEnergy(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        doLieDown();
    }

    IEnumerator doneAction(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        // Every action path ends here; each pending call sets these flags when it fires.
        canAct = true;
        doingAction = false;
    }

    IEnumerator blink(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        anim.SetTrigger("Blink");
        blinked = false;
    }

    IEnumerator wag(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        float wagIntensity = Random.Range(0f, 1f);
        // Layer 2's weight is the wag intensity, chosen anew between 0 and 1 each cycle; clearing
        // wagging lets Update schedule the next cycle.
        anim.SetLayerWeight(2, wagIntensity);
        wagging = false;
    }
}
