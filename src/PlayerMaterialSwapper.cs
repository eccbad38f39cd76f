using UnityEngine;

/// <summary>
/// The material a character is drawn with: its own, the enemy material, or a Deception colour.
/// Drawing is the engine's; this keeps the material the character's renderers get.
/// </summary>
public class PlayerMaterialSwapper : MonoBehaviour
{
    public Material CurrentMaterial { get; private set; }

    public void SetMaterial(Material material)
    {
        CurrentMaterial = material;
    }
}
