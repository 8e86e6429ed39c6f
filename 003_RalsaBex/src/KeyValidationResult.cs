namespace RalsaBex
{
    public class KeyValidationResult
    {
        public bool IsKeyValid
        {
            get; set;
        }

        public bool IsKeyBlackListed
        {
            get; set; 
        }

        public string Key
        {
            get; set;
        }

        public KeyValidationResult(bool isKeyValid, bool isKeyBlackListed, string key)
        {
            IsKeyValid = isKeyValid;
            IsKeyBlackListed = isKeyBlackListed;
            Key = key;
        }
    }
}
