// Plain stand-in for Steamworks.NET (no Steam client), written from the game's calls.
using System;

namespace Steamworks
{
    /// <summary>
    /// Only the OK code is defined here, with the same value 1 as in Steamworks.NET, whose enum
    /// also lists many failure codes.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
    }

    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public static explicit operator AppId_t(uint value) => new AppId_t(value);
        public static explicit operator uint(AppId_t that) => that.m_AppId;
        public static bool operator ==(AppId_t x, AppId_t y) => x.m_AppId == y.m_AppId;
        public static bool operator !=(AppId_t x, AppId_t y) => x.m_AppId != y.m_AppId;
        public bool Equals(AppId_t other) => m_AppId == other.m_AppId;
        public override bool Equals(object other) => other is AppId_t a && Equals(a);
        public override int GetHashCode() => m_AppId.GetHashCode();
        public override string ToString() => m_AppId.ToString();
    }

    public struct CGameID : IEquatable<CGameID>
    {
        public ulong m_GameID;

        public CGameID(ulong GameID) { m_GameID = GameID; }

        /// <summary>An app game id: the app id in the low 24 bits, type "app" (0).</summary>
        public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId & 0xFFFFFFu; }

        public static explicit operator CGameID(ulong value) => new CGameID(value);
        public static explicit operator ulong(CGameID that) => that.m_GameID;
        public static bool operator ==(CGameID x, CGameID y) => x.m_GameID == y.m_GameID;
        public static bool operator !=(CGameID x, CGameID y) => x.m_GameID != y.m_GameID;
        public bool Equals(CGameID other) => m_GameID == other.m_GameID;
        public override bool Equals(object other) => other is CGameID g && Equals(g);
        public override int GetHashCode() => m_GameID.GetHashCode();
        public override string ToString() => m_GameID.ToString();
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    /// <summary>
    /// Steamworks.NET's struct also carries a group-achievement flag and progress counts, which
    /// this stub leaves out.
    /// </summary>
    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
    }
}
