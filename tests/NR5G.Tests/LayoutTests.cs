using System;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Interfaces.MultiCarrier;
using Agilent.SA.Types;
using Keysight.SA.Data;
using Xunit;

namespace NR5G.Tests
{
	public class LayoutTests
	{
		private static EntireCarrierInfo Layout(HostShell.HostShell shell) => (EntireCarrierInfo)shell.Application.DataDictionary["EntireCarrierInfo"];

		[Fact]
		public void The_layout_follows_the_carriers()
		{
			using (HostShell.HostShell shell = Host.ThreeCarriers())
			{
				// In the three-carrier setup the band runs from 987.5 MHz (carrier 2, 5 MHz at 990
				// MHz) to 1030 MHz (carrier 1, 20 MHz at 1020 MHz), so it is 42.5 MHz wide around
				// (987.5 + 1030) / 2 = 1008.75 MHz.
				Assert.Equal("42500000", shell.Execute("EntireCarrierInfo.RFBW?"));
				Assert.Equal("1008750000", shell.Execute("EntireCarrierInfo.RFBWCenterFrequency?"));
				Assert.Equal("35000000", shell.Execute("EntireCarrierInfo.ChpSpan?"));
				// The MHz text uses "M" as the decimal point, so 42.5 MHz reads "42M5Hz" and a
				// whole number reads "50MHz".
				Assert.Equal("42M5Hz", shell.Execute("EntireCarrierInfo.RFBWMHz?"));
				Assert.Equal("1", shell.Execute("EntireCarrierInfo.UpperCarrierIndex?"));
				Assert.Equal("2", shell.Execute("EntireCarrierInfo.NumberOfActiveCarriers?"));
				// With the default offset the 5 MHz interference band is centred on the upper edge
				// of 1030 MHz, so it starts 2.5 MHz lower.
				Assert.Equal("1027500000", shell.Execute("EntireCarrierInfo.InterferenceStartFrequency?"));
				shell.Run("MccMeasCcBWArray[2] = MHZ_20");
				// Widening carrier 2 to 20 MHz moves the lower edge to 980 MHz, which gives 1030 -
				// 980 = 50 MHz.
				Assert.Equal("50000000", shell.Execute("EntireCarrierInfo.RFBW?"));
				Assert.Equal("50MHz", shell.Execute("EntireCarrierInfo.RFBWMHz?"));
				shell.Run("ComponentCarrierFreqOffsetArray[2] = 5.05 MHz", "ComponentCarrierFreqOffsetArray[1] = -10 MHz", "MccMeasCcBWArray[1] = MHZ_5", "MccMeasCcBWArray[2] = MHZ_5");
				// Carrier 1 now spans 987.5 to 992.5 MHz and carrier 2 sits at 1005.05 MHz,
				// reaching 1007.55 MHz, so the width is 1007.55 - 987.5 = 20.05 MHz.
				Assert.Equal("20M05Hz", shell.Execute("EntireCarrierInfo.RFBWMHz?"));
			}
		}

		[Fact]
		public void Subblocks_split_at_the_break_point_unless_contiguous_or_past_the_last_carrier()
		{
			using (HostShell.HostShell shell = Host.ThreeCarriers())
			{
				shell.Run("CarrierAllocation = NonContiguous");
				// Carriers 0 and 2 lie below the default break point and carrier 1 lies above it.
				Assert.Equal("0, 2", shell.Execute("CommonParametersAdapterRef.LowerSubblockCarrierIndicies?"));
				Assert.Equal("1", shell.Execute("CommonParametersAdapterRef.UpperSubblockCarrierIndicies?"));
				// Subblock 1 runs from 987.5 to 1002.5 MHz, so it is 15 MHz wide around 995 MHz,
				// and the gap up to carrier 1's lower edge at 1010 MHz is 7.5 MHz.
				Assert.Equal("15000000", shell.Execute("CommonParametersAdapterRef.SubblockBw(1)?"));
				Assert.Equal("995000000", shell.Execute("CommonParametersAdapterRef.SubblockCenterFreq(1)?"));
				Assert.Equal("7500000", shell.Execute("CommonParametersAdapterRef.SubblockGap(1)?"));
				Assert.Equal("On", shell.Execute("CommonParametersAdapterRef.IsSubblockGapExists?"));
				// Carrier 2 at 990 MHz is below carrier 0 at 1000 MHz, so carrier index order says
				// nothing about frequency order.
				Assert.Equal("2", shell.Execute("CommonParametersAdapterRef.LowestCarrierIndexInLowerSB?"));
				shell.Run("AllocationBreakPoint = CC3");
				// CC3 lies past the last carrier, so all carriers fall in one subblock and no gap
				// is left.
				Assert.Equal("Off", shell.Execute("CommonParametersAdapterRef.IsSubblockGapExists?"));
				shell.Run("AllocationBreakPoint = CC0", "CarrierAllocation = Contiguous");
				// Contiguous allocation puts every carrier in the lower subblock whatever the
				// break point.
				Assert.Equal("0, 1, 2", shell.Execute("CommonParametersAdapterRef.LowerSubblockCarrierIndicies?"));
			}
		}

		[Fact]
		public void An_empty_subblock_gives_minus_one_NaN_and_null()
		{
			using (HostShell.HostShell shell = Host.ThreeCarriers())
			{
				// In the default contiguous layout subblock 2 holds no carrier, and callers get
				// -1, NaN or null instead of a value.
				Assert.Equal("-1", shell.Execute("CommonParametersAdapterRef.LowestCarrierIndexInUpperSB?"));
				Assert.Equal("-1", shell.Execute("CommonParametersAdapterRef.HighestCarrierIndexInUpperSB?"));
				Assert.Equal("NaN", shell.Execute("CommonParametersAdapterRef.SubblockBw(2)?"));
				Assert.Equal("NaN", shell.Execute(":CCAR:SBL2:BWID?"));
				Assert.Null(Layout(shell).GetSubblockLowestActiveCarrierInfo(2));
				Assert.Null(Layout(shell).GetSubblockHighestCarrierInfo(2));
			}
		}

		[Fact]
		public void The_interference_band_sits_in_the_gap_or_outside_the_whole_band()
		{
			using (HostShell.HostShell shell = Host.ThreeCarriers())
			{
				// Contiguous: outside the whole band (987.5 to 1030 MHz) even with the region Inside.
				shell.Run("InterferenceFreqOffset = 1 MHz");
				// The band is 5 MHz wide and centred 1 MHz beyond the edge: 1030 + 1 + 2.5 =
				// 1033.5 MHz, and on the lower side 987.5 - 1 - 2.5 = 984 MHz.
				Assert.Equal("1033500000", shell.Execute("EntireCarrierInfo.InterferenceStopFrequency?"));
				shell.Run("InterferenceOffsetSide = LowerSide");
				Assert.Equal("984000000", shell.Execute("EntireCarrierInfo.InterferenceStartFrequency?"));
				// Non-contiguous and Inside: in the gap between 1002.5 and 1010 MHz.
				shell.Run("CarrierAllocation = NonContiguous");
				// The lower side in the gap counts down from the upper subblock's edge: 1010 - 1 -
				// 2.5 = 1006.5 MHz.
				Assert.Equal("1006500000", shell.Execute("EntireCarrierInfo.InterferenceStartFrequency?"));
				shell.Run("InterferenceOffsetSide = UpperSide");
				// The upper side in the gap counts up from the lower subblock's edge: 1002.5 + 1 +
				// 2.5 = 1006 MHz.
				Assert.Equal("1006000000", shell.Execute("EntireCarrierInfo.InterferenceStopFrequency?"));
				shell.Run("InterferenceRegion = Outside");
				Assert.Equal("1033500000", shell.Execute("EntireCarrierInfo.InterferenceStopFrequency?"));
			}
		}

		[Fact]
		public void Only_the_configured_carriers_count_as_active()
		{
			using (HostShell.HostShell shell = Host.ThreeCarriers())
			{
				shell.Run("MeasureCarrier[0] = Off", "MeasureCarrier[1] = Off");
				// Carrier 2 is already not measured in this setup, so switching off carriers 0 and
				// 1 leaves none, and FirstActiveCarrier is then null rather than carrier 0.
				Assert.Equal("0", shell.Execute("CommonParametersAdapterRef.NumOfActiveCarriers?"));
				Assert.Equal("On", shell.Execute("EntireCarrierInfo.CheckAllCarriersDisable()?"));
				Assert.Null(Layout(shell).FirstActiveCarrier);
			}
		}

		[Fact]
		public void Frequencies_are_formatted_per_range_and_sign()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				EntireCarrierInfo layout = Layout(shell);
				Assert.Equal("1.5 GHz", layout.FrequencyFormattedValue(1.5e9));
				// GHz values keep at least one decimal, while values below 1 kHz drop the fraction
				// rather than round it, so 999.7 Hz gives 999 Hz.
				Assert.Equal("3.0 GHz", layout.FrequencyFormattedValue(3e9));
				Assert.Equal("2.00005 MHz", layout.FrequencyFormattedValue(2000050));
				Assert.Equal("-2.5 kHz", layout.FrequencyFormattedValue(-2500));
				Assert.Equal("999 Hz", layout.FrequencyFormattedValue(999.7));
				Assert.Equal("---", layout.FrequencyFormattedValue(double.NaN));
			}
		}

		[Fact]
		public void Carriers_are_listed_in_ascending_frequency()
		{
			using (HostShell.HostShell shell = Host.ThreeCarriers())
			{
				Layout(shell).CreateLteAdvAscendingOrderEntireCarrierInfo();
				// In ascending frequency the carriers are at 990 MHz (carrier 2), 1000 MHz
				// (carrier 0) and 1020 MHz (carrier 1).
				Assert.Equal(new[] { 2, 0, 1 }, Layout(shell).LteAdvAscendingOrderCarrierIndexList);
			}
		}

		[Fact]
		public void The_adapter_answers_from_the_layout()
		{
			using (HostShell.HostShell shell = Host.ThreeCarriers())
			{
				// A carrier's frequency is the 1 GHz reference plus its offset, so setting carrier
				// 1's offset to 30 MHz below moves it to 1030 MHz.
				Assert.Equal("1020000000", shell.Execute("CommonParametersAdapterRef.CarrierFreq(1)?"));
				Assert.Equal("5 MHz", shell.Execute("CommonParametersAdapterRef.CarrierBWText(2)?"));
				Assert.Equal("Downlink", shell.Execute("CommonParametersAdapterRef.LinkDirection?"));
				Assert.Equal("MHZ_20", shell.Execute("CommonParametersAdapterRef.DemodLteBw(1)?"));
				// The RAT-defined boundary is the upper carrier's centre plus half its 20 MHz
				// bandwidth: 1020 + 10 = 1030 MHz, and 1040 MHz once carrier 1 moves.
				Assert.Equal("1030000000", shell.Execute("CommonParametersAdapterRef.UpperSideBoundaryFreq(FoffsetMode_DefinedByRat)?"));
				Assert.Equal("Off", shell.Execute("CommonParametersAdapterRef.IsSubblockGapExists?"));
				ICommonParametersAdapter adapter = (ICommonParametersAdapter)shell.Application.DataDictionary["CommonParametersAdapterRef"];
				Assert.Equal(1e9, adapter.RFBWCenterFrequencyParameter(shell.Application.DataDictionary).Value);
				shell.Run("ComponentCarrierFreqOffsetArray[1] = 30 MHz", "DemodLinkType = Uplink");
				Assert.Equal("1030000000", shell.Execute("CommonParametersAdapterRef.CarrierFreq(1)?"));
				Assert.Equal("1040000000", shell.Execute("CommonParametersAdapterRef.UpperSideBoundaryFreq(FoffsetMode_DefinedByRat)?"));
				Assert.Equal("Uplink", shell.Execute("CommonParametersAdapterRef.LinkDirection?"));
			}
		}

		[Fact]
		public void A_radio_device_other_than_BTS_reads_entry_1_of_the_SEM_and_ACP_arrays()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				// BTS reads entry 0 of the SEM array (4.515 MHz), while any other device reads
				// entry 1 (4.5 MHz), and the ACP noise bandwidth follows the same rule.
				Assert.Equal("4515000", shell.Execute("CommonParametersAdapterRef.CarrierSEMIntegBW(0)?"));
				shell.Run("Radio Device = MS");
				Assert.Equal("4500000", shell.Execute("CommonParametersAdapterRef.CarrierSEMIntegBW(0)?"));
				Assert.Equal("4.5 MHz", shell.Execute("CommonParametersAdapterRef.CarrierACPMeasNoiseBWText(0)?"));
			}
		}

		[Fact]
		public void Per_bandwidth_values_and_unknown_type_fallbacks()
		{
			using (HostShell.HostShell shell = Host.ThreeCarriers())
			{
				SingleCarrierInfo narrow = Layout(shell).Carriers[0], wide = Layout(shell).Carriers[1];
				// The RAT offset is half the carrier bandwidth and the OBW offset is the full
				// bandwidth, so 5 MHz gives 2.5 and 5 MHz, and 20 MHz gives 10 and 20 MHz.
				Assert.Equal(new[] { 2.5e6, 47e3, 68e3, 5e6 }, new[] { narrow.Foffset_RAT, narrow.SEM_rbw, narrow.CHP_rbw, narrow.Foffset_OBW });
				Assert.Equal(new[] { 10e6, 180e3, 270e3, 20e6 }, new[] { wide.Foffset_RAT, wide.SEM_rbw, wide.CHP_rbw, wide.Foffset_OBW });

				// A bandwidth type that the mode does not know (held as another enum's number 7).
				shell.Application.DataDictionary["MccMeasCcBWArray"] = new EnumParameterArray(
					new IEnumParameter[] { new EnumValueParameter<LteDwGPUpConfigType>("Unknown", LteDwGPUpConfigType.Config7) });
				// For an unknown type the offsets fall back to 0, CHP RBW to 100 kHz and channel
				// spacing to 5 MHz, but SEM RBW has no fallback and throws.
				Assert.Equal(new[] { 0, 100e3, 0, 5e6 }, new[] { narrow.Foffset_RAT, narrow.CHP_rbw, narrow.Foffset_OBW, narrow.ChannelSpacing });
				Assert.Throws<InvalidOperationException>(() => narrow.SEM_rbw);
				shell.Run("NumComponentCarriers = 1");
				// With one carrier the specially defined boundary is the carrier centre itself,
				// and the channel-defined boundaries sit half the 5 MHz spacing to either side.
				Assert.Equal("1000000000", shell.Execute("CommonParametersAdapterRef.UpperSideBoundaryFreq(FoffsetMode_SeciallyDefined)?"));
				Assert.Equal("1002500000", shell.Execute("CommonParametersAdapterRef.UpperSideBoundaryFreq(FoffsetMode_DefinedByChannel)?"));
				Assert.Equal("997500000", shell.Execute("CommonParametersAdapterRef.LowerSideBoundaryFreq(FoffsetMode_DefinedByChannel)?"));
			}
		}
	}
}
