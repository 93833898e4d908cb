using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	/// <summary>
	/// A table of player stats: one row (a copy of the entry object, whose first Text takes the stat's
	/// name and second its value) per stat under the content object.
	/// </summary>
	public class GuiPlayerStatsList : MonoBehaviour
	{
		[SerializeField]
		private GameObject statsEntryGo;
		[SerializeField]
		private GameObject content;

		protected void FillStatsTable(List<PlayerStatsType> stats)
		{
			Helpers.ClearSlot(content);
			foreach (PlayerStatsType stat in stats)
			{
				GameObject row = Instantiate(statsEntryGo);
				row.transform.SetParent(content.transform, false);
				Text[] texts = row.GetComponentsInChildren<Text>();
				texts[0].text = stat.ToString();
				texts[1].text = PlayerStats.Instance.GetStatValue(stat).ToString();
			}
		}
	}
}
