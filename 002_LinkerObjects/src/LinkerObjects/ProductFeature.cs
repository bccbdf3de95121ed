/*
 * Two classes with identical fields and constructors pair a feature name and value with shop ids
 * for that feature and value, one for descriptions and one for orders.
 */
namespace LinkerObjects
{
    public class ProductFeatureForDescription
    {
        public int ShopIdFeature = -1;
        public int ShopIdValue = -1;
        public string Feature = "";
        public string Value = "";
        /// <summary>
        /// No constructor parameter sets this, so it stays empty until assigned directly.
        /// </summary>
        public string Separator = "";

        /// <summary>
        /// Omitted ids default to 1, so each constructor call replaces the -1 initializers with
        /// either the given ids or 1.
        /// </summary>
        public ProductFeatureForDescription(string featureName, string featureValue, int idShopFeature = 1,
            int idShopValue = 1)
        {
            Feature = featureName;
            Value = featureValue;
            ShopIdFeature = idShopFeature;
            ShopIdValue = idShopValue;
        }
    }

    public class ProductFeatureForOrder
    {
        public int ShopIdFeature = -1;
        public int ShopIdValue = -1;
        public string Feature = "";
        public string Value = "";
        public string Separator = "";

        public ProductFeatureForOrder(string featureName, string featureValue, int idShopFeature = 1,
            int idShopValue = 1)
        {
            Feature = featureName;
            Value = featureValue;
            ShopIdFeature = idShopFeature;
            ShopIdValue = idShopValue;
        }
    }
}
