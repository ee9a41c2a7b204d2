/*
 * Empty placeholder class with only a parameterless constructor and no data.
 */
namespace evtaNor
{
	public class IfcSite
	{
		public IfcSite()
		{
		}
	}
}
