// Stand-in for the app's backend API server: menus (with event price levels), pre-order slots, tables and seat
// plans, order placement with its checks and pricing (API.md section 5), the customer's orders and the merchant
// order deck.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Common.Models.Requests;
using static Fenlerel.Legacy.Common.MobileRequestModels;

namespace Fenlerel.Api
{
    public partial class Store
    {
        static readonly (int From, int To)[] MerchantMoves = { (1, 2), (2, 3), (3, 6), (1, 4), (2, 1), (3, 2) };

        // ---- menu (E39, E40) -----------------------------------------------------------------------------------

        /// <summary>The terminal's menu: its sub-menus as categories, active products, variants and options by
        /// DisplayOrder; with an event, prices from the event's price level for that terminal.</summary>
        public MenuViewModel Menu(Guid terminalId, Guid? eventId)
        {
            var t = Terminal(terminalId);
            if (t == null)
            {
                return null;
            }
            var level = eventId == null ? null
                : Seed.TerminalEvents.FirstOrDefault(x => x.EventEntityID == eventId && x.TerminalEntityID == terminalId)?.PriceLevelEntityID;
            var menu = new MenuViewModel();
            var sections = Seed.Menus.Where(m => m.IsActive && !m.IsDeleted && (m.MenuEntityID == t.MenuEntityID || m.ParentMenuID == t.MenuEntityID))
                .OrderBy(m => m.MenuEntityID == t.MenuEntityID ? 0 : 1).ThenBy(m => m.DisplayOrder);
            foreach (var section in sections)
            {
                var category = new MenuViewMenuModel { Id = section.MenuEntityID, Name = section.Name, Image = section.Image };
                foreach (var p in Seed.Products.Where(p => p.IsActive && p.MenuEntityID == section.MenuEntityID).OrderBy(p => p.DisplayOrder))
                {
                    category.Products.Add(new MenuViewProductModel
                    {
                        Id = p.ProductEntityID,
                        Name = p.Name,
                        ProductText = p.Product_text ?? "",
                        Image = p.Image,
                        Price = PriceAt(level, p.ProductPrice, p.Price),
                        IsAlcoholic = p.IsAlcoholic,
                        RemoteId = p.RemoteId,
                        ProductVariants = (p.ProductVariant ?? new List<ProductVariant>()).Where(v => v.IsActive).OrderBy(v => v.DisplayOrder)
                            .Select(v => new MenuViewProductVariantModel
                            {
                                Id = v.ProductVariantEntityID,
                                Name = v.Name,
                                DisplayOrder = v.DisplayOrder,
                                SelectionMin = v.SelectionMin,
                                SelectionMax = v.SelectionMax,
                                PricingMethod = v.PricingMethod,
                                OptionQuantities = v.OptionQuantities,
                                IsActive = v.IsActive,
                                ProductOption = (v.ProductOption ?? new List<ProductOption>()).Where(o => o.IsActive).OrderBy(o => o.DisplayOrder)
                                    .Select(o => new MenuViewProductOptionModel
                                    {
                                        Id = o.ProductOptionEntityID,
                                        Name = o.size_text,
                                        Description = o.size_quick_text ?? o.size_additional_data ?? "",
                                        Price = PriceAt(level, o.ProductPrice, o.size_price),
                                        IsAlcoholic = o.IsAlcoholic,
                                        IsActive = o.IsActive,
                                        IsDefault = o.IsDefault
                                    }).ToList()
                            }).ToList()
                    });
                }
                if (category.Products.Count > 0)
                {
                    menu.Categories.Add(category);
                }
            }
            return menu;
        }

        static decimal PriceAt(Guid? level, List<ProductPrice> prices, decimal basePrice) =>
            level == null ? basePrice : prices?.FirstOrDefault(x => x.PriceLevelEntityID == level)?.Price ?? basePrice;

        // ---- schedules, slots, tables, seats (E35, E45-E47) ----------------------------------------------------

        bool IsOpen(Guid targetId, DateTime utc) => ScheduleInstance.GetScheduleAvailability(InstancesFor(targetId), utc) == ScheduleAction.A;

        static bool Live(Order o) => o.Status != OrderStatus.REJECTED && o.Status != OrderStatus.CANCELLED && o.Status != OrderStatus.REMOVED && o.Status != OrderStatus.REFUNDED;

        /// <summary>Slots every PreOrdersTimeInterval (else the terminal's OrdersTimeInterval) minutes across the event's
        /// pre-order window (without an event: the next 24 hours) where the event's schedule (else the terminal's) is open.
        /// Times are London wall-clock without a suffix; past or full (ThrottlePreorders) slots are inactive.</summary>
        public TerminalPreOrderSlotsViewModel Slots(Guid terminalId, Guid? eventId)
        {
            var t = Terminal(terminalId);
            if (t == null)
            {
                return null;
            }
            var ev = eventId == null ? null : Event(eventId.Value);
            var instances = ev != null && InstancesFor(ev.EventEntityID).Count > 0 ? InstancesFor(ev.EventEntityID) : InstancesFor(t.TerminalEntityID);
            var now = DateTime.UtcNow;
            var minutes = ev != null && ev.PreOrdersTimeInterval > 0 ? ev.PreOrdersTimeInterval : t.OrdersTimeInterval > 0 ? t.OrdersTimeInterval : 15;
            var step = TimeSpan.FromMinutes(minutes);
            var from = ev?.PreOrdersStartDate ?? now;
            var to = ev?.PreOrdersEndDate ?? now.AddDays(1);
            if (to > from.AddDays(14))
            {
                to = from.AddDays(14);
            }
            var result = new TerminalPreOrderSlotsViewModel { Id = t.TerminalEntityID };
            for (var time = new DateTime((from.Ticks + step.Ticks - 1) / step.Ticks * step.Ticks, DateTimeKind.Utc); time < to; time += step)
            {
                if (ScheduleInstance.GetScheduleAvailability(instances, time) != ScheduleAction.A)
                {
                    continue;
                }
                var full = t.ThrottlePreorders && Orders.Count(o => o.TerminalEntityID == t.TerminalEntityID && o.IsPreOrder && o.PreOrderDeliveryTime == time && Live(o)) >= t.OrdersPerTimeSlot;
                result.Slots.Add(new TerminalSlots { Time = TimeZoneInfo.ConvertTimeFromUtc(time, London), IsActive = time > now && !full });
            }
            return result;
        }

        public List<string> Tables(Guid terminalId, Guid? eventId)
        {
            var t = Terminal(terminalId);
            var planId = eventId != null ? Event(eventId.Value)?.TablePlanEntityID : t?.TablePlanEntityID;
            var plan = t == null ? null : Seed.TablePlans.FirstOrDefault(p => p.TablePlanEntityID == planId);
            return plan == null ? new List<string>() : TablePlan.GetTables(plan.Tables).ToList();
        }

        public DeliverySeat Seats(DeliverySeatRequest r)
        {
            var t = r == null ? null : Terminal(r.TerminalEntityID);
            var seat = t == null ? null : Seed.DeliverySeats.FirstOrDefault(s => s.DeliverySeatEntityID == r.DeliverySeatEntityID && s.VenueEntityID == t.VenueEntityID);
            var named = r?.EventEntityID != null ? Event(r.EventEntityID.Value)?.DeliverySeatEntityID : t?.DeliverySeatEntityID;
            return seat != null && named == seat.DeliverySeatEntityID ? seat : null;
        }

        // ---- placing an order (E41) ----------------------------------------------------------------------------

        static ERROR_Response OutOfDate() =>
            Fail("Your basket is out of date, please review it.", new Message { type = "D", text = "MENU_OUT_OF_DATE", display_method = "A" });

        public object PlaceOrder(Customer c, PlaceOrderRequest r)
        {
            var now = DateTime.UtcNow;
            var t = r == null ? null : Terminal(r.terminalEntityID);
            if (t == null)
            {
                return Fail("Sorry, this service is not available.");
            }
            var venue = Venue(t.VenueEntityID);
            var ev = r.eventEntityID == null ? null : Event(r.eventEntityID.Value);
            if (r.eventEntityID != null && ev == null)
            {
                return Fail("Sorry, this event is not available.");
            }

            // 1. open now, or a pre-order on an active slot; instant pay only where offered
            DateTime? slot = null;
            if (r.isPreOrder && !r.instantPay)
            {
                if (ev != null && !(ev.PreOrdersStartDate <= now && now < ev.PreOrdersEndDate))
                {
                    return Fail("Sorry, pre-orders for this event are closed.");
                }
                var wanted = r.preOrderDeliveryTime?.ToUniversalTime();
                if (wanted == null || !Slots(t.TerminalEntityID, ev?.EventEntityID).Slots.Any(s => s.IsActive && TimeZoneInfo.ConvertTimeToUtc(s.Time, London) == wanted))
                {
                    return Fail("Sorry, that collection time is not available, please choose another.");
                }
                slot = wanted;
            }
            else if (!IsOpen(t.TerminalEntityID, now) || (ev != null && !IsOpen(ev.EventEntityID, now)))
            {
                return Fail($"Sorry, {t.Name} is closed at the moment.");
            }
            if (r.instantPay && !t.InstantPay)
            {
                return Fail("Sorry, instant pay is not available here.");
            }

            // 2. delivery type allowed, with what it needs
            var delivery = OrderDelivery.A;
            Address address = null;
            if (!r.instantPay)
            {
                if (!int.TryParse(r.deliveryType, out var type) || type < 0 || type > 7)
                {
                    return Fail("Please choose how you would like to receive your order.");
                }
                delivery = (OrderDelivery)type;
                var problem = CheckDelivery(c, t, r, delivery, out address);
                if (problem != null)
                {
                    return Fail(problem);
                }
            }

            // 3. the venue's current terms
            if (!AcceptedTerms(c, venue))
            {
                return Fail("Please accept the venue's terms and conditions before ordering.");
            }

            // 4. security code or biometrics, and the caller's card
            var code = CodeOf(c);
            if (code == null)
            {
                return Fail("Please set up your security code first.");
            }
            if (r.isFingerAuthenticated ? code.IsFingerPrintEnabled != true : code.SecurityCode != r.securityCode)
            {
                return Fail("Your security code is incorrect.");
            }
            PaymentCards card;
            if (string.IsNullOrEmpty(r.paymentCardsEntityID))
            {
                card = c.Cards.FirstOrDefault(x => x.IsDefault) ?? c.Cards.FirstOrDefault();
            }
            else
            {
                card = Guid.TryParse(r.paymentCardsEntityID, out var cardId) ? c.Cards.FirstOrDefault(x => x.PaymentCardsEntityID == cardId) : null;
                if (card == null && c.Cards.Count > 0)
                {
                    return Fail("Please choose one of your payment cards.");
                }
            }
            if (card == null)
            {
                return Fail("Please add a payment card");
            }

            var order = new Order
            {
                CustomerEntityID = c.CustomerEntityID,
                TerminalEntityID = t.TerminalEntityID,
                EventEntityID = ev?.EventEntityID,
                PaymentCardsEntityID = card.PaymentCardsEntityID,
                DeliveryType = delivery,
                Status = OrderStatus.SUBMITTED,
                Comments = r.additionalComments,
                TableNumber = delivery == OrderDelivery.T ? r.tableNumber : null,
                SeatNumber = delivery == OrderDelivery.S ? r.seatNumber : null,
                Room = delivery == OrderDelivery.R ? r.room : null,
                DeliveryAddressEntityID = address?.AddressEntityID,
                DeliveryAddress = address?.GetSummaryAddress(),
                IsPreOrder = slot != null,
                PreOrderDeliveryTime = slot,
                InstantPay = r.instantPay,
                PromotionCode = r.promotionCode,
                DateOccurred = now,
                DateAdded = now,
                DateUpdated = now
            };

            // 5. price from the menu
            if (r.instantPay)
            {
                if (r.orderTotal <= 0)
                {
                    return Fail("Please enter the amount to pay.");
                }
                order.Total = r.orderTotal;
            }
            else
            {
                var refused = Price(c, t, ev, r, order);
                if (refused != null)
                {
                    return refused;
                }
            }

            // 6. promotion code
            if (t.RequiresPromotionCode && !Seed.PromotionCodes.Any(p => p.IsActive && p.TerminalEntityID == t.TerminalEntityID
                && string.Equals(p.Code, r.promotionCode?.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                return Fail("Please enter a valid promotion code.");
            }

            // 7. record the payment and store the order
            order.OrderRef = NextOrderRef++;
            order.PaymentProcessorReference = "LOCAL-" + order.OrderRef;
            order.PaymentCrossReference = card.CardRef;
            order.PaymentProcessorLog = $"Charged {order.Total.ToString("0.00", CultureInfo.InvariantCulture)} GBP to {card.CardNickname}";
            if (Fenlerel.Common.DomainClasses.Terminal.DecodeCustomOptions(t.CustomOptions, out _, out var options, out _) && r.customOption >= 0 && r.customOption < options.Count)
            {
                order.CustomOption = options[r.customOption];
            }
            Orders.Add(order);
            log.LogInformation("Order #{Ref} ({Id}) placed by {Email} at {Terminal}: {Total}; {Payment}", order.OrderRef, order.OrderEntityID, c.Email, t.Name, order.Total, order.PaymentProcessorLog);
            return new ORDER_SUBMIT_Response
            {
                response = new ORDER_Response
                {
                    success = 1,
                    order_id = order.OrderEntityID.ToString(),
                    order_ref = order.OrderRef.ToString(CultureInfo.InvariantCulture),
                    order_amount = order.Total,
                    order_details_text = $"{t.Name}, {venue.Name}",
                    order_confirmation_text = $"Thank you! Your order #{order.OrderRef} has been sent to {t.Name}."
                }
            };
        }

        string CheckDelivery(Customer c, Terminal t, PlaceOrderRequest r, OrderDelivery delivery, out Address address)
        {
            const string notOffered = "Sorry, that service is not offered here.";
            address = null;
            switch (delivery)
            {
                case OrderDelivery.A:
                    return t.TakeAwayEnabled ? null : notOffered;
                case OrderDelivery.C:
                    return t.CollectAtBar ? null : notOffered;
                case OrderDelivery.T:
                    return !t.TableService ? notOffered : string.IsNullOrWhiteSpace(r.tableNumber) ? "Please choose your table." : null;
                case OrderDelivery.S:
                    return !t.SeatDelivery ? notOffered : string.IsNullOrWhiteSpace(r.seatNumber) ? "Please choose your seat." : null;
                case OrderDelivery.P:
                    return r.isPreOrder ? null : notOffered;
                case OrderDelivery.D:
                    if (!t.Delivery)
                    {
                        return notOffered;
                    }
                    address = Addresses.FirstOrDefault(a => a.AddressEntityID == r.deliveryAddressEntityID && a.CustomerEntityID == c.CustomerEntityID);
                    return address == null ? "Please choose a delivery address." : null;
                case OrderDelivery.R:
                    return !t.RoomService ? notOffered : string.IsNullOrWhiteSpace(r.room) ? "Please enter your room." : null;
                default:
                    return t.TicketService ? null : notOffered;
            }
        }

        static List<OrderViewProductVariant> ParseOptions(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new List<OrderViewProductVariant>();
            }
            try
            {
                return JObject.Parse(json)["productVariants"]?.ToObject<List<OrderViewProductVariant>>() ?? new List<OrderViewProductVariant>();
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static bool SameId(Guid id, string text) => Guid.TryParse(text, out var other) && other == id;

        /// <summary>Prices the items from the menu and fills the order's items and amounts; a refusal when an id is
        /// unknown or the total differs from the app's.</summary>
        ERROR_Response Price(Customer c, Terminal t, Event ev, PlaceOrderRequest r, Order order)
        {
            if (r.orderItems == null || r.orderItems.Count == 0)
            {
                return Fail("Your basket is empty.");
            }
            var products = Menu(t.TerminalEntityID, ev?.EventEntityID).Categories.SelectMany(x => x.Products).ToDictionary(p => p.Id);
            var items = 0m;
            foreach (var item in r.orderItems)
            {
                var chosen = ParseOptions(item.ProductOption);
                if (item.Quantity <= 0 || chosen == null || !products.TryGetValue(item.ProductEntityID, out var product))
                {
                    return OutOfDate();
                }
                var price = product.Price;
                var surcharge = 0m;
                var lines = new List<OrderViewProductVariant>();
                foreach (var picked in chosen)
                {
                    var variant = product.ProductVariants.FirstOrDefault(v => SameId(v.Id, picked.Id));
                    if (variant == null)
                    {
                        return OutOfDate();
                    }
                    var line = new OrderViewProductVariant { Id = variant.Id.ToString(), Name = variant.Name };
                    foreach (var pickedOption in picked.ProductOption ?? new List<OrderViewProductOption>())
                    {
                        var option = variant.ProductOption.FirstOrDefault(o => SameId(o.Id, pickedOption.Id));
                        if (option == null)
                        {
                            return OutOfDate();
                        }
                        if (variant.PricingMethod == 1)
                        {
                            price = option.Price;
                        }
                        else
                        {
                            surcharge += option.Price;
                        }
                        line.ProductOption.Add(new OrderViewProductOption { Id = option.Id.ToString(), Name = option.Name, Description = option.Description, Price = option.Price });
                    }
                    lines.Add(line);
                }
                var unit = price + surcharge;
                items += unit * item.Quantity;
                order.OrderItems.Add(new OrderItem
                {
                    OrderEntityID = order.OrderEntityID,
                    ProductEntityID = product.Id,
                    ProductDescription = product.Name,
                    ProductOption = JsonConvert.SerializeObject(new { productVariants = lines }),
                    Quantity = item.Quantity,
                    Price = unit
                });
            }
            if (r.tip < 0 || (r.tip > 0 && !t.AllowTip))
            {
                return Fail("Sorry, tips cannot be added here.");
            }
            order.Discount = decimal.Round(items * c.StaffDiscountPercentage / 100m, 2);
            var sub = items - order.Discount;
            order.PremiumCharge = decimal.Round(sub * t.PremiumPrice / 100m, 2);
            order.Tip = r.tip;
            order.Total = sub + order.Tip + order.PremiumCharge;
            return order.Total == r.orderTotal ? null : OutOfDate();
        }

        // ---- the customer's orders (E42-E44) -------------------------------------------------------------------

        public OrderViewModel View(Order o)
        {
            var t = Seed.Terminals.FirstOrDefault(x => x.TerminalEntityID == o.TerminalEntityID);
            var v = Seed.Venues.FirstOrDefault(x => x.VenueEntityID == t?.VenueEntityID);
            var customer = Customers.FirstOrDefault(x => x.CustomerEntityID == o.CustomerEntityID);
            var view = new OrderViewModel
            {
                OrderEntityID = o.OrderEntityID.ToString(),
                PaymentCardsEntityID = o.PaymentCardsEntityID,
                PaymentProcessorReference = o.PaymentProcessorReference,
                PaymentCrossReference = o.PaymentCrossReference,
                PaymentProcessorLog = o.PaymentProcessorLog,
                OrderRef = o.OrderRef.ToString(CultureInfo.InvariantCulture),
                CustomerID = customer == null ? "Deleted customer" : $"{customer.Firstname} {customer.Lastname}".Trim(),
                DeliveryType = o.DeliveryType.ToString(),
                TableNumber = o.TableNumber,
                Comments = o.Comments,
                Status = (int)o.Status,
                Total = o.Total,
                ServiceCharge = o.ServiceCharge,
                Date = o.DateOccurred,
                DeliveryDate = o.PreOrderDeliveryTime ?? o.DateOccurred,
                Venue = v?.Name,
                Terminal = t?.Name,
                Discount = o.Discount,
                PremiumCharge = o.PremiumCharge,
                Tip = o.Tip,
                Image = t?.Image,
                IsPreOrder = o.IsPreOrder,
                PreOrderDeliveryTime = o.PreOrderDeliveryTime,
                TerminalEntityID = o.TerminalEntityID,
                EventEntityID = o.EventEntityID,
                SeatNumber = o.SeatNumber,
                InstantPay = o.InstantPay,
                IsVisited = o.IsVisited,
                EmailContent = (o.IsPreOrder ? t?.EmailContentPreorder : o.DeliveryType == OrderDelivery.D ? t?.EmailContentDelivery
                    : o.DeliveryType == OrderDelivery.C ? t?.EmailContentCollection : null) ?? t?.EmailContent,
                AlwaysShowEvents = v?.AlwaysShowEvents ?? false,
                DeliveryAddressEntityID = o.DeliveryAddressEntityID,
                DeliveryAddress = o.DeliveryAddress,
                Room = o.Room,
                CustomOption = o.CustomOption,
                PromotionCode = o.PromotionCode
            };
            foreach (var item in o.OrderItems)
            {
                view.OrderItems.Add(new OrderViewOrderItem
                {
                    Id = item.OrderItemEntityID.ToString(),
                    ProductId = item.ProductEntityID.ToString(),
                    Name = item.ProductDescription,
                    Image = Seed.Products.FirstOrDefault(p => p.ProductEntityID == item.ProductEntityID)?.Image,
                    Quantity = item.Quantity,
                    Price = item.Price,
                    ProductVariants = ParseOptions(item.ProductOption) ?? new List<OrderViewProductVariant>()
                });
            }
            return view;
        }

        public OrderViewModel GetOrder(Customer c, GetCustomerOrderRequest r)
        {
            var o = r == null ? null : Orders.FirstOrDefault(x => x.OrderEntityID == r.OrderEntityId && x.CustomerEntityID == c.CustomerEntityID);
            if (o == null)
            {
                return null;
            }
            o.IsVisited = true;
            return View(o);
        }

        public List<OrderViewModel> GetOrders(Customer c) => Orders
            .Where(o => o.CustomerEntityID == c.CustomerEntityID && !o.HideFromClient)
            .OrderByDescending(o => o.DateOccurred).Select(View).ToList();

        public bool HideOrders(Customer c, HideCustomerOrdersRequest r)
        {
            if (r?.OrderEntityId == null || r.OrderEntityId.Count == 0)
            {
                return false;
            }
            var all = true;
            foreach (var id in r.OrderEntityId)
            {
                var o = Orders.FirstOrDefault(x => x.OrderEntityID == id && x.CustomerEntityID == c.CustomerEntityID);
                if (o == null)
                {
                    all = false;
                    continue;
                }
                o.HideFromClient = true;
            }
            return all;
        }

        // ---- merchant (E49-E51) --------------------------------------------------------------------------------

        bool Owns(User u, Order o)
        {
            var t = Seed.Terminals.FirstOrDefault(x => x.TerminalEntityID == o.TerminalEntityID);
            return t != null && u.UserRoles.Any(role => role.TerminalEntityID == t.TerminalEntityID || (role.VenueEntityID != null && role.VenueEntityID == t.VenueEntityID));
        }

        Order MerchantOrder(User u, OrderViewModel r)
        {
            var o = r != null && Guid.TryParse(r.OrderEntityID, out var id) ? Orders.FirstOrDefault(x => x.OrderEntityID == id) : null;
            return o != null && Owns(u, o) ? o : null;
        }

        public List<OrderViewModel> MerchantOrders(User u) => Orders
            .Where(o => Owns(u, o) && (int)o.Status >= 1 && (int)o.Status <= 3)
            .OrderBy(o => o.DateOccurred).Select(View).ToList();

        public bool UpdateOrderStatus(User u, OrderViewModel r)
        {
            var o = MerchantOrder(u, r);
            if (o == null || !MerchantMoves.Contains(((int)o.Status, r.Status)))
            {
                return false;
            }
            o.Status = (OrderStatus)r.Status;
            o.DateUpdated = DateTime.UtcNow;
            var body = o.Status switch
            {
                OrderStatus.SUBMITTED => "has been received",
                OrderStatus.ACKNOWLEDGED => "is being prepared",
                OrderStatus.READY => "is ready",
                OrderStatus.REJECTED => "could not be accepted",
                _ => "has been collected"
            };
            Notify(o, $"Order #{o.OrderRef}", $"Your order #{o.OrderRef} {body}.");
            return true;
        }

        public bool SendMessage(User u, OrderViewModel r)
        {
            var o = MerchantOrder(u, r);
            if (o == null || string.IsNullOrWhiteSpace(r.Comments))
            {
                return false;
            }
            var memo = new Memo
            {
                sender_text = Seed.Terminals.FirstOrDefault(x => x.TerminalEntityID == o.TerminalEntityID)?.Name,
                subject = $"About your order #{o.OrderRef}",
                content = r.Comments,
                CustomerEntityID = o.CustomerEntityID,
                OrderEntityID = o.OrderEntityID,
                DateOccurred = DateTime.UtcNow,
                DateAdded = DateTime.UtcNow,
                DateUpdated = DateTime.UtcNow
            };
            Memos.Add(memo);
            Notify(o, memo.subject, memo.content);
            return true;
        }

        void Notify(Order o, string title, string body)
        {
            var notification = new JObject { ["title"] = title, ["body"] = body, ["orderEntityID"] = o.OrderEntityID.ToString() };
            Notifications.Add(notification);
            log.LogInformation("Push to customer {Customer}: {Notification}", o.CustomerEntityID, notification.ToString(Formatting.None));
        }
    }
}
