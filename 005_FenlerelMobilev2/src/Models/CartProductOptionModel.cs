/*
 * Pairs a cart option id with the menu option model it refers to.
 */
using System;
using Fenlerel.Common.DomainClasses.Mobile;

namespace Fenlerel.Mobile.v2.Models
{
    public class CartProductOptionModel
    {
        public Guid OptionId { get; set; }

        public MenuViewProductOptionModel Option { get; set; }
    }
}
