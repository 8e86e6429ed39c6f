namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// Offline check of a key's form.
    /// </summary>
    public interface IValidator
    {
        bool Check(string key);
    }
}
