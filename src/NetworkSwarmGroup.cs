/*
 * Bridges a SwarmGroupController and Photon. The Send methods turn commands into PUN RPCs on this
 * object's PhotonView, and the PunRPC handlers convert the received arguments back into typed
 * values and pass them to the controller on each receiving client. Most commands go to
 * PhotonTargets.All, so the sender runs them through the same handler as everyone else.
 * Group-state packages go only to the other clients, and a joining player's init request goes to
 * the master client. Enums and bools travel as bytes, and positions travel as Vector2 through
 * Helpers. An optional per-view text log, only possible in the editor, records sent and received
 * messages.
 */
using System;
using System.IO;
using System.Linq;
using TinyArmies.ConquerObject;
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using UnityEngine;

namespace TinyArmies
{
    /// <summary>
    /// Network interface for <see cref="SwarmGroupController"/>.
    /// 
    /// Handles all the RPC and the communication between players.
    /// </summary>
    [RequireComponent(typeof(SwarmGroupController))]
    public class NetworkSwarmGroup : Photon.MonoBehaviour
    {
        public bool LoggingEnabled;
        private SwarmGroupController swarmGroupController;
        /// <summary>
        /// Holds the last package sent by SendGroupUpdate. It starts empty, so only an empty first
        /// package would be blocked as a repeat.
        /// </summary>
        private byte[] lastSendGroupUpdate = new byte[0];
        /// <summary>
        /// Timestamp of the newest group package applied. Because it starts at 0, a package stamped
        /// 0 or less is never applied.
        /// </summary>
        private double lastReceivePackage = 0;

        private StreamWriter trafficWriter;

        /// <summary>
        /// Labels for logging, carried in each group update's package.
        /// </summary>
        public enum RequestType
        {
            MoveToPoint,
            StoppMovement,
            Split,
            Merge,
            Formation,
            Update,
            RangeAttack,
            Fight,
            Teleport
        }

        private void Awake()
        {
            swarmGroupController = GetComponent<SwarmGroupController>();

            // Never on release
            if (!Application.isEditor)
                LoggingEnabled = false;

            // This is checked after the editor test, so a value set in the inspector only opens a
            // log file when running in the editor.
            if (LoggingEnabled)
                EnableLogging();
        }

        /// <summary>
        /// Logging can also be started from the component's context menu while playing, after which
        /// this group's logged sends and receives are written out.
        /// </summary>
        [ContextMenu("Enable Logging")]
        private void EnableLogging()
        {
            LoggingEnabled = true;
            // One file is created per PhotonView and named by its view ID, so several groups log
            // side by side in the working directory.
            trafficWriter = new StreamWriter("SwarmGroup_" + photonView.viewID + ".txt");
        }

        private void OnApplicationQuit()
        {
            if (LoggingEnabled)
                trafficWriter.Close();
        }

        private void OnDestroy()
        {
            // Every client that logs has its own writer for the view, so each closes it.
            if (LoggingEnabled)
                trafficWriter.Close();
        }

        public void SendOnSwarmMove(Vector3 tapPosition)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine(">>> " + DateTime.Now.ToString("HH:mm:ss:fff") + " SendOnSwarmMove: " + tapPosition + " " + name);

            // PhotonTargets.All also runs the RPC locally, so the tapping client moves its group
            // through the same RequestOnMoveToPoint path as remote clients.
            PhotonNetwork.RPC(photonView, "RequestOnMoveToPoint", PhotonTargets.All, false, Helpers.Vector3ToVector2(tapPosition));
        }

        public void SendOnSwarmStop(Vector3 tapPosition)
        {
            // In the tutorial the stop is applied locally only, with no RPC and no log line.
            if (TutorialController.Instance.IsInTutorial)
            {
                RequestOnStoppGroupMovement(Helpers.Vector3ToVector2(tapPosition));
                return;
            }

            if (LoggingEnabled)
                trafficWriter.WriteLine(">>> " + DateTime.Now.ToString("HH:mm:ss:fff") + " SendOnSwarmStop: " + name);

            PhotonNetwork.RPC(photonView, "RequestOnStoppGroupMovement", PhotonTargets.All, false, Helpers.Vector3ToVector2(tapPosition));
        }

        public void SendPrepareHeroRangeAttack(int skillID)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine(">>> " + DateTime.Now.ToString("HH:mm:ss:fff") + " SendPrepareHeroRangeAttack: " + name + ", " + skillID);
        }

        public void SendFireHeroRangeAttack(byte skillEffectType, bool isFullUpgrade)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine(">>> " + DateTime.Now.ToString("HH:mm:ss:fff") + " SendFireRangeAttack: " + name + ", " + skillEffectType);

            // Only the effect type and the upgrade flag are sent. The handler logs them but calls
            // the controller without arguments.
            PhotonNetwork.RPC(photonView, "RequestOnFiredHeroRangeAttack", PhotonTargets.All, false, skillEffectType, isFullUpgrade);
        }

        
        public void SendDestroyOnMerge(int winnerID, Vector3 lastSwarmPosition, SwarmController.HitByType hitByType, bool isLastManStandingRespawnKill)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine(">>> " + DateTime.Now.ToString("HH:mm:ss:fff") + " SendDestroyOnMerge: " + name);

            // The flag is sent as a single byte, 0x1 or 0x0, and RequestDestroyOnMerge turns it
            // back into a bool by comparing it with 1.
            PhotonNetwork.RPC(photonView, "RequestDestroyOnMerge", PhotonTargets.All, false, winnerID, Helpers.Vector3ToVector2(lastSwarmPosition), (byte)hitByType, (isLastManStandingRespawnKill ? (byte)0x1 : (byte)0x0));
        }

        public void SendDeactivateSwarm(int swarmID, bool isSwarmMerge, SwarmController.HitByType hitByType,bool isLastManStandingRespawnKill)
        {
            // We want to make sure the host has priority for sending this update
            if (!PhotonNetwork.isMasterClient)
                return;

            if (LoggingEnabled)
                trafficWriter.WriteLine(">>> " + DateTime.Now.ToString("HH:mm:ss:fff") + " SendDestroySwarm: " + name + " " + swarmID);

            // Only the master client reaches this point, so all clients apply the deactivation
            // from a single sender.
            PhotonNetwork.RPC(photonView, "RequestDeactivateSwarm", PhotonTargets.All, false, swarmID, (isSwarmMerge ? (byte)0x1 : (byte)0x0), (byte)hitByType, (isLastManStandingRespawnKill ? (byte)0x1 : (byte)0x0));
        }

        public void SendInitGroupUpdate(byte[] bytes, int targetId)
        {
            if (LoggingEnabled)
            {
                string s = string.Empty;
                // Bytes are joined as decimal numbers with no separator, so the bytes 1,23 and
                // 12,3 both print as 123.
                for (int i = 0; i < bytes.Length; ++i)
                {
                    s += bytes[i];
                }

                trafficWriter.WriteLine(">>> " + DateTime.Now.ToString("HH:mm:ss:fff") + " SendInitGroupUpdate: " + s);
            }

            // Sent to all other clients with targetId attached, and each receiver passes both on
            // to its controller.
            PhotonNetwork.RPC(this.photonView, "OnInitGroupUpdate", PhotonTargets.Others, false, bytes, targetId);
        }

        public void SendRequestOnGroupInit(int targetId)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine(">>> " + DateTime.Now.ToString("HH:mm:ss:fff") + " SendRequestOnGroupInit: " + name);

            // Asks the master client for this group's state on behalf of the player with targetId.
            // The master handles the request in OnRequestInitGroupUpdate.
            PhotonNetwork.RPC(photonView, "OnRequestInitGroupUpdate", PhotonTargets.MasterClient, false, targetId);
        }

        public void SendGroupUpdate(byte[] bytes, RequestType requestType)
        {
            // Skips a package whose bytes equal the previous one sent. For example, two identical
            // Update packages in a row are sent only once, while a different package in between
            // lets the repeat through.
            if (lastSendGroupUpdate.SequenceEqual(bytes))
            {
                if (LoggingEnabled)
                    trafficWriter.WriteLine("Blocked SendGroupUpdate");

                return;
            }

            if (LoggingEnabled)
            {
                string s = string.Empty;
                for (int i = 0; i < bytes.Length; ++i)
                {
                    s += bytes[i];
                }

                trafficWriter.WriteLine(">>> " + DateTime.Now.ToString("HH:mm:ss:fff") + " SendGroupUpdate: " + requestType + " " + s);
            }

            PhotonNetwork.RPC(photonView, "OnGroupUpdate", PhotonTargets.Others, false, bytes);
            // This assignment keeps a reference to the caller's array for the next comparison.
            lastSendGroupUpdate = bytes;
        }

        public void SendRespawn(Vector2 pos, byte legions, byte heroID, bool isBot)
        {
            // All values are sent unchanged, and each client, the sender included, respawns
            // through RequestRespawn.
            PhotonNetwork.RPC(photonView,"RequestRespawn",PhotonTargets.All, false, pos,legions,heroID, isBot);
        }

        public void SendMergeSwarms(int swarmID1, int swarmID2)
        {
            PhotonNetwork.RPC(photonView, "RequestMergeSwarms", PhotonTargets.All, false, swarmID1, swarmID2);
        }

        public void SendFightSwarms(int swarmID1, int swarmID2, bool isSwarmStunned, int damageOverride = -1, SwarmController.FightType fightType = SwarmController.FightType.Direct)
        {
            PhotonNetwork.RPC(photonView, "RequestFightSwarms", PhotonTargets.All, false, swarmID1, swarmID2, isSwarmStunned, damageOverride, (byte)fightType);
        }

        public void SendPowerUpUsed(PowerUp.PowerUpType powerUpType) { PhotonNetwork.RPC(photonView, "RequestPowerUpUsed", PhotonTargets.All, false, (byte)powerUpType); }

        public void SendEmojiReaction(Vector3 pos, int emojiID, int swarmGroupID, bool isInViewportEmoji)
        {
            // The sender's actor ID is added so that receivers know which player reacted.
            PhotonNetwork.RPC(photonView, "RequestEmojiReaction", PhotonTargets.All, false, PhotonNetwork.player.ID, Helpers.Vector3ToVector2(pos), emojiID, swarmGroupID, isInViewportEmoji);
        }

        #region Network
        // These Rpcs are directly forwarded to the root element

        /// <summary>
        /// Request from a player just connected to the room.
        /// </summary>
        [PunRPC]
        private void OnRequestInitGroupUpdate(int targetId)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine("<<< " + DateTime.Now.ToString("HH:mm:ss:fff") + " OnInitGroupUpdate: " + name);

            // This is reached through SendRequestOnGroupInit, which targets the master client, and
            // it hands the requesting player's id to the controller.
            swarmGroupController.RequestOnGroupUpdateForNewPlayer(targetId);
        }

        // Used for sending GroupPackages when a new player joins.
        [PunRPC]
        private void OnInitGroupUpdate(byte[] groupPackageBytes, int targetId)
        {
            // The package is parsed before logging because the log line prints the decoded
            // package.
            GroupPackage groupPackage = GroupPackage.ReadBytes(groupPackageBytes);

            if (LoggingEnabled)
                trafficWriter.WriteLine("<<< " + DateTime.Now.ToString("HH:mm:ss:fff") + " OnInitGroupUpdate: " + groupPackage.ToString());

            swarmGroupController.OnInitGroupUpdate(groupPackage, targetId);
        }

        [PunRPC]
        private void OnGroupUpdate(byte[] groupPackageBytes)
        {
            GroupPackage groupPackage = GroupPackage.ReadBytes(groupPackageBytes);

            if (LoggingEnabled)
                trafficWriter.WriteLine("<<< " + DateTime.Now.ToString("HH:mm:ss:fff") + " OnGroupUpdate: " + groupPackage.RequestType);

            // Only strictly newer packages are applied; one with the same or an older timestamp is
            // dropped. For example, after applying 5.2, packages stamped 5.2 and 5.1 are both
            // thrown away.
            if (groupPackage.Timestamp > lastReceivePackage)
            {
                lastReceivePackage = groupPackage.Timestamp;
                swarmGroupController.OnGroupUpdate(groupPackage);
            }
            else
            {
                if (LoggingEnabled)
                    trafficWriter.WriteLine("<<< " + DateTime.Now.ToString("HH:mm:ss:fff") + " OnGroupUpdate: throw away!");
            }
        }

        [PunRPC]
        private void RequestOnMoveToPoint(Vector2 targetPosition)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine("<<< " + DateTime.Now.ToString("HH:mm:ss:fff") + " RequestOnMoveToPoint: " + name + " " + targetPosition);

            swarmGroupController.RequestOnMoveToPoint(Helpers.Vector2ToVector3(targetPosition));
        }

        [PunRPC]
        private void RequestOnStoppGroupMovement(Vector2 targetPosition)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine("<<< " + DateTime.Now.ToString("HH:mm:ss:fff") + " RequestOnStoppGroupMovement: " + name);

            swarmGroupController.RequestOnStoppGroupMovement(Helpers.Vector2ToVector3(targetPosition));
        }

        [PunRPC]
        private void RequestDestroyOnMerge(int winnerID, Vector2 lastSwarmPositon, byte hitByType, byte isLastManStandingRespawnKill)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine("<<< " + DateTime.Now.ToString("HH:mm:ss:fff") + " RequestDestroyOnMerge: " + name);

            // Rebuilds the enum from its byte and the flag from the 0x1/0x0 byte written by
            // SendDestroyOnMerge.
            swarmGroupController.RequestDestroyOnMerge(winnerID, Helpers.Vector2ToVector3(lastSwarmPositon), (SwarmController.HitByType)hitByType, isLastManStandingRespawnKill == 1);
        }

        [PunRPC]
        private void RequestDeactivateSwarm(int swarmID, byte isSwarmMerge, byte hitByType, byte isLastManStandingRespawnKill)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine("<<< " + DateTime.Now.ToString("HH:mm:ss:fff") + " RequestDeactivateSwarm: " + name + " " + swarmID);

            swarmGroupController.RequestDeactivateSwarm(swarmID, isSwarmMerge == 1, (SwarmController.HitByType)hitByType, isLastManStandingRespawnKill == 1);
        }

        [PunRPC]
        private void RequestRespawn(Vector2 pos, byte legions,byte heroID, bool isBot)
        {
            // The position is already a Vector2 here and is passed on without conversion, unlike
            // in the other handlers.
            swarmGroupController.RequestRespawn(pos,legions,heroID, isBot);
        }

        [PunRPC]
        private void RequestOnFiredHeroRangeAttack(byte skillEffectType, bool isFullUpgrade)
        {
            if (LoggingEnabled)
                trafficWriter.WriteLine("<<< " + DateTime.Now.ToString("HH:mm:ss:fff") + " RequestOnFiredHeroRangeAttack: " + name + ", " + skillEffectType + ", " + isFullUpgrade);

            swarmGroupController.RequestOnFiredHeroRangeAttack();
        }

        [PunRPC]
        private void RequestMergeSwarms(int swarmID1, int swarmID2) { swarmGroupController.RequestMergeSwarms(swarmID1, swarmID2); }

        /// <summary>
        /// Receives damageOverride exactly as sent, which is -1 when SendFightSwarms used its
        /// default, and casts the fight-type byte back to the enum.
        /// </summary>
        [PunRPC]
        private void RequestFightSwarms(int swarmID1, int swarmID2, bool isSwarmStunned, int damageOverride, byte fightType) { swarmGroupController.RequestFightSwarms(swarmID1, swarmID2, isSwarmStunned, damageOverride, (SwarmController.FightType)fightType); }

        [PunRPC]
        private void RequestPowerUpUsed(byte powerUpType) { swarmGroupController.RequestPowerUpUsed((PowerUp.PowerUpType)powerUpType); }


        [PunRPC]
        private void RequestEmojiReaction(int photonActorId, Vector2 pos, int emojiId, int swarmGroupId, bool isInViewportEmoji)
        {
            swarmGroupController.RequestEmojiReaction(photonActorId, Helpers.Vector2ToVector3(pos), emojiId, swarmGroupId, isInViewportEmoji);
        }

        #endregion Network
    }
}
