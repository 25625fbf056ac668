/*
 * Shows the "gas_cans" integer from the global table as plain digits, refreshed every frame; Start
 * replaces any Inspector-assigned Text with this object's own.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex.UI
{
  public class CoinCounter : MonoBehaviour
  {
    public Text m_pText;

    void Start()
    {
      m_pText = GetComponent<Text>();
    }

    void Update()
    {
      if (m_pText)
      {
        m_pText.text = GameGlobals.Instance.GameGlobalTable.GetInt("gas_cans", true).Value.ToString("D");
      }
    }
  }
}
