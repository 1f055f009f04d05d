using System.Collections;
using Xunit;

// The host's service registry is static: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NR5G.Tests
{
	/// <summary>Starts the mode the way the shell does and feeds it shell lines.</summary>
	internal static class Host
	{
		public static HostShell.HostShell Start(string measName = null, bool singleAttenuator = false) =>
			new HostShell.HostShell(measName, new Hashtable
			{
				{ "FreqMin", 2.0 }, { "FreqMax", 26.5e9 }, { "LOCanSweep", true }, { "SingleAttenuator", singleAttenuator }, { "Model", "N9030B" }
			});

		/// <summary>Runs lines that print nothing (commands and settings).</summary>
		public static void Run(this HostShell.HostShell shell, params string[] lines)
		{
			foreach (string line in lines)
				Assert.Null(shell.Execute(line));
		}

		/// <summary>Carrier 0: 5 MHz at the reference (1 GHz); carrier 1: 20 MHz, 20 MHz up; carrier 2: 5 MHz,
		/// 10 MHz down, not measured.</summary>
		public static HostShell.HostShell ThreeCarriers()
		{
			HostShell.HostShell shell = Start();
			shell.Run("NumComponentCarriers = 3", "MccMeasCcBWArray[1] = MHZ_20", "ComponentCarrierFreqOffsetArray[1] = 20 MHz",
				"ComponentCarrierFreqOffsetArray[2] = -10 MHz", "MeasureCarrier[2] = Off");
			return shell;
		}
	}
}
