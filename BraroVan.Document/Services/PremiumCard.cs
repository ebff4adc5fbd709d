/*
 * Plain field holder for a premium card's display text, feature, Sku and purchase URL, with no
 * behavior.
 */
using BraroVan.Document.Properties;

namespace BraroVan.Document.Services
{
    public sealed class PremiumCard
    {
        public string Emoji;
        public string Title;
        public string Info;
        public string Feature;
        public string Sku;
        public string BuyUrl;

    }
}
