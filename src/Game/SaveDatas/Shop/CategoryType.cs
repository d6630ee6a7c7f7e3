namespace Calretro.Game.SaveDatas.Shop
{
    /// <summary>
    /// Kategorie sklepu
    /// </summary>
    public enum CategoryType { weapons, furnishing, schematics }
}
