using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TinyArmies.ActiveSkills;
using TinyArmies.ConquerObject;
using TinyArmies.LiveMission;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// A player's (or bot's) swarm group: its id (the player's id), colour and active skills, with
    /// its swarms under its object.
    /// </summary>
    public class SwarmGroupController : Photon.MonoBehaviour
    {
        /// <summary>
        /// The local player's group (its id is the player's), set as it wakes.
        /// </summary>
        public static SwarmGroupController Instance;

        public delegate void OnFocusOnDeathPositionHandler(bool focusOn);

        /// <summary>
        /// Raised (true) as the local player's last swarm dies or is merged into an enemy's: the view
        /// goes to where it died.
        /// </summary>
        public static event OnFocusOnDeathPositionHandler OnFocusOnDeathPosition;

        [SerializeField]
        private int groupID;

        public Color GroupColor = Color.white;

        private readonly List<ActiveSkill> activeSkills = new List<ActiveSkill>();

        public bool IsGoldenGoat { get; private set; }

        public Vector3 MoveTarget { get; private set; }
        public bool IsMoving { get; private set; }
        public byte HeroId { get; private set; }
        public bool IsBot { get; private set; }
        public PowerUp.PowerUpType? LastPowerUpUsed { get; private set; }
        public (int photonActorId, Vector3 position, int emojiId, int swarmGroupId, bool isInViewportEmoji) LastEmojiReaction { get; private set; }

        private void Awake()
        {
            if (groupID == PhotonNetwork.player.ID)
            {
                Instance = this;
            }
        }

        private void OnEnable()
        {
            NetworkController.OnMatchStated += HandleOnMatchStated;
            UI.GUIController.OnShowInGameUI += HandleOnShowInGameUI;
            LiveMissionGoldenGoat.OnPlayerBecomeGoldenGoat += HandleOnPlayerBecomeGoldenGoat;
            LiveMissionController.OnLiveMissionFinished += HandleOnLiveMissionFinished;
            SwarmsController.SwarmGroupActivationChanged(groupID, true);
        }

        private void OnDisable()
        {
            NetworkController.OnMatchStated -= HandleOnMatchStated;
            UI.GUIController.OnShowInGameUI -= HandleOnShowInGameUI;
            LiveMissionGoldenGoat.OnPlayerBecomeGoldenGoat -= HandleOnPlayerBecomeGoldenGoat;
            LiveMissionController.OnLiveMissionFinished -= HandleOnLiveMissionFinished;
            SwarmsController.SwarmGroupActivationChanged(groupID, false);
        }

        /// <summary>
        /// As a match starts, the local player's group takes the skill cards the player selected and the
        /// skill of the player's current hero.
        /// </summary>
        private void HandleOnMatchStated()
        {
            if (this != Instance)
                return;
            activeSkills.Clear();
            foreach (ActiveSkillData data in SkillCardController.Instance.GetCurrentSelectedSkillCards())
            {
                activeSkills.Add(new ActiveSkill(data));
            }
            Hero.Hero hero = UI.Player.Instance.CurrentNation.GetCurrentHero();
            ActiveSkillData heroSkillData = hero != null ? SkillCardController.Instance.GetHeroSkillDataById(hero.GetActiveHeroSkillDataId()) : null;
            activeHeroSkill = heroSkillData != null ? new ActiveSkill(heroSkillData) : null;
            ActiveSkill sword = GetActiveSkill(ActiveSkillType.Sword);
            ActiveSkillSword.Init(groupID, sword != null ? sword.GetActiveSkillData() : null);
            startPosition = Helpers.Vector3ToVector2(GetComponentsInChildren<SwarmController>(true)[0].transform.position);
        }

        private Vector2 startPosition;

        /// <summary>
        /// The game UI is back after the respawn countdown: the local player's dead group respawns, with its
        /// hero, where it started the match.
        /// </summary>
        private void HandleOnShowInGameUI(bool afterRespawn)
        {
            if (this == Instance && !IsAlive())
            {
                GetComponent<NetworkSwarmGroup>().SendRespawn(startPosition, 0, (byte)UI.Player.Instance.CurrentNation.CurrentHeroId, false);
            }
        }

        private void HandleOnPlayerBecomeGoldenGoat(int playerId)
        {
            IsGoldenGoat = playerId == groupID;
        }

        private void HandleOnLiveMissionFinished(string winnerName, int winnerId)
        {
            IsGoldenGoat = false;
        }

        #region Live missions

        public delegate void OnPlayerKilledHandler(int victimId, int killerId, bool victimWasPlayer, SwarmController.HitByType hitByType);
        public static event OnPlayerKilledHandler OnPlayerKilled;

        /// <summary>
        /// A human player's group: its id is that of a player in the room (a bot's is not).
        /// </summary>
        public bool IsPlayerGroup()
        {
            return PhotonPlayer.Find(groupID) != null;
        }

        #endregion

        public int GetGroupID()
        {
            return groupID;
        }

        public ActiveSkill GetActiveSkill(ActiveSkillType skillType)
        {
            return activeSkills.Find(s => s.GetActiveSkillData().SkillType == skillType);
        }

        #region Active skills and power-ups

        /// <summary>The cool-down factor of the group's upgrades (1: none).</summary>
        public SwarmUpgrades SwarmUpgrades = new SwarmUpgrades();

        /// <summary>The skill of the group's hero (null: the hero has none).</summary>
        private ActiveSkill activeHeroSkill;

        public ActiveSkill GetActiveHeroSkill()
        {
            return activeHeroSkill;
        }

        /// <summary>
        /// Uses the group's skill of that type (a card's, else the hero's) if it can be used: it cools down
        /// for its CoolDown times SwarmUpgrades.CoolDown seconds; the sword strikes. The range attack is
        /// aimed first (used again while aimed: given up) and cools down once fired.
        /// </summary>
        public void UseActiveSkill(ActiveSkillType skillType)
        {
            ActiveSkill skill = GetActiveSkill(skillType);
            if (skill == null && activeHeroSkill != null && activeHeroSkill.GetActiveSkillData().SkillType == skillType)
                skill = activeHeroSkill;
            if (skill == null || skill.GetActiveSkillState() != ActiveSkillState.CanUse)
                return;
            if (skillType == ActiveSkillType.Sword)
                StartCoroutine(ActiveSkillSword.Strike(this, skill.GetActiveSkillData().Stars));
            if (skillType != ActiveSkillType.RangeAttack)
                StartCoroutine(CoolDown(skill, skill.GetActiveSkillData().CoolDown));
            else if (aimedRangeAttack == null)
                ActiveSkillRangeAttack.Aim(false, (aimedRangeAttack = skill).GetActiveSkillData().Stars);
            else
            {
                aimedRangeAttack = null;
                ActiveSkillRangeAttack.Abort(this);
            }
        }

        private ActiveSkill aimedRangeAttack;

        /// <summary>
        /// The player taps the target of the aimed range attack: it is fired from there and cools down
        /// (in the arrow festival for LiveMissionRangeAttackCoolDown).
        /// </summary>
        public void FireRangeAttack(Vector3 origin)
        {
            if (aimedRangeAttack == null)
                return;
            ActiveSkillRangeAttack.Fire(this, origin);
            StartCoroutine(CoolDown(aimedRangeAttack, LiveMissionController.Instance.GetCurrentLiveMissionType() == LiveMissionType.ArrowFestival
                ? Balancing.Instance.LiveMissionRangeAttackCoolDown : aimedRangeAttack.GetActiveSkillData().CoolDown));
            aimedRangeAttack = null;
        }

        private IEnumerator CoolDown(ActiveSkill skill, float coolDown)
        {
            skill.SetActiveSkillState(ActiveSkillState.CoolDown);
            yield return new WaitForSeconds(coolDown * SwarmUpgrades.CoolDown);
            skill.SetActiveSkillState(ActiveSkillState.CanUse);
        }

        public void SendUsePowerUp(PowerUp.PowerUpType powerUpType)
        {
            GetComponent<NetworkSwarmGroup>().SendPowerUpUsed(powerUpType);
        }

        /// <summary>The group has a swarm on the field.</summary>
        public bool IsAlive()
        {
            return GetComponentsInChildren<SwarmController>().Length > 0;
        }

        #endregion

        public void SendFightSwarms(int swarmID1, int swarmID2, bool isSwarmStunned, int damageOverride = -1, SwarmController.FightType fightType = SwarmController.FightType.Direct)
        {
            GetComponent<NetworkSwarmGroup>().SendFightSwarms(swarmID1, swarmID2, isSwarmStunned, damageOverride, fightType);
        }

        #region Requests (NetworkSwarmGroup's RPCs)

        public void RequestOnMoveToPoint(Vector3 targetPosition)
        {
            (MoveTarget, IsMoving) = (targetPosition, true);
        }

        public void RequestOnStoppGroupMovement(Vector3 targetPosition)
        {
            (MoveTarget, IsMoving) = (targetPosition, false);
        }

        /// <summary>
        /// The group's last swarm was merged into the winner's: the group's swarms go (without a
        /// death marker), it stops, and the kill is announced.
        /// </summary>
        public void RequestDestroyOnMerge(int winnerID, Vector3 lastSwarmPosition, SwarmController.HitByType hitByType, bool isLastManStandingRespawnKill)
        {
            IsMoving = false;
            foreach (SwarmController swarm in GetComponentsInChildren<SwarmController>())
            {
                swarm.gameObject.SetActive(false);
            }
            if (this == Instance && OnFocusOnDeathPosition != null)
            {
                OnFocusOnDeathPosition(true);
            }
            if (OnPlayerKilled != null)
            {
                OnPlayerKilled(groupID, winnerID, IsPlayerGroup(), hitByType);
            }
        }

        /// <summary>
        /// A swarm of the group goes: merged into another (no death marker) or killed. When it was the
        /// last, the group was killed by the group that fought it last.
        /// </summary>
        public void RequestDeactivateSwarm(int swarmID, bool isSwarmMerge, SwarmController.HitByType hitByType, bool isLastManStandingRespawnKill)
        {
            SwarmController swarm = GetSwarm(swarmID);
            if (isSwarmMerge)
                swarm.gameObject.SetActive(false);
            else
                swarm.Deactivate();
            if (!IsAlive())
            {
                if (!isSwarmMerge && this == Instance && OnFocusOnDeathPosition != null)
                    OnFocusOnDeathPosition(true);
                if (OnPlayerKilled != null)
                    OnPlayerKilled(groupID, lastAttackerId, IsPlayerGroup(), hitByType);
            }
        }

        private int lastAttackerId;

        /// <summary>
        /// The group's first swarm comes back at pos with the boids of its legion (1..3; none:
        /// PlayerBoidsAtStart); its other swarms stay off.
        /// </summary>
        public void RequestRespawn(Vector2 pos, byte legions, byte heroID, bool isBot)
        {
            SwarmController swarm = GetComponentsInChildren<SwarmController>(true)[0];
            swarm.transform.position = Helpers.Vector2ToVector3(pos);
            swarm.BoidCount = legions == 0 ? Balancing.Instance.PlayerBoidsAtStart : Balancing.Instance.PlayerLegionToBoidSize[legions - 1];
            swarm.gameObject.SetActive(true);
            (HeroId, IsBot, IsMoving) = (heroID, isBot, false);
        }

        /// <summary>
        /// The second swarm joins the first with its boids.
        /// </summary>
        public void RequestMergeSwarms(int swarmID1, int swarmID2)
        {
            SwarmController merged = GetSwarm(swarmID2);
            GetSwarm(swarmID1).BoidCount += merged.BoidCount;
            merged.BoidCount = 0;
            merged.gameObject.SetActive(false);
        }

        /// <summary>
        /// This group's swarm 1 fights swarm 2 of the battle: swarm 2 loses damageOverride boids when
        /// one is given, else as many as the smaller swarm has, at most all it has; in a direct
        /// fight swarm 1 loses as many. Swarm 2's group notes this group as its last attacker.
        /// </summary>
        public void RequestFightSwarms(int swarmID1, int swarmID2, bool isSwarmStunned, int damageOverride, SwarmController.FightType fightType)
        {
            SwarmsController swarms = transform.parent.GetComponent<SwarmsController>();
            SwarmController attacker = swarms.GetSwarmControllerOfSwarmId(swarmID1), defender = swarms.GetSwarmControllerOfSwarmId(swarmID2);
            defender.ParentGroup.lastAttackerId = groupID;
            int damage = Mathf.Min(damageOverride >= 0 ? damageOverride : attacker.BoidCount, defender.BoidCount);
            defender.BoidCount -= damage;
            if (fightType == SwarmController.FightType.Direct)
                attacker.BoidCount -= damage;
        }

        /// <summary>
        /// The group's hero fires its range attack, from the group's first swarm.
        /// </summary>
        public void RequestOnFiredHeroRangeAttack()
        {
            SwarmController swarm = GetComponentInChildren<SwarmController>();
            ActiveSkillRangeAttack.Fire(this, swarm != null ? swarm.transform.position : transform.position);
        }

        public void RequestPowerUpUsed(PowerUp.PowerUpType powerUpType)
        {
            LastPowerUpUsed = powerUpType;
        }

        public void RequestEmojiReaction(int photonActorId, Vector3 pos, int emojiId, int swarmGroupId, bool isInViewportEmoji)
        {
            LastEmojiReaction = (photonActorId, pos, emojiId, swarmGroupId, isInViewportEmoji);
        }

        /// <summary>
        /// A newer state of the group from its owner: each swarm takes its boids, position and life.
        /// </summary>
        public void OnGroupUpdate(GroupPackage groupPackage)
        {
            foreach (var entry in groupPackage.Swarms)
            {
                SwarmController swarm = GetSwarm(entry.id);
                swarm.BoidCount = entry.boids;
                swarm.transform.position = Helpers.Vector2ToVector3(entry.position);
                swarm.gameObject.SetActive(entry.active);
            }
        }

        /// <summary>
        /// The master's answer to a newly joined player, applied by that player only.
        /// </summary>
        public void OnInitGroupUpdate(GroupPackage groupPackage, int targetId)
        {
            if (targetId == PhotonNetwork.player.ID)
                OnGroupUpdate(groupPackage);
        }

        public void RequestOnGroupUpdateForNewPlayer(int targetId)
        {
            GetComponent<NetworkSwarmGroup>().SendInitGroupUpdate(new GroupPackage(this, NetworkSwarmGroup.RequestType.Update).GetBytes(), targetId);
        }

        #endregion

        private SwarmController GetSwarm(int swarmId)
        {
            return Array.Find(GetComponentsInChildren<SwarmController>(true), s => s.GetSwarmId() == swarmId);
        }
    }
}
