/*
 * Holds a public Version field that starts at 1.
 */
namespace Fenlerel.Common.Models.Retail
{
	public class RetailConfigurationDto
	{
		public int Version = 1;
	}
}
