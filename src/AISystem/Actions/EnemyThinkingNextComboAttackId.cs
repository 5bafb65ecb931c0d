/*
 * Looks up the normal attack for the combo step held in the combo-count parameter and writes its
 * skill id into the attack-id parameter. Both parameters must be IntParameters and the owner a
 * Player; otherwise it finishes with nothing written.
 */
namespace AISystem.Actions
{
    using UnityEngine;

    [System.Serializable]
    [Category("Character")]
    public class EnemyThinkingNextComboAttackId : BaseAction
    {
        [StoreParameter(true, typeof(IntParameter))]
        public string attackIdIntParameter;

        [StoreParameter(true, typeof(IntParameter))]
        public string comboCountIntParameter;

        public override void OnEnter()
        {
            var attackId = owner.GetParameter(attackIdIntParameter);
            if (null == attackId) { Finish(); return; }
            var attackIdIp = attackId as IntParameter;
            if (null == attackIdIp) { Finish(); return; }
            var comboCount = owner.GetParameter(comboCountIntParameter);
            if (null == comboCount) { Finish(); return; }
            var comboCountIp = comboCount as IntParameter;
            if (null == comboCountIp) { Finish(); return; }
            var go = owner.gameObject;
            if (null == go) { Finish(); return; }
            var ch = go.GetComponent<Character>();
            if (null == ch) { Finish(); return; }
            var p = ch as Player;
            if (null == p) { Finish(); return; }

            // A count at or past ComboNum ends the combo, e.g. ComboNum 3 allows steps 0–2. The
            // count is only read here, never advanced, and a skill id of 0 leaves the attack id
            // unchanged.
            if (p.ComboNum <= comboCountIp.Value) { Finish(); return; }
            var skillId = p.GetNormalAttackSkillId(comboCountIp.Value);
            if (skillId == 0) { Finish(); return; }
            attackIdIp.Value = skillId;
            Finish();
        }
    }
}
