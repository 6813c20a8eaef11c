/*
 * Test environment settings, identical in every value to ConfigurationServiceDev and
 * ConfigurationServiceStage.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration
{
    public class ConfigurationServiceTest : ConfigurationServiceBase
    {
        public override string ZenlelioShopUrl => "https://shop.vendor.example/products/626140-9141-070";

        public override string ZenlelioEmailContact => "accessories@vendor.example";

        /// <summary>
        /// Points sign-in at the same staging identity instance as Dev and Stage; AuthServiceBase
        /// appends "/" and a policy name.
        /// </summary>
        public override string ZenlelioIdAdInstance => "https://id-stage.vendor.example/tfp/accounts-stage.vendor.example";

        public override string ZenlelioIdClientId => "<stage-client-id>";

        public override string ZenlelioIdApplicationSecret => "<stage-application-secret>";
    }
}
