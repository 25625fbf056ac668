/*
 * Declares a banner type with no members beyond those inherited from GameItemUI.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Lanrirex.GameItems;
using IXTADOR.Core.Data;

namespace IXTADOR.Lanrirex.Banners
{
    public class BannerItemUI : GameItemUI
    {
    }
}
