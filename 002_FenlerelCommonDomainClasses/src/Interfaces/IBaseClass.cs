using System;

namespace Fenlerel.Common.DomainClasses.Interfaces
{
	public interface IBaseClass
	{
		/// <summary>
		/// This is for when the actual order was dated..  Not when we recorded it..
		/// </summary>
		DateTime DateOccurred { get; set; }

		/// <summary>
		/// The time the record was stored, as opposed to DateOccurred.
		/// </summary>
		DateTime DateAdded { get; set; }
		DateTime DateUpdated { get; set; }
	}
}
