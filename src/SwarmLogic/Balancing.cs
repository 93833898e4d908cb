using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using FullSerializer;
using TinyArmies.ConquerObject;
using TinyArmies.Inapp_Billing;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// Because of ExecuteInEditMode, Awake and Start also run in the editor, so the server download
    /// can start outside Play mode as well.
    /// </summary>
    [ExecuteInEditMode]
    public class Balancing : MonoBehaviour
    {
        #region Singleton

        /// <summary>
        /// Awake assigns this field, so the last Balancing to run Awake becomes the one in use. It
        /// is null before any instance has run Awake.
        /// </summary>
        public static Balancing Instance;

        #endregion Singleton

        #region Events

        public delegate void OnBalancingUpdatedHandler();

        /// <summary>
        /// onBalancingUpdated is static. Handlers stay subscribed across scene loads and are shared by every
        /// Balancing instance, so subscribers have to remove themselves.
        /// </summary>
        private static OnBalancingUpdatedHandler onBalancingUpdated;

        public static event OnBalancingUpdatedHandler OnBalancingUpdated
        {
            // The handler is swapped in through a compare-and-exchange loop. If another thread
            // changed onBalancingUpdated between the read and the exchange, the loop retries with the newer
            // chain, so a concurrent add or remove is not lost.
            add
            {
                var handler = onBalancingUpdated;
                OnBalancingUpdatedHandler compareHandler;
                do
                {
                    compareHandler = handler;
                    // CompareExchange returns the value that was actually stored. The loop ends
                    // only when that value matches the snapshot the new chain was built from.
                    handler = System.Threading.Interlocked.CompareExchange(ref onBalancingUpdated, compareHandler + value, compareHandler);
                } while (handler != compareHandler);
            }
            remove
            {
                var handler = onBalancingUpdated;
                OnBalancingUpdatedHandler compareHandler;
                do
                {
                    compareHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref onBalancingUpdated, compareHandler - value, compareHandler);
                } while (handler != compareHandler);
            }
        }

        #endregion Events

        #region timers

        [SerializeField]
        private bool dontUpdateBalancing = false;
        public bool ForceUpdate = false;

        public AnimationCurve PlayerLevelXpCurve;
        [SerializeField]
        private string BalancingFileName = "balancing";

        
        public string BalancingVersion;
        #endregion

        #region Player and Levels

        /// <summary>
        /// Max player level.
        /// </summary>
        [Space(10)]
        [Header("Level")]
        public int MaxPlayerLevel = 50;
        #endregion

        #region MatchMaking

        /// <summary>
        /// Defines how many player can play on a single room/server.
        /// </summary>
        [Space(10)]
        [Header("MatchMaking")]
        public byte MaxPlayersPerRoomCount = 8;

        /// <summary>
        /// The defaults 0.75 and 1.25 read as lower and upper factors in ascending order.
        /// </summary>
        public List<float> MatchMakingTiers = new List<float>() { 0.75f, 1.25f };
        public byte LowLevelPlayer = 5;
        public byte MidLevelPlayer = 10;
        public byte HighLevelPlayer = 20;
        public byte MaxLowLevelPlayersPerRoomCount = 4;

        #endregion MatchMaking

        #region Player and Legions and Power

        /// <summary>
        /// Defines the army size at the start of a round. Is set automatically through points.
        /// </summary>
        public ushort PlayerBoidsAtStart = 5;
        /// <summary>
        /// List defines the boid count for legion 1..3 in this order.
        /// </summary>
        public List<ushort> PlayerLegionToBoidSize = new List<ushort>() { 5, 25, 50 };
        /// <summary>
        /// Max swarm size for all players independent from the outfit
        /// </summary>
        public int MaxBoidAmount = 400; //400
        /// <summary>
        /// Max swarm size for display, independent from actual swarm size.
        /// </summary>
        public int MaxVisualBoidAmount = 100; //100

        public int TimeInInvincibleStateAtRespawn = 10;

        public int AllowedIdleTime = 30;

        [Header("Legions")]
        [Space(10)]
        public int RubiesToLegion = 5;
        public int GoldToLegion = 50;
        public int RequiredLevelTwoLegion = 5;
        public int RequiredLevelThreeLegion = 8;
        #endregion

        [Space(10)]
        [Header("Valnenex User Requirements")]
        public int TargetNationLevelForValnenexUser = 4;


        #region Army Indicator

        [Space(10)]
        [Header("Army Indicator")]
        public float MaxIndiciatorDisplayDistance = 75f;

        public bool HideIndicatorOfSmallerPlayers = true;
        public float IndicatorMinScale = 0.35f;
        public float IndicatorMaxScale = 1.5f;
        #endregion

        #region Army Audio

        [Space(10)]
        [Header("Army Audio")]
        public float ArmySoundCutoffDistance = 80f;
        public float SplitWalkSoundPitch = 1.5f;

        /// <summary>
        /// Linear scale for detection range increase depending on enemy army size. So factor of 1.5 increases detection range by 50% if army is full sized
        /// </summary>
        [Tooltip("Linear scale for detection range increase depending on enemy army size. So factor of 1.5 increases detection range by 50% if army is full sized")]
        public float IndicatorArmySizeRelativDetectionScale = 2.5f;
        #endregion

        #region PowerUps

        [Space(10)]
        [Header("Battle PowerUps")]
        public int PowerUpCaptureRewardXp = 100;
        /// <summary>
        /// Defines how many new power ups spawn when one was collected. 
        /// Its always one replacement + n new ones. 
        /// e.g.: if value is 60, 40% of my collected power ups and the actual one still on the map are randomly spawn at a new location
        /// </summary>
        public int PowerUpSpawnFrequence = 5;

        // Effect Durations
        public int PowerUpAttackDuration = 10;
        public int PowerUpDefenseDuration = 10;
        public int PowerUpSpeedDuration = 10;
        #endregion

        #region PowerUps Drop

        /// <summary>
        /// The three lists for first, second and last score third each pair a weight with a
        /// power-up type. The weights within each default list add up to 100.
        /// </summary>
        [Tooltip("Sum of weights must be always 100")]
        public List<PowerUp.PowerUpWeights> PowerUpWeightFirstScoreThird = new List<PowerUp.PowerUpWeights>()
        {
            new PowerUp.PowerUpWeights() {Weight=80, PowerUpType = PowerUp.PowerUpType.PowerStar},
            new PowerUp.PowerUpWeights() {Weight=10, PowerUpType = PowerUp.PowerUpType.BoidMagnet},
            new PowerUp.PowerUpWeights() {Weight=10, PowerUpType = PowerUp.PowerUpType.Bomb}
        };
        [Tooltip("Sum of weights must be always 100")]
        public List<PowerUp.PowerUpWeights> PowerUpWeightSecondScoreThird = new List<PowerUp.PowerUpWeights>()
        {
            new PowerUp.PowerUpWeights() {Weight=20, PowerUpType = PowerUp.PowerUpType.PowerStar},
            new PowerUp.PowerUpWeights() {Weight=70, PowerUpType = PowerUp.PowerUpType.BoidMagnet},
            new PowerUp.PowerUpWeights() {Weight=10, PowerUpType = PowerUp.PowerUpType.Bomb}
        };
        [Tooltip("Sum of weights must be always 100")]
        public List<PowerUp.PowerUpWeights> PowerUpWeightLastScoreThird = new List<PowerUp.PowerUpWeights>()
        {
            new PowerUp.PowerUpWeights() {Weight=0, PowerUpType = PowerUp.PowerUpType.PowerStar},
            new PowerUp.PowerUpWeights() {Weight=0, PowerUpType = PowerUp.PowerUpType.BoidMagnet},
            new PowerUp.PowerUpWeights() {Weight=100, PowerUpType = PowerUp.PowerUpType.Bomb}
        };
        #endregion

        #region Swarm Sound

        [Space(10)]
        [Header("Sound")]
        public float MinTimeBetweenArmyResponseSounds = 2.0f;

        public float LookForwardToSwarmDirection = 30.0f;
        #endregion

        #region Camera

        [Space(10)]
        [Header("Camera Zoom")]
        public float[] DefaultZoom;
        public float[] MaxZoom;
        public float[] RangedZoom;
        public float[] StandingZoomOut;

        public float CameraInterpolationSpeed = 0.005f;

        /// <summary>
        /// List defines the value for swarm strength 1..10 in this order.
        /// </summary>
        [Range(0f, 400f)]
        public List<float> MaxDistanceFromCenter = new List<float>() { 20f, 25f, 30f, 35f, 40f, 45f, 50f, 55f, 60f, 65f };
        #endregion

        #region Battle

        [Space(10)]
        [Header("Battle Contact Damage")]
        [Tooltip("Damage for each army")]
        public float[] SwarmDamage0;

        public float TimeSwarmsStaysInvincibleIfHit = 3.0f;

       public float SlowDownFactorOnAttack = 5.0f;
        public float SlowDownTimeOnAttack = 2.0f;

        [Range(0f, 1f)]
        public float CollisionSpeedDecrease = 0.5f;

        /// <summary>
        /// There is one entry per swarm strength from 1 to 10, and each is paired by index with
        /// ForestSpeedDecrease.
        /// </summary>
        public List<int> TreeCountForSpeedDecreaseSwarmStrength = new List<int>() { 1, 1, 1, 1, 2, 2, 2, 3, 3, 3 };
        [Range(0f, 1f)]
        public List<float> ForestSpeedDecrease = new List<float>() { 1f, 1f, 1f, 1f, 0.95f, 0.9f, 0.85f, 0.8f, 0.75f, 0.7f };

        #endregion

        #region Swarm strength

        [Space(10)]
        [Header("Swarm Strength")]
        public int MaxSwarmStrengthToHideInForest = 7;
        /// <summary>
        /// List defines the radius for swarm strength 1..10 in this order.
        /// </summary>
        public List<float> SwarmRadius = new List<float>() { 1f, 2f, 4f, 7f, 11f, 15f, 20f, 24f, 28f, 30f };

        [Header("Swarm Speed")]
        [Tooltip("Swarm speed in percent for each army strength")]
        [Space(10)]
        public int[] SwarmSpeedDependingOnSwarmStrength;
        #endregion

        #region Collectable Boid Amounts

        [Space(10)]
        [Header("Max Collectable Boids")]
        /// <summary>
        /// List defines the max amount of collectable boids at a single time for army strength 1..10.
        /// </summary>
        public List<int> MaxCollectableBoids = new List<int>() { 10, 20, 40, 80, 120, 200, 300, 400, 500, 700 };
        #endregion

        #region Army Size

        /// <summary>
        /// List defines the amount of visible boids for army strength 1..10.
        /// </summary>
        [Header("Visible Start Boids")]
        [Space(10)]
        public List<int> VisibleStartBoids = new List<int>() { 1, 10, 30, 50, 65, 80, 95, 110, 125, 140 };

        /// <summary>
        /// List defines the amount of additional visible boids for army strength 1..9.
        /// So 10 isn't included, because there is no additional one.
        /// </summary>
        [Header("Max Additional Visible Boids")]
        [Space(10)]
        public List<int> MaxAdditionalVisibleBoids = new List<int>() { 9, 19, 15, 10, 10, 10, 10, 10, 10, 0 };
        #endregion

        #region Special Boids

        /// <summary>
        /// List defines how many special boids are upgraded for boid strength 1..10 in this order.
        /// Its a factor of 1..VisibleCount. So a strength of 1 means, that 25% of all boids will have this boost.
        /// Upgrade is like power up (currently only mass kills)
        /// </summary>
        [Header("Special Boids")]
        [Space(10)]
        public List<int> SpecialBoids = new List<int>() { 1, 1, 1, 1, 2, 3, 4, 5, 6, 7 };
        #endregion

        #region Formation CoolDown

        [Space(10)]
        [Header("Cooldown Times")]
        public int FormationChangeCooldown = 5;
        public float GlobalActionFreezeCoolDown = 2f;
        public int CoolDownPowerUp = 20;
        public int CoolDownMercenaryCamp = 60;
        public int CoolDownRuneStone = 10;
        public int CoolDownTreasure = 120;

        public int ConquerTimePowerUp = 5;
        public int ConquerTimeMercenaryCamp = 10;
        public int ConquerTimeRuneStone = 8;
        public int ConquerTimeTreasure = 10;
        #endregion

        #region Energy

        [Space(10)]
        [Header("Energy Management")]
        public int DefaultStartEnergy = 10;
        public int EnergyCostSplit = 10;
        public int EnergyCostArrowShot = 50;
        public int EnergyCostPerSecondInFight = 10;
        public int EnergyRestoreInNoEnergyMode = 1;
        public float EnergyRestoreIntervall = 5.0f;
        public int EnergyNeededToLeaveNoEnergyState = 100;
        public int EnergyLowState = 250;
        public int EnergyGainByKill = 40;
        #endregion

        #region Split Speed Up

        /// <summary>
        /// Percent speed up for x-times faster movement as splitter.
        /// </summary>
        [Header("Split Speed Up")]
        [Space(10)]
        public AnimationCurve SplitSpeedUpBehaviour;
        public List<float> SplitSpeedUp = new List<float>(10);
        public List<float> SplitTime = new List<float>(10);
        #endregion

        #region Swarm Rotation

        /// <summary>
        /// Defines the rotation speed of all armies based on boid count. So if 'Till200' is set to 2.5, every value 0-200 is rotate by 2.5 degree per second.
        /// Swarms above 500 boids are rotating with 0.5 degrees per second. Keep in mind that also all setting above will be used.
        /// So a swarms with 250 boids will be use setting for 0-200 and 201-300 at the same time with their respected values.
        /// </summary>
        [Space(10)]
        [Header("Swarm Rotation Speed (depends on boid count)")]
        public float RotationSpeedTill20 = 6f;
        public float RotationSpeedTill40 = 5f;
        public float RotationSpeedTill80 = 4f;
        public float RotationSpeedTill120 = 3f;
        public float RotationSpeedTill200 = 2.5f;
        public float RotationSpeedTill300 = 2f;
        public float RotationSpeedTill400 = 1.5f;
        public float RotationSpeedTill500 = 1f;
        public float RotationSpeedOver500 = 0.5f;
        #endregion

        #region Swarm Fight
        /// <summary>
        /// Time range for fight state.
        /// </summary>
        [Space(10)]
        [Header("Swarm Fight Surprise/Battle State")]
        public float SurpriseStateCooldown = 2f; //2f original wert
        public float BattleStateCooldown = 2f; //2f original wert
        #endregion

        #region Swarm Split/Merge

        #region Boids

        /// <summary>
        ///Time to wait for DeathAnimation
        /// </summary>
        [Space(10)]
        [Header("Boids")]
        public float DeathAnimationTimeToWait = 1.5f;
        #endregion

        #region Circle Formation

        [Header("Circle Formation")]
        [Space(10)]
        [Header("Formation")]
        public int FormationBonusAttackCircle = 100; //Addition in percent to swarm damage
        public int FormationBonusDefenseCircle = 100; //addition in percent to boidlife
        public int FormationBonusSpeedCircle = 100; //additon in percent to speed

        public int EnergyCostFormationChangeCircle;

        public int EnergyRestoreInCircleFormation = 1;

        public int EnergyCostInFightInCircleFormation = 100;

        public int DamageFromArrowInCircleFormation = 100;
        #endregion
        #endregion

        #region Range Attack

        [Space(10)]
        [Header("Range Attack Value Management")]
        /// <summary>
        /// Radius for army strength 1.
        /// </summary>
        public float BaseRadius = 1.0f;

        /// <summary>
        /// +50% radius width per army strength inc.
        /// </summary>
        public float RadiusSteps = 0.5f;

        public List<float> BaseDamageByLevel = new List<float>(10);
        public List<int> EnergyDamageByLevel = new List<int>(10);

        public float RangeAttackCoolDown = 10f;
        public float WeakHitFactor = 0.5f;
        public float CriticalHitFactor = 2.0f;
        #endregion

        #region DamageOnSwarmAttack

        public float RangeAttackDelay = 3.0f;

        public float RangeAttackSlowDown = 2.0f;
        public float SlowDownFactorOnRangeAttackHit = 5.0f;
        public float SlowDownTimeOnRangeAttackHit = 2.0f;
        #endregion

        #region Membership Level
        #endregion

        #region Squad Management

        #region Split Management

        [Space(10)]
        [Header("Merge'n'Split Values")]
        /// <summary>
        /// Defines how many soldiers are required to split a single swarm.
        /// </summary>
        [Tooltip("Defines how many soldiers are required to split a single swarm.")]
        public int MinSizeForSplit = 10;

        /// <summary>
        /// Defines how many swarms could be splitted. 
        /// There are two in the array, because after two splits your army size is too small for a third one.
        /// And the settings is only used after a merge, while split game rules defines how man armis could be created.
        /// </summary>
        public int MaxSplitAmount = 4;

        /// <summary>
        /// CoolDownTime in seconds.
        /// </summary>
        public float SplittCoolDown = 2f;
        #endregion

        #region Merge Management

        /// <summary>
        /// Defines the merge speed for boids collection without split status. Increased in potentially.
        /// </summary>
        public List<float> MergeSpeed = new List<float>();

        /// <summary>
        /// If distance between swarms drop down to this factor * distance for swarm strength * 2(cause its splits can be in all direction and same distance) * addition radius for splitted armies onto main army 
        /// so they can't head and tail to each other...
        /// Distance depends on BaseDistance + steps * caused.
        /// </summary>
        [Range(0.0f, 2.5f)]
        public float FactorForMerge = 0.8f;
        #endregion

        #endregion

        #region Boids Growth

        [Space(4)]
        [Header("Objectives")]
        #region Boid Give Back For KillBaseValue
        #endregion

        #region Relicts
        [Space(10)]
        [Header("Relicts")]
        public int RelictExpBuffValue = 50;
        public int RelictExpBuffDuration;

        [Range(0.0f, 2.0f)]
        public float RelictAttackBuffValue = 0.2f;
        public float RelictAttackBuffDuration = 1.0f;

        [Range(0.0f, 2.0f)]
        public float RelictDefenseBuffValue = 0.2f;
        public float RelictDefenseBuffDuration = 1.0f;

        [Range(0.0f, 2.0f)]
        public float RelictSpeedBuffValue = 0.15f;
        public float RelictSpeedBuffDuration = 0.50f;

        public int RelictEnergyBuffValue = 9999; 
        public float RelictEnergyBuffDuration = 0.50f;

        /// <summary>
        /// With a value of 30, the respawn could be generated 30 tiles away.
        /// </summary>
        [Header("Offset for Spawn")]
        public int RelictSpawnMinOffset = 10;
        public int RelictSpawnMaxOffset = 20;
        #endregion

        #region Endless
        public float EndlessPointToGold = 0.5f;

        /// <summary>
        /// The factor to convert endless points to xp. This will be calculated with points + circle formation factorials.
        /// </summary>
        public float EndlessPointToXp = 0.1f;
        #endregion

        #region Points
        /// <summary>
        /// Defines how the collected score will be converted to endless points (or even gold, currently endless screen still in use).
        /// </summary>
        public float ScoreToPointsFactor = 0.1f;
        #endregion

        #region Round

        /// <summary>
        /// Value to win the round, if reached.
        /// </summary>
        [Space(10)]
        [Header("Game Round")]
        public bool IsEndless = false;
        public bool UsePlayTime = false;
        public int PointsNeededToWinRound = 2000;

        public int PointsPerKill = 100;

        /// <summary>
        /// The time to wait while round is running.
        /// </summary>
        public uint RoundTimeInSeconds = (uint)TimeSpan.FromMinutes(10).TotalSeconds;

        /// <summary>
        /// Factor for points needed till round is set to private.
        /// Start point value: PointsNeededToWinRound * this factor.
        /// Points increase until round reach PointsNeededToWinRound value
        /// </summary>
        public float PointsNeededTillRoundIsSetToPrivateFactor = 0.75f;
        #endregion
        #endregion

        #region Rewards

        #region XP

        public bool XpForKillActive;
        [Space(10)]
        [Header("XP Rewards")]
        /// <summary>
        /// Amount of XP when colllecting a given amount of boids.
        /// </summary>
        [Header("Time to wait for Death An")]
        [Space(10)]
        public int XpCollectBoids = 5;
        public int CollectBoidsForXp = 100;

        public int XpKillPlayer = 5;
        public int XpMatchWon = 50;
        /// <summary>
        /// There is one entry per rank, sized to fit MaxPlayersPerRoomCount at its default of 8.
        /// </summary>
        public List<int> XpMatchRanking = new List<int>(8) { 40, 40, 40, 40, 30, 30, 30, 30 };

        public int FixedBonusXpAtRoundFinished = 100;
        #endregion

        #region GOLD
        /// <summary>
        /// Defines the min/max interval in which a fixed gold value is added to a collected boid.
        /// </summary>
        [Space(10)]
        [Header("Gold Rewards")]
        public Vector2 InGameLevelGoldValue = new Vector2(1f, 5f);
        public int BonusGoldForWin = 15;
        /// <summary>
        /// There is one entry per rank, eight in all, matching the room size of 8.
        /// </summary>
        public List<int> BonusGoldForRank = new List<int>(8) { 40, 40, 40, 40, 30, 30, 30, 30 };
        #endregion

        #region OfflineRewards
        [Space(10)]
        [Header("Offline Mode Reward Factor")]
        public float GoldOfflineCollectFactor = 0.5f;
        public float GoldOfflineMatchFactor = 0.5f;
        public float XpOfflineCollectFactor = 0.5f;
        public float XpOfflineMatchFactor = 0.5f;
        #endregion
        #endregion

        #region Exchange
        public int GoldToRubiesFactor = 50;

        [Space(10)]
        [Header("Calculation Price Time Skip")]
        public AnimationCurve GoldToTimeCurve;
        public AnimationCurve TimeToSkipCurve;
        #endregion

        #region Balance Factors
        #region Bots

        [Space(10)]
        [Header("WaitingScreen")]
        public int WaitingScreenTimeToWait = 3;
        #endregion

        #region Difficulty Settings

        [Space(10)]
        [Header("Ai Settings")]
        public BotDifficulty[] BotDifficulties = new BotDifficulty[5];

        public PlayerLevel[] PlayerLevels = new PlayerLevel[5];

        public bool ShowAiStrategyInEditor = true;
        #endregion


        #region Dynamic Difficulty Settings

        [Space(10)]
        [Header("Ai Director")]
        public bool UseDynamicAiDifficulty = true;

        public int BestPlayerScoreDeficitToNerfAi = 300;
        public int BestPlayerScoreLeadToBuffAi = 150;

        public float AiDirectorFirstTickDelay = 20f;
        /// <summary>
        /// Ai director checks it status every X seconds and tries to balance easy/vary hard versus best player reached score.
        /// </summary>
        [Range(5, 60f)]
        public float AiDirectorTickInSeconds = 10f;
        #endregion
        #endregion

        #region START VALUES
        #region Skills And LevelUp

        [Space(10)]
        [Header("Start Values")]
        public int RubiesAtStart = 30;
        public int GlobesAtStart = 10;
        public int GoldAtStart = 2000;
        public int GoldToGlobesExchangePrice = 1000;
        public int RubiesToGlobesExchangePrice = 10;
        #endregion

        #region Tutorial
        [Space(10)]
        [Header("Tutorial")]
        public bool TutorialSkipEnabled = true;

        public int TutorialGoldStartValue = 1000;
        public int TutorialRubyStartValue = 5;
        public int TutorialManaStartValue = 3;

        public int HeroUnlockLevel = 10;
        #endregion

        #region Videos

        [Space(10)]
        [Header("Video Values")]
        public float FactorForTapsToCloseForgeVideo = 0.5f;
        public int TapsToOpenChest = 20;

        public bool ShowVideoInterstitialAfterMatchResultForEveryone;
        #endregion

        #region Inapp Sales Def/Max/Min values
        /// <summary>
        /// Defines how long the player is excepted to not leave the store for starter packages.
        /// </summary>
        [Space(10)]
        [Header("Ianpp Sales")]
        public int StarterPackagePlayerLevelCap = 7;
        public int StarterPackageAvailableHours = 2;

        public int InappSaleDurationInHours = 2;
        #endregion

        #region Hero

        #region Range Attack

        [Space(10)]
        [Header("Hero Range Attack")]
        /// <summary>
        /// Defines how big the hero range attack will be.
        /// </summary>
        public float HeroAttackRadius = 3.0f;

        public List<int> HeroRangeAttackDamage = new List<int>() { 5, 10, 20, 40, 60, 100, 150, 200, 250, 300 };
        public List<int> HeroRangeEnergyDamage = new List<int>() { 100, 100, 100, 100, 100, 100, 100, 100, 100, 100 };
        #endregion

        #region Teleporter

        [Space(10)]
        [Header("Hero Teleporter")]
        public int HeroTeleporterAttackRadius = 25;
        public int HeroTeleporterAttackBoidDamage = 20; // boid kill factor for hit
        public int HeroTeleporterAttackEnergyDamage = 15;
        #endregion

        #region Poison Cloud

        [Space(10)]
        [Header("Hero Poison Cloud")]
        public int HeroPoisonCloudDamage = 5; // boid kill factor for hit
        public int HeroPoisonCloudEnergyDamage = 3;

        public float HeroPoisonCloudLifetime = 5.0f;
        public float HeroPoisonCloudTimeTillActive = 2.5f;

        /// <summary>
        /// Defines how big the PoisonClouds will be.
        /// </summary>
        public float HeroPoisonCloudRadius = 3.0f;
        public float HeroPoisonCloudSpawnFrequency = 1.5f;
        public int HeroPoisonCloudSpawnAmount = 3;

        /// <summary>
        /// Defines how much poison clouds spawn effects last dull effect in %.
        /// </summary>
        public float HeroPoisonCloudSpawnAmountMultiplier = 1.5f;
        #endregion

        #region Terror Goat
        [Space(10)]
        [Header("Hero Terror Goat")]
        /// <summary>
        /// Defines the active time of the goat/bomb while spell is active.
        /// </summary>
        public float HeroTerrorGoatActivityTime = 8.0f;

        public int HeroTerrorGoatEnergyDamage = 15;

        public int HeroTerrorGoatBombRadius = 7;
        public int HeroTerrorGoatBombBoidDamage = 100;
        public int HeroTerrorGoatBombEnergyDamage = 50;

        public int HeroTerrorGoatHitSwarmScore = 20;
        public int HeroTerrorGoatBombHitSwarmScore = 50;
        #endregion
        #endregion

        #region Power Ups

        #region BoidMagnet

        [Space(10)]
        [Header("PowerUps")]
        public float PowerUpBoidMagnetDistanceIncreaseFactor = 4f;
        public float PowerUpBoidMagnetDuration = 20f;
        public int PowerUpBoidMagnetBoidCount = 50;
        #endregion

        #region PowerBomb
        public int PowerUpBombDamage = 100; // Boid lifes to detract for killing
        public int PowerUpBombEnergyDamage = 50; // Energy to detract for catching a bomb
        public float PowerUpBombDamageImpactRadius = 2.5f; // affected ground size for taking damage
        public float PowerUpBombTimeTillArmed = 2f; // time till bomb is armed (no damage is done)
        #endregion

        #region PowerStar
        public float PowerUpStarDuration = 10f;
        public float PowerUpStarSpeedUpFactor = 2f;
        #endregion
        #endregion

        #region Notifications
        [Space(10)]
        [Header("DailyNotifications")]
        public int NotificationStartDayAfterClose;

        public int NotificationDuringTheWeekFireTimeHour = 19;
        public int NotificationDuringTheWeekFireTimeMinute;
        public int NotificationWeekendFireTimeHour = 14;
        public int NotificationWeekendFireTimeMinute;

        public int NotificationFireDayDistance = 1;
        #endregion

        #region Shop Offers
        [Space(10)]
        [Header("Shop Offers")]
        public List<DailyOffer> DailyOffers = new List<DailyOffer>();
        
        public ChestOffer ChestGold;
        public ChestOffer ChestXp;
        public ChestOffer ChestPowerUp;
        public ChestOffer ChestAd;
        public ChestOffer ChestVideo;

        #endregion
        #endregion

        #region Rewarded AD and their rewards values
        /// <summary>
        /// Min reward for an app of the day click.
        /// </summary>
        [Space(10)]
        [Header("App Of The Day Reward")]
        public int MinAppOfTheDayReward = 1;

        /// <summary>
        /// Max reward for an app of the day click.
        /// </summary>
        public int MaxAppOfTheDayReward = 10;

        /// <summary>
        /// Factor to have the app of the day rewarded in gems.
        /// </summary>
        public float AppOfTheDayRewardFactorToRubies = 0.02f;
        #endregion

        #region Facebook
        #endregion

        #region Daily-GEM Chest

        [Space(10)]
        [Header("Daily-Ruby Chest")]
        public bool DailyRubyChestsEnabled = true;
        public int MinDailyRubyChestReward = 20;
        public int MaxDailyRubyChestReward = 40;
        #endregion

        #region MetaChest
        [Space(10)]
        [Header("TreasureChamber")]

        public TreasureChest MetaChest;
        #endregion

        #region Game Config

        #region DailyRewards (1-7 days)

        [Space(10)]
        [Header("Daily-Reward 7 days")]
        public bool DailyReward7DaysEnabled = true;
        public List<Reward> DailyRewards6Days = new List<Reward>()
        {
            new Reward(){RewardType = RewardType.Rubies, RewardValue = 50, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Gold, RewardValue = 500, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Rubies, RewardValue = 100, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Gold, RewardValue = 1000, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Rubies, RewardValue = 75, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Rubies, RewardValue = 150, Payload = string.Empty},
            new Reward(){RewardType = RewardType.IabItem, RewardValue = 0, Payload = "tinyarmy.pack.freya"},
        };
        #endregion

        #region LeagueInvite

        [Space(10)]
        [Header("LeagueInvite")]
        public List<Reward> LeagueInviteRewards = new List<Reward>()
        {
            new Reward(){RewardType = RewardType.Gold, RewardValue = 100, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Gold, RewardValue = 500, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Gold, RewardValue = 750, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Gold, RewardValue = 1000, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Rubies, RewardValue = 1, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Rubies, RewardValue = 5, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Rubies, RewardValue = 10, Payload = string.Empty},
            new Reward(){RewardType = RewardType.Rubies, RewardValue = 15, Payload = string.Empty}
        };

        public int LeagueInviteCardCheckingLockedInMinutes = 60;
        #endregion

        #region VideoChest

        [Space(10)]
        [Header("Video Chest")]
        public int VideoChestAvailableIntervallInMinutes = 360;
        #endregion
        #endregion

        #region Pack Codes

        
        #region Store Offers
        [Space(10)]
        [Header("Hero Offer")]
        public Reward HeroOfferFixedDiscount = new Reward(RewardType.Rubies, 50, string.Empty);
        public int HeroOfferDurationInMinutes = 360;
        public bool ValidateOffers = true;
        [Range(0.0f,1.0f)]
        public float WonMatchSkillOfferDiscount = 0.1f;
        #endregion

        
        #region Inventory UI

        #region TreasureChamber
        [Space(10)]
        [Header("Treasure Chamber")]
        public int MaxCollectableCard = 8;

        // Rubys value
        public List<int> PurchaseSkillCardTiers = new List<int>() { 150, 250, 500, 750, 1000, 1250, 1500, 1750, 2000 };
        
        public float MinBonusCardProbIncPerPurchase = 0.1f;
        public float MaxBonusCardProbIncPerPurchase = 0.2f;
        
        public int DoubleCardRubyCosts = 5;
        #endregion

        #region Links

        [Space(10)]
        [Header("Links")]
        public string UrlAboutUs = "https://www.company.example/imprint/";
        public string UrlTermsOfUse = "https://www.publisher.example/terms";
        public string UrlDataPrivacy = "https://www.company.example/privacy/";
        public string UrlHelpCenter = "https://help.example/hc/de";
        public string UrlNewsPage = "https://social.example/gamepage/";
        #endregion
        #endregion

        #endregion

        #region InternetFunctions
        #region Server

        [Space(10)]
        [Header("Server")]
        /// <summary>
        /// Backend API server for invites. Invite friends and get reward by using other invite code on sign in.
        /// </summary>
        public string BackendServerUrl = "https://backend.example/";
        public string DevBackendServerUrl = "https://backend-staging.example/";
        public string MapDataServerUrl = "https://storage.example/mapdata/data_XXX.json";

        public string InfluencerLandingPageUrl = "http://landing.example/";
        public string DevInfluencerLandingPageUrl = "http://devlanding.example/";
        public bool isBackendServerOnline;

        #endregion
        #endregion

        #region Advert providers configuration
        [Header("Tapjoy")]
        [Space(10)]
        public bool IsTapJoyAsAdvertiserActive = false;
        public bool MoveDonePreOfferwallTasksDown = false;
        #endregion
        #region Config / Integrity

         /// <summary>
        /// Defines if non us and non Europe users are blocked from playing. Based on their account location.
        /// </summary>
        [Space(10)]
        [Header("Config")]
        public bool AreNonEuropeUserBlocked = false;

        /// <summary>
        /// Enables checking for license by Google. This is basically security check (which shutdown client if it gets tricked by a hacker). Read more here: http://developer.android.com/google/play/licensing/index.html 
        /// </summary>
        public bool IsAppLicensingCheckEnabled = false;

        /// <summary>
        /// Enables checking for unauthorized version of the game by Google. Read more @ http://developer.android.com/google/play/licensing/index.html
        /// </summary>
        public bool IsSignatureCheckEnabled = false;

        public int CompetitionStartUnixTimestamp = 0;

        public int CompetitionEndUnixTimestamp = 0;

        #endregion

        #region Influencer Tracker

        [Space(10)]
        [Header("InfluencerTracker Friends")]
        public List<InfluencerFriend> TrackerFriends = new List<InfluencerFriend>();

        [Space(10)]
        [Header("App Share")]
        public int RubiesForShare = 5;
        public int RubiesForShareEverywhere = 300;
        public int RubiesForFacebookLike = 20;
        public int MaxShareRewardCount = 5;
        public float SecondsToRewardForShare = 300.0f;

        public string TapJoyTutorialEngagementID = "EngagementID";
        #endregion

        #region League

       
        /// <summary>
        /// Id of the season we are playing in (e.g. 2 or 3 or 4).
        /// </summary>
        [Space(10)]
        [Header("League")]
        public int LeagueSeasonId = 0;

        public int LeagueJoinStartedUnixTimestamp = 0;

        public int LeaguePlayingStartUnixTimestamp = 0;

        public int LeagueEndedUnixTimestamp = 0;

        public int LeagueNewsId;

        public string LeagueResultUrl = "https://social.example/gamepage/";
        public List<LeagueTeam> LeagueTeams = new List<LeagueTeam>()
        {
            new LeagueTeam() { TeamId = 1, TeamName = "Team 1"},
            new LeagueTeam() { TeamId = 2, TeamName = "Team 2"},
            new LeagueTeam() { TeamId = 3, TeamName = "Team 3"},
            new LeagueTeam() { TeamId = 4, TeamName = "Team 4" }
        };
        public string[] LeagueYoutuberUserIDs = new[] { "1", "2", "3", "4" };
        public int LeagueJoinTeamLocalDelayInSeconds = 60;
        public int MaxLeagueTeamSize = 500;

        #endregion

        #region PreOfferWall

        [Space(10)]
        [Header("PreOfferWall Rewards")]
        public int RubiesForActivatePush = 5;
        public int RubiesForFacebookConnect = 10;
        public int PreOfferwallRubiesForVideo = 10;

        public int PreOfferwallVideoRewardDelay = 60;
        public int PreOfferwallStandardRewardDelay = 40;
        
        [Space(10)]
        [Header("Facebook Reward")]
        public Reward FacebookConnectOneTimeReward = new Reward() { RewardType = RewardType.Gold, RewardValue = 1000 };

        public List<PreOfferwallType> PreOfferwallAvailableTasks = new List<PreOfferwallType>()
        {
            PreOfferwallType.NativeShareEverywhere,
            PreOfferwallType.ActivatePush,
            PreOfferwallType.FacebookConnect,
            PreOfferwallType.FacebookLike,
            PreOfferwallType.FacebookShare,
            PreOfferwallType.WhatsappShare,
            PreOfferwallType.NativeShare,
            PreOfferwallType.OfferwallFyber,
            PreOfferwallType.OfferwallTapjoy,
        };

        public int GetPreOfferwallTaskIndex(PreOfferwallType task)
        {
            // This returns -1 when the task is not in the list. Because the list is public,
            // replacing it with server data can change the indices.
            return PreOfferwallAvailableTasks.IndexOf(task);
        }

        [Space(10)]
        [Header("Config")]
        public bool IsNewHeroesEnabled = true;

        public int Signature = 2086318459;

        #endregion

        #region Season

        [Space(10)]
        [Header("Live Missions")]
        public int LiveMissionDelayBetweenMissions = 40;

        public float LiveMissionRangeAttackCoolDown = 5.0f;
        public float LiveMissionMineMarathonCoolDown = 5.0f;

        public int LiveMissionLastManStandingScannerGroupCount = 4;

        #endregion

        #region Skill Cards

        [Space(10)]
        [Header("Active Skills")]
        public int MaxActiveSkills = 2;

        public int MaxSkillHealth = 400;
        public int MinSkillHealthForRepair = 80;
        public int SkillHealthGainPerKill = 40;

        public float SkillSwordAttackRadius = 15f;

        /// <summary>
        /// The three colours run red, yellow and green, built from 0–255 byte values divided by 255
        /// into Unity's 0–1 range.
        /// </summary>
        public Color[] SkillHealthTextColor = new[]
        {
            new Color(255 / 255.0f, 18 / 255.0f, 18 / 255.0f),
            new Color(255 / 255.0f, 194 / 255.0f, 0 / 255.0f),
            new Color(107 / 255.0f, 226 / 255.0f, 0 / 255.0f)
        };

        [Space(10)]
        [Header("Skill Card Upgrade")]
        public Reward UpgradeSkillCardCosts = new Reward(RewardType.Gold, 200, string.Empty);
        public Reward SkipUpgradeSkillCardCosts = new Reward(RewardType.Rubies, 1, string.Empty);
        #endregion

        #region Hero

        [Space(10)]
        [Header("Hero")]
        public int HeroTimerDurationInMinutes = 5880;
        #endregion

        #region Competition

        [Space(10)]
        [Header("Player Stats")]
        public int KcalBurnedPerHour = 120;


        public PlayerStatsType CompetitionType = PlayerStatsType.None;
        public uint CompetitionTarget = 1;

        #endregion

        #region enums

        public enum HitIntensity
        {
            Weak,
            Regular,
            Critical
        }
        #endregion

        #region FuncMethods
        public int ConvertGoldToRubies(int goldValue)
        {
            // The value is divided as a float and rounded to the nearest integer. With the default
            // factor of 50, 120 gold gives 2.4, which rounds to 2, and 125 gold gives 2.5, which
            // rounds to 2 under Unity's round-half-to-even rule. A factor of 0 leads to an
            // infinite or NaN quotient before the rounding.
            return Mathf.RoundToInt(goldValue / (float)GoldToRubiesFactor);
        }
        #endregion
    #region CalcValueFunc
        public int CalcTimeOnPrice(float goldPrice)
        {
            // Prices above the curve's last key are clamped to that key's time and then rounded to
            // a whole number. Evaluate and the multiply then stay within the range the curve
            // defines.
            if (GoldToTimeCurve.keys.Last().time < goldPrice)
            {
                // Rounding here can move the clamped price a little away from the last key.
                goldPrice = Mathf.RoundToInt(GoldToTimeCurve.keys.Last().time);
            }

            // The curve gives a fraction, and multiplying it by the price gives minutes. For
            // example, a price of 200 with a curve value of 0.3 gives 60 minutes, which is
            // returned as 3600 seconds.
            var percent = GoldToTimeCurve.Evaluate(goldPrice);

            // The rounded minutes are converted to seconds when they are returned.
            var timeInMin = Mathf.RoundToInt(percent * goldPrice);

            // Any result under one minute, including zero or a negative curve value, is raised to
            // 60 seconds, so a duration is never shorter than a minute.
            if (timeInMin < 1)
            {
                return 60;
            }
            else
            {
                return timeInMin * 60;
            }
        }

        public int CalcSkipPrice(float seconds)
        {
            // Seconds are turned into minutes first, so the curve's x axis is in minutes. For
            // example, 1800 s becomes 30 min, and a curve value of 0.5 then gives a price of 15.
            var time = seconds / 60;

            // Durations beyond the last key use the last key's minutes. The price therefore stops
            // rising past that point, unlike the unclamped input.
            if (TimeToSkipCurve.keys.Last().time < time)
            {
                time = TimeToSkipCurve.keys.Last().time;
            }
            var skip = TimeToSkipCurve.Evaluate(time);

            // The price is the curve value multiplied by minutes, rounded to the nearest integer.
            var price = Mathf.RoundToInt(skip * time);

            // Five is the lowest skip price. Short timers and curve values that round to less than
            // 5 are all charged 5.
            if (price < 5)
            {
                return 5;
            }

            return price;
        }
    #endregion

        #region Army Impact On Battle

        public float GetSwarmDamage(int swarmStrength)
        {
            // SwarmDamage0 is indexed directly, with no bounds check. The strength passed in must
            // lie within the array's length, or an IndexOutOfRangeException is thrown.
            return SwarmDamage0[swarmStrength];
        }
        #endregion
        #region GetObjFromLists

        /// <summary>
        /// This is a linear search that returns the first team with a matching id. If the id is not
        /// found it returns null, so callers have to handle that.
        /// </summary>
        public LeagueTeam GetLeagueTeamById(int teamID)
        {
            for (int i = 0; i < LeagueTeams.Count; i++)
            {
                if (LeagueTeams[i].TeamId == teamID)
                {
                    return LeagueTeams[i];
                }
            }
            return null;
        }
        public string GetInfluencerLandingPage()
        {
            // Debug builds, which include development builds, get the dev landing page.
            return UnityEngine.Debug.isDebugBuild ? DevInfluencerLandingPageUrl : InfluencerLandingPageUrl;
        }

        #endregion

    #region jsonIntegration


        public void ParseConfigJSON(JSONObject json) {
            var values = json.GetField("values");

            if (values != null) {
                #region league invite rewards
                // The list is cleared only when "invite_rewards" is present and is an array. If
                // the key is missing or malformed, the current rewards stay untouched.
                var inviteRewards = values.GetField("invite_rewards");
                if (inviteRewards != null && inviteRewards.IsArray) {
                    LeagueInviteRewards.Clear();

                    foreach (var reward in inviteRewards.list) {
                        RewardType rewardType = RewardType.None; // a type string that matches no case gives None
                        // Each entry has to be a pair of [type string, number]. Entries that fail
                        // this check are skipped, so the list can end up shorter than the array,
                        // or empty.
                        if (reward != null && inviteRewards.IsArray && reward[0] != null && reward[1] != null && reward[0].IsString && reward[1].IsNumber) {
                            switch (reward[0].str) {
                                case "gold": { 
                                    rewardType = RewardType.Gold;
                                } 
                                break;
                            case "globes":
                             {
                                    rewardType = RewardType.Globes;
                                }
                                break;
                            case "gems":
                            {
                                    rewardType = RewardType.Rubies;
                                }
                                break;
                        }
                            // The number is cast straight to int, so any fraction is cut off. For
                            // example, 7.9 becomes 7.
                            LeagueInviteRewards.Add(new Reward(rewardType, (int)reward[1].n, string.Empty));
                        }
                    }
                }
                #endregion
            }
        }

        #endregion


        #region BalancingMethods
        /// <summary>
        /// Save instance, because only one should exist per game.
        /// </summary>
        private void Awake()
        {
            // The newest instance replaces any earlier one without a check, and this happens in
            // edit mode too.
            Instance = this;
        }

        // Use this for initialization
        private void Start()
        {
            // Loading is started from Start rather than Awake, so other components can subscribe
            // to OnBalancingUpdated during their own Awake before the first notification.
            LoadBalancingData();
        }

        private void LoadBalancingData(bool force = false)
        {
            // The skip flag is honoured here only in debug builds when no force is asked for.
            // GetBalancingFromServer also checks dontUpdateBalancing itself, without looking at
            // force or the build type.
            if (!force && UnityEngine.Debug.isDebugBuild && dontUpdateBalancing)
            {
                NoBalancingFound();
                return;
            }

            // The request runs as a coroutine on this MonoBehaviour, so disabling or destroying
            // the object stops it before any parse or notification.
            StartCoroutine(GetBalancingFromServer());
        }

        /// <summary>
        /// This raises the same event as a successful parse. Subscribers cannot tell "updated"
        /// apart from "kept the current values", and they are expected to read the fields either
        /// way.
        /// </summary>
        private void NoBalancingFound()
        {
            DebugController.Log("No Balancing data found!");
            // A copy is not taken before the null check and the call, unlike the lock-free add and
            // remove above. The event is only raised from Unity callbacks and coroutines on the
            // main thread.
            if (onBalancingUpdated != null)
            {
                onBalancingUpdated();
            }
        }

        private void ParseJSON(JSONObject json)
        {
            fsSerializer serializer = new fsSerializer();

            // The payload arrives with its keys and strings wrapped in single quotes, so every
            // double quote that Print adds is stripped first and each single quote is then turned
            // into a double quote. This order matters, because doing the swap first would remove
            // the quotes it had just made. A value that itself holds a double or single quote is
            // changed by these two steps before it is parsed.
            var jsonStr = json.Print().Replace("\"", string.Empty);
            jsonStr = jsonStr.Replace("'", "\"");

            fsData data = fsJsonParser.Parse(jsonStr);

            object deserialized = null;
            // AssertSuccess throws when FullSerializer cannot map the data onto Balancing. The
            // exception leaves the coroutine before the copy and before listeners are told, so the
            // current values stay in place and no update event is raised.
            serializer.TryDeserialize(data, typeof(Balancing), ref deserialized).AssertSuccess();

            // Deserializing produces a separate Balancing object, and only its public instance
            // fields are copied onto this instance. Private serialized fields such as
            // dontUpdateBalancing and BalancingFileName, and the static Instance, are never
            // overwritten by server data. Any public field the JSON leaves out keeps its current
            // value, such as one set in the inspector.
            var fieldInfos = deserialized.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            var fieldsInData = data.AsDictionary;

            foreach (var fieldInfo in fieldInfos)
            {
                if (fieldsInData.ContainsKey(fieldInfo.Name))
                    fieldInfo.SetValue(this, fieldInfo.GetValue(deserialized));
            }

            // Listeners are told only after every field has been copied, so a handler never sees a
            // half-updated set of values.
            if (onBalancingUpdated != null)
            {
                onBalancingUpdated();
            }
        }

        private IEnumerator GetBalancingFromServer()
        {
            // Being offline, or having the flag set, still raises the update event through
            // NoBalancingFound. Listeners that wait for the event therefore go on with the values
            // already present.
            if (Application.internetReachability == NetworkReachability.NotReachable || dontUpdateBalancing) {
                NoBalancingFound();
                yield break;
            }

            var url = "https://storage.example/cp/" + BalancingFileName + ".json";

            // The path is built as storage base + "cp/" + BalancingFileName + ".json". With the
            // default name, the file fetched is "balancing.json".
            WWW www = new WWW(url);
            yield return www;

            // Any transport or HTTP error is logged and handled the same as having no data, so the
            // game keeps running on its built-in values.
            if (www.error != null) {
                UnityEngine.Debug.LogError(www.error);
                NoBalancingFound();
                yield break;
            }

            if (string.IsNullOrEmpty(www.text)) {
                NoBalancingFound();
                yield break;
            }
            
            // A body that is not valid JSON still produces a JSONObject. In that case the "data"
            // lookup below returns null and the code falls back to having no balancing.
            JSONObject jsonData = new JSONObject(www.text);

            // check for error in response
            var jsonBalancing = jsonData.GetField("data");

            if (jsonBalancing == null || jsonBalancing.IsNull) {
                NoBalancingFound();
                yield break;
            }
            ParseJSON(jsonBalancing);
        }
        #endregion
    }
}
