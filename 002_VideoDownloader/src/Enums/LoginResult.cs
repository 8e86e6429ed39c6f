/*
 * Login outcomes, from success through bad account to server or application errors.
 */
namespace VideoDownloader.Enums
{
    public enum LoginResult
    {
        Success,
        IncorrectAccount,
        CorrectAccountVideoUnavailable,
        ServerError,
        ApplicationError,
    }
}
