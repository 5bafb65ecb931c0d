/*
 * Drives a player character through each frame and builds its combat stats, weapon models, shadows
 * and animations. Start wires up the team, the network controller, the weapon shaders and the
 * outline, then fires OnStart. Update ticks the ground, shield, just-guard and skill-touch states
 * in a fixed order. Damage chooses among the outcomes of a hit before base.Damage applies it, and
 * SuccessJustGurd pays out SP, HP and a counter hit. SetupWeapon must run before the motion
 * methods that read EquipWeapon.type directly, because those methods have no Sword fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{
    /// <summary>
    /// Adds the lone-wolf bonus only when the player is effectively alone. The test differs by
    /// mode: 2-player coop, 4-player coop, or solo.
    /// </summary>
    private void AddLoneWolfUp(PassiveSkill ps)
    {
        if (!ps.HasLoneWolfUp)
            return;

        // Stays false unless the mode branch below proves the player is alone. A false value
        // leaves every stat untouched.
        bool result = false;

        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
        {
            // In 2-player coop, this counts the stock cards that share this unit's card ucId. The
            // result decides whether the player's own hand or the buddy's unit list is checked for
            // a single unit.
            int selectAllyUnitCount = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == this.unit.Card.ucId).Count();
            bool isSameAllyExist = selectAllyUnitCount > 0;
            if (isSameAllyExist)
                result = (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count == 1);
            else
                result = (Singleton<CoopManager>.I.buddyInfo.UnitParams.Length == 1);
        }
        else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
        {
            // Counts only slots that are APPLIED and have both a clientInfo and a UnitParam. The
            // bonus applies when exactly one such slot exists.
            int count = 0;
            // Checks exactly four slots, so SlotList must hold at least four entries in 4-player
            // coop.
            for (int i = 0; i < 4; i++)
            {
                if (Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
                    continue;
                var clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                if (clientInfo == null)
                    continue;
                var unitParam = clientInfo.UnitParam;
                if (unitParam == null)
                    continue;

                count++;
            }
            result = (count == 1);
        }
        else
        {
            // The flag is true when no hand unit shares this card's UcId. The single-hand-unit
            // check runs only when the flag is false, meaning at least one match exists. Otherwise
            // result stays false.
            bool isSameAllyExist = (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Where(x => x.UcId == this.unit.Card.UcId).Count()) == 0;
            if (!isSameAllyExist)
                result = (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count == 1);
        }

        if (!result)
            return;

        // A ValueType that is neither Value nor Rate adds nothing.
        switch (ps.ValueType)
        {
            case (int)Refer.ValueType.Value:
                {
                    this.hpUpValue += ps.LoneWolfUpHp;// ValueType = 値
                    this.spUpValue += ps.LoneWolfUpSp;
                    this.atkUpValue += ps.LoneWolfUpAtk;
                    this.defUpValue += ps.LoneWolfUpDef;
                    this.hitUpValue += ps.LoneWolfUpHit;
                    break;
                }
            case (int)Refer.ValueType.Rate:
                {
                    // Rate entries are stored as whole percents, so a LoneWolfUpAtk of 20 adds 0.2
                    // to atkUpRate.
                    this.hpUpRate += ps.LoneWolfUpHp / 100f;// ValueType = %
                    this.spUpRate += ps.LoneWolfUpSp / 100f;
                    this.atkUpRate += ps.LoneWolfUpAtk / 100f;
                    this.defUpRate += ps.LoneWolfUpDef / 100f;
                    this.hitUpRate += ps.LoneWolfUpHit / 100f;
                    break;
                }
        }
    }

    /// <summary>
    /// Returns true only when card_id matches either of the skill's two partner ids. Zero and
    /// negative ids never match, so an unset id of 0 on either side cannot enable the bonus.
    /// </summary>
    private bool isEnableParameterUpWithCharaCardId(PassiveSkill ps, int card_id)
    {
        if (0 < card_id)
        {
            if (ps.ParameterUpWithCharaID1 == card_id ||
                ps.ParameterUpWithCharaID2 == card_id)
            {
                return true;
            }
        }

        return false;
    }

    public override void RecoverAllAbnormalStatus()
    {
        // The mental-upsage hit count is cleared before the base recovery runs.
        ResetMentalUpsageAtkHitCount();
        base.RecoverAllAbnormalStatus();
    }

    public override void SetupHpBar()
    {
        base.SetupHpBar();

        if (this.hpBar != null)
        {
            // The first argument passed to SetupLevel is false here and true for the boss bar
            // below.
            this.hpBar.SetupLevel(false, this.unit.Card.level);
            if (this.hpBossBar != null)
            {
                // Reads stageEnemyData without a null check, so a boss bar requires stage enemy
                // data whose monsterId exists in MonsterTable.
                var enemyMonsterData = MonsterTable.Datas[this.stageEnemyData.param.monsterId].monsterName;
                this.hpBossBar.SetupBossStatus(true, this.unit.Card.level, enemyMonsterData);
            }
        }
    }

    public void SetupName(string name)
    {
        // Without a UIManager, no name label is created and nameOverhead keeps its previous value.
        if (!Singleton<UIManager>.IsValid())
        {
            return;
        }
        UnityEngine.Object original = UnityEngine.Resources.Load("UI/Prefabs/UI_Name");
        this.nameOverhead = (UnityEngine.Object.Instantiate(original) as GameObject).GetComponent<UI_Name>();
        this.nameOverhead.parent = this;
        // Reparents the label under the HP bar panel so it follows the bar. The scale is then
        // reset so the label is not distorted by the panel's scale.
        this.nameOverhead.transform.parent = this.hpBarParentPanel.transform;
        this.nameOverhead.transform.localScale = Vector3.one;
        this.nameOverhead.nameLabel.text = name;
    }

    private void OnEnable()
    {
        // Rebuilds the sensor area each time the component is enabled, not only at Start.
        SetupSensorArea();
    }

    protected override void Start()
    {
        base.Start();

        // A player spawned from PVP stage enemy data becomes an NPC on team 0 targeting id 1. Its
        // HP bar takes team 0's color.
        if (this.stageEnemyData != null && this.stageEnemyData.data.stageParam == StageTable.StageParamType.PVP)
        {
            this.TeamID = 0;
            this.TargetId = 1;
            this.IsNPC = true;

            this.hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[this.TeamID];
        }

        SetupShadow(0.2f);

        ShieldRecoverRate = Singleton<GlobalDataManager>.I.m_Player.info.shieldRecoverRate;

        // In coop, a character that has no controller gets a NetworkController. Update later
        // relies on this when it checks whether the controller is a UserController.
        if (Singleton<CoopManager>.I.IsCoop && this.controller == null)
        {
            this.controller = this.gameObject.AddComponent<NetworkController>();
        }

        SetupDefaultShader();

        if (this.EquipWeapon != null)
        {
            if (null != this.EquipWeapon.model)
            {
                // Weapon renderers are removed from toonRenderers, so code that walks that list
                // leaves the weapon alone. The weapon's materials are handled below instead.
                var weaponRenderers = this.EquipWeapon.model.GetComponentsInChildren<Renderer>();
                foreach (var r in weaponRenderers)
                {
                    this.toonRenderers.Remove(r);
                }

                Renderer[] renderers = this.EquipWeapon.model.GetComponentsInChildren<MeshRenderer>();
                foreach (var r in renderers)
                {
                    Material mat = r.sharedMaterial;
                    // Only renderers whose shared material is not a toon material are processed.
                    // For each of their per-renderer materials, toon ones get the default shader
                    // and every one gets the default outline color.
                    if (!Singleton<GraphicsManager>.I.IsToonRenderesMaterial(mat))
                    {
                        foreach (var m in r.materials)
                        {
                            mat = m;
                            if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(mat))
                            {
                                mat.shader = GetDefaultShader();
                            }
                            mat.SetColor("_OutlineColor", defaultOutlineColor);
                        }

                    }
                }
            }

            // Repeats the same shader and outline handling for the second model used by two-handed
            // weapon types.
            if (null != this.EquipWeapon.model2)
            {
                var weaponRenderers = this.EquipWeapon.model2.GetComponentsInChildren<Renderer>();
                foreach (var r in weaponRenderers)
                {
                    this.toonRenderers.Remove(r);
                }

                Renderer[] renderers = this.EquipWeapon.model2.GetComponentsInChildren<MeshRenderer>();
                foreach (var r in renderers)
                {
                    Material mat = r.sharedMaterial;
                    if (!Singleton<GraphicsManager>.I.IsToonRenderesMaterial(mat))
                    {
                        foreach (var m in r.materials)
                        {
                            mat = m;
                            if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(mat))
                            {
                                mat.shader = GetDefaultShader();
                            }

                            mat.SetColor("_OutlineColor", defaultOutlineColor);
                        }


                    }
                }
            }

            // Scales the just-touch window by the rate. For example, a limit of 0.5 with
            // JustTouchTimeUpRate 0.2 becomes 0.6. This runs only when a weapon is equipped, and
            // it compounds if Start runs again.
            this.justTouchAttackLimit += this.justTouchAttackLimit * JustTouchTimeUpRate;
        }

        // OptionNode is optional. When present, it is activated.
        this.optionNode = this.myTransform.FindChild("OptionNode");
        if (this.optionNode != null)
        {
            this.optionNode.gameObject.SetActive(true);
        }

        if (OnStart != null)
            OnStart();
    }

    public void SetupWeapon(WeaponModel.Param sourceParam)
    {
        // Removes the old weapon first, so a character never holds two weapon models.
        this.CleanupWeapon();

        this.EquipWeapon = new Weapon();
        this.EquipWeapon.SetupParameter(sourceParam);
        this.PostSetupWeapon();
    }

    public override void SetupWeapon(int id)
    {
        this.CleanupWeapon();

        this.EquipWeapon = new Weapon();
        this.EquipWeapon.SetupModel(id);
        // The weapon type is the id's ten-thousands part, found by integer division. For example,
        // id 30012 gives 3.
        this.EquipWeapon.type = (Refer.WeaponType)(id / 10000);
        this.PostSetupWeapon();
    }

    private void PostSetupWeapon()
    {
        // Without a model, only the user link is set. Attachment, layer and transform setup are
        // skipped.
        if (EquipWeapon.model)
        {
            // Every listed type puts the main model in the right hand except Bow, which uses the
            // left hand. Glove and DoubleSword also put model2 in the left hand, so those types
            // require model2.
            switch (this.EquipWeapon.type)
            {
                case Refer.WeaponType.Sword:
                    this.EquipWeapon.model.transform.parent = this.attachHandR;
                    break;
                case Refer.WeaponType.Bow:
                    this.EquipWeapon.model.transform.parent = this.attachHandL;
                    break;
                case Refer.WeaponType.Spear:
                    this.EquipWeapon.model.transform.parent = this.attachHandR;
                    break;
                case Refer.WeaponType.Rod:
                    this.EquipWeapon.model.transform.parent = this.attachHandR;
                    break;
                case Refer.WeaponType.Glove:
                    this.EquipWeapon.model.transform.parent = this.attachHandR;
                    this.EquipWeapon.model2.transform.parent = this.attachHandL;
                    break;
                case Refer.WeaponType.Axe:
                    this.EquipWeapon.model.transform.parent = this.attachHandR;
                    break;
                case Refer.WeaponType.DoubleSword:
                    this.EquipWeapon.model.transform.parent = this.attachHandR;
                    this.EquipWeapon.model2.transform.parent = this.attachHandL;
                    break;
                case Refer.WeaponType.RiderLance:
                    this.EquipWeapon.model.transform.parent = this.attachHandR;
                    break;
                default:
                    break;
            }

            if (EquipWeapon.type == Refer.WeaponType.Glove)
            {
                this.EquipWeapon.model2.gameObject.layer = this.gameObject.layer;
                this.EquipWeapon.model2.transform.localPosition = Vector3.zero;
                this.EquipWeapon.model2.transform.localRotation = Quaternion.identity;
                // The glove's left-hand copy is mirrored on X so the right-hand model serves as
                // both hands.
                this.EquipWeapon.model2.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else if (EquipWeapon.type == Refer.WeaponType.DoubleSword)
            {
                this.EquipWeapon.model2.gameObject.layer = this.gameObject.layer;
                this.EquipWeapon.model2.transform.localPosition = Vector3.zero;
                this.EquipWeapon.model2.transform.localRotation = Quaternion.identity;
                this.EquipWeapon.model2.transform.localScale = Vector3.one;
            }

            // Copies the character's layer and zeroes the local transform so the model sits
            // exactly on the hand attach point.
            this.EquipWeapon.model.gameObject.layer = this.gameObject.layer;
            this.EquipWeapon.model.transform.localPosition = Vector3.zero;
            this.EquipWeapon.model.transform.localRotation = Quaternion.identity;
            this.EquipWeapon.model.transform.localScale = Vector3.one;
        }

        this.EquipWeapon.user = this;
    }

    /// <summary>
    /// Safe to call with no weapon. It frees the model and clears EquipWeapon.
    /// </summary>
    public void CleanupWeapon()
    {
        if (this.EquipWeapon != null)
        {
            this.EquipWeapon.CleanupModel();
            this.EquipWeapon = null;
        }
    }

    public void ShowWeapon()
    {
        if (this.EquipWeapon != null)
        {
            if (null != this.EquipWeapon.model)
                this.EquipWeapon.model.SetActive(true);
            if (null != this.EquipWeapon.model2)
                this.EquipWeapon.model2.SetActive(true);
        }
    }

    public void HideWeapon()
    {
        if (this.EquipWeapon != null)
        {
            if (null != this.EquipWeapon.model)
                this.EquipWeapon.model.SetActive(false);
            if (null != this.EquipWeapon.model2)
                this.EquipWeapon.model2.SetActive(false);
        }
    }

    public override void SetupSensorArea()
    {
        float sensorRadius = this.GetSensorRadius();
        // A zero or negative radius means no sensor is built.
        if (sensorRadius <= 0f)
        {
            return;
        }
        // Builds a full 360-degree sensor in the first relationship's color.
        this.SetupSensorArea(Relationship.Infos[0].color, 360f, sensorRadius);
    }

    private void SearchShadows(Transform parent, ref List<GameObject> list)
    {
        // Names of body parts whose shadow objects SearchShadows collects.
        string[] words = new string[]
        {
            "Foot_R",
            "Foot_L",
            "Spine",
            "Hand_L",
            "Hand_R",
            "Head"
        };
        this.SearchShadows(words, parent, ref list);
    }

    private void SearchShadowRoot(Transform parent, ref List<GameObject> list)
    {
        string[] words = new string[]
        {
            "ShadowRoot",
            "Shadow(Clone)"
        };
        this.SearchShadows(words, parent, ref list);
    }

    public override GameObject SetupShadow(float radius)
    {
        // The shadow list is filled lazily on first use. If the search finds nothing, the list
        // stays empty and the search runs again on the next call.
        if (this.shadows.Count == 0)
        {
            this.SearchShadows(this.myTransform, ref this.shadows);
        }
        return base.SetupShadow(radius);
    }

    public void SetShadowVisible(bool isVisible)
    {
        if (this.shadows.Count == 0)
        {
            this.SearchShadows(this.myTransform, ref this.shadows);
        }
        // Toggles every cached shadow object. The list is found the same lazy way as in
        // SetupShadow.
        this.shadows.ForEach(delegate (GameObject x)
        {
            x.gameObject.SetActive(isVisible);
        });
    }

    public void SetShadowRootVisible(bool isVisible)
    {
        // Root shadows are cached in a separate list from the body-part shadows, so each setter
        // affects only its own group.
        if (this.rootShadows.Count == 0)
        {
            this.SearchShadowRoot(this.myTransform, ref this.rootShadows);
        }
        this.rootShadows.ForEach(delegate (GameObject x)
        {
            x.gameObject.SetActive(isVisible);
        });
    }

    protected override void Update()
    {
        base.Update();
        this.ControllWeapon();
        this.UpdateGroundAttribute();
        // Counters, timers, stats, regeneration and status ticks run only while an InGameManager
        // exists. Weapon trails and the ground attribute update always.
        if (Singleton<InGameManager>.IsValid())
        {
            this.UpdateCounter();
            this.UpdateNonTargetingTimer();
            this.UpdateParameter();
            this.UpdateHpRegeneration();
            this.UpdateNoDamage();
            this.UpdatePuppet();
            this.UpdateAttracted();
        }

        // While not broken, the shield regenerates by ShieldValueMax times ShieldRecoverRate per
        // second of 3D time. For example, a max of 100 at rate 0.1 over a frame of 0.016 adds
        // 0.16. The result is clamped to the range 0 to max.
        if (!IsShieldBreak)
        {
            if (ShieldValue < ShieldValueMax)
            {
                this.ShieldValueFloat += ((int)ShieldValueMax * (float)ShieldRecoverRate * Singleton<TimeManager>.I.DeltaTime3D);
                this.ShieldValueFloat = Mathf.Clamp(this.ShieldValueFloat, 0f, ShieldValueMax);
            }
        }

        // This runs after the regeneration step, so in the frame the break timer expires,
        // regeneration resumes on the next frame.
        if (IsShieldBreak)
        {
            ShieldBreakTime -= Singleton<TimeManager>.I.DeltaTime3D;

            if (ShieldBreakTime <= 0f)
            {
                ShieldBreakTime = 0f;
                IsShieldBreak = false;
            }
        }


        if (this.isShielding)
        {
            // The shield drops when a local or standalone player has lost its UserController. For
            // other players, it drops when coop is valid but the stage has been left.
            if (IsStandalone || IsOriginal)
            {
                var uc = controller as UserController;
                if (uc == null)
                {
                    SetShielding(false, true);
                }
            }
            else
            {
                if (Singleton<CoopManager>.IsValid() && !Singleton<CoopManager>.I.IsInStage())
                {
                    SetShielding(false, true);
                }
            }
        }

        this.UpdateShieldEffect();
        this.UpdateJustGurd();
        // At most one of the two skill-touch updates runs per frame, and the first takes
        // precedence.
        if (IsTouchableOnSkill)
        {
            this.UpdateTouchableStateOnSkill();
        }
        else if (IsTouchableOnSkill2)
        {
            UpdateTouchableStateOnSkill2();
        }

        // Cleared every frame, so it is true only in frames where the manual-direction check below
        // sets it.
        this.m_IsInOrderMove = false;

        if (this.controller != null && this.IsSkillPlaying && this.m_IsManualDirection)
        {
            UserController uc = this.controller as UserController;
            if (uc != null)
            {
                // Counts as a manual move only when the stick vector is longer than 1. A smaller
                // push still lets LookupTarget re-aim the skill.
                this.m_IsInOrderMove = uc.virtualStick.StickDirection.sqrMagnitude > 1f;
            }

            if (!this.m_IsInOrderMove)
            {
                this.LookupTarget();
            }
        }
    }

    public override void UpdatePosition()
    {
        // The position is saved before moving. When IsIgnoreMove is set, the character is put back
        // there and base movement is skipped.
        this.prevFramePosition = this.myTransform.position;
        if (this.IsIgnoreMove)
        {
            this.myTransform.position = prevFramePosition;
        }
        else
        {
            base.UpdatePosition();
        }
    }

    protected override void OnFallDown()
    {
        // Stage enemies use the base fall handling. Players are moved back to the stage start
        // point.
        if (this.stageEnemyData != null)
        {
            base.OnFallDown();
            return;
        }

        Vector3 pos = Vector3.zero;

        bool isPlayerStart = false;

        if (Singleton<StageManager>.IsValid())
        {
            Transform startTransform = Singleton<StageManager>.I.GetStartTransform(out isPlayerStart);
            if (startTransform != null)
            {
                // Lifts the target 0.01 above the start point. With no StageManager or no start
                // transform, pos stays at the world origin.
                pos = startTransform.position + Vector3.up * 0.01f;
            }
        }

        // Moves by the offset through the CharacterController rather than setting the transform
        // directly.
        this.characterController.Move(pos - base.transform.position);
    }

    protected override void LateUpdate()
    {
        // Skips the outline update outside play mode.
        if (!Application.isPlaying)
        {
            return;
        }
        base.LateUpdate();
        if (this.EquipWeapon != null)
        {
            if (null != this.EquipWeapon.model)
            {
                // Pushes the character's current outline size onto each toon-shaded weapon model
                // every frame, so weapon outlines track outLineSize.
                if (this.EquipWeapon.shaderType1 == GraphicsManager.ShaderType.Toon)
                {
                    EquipWeapon.renderer.material.SetFloat("_Outline", this.outLineSize);
                }
            }

            if (null != this.EquipWeapon.model2)
            {
                if (this.EquipWeapon.shaderType2 == GraphicsManager.ShaderType.Toon)
                {
                    EquipWeapon.renderer2.material.SetFloat("_Outline", this.outLineSize);
                }
            }
        }
    }

    public override string GetAnimePath()
    {
        return "Character/Animations/Player";
    }

    /// <summary>
    /// Puts the toon materials on an unlit shader, for a character shown on a screen without the stage's light.
    /// </summary>
    public void SetupUnlitShader()
    {
        Shader unlitShader = Shader.Find("Unlit/Texture");
        foreach (Renderer toonRenderer in this.ToonRenderers)
        {
            foreach (Material material in toonRenderer.materials)
            {
                material.shader = unlitShader;
            }
        }
    }

    private void UpdateGroundAttribute()
    {
        // Each early exit clears both flags. This ensures no slip or ground damage carries over
        // while there is no stage, no field, the stage is not in its playing state, or the
        // character is flying.
        if (!Singleton<StageManager>.IsValid())
        {
            this.isSlipping = false;
            this.isGroundDamaged = false;
            return;
        }
        if (Singleton<StageManager>.I.FieldModel == null)
        {
            this.isSlipping = false;
            this.isGroundDamaged = false;
            return;
        }
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            this.isSlipping = false;
            this.isGroundDamaged = false;
            return;
        }
        if (this.IsFlying())
        {
            this.isSlipping = false;
            this.isGroundDamaged = false;
            return;
        }
        Color32 attributeColor = Singleton<StageManager>.I.FieldModel.GetAttributeColor(this.myTransform.position.x, this.myTransform.position.z);
        
        // Standing on a damaging tile color deals one sure-hit box attack using the stage's atkId.
        // The isGroundDamaged latch then blocks further hits until groundDamageCounter runs out
        // one second later. If the atkId is missing from AttackTable, the latch still starts but
        // no hit is dealt.
        if (attributeColor.Equals(new Color32(200, 128, 255, 255)) || attributeColor.Equals(this._spPoisonColor))
        {
            if (!this.isGroundDamaged)
            {
                if (AttackTable.Datas.ContainsKey(Singleton<StageManager>.I.CurrentStage.data.atkId))
                {
                    AttackTable.Data data = AttackTable.Datas[Singleton<StageManager>.I.CurrentStage.data.atkId];
                    AttackCollision att = AttackCollision.CreateAttackBoxCollision(null, Singleton<StageManager>.I.FieldModel.gameObject, data, 0, base.transform.position, new Vector3(0.5f, 0.5f, 0.5f), string.Empty, 0.1f);
                    att.attack.IsSurehit = true;
                    this.BeHurt(base.gameObject, att);
                }
                this.isGroundDamaged = true;
                this.groundDamageCounter = 1f;
            }
        }
        // Slipping is re-evaluated every frame and is suppressed while teleporting or appearing.
        if (attributeColor.Equals(this.sripTileColor) && !this.IsTelepo() && !IsAppearing)
        {
            this.isSlipping = true;
        }
        else
        {
            this.isSlipping = false;
        }
        if (this.isGroundDamaged)
        {
            // The countdown starts in the same frame the latch is set, so the next hit can land
            // about one second after the previous one.
            this.groundDamageCounter -= Singleton<TimeManager>.I.DeltaTime3D;
            if (this.groundDamageCounter <= 0f)
            {
                this.isGroundDamaged = false;
                this.groundDamageCounter = 0f;
            }
        }
    }

    private void ControllWeapon()
    {
        if (this.EquipWeapon != null)
        {
            this.EquipWeapon.UpdateTrail();
        }
    }

    public override void Move()
    {
        // Each call builds a fresh move state from the current MoveSpeed and MoveDirection and
        // replaces the current state.
        PlayerStateMove state = new PlayerStateMove(this);
        state.Setup(this.MoveSpeed, this.MoveDirection, false);
        this.StateContext.SetState(state, true);
    }

    public void Idle()
    {
        this.Idle(false);
    }

    public override void Idle(bool isSkillWaitingMode)
    {
        base.Idle(isSkillWaitingMode);
    }

    public override void IdleFromAction(int skillId, float actionTimer)
    {
        base.IdleFromAction(skillId, actionTimer);
        return;
    }

    public void CounterIdle(float time)
    {
        // Opens a counter window of the given length. Damage consumes it on the next hit from a
        // Character.
        this.counterTime = time;
        this.counterEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.CounterIdle, base.transform);
        this.counterEffect.Parent = base.transform;
    }

    public void CounterStart()
    {
        // Starts the counter buff only when the buff flag is set and a buff handler is attached.
        if (this.hasCounterBuff && this.OnCounterBuff != null)
        {
            this.OnCounterBuff.OnBuffStart();
        }
    }

    public override void PlayMotionIdle()
    {
        base.PlayMotionIdle();

        // Falls back to Sword animations when no weapon is equipped.
        var weapon_type = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
            weapon_type = EquipWeapon.type;

        if (this.isCarrying() == true)
        {
            // Carrying has its own idle set, chosen by the motionType field, the weapon and
            // jobStyleScene.
            Motion.CrossFadeCarryIdle(base.animation, (int)motionType, weapon_type, this.jobStyleScene, ref this.currentAnimationName);
        }
        else
        {
            Motion.CrossFadeIdle(base.animation, (int)motionType, weapon_type, this.jobStyleScene, ref this.currentAnimationName);
        }
    }

    public override void PlayMotionIdleCharge()
    {
        base.PlayMotionIdleCharge();

        var weapon_type = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
            weapon_type = EquipWeapon.type;
        // A chargeMode of -1 selects the normal charge pose. Any other value selects the special
        // charge.
        if (chargeMode == -1)
            Motion.CrossFadeCharge(base.animation, weapon_type, this.jobStyleScene, ref this.currentAnimationName);
        else
            Motion.CrossFadeSpecialCharge(base.animation, weapon_type, this.jobStyleScene, ref this.currentAnimationName);
    }

    public override void PlayMotionIdleStun()
    {
        var weapon_type = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
            weapon_type = EquipWeapon.type;

        if (this.isCarrying() == true)
        {
            Motion.CrossFadeCarryIdle(base.animation, (int)motionType, weapon_type, this.jobStyleScene, ref this.currentAnimationName);
        }
        else
        {
            Motion.CrossFadeFaint(base.animation, weapon_type, this.jobStyleScene, ref this.currentAnimationName);
        }
    }

    public override void PlayMotionEmergencyDetour()
    {
        var weapon_type = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
            weapon_type = EquipWeapon.type;

        Motion.CrossFadeEmergencyDetour(base.animation, weapon_type, this.jobStyleScene, ref this.currentAnimationName);
    }

    public override void PlayMotionStepIn()
    {
        // Reads EquipWeapon.type directly, so a weapon must be set up before this runs.
        Motion.CrossFadeStepIn(base.animation, this.EquipWeapon.type, this.jobStyleScene, ref this.currentAnimationName);
    }

    public override void PlayMotionSkillWaiting()
    {
        Motion.CrossFadeSkillWaiting(base.animation, this.EquipWeapon.type, this.jobStyleScene, ref this.currentAnimationName);
    }

    public override void PlayMotionWalk()
    {
        base.PlayMotionWalk();

		// Uses the biped set when the unit or its card is missing. Otherwise, the card's own
		// motion type is used.
		int motionType = (int)CardModel.MotionType.BIPED;
		if (this.unit != null && this.unit.Card != null)
		{
			motionType = (int)this.unit.Card.motionType;
		}

        if (this.isCarrying() == true)
        {
            Motion.CrossFadeCarryWalk(base.animation, motionType, this.EquipWeapon.type, this.jobStyleScene, ref this.currentAnimationName);
        }
        else
        {
            Motion.CrossFadeWalk(base.animation, motionType, this.EquipWeapon.type, this.jobStyleScene, ref this.currentAnimationName);
        }
    }

    public override void PlayChargeWalk()
    {
        var weapon_type = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
            weapon_type = EquipWeapon.type;
        if (chargeMode == -1)
            Motion.CrossFadeChargeWalk(base.animation, weapon_type, this.jobStyleScene, ref this.currentAnimationName);
        else
            Motion.CrossFadeSpecialChargeWalk(base.animation, weapon_type, this.jobStyleScene, ref this.currentAnimationName);
    }

    public override void PlayMotionRun()
    {
        base.PlayMotionRun();

		int motionType = (int)CardModel.MotionType.BIPED;
		if (this.unit != null && this.unit.Card != null)
		{
			motionType = (int)this.unit.Card.motionType;
		}

        if (this.isCarrying() == true)
        {
            Motion.CrossFadeCarryRun(base.animation, motionType, this.EquipWeapon.type, this.jobStyleScene, ref this.currentAnimationName);
        }
        else
        {
            Motion.CrossFadeRun(base.animation, motionType, this.EquipWeapon.type, this.jobStyleScene, ref this.currentAnimationName);
        }
    }

    public override void PlayMotionDamage()
    {
        base.PlayMotionDamage();
        Motion.CrossFadeDamage(base.animation, this.EquipWeapon.type, this.jobStyleScene, ref this.currentAnimationName);
    }

    public override void PlayMotionWin()
    {
        // The win action is looked up by the common WIN motion type, variant 0, with the weapon
        // type and job style.
        string action_name = Motion.GetActionNameByType((int)Constant.Anime.CommonMotionType.WIN, 0, (int)this.EquipWeapon.type, this.jobStyleScene);
        this.PlayActionPath(action_name, ActingActionMode.Normal, false);
    }

	public void PlayMotionSwing()
	{
		string action_name = Motion.GetActionNameByType((int)Constant.Anime.CommonMotionType.SWING, 0, (int)this.EquipWeapon.type, this.jobStyleScene);
		this.PlayActionPath(action_name, ActingActionMode.Normal, false);
	}

    public void EndWinMotion()
    {
        if (!Singleton<StageManager>.IsValid()) return;
        // Signals the stage-clear state that the win motion has ended. Outside that state, the
        // call does nothing.
        StageManagerStateStageClear stageClearState = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStateStageClear;
        if (stageClearState == null) return;
        stageClearState.IsEndWinMotion = true;
    }

    public override void PlayMotionStandUp()
    {
        Motion.CrossFadeStandUp(base.animation, this.EquipWeapon.type, this.jobStyleScene, ref this.currentAnimationName);
    }

	public CharacterStateAction PlayEmotion(Refer.EmotionType emotionType, bool isVoice = true)
	{
		int cardMotionType = 0;
		int cardWeaponType = 0;
		string userName = string.Empty;
		// Any carried object is dropped before the emotion plays.
		if (this.isCarrying() == true)
		{
			this.RemoveCarrying();
		}

		if(this.unit != null)
		{
			userName = this.unit.Name;
			// In coop, the log name comes from the player's slot when the slot exists and has
			// client info. Otherwise, the unit's name is used.
			if (Singleton<CoopManager>.IsValid() == true && Singleton<CoopManager>.I.IsCoop == true
				&& this.PlayerSlotNo != -1 && Singleton<CoopManager>.I.SlotList.Length > this.PlayerSlotNo
				&& Singleton<CoopManager>.I.SlotList[this.PlayerSlotNo] != null)
			{
                var clientInfo = Singleton<CoopManager>.I.SlotList[this.PlayerSlotNo].clientInfo;
                if (clientInfo != null)
                {
					userName = clientInfo.userName;
				}
			}
		
			if(this.unit.Card != null)
			{
				cardMotionType = (int)this.unit.Card.motionType;
				cardWeaponType = (int)this.unit.Card.WeaponType;
			}
		}

        if (isVoice)
        {
            this.PlayEmotionVoice(emotionType);
        }

        if (Singleton<InGameManager>.IsValid())
        {
            Singleton<InGameManager>.I.AddEmotionLog(userName, emotionType);
        }

        // Emotion actions sit at common ids starting from 30. For example, emotion value 2 maps to
        // id 32. The action is played as cancelable.
        int id = 30 + (int)emotionType;
        string action_name = Motion.GetActionNameByCommon(id, cardMotionType, cardWeaponType, this.jobStyleScene);
        return this.PlayActionPath(action_name, ActingActionMode.IsCancelable, false);
    }

    private void PlayEmotionVoice(Refer.EmotionType emotionType)
    {
        Refer.EmotionType emotion = emotionType;
        // Emotions without a listed case play no voice.
        switch (emotion)
        {
            case Refer.EmotionType.Banzai:
                this.PlayVoice(SoundManager.VoiceType.Happy);
                break;

            case Refer.EmotionType.Bowing:
                this.PlayVoice(SoundManager.VoiceType.Greet1);
                break;

            case Refer.EmotionType.Distress:
                this.PlayVoice(SoundManager.VoiceType.Sad);
                break;

            case Refer.EmotionType.Dogeza:
                this.PlayVoice(SoundManager.VoiceType.Sad);
                break;

            case Refer.EmotionType.Handwaving:
                this.PlayVoice(SoundManager.VoiceType.Greet1);
                break;

            case Refer.EmotionType.HighFive:
                this.PlayVoice(SoundManager.VoiceType.Happy);
                break;
            default:
                break;
        }
    }

    protected override bool CurrentStateCanDie()
    {
        // A character with no current state cannot die.
        if (this.StateContext.CurrentState == null)
        {
            return false;
        }
        int id = this.StateContext.CurrentState.GetID();
        // The listed state ids block death. Any other state defers to the base rule.
        return id != 9 && id != 10 && id != 25 && id != 27 && id != 29 && base.CurrentStateCanDie();
    }

    protected override bool IsDuringSuperArmorAction()
    {
        bool isSuperArmor = base.IsDuringSuperArmorAction();
        if (!isSuperArmor)
        {
            // An active shield also counts as super armor, so shielded hits are treated the same
            // way.
            if (IsShieldActive())
            {
                isSuperArmor = true;
            }
        }
        return isSuperArmor;
    }

    public override int Damage(DamageData damage)
    {
        // The current shield is recorded before any early return, so even zero-damage results
        // carry it.
        damage.ShieldValue = ShieldValue;
        if (IsReturning || IsAppearing)
        {
            return 0;
        }
        // A hit from a Character during the counter window is turned into a counter attack on that
        // attacker. The window closes and no damage is taken.
        if (counterTime > 0f && damage.Attacker != null && damage.Attacker is Character)
        {
            SetTargetObject(damage.Attacker);
            CounterAttack();
            counterTime = 0f;
            return 0;
        }
        if (IsNoDamage && !damage.IsDestruct)
        {
            return 0;
        }
        // Slip damage bypasses the shield entirely.
        if (!damage.IsSlipDamage && IsShieldActive())
        {
            // A just guard against a Character cancels all damage and reports the shield as full.
            if (isJustGurdJudging && damage.Attacker is Character)
            {
                damage.IsShield = true;
                damage.IsJustGurd = true;
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
                damage.IsIgnoreDamage = true;
                damage.ShieldValue = ShieldValueMax;
            }
            else
            {
                // Raw damage is computed with IsShield cleared, then subtracted from the shield.
                // For example, a shield of 30 hit for 50 clamps to 0 and sets IsShieldBreak.
                damage.IsShield = false;
                int damageValue = CalculateDamage(damage);
                damage.IsShield = true;
                damage.ShieldValue = Mathf.Clamp(ShieldValue - damageValue, 0, ShieldValueMax);
                if (damage.ShieldValue <= 0)
                {
                    damage.IsShieldBreak = true;
                }
            }
        }
        if (hasGuard)
        {
            // Guard rolls in the range 0 to 1 against guardRate. A rate of 0.25 guards about one
            // hit in four by zeroing both damage values.
            float random = UnityEngine.Random.Range(0f, 1f);
            if (random < guardRate)
            {
                damage.IsGuard = true;
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
            }
        }
        return base.Damage(damage);
    }

    private void SuccessJustGurd(DamageData damage)
    {
        CachedObject cachedObject = Singleton<CachedObjectManager>.I.BorrowObject(UnityEngine.Resources.Load("Common/Prefabs/JustGuardFont") as GameObject);
        GameObject fontObject = cachedObject.gameObject;
        fontObject.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
        // Projects the character's 3D position to the screen and back into the 2D UI camera's
        // world space, so the text appears over the character. The z value is then pinned to
        // -0.05.
        Vector3 position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(this.myTransform.position));
        position.z = -0.05f;
        fontObject.transform.position = position;

        // Any previous just-guard effect is removed before the new one is created, so only one
        // exists.
        this.DeleteJustGurdEffect();
        this.m_JustGurdEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.JustGurd, this.myTransform);
        this.m_JustGurdEffect.Parent = this.myTransform;
        this.m_JustGurdEffect.LocalPosition = Vector3.zero;
        this.m_JustGurdEffect.isDependRotation = false;

        Singleton<SoundManager>.I.PlaySE(SoundManager.SE.just_guard.ToString(), false, 0f, false);

        // The counter hit reuses the first attack of special skill 0.
        int skillID = this.GetSpecialAttackSkillId(0);
        int normalId = ActionSkillTable.Datas[skillID].attackIds[0];
        // The counter hit is applied only by the local or standalone copy of the player. It skips
        // projectiles, long-range hits, and attackers not in hit mode.
        if ((this.IsOriginal || this.IsStandalone) && !damage.IsProjectileWeapon && ((damage.Attacker != null) && !damage.IsLongRange))
        {
            Character attacker = damage.Attacker as Character;
            if (attacker != null && attacker.IsHitMode())
            {
                if (AttackTable.Datas.ContainsKey(normalId))
                {
                    AttackTable.Data tableData = AttackTable.Datas[normalId];
                    AttackCollision att = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, tableData, 0, Vector3.zero, Vector3.zero, string.Empty, 1f);
                    att.isForcedCutSpAdd = true;
                    // The counter hit deals no damage, and isForcedCutSpAdd is set on it.
                    att.attack.IsIgnoreDamage = true;
                    attacker.BeHurt(base.gameObject, att);
                }
            }
        }

        // Skill availability is captured before the SP gain so the ready effect plays only on the
        // transition from unusable to usable.
        var canUseSkill = this.CanUseSkill();
        // SP gain is MaxSp times the global ratio, plus the flat shield bonus, plus MaxSp times
        // justGuardSpRecoverRate when that rate is positive. For example, MaxSp 200 with ratio
        // 0.1, bonus 5 and rate 0.05 gives 20 + 5 + 10 = 35.
        int addSp = Util.Ftoi((float)MaxSp * Singleton<GlobalDataManager>.I.m_Player.info.justGurdSprRatio) + Util.Ftoi(this.shieldSPRUpValue);
        if (0.0f < justGuardSpRecoverRate)
        {
            addSp = addSp + Util.Ftoi((float)MaxSp * justGuardSpRecoverRate);
        }
        this.AddSp(addSp, true, true);
        this.UpdatePunicon();
        if (!canUseSkill)
        {
            if (this.CanUseSkill())
            {
                this.PlayCanUseSkillEffect();
            }
        }
        if (0 < justGuardHpRecoverRate)
        {
            // EvaluateHeal receives the base amount. For example, MaxHp 1000 at rate 0.1 heals
            // 100.
            int healVal = Util.Ftoi(this.MaxHp * justGuardHpRecoverRate);
            this.EvaluateHeal(healVal, false);
            // The displayed number adds the leader skill's heal-up rate to the base heal. With a
            // rate of 0.2, the example shows 120. It is drawn after a 0.2-second delay.
            healVal += Util.Ftoi(healVal * Singleton<InGameManager>.I.InGameLeaderSkill.GetHealUpRate(this.EquipWeapon.type, this.unit.Card.TribeTypes));
            base.StartCoroutine(DrawHpFontLater(healVal, 0.2f));
        }
    }

    private IEnumerator DrawHpFontLater(int recoverVal, float wait)
    {
        // The delay uses WaitForSeconds, so it follows Unity's scaled time.
        yield return new WaitForSeconds(wait);
        DrawHealText(recoverVal);
        yield break;
    }
}
