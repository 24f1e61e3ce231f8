/*
 * Keeps one terminal's shopping cart: product lines keyed by product id plus chosen option ids,
 * the delivery choice, and the pricing chain from item total to final total. Every quantity change
 * goes through IncProduct or DecProduct, which clear instant-pay mode and publish a CartMessage so
 * subscribers can refresh. Prices and names come from caches built from Menu, so Menu must be set
 * before totals or order payloads mean anything. Lines missing from those caches are priced at
 * zero or left out of order output. Instant pay replaces the products with one fixed amount and
 * skips discount, tip and premium.
 */
using System;
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using System.Linq;
using Fenlerel.Common.Models.Requests;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Logging;

namespace Fenlerel.Mobile.v2.Models
{
    public class CartModel
    {
        private readonly IMvxMessenger messenger;
        private readonly IMvxLog log;

        public Terminal Terminal { get; private set; }
        public List<CartProductModel> Products { get; private set; }
        public string Comments { get; set; }
        /// <summary>
        /// Counted in totals only while IsInstantPay is true; SetupInstantPay sets it and
        /// CancelInstantPay resets it to zero.
        /// </summary>
        public decimal InstantPayAmount { get; private set; }

        /// <summary>
        /// Every product-changing method here sets this to false, and SetupInstantPay empties the
        /// products before setting it to true.
        /// </summary>
        public bool IsInstantPay { get; private set; }

        /// <summary>
        /// Whole-number percentage of SubTotal; 15 means 15%.
        /// </summary>
        public int Tip { get; set; }
        /// <summary>
        /// Whole-number percentage taken off ItemsTotal; ignored in instant-pay mode.
        /// </summary>
        public int StaffDiscount { get; set; }

        OrderDelivery deliveryType;
        public OrderDelivery DeliveryType
        {
            get => deliveryType;
            // The setter clears location fields that do not fit the chosen service: TableNumber
            // survives only TableService, SeatNumber only SeatDelivery and Room only RoomService,
            // so choosing RoomDelivery also clears Room.
            set
            {
                deliveryType = value;
                if (deliveryType != OrderDelivery.TableService) TableNumber = null;
                if (deliveryType != OrderDelivery.SeatDelivery) SeatNumber = null;
                if (deliveryType != OrderDelivery.RoomService) Room = null;
            }
        }

        public string TableNumber { get; set; }
        public string SeatNumber { get; set; }
        public string Room { get; set; }



        MenuViewModel menu;
        public MenuViewModel Menu
        {
            get => menu;
            // Assigning through the property rebuilds the lookup caches; changing the contents of
            // the same menu object later does not.
            set => SetMenu(value);
        }

        public Guid TerminalId => Terminal.TerminalEntityID;

        public CartModel(Terminal terminal)
        {
            // Services come from the MvvmCross container, so it must be set up before a cart is
            // created.
            messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            log = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor<CartModel>();

            Terminal = terminal;
            Comments = "";
            TableNumber = null;
            SeatNumber = null;
            Room = null;
            // Must follow the Terminal assignment, because the default is read from the terminal's
            // flags.
            DeliveryType = ChooseDefaultDeliveryService();
            Products = new List<CartProductModel>();
        }

        /// <summary>
        /// Changes the quantity for given product (removes all products when set to zero)
        /// </summary>
        /// <param name="productId">product id</param>
        /// <param name="options">optional product options</param>
        /// <param name="amount">final cart quantity</param>
        public void SetProductQuantity(Guid productId, List<Guid> optionsId = null, int amount = 1)
        {
            // Empties the line, then refills it. Example: a line at 3 set to 5 is decremented by 3
            // and removed, then IncProduct appends a new line with 5, publishing two
            // QuantityChanged messages; an amount of 0 or less leaves it removed.
            IsInstantPay = false;
            DecProduct(productId, optionsId, ProductQuantity(productId, optionsId));
            if (amount > 0) IncProduct(productId, optionsId, amount);
        }

        /// <summary>
        /// Increase quantity for given product configuration by given amount
        /// </summary>
        /// <param name="productId">product id</param>
        /// <param name="optionsId">optional product options</param>
        /// <param name="amount">amount to change</param>
        public void IncProduct(Guid productId, List<Guid> optionsId = null, int amount = 1)
        {
            IsInstantPay = false;
            // Zero returns without a message, but instant pay has already been cleared.
            if (amount == 0) return;
            // Creates and appends the line when this product and option combination is new.
            FindProduct(productId, optionsId, true).Inc(amount);
            messenger.Publish(new CartMessage(this, CartMessage.ReasonCode.QuantityChanged, TerminalId, productId));
        }

        /// <summary>
        /// Decreases quantity for given product configuration by given amount (amount can be negative)
        /// </summary>
        /// <param name="productId">product id</param>
        /// <param name="options">optional product options</param>
        /// <param name="amount">amount to change</param>
        public void DecProduct(Guid productId, List<Guid> optionsId = null, int amount = 1)
        {
            IsInstantPay = false;
            if (amount == 0) return;
            var product = FindProduct(productId, optionsId);
            if (product != null)
            {
                // Dec clamps at zero, and a line that reaches zero is removed, so ProductQuantity
                // then reports 0 for it.
                product.Dec(amount);
                if (product.Quantity == 0) Products.Remove(product);
            }
            // Published even when no matching line existed.
            messenger.Publish(new CartMessage(this, CartMessage.ReasonCode.QuantityChanged, TerminalId, productId));
        }

        public void RemoveProduct(OrderViewOrderItem orderItem)
        {
            // Ids must be Guid strings; new Guid throws FormatException for anything else.
            var productId = new Guid(orderItem.Id);
            // Option ids from all variants are flattened into one list; CompareWith ignores order,
            // so variant order does not affect the match.
            var optionsId = new List<Guid>();

            foreach (var variant in orderItem.ProductVariants)
            {
                foreach (var option in variant.ProductOption)
                {
                    optionsId.Add(new Guid(option.Id));
                }
            }

            DecProduct(productId, optionsId, ProductQuantity(productId, optionsId));
        }

        /// <summary>
        /// Removes all instances of a product (including any with different option configurations)
        /// </summary>
        /// <param name="productId"></param>
        public void RemoveAnyOfProduct(Guid productId)
        {
            // FindProducts returns an array copy, so DecProduct can remove lines from Products
            // during the loop.
            var products = FindProducts(productId);
            foreach (var product in products)
            {
                DecProduct(product.ProductId, product.Options, ProductQuantity(product.ProductId, product.Options));
            }
        }

        /// <summary>
        /// Removes all cart items
        /// </summary>
        public void ClearAllProducts()
        {
            // Each pass decrements the first line by its full quantity, which removes it, until
            // the list is empty.
            while (Products.Count > 0)
            {
                DecProduct(Products[0].ProductId, Products[0].Options, ProductQuantity(Products[0].ProductId, Products[0].Options));
            }
        }

        /// <summary>
        /// Gets the total quantity of a product in the cart
        /// </summary>
        /// <param name="productId">product id</param>
        public int ProductQuantity(Guid productId)
        {
            var products = FindProducts(productId);
            var quantity = 0;
            // Sums every option configuration of the product: 2 plain plus 1 with extra options
            // gives 3.
            foreach (var product in products) quantity += product.Quantity;
            return quantity;
        }

        /// <summary>
        /// Gets the quantity of a specific product configurationin the cart
        /// </summary>
        /// <param name="productId">product id</param>
        /// <param name="options">optional product options</param>
        /// <returns></returns>
        public int ProductQuantity(Guid productId, List<Guid> options)
        {
            var product = FindProduct(productId, options);
            // 0 when no line matches.
            return product?.Quantity ?? 0;
        }

        private CartProductModel FindProduct(Guid productId, List<Guid> optionsId = null, bool createIfMissing = false)
        {
            // Matches the product id and the same multiset of option ids; null and empty option
            // lists count as equal.
            var cartProduct = Products.FirstOrDefault(item => item.CompareWith(productId, optionsId));
            if (cartProduct == null && createIfMissing)
            {
                cartProduct = new CartProductModel(productId, optionsId);
                Products.Add(cartProduct);
                // The caches are rebuilt from Menu whenever a new line is added.
                RebuildItemCache();
            }
            return cartProduct;
        }

        private CartProductModel[] FindProducts(Guid productId)
        {
            return Products.Where(item => productId == item.ProductId).ToArray();
        }

        private void SetMenu(MenuViewModel newMenu)
        {
            menu = newMenu;
            RebuildItemCache();
        }

        /// <summary>
        /// Holds both product ids and option ids, mapped to their menu product or option models;
        /// CartProductModel tells them apart by type.
        /// </summary>
        public Dictionary<Guid, object> itemCache = new Dictionary<Guid, object>();
        /// <summary>
        /// Maps each option id to the variant that owns it, whose PricingMethod decides whether the
        /// option replaces or adds to the price.
        /// </summary>
        public Dictionary<Guid, MenuViewProductVariantModel> optionToVariantCache = new Dictionary<Guid, MenuViewProductVariantModel>();
        private void RebuildItemCache()
        {
            itemCache.Clear();
            optionToVariantCache.Clear();
            // With no menu both caches stay empty, so every line prices at zero.
            if (menu == null) return;
            foreach (var category in menu.Categories)
            {
                foreach (var product in category.Products)
                {
                    // Dictionary.Add throws ArgumentException if any product or option id occurs
                    // twice across the menu, for example the same product listed in two
                    // categories.
                    itemCache.Add(product.Id, product);
                    foreach (var variant in product.ProductVariants)
                    {
                        foreach (var option in variant.ProductOption)
                        {
                            itemCache.Add(option.Id, option);
                            optionToVariantCache.Add(option.Id, variant);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Total cost of items not yet discounted/taxed/premium
        /// </summary>
        public decimal ItemsTotal()
        {
            var total = decimal.Zero;
            // In instant-pay mode the fixed amount is included.
            if (IsInstantPay) total += InstantPayAmount;
            foreach (var product in Products)
            {
                total += product.TotalPrice(itemCache, optionToVariantCache);
            }
            return total;
        }

        /// <summary>
        /// Gets amount that subtotal is discounted by
        /// </summary>
        /// <returns></returns>
        public decimal DiscountAmount()
        {
            if (IsInstantPay) return decimal.Zero;
            // Rounded to cents with decimal.Round's default banker's rounding. Example: ItemsTotal
            // 25.00 at StaffDiscount 10 gives 2.50.
            return decimal.Round(ItemsTotal() * (StaffDiscount / 100M), 2);
        }

        public decimal SubTotal()
        {
            var total = decimal.Zero;
            if (IsInstantPay) total += InstantPayAmount;
            foreach (var product in Products)
            {
                total += product.TotalPrice(itemCache, optionToVariantCache);
            }
            // Example: 25.00 - 2.50 = 22.50.
            return ItemsTotal() - DiscountAmount();
        }

        /// <summary>
        /// Gets the premium charge applied to the subtotal
        /// </summary>
        public decimal PremiumCharge()
        {
            if (IsInstantPay) return decimal.Zero;
            // Percentage of SubTotal. Example: 22.50 at PremiumPrice 5 is 1.125, which rounds to
            // even as 1.12.
            return decimal.Round(SubTotal() * (Terminal.PremiumPrice / 100M), 2);
        }

        /// <summary>
        /// Gathers the final tip amount as a dollar value
        /// </summary>
        public decimal TipAmount()
        {
            if (IsInstantPay) return decimal.Zero;
            // Example: 22.50 at Tip 15 is 3.375, which rounds to 3.38.
            return decimal.Round(SubTotal() * (Tip / 100M), 2);
        }

        /// <summary>
        /// Gathers the total price, as it would be returned from the server
        /// </summary>
        public decimal TotalPrice()
        {
            // Example: 22.50 + 3.38 + 1.12 = 27.00; in instant-pay mode tip and premium are zero,
            // so this equals ItemsTotal.
            return SubTotal() + TipAmount() + PremiumCharge();
        }

        /// <summary>
        /// Generates an order view model based on cart contents
        /// </summary>
        /// <returns></returns>
        public OrderViewModel GenerateOrderViewModel(out bool containsAlcohol)
        {
            var orderViewModel = new OrderViewModel();
            containsAlcohol = false;

            // Instant pay yields one synthetic line priced at TotalPrice, and containsAlcohol
            // stays false.
            if (IsInstantPay)
            {
                orderViewModel.InstantPay = true;
                orderViewModel.Total = InstantPayAmount;
                orderViewModel.OrderItems.Add(new OrderViewOrderItem
                {
                    Name = "Instant Pay",
                    Price = TotalPrice(),
                    Quantity = 1,
                    Id = "0",
                    Image = "",
                });
            }
            else
            {
                orderViewModel.Discount = DiscountAmount();
                orderViewModel.Tip = TipAmount();
                orderViewModel.PremiumCharge = PremiumCharge();
                orderViewModel.Total = TotalPrice();

                // Lines whose product is not in itemCache return null and are left out; any
                // alcoholic product or selected option sets containsAlcohol.
                foreach (var product in Products)
                {
                    bool productAlcohol;
                    var orderItem = product.GenerateOrderItem(itemCache, out productAlcohol);
                    if (productAlcohol) containsAlcohol = true;
                    if (orderItem != null) orderViewModel.OrderItems.Add(orderItem);
                }
            }

            return orderViewModel;
        }

        /// <summary>
        /// Generates an order item request to send to the backend
        /// </summary>
        /// <returns></returns>
        public List<OrderItemRequest> GenerateOrderItemRequest()
        {
            // Uses the same caches, so lines missing from the menu are skipped.
            var request = new List<OrderItemRequest>();

            foreach (var product in Products)
            {
                var requestItem = product.GenerateOrderItemRequest(itemCache);
                if (requestItem != null) request.Add(requestItem);
            }

            return request;
        }

        public OrderDelivery ChooseDefaultDeliveryService()
        {
            // Fixed priority order: a terminal with both CollectAtBar and TableService defaults to
            // CollectAtBar.
            if (Terminal.TakeAwayEnabled) return OrderDelivery.TakeAway;
            if (Terminal.CollectAtBar) return OrderDelivery.CollectAtBar;
            if (Terminal.TableService) return OrderDelivery.TableService;
            if (Terminal.SeatDelivery) return OrderDelivery.SeatDelivery;
            // RoomDelivery is backed by the terminal's Delivery flag.
            if (Terminal.Delivery) return OrderDelivery.RoomDelivery;
            if (Terminal.RoomService) return OrderDelivery.RoomService;

            // With no enabled service it logs an error and falls back to TakeAway.
            log.Error("Terminal " + Terminal.Name + " has no supported service methods!");
            return OrderDelivery.TakeAway;
        }

        public bool IsDeliveryServiceAvailable(OrderDelivery service)
        {
            // Values not listed return false.
            switch (service)
            {
                case OrderDelivery.TakeAway:
                    return Terminal.TakeAwayEnabled;
                case OrderDelivery.TableService:
                    return Terminal.TableService;
                case OrderDelivery.CollectAtBar:
                    return Terminal.CollectAtBar;
                case OrderDelivery.SeatDelivery:
                    return Terminal.SeatDelivery;
                case OrderDelivery.RoomDelivery:
                    return Terminal.Delivery;
                case OrderDelivery.RoomService:
                    return Terminal.RoomService;
            }

            return false;
        }

        public void SetupInstantPay(decimal amount)
        {
            // Clearing must come first, because each DecProduct sets IsInstantPay to false.
            ClearAllProducts();
            InstantPayAmount = amount;
            IsInstantPay = true;
        }

        public void CancelInstantPay()
        {
            ClearAllProducts();
            InstantPayAmount = 0;
            IsInstantPay = false;
        }

        public bool IsEmpty()
        {
            // An instant-pay cart counts as non-empty even with no products.
            return !IsInstantPay && Products.Count <= 0;
        }

    }
}
