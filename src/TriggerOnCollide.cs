using UnityEngine;

/// <summary>
/// This script sets a trigger on the animator when some other trigger hits one in this object, named 'triggerName'
/// </summary>
[RequireComponent(typeof(Animator))]
public class TriggerOnCollide : MonoBehaviour 
{
    [SerializeField] string triggerName;

    Animator animator;

    /// <summary>
    /// Set trigger method onTriggerEnter
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerEnter2D(Collider2D other)
    {
        // The animator is fetched on the first contact and cached after that.
        if (animator == null)
            animator = GetComponent<Animator>();

        // Any 2D trigger contact sets the named trigger, whatever the other collider is.
        animator.SetTrigger(triggerName);
    }
}
