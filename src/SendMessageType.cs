/// <summary>
/// Byte-sized codes for the kinds of sent messages, including login success or failure and the
/// results of a user search.
/// </summary>
public enum SendMessageType : byte
{
    Logined,
    UnableToLogin,
    GetFreeCoin,
    GetFriendInfo,
    FriendshipOffer,
    FriendshipAccept,
    GetUserInfo,
    RemoveFriend,
    GetLeaderboard,
    UpdateUser,
    CheckVersion,
    FindUsersByName,
}
