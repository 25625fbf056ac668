/*
 * Logs a ShareButtonClicked event through MULFlurry whenever OnClicked is called.
 */
using UnityEngine;

namespace IXTADOR.Core
{
    public class OnShareButtonClicked : MonoBehaviour
    {
        public void OnClicked()
        {
            Oblebex.MULFlurry.LogEvent("ShareButtonClicked");
        }
    }
}
