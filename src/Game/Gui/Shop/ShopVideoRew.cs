using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player;
using Calretro.Game.Inputs.VControl;
using Calretro.Game.Gui.Shop.Buy;

using Random=UnityEngine.Random;

namespace Calretro.Game.Gui.Shop
{
    using Object=UnityEngine.Object;

    /// <summary>
    /// Покупка за просмотр видео.
    /// </summary>
    public class ShopVideoRew : MonoBehaviour
    {
    }
}
