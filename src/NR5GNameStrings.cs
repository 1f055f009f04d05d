using Agilent.SA.Application;

namespace Agilent.SA.NR5G
{
	/// <summary>
	/// Names of the mode's dictionary entries that several parts look up.
	/// </summary>
	public static class NR5GNameStrings
	{
		/// <summary>
		/// The per-carrier power parameter sets, one sub-dictionary per component carrier.
		/// </summary>
		public static readonly string[] NR5GPowerMeasParamSet = CreatePowerMeasParamSetNames();

		private static string[] CreatePowerMeasParamSetNames()
		{
			string[] names = new string[ApplicationFramework.MaxComponentCarriers];
			for (int i = 0; i < names.Length; i++)
				names[i] = "NR5GPowerMeasParamSetCC" + i;
			return names;
		}
	}
}
