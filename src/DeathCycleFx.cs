/*
 * Pooled effect placed at a swarm's bottom: Init parents it under the GUI controller, sizes it
 * from the swarm and starts blinking it in the group colour. After a 3 second delay a scale tween
 * shrinks it to zero; its start stops the blink and restores full alpha, and its end kills all
 * tweens and returns the object to FXPool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TinyArmies.FX;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;

namespace TinyArmies
{
    public class DeathCycleFx : MonoBehaviour
    {
        #region Fields

        private SpriteRenderer spriteRenderer;

        private Tweener colorTweener;
        private Tweener scaleTweener;

        private const float tweenTime = 0.5f;

        private Color tweenTargetColor;

        private float parentScale;

        #endregion

        #region Public methods

        public void Init(SwarmController swarmController)
        {
            transform.parent = GUIController.Instance.transform;
            parentScale = GUIController.Instance.transform.parent.GetComponent<RectTransform>().localScale.x;
            transform.position = swarmController.SwarmBottom.transform.position;
            // Dividing by the parent's x scale cancels that canvas scaling; e.g. bottom scale 0.5
            // under parent scale 2 gives local scale 22*0.5/2 = 5.5.
            transform.localScale = Vector3.one*22f*(swarmController.SwarmBottom.transform.localScale.x/ parentScale);
            tweenTargetColor = swarmController.ParentGroup.GroupColor;
            spriteRenderer.color = tweenTargetColor;
            // The sprite keeps the opaque colour set above; only the tween target is transparent,
            // so the blink fades out and back.
            tweenTargetColor.a = 0f;
            // Clears tweens left from an earlier use of this pooled object.
            KillTweens();
            // Each yoyo leg takes 0.1 s, so 100 loops last 10 s, longer than the 3 s delay before
            // StopColorTween kills it.
            colorTweener = spriteRenderer.DOColor(tweenTargetColor, tweenTime/5).SetLoops(100, LoopType.Yoyo);
            scaleTweener =
                transform.DOScale(Vector3.zero, tweenTime).SetDelay(3f)
                    .OnStart(StopColorTween)
                    .OnComplete(DeactivateObject);
        }

        #endregion

        #region Monobehaviour

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        #endregion

        #region Private methods

        private void DeactivateObject()
        {
            KillTweens();
            FXPool.Instance.FreePooledObject(gameObject);
        }

        private void KillTweens()
        {
            if (colorTweener != null)
            {
                colorTweener.Kill();
            }
            if (scaleTweener != null)
            {
                scaleTweener.Kill();
            }
        }

        private void StopColorTween()
        {
            if (colorTweener != null)
            {
                colorTweener.Kill();
            }
            tweenTargetColor.a = 1f;
            spriteRenderer.color = tweenTargetColor;
        }

        #endregion

    }
}
