/*
 * Flies a pooled trail from a start point to a target along a steered path, then bursts a pooled
 * firework there and shows a pooled word score. Init stores the burst callback and starts the
 * coroutine, which invokes that callback with the score at the moment of the burst. The coroutine
 * then waits for the word score time and for the firework particles to end. Finally it deactivates
 * the firework and this object and sets IsComplete, so callers can poll for the end.
 */
using System;
using System.Collections;
using MivoNor.Audio;
using MivoNor.Utils;
using UnityEngine;

public class BonusScoreFirework : MonoBehaviour
{
    #region References
    [Header("References")]
    [SerializeField] private GameObject trailPrefab;
    [SerializeField] private GameObject fireworksPrefab;
    [SerializeField] private GameObject wordScorePrefab;
    [SerializeField] private SoundHelper2D fireworkLaunchSound;
    [SerializeField] private SoundHelper2D fireworkExplodeSound;
    #endregion

    #region Privates
    private Vector3 velocity;
    private GameObject trailGo;
    private GameObject fireworksGo;
    private Action<int> onBurst;
    #endregion

    #region Settings
    [Header("Settings")]
    [SerializeField] private float wordScoreTTL = 0.5f;
    [SerializeField] private float trailSpeed = 10f;
    [SerializeField] private float maxRotation = 1f;
    #endregion

    #region Accessors
    public bool IsComplete { get; set; }
    #endregion

    #region Public Functions
    public void Init(Vector3 startPosition, Vector3 targetPosition, int score, Action<int> onBurst)
    {
        this.onBurst = onBurst;
        StartCoroutine(CR_MoveToTarget(startPosition, targetPosition, score));
    }

    private IEnumerator CR_MoveToTarget(Vector3 startPosition, Vector3 targetPosition, int score)
    {
        IsComplete = false;

        //create trail
        trailGo = MonoSingleton<PoolingManager>.Instance.GetNextInactive(trailPrefab, true);
        //parent trail to this object
        trailGo.transform.SetParent(transform);
        //set position to begin
        trailGo.transform.position = startPosition;
        //reset scale
        trailGo.transform.localScale = Vector3.one;
        //activate
        trailGo.SetActive(true);

        fireworkLaunchSound.Play();

        // The trail starts in a random direction, with a length of up to 1 in the XY plane and z
        // at 0, so each launch curves differently before it turns toward the target.
        velocity = UnityEngine.Random.insideUnitCircle;
        yield return new WaitForEndOfFrame();

        //as long as we haven't reached the target
        while (Vector3.Distance(trailGo.transform.position, targetPosition) > 0.05f)
        {
            //apply our velocity/direction
            trailGo.transform.position += velocity * trailSpeed * Time.deltaTime;
            //steer towards the target
            Vector3 targetVector = targetPosition - trailGo.transform.position;
            // Velocity is pulled toward the raw offset to the target, changing by at most
            // maxRotation per frame. As that offset shrinks, the velocity it is pulled toward
            // shrinks too, so the trail slows as it closes in. The loop ends once the trail is
            // within 0.05 units of the target.
            velocity = Vector3.MoveTowards(velocity, targetVector, maxRotation);

            yield return new WaitForEndOfFrame();
        }

        trailGo.SetActive(false);

        //turn on fireworks at target
        fireworksGo = MonoSingleton<PoolingManager>.Instance.GetNextInactive(fireworksPrefab, true);
        fireworksGo.transform.SetParent(transform);
        fireworksGo.transform.position = targetPosition;
        fireworksGo.transform.localScale = Vector3.one;
        fireworksGo.SetActive(true);
        var ps = fireworksGo.GetComponentInChildren<ParticleSystem>();

        //reveal word score at target; set as parent, delay, and display text
        fireworkExplodeSound.Play();
        var wordScore = MonoSingleton<PoolingManager>.Instance.GetNextInactive(wordScorePrefab, true).GetComponent<WordScore>();
        wordScore.gameObject.transform.SetParent(transform);
        wordScore.gameObject.transform.position = targetPosition;
        wordScore.gameObject.transform.localScale = Vector3.one;
        wordScore.gameObject.SetActive(true);
        wordScore.Init(score, wordScoreTTL);

        //invoke bursted
        onBurst?.Invoke(score);

        // Both waits must pass before the pooled firework is released by deactivating it: first at
        // least wordScoreTTL seconds, then until the firework's child particle system is no longer
        // alive.
        yield return new WaitForSeconds(wordScoreTTL);
        yield return new WaitWhile(() => ps.IsAlive());

        fireworksGo.SetActive(false);
        gameObject.SetActive(false);
        IsComplete = true;
    }
    #endregion
}
