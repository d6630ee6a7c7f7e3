// imported by the winner screen files; nothing of theirs lives here
namespace Calretro.Game.Gui.Multiplayer.PlayerData
{
}
