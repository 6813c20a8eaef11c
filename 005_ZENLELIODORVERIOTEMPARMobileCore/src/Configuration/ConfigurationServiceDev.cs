/*
 * Development environment settings; every value matches ConfigurationServiceStage and
 * ConfigurationServiceTest, including the staging identity instance and client.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration
{
    public class ConfigurationServiceDev : ConfigurationServiceBase
    {
        public override string ZenlelioShopUrl => "https://shop.vendor.example/products/626140-9141-070";

        public override string ZenlelioEmailContact => "accessories@vendor.example";

        /// <summary>
        /// AuthServiceBase joins this with "/" and a policy name to form each authority.
        /// </summary>
        public override string ZenlelioIdAdInstance => "https://id-stage.vendor.example/tfp/accounts-stage.vendor.example";

        public override string ZenlelioIdClientId => "<stage-client-id>";

        public override string ZenlelioIdApplicationSecret => "<stage-application-secret>";
    }
}
