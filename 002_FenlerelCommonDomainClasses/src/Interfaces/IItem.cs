/*
 * Order line contract that points to its order through OrderId and inherits the date fields of
 * IBaseClass.
 */
using System;

namespace Fenlerel.Common.DomainClasses.Interfaces
{
	public interface IItem : IBaseClass
	{
		Guid Id { get; set; }
		Guid OrderId { get; set; }

		string ProductDescription { get; set; }
		string ProductOption { get; set; }
		int Quantity { get; set; }
		decimal Price { get; set; }
	}
}
