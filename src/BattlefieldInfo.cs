/*
 * Finds the mercenary camps placed under this object and identifies each one by its network view
 * id, so callers can list the camps or switch a single camp's indicator. Instance points at
 * whichever BattlefieldInfo woke last.
 */
using System.Collections.Generic;
using UnityEngine;
using TinyArmies.ConquerObject;

namespace TinyArmies
{
    /// <summary>
    /// The battlefield: its mercenary camps sit under this object.
    /// </summary>
    public class BattlefieldInfo : MonoBehaviour
    {
        public static BattlefieldInfo Instance;

        private void Awake()
        {
            Instance = this;
        }

        public List<int> GetMercenaryCampPhotonViewIDs()
        {
            List<int> ids = new List<int>();
            // Passing true also includes camps whose objects are inactive, returned in hierarchy
            // order.
            foreach (MercenaryCamp camp in GetComponentsInChildren<MercenaryCamp>(true))
            {
                ids.Add(camp.photonView.viewID);
            }
            return ids;
        }

        public void SetMercenaryCampIndicatorActivity(int photonViewID, bool setToActive)
        {
            foreach (MercenaryCamp camp in GetComponentsInChildren<MercenaryCamp>(true))
            {
                // Every camp with a matching id is set. When no id matches, nothing changes.
                if (camp.photonView.viewID == photonViewID)
                {
                    camp.SetIndicatorActivity(setToActive);
                }
            }
        }
    }
}
