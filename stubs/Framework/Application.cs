// Stand-in of the analyzer host program: the application base class that the host's modes derive from,
// its services, its licence checks and its shared helpers. The real host cannot be had; this holds only
// what the NR5G mode calls, doing the host's part for real where the mode relies on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Agilent.SA.Common.Extensions;
using Agilent.SA.Framework.Core;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Instrument.Shared;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data;

namespace Agilent.SA.InstInterfaces
{
	public interface IDataDictionary
	{
		string Name { get; }
		IDataDictionary Parent { get; set; }
		object this[string name] { get; set; }
		void Add(string name, object value);
		bool Contains(string name);
		T SafeGet<T>(string name);
	}

	/// <summary>The platform figures that the host hands to a mode: FreqMin, FreqMax, LOCanSweep, SingleAttenuator, Model.</summary>
	public interface IApplicationInfo
	{
		Hashtable Platform { get; }
	}

	public interface IMeasurement
	{
		string Name { get; }
		string ScpiName { get; }
		IDataDictionary DataDictionary { get; }
		bool IsPaused { get; }
		void Pause();
		void Resume();
		void RecallingState(Hashtable table);
	}
}

namespace Agilent.SA.Framework.Core
{
	public interface IApplication
	{
		IDataDictionary DataDictionary { get; }
		IMeasurement CurrentMeasurement { get; }
	}
}

namespace Agilent.SA.Serialize
{
	public interface ISaveRecallable
	{
		Hashtable GetDataCollection();
		void SetDataCollection(Hashtable table);
	}
}

namespace Agilent.SA.Common.Extensions
{
	public static class DataDictionaryExtensions
	{
		/// <summary>Every parameter of the dictionary and of its sub-dictionaries, array elements included.</summary>
		public static IEnumerable<IParameter> AllParameters(this DataDictionary dictionary)
		{
			foreach (object entry in dictionary.Keys.Select(key => dictionary[key]).Distinct())
			{
				if (entry is IParameter parameter)
					yield return parameter;
				else if (entry is IParameterArray array)
					for (int i = 0; i < array.Length; i++)
						yield return array.GetElement(i);
				else if (entry is DataDictionary child)
					foreach (IParameter childParameter in child.AllParameters())
						yield return childParameter;
			}
		}
	}
}

namespace Agilent.SA.Common.Log
{
	public static class Log
	{
		/// <summary>An error line as the host shows it.</summary>
		public static string Error(string message) => "ERROR: " + message;
	}
}

namespace Agilent.SA.Instrument.Shared
{
	public interface IMessageService { }

	public interface ISystemApplication
	{
		string Model { get; }
	}

	public interface ISaveRecallService
	{
		void DoRecallPresetMaskFile(string fileName);
	}

	public static class InstrumentServiceProvider
	{
		private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

		public static void AddService<T>(T service) => Services[typeof(T)] = service;

		/// <summary>The service the host registered, or null.</summary>
		public static T GetService<T>() where T : class => Services.TryGetValue(typeof(T), out object service) ? (T)service : null;
	}

	/// <summary>What the instrument's front end offers.</summary>
	public static class IoUtils
	{
		public static bool AttenIsAvailable => true;
		public static bool InternalPreampAvailable => false;
		public static bool PreselScpiAvailable => false;
		public static bool RFInputPowerRangingAvailable => false;
	}

	public static class ScpiStrings
	{
		public const string SensFreqCent = "[:SENSe]:FREQuency:CENTer";
		public const string SensFreqCentStep = "[:SENSe]:FREQuency:CENTer:STEP";
		public const string SensFreqCentStepAuto = "[:SENSe]:FREQuency:CENTer:STEP:AUTO";
		public const string SensPowRfAtt = "[:SENSe]:POWer[:RF]:ATTenuation";
		public const string SensPowRfAttAuto = "[:SENSe]:POWer[:RF]:ATTenuation:AUTO";
		public const string SensPowRfAttStep = "[:SENSe]:POWer[:RF]:ATTenuation:STEP";
		public const string SensPowRfEatt = "[:SENSe]:POWer[:RF]:EATTenuation";
		public const string SensPowRfEattStat = "[:SENSe]:POWer[:RF]:EATTenuation:STATe";
		public const string SensPowRfGainBand = "[:SENSe]:POWer[:RF]:GAIN:BAND";
		public const string SensPowRfGainStat = "[:SENSe]:POWer[:RF]:GAIN:STATe";
		public const string SensPowRfMixRangUpp = "[:SENSe]:POWer[:RF]:MIXer:RANGe:UPPer";
		public const string SensPowRfPadj = "[:SENSe]:POWer[:RF]:PADJust";
		public const string SensPowRfRangAuto = "[:SENSe]:POWer[:RF]:RANGe:AUTO";
		public const string SensPowRfRangOptAtt = "[:SENSe]:POWer[:RF]:RANGe:OPTimize:ATTenuation";
		public const string SensPowRfRange = "[:SENSe]:POWer[:RF]:RANGe";
		public const string SensPowRfRangeMixOffset = "[:SENSe]:POWer[:RF]:RANGe:MIXer:OFFSet";
		public const string SensVoltIqIRangLev = "[:SENSe]:VOLTage:IQ:I:RANGe:LEVel";
		public const string SensVoltIqMirr = "[:SENSe]:VOLTage:IQ:MIRRored";
		public const string SensVoltIqQRangLev = "[:SENSe]:VOLTage:IQ:Q:RANGe:LEVel";
		public const string SensVoltIqRangAuto = "[:SENSe]:VOLTage:IQ:RANGe:AUTO";
		public const string ServPowFeGain = ":SERVice:POWer:FE:GAIN";
		public const string ServPowFeGainMode = ":SERVice:POWer:FE:GAIN:MODE";
		public const string TrigSeqAiqmBand = ":TRIGger[:SEQuence]:AIQMag:BAND";
		public const string TrigSeqAiqmCent = ":TRIGger[:SEQuence]:AIQMag:CENTer";
		public const string TrigSeqAiqmDel = ":TRIGger[:SEQuence]:AIQMag:DELay";
		public const string TrigSeqAiqmDelStat = ":TRIGger[:SEQuence]:AIQMag:DELay:STATe";
		public const string TrigSeqAiqmLev = ":TRIGger[:SEQuence]:AIQMag:LEVel";
		public const string TrigSeqAiqmSlop = ":TRIGger[:SEQuence]:AIQMag:SLOPe";
		public const string TrigSeqAtrStat = ":TRIGger[:SEQuence]:ATRigger:STATe";
		public const string TrigSeqAtrTime = ":TRIGger[:SEQuence]:ATRigger:TIME";
		public const string TrigSeqExtDel = ":TRIGger[:SEQuence]:EXTernal:DELay";
		public const string TrigSeqExtDelComp = ":TRIGger[:SEQuence]:EXTernal:DELay:COMPensation";
		public const string TrigSeqExtDelStat = ":TRIGger[:SEQuence]:EXTernal:DELay:STATe";
		public const string TrigSeqExtLev = ":TRIGger[:SEQuence]:EXTernal:LEVel";
		public const string TrigSeqExtSlop = ":TRIGger[:SEQuence]:EXTernal:SLOPe";
		public const string TrigSeqFramAdj = ":TRIGger[:SEQuence]:FRAMe:ADJust";
		public const string TrigSeqFramDel = ":TRIGger[:SEQuence]:FRAMe:DELay";
		public const string TrigSeqFramDelStat = ":TRIGger[:SEQuence]:FRAMe:DELay:STATe";
		public const string TrigSeqFramOffs = ":TRIGger[:SEQuence]:FRAMe:OFFSet";
		public const string TrigSeqFramOffsDispRes = ":TRIGger[:SEQuence]:FRAMe:OFFSet:DISPlay:RESet";
		public const string TrigSeqFramPath = ":TRIGger[:SEQuence]:FRAMe:PATH";
		public const string TrigSeqFramPathAuto = ":TRIGger[:SEQuence]:FRAMe:PATH:AUTO";
		public const string TrigSeqFramPer = ":TRIGger[:SEQuence]:FRAMe:PERiod";
		public const string TrigSeqFramSync = ":TRIGger[:SEQuence]:FRAMe:SYNC";
		public const string TrigSeqFramSyncHold = ":TRIGger[:SEQuence]:FRAMe:SYNC:HOLDoff";
		public const string TrigSeqFramSyncHoldStat = ":TRIGger[:SEQuence]:FRAMe:SYNC:HOLDoff:STATe";
		public const string TrigSeqHold = ":TRIGger[:SEQuence]:HOLDoff";
		public const string TrigSeqHoldStat = ":TRIGger[:SEQuence]:HOLDoff:STATe";
		public const string TrigSeqHoldType = ":TRIGger[:SEQuence]:HOLDoff:TYPE";
		public const string TrigSeqIdemDel = ":TRIGger[:SEQuence]:IDEMod:DELay";
		public const string TrigSeqIdemDelStat = ":TRIGger[:SEQuence]:IDEMod:DELay:STATe";
		public const string TrigSeqIdemLev = ":TRIGger[:SEQuence]:IDEMod:LEVel";
		public const string TrigSeqIdemSlop = ":TRIGger[:SEQuence]:IDEMod:SLOPe";
		public const string TrigSeqIinpDel = ":TRIGger[:SEQuence]:IINPut:DELay";
		public const string TrigSeqIinpDelStat = ":TRIGger[:SEQuence]:IINPut:DELay:STATe";
		public const string TrigSeqIinpLev = ":TRIGger[:SEQuence]:IINPut:LEVel";
		public const string TrigSeqIinpSlop = ":TRIGger[:SEQuence]:IINPut:SLOPe";
		public const string TrigSeqIqmDel = ":TRIGger[:SEQuence]:IQMag:DELay";
		public const string TrigSeqIqmDelStat = ":TRIGger[:SEQuence]:IQMag:DELay:STATe";
		public const string TrigSeqIqmLev = ":TRIGger[:SEQuence]:IQMag:LEVel";
		public const string TrigSeqIqmSlop = ":TRIGger[:SEQuence]:IQMag:SLOPe";
		public const string TrigSeqLineDel = ":TRIGger[:SEQuence]:LINE:DELay";
		public const string TrigSeqLineDelStat = ":TRIGger[:SEQuence]:LINE:DELay:STATe";
		public const string TrigSeqLineSlop = ":TRIGger[:SEQuence]:LINE:SLOPe";
		public const string TrigSeqProtChDetDel = ":TRIGger[:SEQuence]:PROTocol:CHANnel:DETection:DELay";
		public const string TrigSeqProtChDetDelStat = ":TRIGger[:SEQuence]:PROTocol:CHANnel:DETection:DELay:STATe";
		public const string TrigSeqProtEvtDel = ":TRIGger[:SEQuence]:PROTocol:EVENt:DELay";
		public const string TrigSeqProtEvtDelStat = ":TRIGger[:SEQuence]:PROTocol:EVENt:DELay:STATe";
		public const string TrigSeqProtFrameDel = ":TRIGger[:SEQuence]:PROTocol:FRAMe:DELay";
		public const string TrigSeqProtFrameDelStat = ":TRIGger[:SEQuence]:PROTocol:FRAMe:DELay:STATe";
		public const string TrigSeqQdemDel = ":TRIGger[:SEQuence]:QDEMod:DELay";
		public const string TrigSeqQdemDelStat = ":TRIGger[:SEQuence]:QDEMod:DELay:STATe";
		public const string TrigSeqQdemLev = ":TRIGger[:SEQuence]:QDEMod:LEVel";
		public const string TrigSeqQdemSlop = ":TRIGger[:SEQuence]:QDEMod:SLOPe";
		public const string TrigSeqQinpDel = ":TRIGger[:SEQuence]:QINPut:DELay";
		public const string TrigSeqQinpDelStat = ":TRIGger[:SEQuence]:QINPut:DELay:STATe";
		public const string TrigSeqQinpLev = ":TRIGger[:SEQuence]:QINPut:LEVel";
		public const string TrigSeqQinpSlop = ":TRIGger[:SEQuence]:QINPut:SLOPe";
		public const string TrigSeqRfbDel = ":TRIGger[:SEQuence]:RFBurst:DELay";
		public const string TrigSeqRfbDelComp = ":TRIGger[:SEQuence]:RFBurst:DELay:COMPensation";
		public const string TrigSeqRfbDelStat = ":TRIGger[:SEQuence]:RFBurst:DELay:STATe";
		public const string TrigSeqRfbFselStat = ":TRIGger[:SEQuence]:RFBurst:FSELectivity:STATe";
		public const string TrigSeqRfbLevAbs = ":TRIGger[:SEQuence]:RFBurst:LEVel:ABSolute";
		public const string TrigSeqRfbLevRel = ":TRIGger[:SEQuence]:RFBurst:LEVel:RELative";
		public const string TrigSeqRfbLevType = ":TRIGger[:SEQuence]:RFBurst:LEVel:TYPE";
		public const string TrigSeqRfbPath = ":TRIGger[:SEQuence]:RFBurst:PATH";
		public const string TrigSeqRfbPathAuto = ":TRIGger[:SEQuence]:RFBurst:PATH:AUTO";
		public const string TrigSeqRfbSlop = ":TRIGger[:SEQuence]:RFBurst:SLOPe";
		public const string TrigSeqVidDel = ":TRIGger[:SEQuence]:VIDeo:DELay";
		public const string TrigSeqVidDelStat = ":TRIGger[:SEQuence]:VIDeo:DELay:STATe";
		public const string TrigSeqVidLev = ":TRIGger[:SEQuence]:VIDeo:LEVel";
		public const string TrigSeqVidSlop = ":TRIGger[:SEQuence]:VIDeo:SLOPe";
	}
}

namespace Agilent.SA.LicenseHandlerInterfaces
{
	public interface ILogicalLicenseHandler
	{
		LogicalLicenseInterfaces.ILogicalLicenseInfo GetLicenseInfo(string feature);
	}

	/// <summary>The licence stand-in: there is no licence server here, so every feature is refused.</summary>
	public static class LicenseHandlerHelper
	{
		private class Handler : ILogicalLicenseHandler
		{
			public LogicalLicenseInterfaces.ILogicalLicenseInfo GetLicenseInfo(string feature) => new LogicalLicenseInterfaces.NoLicenseInfo();
		}

		public static ILogicalLicenseHandler GetLicenseHandler() => new Handler();
	}

	/// <summary>The licence stand-in always refuses: no disk access, the radio devices are restricted.</summary>
	public static class LicenseUtil
	{
		public static bool IsDiskAccessAllowed => false;

		public static bool IsRadioDeviceRestricted(out bool nr5gRadioRestricted, out bool nsaNr5gRestricted)
		{
			nr5gRadioRestricted = nsaNr5gRestricted = true;
			return true;
		}
	}
}

namespace Agilent.SA.LogicalLicenseInterfaces
{
	public interface ILogicalLicenseInfo
	{
		bool IsLicensed { get; }
	}

	public class NoLicenseInfo : ILogicalLicenseInfo
	{
		public bool IsLicensed => false;
	}
}

namespace Agilent.SA.Application
{
	public static class ApplicationFramework
	{
		public const int MaxComponentCarriers = 16;
	}

	public class ApplicationInfo : IApplicationInfo
	{
		public ApplicationInfo(Hashtable platform)
		{
			Platform = platform;
		}

		public Hashtable Platform { get; }
	}

	/// <summary>The settings of the running program's configuration file.</summary>
	public class AssemblySettings
	{
		public string this[string key] => ConfigurationManager.AppSettings[key];
	}

	public class DependencyInfo
	{
		protected DependencyInfo(IDataDictionary dataDictionary)
		{
			DataDictionary = dataDictionary;
		}

		protected IDataDictionary DataDictionary { get; }

		public virtual void Resolve() { }
	}

	/// <summary>Lets every info resolve at Init and after every later parameter change.</summary>
	public class DependencyResolver
	{
		private readonly List<DependencyInfo> _infos = new List<DependencyInfo>();
		private readonly DataDictionary _dictionary;
		private bool _resolving;

		public DependencyResolver(DataDictionary dictionary)
		{
			_dictionary = dictionary;
		}

		public void Add(DependencyInfo info) => _infos.Add(info);

		public void Init()
		{
			foreach (IParameter parameter in _dictionary.AllParameters())
				parameter.ValueChanged += (sender, e) => Resolve();
			Resolve();
		}

		private void Resolve()
		{
			if (_resolving)
				return;
			_resolving = true;
			try
			{
				foreach (DependencyInfo info in _infos)
					info.Resolve();
			}
			finally
			{
				_resolving = false;
			}
		}
	}

	public class SharingInfo
	{
		public SharingInfo(string scpiPath) : this(scpiPath, null, false, false, null) { }

		public SharingInfo(string scpiPath, bool hidden, bool alias) : this(scpiPath, null, hidden, alias, null) { }

		public SharingInfo(string scpiPath, string scpiAlias, bool hidden, bool alias, string helpText)
		{
			ScpiPath = scpiPath;
		}

		public string ScpiPath { get; }
	}

	public class ParameterSharingTable : Dictionary<string, SharingInfo> { }

	/// <summary>The host shares these parameters between its modes; here there is one mode, so nothing to share.</summary>
	public static class StateSharing
	{
		public static void Configure(ApplicationBase application, ParameterSharingTable table) { }
	}

	public static class BackplaneTriggerParamSharing
	{
		public static void AddSharingInfo(ParameterSharingTable table) { }
	}

	public static class InternalTriggerParamSharing
	{
		public static void AddSharingInfo(ParameterSharingTable table) { }
	}

	public static class SteppedBucketsParamSharing
	{
		public static void AddSharingInfo(ParameterSharingTable table) { }
	}

	public static class GateParamFactory
	{
		public static void AddStateSharing(ParameterSharingTable table, bool includeScpi) { }
	}

	/// <summary>What the host does for every mode: the dictionary with the host's own entries, the measurements,
	/// continuous mode, preset, start and stop, state save and recall, and the SCPI tree.</summary>
	public abstract class ApplicationBase : IApplication, IDisposable
	{
		private class SystemApplication : ISystemApplication
		{
			public string Model { get; set; }
		}

		private readonly DataDictionary _dictionary = new DataDictionary("Application");
		protected ScpiExtender _scpiExtender = new ScpiExtender();
		protected ScpiTree _scpiTree;
		protected ParameterSharingTable _sharingTable = new ParameterSharingTable();
		protected Dictionary<string, IMeasurement> _measurementContainer = new Dictionary<string, IMeasurement>();

		protected ApplicationBase()
		{
			DependencyResolver = new DependencyResolver(_dictionary);
			ContinuousMode = Add(new BooleanParameter("Continuous Mode", true));
			Add(new BooleanParameter("Amplitude Correction State", false));
			Add(new NumericParameter("Center Frequency", 1e9, 0, 1e12, "Hz"));
			Add(new NumericParameter("Center Frequency Step", 1e6, -1e12, 1e12, "Hz"));
			Add(new BooleanParameter("Electrical Atten State", false));
			Add(new EnumValueParameter<OnOffAuto>("Pre-Adjust Atten", OnOffAuto.Off));
			Add(new NumericParameter("Mechanical Atten", 10, 0, 70, "dB"));
			Add(new NumericParameter("Mechanical Atten Step Size", 2, 1, 10, "dB"));
			Add(new NumericParameter("RFBurst Trigger Level Abs", -20, -200, 30, "dBm"));
			foreach (string name in new[] { "ExtGainPreampDb", "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" })
				Add(new NumericParameter(name, 0, -100, 100, "dB"));
			Add(new EnumValueParameter<ExtGain>("ExtGainEnum", ExtGain.BTS));
		}

		private T Add<T>(T parameter) where T : IParameter
		{
			_dictionary.Add(parameter.Name, parameter);
			return parameter;
		}

		public string ApplicationName { get; protected set; }
		public string LegacyApplicationName { get; protected set; }
		public int HelpContext { get; protected set; }
		public string ScpiName => ApplicationName;
		public IDataDictionary DataDictionary => _dictionary;
		public ScpiExtender ScpiExtender => _scpiExtender;
		public DependencyResolver DependencyResolver { get; }
		public IBooleanParameter ContinuousMode { get; }
		public IMeasurement CurrentMeasurement { get; private set; }
		public bool IsSelected { get; private set; }
		public event EventHandler MeasurementSwappedEvent;

		/// <summary>Keeps the platform figures as "PlatformDatabase" and offers the model as a host service.</summary>
		public virtual void Initialize(IApplicationInfo appInfo, string measName)
		{
			_dictionary["PlatformDatabase"] = new Hashtable(appInfo.Platform);
			InstrumentServiceProvider.AddService<ISystemApplication>(new SystemApplication { Model = (string)appInfo.Platform["Model"] });
		}

		protected void AddMeasurement(IMeasurement measurement)
		{
			_measurementContainer.Add(measurement.Name, measurement);
			_dictionary.Add(measurement.Name, measurement.DataDictionary);
		}

		/// <summary>Selects the measurement that measName names (by name or SCPI name), else the default one.</summary>
		protected void SetDefaultOrSelectedMeasurement(IMeasurement defaultMeasurement, string measName)
		{
			CurrentMeasurement = _measurementContainer.Values.FirstOrDefault(m =>
				string.Equals(m.Name, measName, StringComparison.OrdinalIgnoreCase) || string.Equals(m.ScpiName, measName, StringComparison.OrdinalIgnoreCase))
				?? defaultMeasurement;
		}

		public void SelectMeasurement(IMeasurement measurement)
		{
			CurrentMeasurement = measurement;
			MeasurementSwappedEvent?.Invoke(this, EventArgs.Empty);
		}

		public virtual void ContMeas()
		{
			ContinuousMode.Value = true;
		}

		/// <summary>Every parameter back to its default.</summary>
		public virtual void Preset(bool ieee)
		{
			foreach (IParameter parameter in _dictionary.AllParameters())
				parameter.Preset();
		}

		public void Start()
		{
			IsSelected = true;
			DoStart();
		}

		public void Stop()
		{
			DoStop();
			IsSelected = false;
		}

		protected virtual void DoStart() { }

		protected virtual void DoStop() { }

		protected void SetAmplitudeCorrectionStates(bool on)
		{
			_dictionary.SafeGet<IBooleanParameter>("Amplitude Correction State").Value = on;
		}

		/// <summary>Writes this mode's dictionary, with each measurement's table under its name.</summary>
		public void SaveState(Hashtable data)
		{
			data[ApplicationName] = _dictionary.GetDataCollection();
		}

		public virtual void RecallStateCore(IDataDictionary dictionary, Hashtable data)
		{
			if (data[ApplicationName] is Hashtable table)
				((ISaveRecallable)dictionary).SetDataCollection(table);
		}

		public void SaveStateFile(string fileName)
		{
			Hashtable data = new Hashtable();
			SaveState(data);
			using (FileStream stream = File.Create(fileName))
				new BinaryFormatter().Serialize(stream, data);
		}

		public void LoadStateFile(string fileName)
		{
			using (FileStream stream = File.OpenRead(fileName))
				RecallStateCore(_dictionary, (Hashtable)new BinaryFormatter().Deserialize(stream));
		}

		/// <summary>Runs one SCPI line against the mode's tree, which is built at the first line.</summary>
		public string ExecuteScpi(string line)
		{
			if (_scpiTree == null)
			{
				_scpiTree = new ScpiTree();
				AddScpi(_scpiTree);
			}
			return _scpiTree.Execute(line);
		}

		private static void AddCommand(ScpiTree tree, string path, Delegate action, params ScpiParameter[] parameters)
		{
			tree.GetOrAddNode(path).Command = new ScpiCommand(parameters, new CommandUIAction(action, null, parameters.Select(p => p.Element).ToArray()));
		}

		/// <summary>The commands of the registered and shared parameters that exist, :CONFigure:&lt;meas&gt;, *RST,
		/// :INITiate:CONTinuous and state save and load.</summary>
		protected virtual void AddScpi(ScpiTree theTree)
		{
			foreach (KeyValuePair<string, SharingInfo> shared in _sharingTable)
				if (!string.IsNullOrEmpty(shared.Value.ScpiPath) && _dictionary[shared.Key] is IParameter parameter)
					_scpiExtender.SetScpiCommand(parameter, shared.Value.ScpiPath);
			_scpiExtender.BuildTree(theTree);
			foreach (IMeasurement measurement in _measurementContainer.Values)
				AddCommand(theTree, ":CONFigure:" + measurement.ScpiName, new Action(() => SelectMeasurement(measurement)));
			DataElement current = new DataElement("");
			theTree.GetOrAddNode(":CONFigure").Query = new ScpiQuery(null, new QueryUIAction(new Func<string>(() => CurrentMeasurement.ScpiName), current), new StringParameter(current));
			AddCommand(theTree, "*RST", new Action(() => Preset(true)));
			StringDataElement state = new StringDataElement("OFF");
			AddCommand(theTree, ":INITiate:CONTinuous", new Action<string>(s =>
			{
				if (s.Equals("ON", StringComparison.OrdinalIgnoreCase) || s == "1")
					ContMeas();
				else
					ContinuousMode.Value = false;
			}), new StringParameter(state));
			DataElement continuous = new DataElement(false);
			theTree.GetOrAddNode(":INITiate:CONTinuous").Query = new ScpiQuery(null, new QueryUIAction(new Func<bool>(() => ContinuousMode.Value), continuous), new ScpiNumericParameter<bool>(continuous));
			AddCommand(theTree, ":MMEMory:STORe:STATe", new Action<string>(SaveStateFile), new StringParameter(new StringDataElement("")));
			AddCommand(theTree, ":MMEMory:LOAD:STATe", new Action<string>(LoadStateFile), new StringParameter(new StringDataElement("")));
		}

		/// <summary>:INITiate:PAUSe and :INITiate:RESume pause and resume the current measurement.</summary>
		protected void AddInitPauResCommands(ScpiTree theTree)
		{
			AddCommand(theTree, ":INITiate:PAUSe", new Action(() => CurrentMeasurement.Pause()));
			AddCommand(theTree, ":INITiate:RESume", new Action(() => CurrentMeasurement.Resume()));
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing) { }
	}
}

namespace Agilent.SA.Application.Pow
{
	public class CFStepStepProvider : IStepProvider
	{
		public CFStepStepProvider(IDataDictionary dataDictionary) { }
	}

	public class CellCommCFStepRpgProvider : IRpgProvider
	{
		public CellCommCFStepRpgProvider(IFrequencyParameter centerFrequencyStep) { }
	}
}

namespace Agilent.SA.Utils
{
	public static class FreqAdjUtilities
	{
		public static void OffsetMaxValueFromDbMax(IFrequencyParameter parameter, Hashtable platformDb, double offset)
		{
			parameter.MaxValue = Convert.ToDouble(platformDb["FreqMax"]) - offset;
		}

		public static void OffsetMinValueFromDbMin(IFrequencyParameter parameter, Hashtable platformDb, double offset)
		{
			parameter.MinValue = Convert.ToDouble(platformDb["FreqMin"]) + offset;
		}

		public static double SnapToValidRFCenterFreq(double frequency, Hashtable platformDb) =>
			Math.Max(Convert.ToDouble(platformDb["FreqMin"]), Math.Min(Convert.ToDouble(platformDb["FreqMax"]), frequency));

		public static void InitializeDefaultAndValue(IFrequencyParameter parameter, double value, SignalInput input)
		{
			parameter.DefaultValue = value;
			parameter.Value = value;
		}
	}

	public static class SaveRecallHelper
	{
		public static string GetDataDefaultDirectory(string scpiName) =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), scpiName, "data");
	}

	/// <summary>The host's fixed CF step has no dependency to add in this stand-in.</summary>
	public static class FixedCfStepHelper
	{
		public static void ConfigDepInfo(Application.ApplicationBase application) { }
	}
}
