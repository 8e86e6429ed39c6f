namespace SplitTesting.Tests
{
    /// <summary>
    /// Cross-sale offers; its first roll is reported as the first open.
    /// </summary>
    public class AdvancedCrossSaleSplitTest : ISplitTest
    {
        public string Identifier => "AdvancedCrossSale";
        public string PaymentParametersIdentifier => "advanced_cross_sale";
        public SplitTestGroup CurrentGroup { get; set; } = new SplitTestGroup("Control");
    }
}
