/// <summary>
/// Holds the event name strings that GameEventManager dispatches and listeners match on, such as
/// the key count change that GameSession raises.
/// </summary>
public class GE {
    public static string ChangeCoin = "GE_ChangeCoin";
    public static string AddScore = "GE_AddScore";
    public static string FriendCountChanged = "GE_FriendCountChanged";
    public static string StartingFalling = "GE_StartFalling";
    public static string KeyCountChanged = "GE_KeyCountChanged";
    public static string KeyFlyOverAnimation = "GE_KeyFlyOverAnimation";
}
