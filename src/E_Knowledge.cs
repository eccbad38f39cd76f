/*
 * Shows a character's name and health on a child canvas. Start finds the canvas below and the
 * player and death components above, and names the label after the networked player or "Enemy".
 * Each LateUpdate refreshes the health text, hides the canvas after death, and destroys this
 * object once the player is gone.
 */
using UnityEngine;
using TMPro;
using Landfall.Network;

public class E_Knowledge : MonoBehaviour
{
    public TextMeshProUGUI hpText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI levelText;
    private PlayerDeath playerDeath;
    private Player player;
    private Canvas canvas;
    // Start is called before the first frame update
    void Start()
    {
        canvas = GetComponentInChildren<Canvas>();
        playerDeath = GetComponentInParent<PlayerDeath>();
        player = GetComponentInParent<Player>();
        NetworkPlayer networkPlayer = player.GetComponent<NetworkPlayer>();
        if(networkPlayer)
        {
            nameText.text = networkPlayer.m_Player.PlayerName;
		}
		else
		{
            nameText.text = "Enemy";
        }

    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Both numbers scale by the stat multiplier, so health 50 with a multiplier of 1.5 shows
        // "75 / 150".
        if(playerDeath)
        hpText.text = (playerDeath.health * player.stats.Health()).ToString("F0")+ " / " + (100 * player.stats.Health()).ToString("F0");
        if(playerDeath && playerDeath.dead)
        {
            canvas.enabled = false;
		}
        if(player == null)
        {
            Destroy(gameObject);
        }
    }
}
