namespace Landfall.TABG.Inventory
{
    /// <summary>
    /// The attachments fitted to the weapon of one inventory weapon slot.
    /// </summary>
    public class WeaponSlot
    {
        public Pickup MuzzleAttatchment;
        public Pickup ScopeAttatchment;
        public Pickup UtlityAttatchment;

        /// <summary>
        /// Takes out the attachment of that type as a stack of one; an empty point gives an empty
        /// stack.
        /// </summary>
        public Stack RemoveAttatchment(AttatchmentType type)
        {
            Pickup removed = Get(type);
            Set(type, null);
            return new Stack(removed, removed ? 1 : 0);
        }

        public void AddAttatchment(Stack stack, AttatchmentType type)
        {
            Set(type, stack.Pickup);
        }

        private Pickup Get(AttatchmentType type)
        {
            switch (type)
            {
                case AttatchmentType.Muzzle:
                    return MuzzleAttatchment;
                case AttatchmentType.Scope:
                    return ScopeAttatchment;
                default:
                    return UtlityAttatchment;
            }
        }

        private void Set(AttatchmentType type, Pickup pickup)
        {
            switch (type)
            {
                case AttatchmentType.Muzzle:
                    MuzzleAttatchment = pickup;
                    break;
                case AttatchmentType.Scope:
                    ScopeAttatchment = pickup;
                    break;
                default:
                    UtlityAttatchment = pickup;
                    break;
            }
        }
    }
}
