using Agilent.SA.InstInterfaces;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;

namespace Agilent.SA.NR5G
{
	/// <summary>
	/// Default and limits of a per-carrier bandwidth.
	/// </summary>
	public class NR5GChannelInfoParameterArg
	{
		public double Default { get; set; }
		public double Max { get; set; }
		public double Min { get; set; }
	}

	/// <summary>
	/// Defaults and limits of a per-carrier bandwidth that depends on the radio device: entry 0 for the
	/// default device (BTS), entry 1 for MS.
	/// </summary>
	public class NR5GChannelInfoParameterArrayArg
	{
		public double DefaultBs { get; set; }
		public double DefaultMs { get; set; }
		public double Max { get; set; }
		public double Min { get; set; }
	}

	public class NR5GChannelInfoParameterAgrs
	{
		public NR5GChannelInfoParameterArrayArg AcpNoiseBw { get; set; }
		public NR5GChannelInfoParameterArrayArg SemIntegBw { get; set; }
		public NR5GChannelInfoParameterArg ChpIntegBw { get; set; }
	}

	/// <summary>
	/// Creates one carrier's channel parameters in the dictionary it is collected into, and registers
	/// them for SCPI under its prefix.
	/// </summary>
	public class NR5GChannelInfoParameterFactory : ICollectable
	{
		private readonly string _scpiPrefix;
		private readonly NR5GChannelInfoParameterAgrs _args;

		public NR5GChannelInfoParameterFactory(string scpiPrefix, NR5GChannelInfoParameterAgrs args)
		{
			_scpiPrefix = scpiPrefix;
			_args = args;
		}

		public void Collect(IDataDictionary dictionary, ScpiExtender scpiExtender)
		{
			using (StateFactoryManager factory = new StateFactoryManager(dictionary, scpiExtender))
			{
				IFrequencyParameter chpIntegBw = factory.CreateFrequencyParameter("CHP Integration BW", _args.ChpIntegBw.Default, _args.ChpIntegBw.Min, _args.ChpIntegBw.Max);
				IFrequencyParameterArray semIntegBw = CreateDeviceArray(factory, "SEM Integration BW", _args.SemIntegBw);
				IFrequencyParameterArray acpNoiseBw = CreateDeviceArray(factory, "ACP Measurement Noise BW", _args.AcpNoiseBw);

				scpiExtender.SetScpiCommand(chpIntegBw, _scpiPrefix + ":CHPower:BANDwidth:INTegration");
				scpiExtender.SetArrayScpiCommand(semIntegBw, _scpiPrefix + ":SEMask:BANDwidth<2>:INTegration", false);
				scpiExtender.SetArrayScpiCommand(acpNoiseBw, _scpiPrefix + ":ACPower:BANDwidth<2>:INTegration", false);
			}
		}

		private static IFrequencyParameterArray CreateDeviceArray(StateFactoryManager factory, string name, NR5GChannelInfoParameterArrayArg arg)
		{
			return factory.CreateFrequencyParameterArray(name, arg.Min, arg.Max, arg.DefaultBs, arg.DefaultMs);
		}
	}
}
