/*
 * Runs a tutorial, tracked by a step number, in which the car slows at drift points and the player
 * must hold and then release a touch to drift through two turns. DetectDriftPoint, called from
 * outside, moves steps 0 and 4 to the hold prompt. Update advances on a hold (1→2, 5→6) and
 * rewinds an early release (2→1, 6→5). On a release after a finished drift (3, 7), it locks input
 * and arms the next drift after a short delay. Handlers attached to CarTutorial move step 2 to 3
 * and step 6 to 7, sharing the step counter and the drift flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake and read through the instance property.
    /// </summary>
    private static TutorialManager _instance;
    public GameObject tapToStartObj;
    public PlayerMovement carMove;
    public Text tutorialText;
    public CameraFollow cameraFollow;
    public GameObject winPanel;
    public InputType inputType;
    public GameObject screenBlock;
    public DriftPoint circleDrift;
    public GameObject firstCircleWay;
    public GameObject lastCircleWay;
    public DriftPoint[] driftPoints;
    public Vector2 carVecShouldGo = Vector2.right;
    CarTutorial carTutorial;
    float currentSpeed;
    public int step;
    bool firstTouched;
    /// <summary>
    /// While false, Update ignores all input. It is cleared by each completed release and set again
    /// by DetectDriftPoint at step 4.
    /// </summary>
    bool continueTutorial = true;
    private const string TOUCH_AND_HOLD = "Touch and hold!!";
    private const string KEEP_TOUCH = "Keep Touch!!";
    private const string RELEASE_TOUCH = "Release Touch";
    public static TutorialManager instance
    {
        get
        {
            return _instance;
        }
    }
    private void Awake()
    {
        _instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // Added at runtime; its finish actions and drift fields are how the steps below learn a
        // drift has ended and arm the next one.
        carTutorial = carMove.gameObject.AddComponent<CarTutorial>();
        carTutorial.detectDrift = true;
        tutorialText.transform.DOScale(1.1f, .5f).SetLoops(-1, LoopType.Yoyo);

        SoundManager.instance.PlaySongAtLevel(1, false);
    }

    // Update is called once per frame
    void Update()
    {
        if (!continueTutorial)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0)) //first touch
        {
            if (!firstTouched)
            {
                tapToStartObj.SetActive(false);
                firstTouched = true;
            }
        }
        if (Input.GetMouseButton(0))
        {
            if (step == 1)
            {
                tutorialText.gameObject.SetActive(false);

                CarNormalSpeed();
                step += 1;
                // Holding makes the body dynamic again. The handler added below runs when
                // finishStepOneAction is invoked, moving step 2 to 3 and switching input to
                // endDrag.
                carTutorial.GetComponent<Rigidbody2D>().isKinematic = false;
                carTutorial.finishStepOneAction += () =>
                {
                    ShowTutorialText(RELEASE_TOUCH);
                    inputType = InputType.endDrag;
                    CarSlowSpeed();
                    step++;
                    carTutorial.detectDrift = false;
                };
            }
            if (step == 5) //second run
            {
                tutorialText.gameObject.SetActive(false);

                CarNormalSpeed();
                step += 1;
                carTutorial.GetComponent<Rigidbody2D>().isKinematic = false;
                carTutorial.finishStepFiveAction += () =>
                {
                    ShowTutorialText(RELEASE_TOUCH);

                    inputType = InputType.endDrag;
                    CarSlowSpeed();
                    step++;
                    carTutorial.detectDrift = false;
                };
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Step 3 is tested before step 2 in this block, and step stays 3 until the delayed
            // action runs, so a completed release never also triggers the rewind further down.
            if (step == 3)
            {
                tutorialText.gameObject.SetActive(false);

                CarNormalSpeed();

                continueTutorial = false;
                carMove.SetDirection(Vector2.right);
                inputType = InputType.none;
                screenBlock.gameObject.SetActive(true);
                // The step change waits 0.1 s while continueTutorial is false and the screen block
                // is up. The next DetectDriftPoint call then finds step 4 and reopens input.
                StartCoroutine(DependAction(.1f, () =>
                {
                    step += 1;
                    carTutorial.detectDrift = true;
                    carTutorial.driftDetectDistance = 3;
                    carVecShouldGo = Vector2.up;
                }));
                Singleton<MyFirebaseAnalytics>.Instance.LogEvent("passed_tutorial_1");
            }
            if (step == 7) //second run
            {
                tutorialText.gameObject.SetActive(false);

                CarNormalSpeed();

                continueTutorial = false;
                carMove.SetDirection(Vector2.up);
                inputType = InputType.none;
                screenBlock.gameObject.SetActive(true);
                StartCoroutine(DependAction(.1f, () =>
                {
                    step += 1;
                    carTutorial.detectDrift = true;
                    carTutorial.driftDetectDistance = 4;
                    carVecShouldGo = Vector2.left;
                }));
                Singleton<MyFirebaseAnalytics>.Instance.LogEvent("passed_tutorial_2");

            }
            //other case
            if (step == 2)
            {
                CarSlowSpeed();
                ShowTutorialText(KEEP_TOUCH);
                // An early release rewinds to step 1. Nulling the action drops the handler added
                // at step 1, so the next hold does not stack a second one. Making the body
                // kinematic with zero spin stops the car turning.
                carTutorial.finishStepOneAction = null;
                carTutorial.GetComponent<Rigidbody2D>().isKinematic = true;
                carTutorial.GetComponent<Rigidbody2D>().angularVelocity = 0;
                step--;
            }
            if (step == 6) //second run
            {
                CarSlowSpeed();
                ShowTutorialText(KEEP_TOUCH);
                carTutorial.finishStepFiveAction = null;
                carTutorial.GetComponent<Rigidbody2D>().isKinematic = true;
                carTutorial.GetComponent<Rigidbody2D>().angularVelocity = 0;
                step--;
            }
        }


    }
    IEnumerator DependAction(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();

    }
    public void DetectDriftPoint()
    {
        // Only steps 0 and 4 react here; each prompts a hold and advances to the odd step that
        // Update waits on.
        if (step == 0)
        {
            inputType = InputType.touch;
            CarSlowSpeed();

            ShowTutorialText(TOUCH_AND_HOLD);
            screenBlock.SetActive(false);
            step++;
        }
        if (step == 4)
        {
            inputType = InputType.touch;
            CarSlowSpeed();
            ShowTutorialText(TOUCH_AND_HOLD);
            screenBlock.SetActive(false);
            // Re-enables Update, which the step 3 release turned off. At step 0 the flag is still
            // true from its initializer.
            continueTutorial = true;

            step++;
        }
    }
    void CarSlowSpeed()
    {
        // Tiny speed used while the tutorial waits for input; CarNormalSpeed restores 1000.
        carMove.SetSpeed(.001f);
    }
    void CarNormalSpeed()
    {
        carMove.SetSpeed(1000f);
    }
    public void ShowTutorialText(string text)
    {
        tutorialText.text = text;
        tutorialText.gameObject.SetActive(true);
    }
    public void EndTutorial()
    {
        // Camera following stops before the win panel shows, and music stops only if a
        // SoundManager instance exists.
        cameraFollow.active = false;
        winPanel.SetActive(true);
        if (SoundManager.instance)
        {
            SoundManager.instance.StopMusic();
        }
    }
    public void LoadTutorialScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void LoadHomeScene()
    {
        Singleton<TransitionScene>.Instance.ChangeScene("Menu");
    }
}
