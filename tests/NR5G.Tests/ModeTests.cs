using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.NR5G;
using Agilent.SA.Types;
using Keysight.SA.Data;
using Xunit;

namespace NR5G.Tests
{
	public class ModeTests
	{
		[Fact]
		public void Start_builds_the_carrier_sets_measurements_and_host_settings()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				Assert.Equal("EVM", shell.Execute(":CONF?"));
				// Parameter sets exist up to CC15, and each starts with a 5 MHz integration
				// bandwidth.
				Assert.Equal("5000000", shell.Execute("NR5GPowerMeasParamSetCC15/CHP Integration BW?"));
				// The SEM integration bandwidth holds two entries: entry 0 for BTS and entry 1 for
				// other radio devices.
				Assert.Equal("4515000, 4500000", shell.Execute("NR5GPowerMeasParamSetCC0/SEM Integration BW?"));
				Assert.Equal("MHZ_5", shell.Execute("NR5GPowerMeasParamSetCC3/DemodBW?"));
				Assert.Equal(26.5e9 - 5, shell.Application.DataDictionary.SafeGet<IFrequencyParameter>("Center Frequency").MaxValue);
				Assert.Equal("5000000", shell.Execute("Center Frequency Step?"));
				Assert.Equal("-40", shell.Execute("RFBurst Trigger Level Abs?"));
				Assert.Equal("On", shell.Execute("Electrical Atten State?"));
				Assert.Equal("12", shell.Execute("NumMarkers?"));
				// Config8 is the highest accepted value, and Config9 is rejected with an error.
				Assert.StartsWith("ERROR", shell.Execute("ModeDwGPUpLenConfig[15] = Config9"));
				shell.Run("ModeDwGPUpLenConfig[15] = Config8");
				shell.Run("CenterFreqOffset = 30 GHz");
				// An out-of-range offset is clamped rather than refused, so 30 GHz reads back as
				// 26499999998 Hz.
				Assert.Equal("26499999998", shell.Execute("CenterFreqOffset?"));
				Assert.Equal("1", shell.Execute(":CALC:CLIM:FAIL?"));
				Assert.Equal("5000000", shell.Execute(":CCAR:SBL1:BWID?"));
			}
			using (HostShell.HostShell shell = Host.Start("ACP"))
				Assert.Equal("ACP", shell.Execute(":CONF?"));
		}

		[Fact]
		public void Measurement_switch_resets_the_fail_result_and_gates_the_data_source()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				// Switching measurement sets the fail result back to 1 even after it was turned
				// off, and only ACP shows the data source as disabled.
				shell.Run("Calculate Climits Fail = Off", ":CONF:ACP");
				Assert.Equal("1", shell.Execute(":CALC:CLIM:FAIL?"));
				Assert.Equal("None (disabled)", shell.Execute("DataSource?"));
				shell.Run("Calculate Climits Fail = Off", ":CONF:EVM");
				Assert.Equal("1", shell.Execute(":CALC:CLIM:FAIL?"));
				Assert.Equal("None", shell.Execute("DataSource?"));
			}
		}

		[Fact]
		public void Radio_device_selects_the_external_gain()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				shell.Run("Radio Device = MS");
				Assert.Equal("MS", shell.Execute("ExtGainValueSelect?"));
				Assert.Equal("MS", shell.Execute("ExtGainEnum?"));
				shell.Run("Radio Device = BTS");
				Assert.Equal("BTS", shell.Execute("ExtGainValueSelect?"));
				Assert.Equal("BTS", shell.Execute("ExtGainEnum?"));
			}
		}

		[Fact]
		public void Start_enables_the_external_gains_and_correction_and_stop_turns_correction_off()
		{
			HostShell.HostShell shell = Host.Start();
			// The preamp gain stays disabled, while the MS and BTS gains and losses are enabled at
			// 0 dB.
			Assert.Equal("0 (disabled)", shell.Execute("ExtGainPreampDb?"));
			foreach (string gain in new[] { "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" })
				Assert.Equal("0", shell.Execute(gain + "?"));
			Assert.Equal("On", shell.Execute("Amplitude Correction State?"));
			// The shell still answers queries after Dispose, so the state that stop leaves behind
			// can be checked.
			shell.Dispose();
			Assert.Equal("Off", shell.Execute("Amplitude Correction State?"));
		}

		[Theory]
		[InlineData(true, "On")]
		[InlineData(false, "Off")]
		public void Continuous_goes_to_the_host_with_a_single_attenuator_else_resumes(bool singleAttenuator, string stillPaused)
		{
			using (HostShell.HostShell shell = Host.Start(null, singleAttenuator))
			{
				// With one attenuator, :INIT:CONT ON goes to the host and the pause stays;
				// otherwise the mode resumes the measurement.
				shell.Run(":INIT:CONT OFF", ":INIT:PAUS", ":INIT:CONT ON");
				Assert.Equal("1", shell.Execute(":INIT:CONT?"));
				Assert.Equal(stillPaused, shell.Execute("CurrentMeasurement.IsPaused?"));
			}
		}

		[Fact]
		public void Rst_brings_changed_carrier_parameters_back_to_their_defaults()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				shell.Run("CarrierRefFreq = 2 GHz", "MccMeasCcBWArray[3] = MHZ_20", "*RST");
				Assert.Equal("1000000000", shell.Execute("CarrierRefFreq?"));
				Assert.Equal("MHZ_5", shell.Execute("MccMeasCcBWArray[3]?"));
			}
		}

		[Fact]
		public void A_preset_inside_a_preset_returns_at_once_and_a_throwing_preset_clears_the_guard()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				NR5GApplication app = shell.Application;
				bool active = false, throwInside = false;
				string radioSeenInside = null;
				app.DataDictionary.SafeGet<IIntParameter>("NumComponentCarriers").ValueChanged += (sender, e) =>
				{
					// The handler acts only while the test arms it, so the setup commands do not
					// trigger it.
					if (!active)
						return;
					if (throwInside)
						throw new InvalidOperationException();
					// This nested preset must return at once, so the radio device still reads MS
					// because nothing has been reset yet.
					app.Preset(true);
					radioSeenInside = shell.Execute("Radio Device?");
				};

				shell.Run("NumComponentCarriers = 3", "Radio Device = MS");
				active = true;
				app.Preset(true);
				Assert.Equal("MS", radioSeenInside);
				Assert.Equal("BTS", shell.Execute("Radio Device?"));

				active = false;
				shell.Run("NumComponentCarriers = 3", "Radio Device = MS");
				active = throwInside = true;
				// If the guard stayed set after the throw, the next preset would return at once
				// and leave the radio device at MS.
				Assert.Throws<InvalidOperationException>(() => app.Preset(true));
				active = false;
				app.Preset(true);
				Assert.Equal("BTS", shell.Execute("Radio Device?"));
			}
		}

		[Fact]
		public void A_saved_state_comes_back()
		{
			string file = Path.GetTempFileName();
			using (HostShell.HostShell shell = Host.Start())
			{
				shell.Run("NumComponentCarriers = 3", "MccMeasCcBWArray[2] = MHZ_20", "ComponentCarrierFreqOffsetArray[1] = 15 MHz",
					"Radio Device = MS", "DemodLinkType = Uplink", ":MMEM:STOR:STAT \"" + file + "\"");
				// *RST runs first so that each recalled value differs from its default and proves
				// the recall.
				shell.Run("*RST", ":MMEM:LOAD:STAT \"" + file + "\"");
				Assert.Equal("3", shell.Execute("NumComponentCarriers?"));
				Assert.Equal("MHZ_20", shell.Execute("MccMeasCcBWArray[2]?"));
				Assert.Equal("15000000", shell.Execute("ComponentCarrierFreqOffsetArray[1]?"));
				Assert.Equal("MS", shell.Execute("Radio Device?"));
				Assert.Equal("Uplink", shell.Execute("DemodLinkType?"));
			}
			File.Delete(file);
		}

		[Theory]
		[InlineData(SpectrumOrderType.Normal, "Normal")]
		[InlineData(SpectrumOrderType.Inverted, "Inverted")]
		public void A_legacy_table_with_DemodBW_sets_carrier_0_and_maps_the_mirror_spectrum(SpectrumOrderType mirror, string expected)
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				Hashtable legacy = new Hashtable
				{
					{ "DemodLinkType", LteLinkType.Uplink }, { "DemodBW", LteBWType.MHZ_20 }, { NameStringMeas.MirrorSpectrum, mirror }, { "CarrierRefFreq", 2e9 }
				};
				// A legacy table holds one DemodBW instead of the per-carrier array, and it lands
				// on carrier 0 while carrier 1 keeps its 5 MHz default.
				shell.Application.RecallStateCore(shell.Application.DataDictionary, new Hashtable { { "NR5G", legacy } });
				Assert.Equal("MHZ_20", shell.Execute("MccMeasCcBWArray[0]?"));
				Assert.Equal("MHZ_5", shell.Execute("MccMeasCcBWArray[1]?"));
				Assert.Equal(expected, shell.Execute("ModeDemodMirrorSpectrumArray[0]?"));
				Assert.Equal("Uplink", shell.Execute("DemodLinkType?"));
				Assert.Equal("2000000000", shell.Execute("CarrierRefFreq?"));
			}
		}

		[Fact]
		public void A_saved_table_loses_the_Modulation_Analysis_entries_of_carriers_above_the_saved_count()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				NR5GApplication app = shell.Application;
				// The sets are added first so the recall has entries to restore into.
				foreach (string set in new[] { NR5GNameStrings.NR5GPowerMeasParamSet[1], NR5GNameStrings.NR5GPowerMeasParamSet[2] })
					app.NR5GEvmMeasurement.DataDictionary.Add(set, new BooleanParameter(set, false));
				Hashtable evm = new Hashtable { { NR5GNameStrings.NR5GPowerMeasParamSet[1], true }, { NR5GNameStrings.NR5GPowerMeasParamSet[2], true } };
				Hashtable saved = new Hashtable { { "NumComponentCarriers", 2 }, { "Modulation Analysis", evm } };
				// With a saved count of 2 only carriers 0 and 1 are kept, so the set for carrier 2
				// keeps its false value.
				app.RecallStateCore(app.DataDictionary, new Hashtable { { "NR5G", saved } });
				Assert.Equal("2", shell.Execute("NumComponentCarriers?"));
				Assert.Equal("On", shell.Execute("Modulation Analysis/" + NR5GNameStrings.NR5GPowerMeasParamSet[1] + "?"));
				Assert.Equal("Off", shell.Execute("Modulation Analysis/" + NR5GNameStrings.NR5GPowerMeasParamSet[2] + "?"));
			}
		}

		[Fact]
		public void A_file_that_holds_neither_name_restores_nothing()
		{
			using (HostShell.HostShell shell = Host.Start())
			{
				Hashtable other = new Hashtable { { "NumComponentCarriers", 5 } };
				// A table under another mode's name is ignored, so the count stays at its default
				// of 1.
				shell.Application.RecallStateCore(shell.Application.DataDictionary, new Hashtable { { "LTEAFDD", other } });
				Assert.Equal("1", shell.Execute("NumComponentCarriers?"));
			}
		}

		[Fact]
		public void Main_alone_shows_its_message_box()
		{
			// The message box waits for a click, so the program is still running when the timeout ends it.
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NR5G.exe");
			// xvfb-run gives mono a display for the message box, and timeout stops the program
			// after 8 seconds.
			using (Process run = Process.Start(new ProcessStartInfo("timeout", "8 xvfb-run -a mono \"" + exe + "\"") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true }))
			{
				string errors = run.StandardOutput.ReadToEnd() + run.StandardError.ReadToEnd();
				run.WaitForExit();
				// Exit code 124 means timeout had to stop the program, and any other code means it
				// exited or failed on its own.
				Assert.True(run.ExitCode == 124, "exit " + run.ExitCode + ": " + errors);
			}
		}

		[Fact]
		public void Dispose_detaches_the_mode_handlers()
		{
			HostShell.HostShell shell = Host.Start();
			shell.Dispose();
			// With the handlers gone, the radio device no longer moves the external gain choice
			// and ACP no longer disables the data source.
			shell.Run("Radio Device = MS", ":CONF:ACP");
			Assert.Equal("BTS", shell.Execute("ExtGainValueSelect?"));
			Assert.Equal("Inputs", shell.Execute("DataSource?"));
		}
	}
}
