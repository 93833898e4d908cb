using UnityEngine;

namespace TinyArmies.SwarmLogic
{
	/// <summary>
	/// The sword effect around a swarm: one effect object per star level (1..3), and an animator
	/// that plays the strike.
	/// </summary>
	public class ActiveSkillSwordFx : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] starLevelFx;
		[SerializeField]
		private Animator animator;

		/// <summary>
		/// Shows the effect of that star level only.
		/// </summary>
		public void Init(int stars)
		{
			for (int i = 0; i < starLevelFx.Length; i++)
			{
				starLevelFx[i].SetActive(i == stars - 1);
			}
		}

		public void PlayAnimation(int stars)
		{
			Init(stars);
			animator.SetTrigger("Attack");
		}

		public void Stop()
		{
			Init(0);
			animator.ResetTrigger("Attack");
		}
	}
}
