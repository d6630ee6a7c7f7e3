/*
 * Kinds of multiplayer match; each Mode entry is keyed by one.
 */
namespace Calretro.Game.Gui.Multiplayer.ModeOptions
{
    public enum MatchTypes { death, race }
}
