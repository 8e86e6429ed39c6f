namespace VideoDownloader.Model.Enums
{
    /// <summary>
    /// How logging in to a site for a video ended.
    /// </summary>
    public enum LoginResult
    {
        LoginOk,
        LoginIdPasswordPairError,
        AccountDoesntAffordVideo,
        AppServerError,
        ServerNotFoundError
    }
}
