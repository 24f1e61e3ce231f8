/*
 * Contract for an identified position whose latitude and longitude are stored as long integers.
 */
using System;

namespace Fenlerel.Legacy.BLL
{
	public interface IGpsLocation
	{
		Guid Id { get; set; }
		long Latitude { get; set; }
		long Longitude { get; set; }
	}
}
