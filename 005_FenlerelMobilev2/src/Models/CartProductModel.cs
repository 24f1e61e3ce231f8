/*
 * Represents one cart line: a product id, the selected option ids (which may repeat) and a
 * quantity, with menu details looked up later in the caches CartModel builds. CompareWith decides
 * whether two selections form the same line. TotalPrice gives the line's full cost for the cart
 * totals, while GenerateOrderItem and GenerateOrderItemRequest turn the line into display and
 * backend payloads. In all three, an option whose variant uses Override pricing replaces the
 * product's base price, and any other option adds a surcharge. A product missing from the cache
 * yields a zero price or a null payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Logging;
using Newtonsoft.Json;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Common.Models.Requests;

namespace Fenlerel.Mobile.v2.Models
{
    public class CartProductModel
    {
        private IMvxLog Log { get; set; }

        /// <summary>
        /// Id of the product
        /// </summary>
        public Guid ProductId { get; private set; }

        /// <summary>
        /// List of Ids of options
        /// </summary>
        public List<Guid> Options { get; private set; }

        /// <summary>
        /// Amount of product to be added
        /// </summary>
        public int Quantity { get; private set; }

        public CartProductModel(Guid productId, List<Guid> options = null)
        {
            Log = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor<CartProductModel>();
            ProductId = productId;
            // Kept as given; null and empty both mean no options, and a repeated id counts as
            // another selection of that option.
            Options = options;
        }

        /// <summary>
        /// Compares this product with another to check if they're identical
        /// </summary>
        /// <param name="otherProduct">product to compare to</param>
        /// <returns>true if identical</returns>
        public bool CompareWith(CartProductModel otherProduct)
        {
            return CompareWith(otherProduct.ProductId, otherProduct.Options);
        }

        public bool CompareWith(Guid productId, List<Guid> optionIds)
        {
            if (ProductId != productId) return false;

            // Null and empty option lists are treated alike, so it is a mismatch only when one
            // side has options and the other has none.
            if ((Options == null || Options.Count == 0) != (optionIds == null || optionIds.Count == 0)) return false;
            if (Options != null && optionIds != null)
            {
                // Compares as multisets: with equal lengths and each id repeated the same number
                // of times on both sides, order is ignored. Example: [A, B] matches [B, A], but
                // [A, A, B] does not match [A, B, B].
                if (Options.Count() != optionIds.Count()) return false;
                foreach (var optionId in Options)
                {
                    if (Options.Count(item => item == optionId) != optionIds.Count(item => item == optionId)) return false;
                }
            }

            return true;
        }

        public void Inc(int amount = 1)
        {
            // Not clamped here; a negative amount lowers Quantity.
            Quantity += amount;
        }

        public void Dec(int amount = 1)
        {
            // Clamped at zero, so decrementing by more than the quantity empties the line instead
            // of going negative; a negative amount raises it.
            Quantity = Math.Max(0, Quantity - amount);
        }

        public decimal TotalPrice(Dictionary<Guid, object> itemCache, Dictionary<Guid, MenuViewProductVariantModel> optionToVariantCache)
        {
            var price = decimal.Zero;
            var surcharge = decimal.Zero;
            // A missing or non-product entry leaves the base price at zero and logs a warning.
            if (itemCache.TryGetValue(ProductId, out var productObject) && productObject is MenuViewProductModel product)
            {
                price = product.Price;
            }
            else
            {
                Log.Warn($"Could not find product for cart id: {ProductId}");
            }

            if (Options != null)
            {
                // Options are applied in list order, so when several override the price, the last
                // one wins.
                foreach (var optionId in Options)
                {
                    if (itemCache.TryGetValue(optionId, out var optionObject))
                    {
                        if (optionObject is MenuViewProductOptionModel option)
                        {
                            // An Override option replaces the base price; any other option,
                            // including one with no cached variant, adds to the surcharge.
                            if (optionToVariantCache.TryGetValue(optionId, out var variant) && variant.PricingMethod == (int)PricingMethods.Override)
                            {
                                price = option.Price;
                            }
                            else
                            {
                                surcharge += option.Price;
                            }
                            // Skips the warning, which is reached only for ids missing from the
                            // cache or not mapped to an option model.
                            continue;
                        }
                    }
                    Log.Warn($"Could not find option for cart id: {optionId}");
                }
            }

            price += surcharge;
            // Example: base 10.00 overridden by a 12.00 size, plus a 1.50 extra, at Quantity 2
            // gives (12.00 + 1.50) x 2 = 27.00.
            price *= Quantity;

            return price;
        }

        public OrderViewOrderItem GenerateOrderItem(Dictionary<Guid, object> itemCache, out bool containsAlcohol)
        {
            containsAlcohol = false;
            // Returns null, with containsAlcohol false, when the product is not in the cache.
            if (itemCache.TryGetValue(ProductId, out var productObject))
            {
                if (productObject is MenuViewProductModel product)
                {
                    var orderItem = new OrderViewOrderItem();
                    orderItem.Id = product.Id.ToString();
                    orderItem.Image = product.Image;
                    orderItem.Name = product.Name;
                    orderItem.Quantity = Quantity;
                    var price = product.Price;
                    if (product.IsAlcoholic) containsAlcohol = true;

                    orderItem.ProductVariants = new List<OrderViewProductVariant>();
                    var surcharge = decimal.Zero;
                    // Walks the menu's own variants and options in menu order, so only selected
                    // ids that belong to this product are emitted and priced, and the override
                    // seen last in that order wins.
                    foreach (var variant in product.ProductVariants)
                    {
                        var orderVariant = new OrderViewProductVariant
                        {
                            Id = variant.Id.ToString(),
                            Name = variant.Name,
                        };

                        foreach (var option in variant.ProductOption)
                        {
                            if (Options != null)
                            {
                                // A repeated option id is emitted once per occurrence and priced
                                // each time.
                                var count = Options.Count(entry => entry == option.Id);
                                for (var i = 0; i < count; i++)
                                {
                                    var orderOption = new OrderViewProductOption
                                    {
                                        Description = option.Description,
                                        Name = option.Name,
                                        Id = option.Id.ToString(),
                                        Price = option.Price
                                    };
                                    orderVariant.ProductOption.Add(orderOption);

                                    if (variant.PricingMethod == (int)PricingMethods.Override)
                                    {
                                        price = orderOption.Price;
                                    }
                                    else
                                    {
                                        surcharge += orderOption.Price;
                                    }

                                    if (option.IsAlcoholic) containsAlcohol = true;
                                }
                            }
                        }

                        // Variants with no selected options are left out.
                        if (orderVariant.ProductOption.Count > 0)
                        {
                            orderItem.ProductVariants.Add(orderVariant);
                        }
                    }

                    // Unit price only: unlike TotalPrice it is not multiplied by Quantity, which
                    // is carried separately.
                    orderItem.Price = price + surcharge;
                    return orderItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Wrapper so the serialized JSON is an object with a productVariants array rather than a
        /// bare array.
        /// </summary>
        private class ProductVariants
        {
            public List<OrderViewProductVariant> productVariants = new List<OrderViewProductVariant>();
        }

        public OrderItemRequest GenerateOrderItemRequest(Dictionary<Guid, object> itemCache)
        {
            // Uses the same option walk and pricing as GenerateOrderItem, without the alcohol
            // check, and returns null when the product is not cached.
            if (itemCache.TryGetValue(ProductId, out var productObject))
            {
                if (productObject is MenuViewProductModel product)
                {
                    var orderItem = new OrderItemRequest();
                    orderItem.ProductDescription = product.Name;
                    orderItem.ProductEntityID = product.Id;
                    orderItem.Quantity = Quantity;
                    orderItem.RemoteId = product.RemoteId;
                    var price = product.Price;

                    var productVariants = new ProductVariants();
                    var surcharge = decimal.Zero;
                    foreach (var variant in product.ProductVariants)
                    {
                        var orderVariant = new OrderViewProductVariant
                        {
                            Id = variant.Id.ToString(),
                            Name = variant.Name,
                        };

                        foreach (var option in variant.ProductOption)
                        {
                            if (Options != null)
                            {
                                var count = Options.Count(entry => entry == option.Id);
                                for (var i = 0; i < count; i++)
                                {
                                    var orderOption = new OrderViewProductOption
                                    {
                                        Description = option.Description,
                                        Name = option.Name,
                                        Id = option.Id.ToString(),
                                        Price = option.Price
                                    };
                                    orderVariant.ProductOption.Add(orderOption);

                                    if (variant.PricingMethod == (int)PricingMethods.Override)
                                    {
                                        price = orderOption.Price;
                                    }
                                    else
                                    {
                                        surcharge += orderOption.Price;
                                    }
                                }
                            }
                        }

                        if (orderVariant.ProductOption.Count > 0)
                        {
                            productVariants.productVariants.Add(orderVariant);
                        }
                    }

                    orderItem.Price = price + surcharge;
                    // The selected variants travel as a JSON object string whose productVariants
                    // field holds the variant list.
                    orderItem.ProductOption = JsonConvert.SerializeObject(productVariants);
                    return orderItem;
                }
            }

            return null;
        }
    }
}
