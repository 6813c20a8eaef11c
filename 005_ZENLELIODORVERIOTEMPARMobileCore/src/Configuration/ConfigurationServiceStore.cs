/*
 * Store environment settings: the shop link and contact match the other environments. The identity
 * instance, client id and secret are the only ones not shared with Dev, Stage and Test.
 */
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration
{
    public class ConfigurationServiceStore : ConfigurationServiceBase
    {
        public override string ZenlelioShopUrl => "https://shop.vendor.example/products/626140-9141-070";

        public override string ZenlelioEmailContact => "accessories@vendor.example";

        public override string ZenlelioIdAdInstance => "https://id.vendor.example/tfp/accounts.vendor.example";

        public override string ZenlelioIdClientId => "<store-client-id>";

        public override string ZenlelioIdApplicationSecret => "<store-application-secret>";
    }
}
