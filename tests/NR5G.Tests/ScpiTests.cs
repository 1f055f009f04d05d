using Xunit;

namespace NR5G.Tests
{
	public class ScpiTests
	{
		[Fact]
		public void Subblock_queries_read_subblock_n_and_follow_the_carriers()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				// Carrier 0 is 5 MHz at 1000 MHz and carrier 1 is 20 MHz at 1030 MHz, so each sits
				// in its own subblock.
				shell.Run("NumComponentCarriers = 2", "MccMeasCcBWArray[1] = MHZ_20", "ComponentCarrierFreqOffsetArray[1] = 30 MHz", "CarrierAllocation = NonContiguous");
				Assert.Equal("5000000", shell.Execute(":CCAR:SBL1:BWID?"));
				Assert.Equal("20000000", shell.Execute(":SENS:CCAR:SBL2:BWID?"));
				Assert.Equal("1030000000", shell.Execute(":CCAR:SBL2:CENT?"));
				// The gap runs from 1002.5 MHz to carrier 1's lower edge at 1020 MHz, which is
				// 17.5 MHz.
				Assert.Equal("17500000", shell.Execute(":CCAR:SBL2:GAP?"));
				shell.Run("ComponentCarrierFreqOffsetArray[1] = 40 MHz");
				Assert.Equal("1040000000", shell.Execute(":CCARrier:SBLock:CENTer?"));
				// Moving carrier 1 to 1040 MHz widens the gap to 1030 - 1002.5 = 27.5 MHz.
				Assert.Equal("27500000", shell.Execute(":CCAR:SBL1:GAP?"));
			}
		}

		[Fact]
		public void Integration_bandwidth_commands_set_and_query_carrier_0()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				// These commands name no carrier and reach carrier 0 only, so carrier 1 keeps its
				// 5 MHz.
				shell.Run(":CHP:BAND:INT 3 MHz");
				Assert.Equal("3000000", shell.Execute(":CHP:BWID:INT?"));
				Assert.Equal("3000000", shell.Execute("NR5GPowerMeasParamSetCC0/CHP Integration BW?"));
				Assert.Equal("5000000", shell.Execute("NR5GPowerMeasParamSetCC1/CHP Integration BW?"));
				// BWID2 writes the second SEM entry, while the query without a suffix reads the
				// first.
				shell.Run(":SEM:BWID2:INT 4 MHz");
				Assert.Equal("4515000, 4000000", shell.Execute("NR5GPowerMeasParamSetCC0/SEM Integration BW?"));
				Assert.Equal("4515000", shell.Execute(":SENS:SEM:BAND:INT?"));
			}
		}

		[Fact]
		public void Fail_result_pause_resume_and_compressed_data_answer_and_recall_commands_are_absent_without_the_licence()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				Assert.Equal("1", shell.Execute(":CALC:CLIM:FAIL?"));
				shell.Run(":INIT:PAUS");
				Assert.Equal("On", shell.Execute("CurrentMeasurement.IsPaused?"));
				shell.Run(":INIT:RES");
				Assert.Equal("Off", shell.Execute("CurrentMeasurement.IsPaused?"));
				// With no measured data the peak query answers with error -230 rather than a
				// number.
				Assert.Equal("ERROR: -230,\"Data corrupt or stale\"", shell.Execute(":CALC:DATA1:PEAK?"));
				// Without the licence these recall headers are not registered, so the parser
				// reports them as undefined.
				foreach (string recall in new[] { ":MMEM:LOAD:MASK \"m.mask\"", ":MMEM:LOAD:CCS BWCC,\"cc.csv\"", ":MMEM:LOAD:BWCC \"cc.csv\"" })
					Assert.Equal("ERROR: -113,\"Undefined header\"", shell.Execute(recall));
			}
		}
	}
}
