using UnityEngine;

/// <summary>
/// The game's key bindings.
/// </summary>
public static class TABGInput
{
    /// <summary>
    /// The on-foot actions and the key bound to each.
    /// </summary>
    public class PlayerActions
    {
        public static PlayerActions Instance { get; } = new PlayerActions();

        public KeyCode m_Interact = KeyCode.E;
        public KeyCode m_Jump = KeyCode.Space;
        public KeyCode m_Forward = KeyCode.W;
        public KeyCode m_Backward = KeyCode.S;
        public KeyCode m_Left = KeyCode.A;
        public KeyCode m_Right = KeyCode.D;
        public KeyCode m_Sprint = KeyCode.LeftShift;
        public KeyCode m_Crouch = KeyCode.LeftControl;

        /// <summary>
        /// The key bound to the action, as a prompt shows it.
        /// </summary>
        public static string GetCurrentBinds(KeyCode action)
        {
            return action.ToString().ToUpper();
        }
    }
}
