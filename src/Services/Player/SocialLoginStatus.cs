/*
 * Stages of a social login; Uninitialized is the default value.
 */
namespace Services.Player
{
    public enum SocialLoginStatus
    {
        Uninitialized,
        Authenticating,
        Success,
        Fail
    }
}
