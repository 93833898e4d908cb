/*
 * Animates a waiting indicator: on each TimeController tick one child image turns white and the
 * rest gray, and the white one moves along the children in order.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UIWaitingPointProgress : MonoBehaviour {

        #region FieldsNProperties

        private Image[] children;
        private int index;
        #endregion



        #region HandleEvents

        private void OnEnable()
        {
            TimeController.OnTickAction += HandleOnTickAction;
            SetStartVisual();
        }

        private void OnDisable()
        {
            TimeController.OnTickAction -= HandleOnTickAction;
        }
        #endregion



        #region PrivateFunctions

        private Image[] GetChildren()
        {
            // Cached on first use, so images added later are never picked up; Unity's
            // GetComponentsInChildren also includes an Image on this object itself.
            return children ?? (children = transform.GetComponentsInChildren<Image>());
        }
    
        private void HandleOnTickAction()
        {
            if (GetChildren().Length == 0)
            {
                return;
            }

            for(int i = 0; i < GetChildren().Length; i++)
            {
                GetChildren()[i].color = i == index ? Color.white : Color.gray;
            }

            // With three images, successive ticks light 0, 1, 2, then wrap to 0; index is not
            // reset on enable, so the cycle resumes where it stopped.
            index++;

            if (index == GetChildren().Length)
            {
                index = 0;
            } 
        }

        private void SetStartVisual()
        {
            if (GetChildren().Length == 0)
            {
                return;
            }

            for (int i = 0; i < GetChildren().Length; i++)
            {
                GetChildren()[i].color = Color.gray;
            }
        }
        #endregion
    }
}
