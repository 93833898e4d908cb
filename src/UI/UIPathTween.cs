/*
 * Flies a reward icon along a curved path from where it sits to the HUD element tagged for its
 * reward type. When the flight ends it raises OnPathTweenCompleted with that type and destroys
 * itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UIPathTween : MonoBehaviour
    {
        #region DELEGATES
        public delegate void OnPathTweenCompletedHandler(RewardType type);
        /// <summary>
        /// Static, so listeners hear completions from every icon; the only thing passed is the
        /// reward type.
        /// </summary>
        public static event OnPathTweenCompletedHandler OnPathTweenCompleted;
        #endregion

        private Tweener pathTweener;
        private RewardType pathTweenType;

        public void Init(RewardType type, float pathTweenDuration, Sprite sprite)
        {
            pathTweenType = type;
            GetComponent<Image>().sprite = sprite;
            var myPos = transform.position;
            myPos.z = 0;
            var targetPos = Vector3.zero;

            var target = string.Empty;
            // Skill rewards fly to the same tagged target as potions.
            switch (pathTweenType)
            {
                case RewardType.Gold:
                    {
                        target = "UiGold";
                        break;
                    }
                case RewardType.Rubies:
                    {
                        target = "UiRuby";
                        break;
                    }
                case RewardType.Potion:
                    {
                        target = "UiPotion";
                        break;
                    }
                case RewardType.Skill:
                    {
                        target = "UiPotion";
                        break;
                    }
            }

            var go = GameObject.FindGameObjectWithTag(target);
            // When no tagged target is found, no tween starts, the event never fires and the
            // object is not destroyed.
            if (go == null)
            {
                return;
            }

            targetPos = go.transform.position;
            targetPos.z = 0;
            var distanceX = Mathf.Abs(targetPos.x - myPos.x);
            var distanceY = Mathf.Abs(targetPos.y - myPos.y);
            var directionX = myPos.x < targetPos.x ? 1.0f : -1.0f;

            // The two control points sit at one half and then 1/1.2 of the horizontal distance
            // toward the target, and at one quarter and then 1/1.5 of the vertical distance above
            // the start. E.g. from (0,0) to (100,200) they are (50,50) and about (83.3,133.3). The
            // y offsets use the absolute distance, so they point up even when the target is lower.
            Vector3[] path = new Vector3[]
            {
                new Vector3(myPos.x + distanceX / 2.0f *directionX, myPos.y + distanceY / 4.0f, 0),
                new Vector3(myPos.x + distanceX / 1.2f *directionX, myPos.y + distanceY / 1.5f, 0),
                targetPos
            };

            //kill tweener if active
            KillPathTween();

            // Any earlier tween has just been killed, so calling Init again restarts the flight
            // from the current position.
            pathTweener = transform.DOPath(path, pathTweenDuration, PathType.CatmullRom)
                .OnComplete(CompletePathTween);
        }

        #region PRIVATE METHODS
        private void CompletePathTween()
        {
            if (OnPathTweenCompleted != null)
            {
                // Listeners run before the object is destroyed.
                OnPathTweenCompleted(pathTweenType);
            }

            KillPathTween();
            Destroy(gameObject);
        }

        private void KillPathTween()
        {
            if (pathTweener != null)
            {
                pathTweener.Kill();
            }
        }
        #endregion
    }
}
