/*
 * Drives the player-controlled dinosaur during an explore level, with a state machine, timed
 * buffs, counted effect flags and touch input. Touch events and MsgMgr messages are attached in
 * OnEnable and detached in OnDisable, BlockInput or ManuallySetUnavailable. Input is forwarded to
 * the current state implementation. Init binds components and InitExploreDino resets everything
 * when a level finishes loading. Each LateUpdate, only while available, blends powerups, ticks
 * buffs, resolves queued flag checks, applies the highest-priority pending state request and
 * updates the current state, in that order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DinosaurControl
{
    public class DinosaurCtrl : MonoBehaviour
    {
        /// <summary>
        /// Declaration order matters: RequestStateChange compares enum values, so later members
        /// outrank earlier ones, and none, being lowest, is the cleared target that any request can
        /// beat.
        /// </summary>
        public enum State
        {
            none,
            normal,               // idle, run
            attack,               // jaw, claw, headbutt, tail attack
            dash,                 // dash attack
            special_dash,         // special dash attack with qte battle
            guiding,              // extend the HUD submenu
            charging,             // usually bubble and puffing crystal
            animating,            // play a pre-defined animation, a skill such as run or fly
            teleporting_exit,     // quit teleporting to a teleport point
            transporting_jump,    // jump from a transport point
            morphing,             // morph into another dino
            die,                  // die and wait for retreat, inspect the death event
        };
        private bool                                m_isAvailable;          // turned on only when in explore level
        private State                               m_tarState;             // target state, final state request priority should be ranked by enum value in ApplyStateChangeRequest()
        private object[]                            m_tarStateParam;        // parameter of enter state
        private State                               m_curState;             // current state
        private DinoStateImpBase                    m_curStateImp;          // current state implementation        
        /// <summary>
        /// Used as a set: only the keys matter, the int value is always 0, and repeated requests of
        /// one type in a frame collapse into a single check.
        /// </summary>
        private Dictionary<FlagCheckType, int>      m_flagCheckRequestDict = new Dictionary<FlagCheckType, int>();   // flag check request buffer        
        private List<DinosaurBuff>                  m_buffList = new List<DinosaurBuff>();      // list of buff currently applied
        /// <summary>
        /// One cached implementation per state, built on first use by GetDinoStateImp and reused on
        /// later entries until InitExploreDino clears it.
        /// </summary>
        private Dictionary<State, DinoStateImpBase> m_stateImpDict = new Dictionary<State, DinoStateImpBase>();      // buffered state implementation
        /// <summary>
        /// At most one live effect per type; HasEffect, AddEffect and RemoveEffect all key on this
        /// dictionary.
        /// </summary>
        private Dictionary<EffectType, EffectImpBase> m_effectImpDict = new Dictionary<EffectType, EffectImpBase>();   // reference of current effect implementation

        private PowerUpBlender                      m_powerUpBlender;       // PowerUp(改装) blender. Record the changes caused by PowerUps on different dinosaur attributes
        private DinosaurProperty                    m_property;             // dinosaur battle properties. Hp, speed. etc
        private AnimCtrl                            m_animCtrl;             // animation controller
        private RigidMovementCtrl                   m_rigidMovementCtrl;    // movement controller, used to change movement speed
        private Transform                           m_animalTrans;          // transform of dinosaur model

        public bool IsAvailable
        {
            set { m_isAvailable = value; }
        }
        public AnimCtrl AnimHandler
        {
            get { return m_animCtrl; }
        }

        public RigidMovementCtrl MoveHandler
        {
            get { return m_rigidMovementCtrl; }
        }
        public Transform Trans
        {
            get { return m_animalTrans; }
        }
        // for boss, dino owns a damaging zone all the time
        public DamagingZone DinoDmgZone
        {
            get; set;
        }
        // for boss, dino owns a phantom body all the time
        public PhantomBody DinoPhantomBody
        {
            get; set;
        }

        /// <summary>
        /// Must run before InitExploreDino, which relies on m_property and MoveHandler set here;
        /// needBlock detaches input and messages right away, so UnBlockInput has to follow before
        /// the dinosaur reacts.
        /// </summary>
        public void Init(GameObject obj, bool needBlock = false)
        {
            m_isAvailable = false;
            m_powerUpBlender = new PowerUpBlender();
            m_property = new DinosaurProperty(this, ExploreMgr.Instance.CurrentDinosaurData);            
            m_animalTrans = obj.transform;
            m_rigidMovementCtrl = obj.GetComponent<RigidMovementCtrl>();
            InitMorphableComponent(obj);
            if (needBlock) BlockInput();
        }
        /// <summary>
        /// Called again from MorphOff to rebind the animator, damaging zone and phantom body to the
        /// original object after a morph is destroyed.
        /// </summary>
        public void InitMorphableComponent(GameObject obj)
        {
            m_animCtrl = obj.GetComponent<AnimCtrl>();
            DinoDmgZone = obj.GetComponentInChildren<DamagingZone>();
            DinoDmgZone.PlayerSetTarget();
            DinoPhantomBody = obj.GetComponentInChildren<PhantomBody>();
            DinoPhantomBody.SetLogicOwnerAsPlayer();
        }
        /// <summary>
        /// Handler for OnLoadExploreLevelFinish: the dinosaur is fully reset before
        /// OnExploreDinosaurDataReady is broadcast, so listeners see initialised data.
        /// </summary>
        private void OnLoadExploreLevelFinish(params object[] param)
        {
            InitExploreDino();
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnExploreDinosaurDataReady);
        }
        public void InitExploreDino()
        {
            m_isAvailable = true;

            // Effects are removed through their Remove calls before the dictionaries are cleared,
            // so no effect is dropped without being undone.
            RemoveAllEffect();
            ExploreMgr.Instance.CurrentDinosaurData.CalcDinoBattleOrig();
            m_property.ResetProperty();
            MoveHandler.m_movementSpeed = MaxSpeed;

            m_flagCheckRequestDict.Clear();
            m_buffList.Clear();
            // Dropping cached state implementations makes each level start with freshly
            // constructed and initialised states.
            m_stateImpDict.Clear();
            m_effectImpDict.Clear();

            // Target and current are both set to normal and ChangeState is called directly,
            // bypassing the request path. Until another state is requested, a request for normal
            // is rejected because it is not greater than the target.
            m_tarState = State.normal;
            m_curState = State.normal;
            m_tarStateParam = null;

            ChangeState(State.normal);

            // Add  basic buff of consuming stamina 

            var buffData = new MapBuffData();
            buffData.id = 11001;  // a fake powerup to override 'm_powerUp.ApplyPowerUp(...' callback unregister error

            buffData.attribute = 101;
            buffData.changeType = 2;
            buffData.para = -1;
            // Registering the buff data with PowerUpMgr first lets AddBuff and every periodic tick
            // fetch it by id through GetBuff.
            Singleton<PowerUpMgr>.Instance._AddFakeBuff(buffData);

            float staminaSpeed = ExploreMgr.Instance.CurDifLevel.staminaConsumption;
            // The talent parameter scales the difficulty rate. For example, a consumption of 2
            // with a parameter of -0.25 gives 2 × 0.75 = 1.5 per second.
            staminaSpeed = staminaSpeed * (1 + ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_talentEffectData.GetOverlayEffectParam(Farmland.Data.TalentEffectType.Stamina_ConsumeDown));
            // Rate becomes a tick interval: 1.5 per second gives about 0.667 s between ticks, each
            // applying the buff once.
            float interval = 1 / staminaSpeed;
            // Duration -1 makes the buff permanent, so UpdateBuff never removes it.
            AddBuff(buffData.id, 0, -1, interval, BuffCalcType.periodic);


            //Add basic buff of boost recovering
            var bufferData2 = new MapBuffData();
            bufferData2.id = 11002;

            bufferData2.attribute = 103;
            bufferData2.changeType = 2;
            bufferData2.para = 1;
            Singleton<PowerUpMgr>.Instance._AddFakeBuff(bufferData2);

            // Same conversion from rate to interval: a recovery rate of 5 per second gives a tick
            // every 0.2 s.
            float boostSpeed = 1 / m_property.boost_inc_spd_stay_final;
            AddBuff(bufferData2.id, 0, -1, boostSpeed, BuffCalcType.periodic);

            // attatch Effect
            Trans.Find("Model").gameObject.SetActive(true);
            Transform effectRoot = Trans.Find("EffectRoot");
            if (effectRoot == null)
            {
                GameObject effect = new GameObject("EffectRoot");
                effect.transform.parent = Trans;
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localScale = Vector3.one;
                effectRoot = effect.transform;
            }
            // Any previous move effect is destroyed and replaced, so the smoke always matches the
            // current level's environment; Unity defers Destroy to the end of the frame.
            if (effectRoot.Find("move"))
                GameObject.Destroy(effectRoot.Find("move").gameObject);
            var param = Singleton<ChapterMgr>.Instance.GetMapEnvironment(ExploreMgr.Instance.CurLevel.environmentType);
            GameObject obj = Utility.CreateGameObject(param.smoke, effectRoot);
            obj.name = "move";

            Transform caster = Trans.Find("caster");
            // The caster child is created from the prefab only when missing, so repeated level
            // loads keep a single instance.
            if (caster == null)
            {
                GameObject casterPrefab = PreHoldEffectMgr.instance.m_objCaster;
                GameObject obj2 = GameObject.Instantiate(casterPrefab);
                obj2.transform.SetParent(Trans);
                obj2.transform.localPosition = Vector3.zero;
                obj2.name = "caster";
                caster = obj2.transform;
            }
        }

        /// <summary>
        /// Only the availability flag is cleared, which stops LateUpdate processing; callbacks stay
        /// attached.
        /// </summary>
        private void OnAboutToLeaveExploreLevel(params object[] param)
        {
            m_isAvailable = false;
        }

        private void OnEnable()
        {
            RegisterCallBack();
        }

        private void OnDisable()
        {
            UnRegisterCallBack();
        }

        /// <summary>
        /// The two permanent stamina and boost buffs are registered in the PowerUpMgr singleton, so
        /// they are removed there when this component goes away.
        /// </summary>
        private void OnDestroy()
        {
            UnRegisterCallBack();

            Singleton<PowerUpMgr>.Instance._RemoveFakeBuff(11001);
            Singleton<PowerUpMgr>.Instance._RemoveFakeBuff(11002);
        }
        /// <summary>
        /// Removes only the two buff records from PowerUpMgr; unlike the two-argument overload it
        /// does not touch m_buffList or properties.
        /// </summary>
        public void RemoveBuff()
        {
            Singleton<PowerUpMgr>.Instance._RemoveFakeBuff(11001);
            Singleton<PowerUpMgr>.Instance._RemoveFakeBuff(11002);
        }
        /// <summary>
        /// Each call adds the handlers again; C# events keep duplicate subscriptions, so calls
        /// should alternate with UnRegisterCallBack.
        /// </summary>
        private void RegisterCallBack()
        {
            UITouchPadInterface.OnInput_SingleTap += On_SingleTap;
            UITouchPadInterface.OnInput_DoubleTap += On_DoubleTap;
            UITouchPadInterface.OnInput_LongTap += On_LongTap;
            UITouchPadInterface.OnInput_SecondTouch += On_SecondTouch;
            UITouchPadInterface.OnInput_Drag += On_Drag;
            UITouchPadInterface.OnInput_UnDrag += On_UnDrag;
            Singleton<MsgMgr>.Instance.Attach(MsgType.OnLoadExploreLevelFinish, OnLoadExploreLevelFinish);
            Singleton<MsgMgr>.Instance.Attach(MsgType.OnAboutToLeaveExploreLevel, OnAboutToLeaveExploreLevel);
            Singleton<MsgMgr>.Instance.Attach(MsgType.OnPowerUpBegin, OnPowerUpBegin);
            Singleton<MsgMgr>.Instance.Attach(MsgType.OnPowerUpFinish, OnPowerUpFinish);
        }

        private void UnRegisterCallBack()
        {
            UITouchPadInterface.OnInput_SingleTap -= On_SingleTap;
            UITouchPadInterface.OnInput_DoubleTap -= On_DoubleTap;
            UITouchPadInterface.OnInput_LongTap -= On_LongTap;
            UITouchPadInterface.OnInput_SecondTouch -= On_SecondTouch;
            UITouchPadInterface.OnInput_Drag -= On_Drag;
            UITouchPadInterface.OnInput_UnDrag -= On_UnDrag;
            Singleton<MsgMgr>.Instance.Detach(MsgType.OnLoadExploreLevelFinish, OnLoadExploreLevelFinish);
            Singleton<MsgMgr>.Instance.Detach(MsgType.OnAboutToLeaveExploreLevel, OnAboutToLeaveExploreLevel);
            Singleton<MsgMgr>.Instance.Detach(MsgType.OnPowerUpBegin, OnPowerUpBegin);
            Singleton<MsgMgr>.Instance.Detach(MsgType.OnPowerUpFinish, OnPowerUpFinish);
        }
        /// <summary>
        /// Detaches the level-load, level-leave and powerup messages as well as the touch events,
        /// not just touch input.
        /// </summary>
        public void BlockInput()
        {
            UnRegisterCallBack();
        }
        public void UnBlockInput()
        {
            RegisterCallBack();
        }
        public void ManuallySetUnavailable()
        {
            m_isAvailable = false;
            UnRegisterCallBack();
        }
        public void ManuallyRestoreAvailable()
        {
            m_isAvailable = true;
            RegisterCallBack();
        }

        /// <summary>
        /// All input handlers forward to the current state implementation, so they require a state
        /// to have been entered through InitExploreDino.
        /// </summary>
        private void On_SingleTap(Vector2 p)
        {
            m_curStateImp.On_SingleTap(p);
        }
        private void On_DoubleTap(Vector2 p)
        {
            m_curStateImp.On_DoubleTap(p);
        }
        private void On_LongTap(Vector2 p)
        {
            m_curStateImp.On_LongTap(p);
        }
        private void On_SecondTouch(Vector2 p)
        {
            m_curStateImp.On_SecondTouch(p);
        }
        private void On_Drag(Vector2 p)
        {
            m_curStateImp.On_Drag(p);
        }
        private void On_UnDrag(Vector2 p)
        {
            m_curStateImp.On_UnDrag(p);
        }

        /// <summary>
        /// Buffs tick before flag checks. Flag checks can request a state, for example die, and
        /// that request is applied in the same frame before the current state updates.
        /// </summary>
        private void LateUpdate()
        {
            if (!m_isAvailable) { return; }
            UpdatePowerUp(Time.deltaTime);
            UpdateBuff(Time.deltaTime);
            UpdateFlagCheck();
            ApplyStateChangeRequest();
            UpdateCurState(Time.deltaTime);
        }
        // Blend powerups, boot powerup get the max value, while other powerups get accumulative
        private void UpdatePowerUp(float dt)
        {
            m_powerUpBlender.Update(dt);
        }
        // Apply normal buffs, calculate time interval buffs, calculate effect buffs
        private void UpdateBuff(float dt)
        {
            DinosaurBuff buff;
            int tmpCount = 0;

            // Iterates backwards so RemoveAt(i) does not shift entries that are still to be
            // visited.
            for (int i = m_buffList.Count - 1; i >= 0; --i)
            {
                buff = m_buffList[i];
                buff.timer += dt;

                if (buff.calcType == (int)BuffCalcType.periodic)
                {
                    // negative value of duration means last forever
                    if (buff.duration < 0) tmpCount = (int)(buff.timer / buff.interval);
                    else tmpCount = (int)(Mathf.Min(buff.timer, buff.duration) / buff.interval);

                    for (int j = 0; j < tmpCount - buff.count; ++j)
                    {
                        m_property.TakeEffect(Singleton<PowerUpMgr>.Instance.GetBuff(buff.buffId));
                    }
                    buff.count = tmpCount;
                }
                // Permanent buffs are never removed here.
                if (buff.duration < 0) continue;
                // Expiry waits while the state is not normal, charging or guiding. The timer keeps
                // growing, and the buff is dropped on the first frame such a state returns.
                if (buff.timer > buff.duration && IsPowerUpOrBuffRemovable())
                {
                    // Only continuous buffs applied their effect up front, so only they are
                    // reversed; periodic ticks already taken are kept.
                    if (buff.calcType == (int)BuffCalcType.continous)
                        m_property.RemoveEffect(Singleton<PowerUpMgr>.Instance.GetBuff(buff.buffId));

                    m_buffList.RemoveAt(i);
                }
           }
        }
        private void UpdateFlagCheck()
        {
            // Checks run once per requested type, then the buffer is emptied for the next frame.
            foreach (FlagCheckType ct in m_flagCheckRequestDict.Keys)
                CheckFlag(ct);
            m_flagCheckRequestDict.Clear();
        }
        private void UpdateCurState(float dt)
        {
            m_curStateImp.Update(dt);
        }

        private void CheckFlag(FlagCheckType flag)
        {
            switch (flag)
            {
                case FlagCheckType.check_die:
                    // Die is requested only once stamina has run out and the dinosaur is not
                    // already dead; the request can still be refused by RequestStateChange.
                    if (m_property.stamina_cur <= 0 && m_curState != State.die)
                        RequestStateChange(State.die);
                    break;
                case FlagCheckType.check_boost_lock:
                    CheckEffect(m_property.signal_lock_boost, EffectType.lock_boost);
                    break;
                case FlagCheckType.check_gigantism:
                    CheckEffect(m_property.signal_gigantism, EffectType.gigantism);
                    break;
                case FlagCheckType.check_invisible:
                    break;
                case FlagCheckType.check_model_transparent:
                    CheckEffect(m_property.signal_model_transparent, EffectType.model_transparent);
                    break;
                case FlagCheckType.check_boost_no_consume:
                    CheckEffect(m_property.signal_boost_no_consume, EffectType.boost_no_consume);
                    break;
                case FlagCheckType.check_morph:
                    // Unlike the counted flags, morph is re-added with force whenever positive, so
                    // a changed value replaces the running morph effect.
                    if (m_property.morph > 0)
                        AddEffect(EffectType.morph, true, m_property.morph);
                    else
                        RemoveEffect(EffectType.morph);
                    break;
            }
        }
        /// <summary>
        /// Signals are counters: the effect is on while the count is above zero. For example, two
        /// lock sources give 2, and one unlock leaves 1, so the effect stays on.
        /// </summary>
        private void CheckEffect(int signal, EffectType et)
        {
            if (HasEffect(et))
            {
                if (signal <= 0) RemoveEffect(et);
            }
            else
            {
                if (signal > 0) AddEffect(et);
            }
        }

        public void RequestFlagCheck(FlagCheckType t)
        {
            if (!m_flagCheckRequestDict.ContainsKey(t))
                m_flagCheckRequestDict.Add(t, 0);
        }
        /// <summary>
        /// Only the highest request per frame survives. Attack then dash in one frame leaves dash,
        /// and normal after attack is refused. Force only bypasses the breakable check, not the
        /// priority comparison.
        /// </summary>
        public bool RequestStateChange(State state, bool force = false, params object[] param)
        {
            if (m_curStateImp.IsBreakable() || force)
            {
                if (state > m_tarState)
                {
                    m_tarState = state;
                    m_tarStateParam = param;
                    return true;
                }
            }
            return false;
        }

        private bool HasEffect(EffectType t)
        {
            return m_effectImpDict.ContainsKey(t);
        }
        /// <summary>
        /// Without force, an existing effect of the same type is kept and the call does nothing.
        /// With force it is removed and recreated with the new parameters. A null from EffectLoader
        /// leaves nothing recorded.
        /// </summary>
        public void AddEffect(EffectType t, bool force = false, params object[] param)
        {
            EffectImpBase effectImp = null;
            if (m_effectImpDict.ContainsKey(t))
            {
                if (force) RemoveEffect(t);
                else return;
            }
            effectImp = EffectLoader.CreateEffect(t);
            if (effectImp != null)
            {
                m_effectImpDict.Add(t, effectImp);
                effectImp.Apply(param);
            }
        }
        public void RemoveEffect(EffectType t)
        {
            if (m_effectImpDict.ContainsKey(t))
            {
                m_effectImpDict[t].Remove();
                m_effectImpDict.Remove(t);
            }
        }
        private void RemoveAllEffect()
        {
            foreach(var e in m_effectImpDict.Values)
            {
                e.Remove();
            }
            m_effectImpDict.Clear();
        }

        /// <summary>
        /// An equal target returns without resetting it, so the target keeps blocking lower
        /// requests. ChangeState runs before m_curState is updated, and the target is then reset to
        /// none so the next request of any priority is accepted.
        /// </summary>
        private void ApplyStateChangeRequest()
        {
            if (m_tarState == m_curState) return;
            if (m_tarState == State.none) return;      
               
            ChangeState(m_tarState, m_tarStateParam);
            m_tarStateParam = null;
            m_curState = m_tarState;
            m_tarState = State.none; 
        }
        private void ChangeState(State s, params object[] param)
        {
            if (m_curStateImp != null) m_curStateImp.LeaveState();
            m_curStateImp = GetDinoStateImp(s);
            m_curStateImp.EnterState(param);
        }
        /// <summary>
        /// Implementations are created once per state, initialised and cached; states without a
        /// case yield null and nothing is cached.
        /// </summary>
        private DinoStateImpBase GetDinoStateImp(State s)
        {
            if (m_stateImpDict.ContainsKey(s))
                return m_stateImpDict[s];

            DinoStateImpBase dsi = null;

            switch (m_tarState)
            {
                case State.normal:           dsi = new DinoStateImpDefault(this);            break;
                case State.attack:           dsi = new DinoStateImpAttack(this);             break;
                case State.dash:             dsi = new DinoStateImpDash(this);               break;
                case State.special_dash:     dsi = new DinoStateImpSpecialDash(this);        break;
                case State.guiding:          dsi = new DinoStateImpGuiding(this);            break;
                case State.charging:         dsi = new DinoStateImpCharging(this);           break;
                case State.animating:        dsi = new DinoStateImpAnimating(this);          break;
                case State.teleporting_exit: dsi = new DinoStateImpTeleportingExit(this);    break;
                case State.transporting_jump:dsi = new DinoStateImpTransportingJump(this);   break;
                case State.die:              dsi = new DinoStateImpDead(this);               break;
            }

            if (dsi != null)
            {
                dsi.Init();
                m_stateImpDict.Add(s, dsi);
            }
            return dsi;
        }

        public bool IsInIdleOrRun()
        {
            return m_curState == State.normal;
        }

        /// <summary>
        /// Powerups are accepted only in normal, guiding, charging or dash, and never while the
        /// ignore-powerup signal is raised.
        /// </summary>
        public bool CanReceivePowerUp()
        {
            if (m_curState == State.normal || m_curState == State.guiding || m_curState == State.charging || m_curState == State.dash)
            {
                if (IsIgnorePowerUp()) return false;
                return true;
            }
            return false;
        }
        public void ReceivePowerUp(int id)
        {
            if (!CanReceivePowerUp()) return;
            m_powerUpBlender.ReceivePowerUp(id);
        }
        /// <summary>
        /// Expects the powerup id and a duration bonus percent as the message parameters.
        /// </summary>
        private void OnPowerUpBegin(params object[] param)
        {
            int id = (int)param[0];
            float percent = (float)param[1];
            var powerUp = Singleton<PowerUpMgr>.Instance.GetPowerUp(id);
            for (int i = 0; i < powerUp.buffID.Count; ++i)
            {
                // A nonzero fixed-time flag keeps the configured duration. Otherwise the bonus
                // scales it, for example 8 s with 0.25 gives 10 s.
                if (powerUp.buffFixedTime[i] != 0)
                    AddBuff(powerUp.buffID[i], id, powerUp.buffDuration[i]);
                else
                    AddBuff(powerUp.buffID[i], id, powerUp.buffDuration[i] * (1 + percent));
            }
            // Forced, so a new powerup replaces the effect of one already running.
            AddEffect(EffectType.powerup, true, id);
        }
        private void OnPowerUpFinish(params object[] param)
        {
            int id = (int)param[0];
            var powerUp = Singleton<PowerUpMgr>.Instance.GetPowerUp(id);
            for (int i = 0; i < powerUp.buffID.Count; ++i)
            {
                RemoveBuff(powerUp.buffID[i], id);
            }
            RemoveEffect(EffectType.powerup);
        }
        /// <summary>
        /// Continuous buffs apply immediately and are tracked for expiry and reversal. Periodic
        /// buffs are tracked and applied per tick by UpdateBuff. Once buffs apply immediately and
        /// are never tracked, so they cannot be removed.
        /// </summary>
        public void AddBuff(int id, int powerup = 0, float duration = -1, float interval = 1, BuffCalcType calc = BuffCalcType.continous)
        {
            var buff = Singleton<PowerUpMgr>.Instance.GetBuff(id);
            var newBuff = new DinosaurBuff();
            newBuff.buffId = id;
            newBuff.powerUpId = powerup;
            newBuff.calcType = (int)calc;
            newBuff.duration = duration;
            newBuff.timer = 0;
            newBuff.interval = interval;
            newBuff.count = 0;

            if (calc == BuffCalcType.continous)
            {
                m_property.TakeEffect(buff);
                m_buffList.Add(newBuff);
            }
            else if (calc == BuffCalcType.periodic)
            {
                m_buffList.Add(newBuff);
            }
            else if (calc == BuffCalcType.once)
            {
                m_property.TakeEffect(buff);
            }
        }
        /// <summary>
        /// Removes only the first entry matching both the buff id and the powerup id, reversing its
        /// effect on the properties.
        /// </summary>
        public void RemoveBuff(int id, int powerup = 0)
        {
            for (int i = 0; i < m_buffList.Count; ++i)
            {
                if (m_buffList[i].powerUpId == powerup && m_buffList[i].buffId == id)
                {
                    m_property.RemoveEffect(Singleton<PowerUpMgr>.Instance.GetBuff(id));
                    m_buffList.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// The invisible and transparent counters must be balanced by LeaveSteath; the checks run
        /// on the next LateUpdate.
        /// </summary>
        public void EnterSteath()
        {
            m_property.signal_invisible++;
            m_property.signal_model_transparent++;
            RequestFlagCheck(FlagCheckType.check_invisible);
            RequestFlagCheck(FlagCheckType.check_model_transparent);
        }
        public void LeaveSteath()
        {
            m_property.signal_invisible--;
            m_property.signal_model_transparent--;
            RequestFlagCheck(FlagCheckType.check_invisible);
            RequestFlagCheck(FlagCheckType.check_model_transparent);
        }
        public void LockBoost()
        {
            m_property.signal_lock_boost++;
            RequestFlagCheck(FlagCheckType.check_boost_lock);
        }
        public void UnlockBoost()
        {
            m_property.signal_lock_boost--;
            RequestFlagCheck(FlagCheckType.check_boost_lock);
        }
        public void ConsumeBoost()
        {
            m_property.ConsumeBoost();
        }
        public void AddStamina(float add)
        {
            m_property.AddStamina(add);
        }
        public void ConsumeStamina(float d)
        {
            m_property.ConsumeStamina(d);
        }
        public void Revive()
        { }
        /// <summary>
        /// Dashing is only attempted from normal, whose implementation is always
        /// DinoStateImpDefault, so the cast holds.
        /// </summary>
        public void RequestDash()
        {
            if (m_curState != State.normal) return;
            var imp = (DinoStateImpDefault)m_curStateImp;
            imp.TryDash();
        }
        private float GetAttrib(AttribType type)
        {
            return ExploreMgr.Instance.CurrentDinosaurData.GetSingleAttrib_Battle(type);
        }

        // Properties
        public float MaxSpeed
        {
            get { return GetAttrib(AttribType.move_speed); }
        }
        public int CurStamina
        {
            get { return (int)m_property.stamina_cur; }
        }
        public int MaxStamina
        {
            get { return (int)GetAttrib(AttribType.max_stamina); }
        }
        public float CurBoost
        {
            get { return m_property.boost_cur; }
        }
        public float MaxBoost
        {
            // The attribute is truncated to a whole number before being returned as a float.
            get { return (int)GetAttrib(AttribType.max_boost); }
        }
        public int Strength
        {
            get{ return (int)GetAttrib(AttribType.strength); }
        }
        // Props released from this
        public float DashStunTime
        {
            // Linear in Strength: a slope of 0.02, a strength of 50 and an intercept of 1 give 2.0
            // s.
            get { return Singleton<UtilityDataMgr>.Instance.ConfigData.dashStunTimeSlope * Strength + Singleton<UtilityDataMgr>.Instance.ConfigData.dashStunTimeIntercept; }
        }
        public float SpecialDashStunTime
        {
            get { return Singleton<UtilityDataMgr>.Instance.ConfigData.specialDashStunTimeSlope * Strength + Singleton<UtilityDataMgr>.Instance.ConfigData.specialDashStunTimeIntercept; }
        }
        public float QteAdd
        {
            get { return Singleton<UtilityDataMgr>.Instance.ConfigData.qteAddSlope * Strength  + Singleton<UtilityDataMgr>.Instance.ConfigData.qteAddIntercept; }
        }
        public bool IsPreventFoliageDamage()
        {
            return m_property.signal_prevent_foliage_damage > 0;
        }
        /// <summary>
        /// Destructible types 1, 2 and 3 map to the a, b and c interaction properties; any other
        /// type returns false.
        /// </summary>
        public bool CanInteractWithDestructible(int type)
        {
            if (type == 1) return m_property.foliage_interact_a_final > 0;
            if (type == 2) return m_property.foliage_interact_b_final > 0;
            if (type == 3) return m_property.foliage_interact_c_final > 0;
            return false;
        }
        public bool IsIgnorePowerUp()
        {
            return m_property.signal_ignore_powerup > 0;
        }
        public bool IsInvisible()
        {
            return m_property.signal_invisible > 0;
        }
        public bool IsInvincible()
        {
            return m_property.signal_invincible > 0;
        }
        public bool IsLockBoost()
        {
            return m_property.signal_lock_boost > 0;
        }
        public bool IsLockAttack()
        {
            return m_property.signal_lock_attack > 0;
        }
        public bool IsBoostNoConsume()
        {
            return m_property.signal_boost_no_consume > 0;
        }
        public bool IsGigantism()
        {
            return m_property.signal_gigantism > 0;
        }
        public bool IsEnoughBoostEnergy()
        {
            // Requires strictly more than 10 boost.
            return m_property.boost_cur > 10;
        }
        public bool IsPowerUpOrBuffRemovable()
        {
            return m_curState == State.normal || m_curState == State.charging || m_curState == State.guiding;
        }
        public bool CanBeAttacked()
        {
            return m_curState == State.normal || m_curState == State.charging || m_curState == State.guiding;
        }
        public bool IsFree()
        {
            if (m_curState != State.normal) return false;
            // A normal-state dinosaur counts as free only while it is not being dragged.
            return !((DinoStateImpDefault)m_curStateImp).IsDraging();
        }
        public bool IsUnavailable()
        {
            return !m_isAvailable || m_property.stamina_cur <= 0 || m_curState == State.teleporting_exit || m_curState == State.die;
        }
        public bool IsCharging()
        {
            return m_curState == State.charging;
        }
        public bool IsDash()
        {
            return m_curState == State.dash;
        }
        public bool IsQteBattleAvailable()
        {
            // A negative cooldown disables QTE battles entirely.
            if (ExploreMgr.Instance.CurrentDinosaurData.QteCD < 0)
                return false;
            // A negative last time means no battle yet. Otherwise the cooldown is measured in real
            // time, unaffected by timeScale. For example, a cooldown of 30, a last battle at 100
            // and a current time of 131 give 31 > 30, so a battle is available.
            if (m_property.last_qte_battle_time < 0 ||
                Time.realtimeSinceStartup - m_property.last_qte_battle_time > ExploreMgr.Instance.CurrentDinosaurData.QteCD)
                return true;
            return false;
        }
        public void SetQteBattleTime()
        {
            m_property.last_qte_battle_time = Time.realtimeSinceStartup;
        }
        public void TrySpecialDashAttack()
        {
            if (m_curState != State.special_dash) return;
            ((DinoStateImpSpecialDash)m_curStateImp).SpecialDash();
        }

        public void SetTargetDir(Vector3 dir)
        {
            MoveHandler.SetTargetDir(dir);
        }
        public void StopMoving()
        {
            MoveHandler.StopMoving();
        }
        // used when game over
        public void ClearDrag()
        {
            // Sending a zero drag and then an undrag lets the current state end its drag. The
            // forced request for normal can still lose to a higher pending target.
            On_Drag(Vector2.zero);
            On_UnDrag(Vector2.zero);
            StopMoving();
            RequestStateChange(State.normal, true);
        }

        #region morph
        /// <summary>
        /// Hides the original model and triggers, then rebinds the animator, damaging zone and
        /// phantom body to the morph object with the same setup calls as InitMorphableComponent.
        /// </summary>
        private void MorphOn(int buff_id)
        {
            // switch model, animator, property, handlers
            // turn off Model and Triggers

            GameObject oriObj = ExploreMgr.Instance.CurrentDinosaurGO;
            oriObj.transform.Find("Model").gameObject.SetActive(false);
            oriObj.transform.Find("Triggers").gameObject.SetActive(false);

            GameObject obj = null;

            // replace animator
            m_animCtrl = obj.GetComponent<AnimCtrl>();

            // use new damage zone
            DinoDmgZone = obj.GetComponentInChildren<DamagingZone>();
            DinoDmgZone.PlayerSetTarget();

            // use new phantom body
            DinoPhantomBody = obj.GetComponentInChildren<PhantomBody>();
            DinoPhantomBody.SetLogicOwnerAsPlayer();
        }
        private void MorphOff()
        {
            // turn on Model and Triggers
            // destroy the morph
            GameObject oriObj = ExploreMgr.Instance.CurrentDinosaurGO;
            // Does nothing unless a morph child exists. When one does, it is destroyed and the
            // original components are rebound and re-enabled.
            var trans =  oriObj.transform.Find("morph");                    
            if (trans != null)
            {                
                GameObject.Destroy(trans.gameObject);
                InitMorphableComponent(oriObj);            
                oriObj.transform.Find("Model").gameObject.SetActive(true);
                oriObj.transform.Find("Triggers").gameObject.SetActive(true);
            }
        }
        
        #endregion
    }
}
