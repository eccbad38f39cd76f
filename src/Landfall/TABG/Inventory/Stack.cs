namespace Landfall.TABG.Inventory
{
    /// <summary>
    /// A quantity of one item; an empty stack has no pickup.
    /// </summary>
    public class Stack
    {
        public Pickup Pickup;
        public int Quantity;

        public Stack(Pickup pickup, int quantity)
        {
            Pickup = pickup;
            Quantity = quantity;
        }
    }
}
