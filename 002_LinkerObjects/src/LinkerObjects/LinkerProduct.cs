/*
 * Groups a product's base data with its combinations, their ERP IDs, existing images and five
 * untyped slots for caller data. The two feature getters merge the base product's features with
 * every combination's features into one list. They drop any entry whose Feature and Value match an
 * earlier entry ignoring case, so base entries take precedence over combination entries. Dispose
 * empties and nulls the collections and calls Dispose on the base data and on each combination's
 * data. After that the feature getters throw, because the feature lists they read are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Policy;

namespace LinkerObjects
{
    public class LinkerProduct
    {

        #region Properties

        public LinkerProductBase ProductData = null;
        public List<LinkerProductCombination> Combinations = new List<LinkerProductCombination>();

        public List<int> ErpIdsOfCombinations = new List<int>();

        public List<LinkerImage> ExistingImages = new List<LinkerImage>();

        #region Object for Usage

        /// <summary>
        /// Obiekt dowolnego typu można schować tutaj
        /// </summary>
        public object UniObject1 = null;

        /// <summary>
        /// Obiekt dowolnego typu można schować tutaj
        /// </summary>
        public object UniObject2 = null;

        /// <summary>
        /// Obiekt dowolnego typu można schować tutaj
        /// </summary>
        public object UniObject3 = null;

        /// <summary>
        /// Obiekt dowolnego typu można schować tutaj
        /// </summary>
        public object UniObject4 = null;

        /// <summary>
        /// Obiekt dowolnego typu można schować tutaj
        /// </summary>
        public object UniObject5 = null;
        #endregion Object for Usage

        #endregion Properties

        /// <summary>
        /// Starts with an empty base product so ProductData is non-null. The other constructor
        /// stores whatever it is given, null included.
        /// </summary>
        public LinkerProduct()
        {
            ProductData = new LinkerProductBase();
        }
        public LinkerProduct(LinkerProductBase productData)
        {
            ProductData = productData;
        }

        public List<ProductFeatureForDescription> GetFeaturesForDescription()
        {
            List<ProductFeatureForDescription> features = new List<ProductFeatureForDescription>();

            // Dodaj cechy gotowca
            if (ProductData != null)
                for (int i = 0; i < ProductData.FeaturesForDescription.Count; i++)
                {
                    // Compares Feature and Value ignoring case and keeps the first one seen. For
                    // example, Color/Red from the base hides color/RED from a combination. The
                    // base list itself must not be null.
                    if (!features.Any(f => f.Feature.ToLower() == ProductData.FeaturesForDescription[i].Feature.ToLower() && f.Value.ToLower() == ProductData.FeaturesForDescription[i].Value.ToLower()))
                    {
                        features.Add(ProductData.FeaturesForDescription[i]);
                    }
                }

            // Dodaj cechy kombinacji
            if (Combinations != null)
                for (int i = 0; i < Combinations.Count; i++)
                {
                    // Each combination needs non-null ProductData and FeaturesForDescription here,
                    // otherwise this throws.
                    for (int d = 0; d < Combinations[i].ProductData.FeaturesForDescription.Count; d++)
                    {
                        if (!features.Any(f => f.Feature.ToLower() == Combinations[i].ProductData.FeaturesForDescription[d].Feature.ToLower() && f.Value.ToLower() == Combinations[i].ProductData.FeaturesForDescription[d].Value.ToLower()))
                        {
                            features.Add(Combinations[i].ProductData.FeaturesForDescription[d]);
                        }
                    }
                }
            return features;
        }
        public List<ProductFeatureForOrder> GetFeaturesForOrder()
        {
            List<ProductFeatureForOrder> features = new List<ProductFeatureForOrder>();

            // Dodaj cechy gotowca
            if (ProductData != null)
                for (int i = 0; i < ProductData.FeaturesForOrder.Count; i++)
                {
                    if (!features.Any(f => f.Feature.ToLower() == ProductData.FeaturesForOrder[i].Feature.ToLower() && f.Value.ToLower() == ProductData.FeaturesForOrder[i].Value.ToLower()))
                    {
                        features.Add(ProductData.FeaturesForOrder[i]);
                    }
                }

            // Dodaj cechy kombinacji
            if (Combinations != null)
                for (int i = 0; i < Combinations.Count; i++)
                {
                    // A combination whose FeaturesForOrder is null is skipped, but a combination
                    // with null ProductData still throws.
                    if (Combinations[i].ProductData.FeaturesForOrder != null)
                        for (int d = 0; d < Combinations[i].ProductData.FeaturesForOrder.Count; d++)
                        {
                            if (!features.Any(f => f.Feature.ToLower() == Combinations[i].ProductData.FeaturesForOrder[d].Feature.ToLower() && f.Value.ToLower() == Combinations[i].ProductData.FeaturesForOrder[d].Value.ToLower()))
                            {
                                features.Add(Combinations[i].ProductData.FeaturesForOrder[d]);
                            }
                        }
                }
            return features;
        }

        /// <summary>
        /// Czyści referencje do obiektów
        /// </summary>
        public void Dispose()
        {
            // Any exception in this block, such as one from a null ProductData, is swallowed. It
            // also skips the remaining steps of the block, leaving ErpIdsOfCombinations or
            // ExistingImages as they were.
            try
            {
                ProductData.Dispose();
                if (ErpIdsOfCombinations != null)
                {
                    ErpIdsOfCombinations.Clear();
                    ErpIdsOfCombinations = null;
                }
                if (ExistingImages != null)
                {
                    ExistingImages.Clear();
                    ExistingImages = null;
                }
            }
            catch (Exception)
            {
            }
            // Runs separately from the block above, so combinations are still cleared if that
            // block failed. A repeat call, where Combinations is already null, ends here silently.
            try
            {
                foreach (LinkerProductCombination c in Combinations)
                    c.ProductData.Dispose();
                Combinations.Clear();
                Combinations = null;
            }
            catch (Exception)
            {
            }
            GC.SuppressFinalize(this);
        }
    }
}
