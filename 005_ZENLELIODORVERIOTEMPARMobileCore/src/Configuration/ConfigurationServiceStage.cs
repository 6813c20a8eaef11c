/*
 * Staging environment settings, identical in every value to ConfigurationServiceDev and
 * ConfigurationServiceTest.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration
{
    public class ConfigurationServiceStage : ConfigurationServiceBase
    {
        public override string ZenlelioShopUrl => "https://shop.vendor.example/products/626140-9141-070";

        public override string ZenlelioEmailContact => "accessories@vendor.example";

        /// <summary>
        /// Staging identity instance; AuthServiceBase appends "/" and a policy name to it to form
        /// each authority.
        /// </summary>
        public override string ZenlelioIdAdInstance => "https://id-stage.vendor.example/tfp/accounts-stage.vendor.example";

        public override string ZenlelioIdClientId => "<stage-client-id>";

        public override string ZenlelioIdApplicationSecret => "<stage-application-secret>";
    }
}
