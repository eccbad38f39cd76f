using UnityEngine;
using TMPro;
using Landfall.Network;

public class E_Knowledge : MonoBehaviour
{
    public TextMeshProUGUI hpText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI levelText;
    private PlayerDeath dth;
    private Player pl;
    private Canvas canvas;
    // Start is called before the first frame update
    void Start()
    {
        canvas = GetComponentInChildren<Canvas>();
        dth = GetComponentInParent<PlayerDeath>();
        pl = GetComponentInParent<Player>();
        NetworkPlayer netP = pl.GetComponent<NetworkPlayer>();
        // A Player without a NetworkPlayer is labelled Enemy.
        if(netP)
        {
            nameText.text = netP.m_Player.PlayerName;
		}
		else
		{
            nameText.text = "Enemy";
        }

    }

    // Update is called once per frame
    void LateUpdate()
    {
        if(dth)
        hpText.text = (dth.health * pl.stats.Health()).ToString("F0")+ " / " + (100 * pl.stats.Health()).ToString("F0");
        if(dth && dth.dead)
        {
            // Only hidden; nothing here shows the canvas again.
            canvas.enabled = false;
		}
        if(pl == null)
        {
            Destroy(gameObject);
        }
    }
}
