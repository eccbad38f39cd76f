using System.IO;

/// <summary>
/// A gun purchase request. GetData lays it out as the buying player byte, the Int32 weapon id, the
/// Int32 ammo quantity, an Int32 attachment count and the Int32 attachment ids.
/// </summary>
public class BuyGunWrapper
{
    private readonly byte m_BuyingPlayer;
    private readonly int m_WeaponID;
    private readonly int m_AmmoQuantity;
    private readonly int[] m_Attachments;

    public BuyGunWrapper(byte buyingPlayer, int weaponID, int ammoQuantity, int[] attachments)
    {
        m_BuyingPlayer = buyingPlayer;
        m_WeaponID = weaponID;
        m_AmmoQuantity = ammoQuantity;
        m_Attachments = attachments;
    }

    public byte[] GetData()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(m_BuyingPlayer);
                writer.Write(m_WeaponID);
                writer.Write(m_AmmoQuantity);
                writer.Write(m_Attachments.Length);
                foreach (int attachment in m_Attachments)
                {
                    writer.Write(attachment);
                }
            }
            return stream.ToArray();
        }
    }
}
