using UnityEngine;

namespace Landfall.TABG
{
    /// <summary>
    /// On the first enable, creates the command handler and adds one cell per registered admin
    /// command. The null check means later enables reuse the existing cells and skip the reflection
    /// scan.
    /// </summary>
    public class AdminCommandUIHandler : MonoBehaviour
    {
        [SerializeField] GameObject m_cellPrefab;
        [SerializeField] Transform m_contentParent;

        AdminCommandHandler CommandHandler;

        private void OnEnable()
        {
            if(CommandHandler == null)
            {
                CommandHandler = new AdminCommandHandler();


                foreach(var command in CommandHandler.GetAdminCommands())
                {
                    var go = Instantiate<GameObject>(m_cellPrefab, m_contentParent);
                    // The prefab can be kept inactive as a template, because each copy is
                    // activated here.
                    go.gameObject.SetActive(true);

                    go.GetComponent<AdminCommandUICell>().Setup(command);
                }
            }
        }
    }
}
