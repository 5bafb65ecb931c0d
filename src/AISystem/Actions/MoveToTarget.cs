/*
 * Asks the owner's Character to move to its own target using the path-finding, forced-run and
 * stop-distance settings, and finishes at once whether or not a Character is present.
 */
namespace AISystem.Actions
{
    using System;
    using UnityEngine;

    [System.Serializable]
    [Category("Character")]
    public class MoveToTarget : BaseAction
    {
        public bool isUsePathFinding;
        public bool isForcedRun;
        public float stopDistance;

        public override void OnEnter()
        {
            var go = owner.gameObject;
            var ch = go.GetComponent<Character>();
            if (null != ch)
            {
                ch.MoveToTarget(isUsePathFinding, isForcedRun, stopDistance);
            }
            Finish();
        }
    }
}
