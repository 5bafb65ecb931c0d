/*
 * Plays an approach animation when the user-controlled player enters the trigger, and a depart
 * animation once they have left. isPlayerInside tracks presence, isAnimationPlaying keeps Approach
 * from replaying, and only one waiting coroutine is kept at a time.
 */
using UnityEngine;
using System.Collections;

public class Fountain : ApproachEventObjectBase
{
    private const float PlayTime = 3;

    public bool isAnimationPlaying = false;

    public bool isPlayerInside = false;

    private Coroutine handleCoroutine = null;

    protected override void OnTriggerEnter(Collider collider)
    {
        if (!IsPlayerControlledByUser(collider))
        {
            return;
        }

        isPlayerInside = true;

        if (isAnimationPlaying)
        {
            return;
        }

        PlayAnimApproach();
    }

    protected void OnTriggerExit(Collider collider)
    {
        if (!isAnimationPlaying)
        {
            return;
        }

        if (!IsPlayerControlledByUser(collider))
        {
            return;
        }

        isPlayerInside = false;

        if (handleCoroutine != null)
        {
            StopCoroutine(handleCoroutine);
        }

        handleCoroutine = StartCoroutine(WaitForDepartAndPlayAnimDepart());
    }

    private void PlayAnimApproach()
    {
        animator.SetTrigger("Approach");
        isAnimationPlaying = true;
    }

    private void PlayAnimDepart()
    {
        animator.SetTrigger("Depart");
        isAnimationPlaying = false;
    }

    /// <summary>
    /// Waits in 3-second steps until the player is outside. Leaving and re-entering within a step
    /// sets isPlayerInside again, so Depart waits at least another 3 seconds.
    /// </summary>
    private IEnumerator WaitForDepartAndPlayAnimDepart()
    {
        do
        {
            yield return new WaitForSeconds(PlayTime);
        } while (isPlayerInside);

        PlayAnimDepart();

        handleCoroutine = null;
    }
}
