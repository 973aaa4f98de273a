/// <summary>
/// Byte-sized codes for the kinds of received messages, covering login, coins, friendship actions,
/// leaderboard, version, feedback and user search.
/// </summary>
public enum ReceiveMessageType : byte
{
    Login,
    GetFreeCoin,
    GetFriendInfo,
    FriendshipOffer,
    FriendshipAccept,
    FriendshipReject,
    UpdateUser,
    GetUserInfo,
    RemoveFriend,
    GetLeaderboard,
    CheckVersion,
    ChangeServer,
    SendFeedback,
    FindUserByName,
}
