/*
 * A pooled coin effect. Activate attaches it to a parent and copies the parent's layer. Collect
 * emits one particle burst and waits for the animator's Collect state to end before running the
 * callback. Refresh plays an end animation, then clears particles, deactivates the object and
 * hands it back to PoolingManager.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoinsVFX : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Animator animator;
    [SerializeField] private ParticleSystem collectPS;

    [Header("Settings")]
    [SerializeField] private Vector2 particleCollectRange;

    public Animator Animator
    {
        get { return animator; }
    }

    public ParticleSystem CollectPS
    {
        get { return collectPS; }
    }

    public Vector2 ParticleCollectRange
    {
        get { return particleCollectRange; }
    }

    public void Activate(GameObject parent)
    {
        // Passing false keeps local values, which are then reset: no offset and no rotation.
        transform.SetParent(parent.transform, false);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        gameObject.layer = parent.layer;

        // The array includes this object and inactive children, so everything takes the parent's
        // layer.
        Transform[] trans = transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < trans.Length; i++)
        {
            trans[i].gameObject.layer = gameObject.layer;
        }

        gameObject.SetActive(true);
    }

    public void Collect(float capacity, Action callback = null)
    {
        // Capacity is clamped to 0..1, interpolated across the range, then truncated to short. A
        // range of (10, 50) with capacity 0.5 gives a burst of 30.
        TriggerCollect((short)Mathf.Lerp(ParticleCollectRange.x, ParticleCollectRange.y, Mathf.Clamp01(capacity)), callback);
    }

    public void Collect(short burstSize, Action callback = null)
    {
        TriggerCollect(burstSize, callback);
    }

    private void TriggerCollect(short burstSize, Action callback = null)
    {
        collectPS.gameObject.SetActive(true);
        var emission = collectPS.emission;
        // Replaces any existing bursts with one burst whose min and max are equal, so the count is
        // exact.
        emission.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst() { minCount = burstSize, maxCount = burstSize } });
        StartCoroutine(CR_WaitForCollect(callback));
    }

    public void Refresh()
    {
        // Coroutines cannot start on an inactive object, so an inactive effect is released at once
        // without the animation.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(CR_Refresh());
        }
        else
        {
            RefreshComplete();
        }
    }

    private void RefreshComplete()
    {
        if (collectPS != null)
        {
            collectPS.Clear();
        }
        gameObject.SetActive(false);
        PoolingManager.Instance.ReleaseManually(gameObject);
    }

    private IEnumerator CR_Refresh()
    {
        animator.SetTrigger("RefreshTrig");
        // Waiting to enter End and then to leave it keeps the second wait from passing before the
        // trigger takes effect.
        yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("End"));
        yield return new WaitWhile(() => animator.GetCurrentAnimatorStateInfo(0).IsName("End"));
        RefreshComplete();
    }

    private IEnumerator CR_WaitForCollect(Action callback)
    {
        animator.SetTrigger("CollectTrig");
        // Same enter-then-leave wait as in refresh, so the callback runs after the Collect state
        // has played.
        yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Collect"));
        yield return new WaitWhile(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Collect"));
        callback?.Invoke();
    }
}
