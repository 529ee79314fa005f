/*
 * Runs a pet's idle behaviour and its reactions to taps and petting, sending every animation call
 * to two Animators: the one found in its children and animCopy. Both receive the same states,
 * triggers and layer weights, including the same random wag weight, so they play in step. Update
 * keeps blink and wag timers going, turns taps into barks, shocks or pets, and starts a random
 * action when the pet is free; delayed coroutines end each step, and doneAction frees the pet.
 * Paths that call StopAllCoroutines clear blinked and wagging afterwards so those loops restart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PetMirrorAIFixed : MonoBehaviour
{
    /// <summary>
    /// Receives every call sent to anim, with the same arguments. It is used without a null check,
    /// so it must be assigned.
    /// </summary>
    public Animator animCopy;
    
    Animator anim;
    /// <summary>
    /// True while a blink is pending, which blocks scheduling another.
    /// </summary>
    bool blinked;
    bool wagging;
    /// <summary>
    /// Set from the choice of an action until doneAction, so Update never overlaps two chosen
    /// actions.
    /// </summary>
    bool doingAction;

    bool isLyingDown;
    bool isSitting;

    /// <summary>
    /// 2 while rolling, 1 during the 0.25 s after the finish starts, and 0 otherwise.
    /// </summary>
    int rollingState;
    /// <summary>
    /// Kept so doPet can cancel the scheduled end of a roll.
    /// </summary>
    Coroutine rollFinish;

    bool startTap;
    /// <summary>
    /// Cleared 0.25 s after each press, so only a quick release counts as a tap.
    /// </summary>
    int clickCount;

    public AudioClip sfxDogBark;

    /// <summary>
    /// False while barking or petting; while false, new actions, wags and barks are blocked.
    /// </summary>
    bool canAct = true;
    bool isPetting = true;
    
    void Start()
    {
        anim = gameObject.GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// Unlike the flags reset here, isSitting and rollingState keep their values across
    /// re-enabling.
    /// </summary>
    void OnEnable()
    {
        blinked = false;
        wagging = false;
        doingAction = false;

        canAct = true;

        isLyingDown = false;
    }

    /// <summary>
    /// If the button is still held after the delay, the press becomes a pet, and the cleared
    /// clickCount stops the release from barking.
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
            // Blinks come after 1 to 3 whole seconds, since the int overload excludes 4.
            int wait = Random.Range(1, 4);
            StartCoroutine(blink(wait));
        }
        
        if(startTap && Input.GetMouseButtonDown(0)) {
            clickCount++;
            StartCoroutine(TickDown(0.25f));
        }

        if(startTap && Input.GetMouseButtonUp(0)) {
            startTap = false;
            
            // Example: a release 0.1 s after the press still has clickCount 1 and barks; a release
            // after 0.3 s does not.
            if(clickCount > 0) {
                clickCount = 0;
                bark();
                // The else branch rolls again, giving a quick reset 40% of the time, a shock 48%
                // (0.6 × 0.8), and the bark alone 12%, freed by stopSniff after 0.35 s.
                if(Random.value <= 0.4f) {
                    // Also cancels blink and wag timers, so their flags are cleared to restart
                    // them.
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
                // Waits 0 to 3 whole seconds; because of the canAct check, barks and pets pause
                // wagging.
                int wait2 = Random.Range(0, 4);
                StartCoroutine(wag(wait2));
            }
        }

        // doPet sets isPetting, so the release that follows a pet ends it here.
        if(Input.GetMouseButtonUp(0) && isPetting) {
            isPetting = false;
           stopBrushPet();
        }

        if(canAct) {
            if (!doingAction) {
                doingAction = true;
                anim.SetLayerWeight(1, 1);
                animCopy.SetLayerWeight(1, 1);
                // Jump joins the list 40% of the time and roll 35%; the pick is uniform, e.g. 1 in
                // 5 when only jump is added.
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
        // Only while the pet is held: it stops all timers, fires EndPet on both animators and
        // frees the pet 0.8 s later.
        if(canAct == false) {
            StopAllCoroutines();
            blinked = false;
            wagging = false;

            anim.SetTrigger("EndPet");
            animCopy.SetTrigger("EndPet");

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
        // Does nothing while canAct is false; the caller's random follow-up still runs.
        if(canAct) {
            canAct = false;

            anim.SetLayerWeight(2, 1);
            animCopy.SetLayerWeight(2, 1);

            wagging = false;

            if(Random.value <= 0.35f) {
                anim.CrossFade("payattention", .1f);
                animCopy.CrossFade("payattention", .1f);
            }
            
            anim.Play("quickbark");
            animCopy.Play("quickbark");

            // Plays through the AudioManager singleton's AudioSource at volume scale 1.5.
            if(AudioManager.Instance.GetComponent<AudioSource>() != null) {
                
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(
                    sfxDogBark, 1.5f
                );
            }
            StartCoroutine(stopSniff(0.35f));
        }
    }

    /// <summary>
    /// Frees input without touching doingAction, so the current action continues.
    /// </summary>
    IEnumerator stopSniff(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        canAct = true;
    }

    public void doPet()
    {
        // Petting during a roll only ends the roll early, in place of the scheduled finish.
        if(rollingState == 2) {
            //abort rolling
            StopCoroutine(rollFinish);
            rollingState = 1;
            StartCoroutine(finishRoll(0.1f));
        } else {
            // A pet cancels all timers and holds canAct false until a button release reaches
            // stopBrushPet.
            if (canAct) {
                StopAllCoroutines();
                isPetting = true;
                canAct = false;
                blinked = false;
                wagging = false;

                doingAction = true;
                anim.CrossFade("displayhearts", 0.25f);
                animCopy.CrossFade("displayhearts", 0.25f);
                // Sitting takes priority over lying down when choosing the pet pose; idle is the
                // fallback.
                string nextAct = "idlepet";
                if (isSitting) {
                    nextAct = "sitpet";
                } else if(isLyingDown) {
                    nextAct = "liedownpet";
                }

                anim.CrossFade(nextAct, 0.25f);
                animCopy.CrossFade(nextAct, 0.25f);
            }
        }
    }

    void doAction(string action)
    {
        // During a roll, any request finishes the roll after 0.1 s, and the requested action is
        // dropped.
        if(rollingState == 2) {

            rollingState = 1;
            StartCoroutine(finishRoll(0.1f));

        } else if(action == "idle") {

            isSitting = false;
            isLyingDown = false;
            anim.CrossFade("idle", 0.25f);
            animCopy.CrossFade("idle", 0.25f);
            
            float next = Random.Range(0.25f, 5f);
            StartCoroutine(doneAction(next));

        } else if(action == "proudpuff") {

            isSitting = false;
            isLyingDown = false;
            anim.CrossFade("proudpuff", 0.1f);
            animCopy.CrossFade("proudpuff", 0.1f);

            StartCoroutine(doneAction(1.5f));

        } else if(action == "shock") {
            
            isSitting = false;
            isLyingDown = false;
            anim.CrossFade("shock", 0.1f);
            animCopy.CrossFade("shock", 0.1f);
            StartCoroutine(doneAction(0.5f));

        } else if(action == "sit") {

            // Asking to sit while already seated plays the paw gesture instead.
            if(isSitting) {
                anim.CrossFade("sitpointpaw", .25f);
                animCopy.CrossFade("sitpointpaw", .25f);
            } else {
                isLyingDown = false;
                isSitting = true;
                anim.CrossFade("sit", 0.25f);
                animCopy.CrossFade("sit", 0.25f);
            }

            float next = Random.Range(0.25f, 5f);
            StartCoroutine(doneAction(next));

        } else if(action == "liedown") {

            isLyingDown = true;
            isSitting = false;
            doLieDown();

        } else if(action == "rollaround") {

            anim.CrossFade("startroll", 0.1f);
            animCopy.CrossFade("startroll", 0.1f);

            // doingAction stays set until finishRoll's doneAction, so no new action starts
            // mid-roll.
            rollingState = 2;

            float next = Random.Range(2f, 6.3f);
            rollFinish = StartCoroutine(finishRoll(next));
        } else if (action == "jump") {
            anim.CrossFade("smalljump", 0.15f);
            animCopy.CrossFade("smalljump", 0.15f);

            StartCoroutine(doneAction(0.5f));
        }
    }

    /// <summary>
    /// After the wait, it starts the finish animation, clears rollingState after 0.25 s, and frees
    /// the pet after 1.4 to 4.3 s.
    /// </summary>
    IEnumerator finishRoll(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);

        anim.CrossFade("finishroll", 0.1f);
        animCopy.CrossFade("finishroll", 0.1f);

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
        animCopy.CrossFade("liedown", 0.25f);

        // The int overload gives 5 to 11 whole seconds.
        float next = Random.Range(5,12);
        StartCoroutine(doneAction(next));
    }

    IEnumerator gainEnergy(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        doLieDown();
    }

    /// <summary>
    /// Each action path ends here; every pending call sets both flags when it fires.
    /// </summary>
    IEnumerator doneAction(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        canAct = true;
        doingAction = false;
    }

    IEnumerator blink(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        anim.SetTrigger("Blink");
        animCopy.SetTrigger("Blink");
        blinked = false;
    }

    IEnumerator wag(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        // One random weight is applied to layer 2 of both animators, so their wags match.
        float wagIntensity = Random.Range(0f, 1f);
        anim.SetLayerWeight(2, wagIntensity);
        animCopy.SetLayerWeight(2, wagIntensity);
        wagging = false;
    }
}
