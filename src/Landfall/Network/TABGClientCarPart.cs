/*
 * Holds one car part's network index, name and last known health, plus the Damagable bound to it
 * once a visual car exists; DamageObject stays null until UpdateDamagableObject is called.
 */
namespace Landfall.Network
{
    public class TABGClientCarPart
    {
        public Damagable DamageObject
        {
            get;
            private set;
        }

        public string PartName
        {
            get;
            private set;
        }

        public byte PartIndex
        {
            get;
            private set;
        }

        public float PartHealth
        {
            get;
            private set;
        }

        public TABGClientCarPart(byte index, float health, string name)
        {
            PartIndex = index;
            PartHealth = health;
            PartName = name;
        }

        public void UpdatePartHealth(float newHealth)
        {
            PartHealth = newHealth;
        }

        public void UpdateDamagableObject(Damagable d)
        {
            DamageObject = d;
        }
    }
}
