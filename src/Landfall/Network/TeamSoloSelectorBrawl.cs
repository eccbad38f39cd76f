/*
 * On Awake, hides both wall sets and then shows exactly one: team walls outside a network match,
 * solo walls inside one. The mode is fixed to SOLO, so the SQUAD case never runs here.
 */
using UnityEngine;

namespace Landfall.Network
{
	public class TeamSoloSelectorBrawl : MonoBehaviour
	{

		[SerializeField]
		private GameObject m_TeamWalls;
		[SerializeField]
		private GameObject m_SoloWalls;

		private void Awake()
		{
			m_SoloWalls.SetActive(false);
			m_TeamWalls.SetActive(false);



			if (!PhotonServerConnector.IsNetworkMatch)
            {
				m_TeamWalls.SetActive(true);
				return;
			}

			var mode = MatchMode.SOLO;

			LandLog.LogError("TODO: Fixa Ett Rum");

			switch (mode)
			{
				case MatchMode.SOLO:
					m_SoloWalls.SetActive(true);
					break;
				case MatchMode.SQUAD:
					m_TeamWalls.SetActive(true);
					break;
				default:
					m_SoloWalls.SetActive(true);
					break;
			}
		}
	}
}
