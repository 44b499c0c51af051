/*
 * Message type codes, written as the leading 4-byte integer of each network message.
 */
namespace ARSS.Common
{
    public enum NetworkActionCodesEnum
    {
        UserNickname            = 1,
        SendSceneData           = 2,
        StartSession            = 3,
        SetSceneAnimation       = 4,
        LockNode                = 5,
        ReleaseNode             = 6,
        UpdateMatrix            = 7
    }
}
